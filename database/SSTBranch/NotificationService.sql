-- The NotificationService area's tables in the branch database (BLL.NotificationService): the notification kinds with
-- their sender accounts and receivers, the mail templates, the mail groups of employees, the vacation-due mailings (one
-- detail row an employee: sent or the reason why not), the notifications sent to employees, the months' names and the
-- settings screen's lookups. The vacation-due report's data is the payroll database's (database/Payroll).
CREATE TABLE NotificationTemplateType (
    NotificationTemplateTypeCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    SenderHostName NVARCHAR(200) NULL,
    SenderPort INT NOT NULL DEFAULT 25,
    SenderName NVARCHAR(200) NULL,
    SenderFrom NVARCHAR(200) NULL,
    SenderUserName NVARCHAR(200) NULL,
    SenderPassword NVARCHAR(500) NULL,
    HaveUserAccount BIT NOT NULL DEFAULT 0,
    EnableSsl BIT NOT NULL DEFAULT 0,
    Duration INT NOT NULL DEFAULT 0,
    NotificationTiming INT NOT NULL DEFAULT 0,
    EnableAttachment BIT NOT NULL DEFAULT 0,
    IsSendToOldManager BIT NOT NULL DEFAULT 0,
    IsSendViaSMS BIT NOT NULL DEFAULT 0
)
GO

CREATE TABLE NotificationRecieverDetail (
    NotificationRecieverDetailCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    NotificationTemplateTypeCode INT NOT NULL,
    UserTypeCode INT NOT NULL,
    RecieverType INT NOT NULL,
    SpecifiedEmails NVARCHAR(MAX) NULL
)
GO

CREATE TABLE NotificationTemplate (
    NotificationTemplateCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    NotificationTemplateTypeCode INT NULL,
    Subject NVARCHAR(500) NULL,
    Body NVARCHAR(MAX) NULL,
    IsDefault BIT NOT NULL DEFAULT 0
)
GO

-- A template given to a level keeps it from being deleted.
CREATE TABLE NotificationTemplateLevel (
    NotificationTemplateLevelCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    NotificationTemplateCode INT NOT NULL,
    LevelCode INT NOT NULL
)
GO

-- LookupCode 1: duration types, 2: timing types (Models.NotificationService.DurationTypesBase, NotificationTimingTypesBase).
CREATE TABLE EmailLookup (
    LookupCode INT NOT NULL,
    LookupDetailCode INT NOT NULL,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    PRIMARY KEY (LookupCode, LookupDetailCode)
)
GO

