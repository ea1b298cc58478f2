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
    FLevelHoursRepeatReminder NVARCHAR(1000) NULL,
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
    TrackId INT NULL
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

-- The privileges the set-up and time screens check by bare number (CheckAuthorization(3545), ...), held by the
-- Administrators group like every other privilege.
INSERT INTO SecurityPrivilege (ID, DescriptionAR, DescriptionEN)
SELECT v.Id, v.Name, v.Name FROM (VALUES
    (3226, N'WorkFlow.UsersTrackNotification'), (3227, N'WorkFlow.UsersTrackNotification.Save'),
    (3383, N'WorkFlow.CompensationDayOfRestRequestSignature'), (3545, N'WorkFlow.VacationType'),
    (15272, N'WorkFlow.TimeSheetRequest'), (15275, N'WorkFlow.TimeSheetRequestSignature'),
    (15298, N'WorkFlow.MonthlyEffectsRequestReport'), (15300, N'WorkFlow.CompensationAllowanceReport')
) AS v (Id, Name)
WHERE NOT EXISTS (SELECT 1 FROM SecurityPrivilege p WHERE p.ID = v.Id)
GO
INSERT INTO SecurityGroupDetail (SecurityGroupID, PrivilegeID, CreationDate, CreatedBy)
SELECT 1, p.ID, GETDATE(), 1 FROM SecurityPrivilege p
WHERE p.ID IN (3226, 3227, 3383, 3545, 15272, 15275, 15298, 15300)
  AND NOT EXISTS (SELECT 1 FROM SecurityGroupDetail d WHERE d.SecurityGroupID = 1 AND d.PrivilegeID = p.ID)
GO

