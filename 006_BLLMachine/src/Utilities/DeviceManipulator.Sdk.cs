using BioMetrixCore;
using MachineApp.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BLL.Machine.Utilities
{
    /// <summary>
    /// The plain SDK reads that the service (001) and MachineTransactionRepository call. Unlike the
    /// timed reads, these leave the connection open, because the callers keep and reuse it.
    /// </summary>
    public partial class DeviceManipulator
    {
        /// <summary>
        /// Every user enrolled on the device.
        /// </summary>
        public ICollection<UserInfo> GetAllUserInfo(ZkemClient objZkeeper, int machineNumber)
        {
            List<UserInfo> lstUsers = new List<UserInfo>();
            string sEnrollNumber, sName, sPassword;
            int iPrivilege;
            bool bEnabled;

            objZkeeper.ReadAllUserID(machineNumber);
            while (objZkeeper.SSR_GetAllUserInfo(machineNumber, out sEnrollNumber, out sName, out sPassword, out iPrivilege, out bEnabled))
            {
                lstUsers.Add(new UserInfo
                {
                    MachineNumber = machineNumber,
                    EnrollNumber = sEnrollNumber,
                    Name = sName,
                    Password = sPassword,
                    Privelage = iPrivilege,
                    Enabled = bEnabled
                });
            }
            return lstUsers;
        }

        /// <summary>
        /// Every log stored on the device.
        /// </summary>
        public ICollection<MachineInfo> GetLogData(ZkemClient objZkeeper, int machineNumber)
        {
            return ReadLogs(objZkeeper, machineNumber);
        }

        /// <summary>
        /// Logs from monthsCountTransactionBefore months back; see the overload with the total count.
        /// </summary>
        public ICollection<MachineInfo> GetLogData(ZkemClient objZkeeper, int machineNumber, int monthsCountTransactionBefore)
        {
            return GetLogData(objZkeeper, machineNumber, monthsCountTransactionBefore, out int totalTransCount);
        }

        /// <summary>
        /// Today's logs only.
        /// </summary>
        public ICollection<MachineInfo> GetLogDataToday(ZkemClient objZkeeper, int machineNumber)
        {
            return ReadLogs(objZkeeper, machineNumber).Where(p => p.DateOnlyRecord == DateTime.Now.Date).ToList();
        }

        private List<MachineInfo> ReadLogs(ZkemClient objZkeeper, int machineNumber)
        {
            List<MachineInfo> lstEnrollData = new List<MachineInfo>();
            string sdwEnrollNumber;
            int idwVerifyMode, idwInOutMode, idwYear, idwMonth, idwDay, idwHour, idwMinute, idwSecond;
            int idwWorkcode = 0;

            if (!objZkeeper.ReadAllGLogData(machineNumber))
                return lstEnrollData;
            while (objZkeeper.SSR_GetGeneralLogData(machineNumber, out sdwEnrollNumber, out idwVerifyMode, out idwInOutMode, out idwYear, out idwMonth, out idwDay, out idwHour, out idwMinute, out idwSecond, ref idwWorkcode))
            {
                lstEnrollData.Add(new MachineInfo
                {
                    MachineNumber = machineNumber,
                    IndRegID = sdwEnrollNumber,
                    DateTimeRecord = new DateTime(idwYear, idwMonth, idwDay, idwHour, idwMinute, idwSecond).ToString(),
                    InOut = idwInOutMode.ToString()
                });
            }
            return lstEnrollData;
        }
    }
}
