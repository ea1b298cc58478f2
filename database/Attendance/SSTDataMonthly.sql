-- AttendanceType 3: a table a month, named TableName and the year and month (SSTData202612); the service reads the
-- current month's and the next. MyDate holds the day and time of the punch, InOut 1 in, 2 out (other codes are left
-- out). The tables of the month this database is created in and of the next are made here; the software that writes
-- them makes the later ones.
DECLARE @month nvarchar(6) = CONVERT(nvarchar(6), GETDATE(), 112)
EXEC (N'CREATE TABLE [dbo].[SSTData' + @month + N'](
	[Id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
	[EmployeeCode] [int] NOT NULL,
	[MachineNumber] [int] NOT NULL,
	[MyDate] [datetime] NOT NULL,
	[MyTime] [varchar](8) NULL,
	[InOut] [int] NOT NULL)')
GO
DECLARE @month nvarchar(6) = CONVERT(nvarchar(6), DATEADD(MONTH, 1, GETDATE()), 112)
EXEC (N'CREATE TABLE [dbo].[SSTData' + @month + N'](
	[Id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
	[EmployeeCode] [int] NOT NULL,
	[MachineNumber] [int] NOT NULL,
	[MyDate] [datetime] NOT NULL,
	[MyTime] [varchar](8) NULL,
	[InOut] [int] NOT NULL)')
GO
