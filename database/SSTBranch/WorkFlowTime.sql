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

-- The time permission request screen (PermissionRequest): a request that cancels another names it; the permission
-- types' limits its checks read (empty: no limit), and the settings of those checks (minutes checked per request by
-- WFPermissionCalcMinute 1, or also per month by 2 with WFPermissionFlexibleMaxMinMinute; vacation balance checks off).
IF COL_LENGTH('WF_PermissionRequest', 'CancelRequestNumber') IS NULL
ALTER TABLE WF_PermissionRequest ADD CancelRequestNumber BIGINT NULL
GO
IF COL_LENGTH('TimePermissionsType', 'MaxRequestsPerDay') IS NULL
ALTER TABLE TimePermissionsType ADD MaxRequestsPerDay INT NULL, MaxRequestsPerMonth INT NULL, MaxMinutes INT NULL, MinMinutes INT NULL,
    MaxMonthMinutes INT NULL, HiringFromMonths INT NULL, VacationAffectionCode TINYINT NULL
GO
INSERT INTO ConfigParameter (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn)
SELECT k, v, 4, ar, en FROM (VALUES
    (N'WFPermissionCalcMinute', N'1', N'طريقة التحقق من دقائق الاستئذان', N'How permission minutes are checked (0 none, 1 per request, 2 also per month)'),
    (N'WFPermissionFlexibleMaxMinMinute', N'false', N'تحقق الحد الأدنى والأقصى مع الدقائق المرنة', N'Check the per-request limits with the monthly minutes'),
    (N'VacCheckCalculationWays', N'false', N'التحقق من رصيد الشهر', N'Check the month''s balance'),
    (N'VacBalanceCalcPeriod', N'1', N'فترة حساب الرصيد', N'Balance period (1 the current year)')
) AS s(k, v, ar, en)
WHERE NOT EXISTS (SELECT 1 FROM ConfigParameter WHERE ConfigKey = s.k)
GO

-- The fingerprint and compensation requests as their request and signature screens save them (the older screens that
-- read the branch database): the request's own fields beside the history's, the final signatures' amounts after the
-- factor, and the fingerprint and compensation types those screens read (limits per day and month; what the day is
-- paid with, its factor, and the hours rule).
IF COL_LENGTH('WF_FingerPrintRequest', 'FingerPrintTypeCode') IS NULL
ALTER TABLE WF_FingerPrintRequest ADD FingerPrintTypeCode INT NULL, RequestDate DATETIME NULL, RequestDateHijri NVARCHAR(20) NULL,
    RequestTime TIME NULL, CancelRequestNumber BIGINT NULL, RequesStatus TINYINT NULL, Closed BIT NULL, AddDateHijri NVARCHAR(20) NULL
GO
IF COL_LENGTH('WF_CompensationRequestForADayOfRest', 'CompensationAllowanceTypeCode') IS NULL
ALTER TABLE WF_CompensationRequestForADayOfRest ADD CompensationAllowanceTypeCode INT NULL, RequestDate DATETIME NULL,
    RequestDateHijri NVARCHAR(20) NULL, DependOn INT NULL, AllowanceType INT NULL, FactorTypeCode INT NULL, Factor FLOAT NULL,
    BalanceFactor FLOAT NULL, CostCenter NVARCHAR(200) NULL, Period TINYINT NULL, PYear SMALLINT NULL, FinalApprovalTrackCode INT NULL,
    FinalApproval TINYINT NULL, CancelRequestNumber BIGINT NULL, RequesStatus TINYINT NULL, Closed BIT NULL, AddDateHijri NVARCHAR(20) NULL
GO
IF COL_LENGTH('WF_CompensationRequestFinalDayRestSignature', 'CompensationDayAfterFactor') IS NULL
ALTER TABLE WF_CompensationRequestFinalDayRestSignature ADD CompensationDayAfterFactor FLOAT NULL, CompensationBalanceAfterFactor FLOAT NULL,
    CompensationMoneyAfterFactor FLOAT NULL, CompensationOverTimeAfterFactor FLOAT NULL
