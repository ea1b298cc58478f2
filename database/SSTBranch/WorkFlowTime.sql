-- The workflow's time requests (WorkFlow area, BLL.WorkFlow): time permissions, overtime and group overtime, vacations
-- (one row a vacation, the rows of one combined request share UnitNumber), and the employees' monthly vacation balances
-- (EmployeeVacationBalance, read when the WFVacationBalanceSource setting says monthly). Their signatures are in
-- WorkFlowSetup.sql. DepartmentApproval / HRApproval / MainType hold Models.WorkFlow.RequestState (0 pending, 1 approved, 2 refused).
CREATE TABLE WF_PermissionRequest (
    PermissionRequestId BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmployeeId INT NULL,
    TimePermissionCode TINYINT NULL,
    PermissionsDate DATETIME NULL,
    PermissionsDateHijri NVARCHAR(20) NULL,
    TimeFrom DATETIME NULL,
    TimeTo DATETIME NULL,
    TotalMinutes INT NULL,
    PYear SMALLINT NULL,
    Period TINYINT NULL,
    Reason NVARCHAR(1000) NULL,
    MissionPlaceCode INT NULL,
    MainType TINYINT NULL,
    DepartmentApproval TINYINT NULL,
    HRApproval TINYINT NULL,
    TrackCode INT NULL,
    FileName NVARCHAR(500) NULL,
    AddBy INT NULL,
    AddDate DATETIME NULL,
    AddDateHijri NVARCHAR(20) NULL
)
GO

CREATE TABLE WF_OverTimeRequest (
    OverTimeRequestId BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmployeeId INT NULL,
    RequestDate DATETIME NULL,
    RequestDateHijri NVARCHAR(20) NULL,
    TimeFrom TIME NULL,
    TimeTo TIME NULL,
    IsNextDay BIT NULL,
    HoursCount INT NULL,
    MinutesCount INT NULL,
    HoursCountAfterFactor FLOAT NULL,
    MinutesCountAfterFactor FLOAT NULL,
    OvertimeTypeCode INT NULL,
    RequestReason NVARCHAR(1000) NULL,
    MainType TINYINT NULL,
    DepartmentApproval TINYINT NULL,
    HRApproval TINYINT NULL,
    TrackCode INT NULL,
    FileName NVARCHAR(500) NULL,
    RecordAddBy INT NULL,
    RecordAddDate DATETIME NULL,
    AddDate DATETIME NULL
)
GO

CREATE TABLE WF_OverTimeSymphonyRequest (
    OverTimeRequestId BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    UnitNumber INT NULL,
    EmployeeId INT NULL,
    SectionCode NVARCHAR(50) NULL,
    SectionCodeRequest NVARCHAR(50) NULL,
    PositionCode NVARCHAR(50) NULL,
    GenderCode INT NULL,
    RequestTypeCode TINYINT NULL,
    RequestDate DATETIME NULL,
    RequestDateHijri NVARCHAR(20) NULL,
    TimeFrom TIME NULL,
    TimeTo TIME NULL,
    IsNextDay BIT NULL,
    HoursCount INT NULL,
    HoursCountAfterFactor FLOAT NULL,
    MinutesCount INT NULL,
    MinutesCountAfterFactor FLOAT NULL,
    OvertimeTypeCode INT NULL,
    Cost FLOAT NULL,
    EventTypeCode INT NULL,
    EventName NVARCHAR(500) NULL,
    EventLocation NVARCHAR(500) NULL,
    ExpectedRevenue FLOAT NULL,
    GuestCount INT NULL,
    RequiredHours FLOAT NULL,
    RequiredStaffCount INT NULL,
    RequestReason NVARCHAR(1000) NULL,
    Comment NVARCHAR(1000) NULL,
    RequesStatus TINYINT NULL,
    MainType TINYINT NULL,
    DepartmentApproval TINYINT NULL,
    HRApproval TINYINT NULL,
    TrackCode INT NULL,
    FileName NVARCHAR(500) NULL,
    RecordAddBy INT NULL,
    RecordAddDate DATETIME NULL,
    AddDateHijri NVARCHAR(20) NULL
)
GO

