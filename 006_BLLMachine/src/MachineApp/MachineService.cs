/*
 * Reads and writes rows of the MachineData table and stores raw punch rows in
 * TimeCheckInOutPureData. Reads go through DapperDataLayer.Query with an optional parameter
 * dictionary. Writes open their own SqlConnection per call and pass a model as the Dapper
 * parameter object, so SQL @names bind to same-named properties. MachineDataModel carries one
 * machine row plus display strings computed from its flags. CreateTableMachineData creates the
 * table if it is absent and then calls AltterTableMachineData, so columns added later reach tables
 * made by either step.
 */
using BLL.Base;
using BLL.Common;
using Dapper;
using DAL.Base45;
using DAL.Personal;
using Models.Attendance;
using Models.Base;
using Models.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BLL.Machine.MachineApp
{
    public class MachineDataModel
    {

        public int MachineDataCode { get; set; }
        public int MachineNo { get; set; }
        public string MachineName { get; set; }

        public string IPAddress { get; set; }
        public string IPAddressTrim
        {
            get
            {
                // Throws NullReferenceException when IPAddress is null, for example on a model
                // built in code before the address is set.
                return IPAddress.Trim();
            }
        }
        public int PortNo { get; set; }

        public string InVal { get; set; }
        public string OutVal { get; set; }
        public bool HavePassword { get; set; }
        public string Password { get; set; }
        public int MachinDirection { get; set; }
        /// <summary>
        /// Display text derived from IsActive. It has no setter, so it is only read and never
        /// written back.
        /// </summary>
        public string ActiveStatus {
            get
            {
                return IsActive == true ? "Active" : "NotActive";
           
            }
        }
        public bool IsActive { get; set; }
        public string Status
        {
            get
            {
                return IsDeviceConnected == true ? "Connected" : "Disconnected";

            }
        }
        /// <summary>
        /// IsDeviceConnected, LastSync, StatusText, RowsCount, TotalTransaction and NewAddRow
        /// appear in neither AddMachineData nor UpdateMachineData. They hold values that these
        /// methods do not persist.
        /// </summary>
        public bool IsDeviceConnected { get; set; }
        public DateTime LastSync { get; set; }
        public string StatusText { get; set; }
        public string SyncNowText { get { return "Sync now"; } }
        public int RowsCount { get; set; }
        public int TotalTransaction { get; set; }
        public int? MachineFunction { get; set; } 
        /// <summary>
        /// Any MachineFunction other than 1, including null, reads as "New Funcation"; for example,
        /// 2 or null gives that label.
        /// </summary>
        public string FunctionStatus
        {
            get
            { return MachineFunction == 1 ? "Old Funcation" :"New Funcation"; }
        }


        public bool IsRealTime { get; set; }

        public string SerialDevice { get; set; }
        public int ApiPort { get; set; }

        public int GroupCode { get; set; }

        public bool IsEmployeeFromEmpEX { get; set; }
        public int NewAddRow { get; set; }


        public string PathUrlSolutionMachine { get; set; }

        public string UserNameSolution { get; set; }

        public string PasswordSolution { get; set; }
        public int? DeviceMachine { get; set; } 



        /// <summary>
        /// A narrower projection nested inside MachineDataModel, referenced as
        /// MachineDataModel.MachineDataGridModel. Its Status is a plain settable string, unlike the
        /// computed Status of the outer class.
        /// </summary>
        public class MachineDataGridModel
        {
            public int MachineNo { get; set; }

            public int GroupCode { get; set; }
            public string IPAddress { get; set; }

            public int PortNo { get; set; }

            public string Status { get; set; }

        }
    }
    public static class MachineService
    {
        /// <summary>
        /// Returns only active rows; GetAllMachineData is the variant that also includes inactive
        /// ones.
        /// </summary>
        public static List<MachineDataModel> GetMachineData(string connectionString)
        {
            return DapperDataLayer.Query<MachineDataModel>(connectionString, @"SELECT * FROM MachineData where IsActive=1", null);
        }

        public static List<MachineDataModel> GetMachineDataByGroupCode(string connectionString,List<int> groupCodes)
        {
            // A null or empty list returns an empty list without running a query, so the SQL never
            // contains an empty IN ().
            if (groupCodes == null || !groupCodes.Any())
                return new List<MachineDataModel>();

            // Codes are joined into the IN list text; for example, [2, 5] gives GroupCode IN
            // (2,5).
            var groups = string.Join(",", groupCodes);
            var query = $@"SELECT * FROM MachineData WHERE IsActive=1 AND GroupCode IN ({groups})";
            return DapperDataLayer.Query<MachineDataModel>(connectionString, query, null);
        }


        /// <summary>
        /// Looks up by IP address, not by id, and returns that active machine's MachineFunction. No
        /// matching row and a NULL column both give 0.
        /// </summary>
        public static int GetMachineDataById(string connectionString, string iPAddress)
        {
            var parameters = new Dictionary<string, object> { { "IPAddress", iPAddress } };
            var machineFunction = DapperDataLayer.Query<int?>(connectionString, @"SELECT MachineFunction FROM MachineData where IsActive=1 and IPAddress=@IPAddress", parameters).FirstOrDefault();
            return machineFunction ?? 0;
        }
        /// <summary>
        /// Returns the first active machine with exactly this IP address, or null when none
        /// matches.
        /// </summary>
        public static MachineDataModel GetMachineData(string connectionString, string iPAddress)
        {
            var parameters = new Dictionary<string, object> { { "IPAddress", iPAddress } };
            return DapperDataLayer.Query<MachineDataModel>(connectionString, @"SELECT * FROM MachineData where IsActive=1 and IPAddress=@IPAddress", parameters).FirstOrDefault();
        }
        public static List<MachineDataModel> GetAllMachineData(string connectionString)
        {
            return DapperDataLayer.Query<MachineDataModel>(connectionString, @"SELECT * FROM MachineData ", null);
        }


        /// <summary>
        /// Takes the MachineNo of the row with the highest MachineDataCode, not the highest
        /// MachineNo, and adds 1. An empty table gives 0 + 1 = 1; a last row with MachineNo 7 gives
        /// 8.
        /// </summary>
        public static int LastMachineNo(string connectionString)
        {
            var _machineDataModel = DapperDataLayer.Query<int>(connectionString, @"SELECT TOP 1  MachineNo FROM MachineData ORDER BY MachineDataCode DESC", null);
            var _TotalMachine =_machineDataModel.FirstOrDefault();

            return _TotalMachine+1;
        }

        /// <summary>
        /// MachineDataCode is left out of the column list so the identity column assigns it.
        /// Returns the number of rows inserted.
        /// </summary>
        public static int AddMachineData(string connectionString, MachineDataModel machineDataModel)
        {
            var result = 0;
            using (IDbConnection connection = new System.Data.SqlClient.SqlConnection(connectionString))
            {
                var sql = "INSERT INTO dbo.MachineData(MachineNo,IPAddress,PortNo,InVal,OutVal,HavePassword,Password,MachinDirection,IsActive,IsRealTime,MachineFunction,MachineName,GroupCode,IsEmployeeFromEmpEX,ApiPort,PathUrlSolutionMachine,UserNameSolution,PasswordSolution,DeviceMachine,SerialDevice)" +
                    "VALUES(@MachineNo, @IPAddress,@PortNo,@InVal,@OutVal,@HavePassword,@Password,@MachinDirection,@IsActive,@IsRealTime,@MachineFunction,@MachineName,@GroupCode,@IsEmployeeFromEmpEX,@ApiPort,@PathUrlSolutionMachine,@UserNameSolution,@PasswordSolution,@DeviceMachine,@SerialDevice)";
                result = connection.Execute(sql, machineDataModel);
            }
            return result;
        }
        /// <summary>
        /// Rewrites every listed column of the row whose MachineDataCode matches and returns the
        /// rows affected, 0 when no row has that code. IsRealTime is not in the list and changes
        /// only through UpdateMachineDataIsRealTime.
        /// </summary>
        public static int UpdateMachineData(string connectionString, MachineDataModel machineDataModel)
        {
            var result = 0;
            using (IDbConnection connection = new System.Data.SqlClient.SqlConnection(connectionString))
            {
                var sql =
                    "UPDATE  MachineData SET MachineNo = @MachineNo,IPAddress = @IPAddress,PortNo = @PortNo,InVal =@InVal,OutVal =@OutVal,HavePassword = @HavePassword,Password = @Password,MachinDirection=@MachinDirection,IsActive=@IsActive,MachineFunction=@MachineFunction,MachineName=@MachineName,SerialDevice=@SerialDevice ,ApiPort=@ApiPort,GroupCode=@GroupCode,IsEmployeeFromEmpEX=@IsEmployeeFromEmpEX " +
                    ",PathUrlSolutionMachine=@PathUrlSolutionMachine,UserNameSolution=@UserNameSolution,PasswordSolution=@PasswordSolution,DeviceMachine=@DeviceMachine  WHERE MachineDataCode=@MachineDataCode";
                result = connection.Execute(sql, machineDataModel);
            }
            return result;
        }
        /// <summary>
        /// Only IsRealTime and MachineDataCode are read from the model here; its other properties
        /// are ignored.
        /// </summary>
        public static int UpdateMachineDataIsRealTime(string connectionString, MachineDataModel machineDataModel)
        {
            var result = 0;
            using (IDbConnection connection = new System.Data.SqlClient.SqlConnection(connectionString))
            {
                var sql =
                    "UPDATE  MachineData SET IsRealTime = @IsRealTime WHERE MachineDataCode=@MachineDataCode";
                result = connection.Execute(sql, machineDataModel);
            }
            return result;
        }
        /// <summary>
        /// Returns the number of rows removed, 0 when no row has that code.
        /// </summary>
        public static int DELETEMachineData(string connectionString, int  MachineDataCode)
        {
            var result = 0;
            using (IDbConnection connection = new System.Data.SqlClient.SqlConnection(connectionString))
            {
                var sql = $"DELETE FROM MachineData WHERE MachineDataCode={MachineDataCode}";
                result = connection.Execute(sql);
            }

            return result;
        }
    

       

        /// <summary>
        /// Counts the punch rows that share this EmployeeCode, MyDate and MyTime.
        /// AddTimeCheckInOutPureData treats any nonzero count as an existing punch.
        /// </summary>
        public static int fingerFound(string connectionString, TimeCheckInOutPureDataModel timeCheckInOutPureDataModel)
        {
             
                using (IDbConnection connection = new System.Data.SqlClient.SqlConnection(connectionString))
                {
                return connection.Query<int>("select EmployeeCode from dbo.TimeCheckInOutPureData where EmployeeCode=@EmployeeCode and MyDate=@MyDate and MyTime=@MyTime ", new { timeCheckInOutPureDataModel.EmployeeCode,timeCheckInOutPureDataModel.MyDate,timeCheckInOutPureDataModel.MyTime }).Count();

             }
            

        }


        public static int AddTimeCheckInOutPureData(string connectionString, TimeCheckInOutPureDataModel timeCheckInOutPureDataModel)
        {

            var result = 0;
            try
            {
                // Checking first means a repeated punch inserts nothing, and the method returns 0
                // instead of 1.
                int _count = fingerFound(connectionString, timeCheckInOutPureDataModel);
                if (_count ==0)
                {

                    using (IDbConnection connection = new System.Data.SqlClient.SqlConnection(connectionString))
                    { 
                        // MDT is stamped with the database server's clock through GETDATE(), not
                        // with a value from the model.
                        var sql = "INSERT  INTO TimeCheckInOutPureData (EmployeeCode,CHECKTIMEText,MachineNumber,MyDate,MyTime,InOut,OriginalInOut,OtherType,MDT)" +
                            "VALUES( @EmployeeCode,@CHECKTIMEText,@MachineNumber,@MyDate,@MyTime,@InOut,@OriginalInOut,@OtherType, GETDATE())";
                        result = connection.Execute(sql, timeCheckInOutPureDataModel);
                    }
                   
                }

            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                // SQL Server error 2627 is a unique or primary key violation. It is swallowed and
                // 0 is returned, so a duplicate that gets past the count check does not fail the
                // caller. Any other SqlException is rethrown.
                if (ex.Number == 2627) // Cannot insert duplicate key exception 
                {
                }
                else
                    throw;
            }
            return result;
        }
        public static int GetLocationCodeByEmployeeCode(string connectionString, int employeeCode)
        {
            // No matching employee gives 0, the int default returned by FirstOrDefault.
            var sql = $"select LocationCode from Employees where EmployeeCode={employeeCode}";

            return DapperDataLayer.Query<int>(connectionString, sql, null).FirstOrDefault();
        }

        public static int CreateTableMachineData(string connectionString)
        {
            var result = 0;
            try
            {

                using (IDbConnection connection = new System.Data.SqlClient.SqlConnection(connectionString))
                {
                    // OBJECT_ID is NULL only when no user table dbo.MachineData exists, so
                    // repeated calls leave an existing table untouched.
                    var sql = @"IF OBJECT_ID(N'dbo.MachineData', N'U') IS NULL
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
    [IsRealTime] [bit] NOT NULL,
 CONSTRAINT [PK_MachineData] PRIMARY KEY CLUSTERED 
(
	[MachineDataCode] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON)
 ON [PRIMARY]
) ON [PRIMARY] ";
                    result = connection.Execute(sql);
                }
                // Runs even when the table already existed, so older tables also gain the columns
                // that AltterTableMachineData adds. Its return value is discarded.
                AltterTableMachineData(connectionString);

            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                if (ex.Number == 2627) // Cannot insert duplicate key exception 
                {
                }
                else
                    throw;
            }
            return result;
        }

        public static int AltterTableMachineData(string connectionString)
        {

            var result = 0;


            using (IDbConnection connection = new System.Data.SqlClient.SqlConnection(connectionString))
            {
                // Each COL_LENGTH test is NULL only when that column is absent, so each ADD runs
                // at most once and the batch can be re-run. Added columns are nullable, so
                // existing rows get NULL. This includes IsRealTime, which the create script makes
                // NOT NULL but this script adds as nullable.
                var sql = @" IF COL_LENGTH('MachineData', 'MachineFunction') IS NULL
BEGIN
ALTER TABLE MachineData
ADD MachineFunction INT NULL
END
IF COL_LENGTH('MachineData', 'MachineName') IS NULL 
BEGIN
ALTER TABLE MachineData
ADD  MachineName nvarchar(200) NULL
END
IF COL_LENGTH('MachineData', 'IsRealTime') IS NULL BEGIN ALTER TABLE MachineData ADD  IsRealTime bit  NULL END IF COL_LENGTH('MachineData', 'SerialDevice') IS NULL
BEGIN
ALTER TABLE MachineData
ADD SerialDevice nvarchar(200) NULL
END
IF COL_LENGTH('MachineData', 'ApiPort') IS NULL
BEGIN
ALTER TABLE MachineData
ADD ApiPort int NULL
END";
                result = connection.Execute(sql);
            }
            return result;
        }

    }
}
