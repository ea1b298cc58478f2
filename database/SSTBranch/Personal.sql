-- The Personal area's tables in the branch database (its lookups, employee file, contracts and requests go through the
-- client's Personal web API): what its repositories read and write themselves. Columns as their SQL names them
-- (BLL.Personal EmployeeGroupRepositry, EmployeeDelegationRepositry, EmployeeRepository.AttendanceSheet; BLL.Dashboard.Personnel:
-- the personnel dashboard, statistics, expiry and missed notifications, required documents), types as their models read them.

-- The employee's dates the expiry and missed notifications watch (ExpiryNotificationsRepository.CategoryColumns), the
-- employee number the payroll dashboards show and the status the delegation's employee list filters on.
ALTER TABLE Employee ADD EmpCode NVARCHAR(50) NULL, Status INT NULL, ProbationEndDate DATETIME NULL, IDExpireDate DATETIME NULL,
    MilitaryExpireDate DATETIME NULL, HealthCardExpireDate DATETIME NULL, DrivingLicenseExpireDate DATETIME NULL,
    RescueCertificateExpireDate DATETIME NULL, SkillTestExpireDate DATETIME NULL, MarineCertificateExpireDate DATETIME NULL,
    CriminalInvestigationExpireDate DATETIME NULL, WorkPermitExpireDate DATETIME NULL, ResidenceExpireDate DATETIME NULL,
    RetirementDate DATETIME NULL
GO

