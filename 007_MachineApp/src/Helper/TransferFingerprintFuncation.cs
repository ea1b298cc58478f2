using MachineApp.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Dapper;
using System.Net.Sockets;

namespace MachineApp.Helper
{
    /// <summary>
    /// Static helpers that read users, cards, fingerprint and face templates from one terminal
    /// through CZKEM and write them to another.
    /// </summary>
    public class TransferFingerprintFuncation
    {

        #region Get UserInfo
        /// <summary>
        /// Get All Users From In Device 
        /// </summary>
        /// <param name="machineNumber"></param>
        /// <param name="FIngerCard"></param>
        /// <param name="objZkeeperFrom"></param>
        /// <returns></returns>
        public static ICollection<UserInfo> GetAllUserInfoFrom(int machineNumber, bool FIngerCard, zkemkeeper.CZKEM objZkeeperFrom)
        {

            List<UserInfo> list = new List<UserInfo>();
            string sEnrollNumber = string.Empty, sName = string.Empty, sCardnumber = string.Empty, sPassword = string.Empty;
            int iPrivilege = 0, iFlag = 0;
            bool bEnabled = true;
            // Both reads load the terminal's data into the SDK before SSR_GetAllUserInfo walks it.
            // The loop ends when that call returns false.
            objZkeeperFrom.ReadAllUserID(machineNumber);
            objZkeeperFrom.ReadAllTemplate(machineNumber);

            while (objZkeeperFrom.SSR_GetAllUserInfo(machineNumber, out sEnrollNumber, out sName, out sPassword, out iPrivilege, out bEnabled))
            {
                if (FIngerCard)
                {
                    // When FIngerCard is false, CardNumber stays empty for every user.
                    objZkeeperFrom.GetStrCardNumber(out sCardnumber);
                }
                UserInfo userInfo = new UserInfo();
                userInfo.MachineNumber = machineNumber;
                userInfo.EnrollNumber = sEnrollNumber;
                userInfo.Name = sName;
                userInfo.Privelage = iPrivilege;
                userInfo.Password = sPassword;
                userInfo.Enabled = bEnabled;
                userInfo.CardNumber = sCardnumber;
                // iFlag is never read from the device here, so it is always "0".
                userInfo.iFlag = iFlag.ToString();
                list.Add(userInfo);
            }
            return list;
        }

        /// <summary>
        /// Get All Users From In Device  Older IZkeeper
        /// </summary>
        /// <param name="machineNumber"></param>
        /// <param name="FIngerCard"></param>
        /// <param name="objZkeeperFromOld"></param>
        /// <returns></returns>
        public static ICollection<UserInfo> GetAllUserInfoFromOld(int machineNumber, bool FIngerCard, zkemkeeper.CZKEM objZkeeperFromOld)
        {
            List<UserInfo> list = new List<UserInfo>();
            string sName = string.Empty, sCardnumber = string.Empty, sPassword = string.Empty;
            int iPrivilege = 0;
            int dwEnrollNumber = 0;
            bool bEnabled = true;
            // The terminal is disabled for the read and enabled again after the loop.
            objZkeeperFromOld.EnableDevice(machineNumber, false);
            objZkeeperFromOld.ReadAllUserID(machineNumber);

            // This older call yields integer enrollment numbers, which are stored in both int and
            // string form.
            while (objZkeeperFromOld.GetAllUserInfo(machineNumber, ref dwEnrollNumber, ref sName, ref sPassword, ref iPrivilege, ref bEnabled))
            {
                if (FIngerCard)
                {
                    objZkeeperFromOld.GetStrCardNumber(out sCardnumber);
                }
                UserInfo userInfo = new UserInfo();
                userInfo.MachineNumber = machineNumber;
                userInfo.EnrollNumberInt = dwEnrollNumber;
                userInfo.EnrollNumber = dwEnrollNumber.ToString();
                userInfo.Name = sName;
                userInfo.Privelage = iPrivilege;
                userInfo.Password = sPassword;
                userInfo.Enabled = bEnabled;
                userInfo.CardNumber = sCardnumber;
                list.Add(userInfo);
            }
            objZkeeperFromOld.EnableDevice(machineNumber, true);
            return list;
        }

