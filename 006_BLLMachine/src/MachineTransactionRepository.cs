/*
 * Copies attendance punches from a network time-clock into a payroll SQL table, and reads that
 * table back joined to employee names. Each transfer method looks up the machine row through the
 * entity context, connects with ZkemClient using its IP address and port, and reads logs through
 * the shared DeviceManipulator. It then empties the table named by the SyncSchedule config entry
 * and inserts each log through Dapper on the payroll connection. Results come back as integer
 * codes that are also kept in OperationResult. The generic repository members are deliberately
 * unsupported.
 */
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using Models.Attendance;
using Models.Common;
using Models.Personal;
using BLL.Base;
using BLL.Machine.Utilities;
using BioMetrixCore;
using BLL.Common;
using Models.Base;
using Models.Base.Enums;
using Dapper;
using System.Data.SqlClient;

using DAL.Personal;
namespace BLL.Machine
{
    /// <summary>
    /// Exposes only the machine-specific operations below. The IRepository CRUD members all throw
    /// NotSupportedException.
    /// </summary>
    public class MachineTransactionRepository : BaseRepository, IRepository<TimeCheckInOutPureDataModel, int>
    {
        #region Private Members
        private bool _disposed;
        /// <summary>
        /// Entity context used to look up Machines rows. It is created in the constructor from the
        /// same connection string given to the base class, and released by Dispose(true).
        /// </summary>
        private readonly PersonalEntities _dbContext;
        #endregion

        #region Public Members
        public ZkemClient[] objZkeeper;
        bool isDeviceConnected = false;
        /// <summary>
        /// One manipulator instance is reused by every transfer call on this repository to pull
        /// logs from a connected ZkemClient.
        /// </summary>
        DeviceManipulator manipulator = new DeviceManipulator();
        #endregion


        #region Ctor
        public MachineTransactionRepository(string connectionString, Languages language) : 
            base(connectionString, language)
        {
            _dbContext = new PersonalEntities(connectionString);
        }
        #endregion

        /// <summary>
        /// Standard dispose pattern. The context is disposed only on an explicit Dispose call
        /// (disposing true), and the flag makes repeated calls harmless.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing)
                    _dbContext.Dispose();
            }
            this._disposed = true;
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// Read and write through the generic repository contract is not offered here. Callers must
        /// use the transfer and query methods instead.
        /// </summary>
        public List<TimeCheckInOutPureDataModel> GetAll()
        {
            throw new NotSupportedException();
        }

        public TimeCheckInOutPureDataModel GetById(int id)
        {
            throw new NotSupportedException();
        }

        public int Add(TimeCheckInOutPureDataModel model)
        {
            throw new NotSupportedException();
        }

        public void Edit(TimeCheckInOutPureDataModel model)
        {
            throw new NotSupportedException();
        }

        public void Delete(int id)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Empty callback handed to each ZkemClient constructor, so device events raised during a
        /// session are ignored.
        /// </summary>
        public void RaiseDeviceEvent(object sender, string actionType)
        {
        }

