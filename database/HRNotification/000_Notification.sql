-- The notification service's own tables (003_NotificationServiceWeb, 010_NotificationServiceBLL, 018_NotificationJobs):
-- the columns NotificationServiceDAL.NotificationEntities (017) maps, and the sent-mail flags the jobs write.

-- The users of the notification site; Password as EncryptAndDecrypt.Encrypt stores it.
CREATE TABLE [dbo].[EmailUsers](
	[UserCode] [int] IDENTITY(1,1) NOT NULL,
	[UserName] [nvarchar](100) NOT NULL,
	[Password] [nvarchar](200) NULL,
	[Name] [nvarchar](200) NULL,
	[Arabic_Name] [nvarchar](200) NULL,
	[Lang] [nvarchar](10) NULL,
	[Skin] [nvarchar](50) NULL,
	[EnableSetting] [bit] NOT NULL DEFAULT 0,
	[EnablePaySlip] [bit] NOT NULL DEFAULT 0,
 CONSTRAINT [PK_EmailUsers] PRIMARY KEY CLUSTERED ([UserCode] ASC)
)
GO

-- A screen's title, looked up by its controller path (Global.asax: "/home", "/EmailUser", ...).
CREATE TABLE [dbo].[EmailSystemMenus](
	[EmailSystemMenuCode] [int] IDENTITY(1,1) NOT NULL,
	[Name] [nvarchar](200) NULL,
	[Arabic_Name] [nvarchar](200) NULL,
	[ControllerName] [nvarchar](200) NULL,
 CONSTRAINT [PK_EmailSystemMenus] PRIMARY KEY CLUSTERED ([EmailSystemMenuCode] ASC)
)
GO

-- One row a notification, its code the EmailTemplateTypes enum's: the SMTP server and sender it goes out through,
-- Duration (days, minutes of grace or a balance threshold), NotificationTiming (4 Duration days ahead, 5 after, other
-- values on the day), EnableAttachment (the probation, contract and birthday reports).
CREATE TABLE [dbo].[EmailTemplateTypes](
	[EmailTemplateTypeCode] [int] NOT NULL,
	[Name] [nvarchar](200) NULL,
	[Arabic_Name] [nvarchar](200) NULL,
	[SenderHostName] [nvarchar](200) NULL,
	[SenderPort] [int] NOT NULL DEFAULT 25,
	[SenderName] [nvarchar](200) NULL,
	[SenderFrom] [nvarchar](200) NULL,
	[SenderUserName] [nvarchar](200) NULL,
	[SenderPassword] [nvarchar](200) NULL,
	[HaveUserAccount] [bit] NOT NULL DEFAULT 0,
	[EnableSsl] [bit] NOT NULL DEFAULT 0,
	[Duration] [int] NOT NULL DEFAULT 0,
	[NotificationTiming] [int] NOT NULL DEFAULT 0,
	[EnableAttachment] [bit] NOT NULL DEFAULT 0,
	[IsSendToOldManager] [bit] NOT NULL DEFAULT 0,
	[IsSendViaSMS] [bit] NOT NULL DEFAULT 0,
 CONSTRAINT [PK_EmailTemplateTypes] PRIMARY KEY CLUSTERED ([EmailTemplateTypeCode] ASC)
)
GO

