/*
 * Reads attendance records and device details from biometric terminals, either directly through a
 * connected ZkemClient or over HTTP from a solution API, and returns them as MachineInfo lists
 * wrapped in MachineDataResult. The direct log readers share one path: refresh the device,
 * bulk-load its general log, walk the records one at a time, turn each record's date parts into
 * timestamp text, and keep either today's records or those within a window of recent months.
 * Records are walked with SSR_GetGeneralLogData, which gives string enrollment numbers and
 * seconds, or, in the OtherDevice methods, with GetGeneralLogData, which gives integer numbers and
 * minute precision. The log readers disconnect the client in their finally blocks, so the caller
 * must connect before each call. The API methods pick a BioTime route or SupremaincApi from
 * DeviceMachine and fill the same result shape.
 */
using BLL.Machine.MachineApp;
using BioMetrixCore;
using Models.Attendance;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using MachineApp.Models;
using System.IO;
using System.Threading;
using BLL.Machine;
using MachineApp.Helper;

namespace BLL.Machine.Utilities
{
    public partial class DeviceManipulator
    {
        /// <summary>
        /// Read from app settings again on every access, unlike the field below, which is read once
        /// when the type is first used.
        /// </summary>
        private static string PathUrlBioTime => ConfigurationManager.AppSettings["PathUrlBioTime"];
        /// <summary>
        /// Read once during type initialization and sent as the month query value by
        /// GetAllLogDataAPiBioTime. It stays a raw string, so a missing key puts an empty value
        /// into that URL. The ZkemClient readers do not use it and take their month count as a
        /// parameter instead.
        /// </summary>
        private static readonly string MonthsCountTransactionBefore = ConfigurationManager.AppSettings["MonthsCountTransactionBefore"];
        /// <summary>
        /// Get Serial Number Of Device
        /// </summary>
        /// <param name="objZkeeper"></param>
        /// <param name="machineNumber"></param>
        /// <returns></returns>
        public string GetSerialDevice(ZkemClient objZkeeper, int machineNumber)
        {
            string serialNo = "";


            // The SDK call's boolean result is discarded, so the method returns whatever the
            // device wrote to the out parameter, starting from an empty string.
            objZkeeper.GetSerialNumber(machineNumber, out serialNo);
            return serialNo;
        }

        /// <summary>
        /// Get Firmware Version
        /// </summary>
        /// <param name="objZkeeper"></param>
        /// <param name="iMachineNumber"></param>
        public string FirmwareVersion(ZkemClient objZkeeper, int iMachineNumber)
        {
            int idwErrorCode = 0;
            string sVersion = "";
            // On failure the last SDK error code is fetched into a local, and the method returns
            // sVersion on both branches. Callers can only judge success from the returned text.
            if (objZkeeper.GetFirmwareVersion(iMachineNumber, ref sVersion))
            {
                return sVersion;
            }
            else
            {
                objZkeeper.GetLastError(ref idwErrorCode);
                return sVersion;
            }
        }

        /// <summary>
        /// Get Device Info
        /// </summary>
        /// <param name="objZkeeper"></param>
        /// <param name="machineNumber"></param>
        /// <returns></returns>
        internal string FetchDeviceInfo(ZkemClient objZkeeper, int machineNumber)
        {
            // Builds one line of "Label: value," segments and skips any query whose text is blank
            // after trimming. The MAC segment has no trailing comma. With firmware F, no vendor,
            // SDK S, serial N and MAC M, the result is "Firmware V: F,SDK V: S,Serial No: N,Device
            // MAC: M". With a blank MAC, the text ends in a comma.
            System.Text.StringBuilder infoBuilder = new System.Text.StringBuilder();

            string returnValue = string.Empty;
            objZkeeper.GetFirmwareVersion(machineNumber, ref returnValue);

            if (returnValue.Trim() != string.Empty)
            {
                infoBuilder.Append("Firmware V: ");
                infoBuilder.Append(returnValue);
                infoBuilder.Append(",");
            }

            // Each query starts from an empty string. A call that leaves its ref argument
            // untouched is then skipped, rather than repeating the previous label's value.
            returnValue = string.Empty;
            objZkeeper.GetVendor(ref returnValue);
            if (returnValue.Trim() != string.Empty)
            {
                infoBuilder.Append("Vendor: ");
                infoBuilder.Append(returnValue);
                infoBuilder.Append(",");
            }

            string wiegandAndOtherData = string.Empty;
            objZkeeper.GetWiegandFmt(machineNumber, ref wiegandAndOtherData);

            returnValue = string.Empty;
            objZkeeper.GetSDKVersion(ref returnValue);
            if (returnValue.Trim() != string.Empty)
            {
                infoBuilder.Append("SDK V: ");
                infoBuilder.Append(returnValue);
                infoBuilder.Append(",");
            }

            returnValue = string.Empty;

            // The serial number arrives through an out parameter, unlike the ref-based queries
            // around it.
            objZkeeper.GetSerialNumber(machineNumber, out returnValue);
            if (returnValue.Trim() != string.Empty)
            {
                infoBuilder.Append("Serial No: ");
                infoBuilder.Append(returnValue);
                infoBuilder.Append(",");
            }

            returnValue = string.Empty;
            objZkeeper.GetDeviceMAC(machineNumber, ref returnValue);
            if (returnValue.Trim() != string.Empty)
            {
                infoBuilder.Append("Device MAC: ");
                infoBuilder.Append(returnValue);
            }

            return infoBuilder.ToString();


        }

