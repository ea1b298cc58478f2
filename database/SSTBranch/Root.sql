-- The branch database's tables of 002's root screens (ERPWeb/Controllers: news, password policies, skill types,
-- candidacies and votes, orientations, events, reports and their filters, e-mail and push-notification templates, the
-- general dashboard, ...). Columns as the root screens' repositories (015_BLL BLL.Common, BLL.Dashboard.GoogleDashboard)
-- name them, types as their models read them. The users, groups, privileges, menus, settings, organisation and
-- employees are in 000_Core.sql.

-- News (NewsRepository: ~/News)
CREATE TABLE News (
    NewsCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Title NVARCHAR(500) NULL,
    Arabic_Title NVARCHAR(500) NULL,
    Details NVARCHAR(MAX) NULL,
    Arabic_Details NVARCHAR(MAX) NULL,
    NewsDate DATETIME NULL,
    IsActive BIT NOT NULL DEFAULT 0,
    CreatedBy INT NOT NULL,
    CreationDate DATETIME NOT NULL,
    CreationDateHijri NVARCHAR(20) NULL,
    ModifiedBy INT NULL,
    ModificationDate DATETIME NULL,
    ModificationDateHijri NVARCHAR(20) NULL
)
GO

-- Password policies, one a security group (PasswordPolicyRepository: ~/PasswordPolicy)
CREATE TABLE PasswordPolicy (
    PasswordPolicyCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    SecurityGroupCode INT NULL,
    SecurityPasswordCount INT NOT NULL DEFAULT 0,
    SecurityPasswordNumber BIT NOT NULL DEFAULT 0,
    SecurityPasswordCharacters BIT NOT NULL DEFAULT 0,
    SecurityPasswordSymbols BIT NOT NULL DEFAULT 0,
    CreatedBy INT NOT NULL,
    CreationDate DATETIME NOT NULL,
    ModifiedBy INT NULL,
    ModificationDate DATETIME NULL
)
GO