GO
IF OBJECT_ID(N'WF_FingerPrintType', 'U') IS NULL
CREATE TABLE WF_FingerPrintType (
    FingerPrintTypeCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    RequestMaxNumberInMonth INT NULL,
    RequestMaxNumberPeDay INT NULL,
    FingerPrintByProject BIT NULL
)
GO
IF OBJECT_ID(N'WF_CompensationAllowanceType', 'U') IS NULL
CREATE TABLE WF_CompensationAllowanceType (
    CompensationAllowanceTypeCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    AllowanceType INT NULL,
    FactorTypeCode INT NULL,
    BalanceFactorTypeCode INT NULL,
    VacationType INT NULL,
    ShiftCode INT NULL,
    WorkingHourExchangeCode INT NULL,
    DeserveOverTime BIT NOT NULL DEFAULT 0
)
GO
-- First data: a fingerprint type (three a month, one a day, not a project's), a compensation paid as leave by the day
-- (not tied to a vacation type), the factor types (CompensationRequestDayFactorTypes), and default tracks of one step signed by admin
-- for the compensation request (21) and its final approval (22), admin's employee put on the fingerprint track (the
-- fingerprint form takes no default track).
INSERT INTO WF_FingerPrintType (Name, Arabic_Name, RequestMaxNumberInMonth, RequestMaxNumberPeDay, FingerPrintByProject)
SELECT N'Forgotten fingerprint', N'نسيان البصمة', 3, 1, 0 WHERE NOT EXISTS (SELECT 1 FROM WF_FingerPrintType)
GO
INSERT INTO WF_CompensationAllowanceType (Name, Arabic_Name, AllowanceType, FactorTypeCode, VacationType, WorkingHourExchangeCode)
SELECT N'Day of rest leave', N'رصيد عن يوم الراحة', 1, 3, 0, 3 WHERE NOT EXISTS (SELECT 1 FROM WF_CompensationAllowanceType)
GO
INSERT INTO WF_FactorType (FactorTypeCode, Name, Arabic_Name)
SELECT v.Code, v.Name, v.NameAr FROM (VALUES (1, N'Hour', N'ساعة'), (2, N'Minute', N'دقيقة'), (3, N'Day', N'يوم')) AS v (Code, Name, NameAr)
WHERE NOT EXISTS (SELECT 1 FROM WF_FactorType f WHERE f.FactorTypeCode = v.Code)
GO
INSERT INTO WF_Track (TrackName, TrackNameEn, RequestTypeId, IsDefault)
SELECT N'المسار الافتراضي', N'Default track', v.Id, 1 FROM (VALUES (21), (22)) AS v (Id)
WHERE NOT EXISTS (SELECT 1 FROM WF_Track t WHERE t.RequestTypeId = v.Id AND t.IsDefault = 1)
GO
INSERT INTO WF_TrackDetail (TrackId, StepNumber, UserId)
SELECT t.TrackId, 1, 1 FROM WF_Track t
WHERE t.IsDefault = 1 AND t.RequestTypeId IN (21, 22) AND NOT EXISTS (SELECT 1 FROM WF_TrackDetail d WHERE d.TrackId = t.TrackId)
GO
INSERT INTO WF_EmployeeTrack (EmployeeCode, RequestTypeId, TrackId)
SELECT 1, t.RequestTypeId, t.TrackId FROM WF_Track t
WHERE t.IsDefault = 1 AND t.RequestTypeId = 6 AND EXISTS (SELECT 1 FROM Employee e WHERE e.EmployeeCode = 1)
    AND NOT EXISTS (SELECT 1 FROM WF_EmployeeTrack et WHERE et.EmployeeCode = 1 AND et.RequestTypeId = t.RequestTypeId)
GO
-- The compensation final signature screen's privileges (Models.Base.Permissions), held by the Administrators group.
INSERT INTO SecurityPrivilege (ID, DescriptionAR, DescriptionEN)
SELECT v.Id, v.Name, v.Name FROM (VALUES (36211, N'WorkFlow.CompensationRequestFinalSignature'),
    (36212, N'WorkFlow.CompensationRequestFinalSignature.Add'), (36213, N'WorkFlow.CompensationRequestFinalSignature.Edit')) AS v (Id, Name)