        /// <summary>
        /// Help To Get Log Data With Timeout 
        /// </summary>
        public MachineDataResult GetLogDataTodayWithTimeout(ZkemClient objZkeeper, int machineNumber, int timeoutInMinutes)
        {
            // Possible results: IsDone true with the kept list when the read completes. IsDone
            // false with IsCanceled false when the device refuses the load or an exception occurs.
            // IsCanceled true when the timeout wins. In every failure state MachineInfos is null
            // and the count is 0, so callers must check IsDone before touching the list.
            MachineDataResult machineDataResult = new MachineDataResult
            {
                MachineInfos = new List<MachineInfo>()
            };
            List<MachineInfo> lstEnrollData = new List<MachineInfo>();
            int totalTransCount = 0;
            // Minutes are converted directly. With zero, Task.Delay gives an already completed
            // task, so unless the load has already finished the call reports a cancel. A negative
            // value makes Task.Delay throw, and that lands in the general catch below.
            var timeout = TimeSpan.FromMinutes(timeoutInMinutes);

            try
            {
                // RefreshData and the bulk load ReadAllGLogData run on a pool thread so that their
                // wait can be bounded. The load must succeed before the record loop below can walk
                // the device's log buffer.
                var task = Task.Run(() =>
                {
                    objZkeeper.RefreshData(machineNumber);
                    return objZkeeper.ReadAllGLogData(machineNumber);
                });

                // Blocks the calling thread until either the load or the delay finishes; comparing
                // the winner with task tells which one did. Only the load stage is raced against
                // the delay. The record loop below runs on the calling thread afterwards.
                if (Task.WhenAny(task, Task.Delay(timeout)).Result == task)
                {
                    // False means the device did not load its log. This is reported as not done
                    // and not cancelled.
                    if (task.Result)
                    {

                        string sdwEnrollNumber = string.Empty;
                        int idwVerifyMode, idwInOutMode, idwYear, idwMonth, idwDay, idwHour, idwMinute, idwSecond;
                        int idwWorkcode = 0;
                        string logTime;
                        // Each successful call fills the out variables with the next record, and
                        // the loop ends when the SDK returns false.
                        while (objZkeeper.SSR_GetGeneralLogData(machineNumber, out sdwEnrollNumber, out idwVerifyMode, out idwInOutMode, out idwYear, out idwMonth, out idwDay, out idwHour, out idwMinute, out idwSecond, ref idwWorkcode))
                        {
                            if (Task.Delay(timeout).IsCanceled)
                            {
                                machineDataResult.IsDone = false;
                                machineDataResult.IsCanceled = true;
                                machineDataResult.TotalTransactionCount = 0;
                                machineDataResult.MachineInfos = null;
                                return machineDataResult;
                            }
                            // Out-of-range date parts make the DateTime constructor throw. The
                            // record is then stamped with today's long date text, with no time of
                            // day, instead of being dropped.
                            try
                            {
                                // Formatting uses the current culture, and this text is what the
                                // duplicate check below compares.
                                logTime = new DateTime(idwYear, idwMonth, idwDay, idwHour, idwMinute, idwSecond).ToString();
                            }
                            catch (Exception)
                            {
                                logTime = DateTime.Now.ToLongDateString();
                            }
                            MachineInfo objInfo = new MachineInfo
                            {
                                MachineNumber = machineNumber,
                                IndRegID = sdwEnrollNumber,
                                DateTimeRecord = logTime,
                                InOut = idwInOutMode.ToString()
                            };
                            // Counts every record read, including those dropped by the date filter
                            // or the duplicate check, so TotalTransactionCount can exceed the kept
                            // list's size. Example: 10 records, 3 of them today and one of those
                            // repeating another, give a count of 10 and 2 kept records.
                            totalTransCount++;
                            // Keeps a record only if its date equals today and no kept record has
                            // the same enrollment ID and timestamp text. Each check scans the
                            // whole kept list.
                            if (objInfo.DateOnlyRecord == DateTime.Now.Date &&
                            !lstEnrollData.Any(p => p.IndRegID == objInfo.IndRegID && p.DateTimeRecord == objInfo.DateTimeRecord))
                            {
                                lstEnrollData.Add(objInfo);
                            }
                        }

                        machineDataResult.IsDone = true;
                        machineDataResult.IsCanceled = false;
                        machineDataResult.TotalTransactionCount = totalTransCount;
                        machineDataResult.MachineInfos = lstEnrollData;
                    }
                    else
                    {
                        machineDataResult.IsDone = false;
                        machineDataResult.IsCanceled = false;
                        machineDataResult.TotalTransactionCount = 0;
                        machineDataResult.MachineInfos = null;
                    }
                }
                else
                {
                    machineDataResult.IsDone = false;
                    machineDataResult.IsCanceled = true;
                    machineDataResult.TotalTransactionCount = 0;
                    machineDataResult.MachineInfos = null;
                }
            }
            catch (Exception ex)
            {
                DeviceHelper.CreateErrorFileAndWritError(ex, ex.Message);
                machineDataResult.IsDone = false;
                machineDataResult.IsCanceled = false;
                machineDataResult.MachineInfos = null;
                machineDataResult.TotalTransactionCount = 0;
            }
            finally
            {
                // Disconnect runs on every exit path, including the timeout and the early return.
                // Its own failure is only logged, so it cannot replace the result. The client must
                // be reconnected before any further use.
                try
                {
                    objZkeeper.Disconnect();
                }
                catch(Exception exy)
                {
                    DeviceHelper.CreateErrorFileAndWritError(exy, exy.Message);
                }
            }

            return machineDataResult;
        }

