-- What the vacation-due report of 002's NotificationService (BLL.NotificationService.NotifVactionDueRepository: report
-- 690 over "select * from dbo.<table>") reads from the branch's payroll database: the balance of the year (VacationDue),
-- the employee (Employees, Machine.sql's, with EmployeesExtend in the view EmployeesAndExtend), the lookups, the
-- year's leaves, the education data and the company's name. Each is created only when absent.
IF OBJECT_ID(N'dbo.VacationDue', N'U') IS NULL
CREATE TABLE [dbo].[VacationDue](
	[EmployeeCode] [int] NOT NULL,
	[PYear] [int] NOT NULL,
	[PreviousBalance] [decimal](10, 2) NULL,
	[YearDue] [decimal](10, 2) NULL,
	[Consumed] [decimal](10, 2) NULL,
	[AnnualBalance12] [decimal](10, 2) NULL,
 CONSTRAINT [PK_VacationDue] PRIMARY KEY CLUSTERED ([EmployeeCode] ASC, [PYear] ASC)
)
GO

IF OBJECT_ID(N'dbo.EmployeesExtend', N'U') IS NULL
CREATE TABLE [dbo].[EmployeesExtend](
	[EmployeeExtendCode] [int] NOT NULL PRIMARY KEY,
	[ManagerCode] [int] NULL,
	[ExpireDate] [datetime] NULL,
	[ResidenceExpireDate] [datetime] NULL)
GO

IF OBJECT_ID(N'dbo.EmployeesAndExtend', N'V') IS NULL
EXEC (N'CREATE VIEW [dbo].[EmployeesAndExtend] AS
SELECT e.[EmployeeCode], e.[Name], e.[Arabic_Name], e.[LocationCode], x.[ManagerCode], x.[ExpireDate], x.[ResidenceExpireDate]
FROM [dbo].[Employees] e LEFT JOIN [dbo].[EmployeesExtend] x ON x.[EmployeeExtendCode] = e.[EmployeeCode]')
GO

IF OBJECT_ID(N'dbo.Location', N'U') IS NULL
CREATE TABLE [dbo].[Location]([LocationCode] [int] NOT NULL PRIMARY KEY, [Name] [nvarchar](200) NULL, [Arabic_Name] [nvarchar](200) NULL)
GO
IF OBJECT_ID(N'dbo.Positions', N'U') IS NULL
CREATE TABLE [dbo].[Positions]([PositionCode] [int] NOT NULL PRIMARY KEY, [Name] [nvarchar](200) NULL, [Arabic_Name] [nvarchar](200) NULL)
GO
IF OBJECT_ID(N'dbo.Religion', N'U') IS NULL
CREATE TABLE [dbo].[Religion]([ReligionCode] [int] NOT NULL PRIMARY KEY, [Name] [nvarchar](200) NULL, [Arabic_Name] [nvarchar](200) NULL)
GO
IF OBJECT_ID(N'dbo.Divisions', N'U') IS NULL
CREATE TABLE [dbo].[Divisions]([DivisionCode] [int] NOT NULL PRIMARY KEY, [Name] [nvarchar](200) NULL, [Arabic_Name] [nvarchar](200) NULL)
GO
IF OBJECT_ID(N'dbo.Departments', N'U') IS NULL
CREATE TABLE [dbo].[Departments]([DepartmentCode] [int] NOT NULL PRIMARY KEY, [Name] [nvarchar](200) NULL, [Arabic_Name] [nvarchar](200) NULL)
GO
IF OBJECT_ID(N'dbo.Sections', N'U') IS NULL
CREATE TABLE [dbo].[Sections]([SectionCode] [nvarchar](20) NOT NULL PRIMARY KEY, [Name] [nvarchar](200) NULL, [Arabic_Name] [nvarchar](200) NULL)
GO
IF OBJECT_ID(N'dbo.GeneralTypes', N'U') IS NULL
CREATE TABLE [dbo].[GeneralTypes]([GeneralTypeCode] [int] NOT NULL PRIMARY KEY, [Name] [nvarchar](200) NULL, [Arabic_Name] [nvarchar](200) NULL)
GO
IF OBJECT_ID(N'dbo.Levels', N'U') IS NULL
CREATE TABLE [dbo].[Levels]([LevelCode] [tinyint] NOT NULL PRIMARY KEY, [Name] [nvarchar](200) NULL, [Arabic_Name] [nvarchar](200) NULL)
GO
IF OBJECT_ID(N'dbo.CostCenter', N'U') IS NULL
CREATE TABLE [dbo].[CostCenter]([CostCenterCode] [int] NOT NULL PRIMARY KEY, [Name] [nvarchar](200) NULL, [Arabic_Name] [nvarchar](200) NULL)
GO
IF OBJECT_ID(N'dbo.VacationCalculationWays', N'U') IS NULL
CREATE TABLE [dbo].[VacationCalculationWays]([CalculationWayCode] [int] NOT NULL PRIMARY KEY, [Name] [nvarchar](200) NULL, [Arabic_Name] [nvarchar](200) NULL)
GO
IF OBJECT_ID(N'dbo.VacationType', N'U') IS NULL
CREATE TABLE [dbo].[VacationType]([VacationCode] [int] NOT NULL PRIMARY KEY, [Name] [nvarchar](200) NULL, [Arabic_Name] [nvarchar](200) NULL)
GO
IF OBJECT_ID(N'dbo.LeaveTransaction', N'U') IS NULL
CREATE TABLE [dbo].[LeaveTransaction](
	[Serial] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
	[EmployeeCode] [int] NOT NULL,
	[VacationCode] [int] NULL,
	[FromDate] [datetime] NOT NULL,
	[ToDate] [datetime] NULL,
	[Days] [decimal](10, 2) NULL)
GO
IF OBJECT_ID(N'dbo.EmployeeEducationData', N'U') IS NULL
CREATE TABLE [dbo].[EmployeeEducationData](
	[Serial] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
	[EmployeeCode] [int] NOT NULL,
	[Qualification] [nvarchar](200) NULL,
	[GraduationYear] [int] NULL)
GO
IF OBJECT_ID(N'dbo.Company', N'U') IS NULL
CREATE TABLE [dbo].[Company]([CompanyCode] [int] NOT NULL PRIMARY KEY, [CompanyName] [nvarchar](200) NULL)
GO

INSERT INTO [dbo].[Company] ([CompanyCode], [CompanyName])
SELECT 1, N'HR Suite' WHERE NOT EXISTS (SELECT 1 FROM [dbo].[Company])
GO

-- The payroll's month closings: the vacation-due mail form starts at the last closed month (NotifPaySlipRepository.GetMaxClosingMonthByConfig).
IF OBJECT_ID(N'dbo.MonthClosing', N'U') IS NULL
CREATE TABLE [dbo].[MonthClosing](
	[PYear] [int] NOT NULL,
	[Period] [int] NOT NULL,
	[IsClosed] [bit] NOT NULL DEFAULT 0,
 CONSTRAINT [PK_MonthClosing] PRIMARY KEY CLUSTERED ([PYear] ASC, [Period] ASC)
)
GO