WHERE NOT EXISTS (SELECT 1 FROM SecurityPrivilege p WHERE p.ID = v.Id)
GO
INSERT INTO SecurityGroupDetail (SecurityGroupID, PrivilegeID, CreationDate, CreatedBy)
SELECT 1, p.ID, GETDATE(), 1 FROM SecurityPrivilege p
WHERE p.ID IN (36211, 36212, 36213) AND NOT EXISTS (SELECT 1 FROM SecurityGroupDetail d WHERE d.SecurityGroupID = 1 AND d.PrivilegeID = p.ID)
GO
-- The compensation form's settings: no attendance or mission check before the request, a requested day taken as a day off.
INSERT INTO ConfigParameter (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn)
SELECT k, v, 4, ar, en FROM (VALUES
    (N'WFCheckEligibilityBeforeCompensationRequest', N'false', N'التحقق من الاستحقاق قبل طلب التعويض', N'Check eligibility before a compensation request'),
    (N'WFCheckDayOffDependOn', N'0', N'التحقق من يوم الراحة حسب', N'A day off is checked by')
) AS c (k, v, ar, en) WHERE NOT EXISTS (SELECT 1 FROM ConfigParameter p WHERE p.ConfigKey = c.k)
GO

-- The older overtime request screen (OverTimeRequestController) writes these columns too: the day range, the factor and
-- cost, how the overtime is paid (OvertimeEffectCode) and what it depends on (DependOn: 0 attendance, 1 a vacation,
-- 2 a time permission), the section and cost centre charged, the payroll period, the cancel request's link and the
-- final (after attendance) approval's state. Hours and minutes are kept with their fractions.
IF COL_LENGTH('WF_OverTimeRequest', 'RequestDateTo') IS NULL
ALTER TABLE WF_OverTimeRequest ADD RequestDateTo DATETIME NULL, RequestDateToHijri NVARCHAR(20) NULL, Factor FLOAT NULL, Cost FLOAT NULL,
    OvertimeEffectCode INT NULL, DependOn TINYINT NULL, PermissionRequestId BIGINT NULL, VacationDate DATETIME NULL, VacationCode TINYINT NULL,
    SectionCode NVARCHAR(50) NULL, CostCenter NVARCHAR(50) NULL, PYear SMALLINT NULL, Period TINYINT NULL, CancelRequestNumber BIGINT NULL,
    Closed BIT NULL, RequesStatus TINYINT NULL, FinalApproval TINYINT NULL, FinalApprovalTrackCode INT NULL, UpdatedFromFinal BIT NULL,
    AddDateHijri NVARCHAR(20) NULL
GO
ALTER TABLE WF_OverTimeRequest ALTER COLUMN HoursCount FLOAT NULL
GO
ALTER TABLE WF_OverTimeRequest ALTER COLUMN MinutesCount FLOAT NULL
GO

-- The days of an overtime request over several days (WFDisplayOverTimeRequestToDate on, no final approval).
IF OBJECT_ID(N'WF_OverTimeRequestDetails', 'U') IS NULL
CREATE TABLE WF_OverTimeRequestDetails (
    OverTimeRequestDetailsId BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    OverTimeRequestId BIGINT NOT NULL,
    RequestDetailDate DATETIME NOT NULL
)
GO

