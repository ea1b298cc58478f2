-- The branch database (the Branch row's DatabaseName in SSTApp): the tables of the shared layers that the sign-in, the
-- session, the home page and its tabs read and write. Columns as the repositories' SQL names them (BLL.Common
-- Security*/ConfigParameter/AppModule/Location..., BLL.Personal.EmployeeRepository, BLL.WorkFlow lookups), types as
-- their models read them. The areas' tables are in files of their own beside this one.

-- Users, groups and privileges (SecurityUserRepository, SecurityGroupRepository, SecurityRepository). Passwords are
-- kept as BLL.Base.EncryptionManager.Encrypt gives them. A user holds the privileges of the group and those in
-- SecurityUserDetail.
CREATE TABLE SecurityGroup (
    SecurityGroupCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    SecurityLevel INT NOT NULL DEFAULT 0,
    GeneralType INT NULL,
    IsDefault BIT NOT NULL DEFAULT 0,
    IsEditable BIT NOT NULL DEFAULT 1,
    UserTypeCode INT NULL
)
GO

CREATE TABLE SecurityUser (
    SecurityUserCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ClientUserCode INT NULL,
    UserName NVARCHAR(100) NOT NULL,
    Password NVARCHAR(500) NULL,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    Email NVARCHAR(200) NULL,
    EmployeeCode INT NULL,
    SecurityGroupCode INT NULL,
    SecurityLevel INT NULL,
    DefaultBranchId INT NULL,
    LocationCode INT NULL,
    IsActive BIT NOT NULL DEFAULT 1,
    IsGeneral BIT NOT NULL DEFAULT 0,
    IsHr BIT NOT NULL DEFAULT 0,
    IsEditable BIT NOT NULL DEFAULT 1,
    RecieveEmailNotifications BIT NOT NULL DEFAULT 0,
    RandomPasswordStatus INT NOT NULL DEFAULT 0,
    UserImage NVARCHAR(500) NULL,
    SignaturePhoto NVARCHAR(500) NULL,
    Skin NVARCHAR(50) NULL,
    Lang NVARCHAR(10) NULL,
    MobileLang NVARCHAR(10) NULL,
    UserId NVARCHAR(200) NULL,
    DefaultMenuCode INT NULL
)
GO

-- Every privilege code the screens check (ID), with the menu it belongs to; PrivilegeType 1 is a screen's privilege.
CREATE TABLE SecurityPrivilege (
    ID INT NOT NULL PRIMARY KEY,
    DescriptionAR NVARCHAR(500) NULL,
    DescriptionEN NVARCHAR(500) NULL,
    SystemMenuCode INT NULL,
    PrivilegeType TINYINT NULL
)
GO

CREATE TABLE SecurityGroupDetail (
    SecurityGroupID INT NOT NULL,
    PrivilegeID INT NOT NULL,
    CreationDate DATETIME NULL,
    CreatedBy INT NULL,
    PRIMARY KEY (SecurityGroupID, PrivilegeID)
)
GO

CREATE TABLE SecurityUserDetail (
    SecurityUserID INT NOT NULL,
    SecurityGroupID INT NULL,
    PrivilegeID INT NOT NULL,
    CreationDate DATETIME NULL,
    CreatedBy INT NULL,
    PRIMARY KEY (SecurityUserID, PrivilegeID)
)
GO

-- The menus (ControllerName "/Controller" or "/Area/Controller") and the modules each belongs to.
CREATE TABLE SystemMenu (
    SystemMenuCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    ParentID INT NULL,
    ControllerName NVARCHAR(200) NULL,
    ActionName NVARCHAR(200) NULL,
    ImageURL NVARCHAR(500) NULL,
    HTTPMethod NVARCHAR(10) NULL,
    Sequence INT NULL,
    IsVisible BIT NOT NULL DEFAULT 1,
    ShowInPrivilegePage BIT NOT NULL DEFAULT 1
)
GO

