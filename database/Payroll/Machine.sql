-- The attendance tables of MachineApp (007), its helpers in BLL.Machine (006) and the transfer service (001) in the
-- branch payroll database: the time clocks (MachineData, a machine group by GroupCode) and the punches pulled from
-- them or from a source database (TimeCheckInOutPureData, one row per employee, day and time: its primary key is what
-- keeps a second pull from adding a punch again). Employees: the employees whose punches the service copies from a
-- SQL Server source (Provider sql).

-- Columns as MachineService.CreateTableMachineData and AltterTableMachineData make them, with the later ones that
-- AddMachineData and UpdateMachineData write (DatabaseScriptRunner's four among them). DeviceMachine 1: a ZKTeco
-- clock reached through zkemkeeper; any other value: a Suprema device reached over its server's REST API.
CREATE TABLE [dbo].[MachineData](
	[MachineDataCode] [int] IDENTITY(1,1) NOT NULL,
	[MachineNo] [int] NOT NULL,
	[IPAddress] [nvarchar](50) NOT NULL,
	[PortNo] [int] NOT NULL,
	[InVal] [nvarchar](20) NOT NULL,
	[OutVal] [nvarchar](20) NOT NULL,
	[HavePassword] [bit] NOT NULL,
	[Password] [nvarchar](50) NULL,
	[MachinDirection] [int] NULL,
	[IsActive] [bit] NOT NULL,
	[IsRealTime] [bit] NOT NULL DEFAULT 0,
	[MachineFunction] [int] NULL,
	[MachineName] [nvarchar](200) NULL,
	[SerialDevice] [nvarchar](200) NULL,
	[ApiPort] [int] NULL,
	[GroupCode] [int] NOT NULL DEFAULT 1,
	[IsEmployeeFromEmpEX] [bit] NOT NULL DEFAULT 0,
	[PathUrlSolutionMachine] [nvarchar](255) NULL,
	[UserNameSolution] [nvarchar](255) NULL,
	[PasswordSolution] [nvarchar](255) NULL,
	[DeviceMachine] [int] NULL DEFAULT 1,
 CONSTRAINT [PK_MachineData] PRIMARY KEY CLUSTERED ([MachineDataCode] ASC)
)
GO

-- The columns of Models.Attendance.TimeCheckInOutPureDataModel. MyDate holds the day (midnight), MyTime the time of
-- day as hh:mm:ss, CHECKTIMEText both as text; MDT when the row was written.
CREATE TABLE [dbo].[TimeCheckInOutPureData](
	[SerialAuto] [int] IDENTITY(1,1) NOT NULL,
	[EmployeeCode] [int] NOT NULL,
	[CHECKTIMEText] [nvarchar](50) NULL,
	[MachineNumber] [nvarchar](50) NULL,
	[MyDate] [datetime] NOT NULL,
	[SureDate] [datetime] NULL,
	[MyTime] [nvarchar](20) NOT NULL,
	[InOut] [nvarchar](10) NULL,
	[OriginalInOut] [nvarchar](10) NULL,
	[OtherType] [nvarchar](50) NULL,
	[AddBy] [nvarchar](50) NULL,
	[AddDate] [datetime] NULL,
	[LastChangeBy] [nvarchar](50) NULL,
	[ChangeDate] [datetime] NULL,
	[Ignored] [bit] NULL,
	[MachineEmployeeCode] [nvarchar](50) NULL,
	[WithDeductDays] [float] NULL,
	[MyDateHijri] [nvarchar](20) NULL,
	[MDT] [datetime] NULL,
 CONSTRAINT [PK_TimeCheckInOutPureData] PRIMARY KEY CLUSTERED ([EmployeeCode] ASC, [MyDate] ASC, [MyTime] ASC)
)
GO

-- What the machine screens of BLL.Machine and the transfer service read of an employee in this database.
IF OBJECT_ID(N'dbo.Employees', N'U') IS NULL
CREATE TABLE [dbo].[Employees](
	[EmployeeCode] [int] NOT NULL,
	[Name] [nvarchar](200) NULL,
	[Arabic_Name] [nvarchar](200) NULL,
	[LocationCode] [int] NULL,
 CONSTRAINT [PK_Employees] PRIMARY KEY CLUSTERED ([EmployeeCode] ASC)
)
GO