        /// <summary>
        /// Same flow and result states as GetLogDataTodayWithTimeout, but records are read through
        /// GetGeneralLogData, which reports an integer enrollment number and stops at minutes.
        /// </summary>
        public MachineDataResult GetLogDataTodayOtherDeviceWithTimeout(ZkemClient objZkeeper, int machineNumber, int timeoutInMinutes)
        {
            MachineDataResult machineDataResult = new MachineDataResult
            {
                MachineInfos = new List<MachineInfo>()
            };
            List<MachineInfo> lstEnrollData = new List<MachineInfo>();
            int totalTransCount = 0;
            var timeout = TimeSpan.FromMinutes(timeoutInMinutes);

            try
            {
                var task = Task.Run(() =>
                {
                    objZkeeper.RefreshData(machineNumber);
                    return objZkeeper.ReadAllGLogData(machineNumber);
                });

                if (Task.WhenAny(task, Task.Delay(timeout)).Result == task)
                {
                    if (task.Result)
                    {
                        // These ref variables are zeroed once and then reused. Each successful
                        // call overwrites them with the next record's values.
                        int idwTMachineNumber = 0;
                        int idwEnrollNumber = 0;
                        int idwEMachineNumber = 0;
                        int idwVerifyMode = 0;
                        int idwInOutMode = 0;
                        int idwYear = 0;
                        int idwMonth = 0;
                        int idwDay = 0;
                        int idwHour = 0;
                        int idwMinute = 0;
                        string logTime;

                        while (objZkeeper.GetGeneralLogData(machineNumber, ref idwTMachineNumber, ref idwEnrollNumber, ref idwEMachineNumber
                                                            , ref idwVerifyMode, ref idwInOutMode, ref idwYear, ref idwMonth, ref idwDay
                                                            , ref idwHour, ref idwMinute))
                        {
                            if (Task.Delay(timeout).IsCanceled)
                            {
                                machineDataResult.IsDone = false;
                                machineDataResult.IsCanceled = true;
                                machineDataResult.TotalTransactionCount = 0;
                                machineDataResult.MachineInfos = null;
                                return machineDataResult;
                            }
                            try
                            {
                                // Seconds are fixed at 0, so two punches by one user within the
                                // same minute get identical timestamp text. The duplicate check
                                // then keeps only the first of them.
                                logTime = new DateTime(idwYear, idwMonth, idwDay, idwHour, idwMinute, 0).ToString();
                            }
                            catch (Exception)
                            {
                                logTime = DateTime.Now.ToLongDateString();
                            }
                            MachineInfo objInfo = new MachineInfo
                            {
                                MachineNumber = machineNumber,
                                IndRegID = idwEnrollNumber.ToString(),
                                DateTimeRecord = logTime,
                                InOut = idwInOutMode.ToString()
                            };

                            totalTransCount++;
                            if (objInfo.DateOnlyRecord == DateTime.Now.Date &&
                             !lstEnrollData.Any(p => p.IndRegID == objInfo.IndRegID && p.DateTimeRecord == objInfo.DateTimeRecord))
                            {
                                lstEnrollData.Add(objInfo);
                            }
                        }

                        machineDataResult.IsDone = true;
                        machineDataResult.TotalTransactionCount = totalTransCount;
                        machineDataResult.MachineInfos = lstEnrollData;
                        machineDataResult.IsCanceled = false;
                    }
                    else
                    {
                        machineDataResult.IsDone = false;
                        machineDataResult.TotalTransactionCount = 0;
                        machineDataResult.MachineInfos = null;
                        machineDataResult.IsCanceled = false;
                    }
                }
                else
                {
                    machineDataResult.IsDone = false;
                    machineDataResult.IsCanceled = true;
                    machineDataResult.TotalTransactionCount = 0;
                    machineDataResult.MachineInfos = null;
                }
            }
            catch (Exception ex)
            {
                DeviceHelper.CreateErrorFileAndWritError(ex, ex.Message);
                machineDataResult.IsDone = false;
                machineDataResult.IsCanceled = false;
                machineDataResult.MachineInfos = null;
                machineDataResult.TotalTransactionCount = 0;
            }
            finally
            {
                try
                {
                    objZkeeper.Disconnect();
                }
                catch (Exception exy)
                {
                    DeviceHelper.CreateErrorFileAndWritError(exy, exy.Message);
                }
            }

            return machineDataResult;
        }
        /// <summary>
        /// Like GetLogDataTodayWithTimeout, but it keeps records from a window of recent months
        /// rather than only today. It compares real DateTime values instead of the DateOnlyRecord
        /// property.
        /// </summary>
        public MachineDataResult GetLogDataWithTimeout(ZkemClient objZkeeper, int machineNumber, int monthsCountTransactionBefore, int timeoutInMinutes)
        {
            MachineDataResult machineDataResult = new MachineDataResult
            {
                MachineInfos = new List<MachineInfo>()
            };
            List<MachineInfo> lstEnrollData = new List<MachineInfo>();
            int totalTransCount = 0;
            var timeout = TimeSpan.FromMinutes(timeoutInMinutes);
            // The window runs from midnight N months before today to midnight at the start of
            // tomorrow, and both ends are inclusive. With N = 2 on the 15th, fromDate is midnight
            // of the 15th two months earlier. AddMonths clamps the day, so from the 31st with N =
            // 1 into a 30-day month it lands on the 30th. A negative N puts fromDate after toDate,
            // so nothing is kept.
            DateTime fromDate = DateTime.Now.Date;
            fromDate = fromDate.AddMonths(-monthsCountTransactionBefore);
            DateTime toDate = DateTime.Now.Date;
            toDate = toDate.AddDays(1);
                      
            try
            {
                var task = Task.Run(() =>
                {
                    objZkeeper.RefreshData(machineNumber);
                    return objZkeeper.ReadAllGLogData(machineNumber);
                });

                if (Task.WhenAny(task, Task.Delay(timeout)).Result == task)
                {
                    if (task.Result)
                    {
                        string sdwEnrollNumber = string.Empty;
                        int idwVerifyMode, idwInOutMode, idwYear, idwMonth, idwDay, idwHour, idwMinute, idwSecond;
                        int idwWorkcode = 0;
                        DateTime logTime;

                        while (objZkeeper.SSR_GetGeneralLogData(machineNumber, out sdwEnrollNumber, out idwVerifyMode, out idwInOutMode, out idwYear, out idwMonth, out idwDay, out idwHour, out idwMinute, out idwSecond, ref idwWorkcode))
                        {
                            if (Task.Delay(timeout).IsCanceled)
                            {
                                machineDataResult.IsDone = false;
                                machineDataResult.IsCanceled = true;
                                machineDataResult.TotalTransactionCount = 0;
                                machineDataResult.MachineInfos = null;
                                return machineDataResult;
                            }
                            try
                            {
                                // Kept as a DateTime here, not as text, so the window test below
                                // works on real values.
                                logTime = new DateTime(idwYear, idwMonth, idwDay, idwHour, idwMinute, idwSecond);
                            }
                            catch (Exception)
                            {
                                // A record with invalid date parts is stamped with the current
                                // time. That time lies inside the window, so the record is kept
                                // under it.
                                logTime = DateTime.Now;
                            }
                            MachineInfo objInfo = new MachineInfo
                            {
                                MachineNumber = machineNumber,
                                IndRegID = sdwEnrollNumber,
                                DateTimeRecord = logTime.ToString(),
                                InOut = idwInOutMode.ToString()
                            };
                            totalTransCount++;
                            // The window test uses the parsed DateTime, while the duplicate check
                            // still compares the formatted text.
                            if (logTime >= fromDate && logTime <= toDate &&
                            !lstEnrollData.Any(p => p.IndRegID == objInfo.IndRegID && p.DateTimeRecord == objInfo.DateTimeRecord))
                            {
                                lstEnrollData.Add(objInfo);
                            }
                        }

                        machineDataResult.IsDone = true;
                        machineDataResult.IsCanceled = false;
                        machineDataResult.TotalTransactionCount = totalTransCount;
                        machineDataResult.MachineInfos = lstEnrollData;
                    }
                    else
                    {
                        machineDataResult.IsDone = false;
                        machineDataResult.IsCanceled = false;
                        machineDataResult.TotalTransactionCount = 0;
                        machineDataResult.MachineInfos = null;
                    }
                }
                else
                {
                    machineDataResult.IsDone = false;
                    machineDataResult.IsCanceled = true;
                    machineDataResult.TotalTransactionCount = 0;
                    machineDataResult.MachineInfos = null;
                }
            }
            catch (Exception ex)
            {
                DeviceHelper.CreateErrorFileAndWritError(ex, ex.Message);
                machineDataResult.IsDone = false;
                machineDataResult.IsCanceled = false;
                machineDataResult.MachineInfos = null;
                machineDataResult.TotalTransactionCount = 0;
            }
            finally
            {
                try
                {
                    objZkeeper.Disconnect();
                }
                catch (Exception exy)
                {
                    DeviceHelper.CreateErrorFileAndWritError(exy,exy.Message);
                }
            }

            return machineDataResult;
        }