CREATE TABLE SystemMenuModule (
    SystemMenuCode INT NOT NULL,
    AppModuleCode INT NOT NULL,
    PRIMARY KEY (SystemMenuCode, AppModuleCode)
)
GO

-- The user's own settings (SecurityRepository.Home): default page per main menu, favourite menus, e-mail notifications.
CREATE TABLE SecurityUserDefaultMenu (
    SecurityUserCode INT NOT NULL,
    ParentMenuCode INT NOT NULL,
    DefaultMenuCode INT NULL,
    PRIMARY KEY (SecurityUserCode, ParentMenuCode)
)
GO

CREATE TABLE SecurityUserFavoriteMenu (
    SecurityUserCode INT NOT NULL,
    SystemMenuCode INT NOT NULL,
    OrderNo INT NULL,
    PRIMARY KEY (SecurityUserCode, SystemMenuCode)
)
GO

CREATE TABLE SecurityUserEmailNotification (
    SecurityUserCode INT NOT NULL,
    EmailTemplateTypeCode INT NOT NULL,
    PRIMARY KEY (SecurityUserCode, EmailTemplateTypeCode)
)
GO

CREATE TABLE SecurityUserEmailTemplateType (
    SecurityUserCode INT NOT NULL,
    EmailTemplateTypeCode INT NOT NULL,
    IsStopped BIT NOT NULL DEFAULT 0,
    PRIMARY KEY (SecurityUserCode, EmailTemplateTypeCode)
)
GO

-- Sign-ins, successful or not (the first-sign-in check, the lock-out after failed tries).
CREATE TABLE SecurityLoginLog (
    LoginLogCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    SecurityUserCode INT NOT NULL,
    LoginDate DATETIME NOT NULL,
    IPAddress NVARCHAR(50) NULL,
    HostName NVARCHAR(200) NULL,
    IsSuccess BIT NOT NULL DEFAULT 0
)
GO

-- What the user may see: employees (FullOption: with their full data), sections, single employees in or out of the
-- user's organisation.
CREATE TABLE SecurityUserEmployee (
    SecurityUserCode INT NOT NULL,
    EmployeeCode INT NOT NULL,
    LocationCode INT NULL,
    FullOption BIT NOT NULL DEFAULT 0,
    PRIMARY KEY (SecurityUserCode, EmployeeCode)
)
GO

CREATE TABLE SecurityUserSection (
    SecurityUserCode INT NOT NULL,
    SectionCode NVARCHAR(20) NOT NULL,
    LocationCode INT NULL,
    PRIMARY KEY (SecurityUserCode, SectionCode)
)
GO

CREATE TABLE UserEmployeeOrganization (
    UserEmployeeOrgCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    SecurityUserCode INT NOT NULL,
    EmployeeCode INT NOT NULL,
    IsExcluded BIT NOT NULL DEFAULT 0
)
GO

-- The authorities (CEO 1, administrative communication 2, ...) of each location and the users who hold them.
CREATE TABLE Authority (
    AuthorityCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    LocationCode INT NULL,
    AuthorityKind INT NULL,
    AuthoritySerial NVARCHAR(50) NULL,
    ExternalAuthoritySerial NVARCHAR(50) NULL
)
GO

CREATE TABLE SecurityUserAuthority (
    SecurityUserAuthorityCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    SecurityUserCode INT NOT NULL,
    AuthorityCode INT NOT NULL,
    IsDefault BIT NOT NULL DEFAULT 0,
    CreatedBy INT NULL,
    CreationDate DATETIME NULL
)
GO

-- The client's users, the mobile application's tokens, the users' kinds.
CREATE TABLE ClientUser (
    ClientUserCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    UserName NVARCHAR(100) NULL,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    Email NVARCHAR(200) NULL
)
GO

CREATE TABLE MobileToken (
    SecurityUserCode INT NOT NULL PRIMARY KEY,
    Token NVARCHAR(1000) NULL
)
GO

