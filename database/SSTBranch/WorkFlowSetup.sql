-- The workflow's set-up and shared tables (WorkFlow area, BLL.WorkFlow): request type groups and sub-contract groups,
-- the e-mail escalation set-up per request type, the users' notices per track, the employees' tracks per "other" code,
-- the request statuses, mission places, compensation factor types, overtime event types, the mail and WhatsApp logs,
-- and the signature tables of the time requests (one row a signatory: Turn 0 the signer's turn, 2 a later step, 1 signed).
-- WF_RequestType, WF_Track, WF_TrackDetail, WF_EmployeeTrack are in 000_Core.sql and WFAcademic.sql.

CREATE TABLE WF_RequestTypeGroup (
    RequestTypeGroupCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

IF OBJECT_ID(N'SubContractGroup', 'U') IS NULL
CREATE TABLE SubContractGroup (
    SubContractGroupCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE WF_RequestTypeSubContractGroup (
    RequestTypeId INT NOT NULL,
    SubContractGroupCode INT NOT NULL,
    PRIMARY KEY (RequestTypeId, SubContractGroupCode)
)
GO

CREATE TABLE WF_SendEmailSetup (
    SendEmailSetupCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    RequestTypeId INT NOT NULL,
    FLevelFromHourCount INT NULL,
    FLevelToHourCount INT NULL,
    FLevelHoursRepeatReminder INT NULL,
    FLevelCC NVARCHAR(1000) NULL,
    FLevelBcc NVARCHAR(1000) NULL,
    ToUpLevelUserTypeCode INT NULL,
    UpLevelCC NVARCHAR(1000) NULL,
    UpLevelBcc NVARCHAR(1000) NULL,
    AutoApprovalRequest BIT NOT NULL DEFAULT 0
)
GO

CREATE TABLE WF_UserTrackNotification (
    UserTrackNotificationId INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    UserId INT NOT NULL,
    RequestTypeId INT NOT NULL,
    TrackId INT NULL,
    RecieveEmailNotifications BIT NOT NULL DEFAULT 0,
    RecieveMobileNotifications BIT NOT NULL DEFAULT 0
)
GO

CREATE TABLE WF_OtherEmployeeTrack (
    OtherEmployeeTrackId INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmployeeCode INT NULL,
    RequestTypeId INT NOT NULL,
    OtherCode INT NULL,
    TrackId INT NOT NULL
)
GO

CREATE TABLE WF_RequestStatus (
    RequestStatusCode TINYINT NOT NULL PRIMARY KEY,
    RequestStatusName NVARCHAR(200) NULL,
    RequestStatusNameEn NVARCHAR(200) NULL
)
GO

CREATE TABLE WF_MissionPlace (
    MissionPlaceCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE WF_MissionPlaceLevel (
    MissionPlaceCode INT NOT NULL,
    LevelCode INT NOT NULL,
    PRIMARY KEY (MissionPlaceCode, LevelCode)
)
GO

CREATE TABLE WF_FactorType (
    FactorTypeCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

IF OBJECT_ID(N'OvertimeEventType', 'U') IS NULL
CREATE TABLE OvertimeEventType (
    OvertimeEventTypeCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

IF OBJECT_ID(N'EmailNotificationLog', 'U') IS NULL
CREATE TABLE EmailNotificationLog (
    EmailNotificationLogCode BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    TransactionCode BIGINT NULL,
    RequestTypeId INT NULL,
    ToUsers NVARCHAR(MAX) NULL,
    CCUsers NVARCHAR(MAX) NULL,
    Status BIT NULL,
    ErrorMessage NVARCHAR(MAX) NULL,
    AppModuleCode INT NULL,
    CreatedBy INT NULL,
    CreationDate DATETIME NULL
)
GO

IF OBJECT_ID(N'WhatsAppNotificationLog', 'U') IS NULL
CREATE TABLE WhatsAppNotificationLog (
    WhatsAppNotificationLogCode BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    TransactionCode BIGINT NULL,
    RequestTypeId INT NULL,
    Mobile NVARCHAR(50) NULL,
    Status BIT NULL,
    ResponseMessage NVARCHAR(MAX) NULL,
    AppModuleCode INT NULL,
    CreatedBy INT NULL,
    CreationDate DATETIME NULL
)
GO

CREATE TABLE WF_PermissionRequestSignature (
    PermissionRequestSignatureId BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    PermissionRequestId BIGINT NOT NULL,
    StepNumber INT NULL,
    UserCode INT NULL,
    UserId INT NULL,
    Turn INT NULL,
    Closed BIT NOT NULL DEFAULT 0,
    Approved TINYINT NULL,
    SignatureComment NVARCHAR(1000) NULL,
    SignatureDate DATETIME NULL,
    SignatureTime NVARCHAR(20) NULL,
    SignatureDateHijri NVARCHAR(20) NULL,
    MissionPlaceCode INT NULL
)
GO

CREATE TABLE WF_OverTimeRequestSignature (
    OverTimeRequestSignatureId BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    OverTimeRequestId BIGINT NOT NULL,
    StepNumber INT NULL,
    UserCode INT NULL,
    UserId INT NULL,
    Turn INT NULL,
    Closed BIT NOT NULL DEFAULT 0,
    Approved TINYINT NULL,
    SignatureComment NVARCHAR(1000) NULL,
    SignatureDate DATETIME NULL,
    SignatureTime NVARCHAR(20) NULL,
    SignatureDateHijri NVARCHAR(20) NULL,
    MissionPlaceCode INT NULL
)
GO

CREATE TABLE WF_OverTimeRequestFinalSignature (
    OverTimeRequestFinalSignatureId BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    OverTimeRequestId BIGINT NOT NULL,
    StepNumber INT NULL,
    UserCode INT NULL,
    UserId INT NULL,
    Turn INT NULL,
    Closed BIT NOT NULL DEFAULT 0,
    Approved TINYINT NULL,
    SignatureComment NVARCHAR(1000) NULL,
    SignatureDate DATETIME NULL,
    SignatureTime NVARCHAR(20) NULL,
    SignatureDateHijri NVARCHAR(20) NULL,
    MissionPlaceCode INT NULL
)
GO

CREATE TABLE WF_OverTimeSymphonyRequestSignature (
    OverTimeSymphonyRequestSignatureId BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    OverTimeRequestId BIGINT NOT NULL,
    StepNumber INT NULL,
    UserCode INT NULL,
    UserId INT NULL,
    Turn INT NULL,
    Closed BIT NOT NULL DEFAULT 0,
    Approved TINYINT NULL,
    SignatureComment NVARCHAR(1000) NULL,
    SignatureDate DATETIME NULL,
    SignatureTime NVARCHAR(20) NULL,
    SignatureDateHijri NVARCHAR(20) NULL,
    MissionPlaceCode INT NULL
)
GO

CREATE TABLE WF_CombinedVacationsRequestSignature (
    CombinedVacationsRequestSignatureId BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CombinedVacationsRequestId BIGINT NOT NULL,
    StepNumber INT NULL,
    UserCode INT NULL,
    UserId INT NULL,
    Turn INT NULL,
    Closed BIT NOT NULL DEFAULT 0,
    Approved TINYINT NULL,
    SignatureComment NVARCHAR(1000) NULL,
    SignatureDate DATETIME NULL,
    SignatureTime NVARCHAR(20) NULL,
    SignatureDateHijri NVARCHAR(20) NULL,
    MissionPlaceCode INT NULL
)
GO

CREATE TABLE WF_FingerPrintRequestSignature (
    FingerPrintRequestSignatureId BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    FingerPrintRequestId BIGINT NOT NULL,
    StepNumber INT NULL,
    UserCode INT NULL,
    UserId INT NULL,
    Turn INT NULL,
    Closed BIT NOT NULL DEFAULT 0,
    Approved TINYINT NULL,
    SignatureComment NVARCHAR(1000) NULL,
    SignatureDate DATETIME NULL,
    SignatureTime NVARCHAR(20) NULL,
    SignatureDateHijri NVARCHAR(20) NULL,
    MissionPlaceCode INT NULL
)
GO

CREATE TABLE WF_CompensationRequestForADayOfRestSignature (
    CompensationRequestForADayOfRestSignatureId BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CompensationRequestForADayOfRestId BIGINT NOT NULL,
    StepNumber INT NULL,
    UserCode INT NULL,
    UserId INT NULL,
    Turn INT NULL,
    Closed BIT NOT NULL DEFAULT 0,
    Approved TINYINT NULL,
    SignatureComment NVARCHAR(1000) NULL,
    SignatureDate DATETIME NULL,
    SignatureTime NVARCHAR(20) NULL,
    SignatureDateHijri NVARCHAR(20) NULL,
    MissionPlaceCode INT NULL
)
GO

CREATE TABLE WF_CompensationRequestFinalDayRestSignature (
    CompensationRequestFinalDayRestSignatureId BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CompensationRequestForADayOfRestId BIGINT NOT NULL,
    StepNumber INT NULL,
    UserCode INT NULL,
    UserId INT NULL,
    Turn INT NULL,
    Closed BIT NOT NULL DEFAULT 0,
    Approved TINYINT NULL,
    SignatureComment NVARCHAR(1000) NULL,
    SignatureDate DATETIME NULL,
    SignatureTime NVARCHAR(20) NULL,
    SignatureDateHijri NVARCHAR(20) NULL,
    MissionPlaceCode INT NULL
)
GO

CREATE TABLE WF_ChangeDayoffRequestSignature (
    ChangeDayoffRequestSignatureId BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ChangeDayoffRequestId BIGINT NOT NULL,
    StepNumber INT NULL,
    UserCode INT NULL,
    UserId INT NULL,
    Turn INT NULL,
    Closed BIT NOT NULL DEFAULT 0,
    Approved TINYINT NULL,
    SignatureComment NVARCHAR(1000) NULL,
    SignatureDate DATETIME NULL,
    SignatureTime NVARCHAR(20) NULL,
    SignatureDateHijri NVARCHAR(20) NULL,
    MissionPlaceCode INT NULL
)
GO

CREATE TABLE WF_CasualRequestSignature (
    CasualRequestSignatureId BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CasualRequestId BIGINT NOT NULL,
    StepNumber INT NULL,
    UserCode INT NULL,
    UserId INT NULL,
    Turn INT NULL,
    Closed BIT NOT NULL DEFAULT 0,
    Approved TINYINT NULL,
    SignatureComment NVARCHAR(1000) NULL,
    SignatureDate DATETIME NULL,
    SignatureTime NVARCHAR(20) NULL,
    SignatureDateHijri NVARCHAR(20) NULL,
    MissionPlaceCode INT NULL
)
GO

INSERT INTO WF_RequestStatus (RequestStatusCode, RequestStatusName, RequestStatusNameEn) VALUES
    (0, N'قيد الانتظار', N'Pending'), (1, N'موافق', N'Approved'), (2, N'مرفوض', N'Refused')
GO

-- The time requests' types, read by their fixed numbers (Models.Base.RequestType): the request screens and the signers'
-- request history look them up.
SET IDENTITY_INSERT WF_RequestType ON
GO
INSERT INTO WF_RequestType (RequestTypeId, RequestTypeName, RequestTypeNameEn)
SELECT v.Id, v.NameAr, v.NameEn FROM (VALUES
    (2, N'طلب استئذان', N'Time permission request'),
    (3, N'طلب عمل إضافي', N'Overtime request'),
    (6, N'طلب بصمة', N'Fingerprint request'),
    (11, N'طلب إجازة', N'Vacation request'),
    (18, N'طلب تغيير يوم الراحة', N'Day off change request'),
    (20, N'الاعتماد النهائي للعمل الإضافي', N'Overtime final approval'),
    (21, N'طلب تعويض عن يوم راحة', N'Compensation request for a day of rest'),
    (22, N'الاعتماد النهائي للتعويض', N'Compensation final approval'),
    (55, N'طلب ساعات عمل', N'Time sheet request')
) AS v (Id, NameAr, NameEn)
WHERE NOT EXISTS (SELECT 1 FROM WF_RequestType r WHERE r.RequestTypeId = v.Id)
GO
SET IDENTITY_INSERT WF_RequestType OFF
GO
