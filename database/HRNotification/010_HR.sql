-- The HR tables the notification service reads on its one connection, beside its own (000_Notification.sql): the
-- employees and their extension and flags, the lookups the mail bodies and reports name, the dated records the jobs of
-- NotificationRepository select on (attendance, permissions, vacation balances, promotions, documents), and the
-- reports' data (select * from ...). Columns: those the code reads.

-- ResignationDate 2112-12-12 marks an employee who has not resigned (the contract-renewal job selects on it).
-- Active 1 (and 3) counts for the mailings; New 1 a new hire. SectionCode is text, as the vacation-due screen keeps it.
CREATE TABLE [dbo].[Employees](
	[EmployeeCode] [int] NOT NULL,
	[Name] [nvarchar](200) NULL,
	[Arabic_Name] [nvarchar](200) NULL,
	[EMail] [nvarchar](200) NULL,
	[Mobile] [nvarchar](50) NULL,
	[SectionCode] [nvarchar](20) NULL,
	[DepartmentCode] [int] NULL,
	[DivisionCode] [int] NULL,
	[PositionCode] [int] NULL,
	[LevelCode] [tinyint] NULL,
	[LocationCode] [int] NULL,
	[Active] [tinyint] NULL,
	[EmployeeType] [tinyint] NULL,
	[CurrencyCode] [int] NULL,
	[New] [bit] NOT NULL DEFAULT 0,
	[BirthDate] [datetime] NULL,
	[HiringDate] [datetime] NULL,
	[ProbationDate] [datetime] NULL,
	[ContractExpireDate] [datetime] NULL,
	[IdExpireDate] [datetime] NULL,
	[ResignationDate] [datetime] NULL,
	[ResignationCode] [int] NULL,
 CONSTRAINT [PK_Employees] PRIMARY KEY CLUSTERED ([EmployeeCode] ASC)
)
GO

-- One row an employee (EmployeeExtendCode = EmployeeCode): the direct manager, whether attendance penalties apply
-- (the attendance and permission jobs take only OutOfTimePenaltiesActions = 0), the medical insurance (ExpireDate)
-- and residence expiry dates.
CREATE TABLE [dbo].[EmployeesExtend](
	[EmployeeExtendCode] [int] NOT NULL,
	[ManagerCode] [int] NULL,
	[OutOfTimePenaltiesActions] [bit] NOT NULL DEFAULT 0,
	[HeHasNoRightToReceiveTheSalaryReceipt] [bit] NULL,
	[ExpireDate] [datetime] NULL,
	[ResidenceExpireDate] [datetime] NULL,
 CONSTRAINT [PK_EmployeesExtend] PRIMARY KEY CLUSTERED ([EmployeeExtendCode] ASC)
)
GO

-- The vacation-due mailing goes only to employees with a row here and the flag 0.
CREATE TABLE [dbo].[EmployeesFlags](
	[EmployeeCode] [int] NOT NULL,
	[HeHasNoRightToReceiveVacationsBalancesReport] [bit] NULL,
 CONSTRAINT [PK_EmployeesFlags] PRIMARY KEY CLUSTERED ([EmployeeCode] ASC)
)
GO

CREATE VIEW [dbo].[EmployeesAndExtend] AS
SELECT e.[EmployeeCode], e.[Name], e.[Arabic_Name], e.[EMail], e.[SectionCode], e.[DepartmentCode], e.[PositionCode],
	e.[LevelCode], e.[LocationCode], e.[HiringDate], x.[ManagerCode], x.[ExpireDate], x.[ResidenceExpireDate]
FROM [dbo].[Employees] e LEFT JOIN [dbo].[EmployeesExtend] x ON x.[EmployeeExtendCode] = e.[EmployeeCode]
GO

-- The HR settings: WFStartPeriodTransaction is the day of the month a payroll period starts on (the attendance
-- tables are a period each).
CREATE TABLE [dbo].[ConfigParameter](
	[ConfigKey] [nvarchar](100) NOT NULL,
	[ConfigValue] [nvarchar](max) NULL,
 CONSTRAINT [PK_ConfigParameter] PRIMARY KEY CLUSTERED ([ConfigKey] ASC)
)
GO

