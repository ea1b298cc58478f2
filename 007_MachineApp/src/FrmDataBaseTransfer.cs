/*
 * Copies attendance records from a source SQL Server table into a destination table on a timer,
 * and shows progress in two grids. The timer starts a BackgroundWorker whose DoWork runs one of
 * two sync passes for each connection row. A full pass covers the last
 * MonthsCountTransactionBefore months and runs on configured days and hours; a today-only pass
 * runs the rest of the time. Each pass probes both servers, reads source rows with Dapper using
 * column names taken from appSettings, optionally shifts times from UTC into a configured zone,
 * and inserts into the destination, treating primary-key violations as rows already copied. Worker
 * code touches controls only through RunOnUiThread and SetDataGridViewDataSource, and the timer is
 * off while a pass runs and turned back on when the worker completes.
 */
using Dapper;
using MachineApp.Helper;
using MachineApp.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace MachineApp
{
    public partial class FrmDataBaseTransfer : Form
    {

        /// <summary>
        /// Signature SetDataGridViewDataSource uses to re-invoke itself on the UI thread when it is
        /// called from the worker.
        /// </summary>
        private delegate void SetDataGridViewDataSourceCallback(DataGridView dgv, object data);
        /// <summary>
        /// Bound to the connection grid on Load, so each element becomes one grid row;
        /// TransferMachineData fills it with exactly one model.
        /// </summary>
        public List<TransferMachineDataModel> TransferMachineDataList { get; set; }

        /// <summary>
        /// With the single-element list from TransferMachineData, this and dataBaseSourceDataModel
        /// return the same instance; on an empty list both are null.
        /// </summary>
        public TransferMachineDataModel dataBaseDataModel => TransferMachineDataList.FirstOrDefault();
        public TransferMachineDataModel dataBaseSourceDataModel => TransferMachineDataList.LastOrDefault();
        /// <summary>
        /// When non-null, DoWork syncs this row before the next grid row and then sets it back to
        /// null, so it is processed once per run.
        /// </summary>
        public DataGridViewRow SyncNowMachineRow { get; set; }

        /// <summary>
        /// Converts the row each time the property is read, so the result follows the row's current
        /// cell values.
        /// </summary>
        public TransferMachineDataModel SyncNowMachine => SyncNowMachineRow.ToTransferMachineDataModel();


        public int MinutesCountToSync
        {

            // A missing, empty or non-numeric MinutesCountToSync setting falls back to 1 minute;
            // the timer Tick multiplies this into milliseconds.
            get
            {
                int minutesCountToSync;
                if (!int.TryParse(ConfigurationManager.AppSettings["MinutesCountToSync"], out minutesCountToSync))
                    minutesCountToSync = 1;
                return minutesCountToSync;
            }
        }



        public static List<int> WorkOnDay
        {

            // Parses the comma-separated WorkOnDay setting into day-of-month numbers, which DoWork
            // compares with DateTime.Now.Day (1 to 31).
            get
            {
                List<int> WorkOnDayNumber = new List<int>();
                // A missing key makes Split fail on null, and any entry that is not an integer
                // makes Convert.ToInt32 throw; DoWork's catch logs either case and that run syncs
                // nothing.
                int lenOfworkOnDayNumbers = ConfigurationManager.AppSettings["WorkOnDay"].Split(',').Length;
                // The setting is read and split again on every iteration; "1, 15" works because
                // Convert.ToInt32 accepts the surrounding spaces.
                for (int i = 0; i < lenOfworkOnDayNumbers; i++)
                    WorkOnDayNumber.Add(Convert.ToInt32(ConfigurationManager.AppSettings["WorkOnDay"].Split(',')[i]));
                return WorkOnDayNumber;
            }
        }

        public static List<int> WorkAtHour
        {

            // Parses WorkAtHour into hours of the day (0 to 23) under the same rules as WorkOnDay;
            // with WorkOnDay "1,15" and WorkAtHour "2", the full sync runs only between 02:00 and
            // 02:59 on the 1st and 15th.
            get
            {
                List<int> atHour = new List<int>();
                int lenOfworkAtHourNumbers = ConfigurationManager.AppSettings["WorkAtHour"].Split(',').Length;
                for (int i = 0; i < lenOfworkAtHourNumbers; i++)
                    atHour.Add(Convert.ToInt32(ConfigurationManager.AppSettings["WorkAtHour"].Split(',')[i]));
                return atHour;
            }
        }



        public static int MonthsCountTransactionBefore
        {

            // Number of months the full sync reaches back; a missing or non-numeric value falls
            // back to 1. Both the source query and getDataFromDataBase use it.
            get
            {
                int MonthsCountTransactionBefore;
                if (!int.TryParse(ConfigurationManager.AppSettings["MonthsCountTransactionBefore"], out MonthsCountTransactionBefore))
                    MonthsCountTransactionBefore = 1;
                return MonthsCountTransactionBefore;
            }
        }



        /// <summary>
        /// Joined with " Standard Time" to form the Windows time-zone id passed to
        /// FindSystemTimeZoneById.
        /// </summary>
        static readonly string TimeZoneCountry = ConfigurationManager.AppSettings["TimeZoneCountry"];
        /// <summary>
        /// Switches on the UTC-to-zone conversion before insert; the setting must be "true" or
        /// "false" in any case, or bool.Parse throws while the static fields initialize and the
        /// form cannot be created.
        /// </summary>
        static readonly bool DaylightSavingTime = bool.Parse(ConfigurationManager.AppSettings["DaylightSavingTime"]);

        // user db credentials
        public static string UserIdDataBase
        {
            // Login for the destination connection; it is a fixed value in code, not an
            // appSettings entry.
            get
            {
                //fixed data base userid and password
                string UserIdDataBase = "<db-user-id>";
                return UserIdDataBase;
            }
        }
        /// <summary>
        /// Password half of the fixed destination login used in destinationConn.
        /// </summary>
        public static string PasswordDataBase
        {
            get
            {
                string PasswordDataBase = "<db-password>";

                return PasswordDataBase;
            }
        }
        /// <summary>
        /// Destination server name from appSettings; used for destinationConn and shown in the
        /// grid's ServerName column.
        /// </summary>
        public static string ServerNameTransfer
        {
            get
            {
                return ConfigurationManager.AppSettings["ServerName"];
            }
        }
        /// <summary>
        /// Destination database name; also matched against the grid's DatabaseName cell in
        /// ProgressChanged.
        /// </summary>
        public static string DatabaseNameTransfer
        {
            get
            {
                return ConfigurationManager.AppSettings["DatabaseName"];
            }
        }


        /// <summary> machine tables name </summary>
        public static string DisTableName
        {
            // Destination table for inserts, counts and getDataFromDataBase; falls back to
            // TimeCheckInOutPureData when the key is absent. An empty value still replaces the
            // fallback, because only null is tested.
            get
            {
                string DisTableName = "TimeCheckInOutPureData";
                if (ConfigurationManager.AppSettings["DisTableName"] != null)
                    DisTableName = ConfigurationManager.AppSettings["DisTableName"];
                return DisTableName;
            }
        }
        /// <summary>
        /// Source table read by both sync passes; falls back to SSTData only when the key is
        /// absent.
        /// </summary>
        public string TableName
        {
            get
            {
                string TableName = "SSTData";
                if (ConfigurationManager.AppSettings["TableName"] != null)
                    TableName = ConfigurationManager.AppSettings["TableName"];
                return TableName;
            }
        }
        // user source db credentials
        public static string UserIdSource
        {
            // Login for the source connection; it is a fixed value in code, not an appSettings
            // entry.
            get
            {
                //fixed data base userid and password
                string UserIdSource = "<db-user-id>";
                return UserIdSource;
            }
        }
        /// <summary>
        /// Password half of the fixed source login used in sourceConn.
        /// </summary>
        public static string PasswordSource
        {
            get
            {
                string PasswordSource = "<db-password>";
                return PasswordSource;
            }
        }

        /// <summary>
        /// Source server name from appSettings; used for sourceConn and shown in the
        /// ServerNameSource column.
        /// </summary>
        public static string SourceServerName
        {
            get
            {
                return ConfigurationManager.AppSettings["SourceServerName"];
            }
        }
        /// <summary>
        /// Source database name from appSettings; used for sourceConn and shown in the
        /// DatabaseNameSource column.
        /// </summary>
        public static string SourceDatabaseName
        {
            get
            {
                return ConfigurationManager.AppSettings["SourceDatabaseName"];
            }
        }

        /// <summary>
        /// Built once when the type initializes, from the static properties above, so changes to
        /// appSettings after startup are not seen. Connection Timeout is in seconds, so an
        /// unreachable server can hold CheckConnection for a long time.
        /// </summary>
        private static readonly string destinationConn = @"data source=" + ServerNameTransfer + ";initial catalog=" + DatabaseNameTransfer
          + ";persist security info=True;user id=" + UserIdDataBase + ";password=" + PasswordDataBase + @""
          + ";Connection Timeout=5600; MultipleActiveResultSets=True;App=EntityFramework;";
        /// <summary>
        /// Same layout as destinationConn, built from the source settings and the fixed source
        /// login.
        /// </summary>
        private static readonly string sourceConn = @"data source=" + SourceServerName + ";initial catalog=" + SourceDatabaseName
       + ";persist security info=True;user id=" + UserIdSource + ";password=" + PasswordSource + @""
        + ";Connection Timeout=5600; MultipleActiveResultSets=True;App=EntityFramework;";

        /// <summary>
        /// Source column names from appSettings are spliced into the SELECT text as given, then
        /// aliased to the model's property names so Dapper can map them; a missing key leaves an
        /// empty name and the query fails.
        /// </summary>
        public string EmpCol
        {
            get
            {
                string EmpCol = ConfigurationManager.AppSettings["EmpCol"];
                return EmpCol;
            }
        }
        public string MachinNoCol
        {
            get
            {
                string MachinNoCol = ConfigurationManager.AppSettings["MachinNoCol"];
                return MachinNoCol;
            }
        }

        public string MyDateCol
        {
            get
            {
                string MyDateCol = ConfigurationManager.AppSettings["MyDateCol"];
                return MyDateCol;
            }
        }
        public string SuredateCol
        {
            get
            {
                string SuredateCol = ConfigurationManager.AppSettings["SuredateCol"];
                return SuredateCol;
            }
        }
        public string LogTimeCol
        {
            get
            {
                string LogTimeCol = ConfigurationManager.AppSettings["LogTimeCol"];
                return LogTimeCol;
            }
        }
        /// <summary>
        /// An auto-property that nothing in this class reads from config; it stays null unless set.
        /// </summary>
        public string LogDynamicTimeCol { get; set; }
        public string InOutCol
        {
            get
            {
                string InOutCol = ConfigurationManager.AppSettings["InOutCol"];
                return InOutCol;
            }
        }

        //MachineNumber
        public int OvertimeMachineNo
        {
            // Falls back to 4 when OvertimeMachineNo is missing or non-numeric.
            get
            {
                int OvertimeMachineNo;
                if (!int.TryParse(ConfigurationManager.AppSettings["OvertimeMachineNo"], out OvertimeMachineNo))
                    OvertimeMachineNo = 4;
                return OvertimeMachineNo;
            }
        }


        /// <summary>
        /// Order matters: InitializeComponent must create the grids and timer before they are
        /// configured, and the list is built before Load binds it.
        /// </summary>
        public FrmDataBaseTransfer()
        {
            InitializeComponent();

            // Turning off auto-generation keeps only the designer columns, which bind by
            // DataPropertyName to the model properties.
            GridViewDataBaseTransfer.AutoGenerateColumns = false;
            DataBaseGridViewRow.AutoGenerateColumns = false;
            TransferMachineDataList = TransferMachineData();
            // The designer interval is 10000 ms, so the first sync starts about 10 seconds after
            // construction; Tick then resets the interval.
            tmrDataBaseTransfer_sync.Enabled = true;
        }

        private void FrmDataBaseTransfer_Load(object sender, EventArgs e)
        {
            try
            {

                // Binding creates one grid row per list element, and DoWork iterates those rows;
                // any exception is written to the error file instead of stopping the form.
                DataBaseGridViewRow.DataSource = TransferMachineDataList;
            }
            catch (Exception ex)
            {
                DeviceHelper.CreateErrorFileAndWritError(ex, " FrmDataBaseTransfer_Load:  ");
            }
        }

        /// <summary>
        /// Runs on the worker thread. It turns the timer off so no new run starts while this one
        /// works, and RunWorkerCompleted turns it back on.
        /// </summary>
        private void bakWorker_DataBaseTransfer_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                tmrDataBaseTransfer_sync.Enabled = false;
                // Both the day-of-month and the hour must match the configured lists to pick the
                // full pass; otherwise only today's source rows are copied.
                if (WorkOnDay.Contains(DateTime.Now.Day) && WorkAtHour.Contains(DateTime.Now.Hour))
                {
                    foreach (DataGridViewRow machineDataRow in DataBaseGridViewRow.Rows)
                    {
                        if (SyncNowMachineRow != null)
                        {
                            // SyncProcessTransferAttendance is async but contains no await, so it
                            // runs to completion here before the loop moves on.
                            SyncProcessTransferAttendance(bakWorker_DataBaseTransfer, SyncNowMachineRow);
                            // e.Result ends up holding the last grid row processed;
                            // RunWorkerCompleted reads it back.
                            e.Result = machineDataRow;
                            SyncNowMachineRow = null;
                        }
                        // Every grid row is synced on every run, whether or not the priority row
                        // above was handled first.
                        SyncProcessTransferAttendance(bakWorker_DataBaseTransfer, machineDataRow);
                        e.Result = machineDataRow;
                    }
                }
                else
                {
                    foreach (DataGridViewRow machineDataRow in DataBaseGridViewRow.Rows)
                    {
                        if (SyncNowMachineRow != null)
                        {
                            SyncProcessTransferAttendanceToday(bakWorker_DataBaseTransfer, SyncNowMachineRow);
                            e.Result = machineDataRow;
                            SyncNowMachineRow = null;
                        }
                        SyncProcessTransferAttendanceToday(bakWorker_DataBaseTransfer, machineDataRow);
                        e.Result = machineDataRow;
                    }
                }
            }
            catch (Exception ex)
            {
                // Catching here means RunWorkerCompleted always sees a normal completion, so the
                // timer is re-enabled even after a failure.
                DeviceHelper.CreateErrorFileAndWritError(ex, " bakWorker_DataBaseTransfer_DoWork:  ");
            }
        }

        /// <summary>
        /// Marshalled to the UI thread by BackgroundWorker; it expects a DataGridViewRow as
        /// UserState and copies the new LastSync time into the model whose DatabaseName matches the
        /// row.
        /// </summary>
        private void bakWorker_DataBaseTransfer_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            DataGridViewRow row = e.UserState as DataGridViewRow;
            row.Cells["LastSync"].Value = DateTime.Now;
            TransferMachineDataList.FirstOrDefault(p => p.DatabaseName == row.Cells["DatabaseName"].Value.ToString()).LastSync = (DateTime)row.Cells["LastSync"].Value;
        }

        private void bakWorker_DataBaseTransfer_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                DataGridViewRow machineDataRow = e.Result as DataGridViewRow;
                // Runs on the UI thread after DoWork returns and restarts the timer, whose
                // interval was already set by the last Tick.
                tmrDataBaseTransfer_sync.Enabled = true;
            }
            catch (Exception ex)
            {
                DeviceHelper.CreateErrorFileAndWritError(ex, " bgw_sync_RunWorkerCompleted:  ");
            }
        }

        private void tmrDataBaseTransfer_sync_Tick(object sender, EventArgs e)
        {
            try
            {
                // IsBusy prevents overlapping runs when a sync lasts longer than the interval, and
                // an empty grid skips the run.
                if (DataBaseGridViewRow.Rows.Count > 0 && !bakWorker_DataBaseTransfer.IsBusy)
                    bakWorker_DataBaseTransfer.RunWorkerAsync(TransferMachineDataList);
                // Converts minutes to milliseconds, e.g. 5 becomes 300000; this takes effect from
                // the next tick.
                tmrDataBaseTransfer_sync.Interval = MinutesCountToSync * 60 * 1000;

            }
            catch (Exception ex)
            {
                DeviceHelper.CreateErrorFileAndWritError(ex, " tmr_sync_Tick:  ");
            }
        }

        /// <summary>
        /// Copies only records whose source date equals today. Because there is no pre-check
        /// against the destination, every run re-sends all of today's rows, and rows already copied
        /// are rejected by the destination primary key and ignored below.
        /// </summary>
        private void SyncProcessTransferAttendanceToday(BackgroundWorker backgroundWorker, DataGridViewRow machineDataRow)
        {

            // Both probes open a real connection and return false on any exception, so they never
            // throw; they run before the try block.
            bool isSourceConnectionValid = CheckConnection(sourceConn);
            bool isDestinationConnectionValid = CheckConnection(destinationConn);
            // Collects counts and the list of rows actually inserted during this call; it is new
            // on every call.
            TimePureDataTransferResult machineDataResult = new TimePureDataTransferResult();
            List<TimePureDataTransferModel> lstMachineInfo = new List<TimePureDataTransferModel>();
            // These locals shadow the class properties of the same names and, with the
            // single-element list, refer to one shared model.
            var dataBaseDataModel = TransferMachineDataList.FirstOrDefault();
            var dataBaseSourceDataModel = TransferMachineDataList.LastOrDefault();
            try
            {
                #region ping connection servers

                // Source unreachable: Color.Red has no fixed text in SetStatusLabelText, so the
                // cell shows the model's own Status, and nothing else is attempted.
                if (!isSourceConnectionValid)
                {
                    dataBaseSourceDataModel.IsDeviceConnectedSource = false;
                    RunOnUiThread(() =>
                    {
                        machineDataRow.Cells["StatusTextSource"].Value = SetStatusLabelText(Color.Red, dataBaseSourceDataModel);
                        machineDataRow.Cells["ServerNameSource"].Value = dataBaseSourceDataModel.ServerNameSource;
                        machineDataRow.Cells["DatabaseNameSource"].Value = dataBaseSourceDataModel.DatabaseNameSource;
                        machineDataRow.DefaultCellStyle.BackColor = Color.Red;
                    });
                    return; // Return early if the source server is not reachable
                }

                dataBaseSourceDataModel.IsDeviceConnectedSource = true;
                // Color.Yellow maps to "Syncing today ....." in SetStatusLabelText and marks this
                // pass as the today-only one.
                RunOnUiThread(() =>
                {
                    machineDataRow.Cells["StatusTextSource"].Value = SetStatusLabelText(Color.Yellow, dataBaseSourceDataModel);
                    machineDataRow.Cells["ServerNameSource"].Value = dataBaseSourceDataModel.ServerNameSource;
                    machineDataRow.Cells["DatabaseNameSource"].Value = dataBaseSourceDataModel.DatabaseNameSource;
                    machineDataRow.DefaultCellStyle.BackColor = Color.Yellow;
                });


                // Destination unreachable: the row turns red and the pass stops before any source
                // read.
                if (!isDestinationConnectionValid)
                {
                    dataBaseDataModel.IsDeviceConnected = false;
                    RunOnUiThread(() =>
                    {
                        machineDataRow.Cells["StatusText"].Value = SetStatusLabelText(Color.Red, dataBaseDataModel);
                        // Destination name cells are filled from the source-side model, which is
                        // the same object when the list has one element.
                        machineDataRow.Cells["ServerName"].Value = dataBaseSourceDataModel.ServerName;
                        machineDataRow.Cells["DatabaseName"].Value = dataBaseSourceDataModel.DatabaseName;
                        machineDataRow.DefaultCellStyle.BackColor = Color.Red;
                    });
                    return; // Return early if the destination server is not reachable
                }

                dataBaseDataModel.IsDeviceConnected = true;
                RunOnUiThread(() =>
                {
                    machineDataRow.Cells["StatusText"].Value = SetStatusLabelText(Color.Yellow, dataBaseDataModel);
                    machineDataRow.Cells["ServerName"].Value = dataBaseSourceDataModel.ServerName;
                    machineDataRow.Cells["DatabaseName"].Value = dataBaseSourceDataModel.DatabaseName;
                    machineDataRow.DefaultCellStyle.BackColor = Color.Yellow;
                });

                #endregion

                // Always true here, since both failure cases returned above.
                if (isSourceConnectionValid && isDestinationConnectionValid)
                {
                    try
                    {
                        #region fetching data from source for imported today from device
                        // Date.Date drops the time part, so @mydate matches rows whose date column
                        // holds today at midnight.
                        var Date = DateTime.Now.Date;
                        using (SqlConnection conn = new SqlConnection(sourceConn))
                        {
                            // A count over the whole source table, not only today's rows; it is
                            // stored in the result but not shown by this method.
                            var querytotalTransactionSourceCount = "select COUNT(*) From " + TableName
                                + " WHERE " + MyDateCol + " IS NOT NULL";

                            var totalTransactionSourceCount = conn.ExecuteScalar<int>(querytotalTransactionSourceCount);
                            machineDataResult.TotalTransactionSourceCount = totalTransactionSourceCount;

                            // fetch all transaction for today only 
                            var query = "select " + EmpCol + " as EmployeeCode," + MachinNoCol + " as MachineNumber,"
                                + InOutCol + " as InOut," + MyDateCol + " as MyDate," + LogTimeCol + " as MyTime From " + TableName
                                + " where " + MyDateCol + "=@mydate";


                            // Dapper maps the aliased columns by name; no column is aliased
                            // CHECKTIMEText, so that insert parameter takes whatever the model
                            // itself provides.
                            lstMachineInfo = conn.Query<TimePureDataTransferModel>(query, new { mydate = Date }).ToList();
                            // Stays at its default when today has no source rows.
                            if (lstMachineInfo.Any())
                                machineDataResult.TotalTransactionTodaySourceCount = lstMachineInfo.Count();

                            RunOnUiThread(() => machineDataRow.Cells["StatusTextSource"].Value = SetStatusLabelText(Color.GreenYellow, dataBaseDataModel));

                            #endregion
                        }

                    }
                    catch (Exception ex)
                    {
                        // A failed source read is only logged; lstMachineInfo stays empty, so the
                        // insert loop does nothing, yet the row is still marked Synced below.
                        DeviceHelper.CreateErrorFileAndWritError(ex, " Process Transfer Attendance Today Source:  ");
                    }

                    #region inserting into destination db

                    using (SqlConnection db = new SqlConnection(destinationConn))
                    {

                        var Datenow = DateTime.Now.Date;
                        // The destination column name MyDate is fixed here, unlike the
                        // configurable source column names.
                        var querytotalTransactionCount = "select COUNT(*)   From " + DisTableName
                               + " WHERE MyDate  IS NOT NULL";

                        machineDataResult.TotalTransactionCount = db.ExecuteScalar<int>(querytotalTransactionCount);
                        RunOnUiThread(() => machineDataRow.Cells["StatusText"].Value = SetStatusLabelText(Color.Yellow, dataBaseDataModel));

                        // Each record is inserted on its own, so one rejected duplicate does not
                        // stop the others.
                        foreach (var Info in lstMachineInfo)
                        {
                            try
                            {
                                if (DaylightSavingTime)
                                {

                                    // FindSystemTimeZoneById throws for an unknown id; that is not
                                    // a SqlException, so it ends the whole method through the
                                    // outer catch, as does a bad MyTime in TimeSpan.Parse.
                                    TimeZoneInfo egyptTimeZone = TimeZoneInfo.FindSystemTimeZoneById(TimeZoneCountry + " Standard Time");

                                    if (Info.MyDate.HasValue && !string.IsNullOrEmpty(Info.MyTime))
                                    {
                                        // Combine MyDate and MyTime to create a DateTime object in UTC
                                        DateTime baseTime = Info.MyDate.Value.Date + TimeSpan.Parse(Info.MyTime);
                                        // The ToString/TryParse round trip uses the current
                                        // culture and yields a DateTime of Unspecified kind, which
                                        // ConvertTimeFromUtc treats as UTC.
                                        string utcDateTimeString = baseTime.ToString();
                                        if (DateTime.TryParse(utcDateTimeString, out DateTime utcDateTime))
                                        {
                                            // Convert to the configured time zone
                                            DateTime localEgyptTime = TimeZoneInfo.ConvertTimeFromUtc(utcDateTime, egyptTimeZone);

                                            // Update the object with the converted values
                                            Info.MyDate = localEgyptTime.Date;
                                            // For a zone at UTC+2, MyTime "23:00:00" becomes
                                            // "01:00:00" and MyDate moves to the next day; the
                                            // escaped colons are needed in a TimeSpan custom
                                            // format.
                                            Info.MyTime = localEgyptTime.TimeOfDay.ToString(@"hh\:mm\:ss");
                                        }
                                    }
                                }
                                // MDT is set by the server's GETDATE() in this pass, not taken
                                // from the model.
                                var sqlQuery = @"INSERT INTO dbo." + DisTableName
                                    + "  (EmployeeCode ,CHECKTIMEText ,MyDate,MyTime,InOut,MachineNumber,MDT) " +
                                    "VALUES(@EmployeeCode, @CHECKTIMEText, @MyDate,@MyTime,@InOut,@MachineNumber,GETDATE())";


                                int rowsAffected = db.Execute(sqlQuery, Info);

                                #region update machine data result

                                // Only a successful single-row insert counts as new; the count is
                                // pushed to the NewAddRow cell as it rises.
                                if (rowsAffected == 1)
                                {
                                    machineDataResult.TotalTransactionTodayCount++;
                                    RunOnUiThread(() => machineDataRow.Cells["NewAddRow"].Value = machineDataResult.TotalTransactionTodayCount);
                                    machineDataResult.MachineInfos.Add(Info);
                                    #endregion
                                }

                            }
                            catch (SqlException exception)
                            {
                                // Error 2627 is a unique or primary-key violation, meaning the
                                // record is already there; it is skipped silently, as is any
                                // message naming that primary key. Other SQL errors are logged and
                                // the loop continues.
                                if (exception.Number == 2627)
                                {
                                    // Violation of PRIMARY KEY constraint. that mean there is maltiple records of the
                                    // same employee , log time, device
                                }
                                else if (exception.Message.Contains("'PK_TimeCheckInOutPureData'"))
                                {
                                }
                                else
                                    DeviceHelper.CreateErrorFileAndWritError(exception, " SyncProcessTransferAttendanceToday:  ");
                            }
                        }
                    }

                    #endregion

                    #region update Last Sync Time
                    if (machineDataResult != null)
                    {
                        // Always runs, because machineDataResult is created at the top and never
                        // set to null.
                        RunOnUiThread(() => machineDataRow.Cells["NewAddRow"].Value = machineDataResult.TotalTransactionTodayCount);

                        // Switches the list to only the rows inserted in this call, newest date
                        // first; if the source had no rows for today, the list stays empty.
                        if (lstMachineInfo.Count() > 0)
                            lstMachineInfo = machineDataResult.MachineInfos.OrderByDescending(info => info.MyDate).ToList();
                    }

                    // Marks the row Synced in green-yellow even when no rows were inserted or the
                    // source read failed.
                    RunOnUiThread(() =>
                    {
                        machineDataRow.Cells["LastSync"].Value = DateTime.Now;
                        machineDataRow.Cells["StatusText"].Value = SetStatusLabelText(Color.GreenYellow, dataBaseDataModel);
                        machineDataRow.DefaultCellStyle.BackColor = Color.GreenYellow;
                    });
                    #endregion

                    // When nothing was inserted, the list is empty and the detail grid keeps what
                    // it showed before.
                    if (machineDataResult != null)
                        if (lstMachineInfo.Count() > 0)
                            SetDataGridViewDataSource(GridViewDataBaseTransfer, lstMachineInfo);
                }
            }
            catch (Exception ex)
            {
                // Catches anything not handled above, including time-zone and time-parsing
                // failures, so DoWork moves on to the next grid row.
                DeviceHelper.CreateErrorFileAndWritError(ex, " SyncProcessTransferAttendanceToday:  ");
            }
        }
        /// <summary>
        /// Full pass over the configured month window. Unlike the today pass, it first removes
        /// records already in the destination, by employee and check time, and inserts only the
        /// rest, with MDT taken from the record.
        /// </summary>
        private async Task SyncProcessTransferAttendance(BackgroundWorker backgroundWorker, DataGridViewRow machineDataRow)
        {
            bool isSourceConnectionValid = CheckConnection(sourceConn);
            bool isDestinationConnectionValid = CheckConnection(destinationConn);
            TimePureDataTransferResult machineDataResult = new TimePureDataTransferResult();
            List<TimePureDataTransferModel> lstMachineInfo = new List<TimePureDataTransferModel>();
            List<TimePureDataTransferModel> timeCheckInOutPureData = new List<TimePureDataTransferModel>();
            var dataBaseDataModel = TransferMachineDataList.FirstOrDefault();
            var dataBaseSourceDataModel = TransferMachineDataList.LastOrDefault();
            try
            {
                #region ping connection servers
                // Same probe and early return as the today pass; Color.YellowGreen below maps to
                // "Syncing all .....".
                if (!isSourceConnectionValid)
                {
                    dataBaseSourceDataModel.IsDeviceConnectedSource = false;
                    RunOnUiThread(() =>
                    {
                        machineDataRow.Cells["StatusTextSource"].Value = SetStatusLabelText(Color.Red, dataBaseSourceDataModel);
                        machineDataRow.Cells["ServerNameSource"].Value = dataBaseSourceDataModel.ServerNameSource;
                        machineDataRow.Cells["DatabaseNameSource"].Value = dataBaseSourceDataModel.DatabaseNameSource;
                        machineDataRow.DefaultCellStyle.BackColor = Color.Red;
                    });
                    return; // Return early if the source server is not reachable
                }

                dataBaseSourceDataModel.IsDeviceConnectedSource = true;
                RunOnUiThread(() =>
                {
                    machineDataRow.Cells["StatusTextSource"].Value = SetStatusLabelText(Color.YellowGreen, dataBaseSourceDataModel);
                    machineDataRow.Cells["ServerNameSource"].Value = dataBaseSourceDataModel.ServerNameSource;
                    machineDataRow.Cells["DatabaseNameSource"].Value = dataBaseSourceDataModel.DatabaseNameSource;
                    machineDataRow.DefaultCellStyle.BackColor = Color.YellowGreen;
                });


                if (!isDestinationConnectionValid)
                {
                    dataBaseDataModel.IsDeviceConnected = false;
                    RunOnUiThread(() =>
                    {
                        machineDataRow.Cells["StatusText"].Value = SetStatusLabelText(Color.Red, dataBaseDataModel);
                        machineDataRow.Cells["ServerName"].Value = dataBaseSourceDataModel.ServerName;
                        machineDataRow.Cells["DatabaseName"].Value = dataBaseSourceDataModel.DatabaseName;
                        machineDataRow.DefaultCellStyle.BackColor = Color.Red;
                    });
                    return; // Return early if the destination server is not reachable
                }

                dataBaseDataModel.IsDeviceConnected = true;
                RunOnUiThread(() =>
                {
                    machineDataRow.Cells["StatusText"].Value = SetStatusLabelText(Color.YellowGreen, dataBaseDataModel);
                    machineDataRow.Cells["ServerName"].Value = dataBaseSourceDataModel.ServerName;
                    machineDataRow.Cells["DatabaseName"].Value = dataBaseSourceDataModel.DatabaseName;
                    machineDataRow.DefaultCellStyle.BackColor = Color.YellowGreen;
                });

                #endregion

                if (isSourceConnectionValid && isDestinationConnectionValid)
                {
                    try
                    {
                        #region fetching data from source since the configured months
                        // Reaches back whole months to midnight: with MonthsCountTransactionBefore
                        // 3, rows dated from the same day three months ago up to now are read.
                        var Date = DateTime.Today;
                        Date = Date.AddMonths(-MonthsCountTransactionBefore);
                        Date = Date.Date;
                        using (SqlConnection conn = new SqlConnection(sourceConn))
                        {
                            RunOnUiThread(() => machineDataRow.Cells["StatusText"].Value = SetStatusLabelText(Color.YellowGreen, dataBaseDataModel));
                            var querytotalTransactionSourceCount = "select COUNT(*) From " + TableName
                                + " WHERE " + MyDateCol + " IS NOT NULL";

                            var totalTransactionSourceCount = conn.ExecuteScalar<int>(querytotalTransactionSourceCount);
                            machineDataResult.TotalTransactionSourceCount = totalTransactionSourceCount;

                            // Same column mapping as the today pass, but with >= to take the whole
                            // window.
                            var query = "select " + EmpCol + " as EmployeeCode," + MachinNoCol + " as MachineNumber,"
                                + InOutCol + " as InOut," + MyDateCol + " as MyDate," + LogTimeCol + " as MyTime From " + TableName
                                + " where " + MyDateCol + ">= @mydate";


                            lstMachineInfo = conn.Query<TimePureDataTransferModel>(query, new { mydate = Date }).ToList();
                            if (lstMachineInfo.Any())
                                machineDataResult.TotalTransactionTodaySourceCount = lstMachineInfo.Count();
                        }

                        RunOnUiThread(() => machineDataRow.Cells["StatusTextSource"].Value = SetStatusLabelText(Color.GreenYellow, dataBaseDataModel));

                        #endregion

                    }
                    catch (Exception ex)
                    {
                        // A failed read leaves lstMachineInfo empty, so no differences are found
                        // and nothing is inserted.
                        DeviceHelper.CreateErrorFileAndWritError(ex, " Process Transfer Attendance Today Source:  ");
                    }

                    #region inserting into destination db + Optimize
                    // Holds source records with no match already in the destination; these are the
                    // only ones inserted.
                    List<TimePureDataTransferModel> differences;
                    using (SqlConnection db = new SqlConnection(destinationConn))
                    {

                        var Datenow = DateTime.Now.Date;
                        var querytotalTransactionCount = "select COUNT(*)   From " + DisTableName
                               + " WHERE MyDate  IS NOT NULL";

                        machineDataResult.TotalTransactionCount = db.ExecuteScalar<int>(querytotalTransactionCount);
                        RunOnUiThread(() => machineDataRow.Cells["StatusText"].Value = SetStatusLabelText(Color.YellowGreen, dataBaseDataModel));
                        // Reads the destination rows for the same month window in one query, so
                        // the comparison below runs in memory.
                        timeCheckInOutPureData = getDataFromDataBase();

                        // Compares every source record with every destination row, so the work
                        // grows with the product of the two counts. A match needs an equal
                        // EmployeeCode and a CHECKTIMEText that is equal after trimming, ignoring
                        // case; two null check times also count as a match.
                        differences = lstMachineInfo
                        .Where(machineInfo =>
                        {
                            var machineCheckTimeText = machineInfo.CHECKTIMEText?.Trim();
                            return !timeCheckInOutPureData.Any(timeCheckIn =>
                                machineInfo.EmployeeCode == timeCheckIn.EmployeeCode &&
                                machineCheckTimeText?.ToLower() == timeCheckIn.CHECKTIMEText?.Trim().ToLower());
                        })
                        .ToList();

                        // Conversion happens after the filter, so the filter compares stored
                        // CHECKTIMEText values, which the conversion never changes.
                        foreach (var item in differences)
                        {
                            try
                            {
                                if (DaylightSavingTime)
                                {
                                    // Same UTC-to-zone conversion as the today pass; a lookup or
                                    // parse failure here also leaves through the outer catch and
                                    // skips the remaining records.
                                    TimeZoneInfo egyptTimeZone = TimeZoneInfo.FindSystemTimeZoneById(TimeZoneCountry + " Standard Time");

                                    if (item.MyDate.HasValue && !string.IsNullOrEmpty(item.MyTime))
                                    {
                                        DateTime baseTime = item.MyDate.Value.Date + TimeSpan.Parse(item.MyTime);
                                        string utcDateTimeString = baseTime.ToString();
                                        if (DateTime.TryParse(utcDateTimeString, out DateTime utcDateTime))
                                        {
                                            DateTime localEgyptTime = TimeZoneInfo.ConvertTimeFromUtc(utcDateTime, egyptTimeZone);
                                            item.MyDate = localEgyptTime.Date;
                                            item.MyTime = localEgyptTime.TimeOfDay.ToString(@"hh\:mm\:ss");
                                        }
                                    }
                                }

                                // Unlike the today pass, MDT comes from the record's own MDT value
                                // instead of GETDATE().
                                var sqlQuery = @"INSERT INTO dbo." + DisTableName
                                    + "  (EmployeeCode ,CHECKTIMEText ,MyDate,MyTime,InOut,MachineNumber,MDT) " +
                                    "VALUES(@EmployeeCode, @CHECKTIMEText, @MyDate,@MyTime,@InOut,@MachineNumber,@MDT)";

                                int rowsAffected = db.Execute(sqlQuery, item);

                                if (rowsAffected == 1)
                                {
                                    machineDataResult.TotalTransactionTodayCount++;
                                    machineDataResult.MachineInfos.Add(item);
                                    RunOnUiThread(() => machineDataRow.Cells["NewAddRow"].Value = machineDataResult.TotalTransactionTodayCount);
                                }
                            }
                            catch (SqlException exception)
                            {
                                // Records the filter missed, for example ones near the start of
                                // the window that getDataFromDataBase did not read back, are
                                // rejected by the key here and skipped silently.
                                if (exception.Number == 2627)
                                {
                                    // Violation of PRIMARY KEY constraint, indicating multiple records for the same employee, log time, device, etc.
                                }
                                else if (exception.Message.Contains("'PK_TimeCheckInOutPureData'"))
                                {
                                    // Primary key violation
                                }
                                else
                                {
                                    DeviceHelper.CreateErrorFileAndWritError(exception, " SyncProcessTransferAttendance:  ");
                                }
                            }
                        }
                    }
                    #endregion

                    #region update Last Sync Time
                    if (machineDataResult != null)
                    {
                        RunOnUiThread(() => machineDataRow.Cells["NewAddRow"].Value = machineDataResult.TotalTransactionTodayCount);

                        // Replaces the fetched list with only the rows inserted in this call,
                        // newest date first, for the detail grid.
                        if (lstMachineInfo.Count() > 0)
                            lstMachineInfo = machineDataResult.MachineInfos.OrderByDescending(info => info.MyDate).ToList();
                    }

                    RunOnUiThread(() =>
                    {
                        machineDataRow.Cells["LastSync"].Value = DateTime.Now;
                        machineDataRow.Cells["StatusText"].Value = SetStatusLabelText(Color.GreenYellow, dataBaseDataModel);
                        machineDataRow.DefaultCellStyle.BackColor = Color.GreenYellow;
                    });
                    #endregion

                    if (machineDataResult != null)
                        if (lstMachineInfo.Count() > 0)
                            SetDataGridViewDataSource(GridViewDataBaseTransfer, lstMachineInfo);
                }
            }
            catch (Exception ex)
            {
                DeviceHelper.CreateErrorFileAndWritError(ex, " SyncProcessTransferAttendanceToday:  ");
            }
        }

        /// <summary>
        /// Returns destination rows whose MyDate lies between now minus
        /// MonthsCountTransactionBefore months and now, using the server's clock. It opens
        /// AppConfiguration.AppConnection, not destinationConn, and the month count is an int, so
        /// it goes into the SQL text only as digits.
        /// </summary>
        public static List<TimePureDataTransferModel> getDataFromDataBase()
        {
            List<TimePureDataTransferModel> timeCheckInOutPureData = new List<TimePureDataTransferModel>();
            using (IDbConnection db = new SqlConnection(AppConfiguration.AppConnection))
            {
                timeCheckInOutPureData = db.Query<TimePureDataTransferModel>(
                    $@"
                SELECT EmployeeCode, CHECKTIMEText, MyDate, MyTime, InOut, MachineNumber
                FROM dbo.{DisTableName}
                WHERE MyDate BETWEEN DATEADD(MONTH, -{MonthsCountTransactionBefore}, GETDATE()) AND GETDATE() ").ToList();
            }

            return timeCheckInOutPureData;
        }

        /// <summary>
        /// Builds the single connection model that the grid shows, holding both destination and
        /// source names; callers use its first and last element as the destination and source
        /// models.
        /// </summary>
        public List<TransferMachineDataModel> TransferMachineData()
        {
            List<TransferMachineDataModel> TransferMachineData = new List<TransferMachineDataModel>();
            TransferMachineDataModel TransferMachineDataModel = new TransferMachineDataModel();
            TransferMachineDataModel.ServerName = ServerNameTransfer;
            TransferMachineDataModel.DatabaseName = DatabaseNameTransfer;
            TransferMachineDataModel.ServerNameSource = SourceServerName;
            TransferMachineDataModel.DatabaseNameSource = SourceDatabaseName;
            TransferMachineData.Add(TransferMachineDataModel);
            return TransferMachineData;
        }

        #region helper methods


        /// <summary>
        /// Maps the status colour to a fixed text by Color equality; any colour without a case,
        /// such as Red, shows the model's own Status instead.
        /// </summary>
        private string SetStatusLabelText(Color color, TransferMachineDataModel machineDataModel)
        {
            string status = string.Empty;

            if (color == Color.Aqua)
                status = "Connecting .....";
            else if (color == Color.Yellow)
                status = "Syncing today .....";
            else if (color == Color.YellowGreen)
                status = "Syncing all .....";
            else if (color == Color.GreenYellow)
                status = "Synced";
            else if (color == Color.Azure)
                status = "IsCanceled";
            else
            {
                status = machineDataModel.Status;
            }

            return status;
        }
        /// <summary>
        /// Safe to call from the worker: when off the UI thread it re-invokes itself through
        /// Invoke, which waits for the UI to finish.
        /// </summary>
        private void SetDataGridViewDataSource(DataGridView dgv, object data)
        {
            if (dgv.InvokeRequired)
            {
                var d = new SetDataGridViewDataSourceCallback(SetDataGridViewDataSource);
                this.Invoke(d, new object[] { dgv, data });
            }
            else
            {
                // Clearing first makes the grid drop the old binding and rebind to the new list,
                // even if the list reference were the same.
                dgv.DataSource = null;
                dgv.DataSource = data;
            }
        }
        /// <summary>
        /// Invoke blocks the worker until the action has run, so the values captured in the lambdas
        /// are read at once and UI updates happen in call order.
        /// </summary>
        private void RunOnUiThread(Action action)
        {
            if (InvokeRequired)
                Invoke(action);
            else
                action();
        }
        #region db methods
        /// <summary>
        /// Opens and closes a connection just to test reachability; any exception, including a
        /// login failure or timeout, gives false.
        /// </summary>
        private static bool CheckConnection(string connectionString)
        {
            try
            {
                using (var connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
        #endregion
        #endregion
    }
}