-- The general types (LookupRepository.GetGeneralTypes: the signatures' hand-over screen filters by them).
IF OBJECT_ID(N'GeneralType', 'U') IS NULL
CREATE TABLE GeneralType (
    GeneralTypeCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

-- The employees' overtime request's type (RequestType.EmployeeOvertime), read by its number by its signers' screen.
SET IDENTITY_INSERT WF_RequestType ON
GO
INSERT INTO WF_RequestType (RequestTypeId, RequestTypeName, RequestTypeNameEn)
SELECT 34, N'طلب عمل إضافي للموظفين', N'Employees overtime request'
WHERE NOT EXISTS (SELECT 1 FROM WF_RequestType r WHERE r.RequestTypeId = 34)
GO
SET IDENTITY_INSERT WF_RequestType OFF
GO

-- Two request type groups the employees' track screens offer: the time requests above and the academic requests (WFAcademic.sql).
INSERT INTO WF_RequestTypeGroup (RequestTypeGroupCode, Name, Arabic_Name) VALUES (1, N'Time requests', N'طلبات الوقت'), (2, N'Academic requests', N'الطلبات الأكاديمية')
GO
UPDATE WF_RequestType SET RequestTypeGroupCode = 1 WHERE RequestTypeId IN (2, 3, 6, 11, 18, 20, 21, 22, 34, 55)
GO
UPDATE WF_RequestType SET RequestTypeGroupCode = 2 WHERE IsMasterRequest = 1
GO

-- The track's flag for requests over the section's budget (the employees' tracks list shows it).
IF COL_LENGTH('WF_Track', 'IsOverloadBudget') IS NULL
ALTER TABLE WF_Track ADD IsOverloadBudget BIT NULL
GO

-- The set-up and time screens' settings (CommonHelper.GetConfigParameter): off by default, the usual working day and month,
-- overtime calculated by the first method (OverTimeCalculateMethod.Calc1), no permission type taken for a mission.
INSERT INTO ConfigParameter (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn)
SELECT k, v, 4, ar, en FROM (VALUES
    (N'WFCanShowCost', N'false', N'إظهار التكلفة', N'Show the cost'),
    (N'WFDailyWorkingHours', N'8', N'ساعات العمل اليومية', N'Daily working hours'),
    (N'WFDisplayReportByFilter', N'false', N'عرض التقرير حسب التصفية', N'Show the report by filter'),
    (N'WFMethodOFCalculateOvertime', N'36005', N'طريقة حساب العمل الإضافي', N'Overtime calculation method'),
    (N'WFMonthelyWorkingDays', N'30', N'أيام العمل الشهرية', N'Monthly working days'),
    (N'WFPermissionMissionNo', N'0', N'نوع استئذان المهمة', N'Time permission type of a mission'),
    (N'WFWorkByVacationTracks', N'false', N'العمل بمسارات الإجازات', N'Vacations follow their own tracks'),
    (N'WF_MissionPlaceBandWithLevel', N'false', N'أماكن المهام حسب الدرجة والمستوى', N'Mission places by band and level')
) AS c (k, v, ar, en) WHERE NOT EXISTS (SELECT 1 FROM ConfigParameter p WHERE p.ConfigKey = c.k)
GO

-- The signature screen each time request type's notices link to (WorkFlowBaseController.GetSignatureLink).
UPDATE r SET NotifSignCountAction = N'Index', NotifSignCountController = v.Ctl, NotifSignCountArea = N'WorkFlow'
FROM WF_RequestType r INNER JOIN (VALUES
    (2, N'PermissionRequestSignature'), (3, N'OverTimeRequestSignatureApi'), (6, N'FingerPrintRequestSignatureApi'),
    (11, N'CombinedVacationsRequestSignatureApi'), (18, N'ChangeDayoffRequestSignature'), (20, N'OverTimeRequestFinalSignatureApi'),
    (21, N'CompensationDayOfRestRequestSignatureApi'), (22, N'CompensationReqFinalDayRestSignatureApi'),
    (34, N'OverTimeSymphonyRequestSignature'), (55, N'TimeSheetRequestSignature')
) AS v (Id, Ctl) ON v.Id = r.RequestTypeId
WHERE r.NotifSignCountController IS NULL
GO

-- The workflow notices' settings (WorkFlowBaseController.GetSendEmailDataThread): no alternate WhatsApp number,
-- no vacation attachment in the mail, WhatsApp messages not sent.
INSERT INTO ConfigParameter (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn)
SELECT k, v, 4, ar, en FROM (VALUES
    (N'WhatsAppAlternateMobileNumber', N'', N'رقم واتساب بديل', N'Alternate WhatsApp number'),
    (N'WFVacationRequestAttachment', N'false', N'إرفاق طلب الإجازة بالبريد', N'Attach the vacation request to the mail'),
    (N'SendWhatsAppMessageSetting', N'0', N'إرسال رسائل واتساب', N'Send WhatsApp messages')
) AS c (k, v, ar, en) WHERE NOT EXISTS (SELECT 1 FROM ConfigParameter p WHERE p.ConfigKey = c.k)
GO

-- The time requests whose forms read the requester's track (permission 2, air ticket 4, fingerprint 6, casual 17,
-- day off change 18, time sheet 55: the add forms take the employee's track or the type's default one, and the web API's
-- approval chain refuses a request without one) each get a default track of one step signed by the user admin, as the
-- other request types' default tracks (WorkFlowStaff.sql, WFAcademic.sql). No screen of the site writes a track's steps
-- (TrackApi's form carries none), so a default track's steps come with the first data.
INSERT INTO WF_Track (TrackName, TrackNameEn, RequestTypeId, IsDefault)
SELECT N'المسار الافتراضي', N'Default track', v.Id, 1 FROM (VALUES (2), (4), (6), (17), (18), (55)) AS v (Id)
WHERE NOT EXISTS (SELECT 1 FROM WF_Track t WHERE t.RequestTypeId = v.Id AND t.IsDefault = 1)
GO
INSERT INTO WF_TrackDetail (TrackId, StepNumber, UserId)
SELECT t.TrackId, 1, 1 FROM WF_Track t
WHERE t.IsDefault = 1 AND t.RequestTypeId IN (2, 4, 6, 17, 18, 55)
    AND NOT EXISTS (SELECT 1 FROM WF_TrackDetail d WHERE d.TrackId = t.TrackId)
GO

-- The last closed payroll period (the payroll closes months; no screen of the site writes Closing): the month before
-- the database was made. The loan, permission and fingerprint forms start at the month after it (GetMonthsAndYear).
INSERT INTO Closing (PYear, Period)
SELECT YEAR(DATEADD(MONTH, -1, GETDATE())), MONTH(DATEADD(MONTH, -1, GETDATE()))
WHERE NOT EXISTS (SELECT 1 FROM Closing)
GO

-- The permission statuses the multiple permission requests form offers (LookupRepository.GetPermissionStatuses).
IF OBJECT_ID(N'PermissionStatus', 'U') IS NULL
CREATE TABLE PermissionStatus (
    PermissionStatusCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

-- The overtime request (3), its final approval (20) and the combined vacation request (11) get a default track of one
-- step signed by the user admin, as the other time requests above: the web API's approval chain gives their requests
-- (and an approved overtime request's final approval) the signature rows of that track.
INSERT INTO WF_Track (TrackName, TrackNameEn, RequestTypeId, IsDefault)
SELECT N'المسار الافتراضي', N'Default track', v.Id, 1 FROM (VALUES (3), (11), (20)) AS v (Id)
WHERE NOT EXISTS (SELECT 1 FROM WF_Track t WHERE t.RequestTypeId = v.Id AND t.IsDefault = 1)
GO
INSERT INTO WF_TrackDetail (TrackId, StepNumber, UserId)
SELECT t.TrackId, 1, 1 FROM WF_Track t
WHERE t.IsDefault = 1 AND t.RequestTypeId IN (3, 11, 20)
    AND NOT EXISTS (SELECT 1 FROM WF_TrackDetail d WHERE d.TrackId = t.TrackId)
GO

-- The track screen's additional tracks (Track/AddtionalTrack): a request of more than MinDaysCount days (up to
-- MaxDaysCount) also goes through these steps.
IF OBJECT_ID(N'WF_TrackMaxDays', 'U') IS NULL
CREATE TABLE WF_TrackMaxDays (
    TrackMaxDaysId INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    TrackId INT NOT NULL,
    MinDaysCount INT NULL,
    MaxDaysCount INT NULL,
    CreatedBy INT NULL,
    CreationDate DATETIME NULL,
    ModifiedBy INT NULL,
    ModificationDate DATETIME NULL
)
GO
IF OBJECT_ID(N'WF_TrackMaxDaysDetail', 'U') IS NULL
CREATE TABLE WF_TrackMaxDaysDetail (
    TrackMaxDaysDetailId INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    TrackMaxDaysId INT NOT NULL,
    StepNumber INT NOT NULL,
    UserTypeId INT NULL,
    UserId INT NULL,
    Skippable BIT NOT NULL DEFAULT 0
)
GO

-- The permission screen's types (first data: a personal permission and a work mission, no limits) and the setting the
-- track screen raises when a new default track is added (the employees' cached tracks are read again).
INSERT INTO TimePermissionsType (TimePermissionTypeCode, Name, Arabic_Name)
SELECT c, n, a FROM (VALUES (1, N'Personal permission', N'استئذان شخصي'), (2, N'Work mission', N'مهمة عمل')) AS t(c, n, a)
WHERE NOT EXISTS (SELECT 1 FROM TimePermissionsType WHERE TimePermissionTypeCode = t.c)
GO
INSERT INTO ConfigParameter (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn)
SELECT N'SyncEmployeeNow', N'false', 4, N'مزامنة بيانات الموظفين الآن', N'Read the employees'' data again now'
WHERE NOT EXISTS (SELECT 1 FROM ConfigParameter WHERE ConfigKey = N'SyncEmployeeNow')
GO

-- The time permission form opens on the signed-in employee's own permission track (it does not fall back to the
-- default track): admin (employee 1) is on the default one.
INSERT INTO WF_EmployeeTrack (EmployeeCode, UserId, RequestTypeId, TrackId)
SELECT 1, 1, t.RequestTypeId, t.TrackId FROM WF_Track t
WHERE t.RequestTypeId = 2 AND t.IsDefault = 1 AND EXISTS (SELECT 1 FROM Employee WHERE EmployeeCode = 1)
    AND NOT EXISTS (SELECT 1 FROM WF_EmployeeTrack e WHERE e.EmployeeCode = 1 AND e.RequestTypeId = 2)
GO

-- The track steps' user types (the values of Models.Base.UserTypes that EmployeeRepository.GetEmployeeByUserType resolves),
-- which the track screen offers for each step.
SET IDENTITY_INSERT WF_UserType ON
GO
INSERT INTO WF_UserType (UserTypeId, Name, Arabic_Name, HaveEmployee)
SELECT v.Id, v.Name, v.Arabic_Name, v.HaveEmployee FROM (VALUES
    (1, N'Employee', N'الموظف', 1), (2, N'Direct manager', N'المدير المباشر', 1), (3, N'Section manager', N'مدير القسم', 1),
    (4, N'Department manager', N'مدير الإدارة', 1), (5, N'Division manager', N'مدير القطاع', 1), (6, N'Location manager', N'مدير الموقع', 1),
    (15, N'User', N'مستخدم', 0)
) AS v (Id, Name, Arabic_Name, HaveEmployee)
WHERE NOT EXISTS (SELECT 1 FROM WF_UserType t WHERE t.UserTypeId = v.Id)
GO
SET IDENTITY_INSERT WF_UserType OFF
GO