-- Candidacies and votes (CandidacyType, CandidacySetup, EmployeeCandidacy, VoteSetting, VotingCandidate, QualityStandard)
CREATE TABLE CandidatesType (
    CandidatesTypeCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE CandidacyType (
    CandidacyTypeCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    MaxCandidatesCount INT NOT NULL DEFAULT 0,
    CandidatesTypeCode INT NULL
)
GO

CREATE TABLE CandidacyTypePenalty (
    CandidacyTypeCode INT NOT NULL,
    PenaltyCategoryCode INT NOT NULL,
    PRIMARY KEY (CandidacyTypeCode, PenaltyCategoryCode)
)
GO

CREATE TABLE CandidacySetup (
    CandidacySetupCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CandidacyTypeCode INT NOT NULL,
    AnnualMonthly INT NOT NULL DEFAULT 0,
    [Year] INT NOT NULL,
    FromMonth INT NULL,
    ToMonth INT NULL,
    FromDate DATETIME NOT NULL,
    ToDate DATETIME NOT NULL
)
GO

CREATE TABLE QualityStandard (
    QualityStandardCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    Description NVARCHAR(MAX) NULL
)
GO

CREATE TABLE EmployeeCandidacy (
    EmployeeCandidacyID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CandidacySetupCode INT NOT NULL,
    SectionCode NVARCHAR(50) NULL,
    SectionName NVARCHAR(200) NULL,
    EmpCode INT NOT NULL,
    Notes NVARCHAR(MAX) NULL,
    CandidacyDate DATETIME NOT NULL
)
GO

CREATE TABLE EmployeeCandidacyQuality (
    EmployeeCandidacyID INT NOT NULL,
    QualityStandardCode INT NOT NULL,
    CompetencyType INT NOT NULL DEFAULT 0,
    PRIMARY KEY (EmployeeCandidacyID, QualityStandardCode)
)
GO

CREATE TABLE VoteSetting (
    VoteSettingID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CandidacySetupCode INT NULL,
    [Year] INT NOT NULL,
    [Month] INT NULL,
    VoteStartDate DATETIME NULL,
    VoteEndDate DATETIME NULL
)
GO

CREATE TABLE VotingCandidate (
    VotingCandidateCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    VoteSettingID INT NOT NULL,
    EmployeeCandidacyID INT NOT NULL,
    VoterUserCode INT NOT NULL,
    VoteDate DATETIME NULL
)
GO

-- Background pictures of the sign-in page per period (BackgroundEventRepository: ~/BackgroundEvent)
CREATE TABLE BackgroundEvent (
    Code INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ClientCode INT NOT NULL DEFAULT 0,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    DateFtom DATETIME NOT NULL,
    DateTo DATETIME NOT NULL,
    FileName NVARCHAR(500) NULL
)
GO

-- Calendar events and their employees (EventRepository: ~/Event)
CREATE TABLE [Event] (
    EventCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Title NVARCHAR(500) NULL,
    Description NVARCHAR(MAX) NULL,
    Start DATETIME NOT NULL,
    [End] DATETIME NOT NULL,
    IsAllDay BIT NOT NULL DEFAULT 0,
    CreatedBy INT NOT NULL,
    CreationDate DATETIME NOT NULL,
    CreationDateHijri NVARCHAR(20) NULL,
    ModifiedBy INT NULL,
    ModificationDate DATETIME NULL,
    ModificationDateHijri NVARCHAR(20) NULL
)
GO

CREATE TABLE EventEmployee (
    EventCode INT NOT NULL,
    EmployeeCode INT NOT NULL,
    PRIMARY KEY (EventCode, EmployeeCode)
)
GO

-- Orientations of new employees: files, subtitles, questions and answers (OrientationRepository, EmployeOrientationRepository)
CREATE TABLE Orientation (
    OrientationCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    DisplayFromHiringDate DATETIME NULL,
    DisplayFromHiringDateHijri NVARCHAR(20) NULL,
    CreatedBy INT NOT NULL,
    CreationDate DATETIME NOT NULL,
    ModifiedBy INT NULL,
    ModificationDate DATETIME NULL
)
GO

CREATE TABLE OrientationFile (
    OrientationFileCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    OrientationCode INT NOT NULL,
    FileName NVARCHAR(500) NULL,
    FileDescriptionAr NVARCHAR(MAX) NULL,
    FileDescriptionEn NVARCHAR(MAX) NULL
)
GO

CREATE TABLE OrientationsFilesSubtitle (
    FileTranslationCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    OrientationFileCode INT NOT NULL,
    FileName NVARCHAR(500) NULL,
    LanguageId INT NOT NULL
)
GO

CREATE TABLE QuestionsTemplate (
    QuestionTemplateCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    QuestionTypeCode INT NOT NULL,
    QuestionText NVARCHAR(MAX) NULL,
    QuestionTextAr NVARCHAR(MAX) NULL,
    Grade DECIMAL(18, 2) NOT NULL DEFAULT 0,
    CorrectAnswer INT NULL,
    FromNumber INT NULL,
    ToNumber INT NULL,
    FromDate DATETIME NULL,
    ToDate DATETIME NULL
)
GO

CREATE TABLE QuestionChoice (
    QuestionChoiceCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    QuestionTemplateCode INT NOT NULL,
    ChoiceText NVARCHAR(MAX) NULL,
    ChoiceTextAr NVARCHAR(MAX) NULL,
    IsCorrect BIT NOT NULL DEFAULT 0
)
GO

CREATE TABLE OrientationQuestion (
    OrientationCode INT NOT NULL,
    OrientationFileCode INT NULL,
    QuestionTemplateCode INT NOT NULL
)
GO

CREATE TABLE EmployeOrientation (
    OrientationCode INT NOT NULL,
    EmployeeCode INT NOT NULL,
    IsRead BIT NOT NULL DEFAULT 0,
    ReadDate DATETIME NULL,
    Closed BIT NOT NULL DEFAULT 0,
    PRIMARY KEY (OrientationCode, EmployeeCode)
)
GO

CREATE TABLE OrientationQuestionAnswer (
    OrientationCode INT NOT NULL,
    OrientationFileCode INT NULL,
    EmployeeCode INT NOT NULL,
    QuestionTemplateCode INT NOT NULL,
    QuestionAnswer NVARCHAR(MAX) NULL,
    IsTrue BIT NULL,
    AnswerGrade DECIMAL(18, 2) NOT NULL DEFAULT 0,
    PRIMARY KEY (OrientationCode, EmployeeCode, QuestionTemplateCode)
)
GO

-- Push-notification texts per kind and request type (MobileNotificationTemplateRepository: ~/MobileNotificationTemplate)
CREATE TABLE MobileNotificationType (
    MobileNotificationTypeCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE MobileNotificationTemplate (
    MobileNotificationTemplateCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    MobileNotificationTypeCode INT NULL,
    RequestTypeCode INT NULL,
    Body NVARCHAR(MAX) NULL,
    Arabic_Body NVARCHAR(MAX) NULL
)
GO

-- The statements run from the SQL interface (SqlInterfaceTabelNameRepository: ~/SqlInterface)
CREATE TABLE SqlInterfaceHistory (
    SqlInterfaceHistoryCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Quary NVARCHAR(MAX) NULL,
    RunDate DATETIME NOT NULL,
    RunBy INT NOT NULL
)
GO

-- Reports, their filters, groups and printing settings (ReportsRepository, ReportSettingFilterRepository, ReportsGroupRepository)
CREATE TABLE Reports (
    ReportCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ReportName NVARCHAR(500) NULL,
    ReportNameEn NVARCHAR(500) NULL,
    AppModuleCode INT NULL,
    SecurityPrivilegeCode INT NULL,
    AllClient BIT NOT NULL DEFAULT 0,
    FixedFormulaKey NVARCHAR(MAX) NULL,
    OtherReportStyles NVARCHAR(MAX) NULL,
    DependOnFinancialPrivilege BIT NOT NULL DEFAULT 0,
    ShowGroup BIT NOT NULL DEFAULT 0,
    DefaultTableGroupPrefix INT NULL,
    Sortable BIT NOT NULL DEFAULT 0,
    ShowMonthAndYear BIT NOT NULL DEFAULT 0,
    ShowMonthAndYear2 BIT NOT NULL DEFAULT 0,
    FixedFormula NVARCHAR(MAX) NULL
)
GO

CREATE TABLE Parameter (
    ParameterCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    ParameterName NVARCHAR(200) NULL,
    LookupTableName NVARCHAR(200) NULL,
    CategoryType INT NULL
)
GO

CREATE TABLE ReportParameter (
    ReportCode INT NOT NULL,
    ParameterCode INT NOT NULL,
    PRIMARY KEY (ReportCode, ParameterCode)
)
GO

CREATE TABLE ReportVariableFormula (
    ReportVariableFormulaCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    FormulaKey NVARCHAR(200) NULL
)
GO

CREATE TABLE ReportsFormula (
    ReportCode INT NOT NULL,
    ReportVariableFormulaCode INT NOT NULL,
    PRIMARY KEY (ReportCode, ReportVariableFormulaCode)
)
GO

CREATE TABLE ReportSortTable (
    ReportSortTableCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    TableName NVARCHAR(200) NULL,
    ColumnNameEn NVARCHAR(200) NULL,
    ColumnNameAr NVARCHAR(200) NULL
)
GO

CREATE TABLE ReportGroupTable (
    ReportGroupTableCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL
)
GO

CREATE TABLE ReportGroupColumn (
    ReportGroupColumnCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    TableName NVARCHAR(200) NULL,
    ColumnName NVARCHAR(200) NULL
)
GO

CREATE TABLE ReportsGroup (
    ReportGroupCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

-- Who may print which pay slips (PaySlipPrivilegeRepository: ~/PaySlipPrivilege)
CREATE TABLE PaySlipPrivilege (
    PaySlipPrivilegeId INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    SecurityUserCode INT NOT NULL,
    SalaryTypeCode INT NOT NULL,
    CreationDate DATETIME NOT NULL,
    CreatedBy INT NOT NULL,
    ModifyDate DATETIME NULL,
    ModifyBy INT NULL
)
GO

CREATE TABLE PaySlipPrivilegeLevels (
    PaySlipPrivilegeId INT NOT NULL,
    LevelCode TINYINT NOT NULL,
    PRIMARY KEY (PaySlipPrivilegeId, LevelCode)
)
GO

-- The general dashboard's categories and charts: each chart names the GeneralDashboard action that draws it, its kind
-- (1 pie, 2 column, 3 bar, else a single figure), its Google Charts options and the GoogleDashboardRes keys they take
CREATE TABLE DashboardCategory (
    DashboardCategoryCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    Active BIT NULL
)
GO

CREATE TABLE DashboardChart (
    DashboardChartCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    DashboardCategoryCode INT NOT NULL,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    ChartType INT NOT NULL DEFAULT 0,
    ActionName NVARCHAR(200) NULL,
    Options NVARCHAR(MAX) NULL,
    Resources NVARCHAR(MAX) NULL,
    SortOrder INT NOT NULL DEFAULT 0
)
GO

-- The employees a request type, notification or other reference applies to (EmployeeFilteringRepository: ~/EmployeeFiltering)
CREATE TABLE EmployeesFiltering (
    TypeCode INT NOT NULL,
    ReferenceId INT NOT NULL,
    IsActive BIT NOT NULL DEFAULT 0,
    LocationCodes NVARCHAR(MAX) NULL,
    DivisionCodes NVARCHAR(MAX) NULL,
    DepartmentCodes NVARCHAR(MAX) NULL,
    SectionCodes NVARCHAR(MAX) NULL,
    PositionCodes NVARCHAR(MAX) NULL,
    LevelCodes NVARCHAR(MAX) NULL,
    EmployeeCodes NVARCHAR(MAX) NULL,
    PRIMARY KEY (TypeCode, ReferenceId)
)
GO

-- The actions and API end points behind each privilege (SystemMenuRepository numbers them; ~/SystemMenu writes their scripts)
CREATE TABLE SecurityPrivilegeActions (
    ID INT NOT NULL PRIMARY KEY,
    AreaName NVARCHAR(200) NULL,
    ControllerName NVARCHAR(200) NULL,
    ActionName NVARCHAR(200) NULL,
    ActionType INT NULL,
    HTTPMethod NVARCHAR(20) NULL,
    SecurityPrivilegeID INT NULL
)
GO

CREATE TABLE SecurityPrivilegeEndPoints (
    Id INT NOT NULL PRIMARY KEY,
    ApiName NVARCHAR(200) NULL,
    AreaName NVARCHAR(200) NULL,
    ControllerName NVARCHAR(200) NULL,
    ActionName NVARCHAR(200) NULL,
    HTTPMethod NVARCHAR(20) NULL
)
GO

CREATE TABLE SecurityPrivilegeEndPointsDetails (
    Id INT NOT NULL PRIMARY KEY,
    SecurityPrivilegeEndPointId INT NOT NULL,
    SecurityPrivilegeId INT NOT NULL,
    RequestTypeId INT NULL
)
GO

-- Skill types and the employees' skills (SkillTypeRepository, EmployeeSkillRepository: ~/SkillType, ~/EmployeeSkill)
CREATE TABLE SkillType (
    SkillTypeCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    CreatedBy INT NOT NULL,
    CreationDate DATETIME NOT NULL,
    ModifiedBy INT NULL,
    ModificationDate DATETIME NULL
)
GO

CREATE TABLE EmployeeSkill (
    EmployeeSkillCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmployeeCode INT NOT NULL,
    SkillTypeCode INT NOT NULL,
    Notes NVARCHAR(MAX) NULL,
    CreatedBy INT NOT NULL,
    CreationDate DATETIME NOT NULL,
    ModifiedBy INT NULL,
    ModificationDate DATETIME NULL
)
GO

-- The names the client gives some labels, by key (LabelsNameRepository: ~/LabelsName, CommonHelper.GetLabelName)
CREATE TABLE LabelsName (
    LabelKey NVARCHAR(100) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

-- E-mail templates of each template type, and the template each job level gets (EmailTemplateRepository:
-- ~/EmailTemplate, ~/EmailTemplateLevel)
CREATE TABLE EmailTemplate (
    EmailTemplateCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmailTemplateTypeCode INT NOT NULL,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    Subject NVARCHAR(500) NULL,
    Body NVARCHAR(MAX) NULL,
    Arabic_Body NVARCHAR(MAX) NULL,
    MessageTemplate NVARCHAR(MAX) NULL,
    SubjectAppendCode INT NULL,
    IsDefault BIT NOT NULL DEFAULT 0,
    AppModuleCode INT NULL,
    RequestTypeCode INT NULL,
    JobTypeCode INT NULL
)
GO

CREATE TABLE EmailTemplateLevel (
    EmailTemplateLevelCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    LevelCode TINYINT NOT NULL,
    EmailTemplateCode INT NOT NULL
)
GO

-- The penalty categories that bar an employee from a candidacy type (~/CandidacyType)
CREATE TABLE PenaltyCategory (
    PenaltyCategoryCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

-- The closed months' salaries per employee, as the general dashboard's payroll charts sum them
CREATE TABLE PayrollHistory (
    EmployeeCode INT NOT NULL,
    PYear INT NOT NULL,
    Period INT NOT NULL,
    LocationCode INT NULL,
    DivisionCode NVARCHAR(20) NULL,
    DepartmentCode NVARCHAR(20) NULL,
    GrossSalary DECIMAL(18, 2) NULL,
    NetSalary DECIMAL(18, 2) NULL,
    Taxes DECIMAL(18, 2) NULL,
    SocialInsuranceEmployee DECIMAL(18, 2) NULL,
    SocialInsuranceCompany DECIMAL(18, 2) NULL,
    PRIMARY KEY (EmployeeCode, PYear, Period)
)
GO

-- Outside users (applicants) and the terms they accept (ForeignerUserRepository, TermAndConditionRepository: ~/ForeignerHome)
CREATE TABLE ForeignerUser (
    ForeignerUserCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    UserName NVARCHAR(100) NOT NULL,
    Email NVARCHAR(200) NULL,
    Password NVARCHAR(500) NULL,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    PhoneNumber NVARCHAR(50) NULL,
    PersonalPhoto NVARCHAR(500) NULL,
    EmployeeCode INT NULL,
    IsActive BIT NOT NULL DEFAULT 1,
    IsApproveTermsAndConditions BIT NOT NULL DEFAULT 0
)
GO

CREATE TABLE TermAndCondition (
    TermAndConditionCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Description NVARCHAR(MAX) NULL,
    Arabic_Description NVARCHAR(MAX) NULL
)
GO

-- The managers' pay slip mails of a closed month (EmployeeRepository.MyEmployee, PaySlipNotificationRepository: ~/MyEmployee)
CREATE TABLE EmailPaySlipLog (
    Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ToUser NVARCHAR(200) NULL,
    EmployeeCode INT NOT NULL,
    [Month] INT NOT NULL,
    [Year] INT NOT NULL,
    Status BIT NOT NULL DEFAULT 0,
    ErrorMessage NVARCHAR(MAX) NULL,
    CreatedBy INT NOT NULL,
    CreatedDate DATETIME NULL,
    Net FLOAT NOT NULL DEFAULT 0
)
GO

CREATE TABLE PaySlipNotification (
    Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    PYear INT NOT NULL,
    Period INT NOT NULL,
    SendBy INT NOT NULL,
    SendDate DATETIME NOT NULL
)
GO

-- The net salary of each employee in each calculated month, as the payroll leaves it (the pay slips ~/MyEmployee mails)
CREATE TABLE ResultNet (
    EmployeeCode INT NOT NULL,
    PYear INT NOT NULL,
    Period INT NOT NULL,
    Net FLOAT NOT NULL DEFAULT 0,
    PRIMARY KEY (EmployeeCode, PYear, Period)
)
GO