-- Lookups: a code and the two names.
CREATE TABLE [dbo].[Sections]([SectionCode] [nvarchar](20) NOT NULL PRIMARY KEY, [Name] [nvarchar](200) NULL, [Arabic_Name] [nvarchar](200) NULL)
CREATE TABLE [dbo].[Departments]([DepartmentCode] [int] NOT NULL PRIMARY KEY, [Name] [nvarchar](200) NULL, [Arabic_Name] [nvarchar](200) NULL)
CREATE TABLE [dbo].[Divisions]([DivisionCode] [int] NOT NULL PRIMARY KEY, [Name] [nvarchar](200) NULL, [Arabic_Name] [nvarchar](200) NULL)
CREATE TABLE [dbo].[Positions]([PositionCode] [int] NOT NULL PRIMARY KEY, [Name] [nvarchar](200) NULL, [Arabic_Name] [nvarchar](200) NULL)
CREATE TABLE [dbo].[Levels]([LevelCode] [tinyint] NOT NULL PRIMARY KEY, [Name] [nvarchar](200) NULL, [Arabic_Name] [nvarchar](200) NULL)
CREATE TABLE [dbo].[Location]([LocationCode] [int] NOT NULL PRIMARY KEY, [Name] [nvarchar](200) NULL, [Arabic_Name] [nvarchar](200) NULL)
CREATE TABLE [dbo].[Cities]([CityCode] [int] NOT NULL PRIMARY KEY, [Name] [nvarchar](200) NULL, [Arabic_Name] [nvarchar](200) NULL)
CREATE TABLE [dbo].[Religion]([ReligionCode] [int] NOT NULL PRIMARY KEY, [Name] [nvarchar](200) NULL, [Arabic_Name] [nvarchar](200) NULL)
CREATE TABLE [dbo].[MaritalStatus]([MaritalStatusCode] [int] NOT NULL PRIMARY KEY, [Name] [nvarchar](200) NULL, [Arabic_Name] [nvarchar](200) NULL)
CREATE TABLE [dbo].[InsuranceTypes]([InsuranceTypeCode] [int] NOT NULL PRIMARY KEY, [Name] [nvarchar](200) NULL, [Arabic_Name] [nvarchar](200) NULL)
CREATE TABLE [dbo].[Nationality]([NationalityCode] [int] NOT NULL PRIMARY KEY, [Name] [nvarchar](200) NULL, [Arabic_Name] [nvarchar](200) NULL)
CREATE TABLE [dbo].[Contract]([ContractCode] [int] NOT NULL PRIMARY KEY, [Name] [nvarchar](200) NULL, [Arabic_Name] [nvarchar](200) NULL)
CREATE TABLE [dbo].[GeneralTypes]([GeneralTypeCode] [int] NOT NULL PRIMARY KEY, [Name] [nvarchar](200) NULL, [Arabic_Name] [nvarchar](200) NULL)
CREATE TABLE [dbo].[CostCenter]([CostCenterCode] [int] NOT NULL PRIMARY KEY, [Name] [nvarchar](200) NULL, [Arabic_Name] [nvarchar](200) NULL)
CREATE TABLE [dbo].[VacationType]([VacationCode] [int] NOT NULL PRIMARY KEY, [Name] [nvarchar](200) NULL, [Arabic_Name] [nvarchar](200) NULL)
CREATE TABLE [dbo].[VacationCalculationWays]([CalculationWayCode] [int] NOT NULL PRIMARY KEY, [Name] [nvarchar](200) NULL, [Arabic_Name] [nvarchar](200) NULL)
CREATE TABLE [dbo].[ResignationReasons]([ResignationCode] [int] NOT NULL PRIMARY KEY, [Name] [nvarchar](200) NULL, [Arabic_Name] [nvarchar](200) NULL)
CREATE TABLE [dbo].[Company]([CompanyCode] [int] NOT NULL PRIMARY KEY, [CompanyName] [nvarchar](200) NULL)
GO

-- The reports' further data: an employee's education and leaves.
CREATE TABLE [dbo].[EmployeeEducationData](
	[Serial] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
	[EmployeeCode] [int] NOT NULL,
	[Qualification] [nvarchar](200) NULL,
	[GraduationYear] [int] NULL)
