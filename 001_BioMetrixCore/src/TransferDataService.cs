/*
 * Copies attendance punches into a SQL Server destination table, or posts them to an HTTP API,
 * from one of four kinds of source, and runs as a Windows service. OnStart reads AttendanceType
 * from app settings and launches endless polling loops: 1 reads device logs through ZkemClient and
 * DeviceManipulator, 2 reads an Access, MySQL, PostgreSQL or SQL Server source table, 3 reads
 * per-month SQL Server tables, and 4 reads an HTTP GET API. A dump-folder cleaner is also started
 * for every type. Every loop takes the shared _lockObject around its work, so only one of them
 * talks to devices or databases at a time. Insert paths first skip rows already stored with the
 * same employee code, date and time. Progress and failures go to daily text files in the Info and
 * Error folders beside the executable, which the constructor creates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using BioMetrixCore;
using BioMetrixCore.Info;
using BioMetrixCore.Utilities;
using BLL.Machine.Utilities;
using MachineApp.Models;
using Dapper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using Npgsql;
using System.Collections;
using System.ComponentModel;
using System.Data.Odbc;
using System.ServiceProcess;
using System.Configuration;
using System.Linq;
using System.Globalization;
using MySql.Data.MySqlClient;

using System.Threading;

namespace BioMetrixCore
{
    /// <summary>
    /// Background Service to pull Biometric attendance from machines. 
    /// Based on the setting service will pull log data from machine by n hours.
    /// </summary>
    public class TransferDataService : ServiceBase
    {

        #region Properties          

        /// <summary>
        /// Determines the number of machines that the service should pull information from
        /// </summary>
        public int NumberOfMachine { get { int n; bool isNumeric = int.TryParse(ConfigurationManager.AppSettings["NumberOfMachine"], out n); return isNumeric ? n : 1; } }
        /// <summary>
        /// Base address for posting attendance. PostAttendenceToApi appends
        /// /api/ProcessAttendenceData to it.
        /// </summary>
        public string PostAPI { get { return ConfigurationManager.AppSettings["PostAPI"]; } }
        /// <summary>
        /// A non-empty PostAPI makes the database-source and API-source transfers post their
        /// collected rows instead of inserting them. In the SQL Server source branches it also
        /// drops the Employees filter from the source query.
        /// </summary>
        public bool IsUsePostAPI { get { return !string.IsNullOrEmpty(PostAPI); } }

        /// <summary>
        /// Endpoint queried by MatrixMachineData. Parameters are appended as a query string, and
        /// Basic credentials come from GetAPIUsername and GetAPIPassword.
        /// </summary>
        public string GetAPI { get { return ConfigurationManager.AppSettings["GetAPI"]; } }
        public string GetAPIUsername { get { return ConfigurationManager.AppSettings["GetAPIUsername"]; } }
        public string GetAPIPassword { get { return ConfigurationManager.AppSettings["GetAPIPassword"]; } }
        /// <summary>
        /// The parse result is ignored and n is returned. A missing or non-numeric value leaves n
        /// at 0, so ProcessTransferAttendanceFromApi asks only for today. A value of 7 asks for the
        /// range from seven days ago to today.
        /// </summary>
        public int GetAPIDurationDays { get { int n; bool isNumeric = int.TryParse(ConfigurationManager.AppSettings["GetAPIDurationDays"], out n); return n; } }
        /// <summary>
        /// When false, the off-schedule branch of ProcessTransferAttendanceFromApiToday works with
        /// an empty list, so it posts or inserts nothing.
        /// </summary>
        public bool IsUseGetAPI { get { return !string.IsNullOrEmpty(GetAPI); } }


        /// <summary>
        /// Command handed to cmd.exe by ProcessRunExe. An absent key yields an empty string rather
        /// than null.
        /// </summary>
        public string ExePath
        {
            get
            {
                var p = string.Empty;
                if (ConfigurationManager.AppSettings["ExePath"] != null)
                    p = ConfigurationManager.AppSettings["ExePath"];
                return p;
            }
          
        }
        /// <summary>
        /// bool.TryParse leaves n false on missing or unparsable text, so the launcher starts only
        /// when the setting reads true, in any letter case.
        /// </summary>
        public bool IsRunExeThread
        {
            get { bool n; bool isBoolean = bool.TryParse(ConfigurationManager.AppSettings["IsRunExeThread"], out n); return n; }
        }

        /// <summary>
        /// Number of hours between machine connection checks
        /// </summary>
        public int NumberOfHourCheck { get { int n; bool isNumeric = int.TryParse(ConfigurationManager.AppSettings["HourNoCheckConnect"], out n); return isNumeric ? n : 1; } }
        /// <summary>
        /// Determines if the service is active
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Built from the static destinationConn, which is already set when any instance field is
        /// initialised. ClosingYearForAttendance and ClosingMonthForAttendance read the closing
        /// year and month from it.
        /// </summary>
        private readonly CommonRepositry _commonRepositry = new CommonRepositry(destinationConn);
        /// <summary>
        /// Chooses which loops OnStart launches and which loop bodies do any work. Falls back to 2
        /// when the setting is missing or not numeric.
        /// </summary>
        public int AttendanceType { get { int n; bool isNumeric = int.TryParse(ConfigurationManager.AppSettings["AttendanceType"], out n); return isNumeric ? n : 2; } }
        /// <summary>
        /// Machine number read only by the overtime loops. The Access and SQL Server source queries
        /// exclude it from regular transfers. Falls back to 4 when the setting is missing or not
        /// numeric.
        /// </summary>
        public int OvertimeMachineNo { get { int n; bool isNumeric = int.TryParse(ConfigurationManager.AppSettings["OvertimeMachineNo"], out n); return isNumeric ? n : 4; } }
        /// <summary>
        /// Passed through to GetLogData when a machine's full log is pulled. Falls back to 1 when
        /// the setting is missing or not numeric.
        /// </summary>
        public int TransactionBeforMonth { get { int n; bool isNumeric = int.TryParse(ConfigurationManager.AppSettings["TransactionBeforMonth"], out n); return isNumeric ? n : 1; } }
        /// <summary>
        /// Falls back to 1 when the FirstWork setting is missing or not numeric.
        /// </summary>
        public int FirstWorkHour { get { int n; bool isNumeric = int.TryParse(ConfigurationManager.AppSettings["FirstWork"], out n); return isNumeric ? n : 1; } }
        public int SecondWorkHour { get { int n; bool isNumeric = int.TryParse(ConfigurationManager.AppSettings["FirstWork"], out n); return isNumeric ? n : 1; } }
        /// <summary>
        /// Parses the comma list in setting In2. An absent or empty value gives {0}, and each entry
        /// that fails to parse becomes 0, so "1,x,4" gives {1,0,4}.
        /// </summary>
        public int[] InArray
        {
            get
            {
                var inString = ConfigurationManager.AppSettings["In2"];
                if (string.IsNullOrEmpty(inString))
                    return new int[] { 0 };
                return inString.Split(',').Select(s =>
                {
                    int n;
                    return int.TryParse(s, out n) ? n : 0; // If parsing fails, return 0
                }).ToArray();
            }
        }

        /// <summary>
        /// Parses the comma list in setting Out2. An absent or empty value gives {1}, and each
        /// entry that fails to parse becomes 1, so "2,abc" gives {2,1}.
        /// </summary>
        public int[] OutArray
        {
            get
            {
                var outString = ConfigurationManager.AppSettings["Out2"];
                if (string.IsNullOrEmpty(outString))
                    return new int[] { 1 };
                return outString.Split(',').Select(s =>
                {
                    int n;
                    return int.TryParse(s, out n) ? n : 1; // If parsing fails, return 1
                }).ToArray();
            }
        }
      
        #endregion

        /// <summary>
        /// Container created in InitializeComponent and released in Dispose(bool).
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public TransferDataService()
        {
            // The Info and Error folders must exist before the first log write, because
            // File.CreateText and the StreamWriter constructor do not create missing directories.
            // CreateDirectory does nothing when the folder is already there, so restarts are
            // harmless.
            InitializeComponent();
            Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "\\Info");
            Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "\\Error");
        }

        /// <summary>
        /// This method is provided for console debugging
        /// </summary>
        public void Start()
        {
            // Lets a console host run the same startup path as the service manager, with an empty
            // argument list.
            this.OnStart(new string[] { });
        }

        /// <summary>
        /// Shared factory for most polling loops. Each StartNew runs a lambda that calls an async
        /// method, so a stored task completes when that method first awaits, not when its endless
        /// loop ends. ProcessRunExe never awaits, so its task keeps running.
        /// </summary>
        TaskFactory _taskFactory = null;
        Task _ProcessConnectMachines;
        Task _ProcessTransferMachineTransactionToday;
        Task _ProcessRunExe;
        Task _ProcessTransferAttendanceToday;
        Task _ProcessTransferAttendanceFromApiToday;
        Task _ProcessTransferAttendanceFromApi;
        Task _ProcessTransferAttendancDynamicToday;
        Task _ProcessTransferAttendancDynamic;
        Task _ProcessDeleteDumpFile;
        /// <summary>
        /// Launches only the loops for the configured AttendanceType, plus the dump-file cleaner
        /// for every type. An unrecognised type starts just the cleaner. The external launcher is
        /// considered only for type 1.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            _taskFactory = new TaskFactory();

            if (AttendanceType == 1)
            {
                // ConnectMachines fills objZkeeper, and the transaction loop started next reads
                // it. Both take _lockObject, and if the transaction loop gets the lock first,
                // objZkeeper is still null, so each machine read throws and is logged until a
                // connect pass has run.
                _ProcessConnectMachines = _taskFactory.StartNew(() => ConnectMachines());
                _ProcessTransferMachineTransactionToday = _taskFactory.StartNew(() => ProcessTransferMachineTransactionToday());
                if (IsRunExeThread)
                    _ProcessRunExe = _taskFactory.StartNew(() => ProcessRunExe());
            }
            else if (AttendanceType == 2)
            {
                // Uses Task.Factory directly with LongRunning and an async lambda. StartNew then
                // returns a Task<Task>, and the outer task stored here completes once the lambda
                // reaches its first await.
                _ProcessTransferAttendanceToday = Task.Factory.StartNew(async () => await ProcessTransferAttendanceToday(), TaskCreationOptions.LongRunning);
            }
            else if (AttendanceType == 3)
            {
                // The two dynamic loops read the current and next month's tables. They share
                // _lockObject, so their passes never overlap.
                _ProcessTransferAttendancDynamicToday = _taskFactory.StartNew(() => ProcessTransferAttendancDynamicToday());
                _ProcessTransferAttendancDynamic = _taskFactory.StartNew(() => ProcessTransferAttendancDynamic());
            }
            else if (AttendanceType == 4)
            {
                // Type 4 has a single loop. That loop calls ProcessTransferAttendanceFromApi
                // itself at the scheduled day and hour.
                _ProcessTransferAttendanceFromApiToday = _taskFactory.StartNew(() => ProcessTransferAttendanceFromApiToday());
            }

            // Runs for every AttendanceType and clears the dump folder once every 24 hours.
            _ProcessDeleteDumpFile = _taskFactory.StartNew(() => ProcessDeleteDumpFile());
        }

        /// <summary>
        /// Service Stop 
        /// </summary>
        protected override void OnStop()
        {
            // Disposes the tasks OnStart created for the current AttendanceType. The setting is
            // read again here, so it must still hold the value used at start for the same tasks to
            // be chosen.
            if (AttendanceType == 1)
            {
                DisposeTask(ref _ProcessConnectMachines);
                DisposeTask(ref _ProcessTransferMachineTransactionToday);
            }
            else if (AttendanceType == 2)
            {
                DisposeTask(ref _ProcessTransferAttendanceToday);
            }
            else if (AttendanceType == 3)
            {
                DisposeTask(ref _ProcessTransferAttendancDynamicToday);
                DisposeTask(ref _ProcessTransferAttendancDynamic);
            }
            else if (AttendanceType == 4)
            {
                DisposeTask(ref _ProcessTransferAttendanceFromApiToday);
            }
            DisposeTask(ref _ProcessDeleteDumpFile);
            // _ProcessRunExe is assigned only for type 1. For other types it is still null here,
            // and DisposeTask skips it.
            if (IsRunExeThread)
                DisposeTask(ref _ProcessRunExe);
        }

        /// <summary>
        /// Single lock shared by every polling loop, so only one of them connects to devices, reads
        /// sources or writes the destination at any moment.
        /// </summary>
        private readonly object _lockObject = new object();
        /// <summary>
        /// Passed to each ZkemClient constructor as its event callback. It ignores every event.
        /// </summary>
        private void RaiseDeviceEvent(object sender, string actionType)
        {

        }

        /// <summary>
        /// Convert date based on Culture and Calendar 
        /// </summary>
        /// <param name="dateTime"></param> 
        /// <param name="calendar"></param>
        /// <param name="culture"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        public static string ConvertDateCalendar(DateTime dateTime, string calendar, string culture, string format, int hijriDateDifference = 0)
        {
            // Returns the date part of dateTime, shifted by hijriDateDifference days, formatted
            // with format in the requested calendar. The culture is lower-cased first, so the en-
            // prefix test matches any casing. Example: calendar "G", culture "en-GB" and format
            // "d" give the dd/MM/yyyy pattern set below. A calendar other than "H" or "G" returns
            // an empty string.
            culture = culture.ToLower();
            if (calendar == "H" && culture.StartsWith("en-"))
            {
                culture = "ar-sa";
            }

            DateTimeFormatInfo dtfi = new CultureInfo(culture, false).DateTimeFormat;

            switch (calendar)
            {
                case "H":
                    // The Calendar setter throws if the culture does not list HijriCalendar among
                    // its optional calendars. That is why English cultures are switched to ar-sa
                    // above before this assignment.
                    dtfi.Calendar = new HijriCalendar();
                    break;
                case "G":
                    dtfi.Calendar = new GregorianCalendar();
                    break;
                default:
                    return "";
            }

            // Overrides the culture's own short pattern, so format "d" always renders day, month
            // and year in that order.
            dtfi.ShortDatePattern = "dd/MM/yyyy";
            // The time of day is dropped before the shift, so only whole days move and the result
            // never depends on the hour.
            var dt = dateTime.Date;
            dt = dt.AddDays(hijriDateDifference);
            return dt.ToString(format, dtfi);
        }



        /// <summary>
        /// Close the task
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        private void DisposeTask(ref Task task)
        {
            // Any exception from Dispose is swallowed, so OnStop carries on with the remaining
            // tasks. A null task is skipped. The ref parameter is never reassigned, so the field
            // keeps its reference.
            try
            {
                if (task != null)
                    task.Dispose();
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Create error file in the path \Error\Error+Date
        /// </summary>
        /// <param name="asyncError"></param>
        private static void CreateErrorFileAndWritError(string asyncError)
        {
            // Gregorian ar-eg formatting with a dd-MM-yyyy short date. ToString(dtfi) with no
            // format prints the short date first, so its first ten characters name the day's file,
            // Error followed by dd-MM-yyyy and .txt, in the Error folder.
            DateTimeFormatInfo dtfi = new CultureInfo("ar-eg", false).DateTimeFormat;
            dtfi.Calendar = new GregorianCalendar();
            dtfi.ShortDatePattern = "dd-MM-yyyy";
            StreamWriter writer;
            var getPath = "\\Error\\Error";

            // Deletes the files dated 7 to 16 days back, so ten names are checked per call. Files
            // older than 16 days are never looked at.
            for (int n = 7; n < 17; n++)
            {
                string oldLogPath = getPath + DateTime.Now.AddDays(-n).ToString(dtfi).Substring(0, 10) + ".txt";

                if (System.IO.File.Exists(System.AppDomain.CurrentDomain.BaseDirectory + oldLogPath)) 
                    System.IO.File.Delete(System.AppDomain.CurrentDomain.BaseDirectory + oldLogPath);
            }
            // The first write of a day creates the file, and later writes reopen it.
            var myPath = getPath + DateTime.Now.ToString(dtfi).Substring(0, 10) + ".txt";
            if (!File.Exists(AppDomain.CurrentDomain.BaseDirectory + myPath))
            {
                writer = File.CreateText(AppDomain.CurrentDomain.BaseDirectory + myPath);
                writer.Write("\r\n" + asyncError + DateTime.Now.ToString(dtfi) + "\r\n");
                writer.Close();
            }
            else
            {
                // append is true while the file is at most 10485760 bytes. Once it is larger, the
                // StreamWriter truncates it and this message starts the file afresh.
                writer = new StreamWriter(AppDomain.CurrentDomain.BaseDirectory + myPath, new FileInfo(AppDomain.CurrentDomain.BaseDirectory + myPath).Length <= 10485760);
                writer.Write("\r\n" + asyncError + DateTime.Now.ToString(dtfi) + "\r\n");
                writer.Close();
            }
        }

        /// <summary>
        /// Create error file in the path \Error\Error+Date
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="asyncError"></param>
        private static void CreateErrorFileAndWritError(Exception ex, string asyncError)
        {
            // Uses the same daily file, pruning and size rule as the message-only overload. The
            // entry starts with the exception's full ToString text, stack trace included, followed
            // by the caller's label.
            DateTimeFormatInfo dtfi = new CultureInfo("ar-eg", false).DateTimeFormat;
            dtfi.Calendar = new GregorianCalendar();
            dtfi.ShortDatePattern = "dd-MM-yyyy";
            StreamWriter writer;
            var getPath = "\\Error\\Error";
            for (int n = 7; n < 17; n++)
            {
                string oldLogPath = getPath + DateTime.Now.AddDays(-n).ToString(dtfi).Substring(0, 10) + ".txt";

                if (System.IO.File.Exists(System.AppDomain.CurrentDomain.BaseDirectory + oldLogPath))
                    System.IO.File.Delete(System.AppDomain.CurrentDomain.BaseDirectory + oldLogPath);
            }
            var myPath = getPath + DateTime.Now.ToString(dtfi).Substring(0, 10) + ".txt";

            if (!File.Exists(AppDomain.CurrentDomain.BaseDirectory + myPath))
            {
                writer = File.CreateText(AppDomain.CurrentDomain.BaseDirectory + myPath);
                // The timestamp follows the label, so callers pass labels ending in "on Time:  ".
                writer.Write("\r\n" + ex.ToString() + asyncError + DateTime.Now.ToString(dtfi) + "\r\n");
                writer.Close();
            }
            else
            {
                writer = new StreamWriter(AppDomain.CurrentDomain.BaseDirectory + myPath, new FileInfo(AppDomain.CurrentDomain.BaseDirectory + myPath).Length <= 10485760);
                writer.Write("\r\n" + ex.ToString() + asyncError + DateTime.Now.ToString(dtfi).Substring(0, 10) + "\r\n");
                writer.Close();
            }
        }

        /// <summary>
        /// Write info file in the path
        /// </summary>
        /// <param name="asyncPlay"></param>
        /// <param name="intervalType"></param>
        /// <param name="transferInterval"></param>
        private static void CreateInfoFileAndWritePlay(int intervalType, string asyncPlay, int transferInterval)
        {
            // Appends asyncPlay followed by the time of the next run. intervalType 1 adds
            // transferInterval minutes to now, 2 adds hours and 3 adds days. Example: intervalType
            // 2 with transferInterval 6 records a time six hours ahead. Any other intervalType
            // opens or creates the file but writes nothing.
            try
            {
                DateTimeFormatInfo dtfi = new CultureInfo("ar-eg", false).DateTimeFormat;
                dtfi.Calendar = new GregorianCalendar();
                dtfi.ShortDatePattern = "dd-MM-yyyy";
                StreamWriter writer;

                var getPath = "\\Info\\Info";
                // Prunes Info files dated 7 to 16 days back, the same window the error writers
                // use.
                for (int n = 7; n < 17; n++)
                {
                    string oldLogPath = getPath + DateTime.Now.AddDays(-n).ToString(dtfi).Substring(0, 10) + ".txt";

                    if (System.IO.File.Exists(System.AppDomain.CurrentDomain.BaseDirectory + oldLogPath))
                        System.IO.File.Delete(System.AppDomain.CurrentDomain.BaseDirectory + oldLogPath);
                }
                var myPath = getPath + DateTime.Now.ToString(dtfi).Substring(0, 10) + ".txt";

                if (!File.Exists(AppDomain.CurrentDomain.BaseDirectory + myPath))
                {
                    writer = File.CreateText(AppDomain.CurrentDomain.BaseDirectory + myPath);
                    switch (intervalType)
                    {
                        case 1:
                            writer.Write("\r\n" + asyncPlay + DateTime.Now.AddMinutes(transferInterval).ToString(dtfi) + "\r\n");
                            break;
                        case 2:
                            writer.Write("\r\n" + asyncPlay + DateTime.Now.AddHours(transferInterval).ToString(dtfi) + "\r\n");
                            break;
                        case 3:
                            writer.Write("\r\n" + asyncPlay + DateTime.Now.AddDays(transferInterval).ToString(dtfi) + "\r\n");
                            break;
                        default:
                            break;

                    }
                    writer.Close();
                }
                else
                {
                    // Same size rule as the error files: above 10485760 bytes the file is
                    // overwritten, not appended.
                    writer = new StreamWriter(AppDomain.CurrentDomain.BaseDirectory + myPath, new FileInfo(AppDomain.CurrentDomain.BaseDirectory + myPath).Length <= 10485760); switch (intervalType)
                    {
                        case 1:
                            writer.Write("\r\n" + asyncPlay + DateTime.Now.AddMinutes(transferInterval).ToString(dtfi) + "\r\n");
                            break;
                        case 2:
                            writer.Write("\r\n" + asyncPlay + DateTime.Now.AddHours(transferInterval).ToString(dtfi) + "\r\n");
                            break;
                        case 3:
                            writer.Write("\r\n" + asyncPlay + DateTime.Now.AddDays(transferInterval).ToString(dtfi) + "\r\n");
                            break;
                        default:
                            break;
                    }
                    writer.Close();
                }
            }
            catch (Exception ex)
            {
                // Failures are logged instead of thrown, so a logging problem never stops the
                // calling loop. Only the inner exception's message is kept when one exists, with
                // no stack trace.
                CreateErrorFileAndWritError(ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            }
        }

        private static void CreateInfoFileAndWrite(string asyncPlay)
        {
            // Writes a plain info line with no timestamp, using the same daily Info file, pruning
            // and size rule as CreateInfoFileAndWritePlay. It has no try block, so an I/O failure
            // reaches its caller.
            DateTimeFormatInfo dtfi = new CultureInfo("ar-eg", false).DateTimeFormat;
            dtfi.Calendar = new GregorianCalendar();
            dtfi.ShortDatePattern = "dd-MM-yyyy";
            StreamWriter writer;

            var getPath = "\\Info\\Info";
            for (int n = 7; n < 17; n++)
            {
                string oldLogPath = getPath + DateTime.Now.AddDays(-n).ToString(dtfi).Substring(0, 10) + ".txt";

                if (System.IO.File.Exists(System.AppDomain.CurrentDomain.BaseDirectory + oldLogPath))
                    System.IO.File.Delete(System.AppDomain.CurrentDomain.BaseDirectory + oldLogPath);
            }
            var myPath = getPath + DateTime.Now.ToString(dtfi).Substring(0, 10) + ".txt";

            if (!File.Exists(AppDomain.CurrentDomain.BaseDirectory + myPath))
            {
                writer = File.CreateText(AppDomain.CurrentDomain.BaseDirectory + myPath);
                writer.Write("\r\n" + asyncPlay + "\r\n");
                writer.Close();
            }
            else
            {
                writer = new StreamWriter(AppDomain.CurrentDomain.BaseDirectory + myPath, new FileInfo(AppDomain.CurrentDomain.BaseDirectory + myPath).Length <= 10485760);
                writer.Write("\r\n" + asyncPlay + "\r\n");
                writer.Close();
            }
        }
        #region Methods
        private async void ConnectMachines()
        {
            // Each pass rebuilds objZkeeper from scratch with one new ZkemClient per configured
            // machine. Machines are numbered 1 to NumberOfMachine, and their settings use that
            // number as a key suffix, so the second machine reads IPAddress2 and Port2.
            while (true)
            {
                if (AttendanceType == 1)
                {
                    try
                    {
                        lock (_lockObject)
                        {
                            // The array is replaced under the lock, so code holding _lockObject
                            // never sees it half-filled.
                            objZkeeper = new ZkemClient[NumberOfMachine];
                            // Create Standalone SDK class dynamicly.
                            for (int i = 1; i <= NumberOfMachine; i++)
                            {
                                objZkeeper[i - 1] = new ZkemClient(RaiseDeviceEvent);
                                // Convert.ToBoolean returns false for a missing key, so a machine
                                // without HavePassword{i} connects with no comm password. A
                                // present value must parse as a boolean, otherwise the conversion
                                // throws and the rest of the machines are skipped for this pass.
                                bool havePassword = Convert.ToBoolean(ConfigurationManager.AppSettings["HavePassword" + i]);
                                if (havePassword)
                                {
                                    objZkeeper[i - 1].SetCommPassword(Convert.ToInt32(ConfigurationManager.AppSettings["Password" + i]));
                                }
                                // IPAddress{i} and Port{i} must exist, because ToString on a
                                // missing value throws. The flag is overwritten per machine, so
                                // after the loop it holds only the last machine's result.
                                isDeviceConnected = objZkeeper[i - 1].Connect_Net(ConfigurationManager.AppSettings["IPAddress" + i].ToString(), Convert.ToInt32(ConfigurationManager.AppSettings["Port" + i].ToString()));

                                if (isDeviceConnected)
                                {
                                    CreateInfoFileAndWrite("Connect By Mchine No " + ConfigurationManager.AppSettings["IPAddress" + i].ToString() + " Is Success");
                                }
                                else
                                {
                                    CreateInfoFileAndWrite("Connect By Mchine No " + ConfigurationManager.AppSettings["IPAddress" + i].ToString() + " Is Faild");
                                }
                            }

                        }



                    }
                    catch (Exception asyncError)
                    {
                        CreateErrorFileAndWritError(asyncError, " In ConnectMachines on Time:  ");
                    }
                    // Logs the time of the next check, NumberOfHourCheck hours ahead, before
                    // sleeping for that long.
                    CreateInfoFileAndWritePlay(2, "Next Check  Connect Machines on Time:  ", NumberOfHourCheck);
                    // Run every HourNo hours.
                    await Task.Delay(new TimeSpan(NumberOfHourCheck, 0, 0));
                }
            }
        }
        public void ConnectMachinesLocal()
        {
            // Synchronous one-shot version of ConnectMachines. ProcessTransferMachineTransaction
            // calls it, and that caller runs under _lockObject in the today loop; this method
            // takes no lock itself. Apart from the info lines, it does nothing unless
            // AttendanceType is 1.
            CreateInfoFileAndWritePlay(2, "Next Check  Connect Machines on Time:  ", NumberOfHourCheck);

            if (AttendanceType == 1)
            {
                try
                {


                    // Each call discards the previous clients and builds new ones for every
                    // configured machine.
                    objZkeeper = new ZkemClient[NumberOfMachine];
                    // Create Standalone SDK class dynamicly.
                    for (int i = 1; i <= NumberOfMachine; i++)
                    {
                        objZkeeper[i - 1] = new ZkemClient(RaiseDeviceEvent);
                        bool havePassword = Convert.ToBoolean(ConfigurationManager.AppSettings["HavePassword" + i]);
                        if (havePassword)
                        {
                            objZkeeper[i - 1].SetCommPassword(Convert.ToInt32(ConfigurationManager.AppSettings["Password" + i]));
                        }
                        isDeviceConnected = objZkeeper[i - 1].Connect_Net(ConfigurationManager.AppSettings["IPAddress" + i].ToString(), Convert.ToInt32(ConfigurationManager.AppSettings["Port" + i].ToString()));

                        if (isDeviceConnected)
                        {
                            CreateInfoFileAndWrite("Connect By Mchine No " + ConfigurationManager.AppSettings["IPAddress" + i].ToString() + " Is Success");
                        }
                        else
                        {
                            CreateInfoFileAndWrite("Connect By Mchine No " + ConfigurationManager.AppSettings["IPAddress" + i].ToString() + " Is Faild");
                        }
                    }


                }
                catch (Exception asyncError)
                {
                    CreateErrorFileAndWritError(asyncError, " In ConnectMachines on Time:  ");
                }
                CreateInfoFileAndWritePlay(2, "Next Check  Connect Machines on Time:  ", NumberOfHourCheck);
                // Run every HourNo hours.

            }
        }
        /// <summary>
        /// Index i-1 holds the client for machine i. Both connect methods reassign the array, and
        /// the transaction methods read it.
        /// </summary>
        public ZkemClient[] objZkeeper;
        /// <summary>
        /// Overwritten for each machine, so only the most recent connect result survives.
        /// </summary>
        private bool isDeviceConnected = false;
        private DeviceManipulator manipulator = new DeviceManipulator();

        public void ProcessTransferMachineTransaction()
        {
            // Full pull for every machine. It rebuilds all clients through ConnectMachinesLocal,
            // reads machine i's log with TransactionBeforMonth passed through, normalises the
            // in/out code and inserts the records not already stored. A failure outside the
            // per-record handler ends the pass for the remaining machines.
            try
            {
                for (int i = 1; i <= NumberOfMachine; i++)
                {
                    ConnectMachinesLocal();
                    var users = manipulator.GetAllUserInfo(objZkeeper[i - 1], Convert.ToInt32(ConfigurationManager.AppSettings["MachineNo" + i].ToString()));
                    ICollection<MachineInfo> logData = manipulator.GetLogData(objZkeeper[i - 1], Convert.ToInt32(ConfigurationManager.AppSettings["MachineNo" + i].ToString()), TransactionBeforMonth);
                   
                    // The record count goes to the error file through the message-only overload,
                    // one line per machine per pass.
                    CreateErrorFileAndWritError("Info In Machine  :" + ConfigurationManager.AppSettings["MachineNo" + i].ToString() + " Is " + logData.Count + " : ");
                    // One destination connection serves all records of this machine. The existence
                    // check and the insert for each record run on it in turn.
                    using (IDbConnection Connection = new SqlConnection(destinationConn))
                    {
                        foreach (var item in logData)
                        {
                            try
                            {
                                // MachinDire{i} sets the direction for machine i: "0" stamps every
                                // record with the In setting and "1" with the Out setting. Any
                                // other value maps the device's own code through the In{i} and
                                // Out{i} comma lists, and a code in neither list is stored
                                // unchanged. Example: In3 "0,4" and Out3 "1,5" turn a code 4 from
                                // machine 3 into the In value.
                                if (ConfigurationManager.AppSettings["MachinDire" + i].ToString() == "0")
                                {
                                    item.InOut = ConfigurationManager.AppSettings["In"].ToString();
                                }
                                else if (ConfigurationManager.AppSettings["MachinDire" + i].ToString() == "1")
                                {
                                    item.InOut = ConfigurationManager.AppSettings["Out"].ToString();
                                }
                                else
                                {
                                     string[] inArray = ConfigurationManager.AppSettings["In" + i].ToString().Split(',');
                                     string[] outArray = ConfigurationManager.AppSettings["Out" + i].ToString().Split(',');
                                    if (inArray.Contains(item.InOut))
                                    {
                                        item.InOut = ConfigurationManager.AppSettings["In"].ToString();
                                    }
                                    else if (outArray.Contains(item.InOut))
                                    {
                                        item.InOut = ConfigurationManager.AppSettings["Out"].ToString();
                                    }
                                }

                                // CHECKTIMEText is the yyyy-MM-dd date, a space and the record's
                                // time text. Substring keeps only the date part of the general
                                // format.
                                DateTimeFormatInfo dtfi = new CultureInfo("ar-eg", false).DateTimeFormat;
                                dtfi.Calendar = new GregorianCalendar();
                                dtfi.ShortDatePattern = "yyyy-MM-dd";
                                item.DateTimeRecordDate = item.DateOnlyRecord.ToString(dtfi).Substring(0, 10) + " " + item.TimeOnlyRecord;
                                // The existence key here includes MachineNumber, so the same punch
                                // time recorded by two machines is stored twice.
                                var count = Connection.Query<int>("SELECT EmployeeCode from dbo." + DisTableName + " where EmployeeCode=@IndRegID and MyDate=@DateOnlyRecord and MyTime=@TimeOnlyRecord and MachineNumber=@MachineNumber ", new { IndRegID = item.IndRegID, DateOnlyRecord = item.DateOnlyRecord, TimeOnlyRecord = item.TimeOnlyRecord, MachineNumber = item.MachineNumber }).Count();
                                if (count == 0)
                                {
                                    // Dapper binds the parameters by name from the record's
                                    // properties, so the IndRegID, DateTimeRecordDate,
                                    // DateOnlyRecord, TimeOnlyRecord, InOut, MachineNumber and MDT
                                    // names must match MachineInfo.
                                    string Query = "INSERT INTO dbo." + DisTableName + "              (EmployeeCode ,CHECKTIMEText ,MyDate,MyTime,InOut,MachineNumber,MDT) VALUES(@IndRegID, @DateTimeRecordDate, @DateOnlyRecord,@TimeOnlyRecord,@InOut,@MachineNumber,@MDT)";
                                    var affectedRows = Connection.Execute(Query, item);
                                }
                            }
                            catch (Exception exc)
                            {
                                // Errors whose text mentions PK_TimeCheckInOutPureData are not
                                // written. All others are logged, and the loop moves on to the
                                // next record either way.
                                if (!exc.ToString().Contains("PK_TimeCheckInOutPureData"))
                                { CreateErrorFileAndWritError(exc, " In ProcessTransferMachineTransaction List on Time:  "); }
                            }
                        }


                    }
                }

            }
            catch (Exception ex)
            {
                CreateErrorFileAndWritError(ex, " In ProcessTransferMachineTransaction on Time:  ");
            }
        }


        private async void ProcessTransferMachineTransactionToday()
        {
            // Every MinuteNo minutes it does one of two things. If today's day of month is in
            // WorkOnDay and the current hour is in WorkAtHour, it runs the full transfer.
            // Otherwise it pulls only today's log from the clients that ConnectMachines left in
            // objZkeeper.
            while (true)
            {
                if (AttendanceType == 1)
                {
                    try
                    {
                        lock (_lockObject)
                        {
                            // Example: WorkOnDay "1,15", WorkAtHour "2" and MinuteNo 10 run the
                            // full transfer on each check between 02:00 and 02:59 on the 1st and
                            // 15th, so up to six times in that hour. The existence checks keep the
                            // repeats from inserting the same rows again.
                            if (TransferDataService.WorkOnDay.Contains(DateTime.Now.Day) && TransferDataService.WorkAtHour.Contains(DateTime.Now.Hour))
                            { ProcessTransferMachineTransaction(); }
                            else
                            {
                                for (int i = 1; i <= NumberOfMachine; i++)
                                {
                                    try
                                    {
                                        var logData = manipulator.GetLogDataToday(objZkeeper[i - 1], Convert.ToInt32(ConfigurationManager.AppSettings["MachineNo" + i].ToString()));

                                        CreateErrorFileAndWritError("Info Today In Machine  :" + ConfigurationManager.AppSettings["MachineNo" + i].ToString() + " Is " + logData.Count + " : ");
                                        using (IDbConnection Connection = new SqlConnection(destinationConn))
                                        {
                                            foreach (var item in logData)
                                            {
                                                try
                                                {
                                                    // MachinDire is not consulted here. Codes are mapped
                                                    // only through the In{i} and Out{i} lists, and
                                                    // unmatched codes pass through unchanged.
                                                    string[] inArray = ConfigurationManager.AppSettings["In" + i].ToString().Split(',');
                                                    string[] outArray = ConfigurationManager.AppSettings["Out" + i].ToString().Split(',');
                                                    if (inArray.Contains(item.InOut))
                                                    {
                                                        item.InOut = ConfigurationManager.AppSettings["In"].ToString();
                                                    }
                                                    else if (outArray.Contains(item.InOut))
                                                    {
                                                        item.InOut = ConfigurationManager.AppSettings["Out"].ToString();
                                                    }

                                                    DateTimeFormatInfo dtfi = new CultureInfo("ar-eg", false).DateTimeFormat;
                                                    dtfi.Calendar = new GregorianCalendar();
                                                    dtfi.ShortDatePattern = "yyyy-MM-dd";
                                                    item.DateTimeRecordDate = item.DateOnlyRecord.ToString(dtfi).Substring(0, 10) + " " + item.TimeOnlyRecord;
                                                    // Unlike the full pass, the existence check ignores
                                                    // MachineNumber, so a punch already stored from any
                                                    // machine at the same employee, date and time is
                                                    // skipped.
                                                    var count = Connection.Query<int>("select EmployeeCode from dbo." + DisTableName + " where EmployeeCode=@EmployeeCode and MyDate=@MyDate and MyTime=@MyTime ", new { EmployeeCode = item.IndRegID, MyDate = item.DateOnlyRecord, MyTime = item.TimeOnlyRecord }).Count();
                                                    if (count == 0)
                                                    {
                                                        string Query = "INSERT INTO dbo." + DisTableName + "              (EmployeeCode ,CHECKTIMEText ,MyDate,MyTime,InOut,MachineNumber,MDT) VALUES(@IndRegID, @DateTimeRecordDate, @DateOnlyRecord,@TimeOnlyRecord,@InOut,@MachineNumber,@MDT)";

                                                        var affectedRows = Connection.Execute(Query, item);
                                                    }
                                                }
                                                catch (Exception exc)
                                                {
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        // Per-machine failures are logged here, including a null
                                        // objZkeeper before the first connect, and the next
                                        // machine is tried. Per-record failures in the inner loop
                                        // are dropped without logging.
                                        if (!exc.ToString().Contains("PK_TimeCheckInOutPureData"))
                                        { CreateErrorFileAndWritError(exc, " In ProcessTransferMachineTransactionToday Machine List on Time:  "); }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        CreateErrorFileAndWritError(ex, " In ProcessTransferMachineTransactionToday on Time:  ");
                    }
                }
                // Waits MinuteNo minutes, read again on each pass. The setting must be present,
                // because ToString on a missing value throws outside the try.
                await Task.Delay(new TimeSpan(0, Convert.ToInt32(ConfigurationManager.AppSettings["MinuteNo"].ToString()), 0));
            }
        }
        private async void ProcessRunExe()
        {
            // Under the lock, starts cmd.exe /c ExePath with the runas verb. It does this only
            // when no running process is named after ExePath's file name without its extension, so
            // an ExePath ending in sync.exe looks for processes named sync.
            while (true)
            {
                try
                {
                    lock (_lockObject)
                    {
                        FileInfo finfo = new FileInfo(ExePath);
                        ProcessStartInfo proinfo = new ProcessStartInfo
                        {
                            Verb = "runas",
                            Arguments = @"/c " + ExePath,
                            FileName = "cmd.exe"
                        };
                        Process pro = new Process { StartInfo = proinfo };
                        if (!Process.GetProcessesByName(Path.GetFileNameWithoutExtension(finfo.Name)).Any())
                            pro.Start();
                    }
                }
                catch (Exception ex)
                {
                    CreateErrorFileAndWritError(ex, " In ProcessRunExe on Time:  ");
                }
            }
        }
        #endregion
        private async void ProcessDeleteDumpFile()
        {
            // Once a day, deletes every file directly inside DumpPath. Subfolders and their
            // contents are left alone, and an empty or missing setting skips the pass. If one file
            // cannot be deleted, the remaining files wait for the next day.
            while (true)
            {
                try
                {
                    lock (_lockObject)
                    {
                        if (!string.IsNullOrEmpty(DumpPath))
                        {

                            DirectoryInfo dir = new DirectoryInfo(DumpPath);
                            foreach (FileInfo file in dir.GetFiles())
                            {
                                file.Delete();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    CreateErrorFileAndWritError(ex, " In ProcessDeleteDumpFile on Time:  ");
                }
                await Task.Delay(new TimeSpan(24, 0, 0));
            }
        }
        #region properties 

        public static string UserId
        {
            get
            {
                // SQL login used in destinationConn and in the SQL Server form of sourceConn.
                // Falls back to appuser when the key is absent.
                var x = "appuser";
                if (System.Configuration.ConfigurationManager.AppSettings["UserId"] != null)
                    x = System.Configuration.ConfigurationManager.AppSettings["UserId"];
                return x;
            }
        }
        public static string Password
        {
            get
            {
                // Paired with UserId in both SQL Server connection strings. The literal applies
                // only when the Password key is absent.
                var x = "CHANGE_ME";
                if (System.Configuration.ConfigurationManager.AppSettings["Password"] != null)
                    x = System.Configuration.ConfigurationManager.AppSettings["Password"];
                return x;
            }
        }
        /// <summary>
        /// Days of the month, compared with DateTime.Now.Day, on which the scheduled full transfers
        /// run. The WorkOnDay key is required. Each entry goes through Convert.ToInt32, so "1, 15"
        /// gives {1,15}, while an empty entry such as "1,,15" throws.
        /// </summary>
        public static List<int> WorkOnDay
        {
            get
            {
                List<int> items = new List<int>();
                var WorkOnDayArray = System.Configuration.ConfigurationManager.AppSettings["WorkOnDay"].Split(',');
                int length = WorkOnDayArray.Length;

                for (int i = 0; i < length; i++)
                {
                    items.Add(Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["WorkOnDay"].Split(',')[i]));

                }
                return items;

            }
        }
        /// <summary>
        /// Hours from 0 to 23, compared with DateTime.Now.Hour. Parsed the same way as WorkOnDay
        /// and rebuilt on every access.
        /// </summary>
        public static List<int> WorkAtHour
        {
            get
            {
                List<int> items = new List<int>();
                var WorkAtHour = System.Configuration.ConfigurationManager.AppSettings["WorkAtHour"].Split(',');
                int length = WorkAtHour.Length;

                for (int i = 0; i < length; i++)
                {
                    items.Add(Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["WorkAtHour"].Split(',')[i]));

                }
                return items;

            }
        }
        /// <summary>
        /// The settings indexer returns null for a missing key, and ProcessDeleteDumpFile treats
        /// null the same as empty.
        /// </summary>
        public string DumpPath
        {
            get
            {
                try
                {
                    return System.Configuration.ConfigurationManager.AppSettings["DumpPath"];
                }
                catch (Exception ex)
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// EmpCol, MachinNoCol, InOutCol, MyDateCol and LogTimeCol are source column names. They
        /// are concatenated straight into the source SELECT statements and aliased to
        /// TimeCheckInOut's EmployeeCode, MachineNumber, InOut, MyDate and MyTime.
        /// </summary>
        public string EmpCol
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["EmpCol"];
            }
        }
        public string MachinNoCol
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["MachinNoCol"];
            }
        }
        public string MyDateCol
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["MyDateCol"];
            }
        }
        public string SuredateCol
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["SuredateCol"];
            }
        }
        public string LogTimeCol
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["LogTimeCol"];
            }
        }

        public string LogDynamicTimeCol { get; set; }
        public string InOutCol
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["InOutCol"];
            }
        }

        /// <summary>
        /// Closing year from the destination database. A non-numeric result or 0 falls back to the
        /// current year.
        /// </summary>
        public int ClosingYearForAttendance
        {
            get
            {
                int n;
                bool IsNumeric = int.TryParse(_commonRepositry.GetClosingYearForAttendance(), out n);
                if (!IsNumeric)
                {
                    n = DateTime.Now.Year;
                }
                return n == 0 ? DateTime.Now.Year : n;
            }
        }
        /// <summary>
        /// Closing month for that year. A non-numeric result or 0 becomes the current month. Each
        /// read queries the repository twice, once for the year and once for the month.
        /// </summary>
        public int ClosingMonthForAttendance
        {
            get
            {
                int n;
                bool IsNumeric = int.TryParse(_commonRepositry.GetClosingMonthForAttendance(ClosingYearForAttendance), out n);
                if (!IsNumeric)
                {
                    n = DateTime.Now.Month;
                }
                return n == 0 ? DateTime.Now.Month : n;
            }
        }
        /// <summary>
        /// Always the first day of the current month. The dynamic loops add 0 and 1 months to it to
        /// name the tables they read.
        /// </summary>
        public DateTime ClosingYearMonthForAttendance
        {
            get
            {
                return new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            }
        }

        /// <summary>
        /// Source table, or the table-name prefix for the dynamic loops. The settings indexer
        /// returns null for an absent key rather than throwing, so SSTData is returned only if
        /// reading the settings itself throws.
        /// </summary>
        public string TableName
        {
            get
            {
                try
                {
                    return System.Configuration.ConfigurationManager.AppSettings["TableName"];
                }
                catch (Exception ex)
                {
                    return "SSTData";
                }
            }
        }
        /// <summary>
        /// Destination table in the dbo schema for regular punches. It follows the same
        /// null-versus-fallback rule as TableName.
        /// </summary>
        public string DisTableName
        {
            get
            {
                try
                {
                    return System.Configuration.ConfigurationManager.AppSettings["DisTableName"];
                }
                catch (Exception ex)
                {
                    return "TimeCheckInOutPureData";

                }
            }
        }
        /// <summary>
        /// When true, the scheduled hour runs the today pass followed by the full pass, and other
        /// hours do nothing. When false, the scheduled hour runs only the full pass and every other
        /// check runs the today pass. Missing or unparsable text gives false.
        /// </summary>
        public bool DailyAndAllTransationWorked { get { bool n; bool isBoolean = bool.TryParse(ConfigurationManager.AppSettings["DailyAndAllTransationWorked"], out n); return n; } }
        /// <summary>
        /// Built once when the type is initialised, from ServerName and DatabaseName plus UserId
        /// and Password, so the string stays fixed for the life of the process. Every destination
        /// query and insert opens a SqlConnection with it.
        /// </summary>
        private readonly static string destinationConn = @"data source=" + System.Configuration.ConfigurationManager.AppSettings["ServerName"] + ";initial catalog=" +
      System.Configuration.ConfigurationManager.AppSettings["DatabaseName"] + ";persist security info=True;user id=" + UserId + ";password=" + Password + ";Connection Timeout=5600; MultipleActiveResultSets=True;" + "App=EntityFramework"
    + ";TrustServerCertificate=True;";
        /// <summary>
        /// The transfer methods compare it lower-cased against access, mysql and postgresql, and
        /// any other value falls through to the SQL Server branch. Static initialisers run in text
        /// order, so it is set before sourceConn below reads it. The key must exist, or type
        /// initialisation throws.
        /// </summary>
        private static string provider = System.Configuration.ConfigurationManager.AppSettings["Provider"].ToString();
        /// <summary>
        /// Required key: ToString on an absent value throws while the type initialises, whatever
        /// the provider is.
        /// </summary>
        private static string AccessPath = System.Configuration.ConfigurationManager.AppSettings["AccessPath"].ToString();
        /// <summary>
        /// Adds a Jet OLEDB password clause when AccessPassword is set, and a Persist Security Info
        /// clause otherwise.
        /// </summary>
        private static string AccessPassword = System.Configuration.ConfigurationManager.AppSettings["AccessPassword"] != null ? "Jet OLEDB:Database Password =" + System.Configuration.ConfigurationManager.AppSettings["AccessPassword"].ToString() : "Persist Security Info=False;";
        /// <summary>
        /// Provider "sql" builds a SQL Server string from SourceServerName and SourceDatabaseName.
        /// Any other value builds an ACE OLEDB string for AccessPath. The mysql and postgresql
        /// branches use GetConnectionString or GetConnectionPostgresqlString instead of this field.
        /// </summary>
        private readonly static string sourceConn = provider.ToLower() == "sql" ? @"data source=" +
       System.Configuration.ConfigurationManager.AppSettings["SourceServerName"] + ";initial catalog=" + System.Configuration.ConfigurationManager.AppSettings["SourceDatabaseName"] + ";persist security info=True;user id=" + UserId + ";password=" + Password + ";Connection Timeout=60; MultipleActiveResultSets=True;"
    + "App=EntityFramework;" : "Provider = Microsoft.ACE.OLEDB.12.0; Data Source = " + AccessPath + ";" + AccessPassword;

        /// <summary>
        /// DatabaseConnection, ServerNameConnection, UserNameConnection, PasswordConnection and
        /// PortPostgreConnection feed the MySQL and PostgreSQL connection strings below.
        /// </summary>
        public string DatabaseConnection { get { return System.Configuration.ConfigurationManager.AppSettings["DatabaseConnection"]; } }
        public string ServerNameConnection { get { return System.Configuration.ConfigurationManager.AppSettings["ServerNameConnection"]; } }
        public string PasswordConnection { get { return System.Configuration.ConfigurationManager.AppSettings["PasswordConnection"]; } }
        public string UserNameConnection { get { return System.Configuration.ConfigurationManager.AppSettings["UserNameConnection"]; } }
        public string PortPostgreConnection { get { return System.Configuration.ConfigurationManager.AppSettings["PortPostgreConnection"]; } }


        /// <summary>
        /// MySQL connection string with a utf8 charset. No port is set, so the connector's default
        /// is used.
        /// </summary>
        public string GetConnectionString()
        {
            return "Server=" + ServerNameConnection + ";Database=" + DatabaseConnection + ";User ID=" + UserNameConnection + ";Password=" + PasswordConnection + ";Charset=utf8;";
        }
        /// <summary>
        /// Npgsql connection string. PortPostgreConnection supplies the port.
        /// </summary>
        public string GetConnectionPostgresqlString()
        {
            return "Server=" + ServerNameConnection + ";Port=" + PortPostgreConnection + ";Database=" + DatabaseConnection + ";User Id=" + UserNameConnection + ";Password=" + PasswordConnection + ";";

        }
       
      

        #endregion

        #region Transefer Transaction
        /// <summary>
        /// Shape of one entry in the template-data array returned by the GET API. MatrixMachineData
        /// maps USERID, EntryExitType, EventDateTime and MasterControlID from it into
        /// TimeCheckInOut.
        /// </summary>
        public class MachineData
        {
            public int IndexNo { get; set; }
            public string USERID { get; set; }
            public string Username { get; set; }
            public int EntryExitType { get; set; }
            public string EventDateTime { get; set; }
            public int MasterControlID { get; set; }
        }
        #endregion
        private async void ProcessTransferAttendanceOverTimeToday()
        {
            // While AttendanceType is 2, every MinuteNo minutes it copies today's source rows for
            // OvertimeMachineNo into dbo.TableName on the destination. Rows already stored with
            // the same employee, date and time are skipped. Per-row errors are ignored.
            while (true)
            {
                if (AttendanceType == 2)
                {
                    try
                    {
                        lock (_lockObject)
                        {
                            var logData = new List<TimeCheckInOut>();
                            using (IDbConnection db = new SqlConnection(sourceConn))
                            {
                                var Query = "select " + EmpCol + " as EmployeeCode," + MachinNoCol + " as MachineNumber," + InOutCol + " as InOut," + MyDateCol + " as MyDate," + LogTimeCol + " as MyTime" +
                           " From " + TableName + " where " + MachinNoCol + "=" + OvertimeMachineNo.ToString() + " and " + MyDateCol + "=@mydate";
                                logData = db.Query<TimeCheckInOut>(Query, new { mydate = DateTime.Now.Date }).ToList();

                            }
                            using (IDbConnection db = new SqlConnection(destinationConn))
                            {
                                foreach (var item in logData)
                                {
                                    try
                                    {
                                        // CHECKTIMEText is the yyyy-MM-dd date, a space and the
                                        // time text. MDT records when the row was inserted.
                                        item.CHECKTIMEText = item.MyDate.Date.ToString("yyyy-MM-dd") + " " + item.MyTime; ;
                                        item.MDT = DateTime.Now;
                                        var fingerFound = db.Query<int>("select EmployeeCode from dbo." + TableName + " where EmployeeCode=@EmployeeCode and MyDate=@MyDate and MyTime=@MyTime ",
                                            new { EmployeeCode = item.EmployeeCode, MyDate = item.MyDate, MyTime = item.MyTime }).Count();
                                        if (fingerFound == 0)
                                        {
                                            string sqlQuery = "INSERT INTO dbo." + TableName + "              (EmployeeCode ,CHECKTIMEText ,MyDate,MyTime,InOut,MachineNumber,MDT) VALUES(@EmployeeCode, @CHECKTIMEText, @MyDate,@MyTime,@InOut,@MachineNumber,@MDT)";
                                            var rowsAffected = db.Execute(sqlQuery, item);
                                        }

                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                }

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        CreateErrorFileAndWritError(ex, " In ProcessTransferAttendanceOverTimeToday on Time:  ");
                    }
                }
                await Task.Delay(new TimeSpan(0, Convert.ToInt32(ConfigurationManager.AppSettings["MinuteNo"].ToString()), 0));
            }
        }

        private async void ProcessTransferAttendanceOverTime()
        {
            // Whole-history version of the overtime copy. Every source row for OvertimeMachineNo
            // goes into dbo.TimeCheckInOutOverTime unless it is already there. The loop then
            // sleeps HourNo hours, after logging the next run time.
            while (true)
            {
                if (AttendanceType == 2)
                {
                    try
                    {
                        lock (_lockObject)
                        {
                            var logData = new List<TimeCheckInOut>();
                            using (IDbConnection db = new SqlConnection(sourceConn))
                            {
                                var Query = "select " + EmpCol + " as EmployeeCode," + MachinNoCol + " as MachineNumber," + InOutCol + " as InOut," + MyDateCol + " as MyDate," + LogTimeCol + " as MyTime" +
                           " From " + TableName + " where " + MachinNoCol + "=" + OvertimeMachineNo.ToString();
                                logData = db.Query<TimeCheckInOut>(Query).ToList();

                            }
                            using (IDbConnection db = new SqlConnection(destinationConn))
                            {
                                foreach (var item in logData)
                                {
                                    try
                                    {
                                        item.CHECKTIMEText = item.MyDate.Date.ToString("yyyy-MM-dd") + " " + item.MyTime; ;
                                        item.MDT = DateTime.Now;
                                        var fingerFound = db.Query<int>("select EmployeeCode from dbo.TimeCheckInOutOverTime where EmployeeCode=@EmployeeCode and MyDate=@MyDate and MyTime=@MyTime ",
                                            new { EmployeeCode = item.EmployeeCode, MyDate = item.MyDate, MyTime = item.MyTime }).Count();
                                        if (fingerFound == 0)
                                        {
                                            string sqlQuery = "INSERT INTO dbo.TimeCheckInOutOverTime              (EmployeeCode ,CHECKTIMEText ,MyDate,MyTime,InOut,MachineNumber,MDT) VALUES(@EmployeeCode, @CHECKTIMEText, @MyDate,@MyTime,@InOut,@MachineNumber,@MDT)";
                                            var rowsAffected = db.Execute(sqlQuery, item);
                                        }

                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                }

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        CreateErrorFileAndWritError(ex, " In ProcessTransferAttendanceOverTime on Time:  ");
                    }
                    CreateInfoFileAndWritePlay(2, "Next play for ProcessTransferAttendanceOverTime on Time:  ", Convert.ToInt32(ConfigurationManager.AppSettings["HourNo"].ToString()));
                }
                await Task.Delay(new TimeSpan(Convert.ToInt32(ConfigurationManager.AppSettings["HourNo"].ToString()), 0, 0));
            }
        }
        /// <summary>
        /// Type 2 driver. Each pass it decides from DailyAndAllTransationWorked, WorkOnDay and
        /// WorkAtHour which transfers to await, and then waits MinuteNo minutes.
        /// </summary>
        public async Task ProcessTransferAttendanceToday()
        {
            while (true)
            {
                if (AttendanceType == 2)
                {
                    // lockTaken tracks whether this thread owns the lock right now, so the finally
                    // block releases it exactly once, whichever branch ran or threw.
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(_lockObject, ref lockTaken);
                        if (DailyAndAllTransationWorked)
                        {
                            if (TransferDataService.WorkOnDay.Contains(DateTime.Now.Day) && TransferDataService.WorkAtHour.Contains(DateTime.Now.Hour))
                            {
                                // The lock is released before each await for two reasons: Monitor
                                // ownership belongs to a thread, and the continuation after
                                // ConfigureAwait(false) may resume on another thread. Other loops
                                // can take _lockObject while the transfers run.
                                Monitor.Exit(_lockObject);
                                lockTaken = false;
                                // At the scheduled hour, the today pass runs first and the full
                                // pass second.
                                await TransferAttendanceDaily().ConfigureAwait(false);
                                await ProcessTransferAttendance().ConfigureAwait(false);
                                // Re-entered on the continuation's thread, so the Exit in finally
                                // runs on the thread that now owns the lock.
                                Monitor.Enter(_lockObject, ref lockTaken);
                            }
                        }
                        else
                        {
                            if (TransferDataService.WorkOnDay.Contains(DateTime.Now.Day) && TransferDataService.WorkAtHour.Contains(DateTime.Now.Hour))
                            {
                                Monitor.Exit(_lockObject);
                                lockTaken = false;
                                await ProcessTransferAttendance().ConfigureAwait(false);
                                Monitor.Enter(_lockObject, ref lockTaken);
                            }
                            else
                            {
                                Monitor.Exit(_lockObject);
                                lockTaken = false;
                                // Off-schedule checks copy only records dated today or later.
                                await TransferAttendanceDaily().ConfigureAwait(false);
                                Monitor.Enter(_lockObject, ref lockTaken);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures from either transfer are logged, and the loop still waits
                        // before the next pass.
                        CreateErrorFileAndWritError(ex, " In ProcessTransferAttendanceToday on Time:  ");
                    }
                    finally
                    {
                        if (lockTaken)
                            Monitor.Exit(_lockObject);
                    }
                    // Convert.ToInt32 turns a missing MinuteNo into 0, so the wait then ends at
                    // once.
                    await Task.Delay(TimeSpan.FromMinutes(Convert.ToInt32(ConfigurationManager.AppSettings["MinuteNo"]))).ConfigureAwait(false);
                }
            }
        }

        private async void ProcessTransferAttendanceFromApiToday()
        {
            // Runs every MinuteNo minutes while AttendanceType is 4. At the scheduled day and hour
            // it hands off to ProcessTransferAttendanceFromApi. Otherwise it fetches today's
            // records and either posts them or inserts the new ones into dbo.DisTableName.
            while (true)
            {
                if (AttendanceType == 4)
                {
                    try
                    {
                        lock (_lockObject)
                        {
                            if (TransferDataService.WorkOnDay.Contains(DateTime.Now.Day) && TransferDataService.WorkAtHour.Contains(DateTime.Now.Hour))
                            {
                                // The returned task is not awaited, because an await cannot appear
                                // inside a lock body. The call runs synchronously until its first
                                // await, and the lock is released after that.
                                ProcessTransferAttendanceFromApi();
                            }
                            else
                            {
                                var lstMachineInfo = new List<TimeCheckInOut>();
                                // Only today is requested, as a one-day range from today to today.
                                if (IsUseGetAPI) lstMachineInfo = MatrixMachineData(DateTime.Today, DateTime.Today);
                                // PostAttendenceToApi is also started without await. Posting and
                                // inserting are exclusive, so posted rows are never written
                                // locally.
                                if (IsUsePostAPI)
                                    PostAttendenceToApi(lstMachineInfo); else
                                {

                                    using (IDbConnection db = new SqlConnection(destinationConn))
                                    {
                                        // Loads today's stored keys once, so each candidate is
                                        // checked in memory instead of with one query per row.
                                        var timePureDataCheckIns = db.Query<TimePureDataCheckInOut>("select EmployeeCode,MyDate,MyTime from dbo." + DisTableName + " where  MyDate>=@MyDate  ", new { MyDate = DateTime.Now.Date }).ToList();
                                        foreach (var item in lstMachineInfo)
                                        {
                                            string sQuery = "";
                                            try
                                            {

                                                item.CHECKTIMEText = item.MyDate.Date.ToString("yyyy-MM-dd") + " " + item.MyTime;; ;
                                                item.MDT = DateTime.Now;
                                                // A match needs the same date, the same time text
                                                // and the same employee code.
                                                int fingerFound = timePureDataCheckIns.Where(p => p.MyDate == item.MyDate && p.MyTime == item.MyTime && p.EmployeeCode == item.EmployeeCode).Count();
                                                if (fingerFound == 0)
                                                {
                                                    string sqlQuery = "INSERT INTO dbo." + DisTableName + " (EmployeeCode ,CHECKTIMEText ,MyDate,MyTime,InOut,MachineNumber,MDT) VALUES(@EmployeeCode, @CHECKTIMEText, @MyDate,@MyTime,@InOut,@MachineNumber,@MDT)";
                                                    sQuery = item.EmployeeCode.ToString() + "  " + item.CHECKTIMEText + "  " + item.MyDate + "  " + item.MyTime + "  " + item.InOut + "  " + item.MachineNumber + "  " + item.MDT;
                                                    var rowsAffected = db.Execute(sqlQuery, item);
                                                }

                                            }
                                            catch (Exception exc)
                                            {
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        CreateErrorFileAndWritError(ex, " In ProcessTransferAttendanceFromApiToday on Time:  ");
                    }
                    // Logs the next run time, MinuteNo minutes ahead.
                    CreateInfoFileAndWritePlay(1, "Next play for ProcessTransferAttendanceFromApiToday on Time:  ", Convert.ToInt32(ConfigurationManager.AppSettings["MinuteNo"].ToString()));
                }
                await Task.Delay(new TimeSpan(0, Convert.ToInt32(ConfigurationManager.AppSettings["MinuteNo"].ToString()), 0));
            }
        }
        private async Task ProcessTransferAttendanceFromApi()
        {
            // Fetches from GetAPIDurationDays days back through today, so 3 asks for the range
            // from three days ago to today. The records are then posted, or inserted where no
            // matching destination key exists.
            try
            {
                var lstMachineInfo = new List<TimeCheckInOut>();
                lstMachineInfo = MatrixMachineData(DateTime.Today.AddDays(-1 * GetAPIDurationDays), DateTime.Today);
                if (IsUsePostAPI)
                    await PostAttendenceToApi(lstMachineInfo);
                else
                {
                    using (IDbConnection db = new SqlConnection(destinationConn))
                    {
                        // Existing keys from the last three months are loaded once and checked in
                        // memory.
                        var timePureDataCheckIns = db.Query<TimePureDataCheckInOut>("select EmployeeCode,MyDate,MyTime from dbo." + DisTableName + " where  MyDate>=@MyDate  ", new { MyDate = DateTime.Now.Date.AddMonths(-3) }).ToList();
                        foreach (var item in lstMachineInfo)
                        {
                            try
                            {

                                item.CHECKTIMEText = item.MyDate.Date.ToString("yyyy-MM-dd") + " " + item.MyTime; ;
                                item.MDT = DateTime.Now;
                                int fingerFound = timePureDataCheckIns.Where(p => p.MyDate == item.MyDate && p.MyTime == item.MyTime && p.EmployeeCode == item.EmployeeCode).Count();
                                if (fingerFound == 0)
                                {
                                    string sqlQuery = "INSERT INTO dbo." + DisTableName + "  (EmployeeCode ,CHECKTIMEText ,MyDate,MyTime,InOut,MachineNumber,MDT) VALUES(@EmployeeCode, @CHECKTIMEText, @MyDate,@MyTime,@InOut,@MachineNumber,@MDT)";
                                    var rowsAffected = db.Execute(sqlQuery, item);
                                }

                            }
                            catch (Exception exc)
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CreateErrorFileAndWritError(ex, " In ProcessTransferAttendanceFromApi on Time:  ");
            }
            // Writes the next-run note after the try, so it is logged even when the transfer
            // failed.
            CreateInfoFileAndWritePlay(1, "Next play for ProcessTransferAttendanceFromApi on Time:  ", Convert.ToInt32(ConfigurationManager.AppSettings["MinuteNo"].ToString()));
        }
        private async Task TransferAttendanceDaily()
        {
            // Collects source records dated today or later, choosing the query by provider, then
            // posts or inserts them. It has no outer try, so an exception outside the MySQL and
            // PostgreSQL catches reaches ProcessTransferAttendanceToday, which logs it.
            var lstMachineInfo = new List<TimeCheckInOut>();

            if (provider.ToLower() == "access")
            {
                using (IDbConnection db = new OleDbConnection(sourceConn))
                {
                    // Access branch: rows dated today or later from every machine except
                    // OvertimeMachineNo.
                    var Query = "select " + EmpCol + " as EmployeeCode," + MachinNoCol + " as MachineNumber," + InOutCol + " as InOut," + MyDateCol + " as MyDate," + LogTimeCol + " as MyTime" +
                  " From " + TableName + " where " + MachinNoCol + "<>" + OvertimeMachineNo.ToString() + " and " + MyDateCol + ">=@mydate";
                    lstMachineInfo = db.Query<TimeCheckInOut>(Query, new { mydate = DateTime.Now.Date }).ToList();

                }
            }
            else if (provider.ToLower() == "mysql")
            {

                using (MySqlConnection connection = new MySqlConnection(GetConnectionString()))
                {

                    try

                    {
                      
                        // MySQL branch: the date is formatted as yyyy-MM-dd and the time as
                        // HH:mm:ss in SQL, and rows are dated today or later but not past the
                        // current year. The date parameter is passed as text. Any failure is
                        // swallowed and leaves the list empty.
                        var Query = "SELECT " + EmpCol + " AS EmployeeCode, " + MachinNoCol + " AS MachineNumber, "+ InOutCol + " AS 'InOut', DATE_FORMAT(" + MyDateCol + ", '%Y-%m-%d') AS MyDate, TIME_FORMAT(" + LogTimeCol + ", '%H:%i:%s') AS MyTime FROM "
                            + TableName + " WHERE  DATE(" + MyDateCol + ") >= @mydate AND YEAR(" + MyDateCol + ") <= " + DateTime.Now.Year;
                        lstMachineInfo = connection.Query<TimeCheckInOut>(Query, new { mydate = DateTime.Now.Date.ToString("yyyy-MM-dd") }).ToList();
                        connection.Close();
                    }
                    catch (Exception exc)
                    {
                    }
                }
            }


            else if (provider.ToLower() == "postgresql")
            {
                using (var connectionNpgsql = new NpgsqlConnection(GetConnectionPostgresqlString()))

                {

                    connectionNpgsql.Open();
                    if (connectionNpgsql.State != ConnectionState.Open)
                    {
                        CreateInfoFileAndWrite("connectionNpgsql is Not open : ");
                    }
                    try
                    {

                        // PostgreSQL branch: MyDate and MyTime are both cut from MyDateCol, so
                        // that column must hold the full timestamp. LogTimeCol is not used here.
                        var query = @"
                        SELECT
                        " + EmpCol + @" AS EmployeeCode,
                        " + InOutCol + @" AS InOut,
                        " + MachinNoCol + @" AS MachineNumber,
                        TO_CHAR(" + MyDateCol + @", 'YYYY-MM-DD') AS MyDate,
                        TO_CHAR(" + MyDateCol + @", 'HH24:MI:SS') AS MyTime
                        FROM " + TableName + @"
                        WHERE " + MyDateCol + @"::DATE >= @mydate
                        AND EXTRACT(YEAR FROM " + MyDateCol + @") <= @currentYear";


                        var parameters = new
                        {
                            mydate = DateTime.Now.Date,
                            currentYear = DateTime.Now.Year
                        };
                        lstMachineInfo = connectionNpgsql.Query<TimeCheckInOut>(query, parameters).ToList();
                        if (lstMachineInfo.Count() > 0)
                        {
                            foreach (var item in lstMachineInfo)
                            {
                                // Normalises the direction: "0" stays as it is, and every other
                                // code, null included, becomes "1".
                                if (item.InOut == "0")
                                {
                                    item.InOut = "0";
                                }
                                else
                                {
                                    item.InOut = "1";
                                }
                            }
                        }

                    }
                    catch (Exception exc)
                    {
                    }
                }


            }
            else
            {
                // SQL Server branch, used for any other provider. convert(varchar, time, 8)
                // renders the time as hh:mi:ss text.
                using (IDbConnection db = new SqlConnection(sourceConn))
                {
                    if (!IsUsePostAPI)
                    {
                        using (IDbConnection Connection = new SqlConnection(destinationConn))
                        {
                            // When inserting locally, only employees present in the destination
                            // Employees table are read. Their codes are joined into an IN list, so
                            // codes 5, 9 and 12 give in (5,9,12).
                            IEnumerable<int> EmployeeCodeList = Connection.Query<int>("select EmployeeCode from Employees");
                            string employeeCodes = string.Join(",", EmployeeCodeList);
                            var Query = "select " + EmpCol + " as EmployeeCode," + MachinNoCol + " as MachineNumber," + InOutCol + " as InOut," + MyDateCol + " as MyDate,convert(varchar," + LogTimeCol + ", 8) as MyTime" +
                          " From " + TableName + " where " + MachinNoCol + "!=" + OvertimeMachineNo.ToString() + " and " + MyDateCol + ">=@mydate  and " + EmpCol + " in (" + employeeCodes + ")";
                            lstMachineInfo = db.Query<TimeCheckInOut>(Query, new { mydate = DateTime.Now.Date }).ToList();

                        }
                    }
                    else
                    {
                        var Query = "select " + EmpCol + " as EmployeeCode," + MachinNoCol + " as MachineNumber," + InOutCol + " as InOut," + MyDateCol + " as MyDate,convert(varchar," + LogTimeCol + ", 8) as MyTime" +
                     " From " + TableName + " where " + MachinNoCol + "!=" + OvertimeMachineNo.ToString() + " and " + MyDateCol + ">=@mydate  ";
                        lstMachineInfo = db.Query<TimeCheckInOut>(Query, new { mydate = DateTime.Now.Date }).ToList();
                    }
                }
            }
            // Posting replaces the insert step entirely, and nothing is written to the destination
            // table then.
            if (IsUsePostAPI)
                await PostAttendenceToApi(lstMachineInfo);
            else
            {
                using (IDbConnection db = new SqlConnection(destinationConn))
                {

                    // Today's stored keys are loaded once for the in-memory existence check below.
                    var timePureDataCheckIns = db.Query<TimePureDataCheckInOut>("select EmployeeCode,MyDate,MyTime from dbo." + DisTableName + " where  MyDate>=@MyDate  ", new { MyDate = DateTime.Now.Date }).ToList();
                    foreach (var item in lstMachineInfo)
                    {
                        string sQuery = "";
                        try
                        {
                            item.CHECKTIMEText = item.MyDate.Date.ToString("yyyy-MM-dd") + " " + item.MyTime;; ;
                            item.MDT = DateTime.Now;
                            int fingerFound = timePureDataCheckIns.Where(p => p.MyDate == item.MyDate && p.MyTime == item.MyTime && p.EmployeeCode == item.EmployeeCode).Count();
                            if (fingerFound == 0)
                            {
                                string sqlQuery = "INSERT INTO dbo." + DisTableName + "              (EmployeeCode ,CHECKTIMEText ,MyDate,MyTime,InOut,MachineNumber,MDT) VALUES(@EmployeeCode, @CHECKTIMEText, @MyDate,@MyTime,@InOut,@MachineNumber,@MDT)";
                                sQuery = item.EmployeeCode.ToString() + "  " + item.CHECKTIMEText + "  " + item.MyDate + "  " + item.MyTime + "  " + item.InOut + "  " + item.MachineNumber + "  " + item.MDT;
                                var rowsAffected = db.Execute(sqlQuery, item);
                            }

                        }
                        catch (Exception exc)
                        {
                        }
                    }
                }
            }
        }
        private async Task ProcessTransferAttendance()
        {
            // Full pass over the source. Access and SQL Server exclude the overtime machine; MySQL
            // and PostgreSQL exclude employee code 0 and rows dated in future years. Rows are then
            // posted, or inserted where no key exists in the last three months. Errors are logged
            // here, not thrown.
            try
            {
                var lstMachineInfo = new List<TimeCheckInOut>();
                if (provider.ToLower() == "access")
                {
                    using (IDbConnection db = new OleDbConnection(sourceConn))
                    {
                        var Query = "select " + EmpCol + " as EmployeeCode," + MachinNoCol + " as MachineNumber," + InOutCol + " as InOut," + MyDateCol + " as MyDate," + LogTimeCol + " as MyTime" +
                   " From " + TableName + " where " + MachinNoCol + "<>" + OvertimeMachineNo.ToString();
                        lstMachineInfo = db.Query<TimeCheckInOut>(Query).ToList();
                        // The number of rows read goes to the info file.
                        CreateInfoFileAndWrite("count is : " + lstMachineInfo.Count.ToString());
                    }
                }

                else if (provider.ToLower() == "mysql")
                {
                    using (MySqlConnection connection = new MySqlConnection(GetConnectionString()))
                    {
                        // Opened explicitly here. Dapper would also open a closed connection
                        // itself, as it does in the daily MySQL branch.
                        connection.Open();
                        if (connection.State != ConnectionState.Open)
                        {
                            CreateInfoFileAndWrite("mysql is Not open : ");
                        }
                        var Query =
                            "SELECT " +
                            EmpCol + " AS EmployeeCode, " +
                            MachinNoCol + " AS MachineNumber, " +
                            InOutCol + " AS 'InOut', " +
                            "DATE(" + MyDateCol + ") AS MyDate, " +
                            "TIME_FORMAT(" + LogTimeCol + ", '%H:%i:%s') AS MyTime " +
                            "FROM " + TableName + " " +
                            "WHERE " + EmpCol + "<>0 and   YEAR(" + MyDateCol + ") <= YEAR(NOW())";

                        lstMachineInfo = connection.Query<TimeCheckInOut>(Query).ToList();
                        connection.Close();
                    }
                }

                else if (provider.ToLower() == "postgresql")
                {
                    using (var connectionNpgsql = new NpgsqlConnection(GetConnectionPostgresqlString()))

                    {

                        connectionNpgsql.Open();
                        if (connectionNpgsql.State != ConnectionState.Open)
                        {
                            CreateInfoFileAndWrite("connectionNpgsql is Not open : ");
                        }
                        try
                        {
                            // EmpCol is cast to INTEGER for the zero test, so its values must
                            // convert to whole numbers or the query fails and the list stays
                            // empty.
                            var sqlQuery = @"
                            SELECT
                            " + EmpCol + @" AS EmployeeCode,
                            " + InOutCol + @" AS InOut,
                            " + MachinNoCol + @" AS MachineNumber,
                            TO_CHAR(" + MyDateCol + @", 'YYYY-MM-DD') AS MyDate,
                            TO_CHAR(" + MyDateCol + @", 'HH24:MI:SS') AS MyTime
                            FROM " + TableName + @"
                            WHERE " + EmpCol + @"::INTEGER <> 0
                            AND EXTRACT(YEAR FROM " + MyDateCol + @") <= EXTRACT(YEAR FROM NOW())";


                            lstMachineInfo = connectionNpgsql.Query<TimeCheckInOut>(sqlQuery).ToList();
                            if (lstMachineInfo.Count() > 0)
                            {
                                foreach (var item in lstMachineInfo)
                                {
                                    if (item.InOut == "0")
                                    {
                                        item.InOut = "0";
                                    }
                                    else
                                    {
                                        item.InOut = "1";
                                    }
                                }
                            }

                        }
                        catch (Exception exc)
                        {
                        }
                    }


                }
                else
                {
                    using (IDbConnection db = new SqlConnection(sourceConn))
                    {
                        if (!IsUsePostAPI)
                        {
                            using (IDbConnection Connection = new SqlConnection(destinationConn))
                            {
                                IEnumerable<int> EmployeeCodeList = Connection.Query<int>("select EmployeeCode from Employees");
                                string employeeCodes = string.Join(",", EmployeeCodeList);
                                var Query = "select " + EmpCol + " as EmployeeCode," + MachinNoCol + " as MachineNumber," + InOutCol + " as InOut," + MyDateCol + " as MyDate,convert(varchar," + LogTimeCol + ", 8) as MyTime" +
                              " From " + TableName + " where " + MachinNoCol + "!=" + OvertimeMachineNo.ToString() + " And " + EmpCol + " in (" + employeeCodes + ")";
                                lstMachineInfo = db.Query<TimeCheckInOut>(Query).ToList();
                                CreateInfoFileAndWrite("count is : " + lstMachineInfo.Count.ToString());

                            }
                        }
                        else
                        {
                            var Query = "select " + EmpCol + " as EmployeeCode," + MachinNoCol + " as MachineNumber," + InOutCol + " as InOut," + MyDateCol + " as MyDate,convert(varchar," + LogTimeCol + ", 8) as MyTime" +
                        " From " + TableName + " where " + MachinNoCol + "!=" + OvertimeMachineNo.ToString();
                            lstMachineInfo = db.Query<TimeCheckInOut>(Query).ToList();
                        }
                    }
                }
                if (IsUsePostAPI)
                    await PostAttendenceToApi(lstMachineInfo);
                else
                {
                    using (IDbConnection db = new SqlConnection(destinationConn))
                    {
                        // Existing destination keys from three months back are loaded once for the
                        // in-memory check.
                        var timePureDataCheckIns = db.Query<TimePureDataCheckInOut>("select EmployeeCode,MyDate,MyTime from dbo." + DisTableName + " where  MyDate>=@MyDate  ", new { MyDate = DateTime.Now.Date.AddMonths(-3) }).ToList();
                        foreach (var item in lstMachineInfo)
                        {
                            try
                            {
                                item.CHECKTIMEText = item.MyDate.Date.ToString("yyyy-MM-dd") + " " + item.MyTime;; ;
                                item.MDT = DateTime.Now;
                                int fingerFound = timePureDataCheckIns.Where(p => p.MyDate == item.MyDate && p.MyTime == item.MyTime && p.EmployeeCode == item.EmployeeCode).Count();
                                if (fingerFound == 0)
                                {
                                    // An info line is written before each insert attempt. Per-row
                                    // failures are logged, and the loop moves on to the next
                                    // record.
                                    CreateInfoFileAndWrite("Start Insert  : ");
                                    string sqlQuery = "INSERT INTO dbo." + DisTableName + "  (EmployeeCode ,CHECKTIMEText ,MyDate,MyTime,InOut,MachineNumber,MDT) VALUES(@EmployeeCode, @CHECKTIMEText, @MyDate,@MyTime,@InOut,@MachineNumber,@MDT)";
                                    var rowsAffected = db.Execute(sqlQuery, item);
                                }

                            }
                            catch (Exception exc)
                            {
                                CreateErrorFileAndWritError(exc, " In ProcessTransferAttendance List on Time:  ");

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CreateErrorFileAndWritError(ex, " In ProcessTransferAttendance on Time:  ");
            }
        }
        private async void ProcessTransferAttendancDynamicToday()
        {
            // While AttendanceType is 3, every MinuteNo minutes it reads today's rows with
            // direction 1 or 2 from two monthly source tables. Each table is named TableName plus
            // the year plus the two-digit month. Example: in month 12 of year Y, the second table
            // read is TableName, then Y+1, then 01.
            while (true)
            {
                if (AttendanceType == 3)
                {
                    try
                    {
                        lock (_lockObject)
                        {

                            // i = 0 is the current month and i = 1 the next month. A failure on
                            // one table is logged, and the other table is still read.
                            for (int i = 0; i < 2; i++)
                            {
                                try
                                {
                                    var PreDate = ClosingYearMonthForAttendance.AddMonths(i);

                                    var logData = new List<TimeCheckInOut>();
                                    using (IDbConnection db = new SqlConnection(sourceConn))
                                    {
                                        var Query = "select " + EmpCol + " as EmployeeCode," + MachinNoCol + " as MachineNumber," + InOutCol + " as InOut," + MyDateCol + " as MyDate," + LogTimeCol + " as MyTime" +
                                   " From " + TableName + PreDate.Year + PreDate.Month.ToString("00") + " where convert(date," + MyDateCol + ")=@mydate and " + InOutCol + " in(1,2)";
                                        logData = db.Query<TimeCheckInOut>(Query, new { mydate = DateTime.Now.Date }).ToList();
                                    }
                                    using (IDbConnection db = new SqlConnection(destinationConn))
                                    {
                                        foreach (var item in logData)
                                        {
                                            try
                                            {
                                                // MyDate arrives holding the full timestamp, so the
                                                // time and text are taken from it before the next
                                                // lines cut it to the date. Reversing the order
                                                // would store 00:00:00 for every punch.
                                                item.MyTime = item.MyDate.ToString("HH:mm:ss");
                                                item.CHECKTIMEText = item.MyDate.ToString("yyyy-MM-dd HH:mm:ss"); ;
                                                item.MDT = DateTime.Now;
                                                item.MyDate = item.MyDate.Date;
                                                // Source code 1 becomes "0" and every other code
                                                // becomes "1". The query returns only codes 1 and 2.
                                                if (item.InOut == "1")
                                                {
                                                    item.InOut = "0";
                                                }
                                                else
                                                {
                                                    item.InOut = "1";
                                                }
                                                // Existence check by employee, date and time in
                                                // dbo.DisTableName before inserting.
                                                var FingerCount = db.Query<int>("select EmployeeCode from dbo." + DisTableName + " where EmployeeCode=@EmployeeCode and MyDate=@MyDate and MyTime=@MyTime ",
                                                     new { EmployeeCode = item.EmployeeCode, MyDate = item.MyDate, MyTime = item.MyTime }).Count();
                                                if (FingerCount == 0)
                                                {
                                                    string sqlQuery = "INSERT INTO dbo." + DisTableName + "              (EmployeeCode ,CHECKTIMEText ,MyDate,MyTime,InOut,MachineNumber,MDT) VALUES(@EmployeeCode, @CHECKTIMEText, @MyDate,@MyTime,@InOut,@MachineNumber,@MDT)";
                                                    var rowsAffected = db.Execute(sqlQuery, item);
                                                }

                                            }
                                            catch (Exception exc)
                                            {
                                                CreateErrorFileAndWritError(exc, " In ProcessTransferMachineTransactionToday List on Time:  ");
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {

                                    CreateErrorFileAndWritError(ex, " In ProcessTransferAttendanceToday on Time:  ");
                                }
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        CreateErrorFileAndWritError(ex, " In ProcessTransferAttendanceToday on Time:  ");
                    }
                }
                await Task.Delay(new TimeSpan(0, Convert.ToInt32(ConfigurationManager.AppSettings["MinuteNo"].ToString()), 0));
            }
        }

        private async void ProcessTransferAttendancDynamic()
        {
            // Same as the today version, but reads every row with direction 1 or 2 from both
            // monthly tables, not only today's, and waits MinuteNo minutes per pass.
            while (true)
            {
                if (AttendanceType == 3)
                {
                    try
                    {
                        lock (_lockObject)
                        {
                            for (int i = 0; i < 2; i++)
                            {
                                try
                                {
                                    var PreDate = ClosingYearMonthForAttendance.AddMonths(i);

                                    var logData = new List<TimeCheckInOut>();
                                    using (IDbConnection db = new SqlConnection(sourceConn))
                                    {
                                        var Query = "select " + EmpCol + " as EmployeeCode," + MachinNoCol + " as MachineNumber," + InOutCol + " as InOut," + MyDateCol + " as MyDate," + LogTimeCol + " as MyTime" +
                                   " From " + TableName + PreDate.Year + PreDate.Month.ToString("00") + " where " + InOutCol + " in(1,2)";
                                        logData = db.Query<TimeCheckInOut>(Query, new { mydate = DateTime.Now.Date }).ToList();
                                    }
                                    using (IDbConnection db = new SqlConnection(destinationConn))
                                    {
                                        foreach (var item in logData)
                                        {
                                            try
                                            {
                                                // The time and text are derived before MyDate is
                                                // truncated, the same ordering rule as in the today
                                                // loop.
                                                item.MyTime = item.MyDate.ToString("HH:mm:ss");
                                                item.CHECKTIMEText = item.MyDate.ToString("yyyy-MM-dd HH:mm:ss");
                                                item.MDT = DateTime.Now;
                                                item.MyDate = item.MyDate.Date;
                                                if (item.InOut == "1")
                                                {
                                                    item.InOut = "0";
                                                }
                                                else
                                                {
                                                    item.InOut = "1";
                                                }
                                                var fingerFound = db.Query<int>("select EmployeeCode from dbo." + DisTableName + " where EmployeeCode=@EmployeeCode and MyDate=@MyDate and MyTime=@MyTime ",
                                                  new { EmployeeCode = item.EmployeeCode, MyDate = item.MyDate, MyTime = item.MyTime }).Count();
                                                if (fingerFound == 0)
                                                {
                                                    string sqlQuery = "INSERT INTO dbo." + DisTableName + "              (EmployeeCode ,CHECKTIMEText ,MyDate,MyTime,InOut,MachineNumber,MDT) VALUES(@EmployeeCode, @CHECKTIMEText, @MyDate,@MyTime,@InOut,@MachineNumber,@MDT)";
                                                    var rowsAffected = db.Execute(sqlQuery, item);
                                                }

                                            }
                                            catch (Exception exc)
                                            {
                                                CreateErrorFileAndWritError(exc, " In ProcessTransferMachineTransaction List on Time:  ");
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    CreateErrorFileAndWritError(ex, " In ProcessTransferAttendancDynamice on Time:  ");
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        CreateErrorFileAndWritError(ex, " In ProcessTransferAttendancDynamice on Time:  ");
                    }
                    CreateInfoFileAndWritePlay(2, "Next play for ProcessTransferAttendance on Time:  ", Convert.ToInt32(ConfigurationManager.AppSettings["HourNo"].ToString()));
                }
                await Task.Delay(new TimeSpan(0, Convert.ToInt32(ConfigurationManager.AppSettings["MinuteNo"].ToString()), 0));
            }
        }

        private async Task PostAttendenceToApi(List<TimeCheckInOut> lstMachineInfo)
        {
            // Sends the whole list, an empty one included, as one JSON POST to PostAPI plus
            // /api/ProcessAttendenceData, serialised with Newtonsoft. A status other than 200 or
            // 201 writes the response body to the error file. Exceptions are only printed to the
            // console, so callers never see a failure.
            try
            {
                var client = new RestClient(PostAPI + "/api/ProcessAttendenceData");
                client.AddHandler("application/json", () => NewtonsoftJsonSerializer.Default);
                var request = new RestRequest(Method.POST);
                List<TimeCheckInOut> lstMachineInfo_json = lstMachineInfo.ToList();
                request.RequestFormat = DataFormat.Json;
                request.JsonSerializer = NewtonsoftJsonSerializer.Default;
                request.AddJsonBody(lstMachineInfo_json);
                var response = await client.ExecuteTaskAsync(request);
                var content = response.Content;
                if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.Created)
                {
                    CreateErrorFileAndWritError(content);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Exception: {ex.Message}");
            }
        }
        public List<TimeCheckInOut> MatrixMachineData(DateTime fromDate, DateTime toDate)
        {
            // Builds GetAPI?action=get;id=4;date-range=FROM-TO;format=json, where both dates are
            // ddMMyyyy. It then sends a GET with Basic credentials and blocks on Result for the
            // response and body.
            var dateFormat = "ddMMyyyy";
            var fromDateStr = fromDate.ToString(dateFormat);
            var toDateStr = toDate.ToString(dateFormat);
            var requestURL = GetAPI + "?action=get;id=4;date-range=" + fromDateStr + "-" + toDateStr + ";format=json";
            List<MachineData> lstMachineData = new List<MachineData>();
            List<TimeCheckInOut> lstMachineInfo = new List<TimeCheckInOut>();


            using (var httpClient = new HttpClient())
            {
                var baseAddress = httpClient.BaseAddress = new Uri(requestURL);
                // Basic scheme: the base64 of the ASCII text username:password.
                var authCred = Convert.ToBase64String(Encoding.ASCII.GetBytes(GetAPIUsername + ":" + GetAPIPassword));
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", authCred);

                try
                {
                    var httpResponse = httpClient.GetAsync(baseAddress).Result;
                    // A non-success status returns the empty list without logging anything.
                    if (httpResponse.IsSuccessStatusCode)
                    {
                        var resultResponse = httpResponse.Content.ReadAsStringAsync().Result;
                        // The no-records reply is matched as text, ignoring case, before any JSON
                        // parsing is tried.
                        if (resultResponse.ToLower().Contains("no records found"))
                        {
                            return new List<TimeCheckInOut>();
                        }
                        var jsonObject = JsonConvert.DeserializeObject(resultResponse) as JObject;
                        // The records sit in the template-data array of the root object.
                        var machineDataToken = jsonObject.GetValue("template-data");
                        lstMachineData = machineDataToken.ToObject<List<MachineData>>();
                        // USERID must parse as an int and EventDateTime must match dd/MM/yyyy
                        // HH:mm:ss, or the parse throws. A time part of 08:05:30 gives MyTime
                        // "08:05:30", and MyDate becomes midnight of that day. EntryExitType and
                        // MasterControlID become the InOut and MachineNumber text.
                        lstMachineInfo = lstMachineData.Select(p => new TimeCheckInOut
                        {
                            EmployeeCode = int.Parse(p.USERID),
                            InOut = p.EntryExitType.ToString(),
                            MachineNumber = p.MasterControlID.ToString(),
                            MyDate = DateTime.ParseExact(p.EventDateTime, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture).Date,
                            MyTime = DateTime.ParseExact(p.EventDateTime, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture).ToString("HH:mm:ss")
                        }).ToList();

                    }

                }
                catch (Exception)
                {
                    // Errors are rethrown to the caller unchanged.
                    throw;
                }

                return lstMachineInfo;
            }


        }

        /// <summary>
        /// Releases the designer container before the base service cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the component container and sets the name the service runs under.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = "service1";
        }

    }
}
