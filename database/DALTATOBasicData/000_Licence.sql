-- The licence server's database (basic data, at the BasicDbServer setting): what BLL.Common.CustomerLicenseRepository
-- reads. It stays empty: the licence server knows no customer and grants nothing, so every licence check of the
-- application stays closed (GetCustomerLicenses and GetBranchLicenses answer null).

CREATE TABLE Client (
    ClientCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    NameAr NVARCHAR(200) NULL
)
GO

-- A customer's licence counts (encrypted) and module licences (LicenseNumber encrypted).
CREATE TABLE CustomerLicense (
    ClientCode INT NOT NULL PRIMARY KEY,
    LicenseByClient BIT NOT NULL DEFAULT 0,
    EmployeesCountLicense NVARCHAR(500) NULL,
    UsersCountLicense NVARCHAR(500) NULL,
    ConcurrentUsersCountLicense NVARCHAR(500) NULL,
    InventoryBranchCountLicense NVARCHAR(500) NULL,
    InventoryBranchAboveCount NVARCHAR(500) NULL,
    FtpApiUrl NVARCHAR(500) NULL
)
GO

CREATE TABLE CustomerModuleLicense (
    ClientCode INT NOT NULL,
    AppModuleCode INT NOT NULL,
    IsLicensed BIT NOT NULL DEFAULT 0,
    LicenseNumber NVARCHAR(500) NULL,
    PRIMARY KEY (ClientCode, AppModuleCode)
)
GO

-- The same for each branch of a customer licensed by branch.
CREATE TABLE CustomerBranchLicense (
    BranchCode INT NOT NULL PRIMARY KEY,
    ClientCode INT NOT NULL,
    EmployeesCountLicense NVARCHAR(500) NULL,
    UsersCountLicense NVARCHAR(500) NULL,
    ConcurrentUsersCountLicense NVARCHAR(500) NULL,
    InventoryBranchCountLicense NVARCHAR(500) NULL,
    InventoryBranchCountAboveLicense NVARCHAR(500) NULL
)
GO

CREATE TABLE CustomerBranchModuleLicense (
    BranchCode INT NOT NULL,
    ClientCode INT NULL,
    AppModuleCode INT NOT NULL,
    IsLicensed BIT NOT NULL DEFAULT 0,
    LicenseNumber NVARCHAR(500) NULL,
    PRIMARY KEY (BranchCode, AppModuleCode)
)
GO

-- The web APIs customers may host, and each customer's addresses of them.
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
    PRIMARY KEY (ClientCode, ApiId)
)
GO
