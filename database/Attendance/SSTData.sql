-- The SQL Server source database of the transfer service (001, Provider sql) and of MachineApp's Database transfer
-- screen (007): punches written there by other software. The settings name the table (TableName) and its columns
-- (EmpCol, MachinNoCol, MyDateCol, SuredateCol, LogTimeCol, InOutCol); these are the shipped names.

-- AttendanceType 2 and the Database transfer screen: MyDate holds the day (midnight), MyTime the time of day as
-- hh:mm:ss, InOut 0 in, 1 out. The service leaves out the punches of MachineNumber OvertimeMachineNo (4).
CREATE TABLE [dbo].[SSTData](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[EmployeeCode] [int] NOT NULL,
	[MachineNumber] [int] NOT NULL,
	[MyDate] [datetime] NOT NULL,
	[SureDate] [datetime] NULL,
	[MyTime] [varchar](8) NOT NULL,
	[InOut] [nvarchar](10) NOT NULL,
 CONSTRAINT [PK_SSTData] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