-- The overtime types with their factors: by time of day (morning, evening, evening of a holiday; OverTimeTypeCode) and
-- for a day off and an official holiday (OverTimeTypes).
IF OBJECT_ID(N'OvertimeType', 'U') IS NULL
CREATE TABLE OvertimeType (
    OvertimeTypeCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    Factor FLOAT NULL,
    BalanceFactor FLOAT NULL,
    FromTime TIME NULL,
    ToTime TIME NULL,
    CanEditCostCenter BIT NOT NULL DEFAULT 0
)
GO
INSERT INTO OvertimeType (OvertimeTypeCode, Name, Arabic_Name, Factor, BalanceFactor, FromTime, ToTime)
SELECT v.c, v.n, v.a, v.f, v.f, CAST(v.ft AS time), CAST(v.tt AS time) FROM (VALUES
    (1, N'Morning overtime', N'عمل إضافي صباحي', 1.25, '06:00', '16:00'),
    (2, N'Evening overtime', N'عمل إضافي مسائي', 1.5, '16:00', '06:00'),
    (3, N'Evening overtime on a holiday', N'عمل إضافي مسائي في العطلة', 2.0, '16:00', '06:00'),
    (4, N'Day off overtime', N'عمل إضافي في يوم الراحة', 2.0, NULL, NULL),
    (5, N'Official holiday overtime', N'عمل إضافي في العطلة الرسمية', 2.0, NULL, NULL)
) AS v (c, n, a, f, ft, tt) WHERE NOT EXISTS (SELECT 1 FROM OvertimeType t WHERE t.OvertimeTypeCode = v.c)
GO

-- The group overtime screen (OverTimeSymphonyRequestController) also writes the payroll period, the cancel request's
-- link and the last change.
IF COL_LENGTH('WF_OverTimeSymphonyRequest', 'CancelRequestNumber') IS NULL
ALTER TABLE WF_OverTimeSymphonyRequest ADD CancelRequestNumber BIGINT NULL, Closed BIT NULL, PYear SMALLINT NULL, Period TINYINT NULL,
    RecordChangeDate DATETIME NULL, RecordLastChangeBy INT NULL
GO

-- The overtime settings the older overtime screens read (CommonHelper.GetConfigParameter): no extra checks by default,
-- one request a day, between one and twelve hours, no final approval.
INSERT INTO ConfigParameter (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn)
SELECT k, v, 4, ar, en FROM (VALUES
    (N'WFChangeOvertimeTrack', N'false', N'تغيير مسار العمل الإضافي فوق الميزانية', N'Change the overtime track over the budget'),
    (N'WFCheckEligibilityBeforeOverTimeRequest', N'false', N'التحقق من الاستحقاق قبل طلب العمل الإضافي', N'Check the eligibility before an overtime request'),
    (N'WFDependsOnTheMonthOfClosure', N'false', N'الطلبات حسب شهر الإغلاق', N'Requests within the open payroll month'),
    (N'WFDisplayOverTimeRequestToDate', N'false', N'طلب العمل الإضافي لعدة أيام', N'Overtime requests over several days'),
    (N'WFIsOvertimeRequestNeedSectionApproval', N'false', N'اعتماد قسم الموظف للعمل الإضافي', N'Overtime of another section needs its approval'),
    (N'WFMaxOverTimeHoursCount', N'12', N'أقصى عدد ساعات للعمل الإضافي', N'Maximum overtime hours'),
    (N'WFMinOverTimeHoursCount', N'0', N'أقل عدد ساعات للعمل الإضافي', N'Minimum overtime hours'),
    (N'WFNotAcceptOverTimeInDayOff', N'false', N'رفض العمل الإضافي في يوم الراحة', N'No overtime on a day off'),
    (N'WFNotAcceptOverTimeInHoliday', N'false', N'رفض العمل الإضافي في العطلات', N'No overtime on a holiday'),
    (N'WFOverTimeCountPerDay', N'1', N'عدد طلبات العمل الإضافي في اليوم', N'Overtime requests a day'),
    (N'WFOverTimeFinalRequired', N'false', N'الاعتماد النهائي للعمل الإضافي', N'Overtime final approval required'),
    (N'WFOverTimeHoursCountForChangeTrack', N'0', N'ساعات تغيير مسار العمل الإضافي', N'Overtime hours that change the track'),
    (N'WFOverTimeNumberShiftHours', N'8', N'ساعات الوردية للعمل الإضافي', N'Shift hours of an overtime'),
    (N'WFOvertimeRelatedIsToVacation', N'false', N'العمل الإضافي مرتبط بإجازة', N'Overtime related to a vacation'),
    (N'WFOvertimeRelatedToVacationCode', N'0', N'نوع الإجازة المرتبطة بالعمل الإضافي', N'Vacation type of an overtime'),
    (N'WfCalculateOvertimeBeforeShift', N'false', N'حساب العمل الإضافي قبل الوردية', N'Count overtime before the shift')
) AS c (k, v, ar, en) WHERE NOT EXISTS (SELECT 1 FROM ConfigParameter p WHERE p.ConfigKey = c.k)
GO

