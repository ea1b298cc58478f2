using BioMetrixCore;
using BLL.Machine.Utilities;
using BLL.Machine.MachineApp;
using Dapper;
using MachineApp.Models;
using Models.Attendance;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace MachineApp.Helper
{
    /// <summary>
    /// Static front over MachineService that always uses AppConfiguration.AppConnection.
    /// </summary>
    public class MachinesBll
    {
        /// <summary>
        /// Shared by all callers. It is replaced by the last call to GetMachineDataByGroupCode or
        /// GetAllMachineData.
        /// </summary>
        public static List<MachineDataModel> MachinesList { get; set; }

        public static int MonthsCountTransactionBefore
        {
            get
            {
                // TryParse sets v to 0 on failure, so the reassignment is what makes a missing or
                // non-integer setting mean 1. For example, "3" gives 3 and "abc" gives 1.
                if (!int.TryParse(System.Configuration.ConfigurationManager.AppSettings["MonthsCountTransactionBefore"], out var v))
                    v = 1;
                return v;
            }
        }
        /// <summary>
        /// Passed as the event callback to every ZkemClient created below; events reaching it are
        /// not acted on.
        /// </summary>
        private static void RaiseDeviceEvent(object sender, string actionType)
        {
        }



        #region CRUD Machine Data
        /// <summary>
        /// Get Machine Data By GroupCode
        /// </summary>
        /// <param name="groupCode"></param>
        /// <returns></returns>
        public static List<MachineDataModel> GetMachineDataByGroupCode(List<int>groupCode)
        {
            // Also overwrites the shared MachinesList with this group's machines.
            MachinesList = MachineService.GetMachineDataByGroupCode(
                                            AppConfiguration.AppConnection, groupCode);
            return MachinesList;
        }
        /// <summary>
        /// Get All Machine Data
        /// </summary>
        /// <returns></returns>
        public static List<MachineDataModel> GetAllMachineData()
        {
            // Also overwrites the shared MachinesList with every machine.
            MachinesList = MachineService.GetAllMachineData(AppConfiguration.AppConnection);
            return MachinesList;
        }

        public static int GetMachineDataById(string iPAddress)
        {
            return MachineService.GetMachineDataById(
                AppConfiguration.AppConnection,
                iPAddress);
        }
        public static MachineDataModel GetMachineData(string iPAddress)
        {
            return MachineService.GetMachineData(
                AppConfiguration.AppConnection,
                iPAddress);
        }
        /// <summary>
        /// Get Last Machine No 
        /// </summary>
        /// <returns></returns>
        public static int LastMachineNo()
        {
            return MachineService.LastMachineNo(
                AppConfiguration.AppConnection);
        }
        /// <summary>
        /// Add Machine Data
        /// </summary>
        /// <param name="machineDataModel"></param>
        /// <returns></returns>
        public static int AddMachineData(MachineDataModel machineDataModel)
        {
            return MachineService.AddMachineData(
                AppConfiguration.AppConnection,
                machineDataModel);
        }
        /// <summary>
        /// Update Machine Data
        /// </summary>
        /// <param name="machineDataModel"></param>
        /// <returns></returns>
        public static int UpdateMachineData(MachineDataModel machineDataModel)
        {
            return MachineService.UpdateMachineData(
                AppConfiguration.AppConnection,
                machineDataModel);
        }
        /// <summary>
        /// Update Machine Data IsRealTime
        /// </summary>
        /// <param name="machineDataModel"></param>
        /// <returns></returns>
        public static int UpdateMachineDataIsRealTime(MachineDataModel machineDataModel)
        {
            return MachineService.UpdateMachineDataIsRealTime(
                AppConfiguration.AppConnection,
                machineDataModel);
        }

        /// <summary>
        /// DELETE Machine Data By ID
        /// </summary>
        /// <param name="MachineDataCode"></param>
        /// <returns></returns>
        public static int DELETEMachineData(int MachineDataCode)
        {
            return MachineService.DELETEMachineData(
                AppConfiguration.AppConnection,
                 MachineDataCode);
        }
        #endregion


        #region Insert Logs
        /// <summary>
        /// Add TimeCheck InOut Pure Data
        /// </summary>
        /// <param name="timeCheckInOutPureDataModel"></param>
        /// <returns></returns>
        public static int AddTimeCheckInOutPureData(TimeCheckInOutPureDataModel timeCheckInOutPureDataModel)
        {
            return MachineService.AddTimeCheckInOutPureData(
                AppConfiguration.AppConnection,
                timeCheckInOutPureDataModel);
        }
        #endregion Insert Logs

        #region
        public static int GetLocationCodeByEmployeeCode(int employeeCode)
        {
            return MachineService.GetLocationCodeByEmployeeCode(
                AppConfiguration.AppConnection,
                employeeCode);
        }

        #endregion

        /// <summary>
        /// Get Machine Data
        /// </summary>
        /// <param name="lstMachineInfo"></param>
        /// <returns></returns>
        public static List<MachineDataModel> GetMachineData(List<MachineInfo> lstMachineInfo)
        {
            // Reads the stored machine list, connects to each terminal and gathers its recent
            // attendance logs.
            var machines = MachineService.GetMachineData(AppConfiguration.AppConnection);
            var machinesCount = machines.Count;
            // One client per machine, indexed in step with the machines list.
            ZkemClient[] zkeeper = new ZkemClient[machinesCount];
            DeviceManipulator manipulator = new DeviceManipulator();
            // Machines are contacted one after another. One that fails Connect_Net is still
            // returned, with IsDeviceConnected false, and adds no log records.
            for (int i = 0; i <= machinesCount - 1; i++)
            {
                zkeeper[i] = new ZkemClient(RaiseDeviceEvent);

                if (machines[i].HavePassword)
                {
                    // Convert.ToInt32 throws on a non-numeric password, and the same applies to
                    // PortNo below, so a stored value like "12a" aborts the whole loop for every
                    // later machine.
                    zkeeper[i].SetCommPassword(Convert.ToInt32(machines[i].Password));
                }
                machines[i].IsDeviceConnected = zkeeper[i].Connect_Net(
                    machines[i].IPAddress,
                    Convert.ToInt32(machines[i].PortNo));

                if (machines[i].IsDeviceConnected)
                {
                    // Each machine's recent records are appended to the caller's lstMachineInfo,
                    // which is never cleared here. The month window is re-read from config for
                    // every machine, and the record count is discarded.
                    var LogData = manipulator.GetLogData(zkeeper[i], machines[i].MachineNo, (MonthsCountTransactionBefore), out int RecordCount).ToList();
                    lstMachineInfo.AddRange(LogData);
                }
            }

            return machines;
        }
        /// <summary>
        /// Get Machine Data
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static List<MachineDataModel.MachineDataGridModel> GetMachineData(List<MachineDataModel> list)
        {
            // Only these five fields go to the grid; connection state and credentials are left
            // out.
            return list
                     .Select(x => new MachineDataModel.MachineDataGridModel
                     {
                         IPAddress = x.IPAddress,
                         MachineNo = x.MachineNo,
                         GroupCode = x.GroupCode,
                         PortNo = x.PortNo,
                         Status = x.Status
                     }).ToList();
        }

        public static int CreateTableMachineData()
        {
            return MachineService.CreateTableMachineData(AppConfiguration.AppConnection);
        }

    }
}