CREATE TABLE EmailUserType (
    UserTypeCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE EmailMonths (
    EmailMonthCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(50) NULL,
    Arabic_Name NVARCHAR(50) NULL
)
GO

CREATE TABLE EmployeeNotification (
    EmployeeNotificationCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmployeeCode INT NOT NULL,
    NotificationTemplateTypeCode INT NULL,
    NotificationDate DATETIME NULL,
    Subject NVARCHAR(500) NULL,
    Body NVARCHAR(MAX) NULL
)
GO

CREATE TABLE NotifEmployeesGroup (
    NotifEmployeesGroupId INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    GroupName NVARCHAR(200) NULL,
    GroupArabic_Name NVARCHAR(200) NULL,
    EMail NVARCHAR(200) NULL,
    EmployeeType TINYINT NOT NULL DEFAULT 0
)
GO

CREATE TABLE NotifEmployeesGroupDetails (
    NotifEmployeesGroupDetailsId INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    NotifEmployeesGroupId INT NOT NULL,
    EmployeeCode INT NOT NULL
)
GO

-- A vacation-due mailing of a payroll month (PYear, Period; ConPeriod the month the balance is counted to), for the
-- sections in SectionCode (comma-separated) or all; Status 1 once sent.
CREATE TABLE NotifVactionDue (
    NotifVactionDueCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    PYear SMALLINT NOT NULL,
    Period TINYINT NOT NULL,
    ConPeriod TINYINT NOT NULL,
    CreatedBy INT NOT NULL,
    CreationDate DATETIME NOT NULL,
    ModifiedBy INT NULL,
    ModificationDate DATETIME NULL,
    SectionCode NVARCHAR(MAX) NULL,
    Status TINYINT NULL,
    EmployeeType TINYINT NOT NULL DEFAULT 0
)
GO

CREATE TABLE NotifVactionDueDetail (
    NotifVactionDueDetailCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    NotifVactionDueCode INT NOT NULL,
    EmployeeCode INT NOT NULL,
    EMail NVARCHAR(200) NULL,
    IsSent BIT NOT NULL DEFAULT 0,
    SentDate DATETIME NULL,
    Reason NVARCHAR(MAX) NULL
)
GO

-- The vacation-due mailing goes only to employees with a row here and the flag 0.
CREATE TABLE EmployeesFlags (
    EmployeeCode INT NOT NULL PRIMARY KEY,
    HeHasNoRightToReceiveVacationsBalancesReport BIT NOT NULL DEFAULT 0
)
GO

-- First data: the kinds (the vacation-due mail is kind 27; its sender the SMTP server on 127.0.0.1:2525), its default
-- template, the lookups, the receivers' user types and the months' names; the employee 1 may receive the report.
INSERT INTO NotificationTemplateType (NotificationTemplateTypeCode, Name, Arabic_Name, SenderHostName, SenderPort, SenderName, SenderFrom) VALUES
    (13, N'Pay slip', N'قسيمة الراتب', N'127.0.0.1', 2525, N'HR notifications', N'notifications@hrsuite.local'),
    (27, N'Vacation due', N'استحقاق الإجازات', N'127.0.0.1', 2525, N'HR notifications', N'notifications@hrsuite.local')
GO

INSERT INTO NotificationTemplate (Name, Arabic_Name, NotificationTemplateTypeCode, Subject, Body, IsDefault) VALUES
    (N'Vacation due', N'استحقاق الإجازات', 27, N'Your vacation balance report',
     N'<p>@Model.EmployeeName (@Model.EmployeeCode): your vacation balance report for @Model.VactionDueMonth is attached.</p>', 1)
GO

INSERT INTO EmailLookup (LookupCode, LookupDetailCode, Name, Arabic_Name) VALUES
    (1, 1, N'Minutes', N'دقائق'), (1, 2, N'Hours', N'ساعات'), (1, 3, N'Days', N'أيام'), (1, 4, N'Elapsed days', N'أيام منقضية'),
    (2, 1, N'Instantly', N'فوري'), (2, 2, N'Daily', N'يومي'), (2, 3, N'Once a month', N'مرة في الشهر'),
    (2, 4, N'Before the event', N'قبل الحدث'), (2, 5, N'After the event', N'بعد الحدث')
GO

INSERT INTO EmailUserType (UserTypeCode, Name, Arabic_Name) VALUES
    (1, N'Employee', N'الموظف'), (2, N'Direct manager', N'المدير المباشر'), (3, N'Section manager', N'مدير القسم'),
    (4, N'Department manager', N'مدير الإدارة'), (5, N'Specified e-mails', N'عناوين محددة'), (6, N'Old manager', N'المدير السابق')
GO

INSERT INTO EmailMonths (EmailMonthCode, Name, Arabic_Name) VALUES
    (1, N'January', N'يناير'), (2, N'February', N'فبراير'), (3, N'March', N'مارس'), (4, N'April', N'أبريل'),
    (5, N'May', N'مايو'), (6, N'June', N'يونيو'), (7, N'July', N'يوليو'), (8, N'August', N'أغسطس'),
    (9, N'September', N'سبتمبر'), (10, N'October', N'أكتوبر'), (11, N'November', N'نوفمبر'), (12, N'December', N'ديسمبر')
GO

INSERT INTO EmployeesFlags (EmployeeCode, HeHasNoRightToReceiveVacationsBalancesReport) VALUES (1, 0)
GO

-- A pay-slip mailing of a payroll month (PYear, Period, its calculation CalculateNumber) for the sections or mail groups
-- in SectionCode (comma-separated; Status 1 all, 2 sections, 3 groups) or all; one detail row an employee with the net
-- mailed and whether it was sent (EmailPaySlip screen, BLL.NotificationService.NotifPaySlipRepository).
CREATE TABLE NotifPaySlip (
    NotifPaySlipCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    PYear SMALLINT NOT NULL,
    Period TINYINT NOT NULL,
    CalculateNumber TINYINT NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL,
    CreationDate DATETIME NOT NULL,
    ModifiedBy INT NULL,
    ModificationDate DATETIME NULL,
    SectionCode NVARCHAR(MAX) NULL,
    Status TINYINT NULL,
    EmployeeType TINYINT NOT NULL DEFAULT 0
)
GO

CREATE TABLE NotifPaySlipDetail (
    NotifPaySlipDetailCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    NotifPaySlipCode INT NOT NULL,
    EmployeeCode INT NOT NULL,
    EMail NVARCHAR(200) NULL,
    Net FLOAT NULL,
    IsSent BIT NOT NULL DEFAULT 0,
    SentDate DATETIME NULL,
    Reason NVARCHAR(MAX) NULL
)
GO