-- The fingerprint and compensation requests' mails (EmailTemplateCodes / EmailTemplatesCodes; fields of
-- FingerPrintRequestFields and CompensationRequestDayFields): saved, cancelled, waiting for a signer, approved, refused.
INSERT INTO EmailTemplateType (EmailTemplateTypeCode, Name, Arabic_Name, IsEditable)
SELECT v.Code, v.Name, v.Name, 1 FROM (VALUES (46, N'Fingerprint request cancelled'), (47, N'Fingerprint request'),
    (36201, N'Fingerprint request waiting'), (36202, N'Fingerprint request approved'), (36203, N'Fingerprint request refused'),
    (12, N'Compensation request cancelled'), (103, N'Compensation request'), (118, N'Compensation request waiting'),
    (9, N'Compensation request approved'), (31, N'Compensation request refused'), (27, N'Compensation request final approval'),
    (24, N'Compensation request final approval waiting'), (25, N'Compensation request final approved'), (26, N'Compensation request final refused')
) AS v (Code, Name) WHERE NOT EXISTS (SELECT 1 FROM EmailTemplateType t WHERE t.EmailTemplateTypeCode = v.Code)
GO
INSERT INTO EmailTemplate (EmailTemplateTypeCode, Name, Arabic_Name, Subject, Body, IsDefault)
SELECT t.EmailTemplateTypeCode, t.Name, t.Arabic_Name, t.Name,
    N'<p>@Model.ReceiverUserNameEn: ' + t.Name + N' of @Model.EmployeeName (@Model.RequestDate), @Model.SignatoryName. @Model.SignatureLink</p>', 1
FROM EmailTemplateType t WHERE t.EmailTemplateTypeCode IN (46, 47, 36201, 36202, 36203, 12, 103, 118, 9, 31, 27, 24, 25, 26)
    AND NOT EXISTS (SELECT 1 FROM EmailTemplate e WHERE e.EmailTemplateTypeCode = t.EmailTemplateTypeCode)
GO

-- The day a day-off change request moves the employee's day off to (the group overtime form reads it: ChangeDayoffRequestRepository.CheckEmployeeChangeDayOff).
IF COL_LENGTH('WF_ChangeDayoffRequest', 'RequestDate') IS NULL
ALTER TABLE WF_ChangeDayoffRequest ADD RequestDate DATETIME NULL
GO
-- Whether an overtime type is closed (a closed type is not offered on the group overtime form).
IF COL_LENGTH('OvertimeType', 'IsClose') IS NULL
ALTER TABLE OvertimeType ADD IsClose BIT NOT NULL DEFAULT 0
GO

-- The disclaimer that may follow a combined vacation (DisclaimerRequestSignature, RequestTypeId 11 on the vacation's
-- UnitNumber): its track and its state on the vacation's rows.
IF COL_LENGTH(N'WF_CombinedVacationsRequest', N'DisclaimerTrackCode') IS NULL
ALTER TABLE WF_CombinedVacationsRequest ADD DisclaimerTrackCode INT NULL, DisclaimerDepartmentApproval TINYINT NULL
GO

-- The request type the overtime signature screen links an approved request's final approval to (RequestType.OverTimeRequestForAll).
SET IDENTITY_INSERT WF_RequestType ON
GO
INSERT INTO WF_RequestType (RequestTypeId, RequestTypeName, RequestTypeNameEn, NotifSignCountAction, NotifSignCountController, NotifSignCountArea)
SELECT 58, N'الاعتماد النهائي لطلبات العمل الإضافي', N'Overtime requests final approval', N'Index', N'OverTimeRequestFinalSignatureApi', N'WorkFlow'
WHERE NOT EXISTS (SELECT 1 FROM WF_RequestType WHERE RequestTypeId = 58)
GO
SET IDENTITY_INSERT WF_RequestType OFF
GO