-- Subject and body (Razor: @Model.<field> of the type's ...Fields model) of a notification.
CREATE TABLE [dbo].[EmailTemplates](
	[EmailTemplateCode] [int] IDENTITY(1,1) NOT NULL,
	[Name] [nvarchar](200) NULL,
	[Arabic_Name] [nvarchar](200) NULL,
	[EmailTemplateTypeCode] [int] NOT NULL REFERENCES [dbo].[EmailTemplateTypes]([EmailTemplateTypeCode]),
	[Subject] [nvarchar](500) NULL,
	[Body] [nvarchar](max) NULL,
	[IsDefault] [bit] NOT NULL DEFAULT 0,
 CONSTRAINT [PK_EmailTemplates] PRIMARY KEY CLUSTERED ([EmailTemplateCode] ASC)
)
GO

-- The template each job level (Levels) takes for a type.
CREATE TABLE [dbo].[EmailTemplateLevels](
	[EmailTemplateLevelCode] [int] IDENTITY(1,1) NOT NULL,
	[EmailTemplateCode] [int] NOT NULL REFERENCES [dbo].[EmailTemplates]([EmailTemplateCode]),
	[LevelCode] [tinyint] NOT NULL,
 CONSTRAINT [PK_EmailTemplateLevels] PRIMARY KEY CLUSTERED ([EmailTemplateLevelCode] ASC)
)
GO

-- Who a receiver is relative to the employee (UserTypes: 1 the employee, 2 the direct manager).
CREATE TABLE [dbo].[EmailUserTypes](
	[UserTypeCode] [int] NOT NULL,
	[Name] [nvarchar](200) NULL,
	[Arabic_Name] [nvarchar](200) NULL,
 CONSTRAINT [PK_EmailUserTypes] PRIMARY KEY CLUSTERED ([UserTypeCode] ASC)
)
GO

-- The receivers of a notification: RecieverType 1 To, 2 CC, 3 BCC; SpecifiedEmails fixed addresses, comma-separated.
CREATE TABLE [dbo].[EmailRecieverDetails](
	[EmailRecieverDetailCode] [int] IDENTITY(1,1) NOT NULL,
	[EmailTemplateTypeCode] [int] NOT NULL REFERENCES [dbo].[EmailTemplateTypes]([EmailTemplateTypeCode]),
	[UserTypeCode] [int] NOT NULL REFERENCES [dbo].[EmailUserTypes]([UserTypeCode]),
	[RecieverType] [int] NOT NULL,
	[SpecifiedEmails] [nvarchar](max) NULL,
 CONSTRAINT [PK_EmailRecieverDetails] PRIMARY KEY CLUSTERED ([EmailRecieverDetailCode] ASC)
)
GO

CREATE TABLE [dbo].[EmailLookups](
	[LookupCode] [int] NOT NULL,
	[LookupDetailCode] [int] NOT NULL,
	[Name] [nvarchar](200) NULL,
	[Arabic_Name] [nvarchar](200) NULL,
 CONSTRAINT [PK_EmailLookups] PRIMARY KEY CLUSTERED ([LookupCode] ASC, [LookupDetailCode] ASC)
)
GO

CREATE TABLE [dbo].[EmailMonths](
	[EmailMonthCode] [tinyint] NOT NULL,
	[Name] [nvarchar](50) NULL,
	[Arabic_Name] [nvarchar](50) NULL,
 CONSTRAINT [PK_EmailMonths] PRIMARY KEY CLUSTERED ([EmailMonthCode] ASC)
)
GO

-- Pay slip mailings (SectionCode: section codes, or group ids when Status is 3) and who each went to.
CREATE TABLE [dbo].[EmailPaySlips](
	[EmailPaySlipCode] [int] IDENTITY(1,1) NOT NULL,
	[PYear] [int] NOT NULL,
	[Period] [tinyint] NOT NULL REFERENCES [dbo].[EmailMonths]([EmailMonthCode]),
	[CalculateNumber] [int] NOT NULL DEFAULT 0,
	[CreatedBy] [int] NOT NULL REFERENCES [dbo].[EmailUsers]([UserCode]),
	[CreationDate] [datetime] NOT NULL,
	[ModifiedBy] [int] NULL REFERENCES [dbo].[EmailUsers]([UserCode]),
	[ModificationDate] [datetime] NULL,
	[SectionCode] [nvarchar](max) NULL,
	[Status] [tinyint] NULL,
 CONSTRAINT [PK_EmailPaySlips] PRIMARY KEY CLUSTERED ([EmailPaySlipCode] ASC)
)
GO

CREATE TABLE [dbo].[EmailPaySlipDetail](
	[EmailPaySlipDetailCode] [int] IDENTITY(1,1) NOT NULL,
	[EmailPaySlipCode] [int] NOT NULL REFERENCES [dbo].[EmailPaySlips]([EmailPaySlipCode]),
	[EmployeeCode] [int] NOT NULL,
	[EMail] [nvarchar](200) NULL,
	[IsSent] [bit] NOT NULL DEFAULT 0,
	[SentDate] [datetime] NULL,
	[Reason] [nvarchar](max) NULL,
	[MessageBody] [nvarchar](max) NULL,
 CONSTRAINT [PK_EmailPaySlipDetail] PRIMARY KEY CLUSTERED ([EmailPaySlipDetailCode] ASC)
)
GO

-- Vacation-balance mailings for a period (Status 1 all employees, 2 by section, 3 by group) and who each went to.
CREATE TABLE [dbo].[EmailVactionDue](
	[EmailVactionDueCode] [int] IDENTITY(1,1) NOT NULL,
	[PYear] [int] NOT NULL,
	[Period] [tinyint] NOT NULL REFERENCES [dbo].[EmailMonths]([EmailMonthCode]),
	[ConPeriod] [tinyint] NOT NULL REFERENCES [dbo].[EmailMonths]([EmailMonthCode]),
	[CreatedBy] [int] NOT NULL REFERENCES [dbo].[EmailUsers]([UserCode]),
	[CreationDate] [datetime] NOT NULL,
	[ModifiedBy] [int] NULL REFERENCES [dbo].[EmailUsers]([UserCode]),
	[ModificationDate] [datetime] NULL,
	[SectionCode] [nvarchar](max) NULL,
	[Status] [tinyint] NULL,
 CONSTRAINT [PK_EmailVactionDue] PRIMARY KEY CLUSTERED ([EmailVactionDueCode] ASC)
)
GO

CREATE TABLE [dbo].[EmailVactionDueDetail](
	[EmailVactionDueDetailCode] [int] IDENTITY(1,1) NOT NULL,
	[EmailVactionDueCode] [int] NOT NULL REFERENCES [dbo].[EmailVactionDue]([EmailVactionDueCode]),
	[EmployeeCode] [int] NOT NULL,
	[EMail] [nvarchar](200) NULL,
	[IsSent] [bit] NOT NULL DEFAULT 0,
	[SentDate] [datetime] NULL,
	[Reason] [nvarchar](max) NULL,
 CONSTRAINT [PK_EmailVactionDueDetail] PRIMARY KEY CLUSTERED ([EmailVactionDueDetailCode] ASC)
)
GO

-- Employees whose mail goes to one address (a group's mail carries all their reports).
CREATE TABLE [dbo].[EmailEmployeesGroup](
	[EmailEmployeesGroupId] [int] IDENTITY(1,1) NOT NULL,
	[GroupName] [nvarchar](200) NULL,
	[GroupArabic_Name] [nvarchar](200) NULL,
	[EMail] [nvarchar](200) NULL,
 CONSTRAINT [PK_EmailEmployeesGroup] PRIMARY KEY CLUSTERED ([EmailEmployeesGroupId] ASC)
)
GO

CREATE TABLE [dbo].[EmailEmployeesGroupDetails](
	[EmailEmployeesGroupDetailsId] [int] IDENTITY(1,1) NOT NULL,
	[EmailEmployeeGroupId] [int] NOT NULL REFERENCES [dbo].[EmailEmployeesGroup]([EmailEmployeesGroupId]),
	[EmployeeCode] [int] NOT NULL,
 CONSTRAINT [PK_EmailEmployeesGroupDetails] PRIMARY KEY CLUSTERED ([EmailEmployeesGroupDetailsId] ASC)
)
GO

-- A notification sent (CommonRepository.SendMailWithEmbeddedImagesAsync): the jobs leave out an employee already
-- flagged for the type, date and kind (NotificationKind 1 a daily, 2 a monthly permission excess, else 0).
CREATE TABLE [dbo].[EmailNotificationFlag](
	[EmailNotificationFlagCode] [int] IDENTITY(1,1) NOT NULL,
	[EmployeeCode] [int] NOT NULL,
	[NotificationTypeCode] [int] NOT NULL,
	[NotificationDate] [datetime] NOT NULL,
	[NotificationKind] [tinyint] NOT NULL DEFAULT 0,
 CONSTRAINT [PK_EmailNotificationFlag] PRIMARY KEY CLUSTERED ([EmailNotificationFlagCode] ASC)
)
GO