        /// <summary>
        /// Month-window counterpart of GetLogDataTodayOtherDeviceWithTimeout. It uses integer
        /// enrollment numbers, minute-precision times, and the same inclusive fromDate to toDate
        /// window as GetLogDataWithTimeout.
        /// </summary>
        public MachineDataResult GetLogDataOtherDeviceWithTimeout(ZkemClient objZkeeper, int machineNumber, int monthsCountTransactionBefore, int timeoutInMinutes)
        {
            MachineDataResult machineDataResult = new MachineDataResult
            {
                MachineInfos = new List<MachineInfo>()
            };
            List<MachineInfo> lstEnrollData = new List<MachineInfo>();
            int totalTransCount = 0;
            var timeout = TimeSpan.FromMinutes(timeoutInMinutes);
            DateTime fromDate = DateTime.Now.Date;
            fromDate = fromDate.AddMonths(-monthsCountTransactionBefore);
            DateTime toDate = DateTime.Now.Date;
            toDate = toDate.AddDays(1);
                        
            try
            {
                var task = Task.Run(() =>
                {
                    objZkeeper.RefreshData(machineNumber);
                    return objZkeeper.ReadAllGLogData(machineNumber);
                });

                if (Task.WhenAny(task, Task.Delay(timeout)).Result == task)
                {
                    if (task.Result)
                    {
                        int idwTMachineNumber = 0;
                        int idwEnrollNumber = 0;
                        int idwEMachineNumber = 0;
                        int idwVerifyMode = 0;
                        int idwInOutMode = 0;
                        int idwYear = 0;
                        int idwMonth = 0;
                        int idwDay = 0;
                        int idwHour = 0;
                        int idwMinute = 0;
                        DateTime logTime;

                        while (objZkeeper.GetGeneralLogData(machineNumber, ref idwTMachineNumber, ref idwEnrollNumber, ref idwEMachineNumber
                                                            , ref idwVerifyMode, ref idwInOutMode, ref idwYear, ref idwMonth, ref idwDay
                                                            , ref idwHour, ref idwMinute))
                        {
                            if (Task.Delay(timeout).IsCanceled)
                            {
                                machineDataResult.IsDone = false;
                                machineDataResult.IsCanceled = true;
                                machineDataResult.TotalTransactionCount = 0;
                                machineDataResult.MachineInfos = null;
                                return machineDataResult;
                            }
                            try
                            {
                                // Seconds are fixed at 0, so same-minute punches by one user
                                // become duplicates and only the first is kept.
                                logTime = new DateTime(idwYear, idwMonth, idwDay, idwHour, idwMinute, 0);
                            }
                            catch (Exception)
                            {
                                logTime = DateTime.Now;
                            }
                            MachineInfo objInfo = new MachineInfo
                            {
                                MachineNumber = machineNumber,
                                IndRegID = idwEnrollNumber.ToString(),
                                DateTimeRecord = logTime.ToString(),
                                InOut = idwInOutMode.ToString()
                            };

                            totalTransCount++;
                            // Both window ends and the duplicate check apply here, exactly as in
                            // GetLogDataWithTimeout.
                            if (logTime >= fromDate && logTime <= toDate &&
                             !lstEnrollData.Any(p => p.IndRegID == objInfo.IndRegID && p.DateTimeRecord == objInfo.DateTimeRecord))
                            {
                                lstEnrollData.Add(objInfo);
                            }
                        }

                        machineDataResult.IsDone = true;
                        machineDataResult.TotalTransactionCount = totalTransCount;
                        machineDataResult.MachineInfos = lstEnrollData;
                        machineDataResult.IsCanceled = false;
                    }
                    else
                    {
                        machineDataResult.IsDone = false;
                        machineDataResult.TotalTransactionCount = 0;
                        machineDataResult.MachineInfos = null;
                        machineDataResult.IsCanceled = false;
                    }
                }
                else
                {
                    machineDataResult.IsDone = false;
                    machineDataResult.IsCanceled = true;
                    machineDataResult.TotalTransactionCount = 0;
                    machineDataResult.MachineInfos = null;
                }
            }
            catch (Exception ex)
            {
                DeviceHelper.CreateErrorFileAndWritError(ex,ex.Message);
                machineDataResult.IsDone = false;
                machineDataResult.IsCanceled = false;
                machineDataResult.MachineInfos = null;
                machineDataResult.TotalTransactionCount = 0;
            }
            finally
            {
                try
                {
                    objZkeeper.Disconnect();
                }
                catch (Exception exy)
                {
                    DeviceHelper.CreateErrorFileAndWritError(exy, exy.Message);
                }
            }

            return machineDataResult;
        }



        /// <summary>
        /// Synchronous reader with a fixed ten-minute limit on the load. It returns the kept
        /// records and gives the raw record count through totalTransCount. Failures are not
        /// reported as such: a timeout or refused load gives an empty list and a count of 0, and
        /// any exception is swallowed, returning whatever filteredData held at that point.
        /// </summary>
        public List<MachineInfo> GetLogData(ZkemClient objZkeeper, int machineNumber, int monthsCountTransactionBefore, out int totalTransCount)
        {          
            List<MachineInfo> lstEnrollData = new List<MachineInfo>();
            List<MachineInfo> filteredData = new List<MachineInfo>();
            // Assigned first so the out parameter holds 0 on every exit that skips the read,
            // including the swallowed-exception path.
            totalTransCount = 0;
            var timeout = TimeSpan.FromMinutes(10);
            try
            {
                var task = Task.Run(() =>
                {
                    objZkeeper.RefreshData(machineNumber);
                    return objZkeeper.ReadAllGLogData(machineNumber);
                });

                if (Task.WhenAny(task, Task.Delay(timeout)).Result == task)
                {
                    if (task.Result)
                    {

                        string sdwEnrollNumber = string.Empty;
                        int idwVerifyMode, idwInOutMode, idwYear, idwMonth, idwDay, idwHour, idwMinute, idwSecond;
                        int idwWorkcode = 0;

                        while (objZkeeper.SSR_GetGeneralLogData(machineNumber, out sdwEnrollNumber, out idwVerifyMode, out idwInOutMode, out idwYear, out idwMonth, out idwDay, out idwHour, out idwMinute, out idwSecond, ref idwWorkcode))
                        {
                            string logTime = string.Empty;
                            try
                            {
                                logTime = new DateTime(idwYear, idwMonth, idwDay, idwHour, idwMinute, idwSecond).ToString();
                            }
                            catch (Exception)
                            {
                                logTime = DateTime.Now.ToLongDateString();
                            }

                            MachineInfo objInfo = new MachineInfo
                            {
                                MachineNumber = machineNumber,
                                IndRegID = sdwEnrollNumber,
                                DateTimeRecord = logTime,
                                InOut = idwInOutMode.ToString()
                            };
                            // Every record is added here, with no duplicate check; filtering
                            // happens after the loop.
                            lstEnrollData.Add(objInfo);
                        }
                    }
                }
                // Counted before filtering, so the count includes records older than the window.
                totalTransCount = lstEnrollData.Count();
                // Keeps records whose date is on or after today minus N months. There is no upper
                // bound, so records dated after today are kept too.
                filteredData = lstEnrollData
                 .Where(p =>
                 {
                     return p.DateOnlyRecord.Date >= DateTime.Today.AddMonths(-monthsCountTransactionBefore).Date;
                 }).ToList();
            }
            catch (Exception)
            {
            }
            finally
            {
                // Unlike the timeout variants, an exception thrown by Disconnect is not caught
                // here and reaches the caller.
                objZkeeper.Disconnect();
            }

            return filteredData;
        }