-- The group overtime form takes the filer's own overtime track (no default): the admin employee gets the default one.
INSERT INTO WF_EmployeeTrack (EmployeeCode, RequestTypeId, TrackId)
SELECT 1, t.RequestTypeId, t.TrackId FROM WF_Track t
WHERE t.IsDefault = 1 AND t.RequestTypeId = 3 AND EXISTS (SELECT 1 FROM Employee e WHERE e.EmployeeCode = 1)
    AND NOT EXISTS (SELECT 1 FROM WF_EmployeeTrack et WHERE et.EmployeeCode = 1 AND et.RequestTypeId = t.RequestTypeId)
GO

-- The overtime sheet upload reads the employees' basic salary as the payroll's salary details (band 1, an item counted in the
-- total): the employees' fixed salary items under that name.
IF COL_LENGTH('Basis', 'OutofTotal') IS NULL
ALTER TABLE Basis ADD OutofTotal BIT NOT NULL DEFAULT 0
GO
IF OBJECT_ID(N'Salary_Details', 'V') IS NULL
EXEC('CREATE VIEW Salary_Details AS SELECT EmployeeCode, BandCode, ItemValue AS Amount FROM EmployeeBasis')
GO

-- The older overtime final signature screen (OverTimeRequestFinalSignatureController) saves with each reply the actual
-- minutes (all, or split morning/evening for the mixed type), the type and the attendance's times of the overtime.
IF COL_LENGTH('WF_OverTimeRequestFinalSignature', 'ActualMinutes') IS NULL
ALTER TABLE WF_OverTimeRequestFinalSignature ADD ActualMinutes FLOAT NULL, ActualMinutesMorning FLOAT NULL, ActualMinutesEvening FLOAT NULL,
    OvertimeTypeCode INT NULL, OverTimeFromAttandance NVARCHAR(20) NULL, OverTimeToAttandance NVARCHAR(20) NULL
GO

-- Its settings: the final figures from the attendance only (off: the smaller of the request's and the attendance's), and
-- the final hours placed as shift hours (off: the minimum, maximum and shift-hours checks apply).
INSERT INTO ConfigParameter (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn)
SELECT k, v, 4, ar, en FROM (VALUES
    (N'WFOvertimeFinalFromTimeAttandanceOnly', N'false', N'الاعتماد النهائي للعمل الإضافي من الحضور فقط', N'Overtime final figures from the attendance only'),
    (N'WFPlacementOvertimeFinalHoursToShifthours', N'false', N'تحويل ساعات الاعتماد النهائي إلى ساعات وردية', N'Overtime final hours as shift hours')
) AS c (k, v, ar, en) WHERE NOT EXISTS (SELECT 1 FROM ConfigParameter p WHERE p.ConfigKey = c.k)
GO

-- The older combined vacation screen's columns (the request's replacement employee, mission place, month, cancelled
-- request, effect days and times).
IF COL_LENGTH(N'WF_CombinedVacationsRequest', N'ReplacementEmployeeCode') IS NULL
ALTER TABLE WF_CombinedVacationsRequest ADD ReplacementEmployeeCode INT NULL, MissionPlaceCode INT NULL, PYear INT NULL, Period INT NULL,
    CancelRequestNumber BIGINT NULL, AddDateHijri NVARCHAR(20) NULL, EffectDaysCount FLOAT NULL, TimeFrom DATETIME NULL, TimeTo DATETIME NULL
GO

-- The vacation types' monthly limit and the permission types offered on the vacation request screen.
IF COL_LENGTH(N'VacationType', N'MaxDaysPerMonth') IS NULL
ALTER TABLE VacationType ADD MaxDaysPerMonth INT NULL
GO
IF COL_LENGTH(N'TimePermissionsType', N'IsShowInVacationsReq') IS NULL
ALTER TABLE TimePermissionsType ADD IsShowInVacationsReq BIT NOT NULL DEFAULT 0
GO