CREATE TABLE WF_CombinedVacationsRequest (
    CombinedVacationsRequestId BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    UnitNumber FLOAT NULL,
    EmployeeId INT NULL,
    VacationTypeId INT NULL,
    RequestDate DATETIME NULL,
    FromDate DATETIME NULL,
    ToDate DATETIME NULL,
    FromDateHijri NVARCHAR(20) NULL,
    ToDateHijri NVARCHAR(20) NULL,
    DaysCount FLOAT NULL,
    IsCombined BIT NULL,
    Reason NVARCHAR(1000) NULL,
    MainType TINYINT NULL,
    DepartmentApproval TINYINT NULL,
    HRApproval TINYINT NULL,
    TrackCode INT NULL,
    FileName NVARCHAR(500) NULL,
    AddBy INT NULL,
    AddDate DATETIME NULL
)
GO

-- The vacation requests as the vacation report and the signers' request history read them (one row a vacation); the
-- fingerprint, day-off and compensation requests as the signers' request history reads them.
CREATE TABLE WF_VacationRequest (
    VacationRequestId BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmployeeId INT NULL,
    VacationTypeId INT NULL,
    DaysCount FLOAT NULL,
    Comment NVARCHAR(1000) NULL,
    AddBy INT NULL,
    AddDate DATETIME NULL,
    AddDateHijri NVARCHAR(20) NULL,
    DepartmentApproval TINYINT NULL,
    HRApproval TINYINT NULL,
    HRApprovalUserId INT NULL,
    HRApprovalDate DATETIME NULL,
    HRApprovalDateHijri NVARCHAR(20) NULL,
    HRApprovalComment NVARCHAR(1000) NULL,
    MainType TINYINT NULL,
    Status TINYINT NULL,
    CalcelLink NVARCHAR(500) NULL,
    CancelRequestNumber BIGINT NULL,
    CurrentBalance FLOAT NULL,
    NewBalance FLOAT NULL,
    ReplacementEmployeeCode INT NULL,
    RequesStatus TINYINT NULL,
    TrackCode INT NULL,
    StepNumber INT NULL,
    SalaryAdvanceRequired BIT NULL,
    AirTicketRequired BIT NULL,
    Canceled BIT NULL,
    IsBridge BIT NULL,
    IsCombined BIT NULL,
    FromDate DATETIME NULL,
    ToDate DATETIME NULL,
    FromDateHijri NVARCHAR(20) NULL,
    ToDateHijri NVARCHAR(20) NULL,
    UnitNumber FLOAT NULL
)
GO

CREATE TABLE WF_FingerPrintRequest (
    FingerPrintRequestId BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmployeeId INT NULL,
    Reason NVARCHAR(1000) NULL,
    MainType TINYINT NULL,
    DepartmentApproval TINYINT NULL,
    HRApproval TINYINT NULL,
    TrackCode INT NULL,
    FileName NVARCHAR(500) NULL,
    AddBy INT NULL,
    AddDate DATETIME NULL
)
GO

CREATE TABLE WF_ChangeDayoffRequest (
    ChangeDayoffRequestId BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmployeeId INT NULL,
    Reason NVARCHAR(1000) NULL,
    MainType TINYINT NULL,
    DepartmentApproval TINYINT NULL,
    HRApproval TINYINT NULL,
    TrackCode INT NULL,
    FileName NVARCHAR(500) NULL,
    AddBy INT NULL,
    AddDate DATETIME NULL
)
GO

CREATE TABLE WF_CompensationRequestForADayOfRest (
    CompensationRequestForADayOfRestId BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmployeeId INT NULL,
    Reason NVARCHAR(1000) NULL,
    MainType TINYINT NULL,
    DepartmentApproval TINYINT NULL,
    HRApproval TINYINT NULL,
    TrackCode INT NULL,
    FileName NVARCHAR(500) NULL,
    AddBy INT NULL,
    AddDate DATETIME NULL
)
GO

