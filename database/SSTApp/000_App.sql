-- The application database (AppConnection of 002's Web.config): the client using the suite, its branches with the
-- names and connections of their databases and their folders under the site, the client's web APIs and their
-- addresses, and the module licences copied from the licence server (SSTWebClients.ErpClientRepository,
-- BranchLicenseSetupRepository, BLL.ConsolidatedDashboard.BranchRepository). Licence counts and numbers are kept
-- encrypted, as the licence server gives them.

CREATE TABLE Client (
    ClientCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    NameAr NVARCHAR(200) NULL,
    LicenseByClient BIT NOT NULL DEFAULT 0,
    LicenseLastCheckDate DATETIME NULL,
    EmployeesCountLicense NVARCHAR(500) NULL,
    UsersCountLicense NVARCHAR(500) NULL,
    ConcurrentUsersCountLicense NVARCHAR(500) NULL,
    InventoryBranchCountLicense NVARCHAR(500) NULL,
    InventoryBranchAboveCount NVARCHAR(500) NULL,
    HasWhatsAppService NVARCHAR(500) NULL,
    ExceededLoginErrorTryAfterMinutes INT NOT NULL DEFAULT 0,
    FtpApiUrl NVARCHAR(500) NULL,
    IsHotel BIT NOT NULL DEFAULT 0
)
GO

-- The columns of Models.Base.BranchModel that are stored (the code reads the rows with SELECT *). Folders are paths
-- under the site as Server.MapPath takes them; TempArchiveFolder and the others that the code appends a name to end
-- in "/", BranchFolder does not (the code appends "/EmployeesImage/..."). CancelledImageAr/En are files relative to
-- the site's root.
CREATE TABLE Branch (
    BranchId INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    BranchCode INT NULL,
    ClientCode INT NOT NULL,
    Name NVARCHAR(200) NULL,
    NameAr NVARCHAR(200) NULL,
    ServerName NVARCHAR(200) NULL,
    DatabaseName NVARCHAR(200) NULL,
    PayrollServerName NVARCHAR(200) NULL,
    PayrollDataBaseName NVARCHAR(200) NULL,
    BranchAppConnection NVARCHAR(1000) NULL,
    BranchLogConnection NVARCHAR(1000) NULL,
    BranchFolder NVARCHAR(500) NULL,
    BranchLogo NVARCHAR(500) NULL,
    TempArchiveFolder NVARCHAR(500) NULL,
    ArchiveFolder NVARCHAR(500) NULL,
    ArchiveCompressFolder NVARCHAR(500) NULL,
    WorkFlowFolder NVARCHAR(500) NULL,
    EmailFilesFolder NVARCHAR(500) NULL,
    LocationLogoFolder NVARCHAR(500) NULL,
    AdminCommDecisionFolder NVARCHAR(500) NULL,
    AdminCommEmpTransactionFolder NVARCHAR(500) NULL,
    AdminCommTransactionFolder NVARCHAR(500) NULL,
    AdminCommTransactionReplyFolder NVARCHAR(500) NULL,
    AppraisalFolder NVARCHAR(500) NULL,
    CompanyRegulationFolder NVARCHAR(500) NULL,
    EmployeesImageFolder NVARCHAR(500) NULL,
    MeetingFolder NVARCHAR(500) NULL,
    DcRootFolder NVARCHAR(500) NULL,
    DCenterFolderName NVARCHAR(200) NULL,
    RecruitmentFolder NVARCHAR(500) NULL,
    ReportsArabicFolder NVARCHAR(500) NULL,
    ReportsEnglishFolder NVARCHAR(500) NULL,
    CancelledImageAr NVARCHAR(500) NULL,
    CancelledImageEn NVARCHAR(500) NULL,
    EmployeesCountLicense NVARCHAR(500) NULL,
    UsersCountLicense NVARCHAR(500) NULL,
    ConcurrentUsersCountLicense NVARCHAR(500) NULL,
    InventoryBranchCountLicense NVARCHAR(500) NULL,
    InventoryBranchCountAboveLicense NVARCHAR(500) NULL,
    PermissionUsersCountLicense NVARCHAR(500) NULL,
    RoomsCount INT NULL
)
GO

-- The web APIs a client may host (ApiId: the number of Models.SSTWebClients.ClientApi) and the client's own addresses
-- of them (CustomerAPI), which ClientModel.GetApiByKey answers from.
CREATE TABLE ClientAPI (
    ApiId INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    FileName NVARCHAR(500) NULL,
    PortNo INT NULL,
    AppModuleCode INT NULL
)
GO

CREATE TABLE CustomerAPI (
    ClientCode INT NOT NULL,
    ApiId INT NOT NULL,
    ApiUrl NVARCHAR(500) NULL,
    IsActive BIT NOT NULL DEFAULT 1,
    PRIMARY KEY (ClientCode, ApiId)
)
GO

-- The module licences of the client (licensed by client) and of each branch, as the licence server granted them.
CREATE TABLE AppModuleClient (
    ClientCode INT NOT NULL,
    AppModuleCode INT NOT NULL,
    IsLicensed BIT NOT NULL DEFAULT 0,
    LicenseNumber NVARCHAR(500) NULL,
    PRIMARY KEY (ClientCode, AppModuleCode)
)
GO

CREATE TABLE AppModuleBranch (
    BranchId INT NOT NULL,
    AppModuleCode INT NOT NULL,
    IsLicensed BIT NOT NULL DEFAULT 0,
    LicenseNumber NVARCHAR(500) NULL,
    PRIMARY KEY (BranchId, AppModuleCode)
)
GO

-- The client's general users (the workflow screens' signature links read them from the application database).
IF OBJECT_ID(N'ClientUser') IS NULL
CREATE TABLE ClientUser (
    ClientUserCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    UserName NVARCHAR(100) NULL,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    Email NVARCHAR(200) NULL
)
GO