        /// <summary>
        /// Get All Users From In Device   TO Machine
        /// </summary>
        /// <param name="machineNumber"></param>
        /// <param name="objZkeeperTO"></param>
        /// <returns></returns>
        public static ICollection<UserInfo> GetAllUserInfoTO(int machineNumber, zkemkeeper.CZKEM objZkeeperTO)
        {

            List<UserInfo> list = new List<UserInfo>();
            string sEnrollNumber = string.Empty, sName = string.Empty, sCardnumber = string.Empty, sPassword = string.Empty;
            int iPrivilege = 0, iFlag = 50;
            bool bEnabled = false;
            objZkeeperTO.ReadAllUserID(machineNumber);
            objZkeeperTO.ReadAllTemplate(machineNumber);
            while (objZkeeperTO.SSR_GetAllUserInfo(machineNumber, out sEnrollNumber, out sName, out sPassword, out iPrivilege, out bEnabled))
            {
                UserInfo userInfo = new UserInfo();
                userInfo.MachineNumber = machineNumber;
                userInfo.EnrollNumber = sEnrollNumber.ToString();

                // A non-numeric or empty id leaves EnrollNumberInt at its default.
                int enrollNumberInt;
                if (!string.IsNullOrEmpty(userInfo.EnrollNumber) && Int32.TryParse(sEnrollNumber, out enrollNumberInt))
                {
                    userInfo.EnrollNumberInt = enrollNumberInt;
                }

                userInfo.Name = sName;
                userInfo.Privelage = iPrivilege;
                userInfo.Password = sPassword;
                userInfo.Enabled = bEnabled;
                // The card number is never read in this method, so it is always empty.
                userInfo.CardNumber = sCardnumber;
                list.Add(userInfo);
            }

            return list;
        }

        /// <summary>
        /// Get All Users From In Device  Older IZkeeper
        /// </summary>
        /// <param name="machineNumber"></param>
        /// <param name="objZkeeperOldTO"></param>
        /// <returns></returns>
        public static ICollection<UserInfo> GetAllUserInfTOOld(int machineNumber, zkemkeeper.CZKEM objZkeeperOldTO)
        {
            List<UserInfo> list = new List<UserInfo>();
            string sName = string.Empty, sCardnumber = string.Empty, sPassword = string.Empty;
            int iPrivilege = 0;
            int dwEnrollNumber = 0;
            int iFlag = 50;
            bool bEnabled = true;
            // The terminal is disabled while users are read and enabled again after the loop.
            objZkeeperOldTO.EnableDevice(machineNumber, false);
            objZkeeperOldTO.ReadAllUserID(machineNumber);
            while (objZkeeperOldTO.GetAllUserInfo(machineNumber, ref dwEnrollNumber, ref sName, ref sPassword, ref iPrivilege, ref bEnabled))
            {
                UserInfo userInfo = new UserInfo();
                userInfo.MachineNumber = machineNumber;
                userInfo.EnrollNumberInt = dwEnrollNumber;
                userInfo.EnrollNumber = dwEnrollNumber.ToString();
                userInfo.Name = sName;
                userInfo.Privelage = iPrivilege;
                userInfo.Password = sPassword;
                userInfo.Enabled = bEnabled;
                userInfo.CardNumber = sCardnumber;

                list.Add(userInfo);
            }

            objZkeeperOldTO.EnableDevice(machineNumber, true);
            return list;
        }