CREATE TABLE WF_UserType (
    UserTypeId INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    HaveEmployee BIT NOT NULL DEFAULT 0
)
GO

-- The application's modules and their licence in this branch, copied from the licence server's grants
-- (AppModuleRepository); AppModuleCode as Models.Base.AppModule and SystemModules number them.
CREATE TABLE AppModule (
    AppModuleCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    IsLicensed BIT NOT NULL DEFAULT 0,
    LicenseNumber NVARCHAR(500) NULL
)
GO

-- Settings by key (ConfigParameterRepository), their categories and the values a setting may take.
CREATE TABLE ConfigCategory (
    ConfigCategoryCode INT NOT NULL PRIMARY KEY,
    NameAr NVARCHAR(200) NULL,
    NameEn NVARCHAR(200) NULL
)
GO

CREATE TABLE ConfigParameter (
    ConfigKey NVARCHAR(100) NOT NULL PRIMARY KEY,
    ConfigValue NVARCHAR(MAX) NULL,
    ConfigCategoryCode INT NOT NULL DEFAULT 1,
    RequestTypeId INT NULL,
    DescriptionAr NVARCHAR(500) NULL,
    DescriptionEn NVARCHAR(500) NULL,
    ConfigLookupGroup NVARCHAR(100) NULL,
    IsVisible BIT NOT NULL DEFAULT 1,
    ModifiedBy INT NULL,
    ModificationDate DATETIME NULL
)
GO

CREATE TABLE ConfigLookup (
    ConfigLookupCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ConfigLookupGroup NVARCHAR(100) NOT NULL,
    ConfigLookupValue NVARCHAR(200) NULL,
    NameAr NVARCHAR(200) NULL,
    NameEn NVARCHAR(200) NULL
)
GO

-- The last update applied to the database (the version the home page shows).
CREATE TABLE ConfigurationUpdate (
    UpdateNumber INT NOT NULL PRIMARY KEY
)
GO

-- The organisation: locations (IsMain: the main one), divisions, departments, sections, positions, levels.
CREATE TABLE Location (
    LocationCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    IsMain BIT NOT NULL DEFAULT 0,
    LocationLogo NVARCHAR(500) NULL,
    ManagerCode INT NULL
)
GO

CREATE TABLE Division (
    DivisionCode NVARCHAR(20) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    LocationCode INT NULL,
    ManagerCode INT NULL,
    CentralCode NVARCHAR(20) NULL
)
GO

CREATE TABLE Department (
    DepartmentCode NVARCHAR(20) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    DivisionCode NVARCHAR(20) NULL,
    ManagerCode INT NULL,
    CentralCode NVARCHAR(20) NULL
)
GO

CREATE TABLE Section (
    SectionCode NVARCHAR(20) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    DepartmentCode NVARCHAR(20) NULL,
    DivisionCode NVARCHAR(20) NULL,
    LocationCode INT NULL,
    ManagerCode INT NULL,
    CostCenterCode NVARCHAR(20) NULL,
    CentralCode NVARCHAR(20) NULL,
    Status BIT NOT NULL DEFAULT 1
)
GO

CREATE TABLE Position (
    PositionCode NVARCHAR(20) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    JobCategoryCode INT NULL,
    JobDescriptionFileName NVARCHAR(500) NULL,
    BudgetNumber INT NULL,
    MinimumSalary FLOAT NULL,
    MaximumSalary FLOAT NULL,
    CentralCode NVARCHAR(20) NULL
)
GO

CREATE TABLE Level (
    LevelCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    CentralCode NVARCHAR(20) NULL
)
GO

