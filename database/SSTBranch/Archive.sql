-- The Archive area's tables in the branch database (BLL.Archive.Services): the archive tags, the users' archive
-- delegations, each user's storage limit (MB) and the users' folders and files (the size of a user's files counts
-- against the limit). The employees' documents and their types are kept by the client's archive web API.
CREATE TABLE ArchiveTage (
    TageCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    CreationDate DATETIME NULL,
    CreatedBy INT NULL,
    ModificationDate DATETIME NULL,
    ModifiedBy INT NULL
)
GO

-- UserCode lets DelegatorUserCode work on his archive from FromDate to ToDate.
CREATE TABLE Arc_Delegation (
    DelegationId INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    UserCode INT NOT NULL,
    DelegatorUserCode INT NOT NULL,
    FromDate DATETIME NULL,
    ToDate DATETIME NULL,
    CreationDate DATETIME NULL,
    CreatedBy INT NULL,
    ModificationDate DATETIME NULL,
    ModifiedBy INT NULL
)
GO

CREATE TABLE UsersArchiveStorage (
    UserCode INT NOT NULL PRIMARY KEY,
    MaxStorageSize DECIMAL(18, 2) NULL
)
GO

CREATE TABLE ArchiveFolder (
    FolderCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    UserId INT NOT NULL,
    FolderName NVARCHAR(500) NOT NULL,
    ParentCode INT NULL,
    CreationDate DATETIME NULL
)
GO

-- FileSize in bytes.
CREATE TABLE ArchiveFile (
    FileCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    FolderCode INT NULL,
    UserId INT NOT NULL,
    FileName NVARCHAR(500) NULL,
    FileSize BIGINT NOT NULL DEFAULT 0,
    CreationDate DATETIME NULL
)
GO

-- The archive's settings (category 9, as ArcSystemConfig lists them).
INSERT INTO ConfigParameter (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn)
SELECT v.ConfigKey, v.ConfigValue, 9, v.DescriptionAr, v.DescriptionEn FROM (VALUES
    (N'ArcFolderPrivilege', N'false', N'صلاحيات المجلدات', N'Folder privileges')
) AS v (ConfigKey, ConfigValue, DescriptionAr, DescriptionEn)
WHERE NOT EXISTS (SELECT 1 FROM ConfigParameter p WHERE p.ConfigKey = v.ConfigKey)
GO

-- The privilege codes the screens check by number (CheckAuthorization(<code>)), given to the group Administrators.
INSERT INTO SecurityPrivilege (ID, DescriptionAR, DescriptionEN)
SELECT v.ID, v.Name, v.Name FROM (VALUES (1270, N'ArcEmpDocument.EmployeeDocuments'), (9031, N'ArcEmpDocument.ShowDocumentNotAvailable')) AS v (ID, Name)
WHERE NOT EXISTS (SELECT 1 FROM SecurityPrivilege p WHERE p.ID = v.ID)
GO

INSERT INTO SecurityGroupDetail (SecurityGroupID, PrivilegeID, CreationDate, CreatedBy)
SELECT 1, v.ID, GETDATE(), 1 FROM (VALUES (1270), (9031)) AS v (ID)
WHERE NOT EXISTS (SELECT 1 FROM SecurityGroupDetail d WHERE d.SecurityGroupID = 1 AND d.PrivilegeID = v.ID)
GO

-- The users' files archive (UsersFilesArchive): the folders' and files' dates, the files' serial, description and tags,
-- and the folders shared with security groups (all their users, or the users chosen).
ALTER TABLE ArchiveFolder ADD CreationDateHijri NVARCHAR(20) NULL, ModificationDate DATETIME NULL, ModificationDateHijri NVARCHAR(20) NULL
GO

ALTER TABLE ArchiveFile ADD FileSerial NVARCHAR(100) NULL, Description NVARCHAR(1000) NULL, FileDate DATETIME NULL,
    CreationDateHijri NVARCHAR(20) NULL, ModificationDate DATETIME NULL, ModificationDateHijri NVARCHAR(20) NULL
GO

CREATE TABLE ArchiveFileTage (
    FileCode INT NOT NULL,
    TageCode INT NOT NULL,
    PRIMARY KEY (FileCode, TageCode)
)
GO

CREATE TABLE ArchiveFolderPrivilege (
    FolderPrivilegeCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    FolderCode INT NOT NULL,
    UserGroupCode INT NOT NULL,
    AllUsers BIT NOT NULL DEFAULT 0,
    CreatedBy INT NULL,
    CreationDate DATETIME NULL,
    ModifiedBy INT NULL,
    ModificationDate DATETIME NULL
)
GO

CREATE TABLE ArchiveFolderPrivilegeUser (
    FolderCode INT NOT NULL,
    UserGroupCode INT NOT NULL,
    UserCode INT NOT NULL
)
GO