CREATE TABLE WF_CompensationRequestFinalDayRest (
    CompensationRequestFinalDayRestId BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmployeeId INT NULL,
    Reason NVARCHAR(1000) NULL,
    MainType TINYINT NULL,
    DepartmentApproval TINYINT NULL,
    HRApproval TINYINT NULL,
    TrackCode INT NULL,
    FileName NVARCHAR(500) NULL,
    AddBy INT NULL,
    AddDate DATETIME NULL
)
GO

CREATE TABLE EmployeeVacationBalance (
    EmployeeCode INT NOT NULL,
    PYear INT NOT NULL,
    Period INT NOT NULL,
    PAnnual FLOAT NULL, PDayOff FLOAT NULL, PHolidays FLOAT NULL, POther FLOAT NULL,
    DueAnnual FLOAT NULL, DueDayOff FLOAT NULL, DueHolidays FLOAT NULL, DueOther FLOAT NULL,
    CAnnual FLOAT NULL, CDayOff FLOAT NULL, CHolidays FLOAT NULL, COther FLOAT NULL,
    DisAnnual FLOAT NULL, DisDayOff FLOAT NULL, DisHolidays FLOAT NULL, DisOther FLOAT NULL,
    TAnnual FLOAT NULL, TDayOff FLOAT NULL, THolidays FLOAT NULL, TOther FLOAT NULL,
    TAnnualClosingMonth FLOAT NULL, TDayOffClosingMonth FLOAT NULL, THolidaysClosingMonth FLOAT NULL, TOtherClosingMonth FLOAT NULL,
    TAnnualEndYear FLOAT NULL, TDayOffEndYear FLOAT NULL, THolidaysEndYear FLOAT NULL, TOtherEndYear FLOAT NULL,
    TAnnualEndContract FLOAT NULL, TDayOffEndContract FLOAT NULL, THolidaysEndContract FLOAT NULL, TOtherEndContract FLOAT NULL,
    PRIMARY KEY (EmployeeCode, PYear, Period)
)
GO

-- The permission types with a track of their own (LookupRepository.GetPermissionTypes: the permission notices name the type).
IF COL_LENGTH('TimePermissionsType', 'HaveDifferentTrack') IS NULL
ALTER TABLE TimePermissionsType ADD HaveDifferentTrack BIT NULL
GO

-- The vacation types that can't be joined with others in one combined request (LookupRepository.GetVacationTypesNotMultiSelect).
IF COL_LENGTH('VacationType', 'IsMultiSelect') IS NULL
ALTER TABLE VacationType ADD IsMultiSelect BIT NULL
GO

-- The permission and vacation request reports (ReportPermissionRequestDetails, ReportVacationRequestDetails) read whether a request is closed or canceled.
IF COL_LENGTH('WF_PermissionRequest', 'Closed') IS NULL
ALTER TABLE WF_PermissionRequest ADD Closed BIT NOT NULL DEFAULT 0
GO
IF COL_LENGTH('WF_CombinedVacationsRequest', 'Closed') IS NULL
ALTER TABLE WF_CombinedVacationsRequest ADD Closed BIT NOT NULL DEFAULT 0
GO
IF COL_LENGTH('WF_CombinedVacationsRequest', 'Canceled') IS NULL
ALTER TABLE WF_CombinedVacationsRequest ADD Canceled BIT NOT NULL DEFAULT 0
GO

-- The request reports' settings: the loan report's template (50: with the signatures) and whether the promotion report shows the salary details.
INSERT INTO ConfigParameter (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn)
SELECT k, v, 4, ar, en FROM (VALUES
    (N'WFLoanTemplate', N'1', N'نموذج تقرير السلفة', N'Loan report template (50: with the signatures)'),
    (N'WFPromotionReportDisplaySalaryDetials', N'false', N'عرض تفاصيل الراتب في تقرير الترقية', N'Show the salary details in the promotion report')
) AS s(k, v, ar, en)
WHERE NOT EXISTS (SELECT 1 FROM ConfigParameter WHERE ConfigKey = s.k)
GO
