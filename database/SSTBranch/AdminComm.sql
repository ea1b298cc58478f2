-- The AdminComm area's tables in the branch database (BLL.AdminComm): the set-up lookups (action types, statuses,
-- priority degrees, categories, decision types, transaction types, levels), the tracks and the employees' tracks, the
-- transactions with the authorities they are sent to, their enquiries, replies and notes, the employees' transactions,
-- the decisions, the authorities' delegations, the users' AC privileges and templates. Authority and
-- SecurityUserAuthority are the core's (000_Core.sql); an authority's level (Models.AdminComm.Constants.AuthorityLevels,
-- null a manager's) and its department (whose manager answers its enquiries) are added to Authority here.
ALTER TABLE Authority ADD AuthorityLevel INT NULL, DepartmentCode NVARCHAR(20) NULL
GO

CREATE TABLE AC_ActionType (
    ActionTypeCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

-- Fixed rows (3 is closed, as the archive, dashboard and reports read it); the screen edits names and visibility.
CREATE TABLE AC_TransactionStatus (
    TransactionStatusCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    IsVisible BIT NOT NULL DEFAULT 1
)
GO

CREATE TABLE AC_EmpTransactionStatus (
    TransactionStatusCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

-- Duration: the time allowed to answer, in DurationType units.
CREATE TABLE AC_PriorityDegree (
    PriorityDegreeCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    Duration INT NULL,
    DurationType INT NULL
)
GO

CREATE TABLE AC_TransactionCategory (
    TransactionCategoryCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE AC_DecisionType (
    DecisionTypeCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    DecisionTypeSerial NVARCHAR(50) NULL
)
GO

CREATE TABLE AC_TransactionType (
    TransactionTypeCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE AC_SecurityGroupTransType (
    SecurityGroupCode INT NOT NULL,
    TransactionTypeCode INT NOT NULL,
    PRIMARY KEY (SecurityGroupCode, TransactionTypeCode)
)
GO

CREATE TABLE AC_SecurityUserTransType (
    SecurityUserCode INT NOT NULL,
    TransactionTypeCode INT NOT NULL,
    PRIMARY KEY (SecurityUserCode, TransactionTypeCode)
)
GO

-- The levels of confidentiality a user may act on (no screen adds them).
CREATE TABLE AC_Level (
    LevelCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE AC_SecurityUserLevel (
    SecurityUserCode INT NOT NULL,
    LevelCode INT NOT NULL,
    PRIMARY KEY (SecurityUserCode, LevelCode)
)
GO

CREATE TABLE AC_SecurityUserExportAuthority (
    SecurityUserCode INT NOT NULL,
    AuthorityCode INT NOT NULL,
    PRIMARY KEY (SecurityUserCode, AuthorityCode)
)
GO

-- The tracks and their steps (the user types of WF_UserType, in StepNumber order); each employee's track by transaction type.
CREATE TABLE AC_Track (
    TrackCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE AC_TrackDetail (
    TrackDetailCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    TrackCode INT NOT NULL,
    UserTypeCode INT NULL,
    StepNumber INT NOT NULL
)
GO

CREATE TABLE AC_EmployeeTrack (
    EmployeeTrackCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmployeeCode INT NOT NULL,
    TransactionTypeCode INT NOT NULL,
    TrackCode INT NULL
)
GO

-- The transactions (IsExternal: incoming from or outgoing to outside; else internal), issued by AuthorityCode and sent
-- to the authorities of AC_TransactionAuthority (pending there until IsReplied).
CREATE TABLE AC_Transaction (
    TransactionCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    TransactionNo NVARCHAR(50) NULL,
    TransactionSerial BIGINT NULL,
    Subject NVARCHAR(500) NULL,
    Body NVARCHAR(MAX) NULL,
    AuthorityCode INT NULL,
    TransactionStatusCode INT NOT NULL DEFAULT 1,
    TransactionDate DATETIME NOT NULL,
    TransactionDateHijri NVARCHAR(20) NULL,
    IsExternal BIT NOT NULL DEFAULT 0,
    LocationCode INT NULL,
    PriorityDegreeCode INT NULL,
    TransactionCategoryCode INT NULL,
    CreatedBy INT NULL,
    CreationDate DATETIME NULL
)
GO

CREATE TABLE AC_TransactionAuthority (
    TransactionAuthorityCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    TransactionCode INT NOT NULL,
    AuthorityCode INT NOT NULL,
    ActionTypeCode INT NULL,
    SendingDate DATETIME NULL,
    IsReplied BIT NOT NULL DEFAULT 0,
    IsReceived BIT NOT NULL DEFAULT 0,
    ReceivingDate DATETIME NULL,
    ReceivedBy INT NULL
)
GO

-- Status: Models.AdminComm.Constants.EnquiryStatusKinds (0 new, 1 replied, 2 at the CEO, ...).
CREATE TABLE AC_TransactionEnquiry (
    TransactionEnquiryId INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    TransactionCode INT NOT NULL,
    AuthorityCode INT NULL,
    EnquiryContent NVARCHAR(MAX) NULL,
    Status TINYINT NOT NULL DEFAULT 0,
    AuthorityUserCode INT NULL,
    ReplyContent NVARCHAR(MAX) NULL,
    PenaltyDepartmentCode NVARCHAR(20) NULL,
    CreatedBy INT NULL,
    CreationDate DATETIME NULL,
    ModifiedBy INT NULL,
    ModificationDate DATETIME NULL,
    ModificationDateHijri NVARCHAR(20) NULL
)
GO

CREATE TABLE AC_TransactionEnquiryReply (
    TransactionEnquiryReplyId INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    TransactionEnquiryId INT NOT NULL,
    UserCode INT NULL,
    ReplyContent NVARCHAR(MAX) NULL,
    CreatedBy INT NULL,
    CreationDate DATETIME NULL,
    CreationDateHijri NVARCHAR(20) NULL,
    ModifiedBy INT NULL,
    ModificationDate DATETIME NULL,
    ModificationDateHijri NVARCHAR(20) NULL
)
GO

-- SourcePage: Models.AdminComm.UserSourcePages.SourcePage (the screen the note was written on).
CREATE TABLE AC_TransactionNotes (
    TransactionNoteCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    TransactionCode INT NOT NULL,
    SourcePage INT NOT NULL,
    Note NVARCHAR(MAX) NULL,
    CreatedBy INT NOT NULL,
    CreationDate DATETIME NOT NULL,
    CreationDateHijri NVARCHAR(20) NULL
)
GO

CREATE TABLE AC_EmpTransaction (
    EmpTransactionCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmployeeCode INT NOT NULL,
    TransactionTypeCode INT NULL,
    Subject NVARCHAR(500) NULL,
    Details NVARCHAR(MAX) NULL,
    TransactionDate DATETIME NULL,
    TransactionStatusCode INT NOT NULL DEFAULT 1,
    LocationCode INT NULL,
    CreatedBy INT NULL
)
GO

CREATE TABLE AC_Decision (
    DecisionCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    DecisionTypeCode INT NULL,
    AuthorityCode INT NULL,
    LocationCode INT NULL,
    Subject NVARCHAR(500) NULL,
    DecisionDate DATETIME NULL,
    CreatedBy INT NULL,
    CreationDate DATETIME NULL
)
GO

-- An authority's delegation to another for a period; RowStatusCode 1 active, 0 ended (deleted).
CREATE TABLE AC_AuthorityDelegation (
    DelegationCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    AuthorityCode INT NOT NULL,
    DelegatedAuthorityCode INT NULL,
    FromDate DATETIME NOT NULL,
    ToDate DATETIME NOT NULL,
    Notes NVARCHAR(MAX) NULL,
    RowStatusCode INT NOT NULL DEFAULT 1,
    CreatedBy INT NULL,
    CreationDate DATETIME NULL,
    CreationDateHijri NVARCHAR(20) NULL,
    ModifiedBy INT NULL,
    ModificationDate DATETIME NULL,
    ModificationDateHijri NVARCHAR(20) NULL
)
GO

CREATE TABLE SecurityUserAuthorityHistory (
    SecurityUserAuthorityHistoryCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    SecurityUserAuthorityCode INT NOT NULL,
    SecurityUserCode INT NOT NULL,
    AuthorityCode INT NOT NULL,
    IsDefault BIT NOT NULL DEFAULT 0,
    ChangeDate DATETIME NULL,
    ChangedBy INT NULL
)
GO

-- The templates of a transaction's content (EmailTemplateTypeCode 1) and of a reply (2), and the users given them.
CREATE TABLE AC_TransactionTemplate (
    TransactionTemplateCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    EmailTemplateTypeCode INT NOT NULL,
    IsDefault BIT NOT NULL DEFAULT 0,
    Body NVARCHAR(MAX) NULL
)
GO

CREATE TABLE AC_SecurityUserTemplate (
    SecurityUserCode INT NOT NULL,
    TransactionTemplateCode INT NOT NULL,
    PRIMARY KEY (SecurityUserCode, TransactionTemplateCode)
)
GO

-- First data: the statuses the code reads by number, the levels, the template kinds (Models.AdminComm.TransactionCode)
-- and the AC settings (category 6, as ACSystemConfig lists them) read by key.
INSERT INTO AC_TransactionStatus (Name, Arabic_Name, IsVisible) VALUES
    (N'Released', N'صادرة', 1), (N'Notified', N'تم الإشعار', 1), (N'Closed', N'مغلقة', 1),
    (N'Returned to sender', N'معادة للمرسل', 1), (N'Update requested', N'طلب تعديل', 1), (N'Referred to the main company', N'محالة للشركة الرئيسية', 1)
GO

INSERT INTO AC_EmpTransactionStatus (TransactionStatusCode, Name, Arabic_Name) VALUES
    (1, N'New', N'جديدة'), (2, N'In progress', N'قيد الإجراء'), (3, N'Closed', N'مغلقة')
GO

INSERT INTO AC_Level (LevelCode, Name, Arabic_Name) VALUES
    (1, N'Normal', N'عادي'), (2, N'Confidential', N'سري'), (3, N'Top secret', N'سري للغاية')
GO

INSERT INTO EmailTemplateType (EmailTemplateTypeCode, Name, Arabic_Name, IsEditable, AppModuleCode)
SELECT v.Code, v.Name, v.Arabic_Name, 1, 34 FROM (VALUES (1, N'Transaction content', N'محتوى المعاملة'), (2, N'Transaction reply', N'الرد على المعاملة'))
    AS v (Code, Name, Arabic_Name)
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplateType t WHERE t.EmailTemplateTypeCode = v.Code)
GO

-- The mail of an enquiry asked of a user (EmailTemplateCodes.TransactionEnquiry, fields of TransactionFields); its template
-- row is in RootData.sql, after Root.sql creates EmailTemplate.
INSERT INTO EmailTemplateType (EmailTemplateTypeCode, Name, Arabic_Name, IsEditable, AppModuleCode)
SELECT 113, N'Transaction enquiry', N'استفسار على معاملة', 1, 34 WHERE NOT EXISTS (SELECT 1 FROM EmailTemplateType WHERE EmailTemplateTypeCode = 113)
GO


INSERT INTO ConfigParameter (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn)
SELECT v.ConfigKey, v.ConfigValue, 6, v.DescriptionAr, v.DescriptionEn FROM (VALUES
    (N'ACPendingOnOneAuthority', N'false', N'المعاملة معلقة لدى آخر جهة أحيلت إليها فقط', N'A transaction waits only at the authority it was last sent to'),
    (N'AcCanExportTransaction', N'true', N'الاتصالات الإدارية تصدر المعاملات', N'The administrative communications may export transactions'),
    (N'DelegationOfAdministrativeCommunications', N'true', N'تفويض الاتصالات الإدارية', N'Delegation of the administrative communications'),
    (N'ACDefaultPenaltyDepartment', N'1', N'إدارة الجزاءات الافتراضية', N'Default penalty department')
) AS v (ConfigKey, ConfigValue, DescriptionAr, DescriptionEn)
WHERE NOT EXISTS (SELECT 1 FROM ConfigParameter p WHERE p.ConfigKey = v.ConfigKey)
GO

-- The privilege codes the screens check by number (CheckAuthorization(<code>)), given to the group Administrators.
INSERT INTO SecurityPrivilege (ID, DescriptionAR, DescriptionEN)
SELECT v.ID, v.Name, v.Name FROM (VALUES (2217, N'ReportTransAuthStatistics.Index'), (2218, N'ReportTransAuthMonthsStatistics.Index'), (2219, N'ReportTransactionTracking.Index')) AS v (ID, Name)
WHERE NOT EXISTS (SELECT 1 FROM SecurityPrivilege p WHERE p.ID = v.ID)
GO

INSERT INTO SecurityGroupDetail (SecurityGroupID, PrivilegeID, CreationDate, CreatedBy)
SELECT 1, v.ID, GETDATE(), 1 FROM (VALUES (2217), (2218), (2219)) AS v (ID)
WHERE NOT EXISTS (SELECT 1 FROM SecurityGroupDetail d WHERE d.SecurityGroupID = 1 AND d.PrivilegeID = v.ID)
GO

-- The incoming transactions' referral (IncomingTransactionController): the released transaction's year and issuing
-- authority's serial, who last changed it, its steps, the transactions tied to it and the locations that saw it; the
-- enquiry's Hijri date.
ALTER TABLE AC_Transaction ADD TransactionYear TINYINT NULL, AuthoritySerial NVARCHAR(50) NULL, ModifiedBy INT NULL, ModificationDate DATETIME NULL, ModificationDateHijri NVARCHAR(20) NULL
GO

ALTER TABLE AC_TransactionEnquiry ADD CreationDateHijri NVARCHAR(20) NULL
GO

-- AuthorityReleaseCode: the authority that released (or returned) the transaction; AuthorityExportCode: the one it went to.
CREATE TABLE AC_TransactionHistory (
    TransactionHistoryCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    TransactionCode INT NOT NULL,
    TransactionStatusCode INT NOT NULL,
    ChangedBy INT NOT NULL,
    ChangeDate DATETIME NOT NULL,
    ChangeDateHijri NVARCHAR(20) NULL,
    Comment NVARCHAR(MAX) NULL,
    AuthorityReleaseCode INT NULL,
    AuthorityExportCode INT NULL
)
GO

CREATE TABLE AC_TransactionRelated (
    TransactionRelatedCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    TransactionCode INT NOT NULL,
    RelatedTransactionCode INT NOT NULL,
    CreatedBy INT NULL,
    CreationDate DATETIME NULL,
    CreationDateHijri NVARCHAR(20) NULL
)
GO

CREATE TABLE AC_TransactionLocation (
    TransactionCode INT NOT NULL,
    LocationCode INT NOT NULL,
    PRIMARY KEY (TransactionCode, LocationCode)
)
GO

-- The transaction's features: whether a reply is asked of each authority it is sent to, the authorities its image
-- (a copy for information) went to, and the replies (a referral to the main company is saved as one).
ALTER TABLE AC_TransactionAuthority ADD NeedReply BIT NOT NULL DEFAULT 0
GO

ALTER TABLE AC_TransactionHistory ADD TransactionReplyCode INT NULL
GO

CREATE TABLE AC_TransactionAuthorityImage (
    TransactionAuthorityImageCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    TransactionCode INT NOT NULL,
    AuthorityCode INT NOT NULL,
    LocationCode INT NULL,
    SendImageDate DATETIME NULL,
    SendImageBy INT NULL
)
GO

-- ReplyStatusCode: Models.AdminComm.TransactionReplyStatus (1 new, 2 referral to the main company).
CREATE TABLE AC_TransactionReply (
    TransactionReplyCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    TransactionCode INT NOT NULL,
    ReplyStatusCode INT NOT NULL,
    AuthorityCode INT NOT NULL,
    ExportAuthorityCode INT NULL,
    ReplyBody NVARCHAR(MAX) NULL,
    CreatedBy INT NOT NULL,
    CreationDate DATETIME NULL,
    CreationDateHijri NVARCHAR(20) NULL,
    ConfidentialityDegree TINYINT NOT NULL DEFAULT 1,
    BodyConfidentialityDegree TINYINT NOT NULL DEFAULT 1
)
GO

-- The decisions screen (DecisionController): a decision's serial per type, year and location (none while a draft), its text, and
-- the locations (AC_DecisionLocation), authorities (AC_DecisionAuthority) it goes to and its files (AC_DecisionFile).
ALTER TABLE AC_Decision ADD DecisionSerial NVARCHAR(50) NULL, DecisionYear TINYINT NULL, Details NVARCHAR(MAX) NULL, DecisionDateHijri NVARCHAR(20) NULL, IsDraft BIT NOT NULL DEFAULT 1,
    CreationDateHijri NVARCHAR(20) NULL, ModifiedBy INT NULL, ModificationDate DATETIME NULL, ModificationDateHijri NVARCHAR(20) NULL
GO

CREATE TABLE AC_DecisionLocation (
    DecisionCode INT NOT NULL,
    LocationCode INT NOT NULL,
    PRIMARY KEY (DecisionCode, LocationCode)
)
GO

CREATE TABLE AC_DecisionAuthority (
    DecisionCode INT NOT NULL,
    AuthorityCode INT NOT NULL,
    PRIMARY KEY (DecisionCode, AuthorityCode)
)
GO

CREATE TABLE AC_DecisionFile (
    DecisionFileCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    DecisionCode INT NOT NULL,
    FilePath NVARCHAR(500) NOT NULL
)
GO

-- The employees' transactions screen (EmpTransactionController): the content (in Details), priority, how it goes on (RoutingType 1
-- along TrackCode's user types, 2 to the chosen UserTypeCode), its steps (AC_EmpTransactionHistory) and files (AC_EmpTransactionFile).
ALTER TABLE AC_EmpTransaction ADD TransactionDateHijri NVARCHAR(20) NULL, PriorityDegreeCode INT NULL, RoutingType INT NULL, TrackCode INT NULL, UserTypeCode INT NULL,
    CreationDate DATETIME NULL, CreationDateHijri NVARCHAR(20) NULL, ModifiedBy INT NULL, ModificationDate DATETIME NULL, ModificationDateHijri NVARCHAR(20) NULL
GO

CREATE TABLE AC_EmpTransactionHistory (
    EmpTransactionHistoryCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmpTransactionCode INT NOT NULL,
    EmpTransactionStatusCode INT NOT NULL,
    FromUserCode INT NOT NULL,
    ToUserCode INT NULL,
    ChangeDate DATETIME NOT NULL,
    ChangeDateHijri NVARCHAR(20) NULL,
    Comment NVARCHAR(MAX) NULL,
    StepNumber INT NOT NULL DEFAULT 0,
    IsRecieved BIT NOT NULL DEFAULT 0,
    ReceivingDate DATETIME NULL,
    ReceivingDateHijri NVARCHAR(20) NULL
)
GO

CREATE TABLE AC_EmpTransactionFile (
    EmpTransactionCode INT NOT NULL,
    FilePath NVARCHAR(500) NOT NULL,
    PRIMARY KEY (EmpTransactionCode, FilePath)
)
GO

INSERT INTO AC_EmpTransactionStatus (TransactionStatusCode, Name, Arabic_Name) VALUES
    (4, N'Sent on', N'محالة'), (5, N'Update requested', N'مطلوب تعديلها')
GO

-- The referral of an employee's transaction to the department (EmpTransactionFeatureController): the transaction made from it,
-- its steps whose comments the department is shown, and the statuses the referral gives (7 checking for closure at the
-- location's AC, 8 closed and published to the authorities; the employee's one 6).
ALTER TABLE AC_Transaction ADD CreationDateHijri NVARCHAR(20) NULL, EmpTransactionCode INT NULL
GO

ALTER TABLE AC_EmpTransactionHistory ADD IsVisible BIT NOT NULL DEFAULT 0
GO

INSERT INTO AC_TransactionStatus (Name, Arabic_Name, IsVisible) VALUES
    (N'Checking for closure', N'قيد التدقيق للإغلاق', 1), (N'Closed and published', N'مغلقة ومنشورة', 1)
GO

INSERT INTO AC_EmpTransactionStatus (TransactionStatusCode, Name, Arabic_Name) VALUES (6, N'Referred to the department', N'محالة للإدارة')
GO