        /// <summary>
        /// Wraps a configured table name in square brackets so it can be spliced into SQL. Existing
        /// outer brackets are stripped first, and any inner ']' is doubled. For example,
        /// "[Sync]Log]" becomes "[Sync]]Log]", and null becomes "[]".
        /// </summary>
        private static string QuoteTableName(string tableName)
        {
            return "[" + (tableName ?? string.Empty).Trim('[', ']').Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Transfers only today's logs from one machine. It returns 1 on success, -1 if the device
        /// does not connect, -2 if no machine has that code, and -3 if anything inside the try
        /// throws.
        /// </summary>
        public int ProcessTransferMachineTransactionToday(int machineCode)
        {
            var configParameterRepository = new ConfigParameterRepository(this.ConnectionString, Models.Base.Languages.English);
            var configParam = configParameterRepository.GetByCategory((int)ConfigParameterCategory.MachineManagement);
            // This lookup sits outside the try, so a missing SyncSchedule entry, or more than one,
            // makes Single throw to the caller instead of returning -3.
            var syncScheduleTableName = QuoteTableName(configParam.Single(p => p.ConfigKey == "SyncSchedule").ConfigValue);

            try
            {
                // The first machine with a matching code is used. A missing row gives -2 without
                // touching the device.
                var machineModel = _dbContext.Machines.Where(x => x.MachineCode == machineCode).FirstOrDefault();
                if (machineModel != null)
                {
                    var ZkeeperInstance = new ZkemClient(RaiseDeviceEvent);

                    //  Execute External Connection For Machine
                    bool isDeviceConnected = ZkeeperInstance.Connect_Net(machineModel.IPAddress, Convert.ToInt32(machineModel.Port));

                    // Each machine's In and Out fields are comma-separated lists of raw device
                    // codes, used to normalise each log's InOut value.
                    if (isDeviceConnected)
                    {
                        var InApp = machineModel.In.ToString().Split(',');
                        var OutApp = machineModel.Out.ToString().Split(',');

                        //  Get Machine Today transaction logs 
                        var deviceLogs = manipulator.GetLogDataToday(ZkeeperInstance, machineModel.MachineCode).ToList();

                        // The sync table is emptied before inserting, so after a successful call
                        // it holds only this transfer's logs. Logs for other machines from earlier
                        // runs are gone too.
                        using (IDbConnection cnn = new SqlConnection(AppBranchProperties.PayrollAppConnection))
                        {
                            //Delete All Data
                            cnn.Query("delete from dbo." + syncScheduleTableName);
                            //  Save Data to Database
                            foreach (var item in deviceLogs)
                            {

                                // A code found in the In list is replaced by the whole In string,
                                // not by the single code. For example, with In "0,4", a log coded
                                // "4" is stored as "0,4". The In list is checked first, so a code
                                // present in both lists counts as In. Codes in neither list are
                                // stored unchanged.
                                if (InApp.Contains(item.InOut))
                                {
                                    item.InOut = machineModel.In.ToString();
                                }
                                else if (OutApp.Contains(item.InOut))
                                {
                                    item.InOut = machineModel.Out.ToString();
                                }
                                    
                                 // The ar-eg culture has its calendar forced to Gregorian and its
                                 // short date set to yyyy-MM-dd. The first ten characters of the
                                 // formatted date are therefore the year-month-day part. A
                                 // formatted value shorter than ten characters makes Substring
                                 // throw, which ends in -3.
                                 CultureInfo gregorian = new CultureInfo("ar-eg", false);
                                gregorian.DateTimeFormat.Calendar = new System.Globalization.GregorianCalendar();
                                gregorian.DateTimeFormat.ShortDatePattern = "yyyy-MM-dd";
                                // This builds CHECKTIMEText from the date and the time. For
                                // example, a time of 08:15:00 gives "yyyy-MM-dd 08:15:00" with the
                                // real date in front.
                                item.DateTimeRecordDate = item.DateOnlyRecord.ToString(gregorian).Substring(0,10) + " " + item.TimeOnlyRecord;
                                //  Check if Log data exit or not  
                                var info = cnn.Query<int>("SELECT EmployeeCode from dbo." + syncScheduleTableName + " where EmployeeCode=@IndRegID and MyDate=@DateOnlyRecord and MyTime=@TimeOnlyRecord and MachineNumber=@MachineNumber ", new { item.IndRegID, item.DateOnlyRecord, item.TimeOnlyRecord, item.MachineNumber }).Count();
                                // The table was just cleared, so this check only skips repeats
                                // within the same batch: the same employee, date, time and machine
                                // number.
                                if (info == 0)
                                {
                                    var sqlQuery = "INSERT INTO dbo." + syncScheduleTableName + " (EmployeeCode ,CHECKTIMEText ,MyDate,MyTime,InOut,MachineNumber,MDT) VALUES(@IndRegID, @DateTimeRecordDate, @DateOnlyRecord,@TimeOnlyRecord,@InOut,@MachineNumber,@MDT)";
                                    var result = cnn.Execute(sqlQuery, item);
                                }
                            }
                            //  Inform UI For Operation Result
                            return OperationResult = 1;
                        }
                    }
                    else
                    {
                        return OperationResult = -1;
                    }
                }
                else
                {
                    return OperationResult = -2;
                }
            }
            catch (Exception ex)
            {
                // Any failure, whether connecting, reading logs, SQL or formatting, collapses into
                // -3, and the exception detail is dropped.
                return OperationResult = -3;
            }
        }

         /// <summary>
         /// Checks that a machine can be reached with the given password. It returns 1 if it
         /// connects, and -1 both when no machine matches the code and password and when the
         /// connection fails. Exceptions propagate unchanged.
         /// </summary>
         public int MachineContact(int machineCode, string password)
        {
           
            try
            {
                // An empty password is turned into null, so it is compared as a missing password
                // rather than as an empty string.
                if (password == "")
                {
                    password = null;
                }
                var machineModel = _dbContext.Machines.Where(x=>x.MachineCode == machineCode  &&  x.Password == password).FirstOrDefault();
                if (machineModel != null)
                {
                    var ZkeeperInstance = new ZkemClient(RaiseDeviceEvent);
                    //  Execute External Connection For Machine
                    bool isDeviceConnected = ZkeeperInstance.Connect_Net(machineModel.IPAddress, Convert.ToInt32(machineModel.Port));
                  
                    if (isDeviceConnected)
                    {
                        return OperationResult = 1;
                    }
                    else
                    {
                        return OperationResult = -1;
                    }
                }
                else
                {
                    return OperationResult = -1;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns each row of the sync table that has a matching Employees row, with the
        /// employee's Arabic and default names and the punch date and time. Rows whose EmployeeCode
        /// has no employee are left out by the inner join.
        /// </summary>
        public List<TimeCheckInOutPureDataModel> GetTimeCheckInOutPureData()
        {
            var configParameterRepository = new ConfigParameterRepository(this.ConnectionString, Models.Base.Languages.English);
            var configParam = configParameterRepository.GetByCategory((int)ConfigParameterCategory.MachineManagement);
            var syncScheduleTableName = QuoteTableName(configParam.Single(p => p.ConfigKey == "SyncSchedule").ConfigValue);

            using (IDbConnection cnn = new SqlConnection(AppBranchProperties.PayrollAppConnection))
            {
                StringBuilder sbQueryString = new StringBuilder();
                
                return cnn.Query<TimeCheckInOutPureDataModel>("SELECT   Employees.Arabic_Name , Employees.Name , TimeCheckInOutPureData.MyDate,TimeCheckInOutPureData.MyTime, Employees.EmployeeCode FROM dbo." + syncScheduleTableName + " AS TimeCheckInOutPureData INNER JOIN Employees ON TimeCheckInOutPureData.EmployeeCode = Employees.EmployeeCode;").ToList ();
            }
        }

        /// <summary>
        /// Same flow and return codes as the today-only transfer, but it reads every log stored on
        /// the device through GetLogData.
        /// </summary>
        public int ProcessTransferMachineTransactionAll(int machineCode)
        {
            var configParameterRepository = new ConfigParameterRepository(this.ConnectionString, Models.Base.Languages.English);
            var configParam = configParameterRepository.GetByCategory((int)ConfigParameterCategory.MachineManagement);
            var syncScheduleTableName = QuoteTableName(configParam.Single(p => p.ConfigKey == "SyncSchedule").ConfigValue);
  
            try
            {
                var machineModel = _dbContext.Machines.Where(x => x.MachineCode == machineCode).FirstOrDefault();
                if (machineModel != null)
                {
                    var ZkeeperInstance = new ZkemClient(RaiseDeviceEvent);
                    
                    //  Execute External Connection For Machine
                    bool isDeviceConnected = ZkeeperInstance.Connect_Net(machineModel.IPAddress, Convert.ToInt32(machineModel.Port));
                 
                    if (isDeviceConnected)
                    {
                        // The same In and Out normalisation applies here. A code matching the In
                        // list takes the full In string, and the In list wins over the Out list.
                        var InApp = machineModel.In.ToString().Split(',');
                        var OutApp = machineModel.Out.ToString().Split(',');

                        //  Get Machine transaction logs 
                        var deviceLogs = manipulator.GetLogData(ZkeeperInstance, machineModel.MachineCode).ToList();
                        using (IDbConnection cnn = new SqlConnection(AppBranchProperties.PayrollAppConnection))
                        {
                            //Delete All Data
                            cnn.Query("delete from dbo." + syncScheduleTableName);
                            //  Save Data to Database
                            foreach (var item in deviceLogs)
                            {
                           
                                if (InApp.Contains(item.InOut))
                                {
                                    item.InOut = machineModel.In.ToString();
                                }
                                else if (OutApp.Contains(item.InOut))
                                {
                                    item.InOut = machineModel.Out.ToString();
                                }
   
                                // Same Gregorian yyyy-MM-dd formatting as the today-only transfer,
                                // so CHECKTIMEText looks the same whichever method filled the
                                // table.
                                CultureInfo gregorian = new CultureInfo("ar-eg", false);
                                gregorian.DateTimeFormat.Calendar = new System.Globalization.GregorianCalendar();
                                gregorian.DateTimeFormat.ShortDatePattern = "yyyy-MM-dd";
                                item.DateTimeRecordDate = item.DateOnlyRecord.ToString(gregorian).Substring(0,10) + " " + item.TimeOnlyRecord;
                                //  Check if Log data exit or not  
                                var info = cnn.Query<int>("SELECT EmployeeCode from dbo." + syncScheduleTableName +" where EmployeeCode=@IndRegID and MyDate=@DateOnlyRecord and MyTime=@TimeOnlyRecord and MachineNumber=@MachineNumber ", new { item.IndRegID, item.DateOnlyRecord, item.TimeOnlyRecord, item.MachineNumber }).Count();
                                // The insert is skipped only for a repeat within this batch, since
                                // the table was cleared before the loop.
                                if (info == 0)
                                {
                                    var sqlQuery = "INSERT INTO dbo." + syncScheduleTableName + " (EmployeeCode ,CHECKTIMEText ,MyDate,MyTime,InOut,MachineNumber,MDT) VALUES(@IndRegID, @DateTimeRecordDate, @DateOnlyRecord,@TimeOnlyRecord,@InOut,@MachineNumber,@MDT)";
                                    var result =cnn.Execute(sqlQuery, item);
                                }
                             
                            }
                            //  Inform UI For Operation Result
                            return OperationResult = 1;
                        }
                    }
                    else
                    {
                        return OperationResult = -1;
                    }
                }
                else
                {
                    return OperationResult = -2;
                }
            }
            catch (Exception ex)
            {
                // Errors anywhere after the config lookup, including ones from the device, come
                // back as -3.
                return OperationResult = -3;
            }
        }
    }
}