CREATE TABLE Country (
    CountryCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE City (
    CityCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CountryCode INT NULL,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE Currency (
    CurrencyCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

-- The employees as EmployeeRepository and the shared layers read them (the payroll keeps them: codes are given).
-- Sex: 1 man, 0 woman.
CREATE TABLE Employee (
    EmployeeCode INT NOT NULL PRIMARY KEY,
    English_Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    EMail NVARCHAR(200) NULL,
    Mobile NVARCHAR(50) NULL,
    Sex BIT NULL,
    Active BIT NOT NULL DEFAULT 1,
    EmployeeType INT NULL,
    GeneralTypeCode INT NULL,
    BirthDate DATETIME NULL,
    HiringDate DATETIME NULL,
    HiringDateHijri NVARCHAR(20) NULL,
    ExperienceDate DATETIME NULL,
    ContractCode INT NULL,
    ContractStartDate DATETIME NULL,
    ContractExpireDate DATETIME NULL,
    ResignationDate DATETIME NULL,
    QuitDate DATETIME NULL,
    ResidenceNumber NVARCHAR(50) NULL,
    NationalityCode INT NULL,
    CityCode INT NULL,
    LocationCode INT NULL,
    DivisionCode NVARCHAR(20) NULL,
    DepartmentCode NVARCHAR(20) NULL,
    SectionCode NVARCHAR(20) NULL,
    PositionCode NVARCHAR(20) NULL,
    LevelCode INT NULL,
    Org4Code NVARCHAR(20) NULL,
    Org5Code NVARCHAR(20) NULL,
    Org6Code NVARCHAR(20) NULL,
    Org7Code NVARCHAR(20) NULL,
    Org8Code NVARCHAR(20) NULL,
    Org9Code NVARCHAR(20) NULL,
    DirectManger INT NULL,
    CostCenterCode NVARCHAR(20) NULL,
    CurrencyCode INT NULL,
    HRStatusCode INT NULL,
    BasicSalary FLOAT NULL,
    TotalSalary FLOAT NULL,
    SocialInsuranceNumber NVARCHAR(50) NULL,
    SocialInsuranceDate DATETIME NULL,
    MedicalInsuranceNumber NVARCHAR(50) NULL,
    MedicalInsuranceCategory NVARCHAR(50) NULL,
    MedicalInsuranceExpireDate DATETIME NULL,
    ShiftTypeCode INT NULL,
    DefaultShiftCode INT NULL,
    TimeScheduleTypeCode INT NULL,
    IsCasual BIT NOT NULL DEFAULT 0,
    AttendWorkingHours FLOAT NULL
)
GO

-- The home page's tabs (EmployeeRepository.Home): health card, comprehensive insurance, contracts, promotions,
-- qualifications and time permissions (the last four as the views the tabs read), medical care, relatives.
CREATE TABLE EmployeeHealthCard (
    EmployeeCode INT NOT NULL PRIMARY KEY,
    CardNumber NVARCHAR(50) NULL,
    HealthOffice NVARCHAR(200) NULL,
    IssueDate DATETIME NULL,
    ExpireDate DATETIME NULL
)
GO

CREATE TABLE EmployeeComprehensiveInsurance (
    EmployeeCode INT NOT NULL PRIMARY KEY,
    InsuranceCompany NVARCHAR(200) NULL,
    PolicyNumber NVARCHAR(50) NULL,
    CardNumber NVARCHAR(50) NULL,
    Category NVARCHAR(50) NULL,
    StartDate DATETIME NULL,
    ExpireDate DATETIME NULL
)
GO

CREATE TABLE EmployeesSubContractsView (
    EmployeeCode INT NOT NULL,
    SubContractCode INT NOT NULL,
    StartDate DATETIME NULL,
    EndDate DATETIME NULL,
    ContractType NVARCHAR(200) NULL,
    Notes NVARCHAR(MAX) NULL
)
GO

CREATE TABLE EmployeesPromotionsView (
    EmployeeCode INT NOT NULL,
    PromotionDate DATETIME NULL,
    OldPositionName NVARCHAR(200) NULL,
    NewPositionName NVARCHAR(200) NULL,
    OldLevelName NVARCHAR(200) NULL,
    NewLevelName NVARCHAR(200) NULL,
    OldSalary FLOAT NULL,
    NewSalary FLOAT NULL
)
GO

CREATE TABLE EmployeesQualificationsView (
    EmployeeCode INT NOT NULL,
    QualificationName NVARCHAR(200) NULL,
    Specialization NVARCHAR(200) NULL,
    University NVARCHAR(200) NULL,
    GraduationYear INT NULL,
    Grade NVARCHAR(50) NULL
)
GO

CREATE TABLE EmployeesPermissionsView (
    EmployeeCode INT NOT NULL,
    TimePermissionTypeCode TINYINT NULL,
    TimePermissionTypeName NVARCHAR(200) NULL,
    PermissionDate DATETIME NULL,
    FromTime NVARCHAR(20) NULL,
    ToTime NVARCHAR(20) NULL,
    Hours DECIMAL(18,2) NULL
)
GO

CREATE TABLE MedicalType (
    MedicalTypeCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE EmployeeMedicalCare (
    EmployeeMedicalCareCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmployeeCode INT NOT NULL,
    MedicalTypeCode INT NULL,
    CareDate DATETIME NULL,
    Hospital NVARCHAR(200) NULL,
    PatientName NVARCHAR(200) NULL,
    Cost FLOAT NULL
)
GO

CREATE TABLE RelationType (
    RelationTypeCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE IssueRelative (
    IssueRelativeCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmployeeCode INT NOT NULL,
    RelativeName NVARCHAR(200) NULL,
    RelationTypeCode INT NULL,
    BirthDate DATETIME NULL,
    IdNumber NVARCHAR(50) NULL
)
GO

-- Vacations and attendance: the kinds, the yearly balance (PYear), the vacations taken, the days as the attendance
-- system computed them, and the punches (as in the payroll database).
CREATE TABLE VacationType (
    VacationCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    Abbreviation NVARCHAR(20) NULL,
    MYColor NVARCHAR(20) NULL,
    Gender INT NULL,
    LevelCode INT NULL,
    RepeatVacationType INT NULL,
    CalcVacationYearlyFrom INT NULL,
    VacationCollectCode INT NULL,
    ShowInAttendance BIT NOT NULL DEFAULT 1,
    IsAttachedFileMandatory BIT NOT NULL DEFAULT 0,
    CentralCode NVARCHAR(20) NULL,
    DisplayInMovements BIT NULL
)
GO

CREATE TABLE TimePermissionsType (
    TimePermissionTypeCode TINYINT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    EffectInAppraisal BIT NOT NULL DEFAULT 0,
    FromPayroll BIT NULL
)
GO

CREATE TABLE VacationDue (
    EmployeeCode INT NOT NULL,
    PYear INT NOT NULL,
    PreviousBalance FLOAT NULL,
    YearDue FLOAT NULL,
    Consumed FLOAT NULL,
    Remaining FLOAT NULL,
    AnnualBalance1 FLOAT NULL,
    AnnualBalance2 FLOAT NULL,
    AnnualBalance3 FLOAT NULL,
    AnnualBalance4 FLOAT NULL,
    AnnualBalance5 FLOAT NULL,
    AnnualBalance6 FLOAT NULL,
    AnnualBalance7 FLOAT NULL,
    AnnualBalance8 FLOAT NULL,
    AnnualBalance9 FLOAT NULL,
    AnnualBalance10 FLOAT NULL,
    AnnualBalance11 FLOAT NULL,
    AnnualBalance12 FLOAT NULL,
    DayoffBalance1 FLOAT NULL,
    DayoffBalance2 FLOAT NULL,
    DayoffBalance3 FLOAT NULL,
    DayoffBalance4 FLOAT NULL,
    DayoffBalance5 FLOAT NULL,
    DayoffBalance6 FLOAT NULL,
    DayoffBalance7 FLOAT NULL,
    DayoffBalance8 FLOAT NULL,
    DayoffBalance9 FLOAT NULL,
    DayoffBalance10 FLOAT NULL,
    DayoffBalance11 FLOAT NULL,
    DayoffBalance12 FLOAT NULL,
    HolidayBalance1 FLOAT NULL,
    HolidayBalance2 FLOAT NULL,
    HolidayBalance3 FLOAT NULL,
    HolidayBalance4 FLOAT NULL,
    HolidayBalance5 FLOAT NULL,
    HolidayBalance6 FLOAT NULL,
    HolidayBalance7 FLOAT NULL,
    HolidayBalance8 FLOAT NULL,
    HolidayBalance9 FLOAT NULL,
    HolidayBalance10 FLOAT NULL,
    HolidayBalance11 FLOAT NULL,
    HolidayBalance12 FLOAT NULL,
    FourthBalance1 FLOAT NULL,
    FourthBalance2 FLOAT NULL,
    FourthBalance3 FLOAT NULL,
    FourthBalance4 FLOAT NULL,
    FourthBalance5 FLOAT NULL,
    FourthBalance6 FLOAT NULL,
    FourthBalance7 FLOAT NULL,
    FourthBalance8 FLOAT NULL,
    FourthBalance9 FLOAT NULL,
    FourthBalance10 FLOAT NULL,
    FourthBalance11 FLOAT NULL,
    FourthBalance12 FLOAT NULL,
    PRIMARY KEY (EmployeeCode, PYear)
)
GO

CREATE TABLE LeaveTransaction (
    LeaveTransactionCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmployeeCode INT NOT NULL,
    VacationCode INT NULL,
    FromDate DATETIME NULL,
    ToDate DATETIME NULL,
    FromDateHijri NVARCHAR(20) NULL,
    ToDateHijri NVARCHAR(20) NULL,
    Days FLOAT NULL
)
GO

CREATE TABLE TimeAttendance (
    EmployeeCode INT NOT NULL,
    AttendanceDate DATETIME NOT NULL,
    TimeIn NVARCHAR(20) NULL,
    TimeOut NVARCHAR(20) NULL,
    LateHours DECIMAL(18,2) NULL,
    EarlyLeaveHours DECIMAL(18,2) NULL,
    IsAbsent BIT NULL,
    VacationCode INT NULL,
    TimePermissionTypeCode TINYINT NULL,
    PRIMARY KEY (EmployeeCode, AttendanceDate)
)
GO

CREATE TABLE TimeCheckInOutPureData (
    SerialAuto INT IDENTITY(1,1) NOT NULL,
    EmployeeCode INT NOT NULL,
    CHECKTIMEText NVARCHAR(50) NULL,
    MachineNumber NVARCHAR(50) NULL,
    MyDate DATETIME NOT NULL,
    SureDate DATETIME NULL,
    MyTime NVARCHAR(20) NOT NULL,
    InOut NVARCHAR(10) NULL,
    OriginalInOut NVARCHAR(10) NULL,
    OtherType NVARCHAR(50) NULL,
    AddBy NVARCHAR(50) NULL,
    AddDate DATETIME NULL,
    LastChangeBy NVARCHAR(50) NULL,
    ChangeDate DATETIME NULL,
    Ignored BIT NULL,
    MachineEmployeeCode NVARCHAR(50) NULL,
    WithDeductDays FLOAT NULL,
    MyDateHijri NVARCHAR(20) NULL,
    MDT DATETIME NULL,
    PRIMARY KEY (EmployeeCode, MyDate, MyTime)
)
GO

-- The payroll as the salary tabs read it: the salary items (bands), each employee's fixed items, the closed months and
-- the payslip mails sent.
-- The calculated salaries live in the monthly results tables (Results + yyyyMM) the payroll makes.
CREATE TABLE Basis (
    BandCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    IsDeduction BIT NULL,
    SystemEffect BIT NULL
)
GO

CREATE TABLE EmployeeBasis (
    EmployeeCode INT NOT NULL,
    BandCode INT NOT NULL,
    ItemValue FLOAT NULL,
    PRIMARY KEY (EmployeeCode, BandCode)
)
GO

CREATE TABLE Closing (
    PYear INT NOT NULL,
    Period INT NOT NULL,
    PRIMARY KEY (PYear, Period)
)
GO

CREATE TABLE SalaryNotification (
    PYear INT NOT NULL,
    Period INT NOT NULL,
    IsSent BIT NOT NULL DEFAULT 0,
    PRIMARY KEY (PYear, Period)
)
GO

-- The employee's tasks by category (TaskRepository).
CREATE TABLE CategoryTask (
    CategoryTaskCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE EmployeeTask (
    TaskCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmployeeCode INT NOT NULL,
    CategoryTaskCode INT NULL,
    Title NVARCHAR(200) NULL,
    Description NVARCHAR(MAX) NULL,
    StartDate DATETIME NULL,
    EndDate DATETIME NULL,
    Status TINYINT NULL
)
GO

-- The request types of the workflow (the home page lists the active ones) and the kinds of e-mail a user may receive.
CREATE TABLE WF_RequestType (
    RequestTypeId INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    RequestTypeName NVARCHAR(200) NULL,
    RequestTypeNameEn NVARCHAR(200) NULL,
    IsActive BIT NOT NULL DEFAULT 1,
    IsEditable BIT NOT NULL DEFAULT 1,
    IsMobile BIT NOT NULL DEFAULT 0,
    CanDelegation BIT NOT NULL DEFAULT 0,
    SendEmailNotification BIT NOT NULL DEFAULT 0,
    AsyncWhatsAppMessage BIT NOT NULL DEFAULT 0,
    SignatureApprovedCommentMandatory BIT NOT NULL DEFAULT 0,
    SignatureRefusedComentMandatory BIT NOT NULL DEFAULT 0,
    BackdatedDaysAllowed INT NULL,
    RequestTypeRepoPrint INT NOT NULL DEFAULT 0,
    WorkedByDefaultContract BIT NOT NULL DEFAULT 0,
    WorkedByAssignmentContract BIT NOT NULL DEFAULT 0,
    NotifSignCountAction NVARCHAR(200) NULL,
    NotifSignCountController NVARCHAR(200) NULL,
    NotifSignCountArea NVARCHAR(200) NULL,
    IsApi BIT NOT NULL DEFAULT 0,
    IsUsed BIT NOT NULL DEFAULT 0,
    DisplayUserName INT NULL,
    CategoryCode INT NULL,
    SenderHostName NVARCHAR(200) NULL,
    SenderFrom NVARCHAR(200) NULL,
    SenderPassword NVARCHAR(200) NULL,
    SenderUserName NVARCHAR(200) NULL,
    SenderName NVARCHAR(200) NULL,
    SenderPort INT NULL,
    IsEnableSSL BIT NOT NULL DEFAULT 0,
    RequestTypeGroupCode INT NULL
)
GO

CREATE TABLE EmailTemplateType (
    EmailTemplateTypeCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    IsEditable BIT NOT NULL DEFAULT 1,
    AppModuleCode INT NULL,
    RequestTypeCode INT NULL
)
GO

-- The notifications shown to users (NotificationRepository: the shared frame's counts).
CREATE TABLE Notification (
    NotificationCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    NotificationTypeCode INT NOT NULL,
    EntityCode BIGINT NULL,
    AuthorityCode INT NULL,
    Subject NVARCHAR(500) NULL,
    Body NVARCHAR(MAX) NULL,
    NotificationUrl NVARCHAR(500) NULL,
    IsActionTaken BIT NOT NULL DEFAULT 0,
    CreatedBy INT NULL,
    CreationDate DATETIME NULL
)
GO

CREATE TABLE NotificationUser (
    NotificationCode INT NOT NULL,
    UserCode INT NOT NULL,
    IsReaded BIT NOT NULL DEFAULT 0,
    ReadDate DATETIME NULL,
    PRIMARY KEY (NotificationCode, UserCode)
)
GO