-- The vacation types' switches the vacation request screens read (closed types are not offered).
IF COL_LENGTH(N'VacationType', N'IsClosed') IS NULL
ALTER TABLE VacationType ADD IsClosed BIT NULL, ShowInAddEmployees BIT NOT NULL DEFAULT 1, ShowInWorkFlow BIT NOT NULL DEFAULT 1, ShowInVacationTime BIT NOT NULL DEFAULT 1
GO

-- The older combined vacation screen's settings, and the balance periods the form names (a period setting's value is
-- the code of its ConfigLookup row).
IF NOT EXISTS (SELECT 1 FROM ConfigLookup WHERE ConfigLookupCode = 1)
BEGIN
SET IDENTITY_INSERT ConfigLookup ON
INSERT INTO ConfigLookup (ConfigLookupCode, ConfigLookupGroup, ConfigLookupValue, NameAr, NameEn) VALUES (1, N'VacBalanceCalcPeriod', N'1', N'السنة الحالية', N'The current year')
SET IDENTITY_INSERT ConfigLookup OFF
END
GO
INSERT INTO ConfigParameter (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn)
SELECT k, v, 4, ar, en FROM (VALUES
    (N'VacDayoffBalanceCalcPeriod', N'1', N'فترة حساب رصيد الراحات', N'Day off balance period'),
    (N'VacHolidayBalanceCalcPeriod', N'1', N'فترة حساب رصيد الأعياد', N'Holiday balance period'),
    (N'VacOtherBalanceCalcPeriod', N'1', N'فترة حساب رصيد الإجازات الأخرى', N'Other vacations balance period'),
    (N'VacCompensationDateRequired', N'false', N'تاريخ التعويض مطلوب', N'Compensation date required'),
    (N'VacOverlappingVacation', N'false', N'السماح بتداخل الإجازات', N'Allow overlapping vacations'),
    (N'WFAllowMultipleVacationRequest', N'false', N'تقسيم الإجازة على الراحات والأعياد', N'Split a vacation over days off and holidays'),
    (N'WFAddSplitDayOffAndHoliday', N'false', N'إضافة الراحات والأعياد عند التقسيم', N'Add days off and holidays when splitting'),
    (N'WFDiscountDayOffAndHolidayFromAnuual', N'false', N'خصم الراحات والأعياد من السنوية', N'Discount days off and holidays from the annual vacation'),
    (N'WFDayoffVacationCode', N'2', N'نوع إجازة الراحات', N'Day off vacation type'),
    (N'WFHolidayVacationCode', N'3', N'نوع إجازة الأعياد', N'Holiday vacation type'),
    (N'WFReplacementApprove', N'false', N'موافقة الموظف البديل', N'The replacement employee approves'),
    (N'WFShowAnnualBalance', N'true', N'إظهار رصيد السنوية', N'Show the annual balance'),
    (N'WFShowDayoffBalance', N'true', N'إظهار رصيد الراحات', N'Show the day off balance'),
    (N'WFShowHolidayBalance', N'true', N'إظهار رصيد الأعياد', N'Show the holiday balance'),
    (N'WFVacShowOtherBalance', N'true', N'إظهار رصيد الإجازات الأخرى', N'Show the other vacations balance')
) AS s(k, v, ar, en)
WHERE NOT EXISTS (SELECT 1 FROM ConfigParameter WHERE ConfigKey = s.k)
GO

-- The plainest vacation types (VacationCollectCode: 1 annual, 2 day off, 3 holiday; none for an unpaid vacation).
INSERT INTO VacationType (VacationCode, Name, Arabic_Name, VacationCollectCode)
SELECT c, n, a, k FROM (VALUES (1, N'Annual', N'سنوية', 1), (2, N'Day off', N'راحات', 2), (3, N'Holiday', N'أعياد', 3), (8, N'Unpaid', N'بدون راتب', NULL)) AS s(c, n, a, k)
WHERE NOT EXISTS (SELECT 1 FROM VacationType WHERE VacationCode = s.c)
GO
