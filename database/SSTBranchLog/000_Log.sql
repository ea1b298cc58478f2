-- The branch's log database (the Branch row's BranchLogConnection): the audit of the screens' changes that
-- BaseController.LogAsync writes through BLL.Logging.AuditingDataRepository (read back by ~/Logging), and the history
-- of the users' authorities (BLL.AdminComm.SecurityUserAuthorityRepository). The sign-ins are logged in the branch
-- database (SecurityLoginLog).

-- OldValues/NewValues: the entity before and after, as JSON; AuditType: Models.Logging.AuditTypes.
CREATE TABLE AuditData (
    AuditCode UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    AuditType INT NOT NULL,
    Remarks NVARCHAR(MAX) NULL,
    RemarksAr NVARCHAR(MAX) NULL,
    OldValues NVARCHAR(MAX) NULL,
    NewValues NVARCHAR(MAX) NULL,
    TableName NVARCHAR(200) NULL,
    UserCode INT NOT NULL,
    MenuCode INT NOT NULL,
    LogDate DATETIME NOT NULL,
    UserDescription NVARCHAR(200) NULL,
    UserDescriptionAr NVARCHAR(200) NULL,
    MenuDescription NVARCHAR(200) NULL,
    MenuDescriptionAr NVARCHAR(200) NULL,
    IPAddress NVARCHAR(50) NULL,
    UserNameWin NVARCHAR(200) NULL,
    EntityCode INT NOT NULL
)
GO

CREATE TABLE SecurityUserAuthorityHistory (
    SecurityUserAuthorityHistoryCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    SecurityUserAuthorityCode INT NULL,
    SecurityUserCode INT NULL,
    AuthorityCode INT NULL,
    IsDefault BIT NULL,
    ChangeDate DATETIME NULL,
    ChangedBy INT NULL
)
GO
