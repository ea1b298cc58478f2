/*
 * Reads attendance punches from time-clock devices and copies them into a SQL Server table. A
 * caller connects first: ConnectMachinesLocalAsync stores the device client in the shared static
 * ObjZkeeper, and the GetLogData methods then pass it to one shared DeviceManipulator. Each
 * GetLogData method chooses its read routine from MachineDataModel.MachineFunction. The returned
 * records go through ProcessTransferMachineTransaction or its Today variant, which maps direction
 * codes, builds a date-time string, can swap machine numbers for extended employee codes, and
 * inserts each row. Most failures are caught and appended to a per-host error file rather than
 * thrown, and numeric settings fall back to defaults.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using BLL.Machine.MachineApp;
using Dapper;
using MachineApp.Models;
using MachineApp.Helper;
using BLL.Machine.Utilities;
using BioMetrixCore;

namespace MachineApp.Helper
{
    public class DeviceHelper
    {
        private bool isDeviceConnected = false;
        /// <summary>
        /// One DeviceManipulator shared by every method here; it performs the device reads, serial
        /// lookups and API calls.
        /// </summary>
        static DeviceManipulator manipulator = new DeviceManipulator();
        /// <summary>
        /// Set by ConnectMachinesLocalAsync and read by all four GetLogData methods; being static,
        /// it holds whichever machine was connected most recently.
        /// </summary>
        public  static ZkemClient ObjZkeeper;
        /// <summary>
        /// Destination table for inserted punches, spliced into the INSERT text in both transfer
        /// methods.
        /// </summary>
        public static string DisTableName
        {
            get
            {
                try
                {
                    // A missing key falls back to TimeCheckInOutPureData, and so does any
                    // exception raised while reading configuration.
                    return ConfigurationManager.AppSettings["DisTableName"] ?? "TimeCheckInOutPureData";
                }
                catch (Exception)
                {
                    return "TimeCheckInOutPureData";
                }
            }
        }
        /// <summary>
        /// Each setting here parses its appSettings value and returns the shown default when the
        /// key is missing or not an integer; for example, AttendanceType "abc" yields 2.
        /// </summary>
        public static int AttendanceType => int.TryParse(ConfigurationManager.AppSettings["AttendanceType"], out int val) ? val : 2;
        public static int NumberOfMachine => int.TryParse(ConfigurationManager.AppSettings["NumberOfMachine"], out int val) ? val : 1;
        public static int HoursCountToCheckConnect => int.TryParse(ConfigurationManager.AppSettings["HoursCountToCheckConnect"], out int val) ? val : 1;
        public static int MonthsCountTransactionBefore => int.TryParse(ConfigurationManager.AppSettings["MonthsCountTransactionBefore"], out int val) ? val : 1;
        /// <summary>
        /// In and Out are the codes written into each record's InOut field for entry and exit
        /// punches, 0 and 1 unless configured.
        /// </summary>
        public static int In => int.TryParse(ConfigurationManager.AppSettings["In"], out int val) ? val : 0;
        public static int Out => int.TryParse(ConfigurationManager.AppSettings["Out"], out int val) ? val : 1;

        /// <summary>
        /// Empty callback handed to every ZkemClient so the client has an event target; device
        /// events are ignored.
        /// </summary>
        private static void RaiseDeviceEvent(object sender, string actionType)
        {
        }
        /// <summary>
        /// Appends a block to Error\Error&lt;host&gt;_&lt;address&gt;.txt under the application
        /// folder; CreateDirectory does nothing if the folder already exists, so repeated calls are
        /// fine.
        /// </summary>
        public static void CreateErrorFileAndWritError(Exception ex, string asyncError)
        {

            Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "\\Error");
            // The file name comes from GetIPAddress, so each host writes to its own log, and a DNS
            // failure there escapes this method uncaught.
            string logFile = @"\Error\Error" + GetIPAddress() + ".txt";
            var path = AppDomain.CurrentDomain.BaseDirectory + logFile;
            var sb = new StringBuilder();
            sb.AppendLine("*********************************************" + DateTime.Now + "*********************************************");
            sb.AppendLine(asyncError);
            // With an exception, the block holds the message and stack trace; with null, the
            // separator line and the text are written a second time instead.
            if (ex != null)
            {
                sb.AppendLine(ex.Message);
                sb.AppendLine(ex.StackTrace);
            }
            else
            {
                sb.AppendLine("*********************************************" + DateTime.Now + "*********************************************");
                sb.AppendLine(asyncError);
            }


            File.AppendAllText(path, sb.ToString());

        }

        /// <summary>
        /// Returns the host name, an underscore, then the second DNS address if there are at least
        /// two, else the first, else nothing; addresses [A, B] give "host_B".
        /// </summary>
        public static string GetIPAddress()
        {

            System.Text.StringBuilder sbIpAddress = new System.Text.StringBuilder();
            string strHostName = string.Empty;
            strHostName = System.Net.Dns.GetHostName();
            sbIpAddress.Append(strHostName + "_");
            System.Net.IPHostEntry ipEntry = System.Net.Dns.GetHostEntry(strHostName);
            System.Net.IPAddress[] addr = ipEntry.AddressList;
            sbIpAddress.Append(addr.Length > 1 ? addr[1].ToString() : addr.Length > 0 ? addr[0].ToString() : string.Empty);
            return sbIpAddress.ToString();

        }
        /// <summary>
        /// Connects one machine and records the outcome in machineDataModel.IsDeviceConnected,
        /// which is also the return value on every path.
        /// </summary>
        public static async System.Threading.Tasks.Task<bool> ConnectMachinesLocalAsync(MachineDataModel machineDataModel)
        {
            try
            {
                // DeviceMachine 1 selects the ZkemClient path or the API test; any other value
                // goes to SupremaincApi.
                if (machineDataModel.DeviceMachine == 1)
                {
                    // MachineFunction 2 with a known serial is tested through the API only and
                    // returns without opening a socket; an API exception returns the flag's prior
                    // value.
                    if (machineDataModel.MachineFunction == 2 && !string.IsNullOrEmpty(machineDataModel.SerialDevice))
                    {
                        try
                        {
                            machineDataModel.IsDeviceConnected = await manipulator.TestConnectionAPiBioTime(machineDataModel);
                            return machineDataModel.IsDeviceConnected;
                        }
                        catch
                        {
                            return machineDataModel.IsDeviceConnected;
                        }
                    }
                    // A new client replaces the shared ObjZkeeper; Disconnect runs before
                    // Connect_Net so a new session is opened on the fresh client.
                    ObjZkeeper = new ZkemClient(new Action<object, string>(RaiseDeviceEvent));
                    // Password must parse as an integer, otherwise Convert throws and the outer
                    // catch logs it and returns the current flag.
                    if (machineDataModel.HavePassword) ObjZkeeper.SetCommPassword(Convert.ToInt32(machineDataModel.Password));
                    ObjZkeeper.Disconnect();
                    machineDataModel.IsDeviceConnected = ObjZkeeper.Connect_Net(machineDataModel.IPAddressTrim, machineDataModel.PortNo);
                    if (!machineDataModel.IsDeviceConnected) CreateErrorFileAndWritError(new Exception("Can not connect to machine IP: "), " " + machineDataModel.IPAddressTrim + " on Time:  ");
                    // An empty serial or "0" counts as unknown; it is read from the connected
                    // device and saved to the database only when the device returns one.
                    if ((string.IsNullOrEmpty(machineDataModel.SerialDevice) || machineDataModel.SerialDevice == "0") && machineDataModel.IsDeviceConnected)
                    {
                        machineDataModel.SerialDevice = GetSerialDevice(ObjZkeeper, machineDataModel.MachineNo);
                        if (!string.IsNullOrEmpty(machineDataModel.SerialDevice)) MachinesBll.UpdateMachineData(machineDataModel);
                    }
                }
                else
                {
                    // Any DeviceMachine value other than 1 connects through SupremaincApi, and
                    // ObjZkeeper is left unchanged.
                    SupremaincApi supremaincApi = new SupremaincApi();
                    machineDataModel.IsDeviceConnected = await supremaincApi.ConnectToDevice(machineDataModel);

                }

                return machineDataModel.IsDeviceConnected;


            }
            catch (Exception ex)
            {
                CreateErrorFileAndWritError(ex, " In ConnectMachines on Time:  ");
            }
            // Reached only after an exception, returning whatever the flag held when it was
            // thrown.
            return machineDataModel.IsDeviceConnected;
        }
        /// <summary>
        /// Synchronous variant that keeps its client in a local variable, so ObjZkeeper and the
        /// GetLogData methods never see it; it returns false on any exception.
        /// </summary>
        public static bool ConnectMachinesLocal(MachineDataModel machineDataModel)
        {
            try
            {
                ZkemClient objZkeeper = new ZkemClient(new Action<object, string>(RaiseDeviceEvent));
                if (machineDataModel.HavePassword) objZkeeper.SetCommPassword(Convert.ToInt32(machineDataModel.Password));
                machineDataModel.IsDeviceConnected = objZkeeper.Connect_Net(machineDataModel.IPAddressTrim, machineDataModel.PortNo);
                if (!machineDataModel.IsDeviceConnected) CreateErrorFileAndWritError(new Exception("Can not connect to machine IP: "), " " + machineDataModel.IPAddressTrim + " on Time:  ");
                if ((string.IsNullOrEmpty(machineDataModel.SerialDevice) || machineDataModel.SerialDevice == "0") && machineDataModel.IsDeviceConnected)
                {
                    machineDataModel.SerialDevice = GetSerialDevice(objZkeeper, machineDataModel.MachineNo);
                    if (!string.IsNullOrEmpty(machineDataModel.SerialDevice)) MachinesBll.UpdateMachineData(machineDataModel);
                }
            }
            catch (Exception ex)
            {
                CreateErrorFileAndWritError(ex, " In ConnectMachines on Time:  ");
                return false;
            }
            return machineDataModel.IsDeviceConnected;
        }      
        

        /// <summary>
        /// Maps and inserts one batch of punches; NewAddRow counts inserts that report affected
        /// rows, and duplicates already in the table are skipped without counting.
        /// </summary>
        public static void ProcessTransferMachineTransaction(MachineDataModel machineDataModel, ICollection<MachineInfo> lstMachineInfo, out int NewAddRow)
        {

            try
            {
                NewAddRow = 0;
                // Only the first record is checked: a non-integer IndRegID sets MachineFunction to
                // 1 for this IP and returns with zero rows inserted.
                if (lstMachineInfo.Any() && !int.TryParse(lstMachineInfo.FirstOrDefault().IndRegID, out _))
                {
                    UpdataStutsMachineFunction(machineDataModel.IPAddress, 1);
                    return;
                }
                // One connection serves both the employee lookup and every insert.
                using (IDbConnection db = new SqlConnection(AppConfiguration.AppConnection))
                {
                   
                    List<EmployeesExtendModel> lstEmExtend = new List<EmployeesExtendModel>();
                    if (machineDataModel.IsEmployeeFromEmpEX)
                    {
                        // Loaded once so each record's lookup runs in memory.
                        lstEmExtend = db.Query<EmployeesExtendModel>("SELECT EmployeeExtendCode,NumberInTimeMachine from EmployeesExtend").ToList();
                    }
                    foreach (var item in lstMachineInfo)
                    {
                        try
                        {
                            // MachinDirection 0 forces every punch to In and 1 forces Out; any
                            // other value maps the device's own code through InVal and OutVal, so
                            // InVal "0,4" and OutVal "1,5" turn code 5 into Out, and a code in
                            // neither list is kept as it is.
                            if (machineDataModel.MachinDirection.ToString() == "0")
                                item.InOut = In.ToString();
                            else if (machineDataModel.MachinDirection.ToString() == "1")
                                item.InOut = Out.ToString();
                            else
                            {
                                var listIn = machineDataModel.InVal.Split(',');
                                var listOut = machineDataModel.OutVal.Split(',');
                                if (listIn.Contains(item.InOut))
                                    item.InOut = In.ToString();
                                else if (listOut.Contains(item.InOut))
                                    item.InOut = Out.ToString();
                            }
                            // A Gregorian calendar and a yyyy-MM-dd short date pattern make the
                            // first ten characters of the formatted value a year-month-day date
                            // regardless of the culture's default calendar.
                            var newCulture = new System.Globalization.CultureInfo("ar-eg", false);
                            newCulture.DateTimeFormat.Calendar = new System.Globalization.GregorianCalendar();
                            newCulture.DateTimeFormat.ShortDatePattern = "yyyy-MM-dd";                       
                            // Date and time are joined by one space to fill CHECKTIMEText.
                            item.DateTimeRecordDate = item.DateOnlyRecord.ToString(newCulture.DateTimeFormat).Substring(0, 10) + " " + item.TimeOnlyRecord;
                            if (machineDataModel.IsEmployeeFromEmpEX)
                            {
                                // When a matching extended code exists and is not "0", it replaces
                                // the machine number; failures in this loop are caught per record,
                                // and that record is still inserted in the second loop.
                                string EmployeeExtendCode = lstEmExtend.Where(x => x.NumberInTimeMachine == int.Parse(item.IndRegID.ToString())).Select(x => x.EmployeeExtendCode).FirstOrDefault().ToString();
                                if (!string.IsNullOrEmpty(EmployeeExtendCode) && EmployeeExtendCode != "0")
                                {
                                    item.IndRegID = EmployeeExtendCode;
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            // Errors whose text mentions a duplicate key are not logged; any other
                            // error is logged with the machine's IP.
                            if (!ex.ToString().Contains("Cannot insert duplicate key"))
                            {
                                CreateErrorFileAndWritError(ex, " In ProcessTransferMachineTransaction List for machine " + machineDataModel.IPAddressTrim + " on Time:  "); ;
                            }
                        }

                    }
                    // Inserts run one row at a time, so a failing row does not stop the rest; MDT
                    // is stamped by the server's GETDATE.
                    foreach (var item in lstMachineInfo)
                    {
                        try
                        {
                            // Dapper binds @IndRegID, @DateTimeRecordDate and the other parameters
                            // from the item's properties with matching names.
                            string query = "INSERT INTO dbo." + DisTableName + "  (EmployeeCode ,CHECKTIMEText ,MyDate,MyTime,InOut,MachineNumber,MDT) VALUES(@IndRegID, @DateTimeRecordDate, @DateOnlyRecord,@TimeOnlyRecord,@InOut,@MachineNumber,GETDATE())";
                            int result = db.Execute(query, item);
                            if (result > 0)
                            {
                                NewAddRow++;

                            }
                        }
                        catch (SqlException ex)
                        {
                            // SqlException number 2627 is ignored silently; other errors are
                            // logged unless the message names the PK_TimeCheckInOutPureData
                            // constraint.
                            if (ex.Number == 2627)
                            {

                            }
                            else
                            {
                                if (!ex.Message.Contains("'PK_TimeCheckInOutPureData'"))
                                {
                                    CreateErrorFileAndWritError(ex, " when to  INSERT in " + DisTableName + " machine " + machineDataModel.IPAddressTrim + " on Time:  ");
                                }

                            }

                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Any error outside the per-row handlers resets NewAddRow to 0, even if some rows
                // were already inserted.
                CreateErrorFileAndWritError(ex, " In ProcessTransferMachineTransaction for machine " + machineDataModel.IPAddressTrim + " on Time:  ");
                NewAddRow = 0;
            }


        }
        /// <summary>
        /// Same flow as ProcessTransferMachineTransaction, with an extra early exit for API
        /// devices, and every mapping error is logged without a duplicate-key filter.
        /// </summary>
        public static void ProcessTransferMachineTransactionToday(MachineDataModel machineDataModel, ICollection<MachineInfo> lstMachineInfo, out int NewAddRow)
        {
            try
            {
                NewAddRow = 0;
                if (lstMachineInfo.Any() && !int.TryParse(lstMachineInfo.FirstOrDefault().IndRegID, out _))
                {
                    UpdataStutsMachineFunction(machineDataModel.IPAddress, 1);
                    return;
                }
                // A machine with an API port but no MachineFunction is marked 2 for its IP, and
                // the method returns without inserting anything.
                if (machineDataModel.ApiPort > 0 && machineDataModel.MachineFunction == null)
                {
                    UpdataStutsMachineFunction(machineDataModel.IPAddress, 2);
                    return;
                }
                using (IDbConnection db = new SqlConnection(AppConfiguration.AppConnection))
                {
                   
                    List<EmployeesExtendModel> lstEmExtend = new List<EmployeesExtendModel>();
                    if (machineDataModel.IsEmployeeFromEmpEX)
                    {
                        lstEmExtend = db.Query<EmployeesExtendModel>("SELECT EmployeeExtendCode,NumberInTimeMachine from EmployeesExtend").ToList();
                    }
                    foreach (var item in lstMachineInfo)
                    {
                        try
                        {
                            if (machineDataModel.MachinDirection.ToString() == "0")
                                item.InOut = In.ToString();
                            else if (machineDataModel.MachinDirection.ToString() == "1")
                                item.InOut = Out.ToString();
                            else
                            {
                                var listIn = machineDataModel.InVal.Split(',');
                                var listOut = machineDataModel.OutVal.Split(',');
                                if (listIn.Contains(item.InOut))
                                    item.InOut = In.ToString();
                                else if (listOut.Contains(item.InOut))
                                    item.InOut = Out.ToString();
                            }
                            var newCulture = new System.Globalization.CultureInfo("ar-eg", false);
                            newCulture.DateTimeFormat.Calendar = new System.Globalization.GregorianCalendar();
                            newCulture.DateTimeFormat.ShortDatePattern = "yyyy-MM-dd";                          
                            item.DateTimeRecordDate = item.DateOnlyRecord.ToString(newCulture.DateTimeFormat).Substring(0, 10) + " " + item.TimeOnlyRecord;
                            if (machineDataModel.IsEmployeeFromEmpEX)
                            {
                                string EmployeeExtendCode = lstEmExtend.Where(x => x.NumberInTimeMachine == int.Parse(item.IndRegID.ToString())).Select(x => x.EmployeeExtendCode).FirstOrDefault().ToString();
                                if (!string.IsNullOrEmpty(EmployeeExtendCode) && EmployeeExtendCode != "0")
                                {
                                    item.IndRegID = EmployeeExtendCode;
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            CreateErrorFileAndWritError(ex, " In ProcessTransferMachineTransactionToday List for machine " + machineDataModel.IPAddressTrim + " on Time:  ");
                        }

                    }
                    foreach (var item in lstMachineInfo)
                    {
                        try
                        {
                          
                            string query = "INSERT INTO dbo." + DisTableName + "  (EmployeeCode ,CHECKTIMEText ,MyDate,MyTime,InOut,MachineNumber,MDT) VALUES(@IndRegID, @DateTimeRecordDate, @DateOnlyRecord,@TimeOnlyRecord,@InOut,@MachineNumber,GETDATE())";
                            int result = db.Execute(query, item);
                            if (result > 0)
                            {

                                NewAddRow++;
                            }
                        }
                        catch (SqlException ex)
                        {
                            if (ex.Number == 2627)
                            {

                            }
                            else
                            {
                                if (!ex.Message.Contains("'PK_TimeCheckInOutPureData'"))
                                {
                                    CreateErrorFileAndWritError(ex, " In ProcessTransferMachineTransaction List for machine " + machineDataModel.IPAddressTrim + " on Time:  ");
                                }

                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CreateErrorFileAndWritError(ex, " In ProcessTransferMachineTransactionToday for machine " + machineDataModel.IPAddressTrim + " on Time:  ");
                NewAddRow = 0;
            }
        }
        /// <summary>
        /// Writes the status to MachineFunction on every MachineData row whose IPAddress matches;
        /// errors are not caught here and propagate to the caller.
        /// </summary>
        public static void UpdataStutsMachineFunction(string iPAddress, int status)
        {
            int Results = 0;
            using (IDbConnection db = new SqlConnection(AppConfiguration.AppConnection))
            {
                string query = "UPDATE  dbo.MachineData SET MachineFunction=@status   WHERE IPAddress=@iPAddress";
                Results = db.Execute(query, new { status, iPAddress });
            }
        }
        /// <summary>
        /// Passes the caller's client and machine number through to the shared manipulator.
        /// </summary>
        public static string GetSerialDevice(ZkemClient ObjZkeeper, int machineNumber)
        {
            return manipulator.GetSerialDevice(ObjZkeeper, machineNumber);
        }

	/// <summary>
	/// Reads history through ObjZkeeper, so a successful ConnectMachinesLocalAsync must come first;
	/// the window reaches back MonthsCountTransactionBefore months.
	/// </summary>
	public static MachineApp.Models.MachineDataResult GetLogData(BLL.Machine.MachineApp.MachineDataModel machineDataModel, int timeoutInMinutes)
	{
		MachineApp.Models.MachineDataResult returnMachineData = null;
		try
		{
			// Null and 0 use the standard read and 1 uses the other-device read; any other value
			// is logged and leaves the result null.
			switch (machineDataModel.MachineFunction)
			{
				case null:
				case 0:
					returnMachineData = manipulator.GetLogDataWithTimeout(ObjZkeeper, machineDataModel.MachineNo, MonthsCountTransactionBefore, timeoutInMinutes);
					break;
				case 1:
					returnMachineData = manipulator.GetLogDataOtherDeviceWithTimeout(ObjZkeeper, machineDataModel.MachineNo, MonthsCountTransactionBefore, timeoutInMinutes);
					break;
				default:
					CreateErrorFileAndWritError(null, $"Unknown MachineFunction: {machineDataModel.MachineFunction}");
					break;
			}

		}
		catch (Exception ex)
		{
			CreateErrorFileAndWritError(ex, "In GetLogData on Time: ");
		}
		// Null comes back both for an unknown MachineFunction and after an exception, unlike
		// GetLogDataToday, which starts from an empty result.
		return returnMachineData;
	}

	public static MachineApp.Models.MachineDataResult GetLogDataToday(BLL.Machine.MachineApp.MachineDataModel machineDataModel, int timeoutInMinutes)
	{
		// Starts from an empty result, so an unknown function or a failure returns an empty object
		// rather than null.
		MachineApp.Models.MachineDataResult returnMachineData = new MachineApp.Models.MachineDataResult();
		try
		{
			switch (machineDataModel.MachineFunction)
			{
				case null:
				case 0:
					returnMachineData = manipulator.GetLogDataTodayWithTimeout(ObjZkeeper, machineDataModel.MachineNo, timeoutInMinutes);

					break;
				case 1:
					returnMachineData = manipulator.GetLogDataTodayOtherDeviceWithTimeout(ObjZkeeper, machineDataModel.MachineNo, timeoutInMinutes);

					break;
				default:
					CreateErrorFileAndWritError(null, $"GetLogDataTodayTimeout MachineFunction: {machineDataModel.MachineFunction}");

					break;
			}

		}
		catch (Exception ex)
		{
			CreateErrorFileAndWritError(ex, " In GetLogDataToday on Time:  ");
		}
		return returnMachineData;
	}
	/// <summary>
	/// Async counterpart of GetLogData that adds case 2, which reads all logs through the API using
	/// only the model and does not touch ObjZkeeper.
	/// </summary>
	public static async System.Threading.Tasks.Task<MachineApp.Models.MachineDataResult> GetLogDataAsync(BLL.Machine.MachineApp.MachineDataModel machineDataModel, int timeoutInMinutes)
	{
		MachineApp.Models.MachineDataResult machineDataResult = null;
		try
		{
			switch (machineDataModel.MachineFunction)
			{
				case null:
				case 0:
					machineDataResult = await manipulator.GetLogDataWithTimeoutAsync(ObjZkeeper, machineDataModel.MachineNo, MonthsCountTransactionBefore, timeoutInMinutes);
					break;
				case 1:
					machineDataResult = await manipulator.GetLogDataOtherDeviceWithTimeoutAsync(ObjZkeeper, machineDataModel.MachineNo, MonthsCountTransactionBefore, timeoutInMinutes);
					break;
				case 2:
					machineDataResult = await manipulator.GetAllLogDataAPi(machineDataModel);  
					break;
				default:
					CreateErrorFileAndWritError(null, $"Unknown MachineFunction: {machineDataModel.MachineFunction}");
					break;
			}
		}
		catch (Exception ex)
		{
			CreateErrorFileAndWritError(ex, "In GetLogDataTimeoutAsync: ");
		}

		return machineDataResult;
	}


	/// <summary>
	/// Async counterpart of GetLogDataToday; case 2 reads the day's logs through the API.
	/// </summary>
	public static async System.Threading.Tasks.Task<MachineApp.Models.MachineDataResult> GetLogDataTodayAsync(BLL.Machine.MachineApp.MachineDataModel machineDataModel, int timeoutInMinutes)
	{
		MachineApp.Models.MachineDataResult machineDataResult = new MachineApp.Models.MachineDataResult();
		try
		{
			switch (machineDataModel.MachineFunction)
			{
				case null:
				case 0:
					machineDataResult = await manipulator.GetLogDataTodayWithTimeoutAsync(ObjZkeeper, machineDataModel.MachineNo, timeoutInMinutes);

					break;
				case 1:
					machineDataResult = await manipulator.GetLogDataTodayOtherDeviceWithTimeoutAsync(ObjZkeeper, machineDataModel.MachineNo, timeoutInMinutes);
					break;
				case 2:
					machineDataResult = await manipulator.GetLogDataAPi(machineDataModel);
					break;
				default:
					// Here an unknown value goes to the console rather than the error file, and
					// the empty result is returned.
					Console.WriteLine($"Unknown MachineFunction: {machineDataModel.MachineFunction}");
					break;
			}
		}
		catch (Exception ex)
		{
			CreateErrorFileAndWritError(ex, "In GetLogDataTodayTimeoutAsync:");
		}

		return machineDataResult;
	}

}


 
}