        /// <summary>
        /// Reads the whole general log with no timeout. It calls EnableDevice with false before
        /// reading and with true in the finally, then keeps one latest record per enrollment ID,
        /// in/out mode and machine number.
        /// </summary>
        public List<MachineInfo> GetLogDataOtherDevice(ZkemClient objZkeeper, int machineNumber, int monthsCountTransactionBefore, out int totalTransCount)
        {
          
            int idwTMachineNumber = 0;
            int idwEnrollNumber = 0;
            int idwEMachineNumber = 0;
            int idwVerifyMode = 0;
            int idwInOutMode = 0;
            int idwYear = 0;
            int idwMonth = 0;
            int idwDay = 0;
            int idwHour = 0;
            int idwMinute = 0;

            List<MachineInfo> lstEnrollData = new List<MachineInfo>();
            List<MachineInfo> filteredData = new List<MachineInfo>();
            totalTransCount = 0;

            // These two calls sit before the try, so the finally that re-enables and disconnects
            // covers only the loop and the filtering. ReadGeneralLogData's boolean result is not
            // checked.
            objZkeeper.EnableDevice(machineNumber, false);
            objZkeeper.ReadGeneralLogData(machineNumber);

            try
            {
                while (objZkeeper.GetGeneralLogData(machineNumber, ref idwTMachineNumber, ref idwEnrollNumber, ref idwEMachineNumber
                                                    , ref idwVerifyMode, ref idwInOutMode, ref idwYear, ref idwMonth, ref idwDay
                                                    , ref idwHour, ref idwMinute))
                {
                    string logTime = string.Empty;
                    // dateOnly starts as today and is replaced only if both constructors succeed.
                    // The full timestamp is built first, so invalid parts leave dateOnly at today.
                    // Such a fallback record then passes the month filter and competes in grouping
                    // as a record from today.
                    DateTime dateOnly = DateTime.Today;
                    try
                    {
                        logTime = new DateTime(idwYear, idwMonth, idwDay, idwHour, idwMinute, 0).ToString();
                        dateOnly = new DateTime(idwYear, idwMonth, idwDay);
                    }
                    catch (Exception)
                    {
                        logTime = DateTime.Now.ToLongDateString();
                    }

                    // DateOnlyRecord is set explicitly here; the grouping below relies on it to
                    // order records by day.
                    MachineInfo objInfo = new MachineInfo
                    {
                        MachineNumber = machineNumber,
                        IndRegID = idwEnrollNumber.ToString(),
                        DateTimeRecord = logTime,
                        InOut = idwInOutMode.ToString(),
                        DateOnlyRecord = dateOnly
                    };
                    lstEnrollData.Add(objInfo);
                }

                // Taken before filtering and grouping, so it counts every record the device
                // returned.
                totalTransCount = lstEnrollData.Count;

                // Filters to the month window, then groups by enrollment ID, in/out mode and
                // machine number, and keeps the member with the latest day. OrderByDescending is
                // stable, so among records from that same day the first one read wins. Example: a
                // user with one mode on two different days and another mode once yields two
                // records: the later day for the first mode, and the single record for the second.
                filteredData = lstEnrollData
                    .Where(p => 
                    {
                        return p.DateOnlyRecord.Date >= DateTime.Today.AddMonths(-monthsCountTransactionBefore).Date;
                    })
                    .GroupBy(p => new { p.IndRegID, p.InOut, p.MachineNumber })
                    .Select(g => g.OrderByDescending(p => p.DateOnlyRecord).First())
                    .ToList();
            }
            catch (Exception)
            {
            }
            finally
            {
                // Re-enabling comes before Disconnect, so it is sent while the connection is still
                // open.
                objZkeeper.EnableDevice(machineNumber, true);
                objZkeeper.Disconnect();
            }
            return filteredData;
        }





        /// <summary>
        /// Get Enroll User Of Device By Use API
        /// </summary>
        /// <param name="machineDataModel"></param>
        /// <returns></returns>
        public async Task<MachineDataResult> GetLogDataAPi(MachineDataModel machineDataModel)
        {
            // Starts as a fresh result, which is returned unchanged when DeviceMachine is neither
            // 1 nor 2.
            MachineDataResult lstEnrollData = new MachineDataResult();
            SupremaincApi supremaincApi = new SupremaincApi();
            try
            {
               
                // A value of 1 routes to the BioTime HTTP call for today's data, and 2 routes to
                // SupremaincApi's today query. Both checks run, but any one value matches at most
                // one of them.
                if (machineDataModel.DeviceMachine == 1)
                {
                    if (machineDataModel != null)
                    {
                        lstEnrollData = await GetLogDataAPiBioTime(machineDataModel);
                    }
                }
                if (machineDataModel.DeviceMachine == 2)
                {
                    if (machineDataModel != null)
                    {
                        lstEnrollData = await supremaincApi.GetDataAttendanceTodaySupremainc(machineDataModel);
                    }
                }

               
                return lstEnrollData;
            }
            catch (Exception ex)
            {
                // Logged with the full exception text and rethrown, so callers must handle
                // failures here. GetLogDataAPiBioTime catches its own errors and returns a
                // cancelled result instead.
                DeviceHelper.CreateErrorFileAndWritError(ex, $"Exception in GetAllLogDataAPiAsync: {ex}");
                throw;
            }

            
           
        }

        /// <summary>
        /// Returns true only when the solution API answers the TestConnection route with 200 OK.
        /// HttpWebRequest throws a WebException for error status codes, so those and network
        /// failures are logged and give false.
        /// </summary>
        public async Task<bool> TestConnectionAPiBioTime(MachineDataModel machineDataModel)
        {
            try
            {
                // PathUrlSolutionMachine is joined directly to the route name, so it must end with
                // its own separator. Query values are inserted without URL encoding.
                string url = $"{machineDataModel.PathUrlSolutionMachine}TestConnection?port={machineDataModel.ApiPort}&terminal_sn={machineDataModel.SerialDevice}";
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "GET";
                using (var httpResponse = (HttpWebResponse)await httpWebRequest.GetResponseAsync())
                {
                    return httpResponse.StatusCode == HttpStatusCode.OK;
                }
            }
            catch (Exception ex)
            {
                DeviceHelper.CreateErrorFileAndWritError(ex, $"Exception in TestConnectionAPiBioTime: {ex}");
                return false;
            }
        }
        public async Task<MachineDataResult> GetLogDataAPiBioTime(MachineDataModel machineDataModel)
        {
            // Fetches today's attendance from the GetDataAttendanceToday route as a JSON array of
            // MachineInfo. On success, the count is the number of returned items. On any failure,
            // the result has IsDone false, IsCanceled true and a count of 0, and MachineInfos is
            // left as constructed.
            MachineDataResult lstEnrollData = new MachineDataResult();
            try
            {
                string url = $"{machineDataModel.PathUrlSolutionMachine}GetDataAttendanceToday?port={machineDataModel.ApiPort}&terminal_sn={machineDataModel.SerialDevice}&machineNumber={machineDataModel.MachineNo}";
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "GET";
                using (var httpResponse = (HttpWebResponse)await httpWebRequest.GetResponseAsync())
                {
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var results = await streamReader.ReadToEndAsync();
                        // Newtonsoft maps JSON property names onto MachineInfo. A body of literal
                        // null yields null, and the Count call on the next line then throws into
                        // the catch.
                        lstEnrollData.MachineInfos = JsonConvert.DeserializeObject<List<MachineInfo>>(results);
                        lstEnrollData.TotalTransactionCount = lstEnrollData.MachineInfos.Count();
                        lstEnrollData.IsDone = true;
                        lstEnrollData.IsCanceled = false;
                    }
                }

                return lstEnrollData;
            }
            catch (Exception ex)
            {
                DeviceHelper.CreateErrorFileAndWritError(ex, $"Exception in GetAllLogDataAPiBioTime: {ex}");
                lstEnrollData.TotalTransactionCount = 0;
                lstEnrollData.IsDone = false;
                // Failure is marked as cancelled here, whereas the device readers set IsCanceled
                // only on a timeout or cancellation.
                lstEnrollData.IsCanceled = true;
                return lstEnrollData;
            }
        }