        /// <summary>
        /// Get User Info
        /// </summary>
        /// <param name="objZkeeperFrom"></param>
        /// <param name="dwEnrollNumber"></param>
        /// <returns></returns>
        public static UserInfo GetUserInfo(zkemkeeper.CZKEM objZkeeperFrom, string dwEnrollNumber)
        {
            try
            {
                UserInfo userInfo = new UserInfo();
                userInfo.FingetPrintList.Clear();
                // Parsed before any device call, so an empty or non-numeric enrollment id throws
                // here.
                int iwEnrollNumber = Int32.Parse(dwEnrollNumber);
                int idwErrorCode = 0;
                int tmpLength = 0;
                int idwFingerIndex = 0;
                int iFlag = 1;
                // Every SDK call in this method uses machine number 1, whatever terminal the
                // caller passes.
                int iMachineNumber = 1;
                int iPrivilege = 0;
                int iFaceIndex = 50;
                int countFingers = 1;
                int iLength = 0;
                string tmpData = string.Empty;
                string sName = string.Empty;
                string sPassword = string.Empty;
                string sCardnumber = string.Empty;
                string FaceTmpData = string.Empty;
                byte TmpDatabyte = 0;
                byte FaceTmpDatabyte = 0;
                bool bEnabled = false;
                // The string-id lookup runs first. If the integer-id GetUserInfo also succeeds, it
                // overwrites the same fields.
                if (objZkeeperFrom.SSR_GetUserInfo(iMachineNumber, dwEnrollNumber, out sName, out sPassword, out iPrivilege, out bEnabled))
                {
                    if (!string.IsNullOrEmpty(dwEnrollNumber))
                    {
                        userInfo.EnrollNumber = dwEnrollNumber;
                        userInfo.EnrollNumberInt = iwEnrollNumber;
                        userInfo.Name = sName;
                        userInfo.Password = sPassword;
                        userInfo.Privelage = iPrivilege;
                        userInfo.Enabled = bEnabled;
                    }
                }

                // Adds a fixed one-second wait for every user read.
                System.Threading.Thread.Sleep(1000);



                // GetStrCardNumber returns the card of the user fetched last, so it must follow
                // the user lookup.
                if (objZkeeperFrom.GetStrCardNumber(out sCardnumber))
                {
                    userInfo.CardNumber = sCardnumber;
                }


                if (objZkeeperFrom.GetUserInfo(iMachineNumber, iwEnrollNumber, ref sName, ref sPassword, ref iPrivilege, ref bEnabled))
                {
                    userInfo.EnrollNumber = dwEnrollNumber;
                    userInfo.EnrollNumberInt = iwEnrollNumber;
                    userInfo.Name = sName;
                    userInfo.Password = sPassword;
                    userInfo.Privelage = iPrivilege;
                    userInfo.Enabled = bEnabled;
                }

                // The binary face read is tried first. Only the string fallback fills FaceTmpData,
                // which is the form SetUserInfo uploads.
                if (objZkeeperFrom.GetUserFace(iMachineNumber, dwEnrollNumber, iFaceIndex, ref FaceTmpDatabyte, ref iLength))
                {
                    userInfo.EnrollNumber = dwEnrollNumber;
                    userInfo.FaceIndex = iFaceIndex;
                    userInfo.FaceTmpDatabyte = FaceTmpDatabyte;
                    userInfo.LengthFace = iLength;
                }
                else
                {
                    // These are reset because the failed binary call may have written through its
                    // ref arguments.
                    iFaceIndex = 50;
                    iLength = 0;
                    FaceTmpData = "";

                    if (objZkeeperFrom.GetUserFaceStr(iMachineNumber, dwEnrollNumber, iFaceIndex, ref FaceTmpData, ref iLength))
                    {
                        userInfo.EnrollNumber = dwEnrollNumber;
                        userInfo.FaceIndex = iFaceIndex;
                        userInfo.FaceTmpData = FaceTmpData;
                        userInfo.LengthFace = iLength;
                    }
                }



                // countFingers runs from 1 to 10, giving finger indexes 0 to 9. For each finger
                // the four SDK read variants are tried in order, and the first that succeeds wins.
                while (countFingers < 11)
                {
                    TemFingerPrint temFingerPrint = new TemFingerPrint();
                    if (objZkeeperFrom.GetUserTmpExStr(iMachineNumber, dwEnrollNumber, countFingers - 1, out iFlag, out tmpData, out tmpLength))
                    {
                        temFingerPrint.MachineNumber = iMachineNumber;
                        temFingerPrint.StwEnrollNumber = dwEnrollNumber;
                        temFingerPrint.FingerIndex = countFingers - 1;
                        temFingerPrint.iFlag = iFlag;
                        temFingerPrint.TmpLength = tmpLength;
                        temFingerPrint.TmpData = tmpData;

                    }
                    else if (objZkeeperFrom.GetUserTmpEx(iMachineNumber, dwEnrollNumber, countFingers - 1, out iFlag, out TmpDatabyte, out tmpLength))
                    {
                        temFingerPrint.MachineNumber = iMachineNumber;
                        temFingerPrint.StwEnrollNumber = dwEnrollNumber;
                        temFingerPrint.FingerIndex = countFingers - 1;
                        temFingerPrint.iFlag = iFlag;
                        temFingerPrint.TmpLength = tmpLength;
                        temFingerPrint.TmpDatabyte = TmpDatabyte;
                    }
                    else if (objZkeeperFrom.SSR_GetUserTmpStr(iMachineNumber, dwEnrollNumber, countFingers - 1, out tmpData, out tmpLength))
                    {
                        temFingerPrint.MachineNumber = iMachineNumber;
                        temFingerPrint.StwEnrollNumber = dwEnrollNumber;
                        temFingerPrint.FingerIndex = countFingers - 1;
                        temFingerPrint.TmpLength = tmpLength;
                        temFingerPrint.TmpData = tmpData;
                    }
                    else if (objZkeeperFrom.GetUserTmpStr(iMachineNumber, iwEnrollNumber, countFingers - 1, ref tmpData, ref tmpLength))
                    {
                        temFingerPrint.MachineNumber = iMachineNumber;
                        temFingerPrint.iwEnrollNumber = iwEnrollNumber;
                        temFingerPrint.FingerIndex = countFingers - 1;
                        temFingerPrint.TmpLength = tmpLength;
                        temFingerPrint.TmpData = tmpData;
                    }


                    // A finger is kept only when tmpData is non-empty.
                    if (!string.IsNullOrEmpty(tmpData))
                    {
                        // Fills in whichever id form is missing, so both the integer-id and
                        // string-id write calls in SetUserInfo have a value.
                        if (temFingerPrint.iwEnrollNumber == 0)
                        {
                            temFingerPrint.iwEnrollNumber = int.Parse(temFingerPrint.StwEnrollNumber);
                        }

                        if (string.IsNullOrEmpty(temFingerPrint.StwEnrollNumber))
                        {
                            temFingerPrint.StwEnrollNumber = temFingerPrint.iwEnrollNumber.ToString();
                        }
                        // Both the user and each kept template are forced to machine number 2;
                        // SetUserInfo uses its own machineNumber for the target calls. A
                        // user with no template left here keeps its default MachineNumber.
                        userInfo.MachineNumber = 2;
                        temFingerPrint.MachineNumber = 2;
                        userInfo.FingetPrintList.Add(temFingerPrint);
                    }

                    countFingers = countFingers + 1;
                }

                return userInfo;
            }

            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion Get UserInfo

        #region Set User Info
        /// <summary>
        /// Set UserInfo
        /// </summary>
        /// <param name="machineNumber"></param>
        /// <param name="objZkeeperTo"></param>
        /// <param name="userInfo"></param>
        /// <param name="MachineFuncationTO"></param>
        /// <returns></returns>
        public static bool SetUserInfo(int machineNumber, zkemkeeper.CZKEM objZkeeperTo, UserInfo userInfo, int? MachineFuncationTO)
        {
            try
            {
                string strTmp = null;
                int idwFingerIndex = 0;
                int idwValid = 1;
                // The target terminal is disabled before any write.
                objZkeeperTo.EnableDevice(machineNumber, false);
                // A value of 1 uses the integer-id SetUserInfo path. Any other value, including
                // null, takes the batched SSR path.
                if (MachineFuncationTO == 1)//set all  Data use SetUserInfo
                {
                    if (objZkeeperTo.SetUserInfo(machineNumber, userInfo.EnrollNumberInt, userInfo.Name, userInfo.Password, userInfo.Privelage, userInfo.Enabled))
                    {
                        foreach (var fingetPrint in userInfo.FingetPrintList)
                        {
                            // Each task is waited for before the next starts, so the templates are
                            // written one at a time before the method returns. Each task waits one
                            // second and then writes through the same objZkeeperTo.
                            Task task = Task.Run(() =>
                            {
                                // insert finger prints in another machine
                                System.Threading.Thread.Sleep(1000);
                                if (objZkeeperTo.SetUserTmpStr(machineNumber,
                                                              fingetPrint.iwEnrollNumber,
                                                              fingetPrint.FingerIndex,
                                                              fingetPrint.TmpData))
                                {
                                }

                            });
                            task.Wait();
                        }
                    }
                    objZkeeperTo.EnableDevice(machineNumber, true);
                }
                else //set all  Data use SSR_SetUserInfo
                {
                    // Inside the batch, writes are buffered until BatchUpdate sends them to the
                    // terminal.
                    if (objZkeeperTo.BeginBatchUpdate(machineNumber, idwValid))
                    {
                        if (!string.IsNullOrEmpty(userInfo.CardNumber))
                        {
                            // The card is set before SSR_SetUserInfo so that it attaches to the
                            // user written next.
                            objZkeeperTo.SetStrCardNumber(userInfo.CardNumber);
                        }
                        if (objZkeeperTo.SSR_SetUserInfo(machineNumber, userInfo.EnrollNumber, userInfo.Name, userInfo.Password, userInfo.Privelage, userInfo.Enabled))
                        {
                            bool blSupportPass = objZkeeperTo.IsTFTMachine(machineNumber);


                            foreach (var fingetPrint in userInfo.FingetPrintList)
                            {

                                // The template is converted before writing (the original is used
                                // if conversion fails), and strTmp is the value passed to every
                                // write variant below.
                                if (objZkeeperTo.FPTempConvertStr(fingetPrint.TmpData, ref strTmp, ref idwFingerIndex))
                                {

                                }
                                else
                                {
                                    strTmp = fingetPrint.TmpData;
                                }
                                // The write variants are tried in order: string id with flag 1,
                                // then integer id, then SSR string id.
                                if (objZkeeperTo.SetUserTmpExStr(machineNumber, fingetPrint.StwEnrollNumber, fingetPrint.FingerIndex, 1, strTmp))
                                {

                                }
                                else
                                {
                                    if (objZkeeperTo.SetUserTmpStr(machineNumber, fingetPrint.iwEnrollNumber, fingetPrint.FingerIndex, strTmp))
                                    {

                                    }
                                    else if (objZkeeperTo.SSR_SetUserTmpStr(machineNumber, fingetPrint.StwEnrollNumber, fingetPrint.FingerIndex, strTmp))
                                    {

                                    }
                                }


                            }

                        }

                        // A face is written only when the read found one as a string template,
                        // which means LengthFace is greater than 0 and FaceTmpData is set.
                        if (userInfo.LengthFace > 0 && !string.IsNullOrEmpty(userInfo.FaceTmpData))
                        {
                            if (objZkeeperTo.SetUserFaceStr(machineNumber, userInfo.EnrollNumber, userInfo.FaceIndex, userInfo.FaceTmpData, userInfo.LengthFace))
                            {

                            }
                        }

                    }
                    else
                    {
                        objZkeeperTo.EnableDevice(machineNumber, true);
                        return false;
                    }
                    // RefreshData then has the terminal reload its data, and the device is enabled
                    // again afterwards.
                    objZkeeperTo.BatchUpdate(machineNumber); //upload all the information to the device

                    objZkeeperTo.RefreshData(machineNumber);

                    
                    objZkeeperTo.EnableDevice(machineNumber, true);
                    

                }

                // True means no exception occurred. Individual SDK write failures above do not
                // change the result.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion Set User Info
    }
}
