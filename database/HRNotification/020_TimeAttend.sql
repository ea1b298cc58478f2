-- The attendance of a payroll period, a table each: TimeAttend + the year and month of the period a day falls in (with
-- WFStartPeriodTransaction 21, 25 March is in TimeAttend202404). A row an employee and day: the shift, the times
-- signed in and out (empty when missing), the minutes late and left early, the vacation taken that day (if any).
-- The attendance software makes each period's table; here those of the month this database is created in and of the
-- next are made, and March 2024's for the sample data (040_Sample.sql).
CREATE TABLE [dbo].[TimeAttend202403](
	[EmployeeCode] [int] NOT NULL,
	[Date] [datetime] NOT NULL,
	[ShiftCode] [int] NULL,
	[AcTimeIn] [nvarchar](5) NULL,
	[AcTimeOut] [nvarchar](5) NULL,
	[ComeLateMinutes] [int] NOT NULL DEFAULT 0,
	[ShortMinutes] [int] NOT NULL DEFAULT 0,
	[VacationCode] [int] NULL,
 CONSTRAINT [PK_TimeAttend202403] PRIMARY KEY CLUSTERED ([EmployeeCode] ASC, [Date] ASC)
)
GO
DECLARE @month nvarchar(6) = CONVERT(nvarchar(6), GETDATE(), 112)
IF OBJECT_ID(N'dbo.TimeAttend' + @month, N'U') IS NULL
EXEC (N'CREATE TABLE [dbo].[TimeAttend' + @month + N'](
	[EmployeeCode] [int] NOT NULL,
	[Date] [datetime] NOT NULL,
	[ShiftCode] [int] NULL,
	[AcTimeIn] [nvarchar](5) NULL,
	[AcTimeOut] [nvarchar](5) NULL,
	[ComeLateMinutes] [int] NOT NULL DEFAULT 0,
	[ShortMinutes] [int] NOT NULL DEFAULT 0,
	[VacationCode] [int] NULL,
	PRIMARY KEY ([EmployeeCode], [Date]))')
GO
DECLARE @month nvarchar(6) = CONVERT(nvarchar(6), DATEADD(MONTH, 1, GETDATE()), 112)
IF OBJECT_ID(N'dbo.TimeAttend' + @month, N'U') IS NULL
EXEC (N'CREATE TABLE [dbo].[TimeAttend' + @month + N'](
	[EmployeeCode] [int] NOT NULL,
	[Date] [datetime] NOT NULL,
	[ShiftCode] [int] NULL,
	[AcTimeIn] [nvarchar](5) NULL,
	[AcTimeOut] [nvarchar](5) NULL,
	[ComeLateMinutes] [int] NOT NULL DEFAULT 0,
	[ShortMinutes] [int] NOT NULL DEFAULT 0,
	[VacationCode] [int] NULL,
	PRIMARY KEY ([EmployeeCode], [Date]))')
GO