-- The lookups the dashboards and the holidays map name (the screens keep theirs through the Personal web API).
CREATE TABLE Cities (
    CityCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CountryCode INT NULL,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE HRStatus (
    HRStatusCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE Religion (
    ReligionCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

-- A nationality of the country CountryCode: its citizens need no work permit; the new-hiring chart counts them apart.
CREATE TABLE Nationality (
    NationalityCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CountryCode NVARCHAR(20) NULL,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE Qualification (
    QualificationCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE EmployeeQualification (
    EmployeeQualificationCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmployeeCode INT NOT NULL,
    QualificationCode INT NOT NULL,
    QualificationDate DATETIME NULL
)
GO

-- The documents every employee must hand in; an employee without a row of a type misses it.
CREATE TABLE RequiredDocumentType (
    RequiredDocumentTypeCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE EmployeeRequiredDocument (
    EmployeeCode INT NOT NULL,
    RequiredDocumentTypeCode INT NOT NULL,
    DeliveryDate DATETIME NULL,
    PRIMARY KEY (EmployeeCode, RequiredDocumentTypeCode)
)
GO

CREATE TABLE PenaltiesList (
    PenaltyCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    PenaltyCategoryCode INT NULL,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

-- The penalties given (also read by the Appraisal area's attendance points).
CREATE TABLE EmployeePenalty (
    EmployeePenaltyCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmployeeCode INT NOT NULL,
    PenaltyCode INT NOT NULL,
    PenaltyDate DATETIME NOT NULL
)
GO

CREATE TABLE PositionsGroup (
    PositionsGroupCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

-- A position's section and group, read by the positions' lists (PositionRepository).
ALTER TABLE Position ADD SectionCode NVARCHAR(20) NULL
GO
ALTER TABLE Position ADD PositionsGroupCode INT NULL
GO

-- Groups of employees (EmployeeGroupRepositry): a name each, its employees in Employee_EmployeeGroup.
CREATE TABLE EmployeeGroup (
    EmployeeGroupCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    CreatedBy INT NULL,
    CreationDate DATETIME NULL,
    ModifiedBy INT NULL,
    ModificationDate DATETIME NULL
)
GO

CREATE TABLE Employee_EmployeeGroup (
    EmployeeGroupCode INT NOT NULL,
    EmployeeCode INT NOT NULL,
    PRIMARY KEY (EmployeeGroupCode, EmployeeCode)
)
GO

-- Delegations (EmployeeDelegationRepositry): the employee EmployeeId hands the request types of Emp_DelegationDetail
-- (and the sections of Emp_DelegationSection) to DelegatorId from FromDate to ToDate. RowStatusCode 1 active; a deleted
-- delegation keeps its row with the deleted status.
CREATE TABLE Emp_Delegation (
    DelegationId INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmployeeId INT NOT NULL,
    DelegatorId INT NOT NULL,
    FromDate DATETIME NOT NULL,
    ToDate DATETIME NOT NULL,
    RowStatusCode INT NULL,
    IsAddRequest BIT NOT NULL DEFAULT 0,
    CreationDate DATETIME NULL,
    CreationDateHijri NVARCHAR(20) NULL
)
GO

CREATE TABLE Emp_DelegationDetail (
    DelegationId INT NOT NULL,
    DelegationTypeId INT NOT NULL,
    PRIMARY KEY (DelegationId, DelegationTypeId)
)
GO

CREATE TABLE Emp_DelegationSection (
    DelegationId INT NOT NULL,
    SectionCode NVARCHAR(20) NOT NULL,
    PRIMARY KEY (DelegationId, SectionCode)
)
GO

-- The official holidays (one row a holiday, FromDate..ToDate), the employees' vacations as history and their day-off schedules.
CREATE TABLE Holiday (
    HolidayCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    FromDate DATETIME NOT NULL,
    ToDate DATETIME NULL
)
GO

CREATE TABLE VacationHistory (
    VacationHistoryCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmployeeCode INT NOT NULL,
    VacationCode INT NULL,
    FromDate DATETIME NOT NULL,
    ToDate DATETIME NOT NULL,
    Days FLOAT NULL
)
GO

CREATE TABLE TimeScheduleType (
    TimeScheduleTypeCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    DayoffNumber1 INT NULL,
    DayoffNumber2 INT NULL
)
GO

-- The self-service requests the dashboards count: the work-flow's master requests (written by the WorkFlow area's
-- request screens; their signatures are in WorkFlowStaff.sql).
CREATE TABLE WF_MasterRequests (
    MasterRequestCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    MasterRequestNo INT NULL,
    RequestTypeCode INT NOT NULL,
    EmployeeCode INT NULL,
    TrackCode INT NULL,
    MainType TINYINT NOT NULL DEFAULT 0,
    DepartmentApproval TINYINT NOT NULL DEFAULT 0,
    ParentRequestCode INT NULL,
    CancelRequestNumber INT NULL,
    Canceled BIT NOT NULL DEFAULT 0,
    Notes NVARCHAR(MAX) NULL,
    RequestDate DATETIME NULL,
    RequestDateHijri NVARCHAR(20) NULL,
    CreatedBy INT NULL,
    CreationDate DATETIME NULL,
    CreationDateHijri NVARCHAR(20) NULL,
    ModifiedBy INT NULL,
    ModificationDate DATETIME NULL,
    ModificationDateHijri NVARCHAR(20) NULL
)
GO

-- First data: the HR statuses the statistics name, the settings the delegation screen reads by key.
INSERT INTO HRStatus (HRStatusCode, Name, Arabic_Name) VALUES (1, N'Working', N'على رأس العمل'), (2, N'On vacation', N'في إجازة'),
    (3, N'Suspended', N'موقوف'), (4, N'Quit', N'منتهية خدمته')
GO

INSERT INTO ConfigParameter (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn) VALUES
    (N'WfAddRequestToWorkWithEmployeeDelegation', N'false', 4, N'إضافة الطلبات بالتفويض', N'A delegate may add requests for the delegating employee')
GO

-- The privilege codes the screens check by number (CheckAuthorization(n)), held by the group Administrators like the
-- others: the personnel settings (1295 view, 1296 save), the employees' data update (2234 view, 2236 save) and the personnel dashboard's
-- drill-downs (7040 employees of a city, 7041 of a sex, 7043 vacations, 7044 penalties by department, 7045 of a qualification).
INSERT INTO SecurityPrivilege (ID, DescriptionAR, DescriptionEN, PrivilegeType) VALUES
    (1295, N'Personal settings: view', N'Personal settings: view', 1),
    (1296, N'Personal settings: save', N'Personal settings: save', 1),
    (2234, N'Update employee data: view', N'Update employee data: view', 1),
    (2236, N'Update employee data: save', N'Update employee data: save', 1),
    (7040, N'Personnel dashboard: employees of a city', N'Personnel dashboard: employees of a city', 1),
    (7041, N'Personnel dashboard: employees of a sex', N'Personnel dashboard: employees of a sex', 1),
    (7043, N'Personnel dashboard: vacations by department', N'Personnel dashboard: vacations by department', 1),
    (7044, N'Personnel dashboard: penalties by department', N'Personnel dashboard: penalties by department', 1),
    (7045, N'Personnel dashboard: employees of a qualification', N'Personnel dashboard: employees of a qualification', 1)
GO
INSERT INTO SecurityGroupDetail (SecurityGroupID, PrivilegeID, CreationDate, CreatedBy)
SELECT 1, ID, GETDATE(), 1 FROM SecurityPrivilege WHERE ID IN (1295, 1296, 2234, 2236, 7040, 7041, 7043, 7044, 7045)
GO

-- The mails the personnel dashboard's lists send by template code (Models.Base.EmailTemplateCodes): the birthday greeting (38)
-- and the missed required document notice (54, the missed notifications and the required documents lists). Their default
-- templates go with the others in RootData.sql (EmailTemplate is made by Root.sql, which runs after this file).
INSERT INTO EmailTemplateType (EmailTemplateTypeCode, Name, Arabic_Name, IsEditable, AppModuleCode)
SELECT v.Code, v.Name, v.Arabic_Name, 1, 22 FROM (VALUES (38, N'Employee birthday', N'عيد ميلاد موظف'),
    (54, N'Missed required document', N'مستند مطلوب ناقص')) AS v (Code, Name, Arabic_Name)
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplateType t WHERE t.EmailTemplateTypeCode = v.Code)
GO