CREATE TABLE [dbo].[LeaveTransaction](
	[Serial] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
	[EmployeeCode] [int] NOT NULL,
	[VacationCode] [int] NULL,
	[FromDate] [datetime] NOT NULL,
	[ToDate] [datetime] NULL,
	[Days] [decimal](10, 2) NULL)
GO

-- Work shifts: the start (ShiftTimeFrom, H:mm) and the minutes of lateness ignored.
CREATE TABLE [dbo].[ShiftsTypes](
	[ShiftCode] [int] NOT NULL PRIMARY KEY,
	[Name] [nvarchar](200) NULL,
	[Arabic_Name] [nvarchar](200) NULL,
	[ShiftTimeFrom] [nvarchar](5) NULL,
	[ShiftTimeTo] [nvarchar](5) NULL,
	[IgnoreLateTimeIfLessThan] [float] NULL)
GO

-- Permission types with their limits a day and a month, and the permissions taken (PYear/Period: the payroll period).
CREATE TABLE [dbo].[TimePermissionsTypes](
	[TimePermissionCode] [int] NOT NULL PRIMARY KEY,
	[Name] [nvarchar](200) NULL,
	[Arabic_Name] [nvarchar](200) NULL,
	[MaximumCountPerDay] [int] NULL,
	[MaximumCountPerMonth] [int] NULL)
CREATE TABLE [dbo].[TimePermissions](
	[Serial] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
	[EmployeeCode] [int] NOT NULL,
	[TimePermissionCode] [int] NOT NULL,
	[PermissionsDate] [datetime] NOT NULL,
	[PYear] [int] NOT NULL,
	[Period] [tinyint] NOT NULL,
	[FromTime] [nvarchar](5) NULL,
	[ToTime] [nvarchar](5) NULL)
GO

-- The vacation balance of a year (AnnualBalance12: the days left at the year's end).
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

-- A change of section, position, level, location and salary on PromotionDate; OldManagerCode the manager before it.
CREATE TABLE [dbo].[Promotions](
	[PromotionCode] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
	[EmployeeCode] [int] NOT NULL,
	[PromotionDate] [datetime] NOT NULL,
	[OldSection] [nvarchar](20) NULL,
	[NewSection] [nvarchar](20) NULL,
	[OldPosition] [int] NULL,
	[NewPosition] [int] NULL,
	[OldLevel] [tinyint] NULL,
	[NewLevel] [tinyint] NULL,
	[OldSalary] [decimal](18, 2) NULL,
	[NewSalary] [decimal](18, 2) NULL,
	[OldLocation] [int] NULL,
	[NewLocation] [int] NULL,
	[OldManagerCode] [int] NULL)
GO

-- The employees' documents and their expiry dates (the ID's is Employees.IdExpireDate, the medical insurance's and
-- the residence's are in EmployeesExtend).
CREATE TABLE [dbo].[MilitaryData]([Serial] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY, [EmployeeCode] [int] NOT NULL, [MilitaryExpireDate] [datetime] NULL)
CREATE TABLE [dbo].[HealthCard]([Serial] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY, [EmployeeCode] [int] NOT NULL, [ExpireDate] [datetime] NULL)
CREATE TABLE [dbo].[EmployeeDrivingLicence]([Serial] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY, [EmployeeCode] [int] NOT NULL, [DrivingLicenceExpireDate] [datetime] NULL)
CREATE TABLE [dbo].[RescueCertificate]([Serial] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY, [EmployeeCode] [int] NOT NULL, [ExpireDate] [datetime] NULL)
CREATE TABLE [dbo].[SkillTestCertificate]([Serial] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY, [EmployeeCode] [int] NOT NULL, [ExpireDate] [datetime] NULL)
CREATE TABLE [dbo].[MarineCertificate]([Serial] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY, [EmployeeCode] [int] NOT NULL, [ExpireDate] [datetime] NULL)
CREATE TABLE [dbo].[EmployeeCriminalInvestigation]([Serial] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY, [EmployeeCode] [int] NOT NULL, [ExpireDate] [datetime] NULL)
CREATE TABLE [dbo].[WorkPermissions]([Serial] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY, [EmployeeCode] [int] NOT NULL, [ExpireDate] [datetime] NULL)
GO