        #region Function Send Request To Solution API For Get All Device Data


        public async Task<MachineDataResult> GetAllLogDataAPi(MachineDataModel machineDataModel)
        {
            // Same dispatch as GetLogDataAPi, but to the all-data endpoints:
            // GetAllLogDataAPiBioTime for 1 and SupremaincApi.GetDataAttendanceSupremainc for 2.
            // Other values return the fresh result unchanged.
            MachineDataResult lstEnrollData = new MachineDataResult();
            SupremaincApi supremaincApi = new SupremaincApi();

            try
            {
                if (machineDataModel.DeviceMachine == 1)
                {
                    if (machineDataModel != null)
                    {
                        lstEnrollData = await GetAllLogDataAPiBioTime(machineDataModel);
                    }
                }
                if (machineDataModel.DeviceMachine == 2)
                {
                    if (machineDataModel != null)
                    {
                        lstEnrollData = await supremaincApi.GetDataAttendanceSupremainc(machineDataModel);
                    }
                }


                return lstEnrollData;
            }
            catch (Exception ex)
            {
                DeviceHelper.CreateErrorFileAndWritError(ex, $"Exception in GetAllLogDataAPiAsync: {ex}");
                throw;
            }
        }

        public async Task<MachineDataResult> GetAllLogDataAPiBioTime(MachineDataModel machineDataModel)
        {
            MachineDataResult lstEnrollData = new MachineDataResult();
            try
            {
                // The month value comes from the static config field, not from machineDataModel,
                // so every device shares the same month count. The success and failure results are
                // shaped as in GetLogDataAPiBioTime.
                string url = $"{machineDataModel.PathUrlSolutionMachine}GetDataAttendanceAll?port={machineDataModel.ApiPort}&month={MonthsCountTransactionBefore}&terminal_sn={machineDataModel.SerialDevice}&machineNumber={machineDataModel.MachineNo}";
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "GET";
                using (var httpResponse = (HttpWebResponse)await httpWebRequest.GetResponseAsync())
                {
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var results = await streamReader.ReadToEndAsync();
                        lstEnrollData.MachineInfos = JsonConvert.DeserializeObject<List<MachineInfo>>(results);
                        lstEnrollData.TotalTransactionCount = lstEnrollData.MachineInfos.Count();
                        lstEnrollData.IsDone = true;
                        lstEnrollData.IsCanceled = false;
                    }
                }

                return lstEnrollData;
            }
            catch (Exception ex)
            {
                DeviceHelper.CreateErrorFileAndWritError(ex, $"Exception in GetAllLogDataAPiBioTime: {ex}");
                lstEnrollData.TotalTransactionCount = 0;
                lstEnrollData.IsDone = false;
                lstEnrollData.IsCanceled = true;
                return lstEnrollData;
            }
        }


        public int GetDataAttendanceCount(MachineDataModel machineDataModel)
        {
            try
            {
                var PathUrlSolution = machineDataModel.PathUrlSolutionMachine;
                // This route is sent PortNo, where the other routes send ApiPort.
                string url = PathUrlSolution + String.Format($"GetDataAttendanceCount" + $"?port={machineDataModel.PortNo}&terminal_sn={machineDataModel.SerialDevice}");
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "Get";
                // Synchronous request. The body is parsed as a JSON integer, so a body of 42
                // returns 42. Any failure is logged and returns 0, which callers cannot tell apart
                // from an empty log.
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    var result = streamReader.ReadToEnd();
                    return JsonConvert.DeserializeObject<int>(result);
                }
            }
            catch (Exception ex)
            {
                DeviceHelper.CreateErrorFileAndWritError(ex, $"GetDataAttendanceCount");
                return 0;
            }
        }
        #endregion


        public async Task<MachineDataResult> GetLogDataTodayWithTimeoutAsync(ZkemClient objZkeeper, int machineNumber, int timeoutInMinutes)
        {

            // The token source cancels itself once the timeout elapses. Passing its token to
            // Task.Run only stops the work from starting if it is already cancelled. After that,
            // cancellation is noticed only by the per-record check inside the loop, and
            // RefreshData and the bulk load run to completion.
            using (CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromMinutes(timeoutInMinutes)))
            {
                // The lambda writes into this captured object. Awaiting the task makes those
                // writes visible before the object is returned.
                MachineDataResult machineDataResult = new MachineDataResult
                {
                    MachineInfos = new List<MachineInfo>()
                };
                List<MachineInfo> lstEnrollData = new List<MachineInfo>();
                int totalTransCount = 0;

                try
                {
                    await Task.Run(() =>
                    {
                        objZkeeper.RefreshData(machineNumber);
                        if (objZkeeper.ReadAllGLogData(machineNumber))
                        {
                            string sdwEnrollNumber = string.Empty;
                            int idwVerifyMode, idwInOutMode, idwYear, idwMonth, idwDay, idwHour, idwMinute, idwSecond;
                            int idwWorkcode = 0;
                            string logTime;
                            while (objZkeeper.SSR_GetGeneralLogData(machineNumber, out sdwEnrollNumber, out idwVerifyMode, out idwInOutMode, out idwYear, out idwMonth, out idwDay, out idwHour, out idwMinute, out idwSecond, ref idwWorkcode))
                            {
                                // Checked before each record is processed. On cancel, the lambda
                                // returns normally without raising an exception. The result keeps
                                // the count and empty list it was created with, marked IsCanceled
                                // true.
                                if (cts.Token.IsCancellationRequested)
                                {
                                    machineDataResult.IsDone = false;
                                    machineDataResult.IsCanceled = true;
                                    return;
                                }
                                try
                                {
                                    logTime = new DateTime(idwYear, idwMonth, idwDay, idwHour, idwMinute, idwSecond).ToString();
                                }
                                catch (Exception)
                                {
                                    logTime = DateTime.Now.ToLongDateString();
                                }
                                MachineInfo objInfo = new MachineInfo
                                {
                                    MachineNumber = machineNumber,
                                    IndRegID = sdwEnrollNumber,
                                    DateTimeRecord = logTime,
                                    InOut = idwInOutMode.ToString()
                                };
                                // Counts every record, including those the today filter or the
                                // duplicate check drops.
                                totalTransCount++;
                                if (objInfo.DateOnlyRecord == DateTime.Now.Date &&
                                !lstEnrollData.Any(p => p.IndRegID == objInfo.IndRegID && p.DateTimeRecord == objInfo.DateTimeRecord))
                                {
                                    lstEnrollData.Add(objInfo);
                                }
                            }

                            machineDataResult.IsDone = true;
                            machineDataResult.TotalTransactionCount = totalTransCount;
                            machineDataResult.MachineInfos = lstEnrollData;
                        }
                        else
                        {
                            // A refused load sets only IsDone. MachineInfos stays the empty list
                            // from construction, not null as in the synchronous variant.
                            machineDataResult.IsDone = false;
                        }
                    }, cts.Token);

                    return machineDataResult;
                }
                catch (OperationCanceledException ex)
                {
                    DeviceHelper.CreateErrorFileAndWritError(ex, $"Operation timed out.");
                    machineDataResult.IsDone = false;
                    machineDataResult.IsCanceled = true;
                    objZkeeper.Disconnect();
                    return machineDataResult;
                }
                catch (Exception ex)
                {
                    DeviceHelper.CreateErrorFileAndWritError(ex, ex.Message);
                    machineDataResult.IsDone = false;
                    machineDataResult.IsCanceled = false;
                    return machineDataResult;
                }
                finally
                {
                    // Runs after every outcome. A disconnect failure is only logged, so the result
                    // already chosen is still returned.
                    try
                    {
                        objZkeeper.Disconnect();
                    }
                    catch (Exception exY)
                    {
                        DeviceHelper.CreateErrorFileAndWritError(exY, exY.Message);
                    }
                }
            }
        }
        /// <summary>
        /// Integer-ID, minute-precision counterpart of GetLogDataTodayWithTimeoutAsync with the
        /// same cancellation handling. On a refused load it sets the count and the empty list
        /// explicitly, and it leaves disconnecting solely to the finally.
        /// </summary>
        public async Task<MachineDataResult> GetLogDataTodayOtherDeviceWithTimeoutAsync(ZkemClient objZkeeper, int machineNumber, int timeoutInMinutes)
        {
            using (CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromMinutes(timeoutInMinutes)))
            {
                MachineDataResult machineDataResult = new MachineDataResult
                {
                    MachineInfos = new List<MachineInfo>()
                };
                List<MachineInfo> lstEnrollData = new List<MachineInfo>();
                int totalTransCount = 0;

                try
                {
                    await Task.Run(() =>
                    {
                        objZkeeper.RefreshData(machineNumber);
                        if (objZkeeper.ReadAllGLogData(machineNumber))
                        {
                            int idwTMachineNumber = 0;
                            int idwEnrollNumber = 0;
                            int idwEMachineNumber = 0;
                            int idwVerifyMode = 0;
                            int idwInOutMode = 0;
                            int idwYear = 0;
                            int idwMonth = 0;
                            int idwDay = 0;
                            int idwHour = 0;
                            int idwMinute = 0;
                            string logTime;

                            while (objZkeeper.GetGeneralLogData(machineNumber, ref idwTMachineNumber, ref idwEnrollNumber, ref idwEMachineNumber
                                                                , ref idwVerifyMode, ref idwInOutMode, ref idwYear, ref idwMonth, ref idwDay
                                                                , ref idwHour, ref idwMinute))
                            {
                                if (cts.Token.IsCancellationRequested)
                                {
                                    machineDataResult.IsDone = false;
                                    machineDataResult.IsCanceled = true;
                                    return;
                                }
                                try
                                {
                                    // Seconds are fixed at 0, so a user's same-minute punches
                                    // share one timestamp text, and the duplicate check keeps only
                                    // the first.
                                    logTime = new DateTime(idwYear, idwMonth, idwDay, idwHour, idwMinute, 0).ToString();
                                }
                                catch (Exception)
                                {
                                    logTime = DateTime.Now.ToLongDateString();
                                }
                                MachineInfo objInfo = new MachineInfo
                                {
                                    MachineNumber = machineNumber,
                                    IndRegID = idwEnrollNumber.ToString(),
                                    DateTimeRecord = logTime,
                                    InOut = idwInOutMode.ToString()
                                };

                                totalTransCount++;
                                if (objInfo.DateOnlyRecord == DateTime.Now.Date &&
                                 !lstEnrollData.Any(p => p.IndRegID == objInfo.IndRegID && p.DateTimeRecord == objInfo.DateTimeRecord))
                                {
                                    lstEnrollData.Add(objInfo);
                                }
                            }

                            machineDataResult.IsDone = true;
                            machineDataResult.IsCanceled = false;
                            machineDataResult.TotalTransactionCount = totalTransCount;
                            machineDataResult.MachineInfos = lstEnrollData;
                        }
                        else
                        {
                            machineDataResult.IsDone = false;
                            machineDataResult.IsCanceled = false;

                            // totalTransCount is still 0 here because no record was read, and the
                            // list is the empty one created above.
                            machineDataResult.TotalTransactionCount = totalTransCount;
                            machineDataResult.MachineInfos = lstEnrollData;
                        }
                    }, cts.Token);

                    return machineDataResult;
                }
                catch (OperationCanceledException ex)
                {
                    DeviceHelper.CreateErrorFileAndWritError(ex, $"Operation timed out.");
                    machineDataResult.IsDone = false;
                    machineDataResult.IsCanceled = true;
                    return machineDataResult;
                }
                catch (Exception ex)
                {
                    DeviceHelper.CreateErrorFileAndWritError(ex, ex.Message);
                    machineDataResult.IsDone = false;
                    machineDataResult.IsCanceled = false;
                    return machineDataResult;
                }
                finally
                {
                    try
                    {
                        objZkeeper.Disconnect();
                    }
                    catch (Exception exY)
                    {
                        DeviceHelper.CreateErrorFileAndWritError(exY, exY.Message);
                    }
                }
            }
        }
        /// <summary>
        /// The lambda returns a result object, and the awaited value replaces machineDataResult. On
        /// success it is a new object carrying the filtered list. On a refused load or a cancel it
        /// is the object created before the try.
        /// </summary>
        public async Task<MachineDataResult> GetLogDataWithTimeoutAsync(ZkemClient objZkeeper, int machineNumber, int monthsCountTransactionBefore, int timeoutInMinutes)
        {
            using (CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromMinutes(timeoutInMinutes)))
            {
                MachineDataResult machineDataResult = new MachineDataResult
                {
                    MachineInfos = new List<MachineInfo>()
                };
                List<MachineInfo> lstAllLogData = new List<MachineInfo>();
                List<MachineInfo> lstFilteredData = new List<MachineInfo>();
                int totalTransCount = 0;

                try
                {
                    machineDataResult = await Task.Run(() =>
                    {
                        objZkeeper.RefreshData(machineNumber);
                        // A refused load returns the original object marked not done and not
                        // cancelled, with its empty list.
                        if (!objZkeeper.ReadAllGLogData(machineNumber))
                        {
                            machineDataResult.IsDone = false;
                            machineDataResult.IsCanceled = false;
                            return machineDataResult;
                        }

                        string sdwEnrollNumber = string.Empty;
                        int idwVerifyMode, idwInOutMode, idwYear, idwMonth, idwDay, idwHour, idwMinute, idwSecond;
                        int idwWorkcode = 0;

                        while (objZkeeper.SSR_GetGeneralLogData(machineNumber, out sdwEnrollNumber, out idwVerifyMode, out idwInOutMode, out idwYear, out idwMonth, out idwDay, out idwHour, out idwMinute, out idwSecond, ref idwWorkcode))
                        {
                            string logTime = string.Empty;
                            try
                            {
                                logTime = new DateTime(idwYear, idwMonth, idwDay, idwHour, idwMinute, idwSecond).ToString();
                            }
                            catch (Exception)
                            {
                                logTime = DateTime.Now.ToLongDateString();
                            }

                            MachineInfo objInfo = new MachineInfo
                            {
                                MachineNumber = machineNumber,
                                IndRegID = sdwEnrollNumber,
                                DateTimeRecord = logTime,
                                InOut = idwInOutMode.ToString()
                            };
                            // Each record is counted and stored before the cancellation check. A
                            // cancel then returns the original object, so the partial count and
                            // list are discarded.
                            totalTransCount++;
                            lstAllLogData.Add(objInfo);
                            if (cts.Token.IsCancellationRequested)
                            {
                                machineDataResult.IsDone = false;
                                machineDataResult.IsCanceled = true;
                                return machineDataResult;
                            }
                        }

                        // Filtered only after the full read: records on or after today minus N
                        // months, with no upper bound and no duplicate check.
                        // GetLogDataWithTimeout bounds both ends and removes duplicates.
                        lstFilteredData = lstAllLogData
                            .Where(p => p.DateOnlyRecord.Date >= DateTime.Today.AddMonths(-monthsCountTransactionBefore).Date)
                            .ToList();

                        // A fresh object is built rather than filling the captured one, so the
                        // success result carries only the values set here.
                        machineDataResult = new MachineDataResult
                        {
                            IsDone = true,
                            IsCanceled = false,
                            TotalTransactionCount = totalTransCount,
                            MachineInfos = lstFilteredData
                        };

                        return machineDataResult;
                    }, cts.Token);

                    return machineDataResult;
                }
                catch (Exception ex)
                {
                    // This single catch also receives the TaskCanceledException raised when the
                    // token was cancelled before Task.Run started. That case is reported with
                    // IsCanceled false, like any other error.
                    DeviceHelper.CreateErrorFileAndWritError(ex, ex.Message);
                    machineDataResult.IsDone = false;
                    machineDataResult.IsCanceled = false;
                    return machineDataResult;
                }
                finally
                {
                    try
                    {
                        objZkeeper.Disconnect();
                    }
                    catch (Exception exy)
                    {
                        DeviceHelper.CreateErrorFileAndWritError(exy, exy.Message);
                    }
                }
            }
        }
        /// <summary>
        /// Integer-ID, minute-precision counterpart of GetLogDataWithTimeoutAsync, with the same
        /// result states, the same lower-bound-only month filter and the same discard-on-cancel
        /// behaviour.
        /// </summary>
        public async Task<MachineDataResult> GetLogDataOtherDeviceWithTimeoutAsync(ZkemClient objZkeeper, int machineNumber, int monthsCountTransactionBefore, int timeoutInMinutes)
        {
            using (CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromMinutes(timeoutInMinutes)))
            {
                MachineDataResult machineDataResult = new MachineDataResult
                {
                    MachineInfos = new List<MachineInfo>()
                };
                List<MachineInfo> lstAllLogData = new List<MachineInfo>();
                List<MachineInfo> lstFilteredData = new List<MachineInfo>();
                int totalTransCount = 0;

                try
                {
                    machineDataResult = await Task.Run(() =>
                    {
                        objZkeeper.RefreshData(machineNumber);
                        if (!objZkeeper.ReadAllGLogData(machineNumber))
                        {
                            machineDataResult.IsDone = false;
                            machineDataResult.IsCanceled = false;
                            return machineDataResult;
                        }

                        int idwTMachineNumber = 0;
                        int idwEnrollNumber = 0;
                        int idwEMachineNumber = 0;
                        int idwVerifyMode = 0;
                        int idwInOutMode = 0;
                        int idwYear = 0;
                        int idwMonth = 0;
                        int idwDay = 0;
                        int idwHour = 0;
                        int idwMinute = 0;

                        while (objZkeeper.GetGeneralLogData(machineNumber, ref idwTMachineNumber, ref idwEnrollNumber, ref idwEMachineNumber
                                                            , ref idwVerifyMode, ref idwInOutMode, ref idwYear, ref idwMonth, ref idwDay
                                                            , ref idwHour, ref idwMinute))
                        {
                            string logTime;

                            try
                            {
                                // Seconds are fixed at 0. With no duplicate check in this method,
                                // same-minute punches all stay in the list with identical
                                // timestamp text.
                                logTime = new DateTime(idwYear, idwMonth, idwDay, idwHour, idwMinute, 0).ToString();
                            }
                            catch (Exception)
                            {
                                logTime = DateTime.Now.ToLongDateString();
                            }
                            MachineInfo objInfo = new MachineInfo
                            {
                                MachineNumber = machineNumber,
                                IndRegID = idwEnrollNumber.ToString(),
                                DateTimeRecord = logTime,
                                InOut = idwInOutMode.ToString()
                            };

                            totalTransCount++;
                            lstAllLogData.Add(objInfo);

                            if (cts.Token.IsCancellationRequested)
                            {
                                machineDataResult.IsDone = false;
                                machineDataResult.IsCanceled = true;
                                return machineDataResult;
                            }
                        }

                        // Compares DateOnlyRecord's date with today minus N months, so the window
                        // has a lower bound only.
                        lstFilteredData = lstAllLogData
                            .Where(p => p.DateOnlyRecord.Date >= DateTime.Today.AddMonths(-monthsCountTransactionBefore).Date)
                            .ToList();

                        machineDataResult = new MachineDataResult
                        {
                            IsDone = true,
                            IsCanceled = false,
                            TotalTransactionCount = totalTransCount,
                            MachineInfos = lstFilteredData
                        };

                        return machineDataResult;
                    }, cts.Token);

                    return machineDataResult;
                }
                catch (Exception ex)
                {
                    DeviceHelper.CreateErrorFileAndWritError(ex, ex.Message);
                    machineDataResult.IsDone = false;
                    machineDataResult.IsCanceled = false;
                    return machineDataResult;
                }
                finally
                {
                    try
                    {
                        objZkeeper.Disconnect();
                    }
                    catch (Exception exy)
                    {
                        DeviceHelper.CreateErrorFileAndWritError(exy, exy.Message);
                    }
                }
            }
        }
    }
}
