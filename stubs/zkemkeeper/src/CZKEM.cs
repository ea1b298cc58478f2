// Stand-in for ZKTeco's Standalone SDK COM class zkemkeeper.CZKEM (fingerprint time clocks).
// No device can be had here, so this is a plain device that keeps the users, fingerprint and face
// templates, cards and attendance logs it was given. Each device is a text file named
// "<ip>_<port>.txt" in the folder named by the ZKEM_DEVICES environment variable (default: the
// "devices" folder beside the program). Connect_Net succeeds only when that file exists; writes
// are saved back to it. Lines of the file, fields separated by '|':
//   user|enrollNumber|name|password|privilege|enabled|card
//   tmp|enrollNumber|fingerIndex|flag|template
//   face|enrollNumber|faceIndex|template
//   log|enrollNumber|verifyMode|inOutMode|yyyy-MM-dd HH:mm:ss|workCode
// Only the members the suite calls are here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace zkemkeeper
{
    public class CZKEM
    {
        private class User { public string Enroll, Name, Password, Card; public int Privilege; public bool Enabled; }
        private class Template { public string Enroll, Data; public int Finger, Flag; }
        private class Face { public string Enroll, Data; public int Index; }
        private class Log { public string Enroll; public int Verify, InOut, WorkCode; public DateTime Time; }

        private static readonly object FileLock = new object();

        private string _file;
        private List<User> _users = new List<User>();
        private List<Template> _templates = new List<Template>();
        private List<Face> _faces = new List<Face>();
        private List<Log> _logs = new List<Log>();
        private int _logCursor = -1;
        private int _userCursor = -1;
        private User _lastUser;
        private string _pendingCard;
        private int _commKey;
        private int _lastError;

        private static string Folder
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("ZKEM_DEVICES");
                return string.IsNullOrEmpty(dir) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices") : dir;
            }
        }

        private bool Connected { get { return _file != null; } }

        public bool Connect_Net(string IPAdd, int Portl)
        {
            var file = Path.Combine(Folder, (IPAdd ?? string.Empty).Trim() + "_" + Portl + ".txt");
            if (!File.Exists(file))
            {
                _lastError = -7;
                return false;
            }
            _file = file;
            Load();
            return true;
        }

        public void Disconnect()
        {
            _file = null;
            _logCursor = -1;
            _userCursor = -1;
        }

        public bool SetCommPassword(int CommKey)
        {
            _commKey = CommKey;
            return true;
        }

        public bool EnableDevice(int dwMachineNumber, bool bFlag) { return Connected; }

        public bool RefreshData(int dwMachineNumber)
        {
            if (!Connected) return false;
            Load();
            return true;
        }

        public bool RestartDevice(int dwMachineNumber)
        {
            if (!Connected) return false;
            Disconnect();
            return true;
        }

        public bool IsTFTMachine(int dwMachineNumber) { return Connected; }

        public bool GetLastError(ref int dwErrorCode)
        {
            dwErrorCode = _lastError;
            return true;
        }

        public bool GetSerialNumber(int dwMachineNumber, out string dwSerialNumber)
        {
            dwSerialNumber = Connected ? "STANDIN-" + Path.GetFileNameWithoutExtension(_file) : string.Empty;
            return Connected;
        }

        public bool GetFirmwareVersion(int dwMachineNumber, ref string strVersion)
        {
            if (!Connected) { _lastError = -1; return false; }
            strVersion = "stand-in";
            return true;
        }

        public bool GetVendor(ref string strVendor)
        {
            if (!Connected) return false;
            strVendor = "stand-in";
            return true;
        }

        public bool GetSDKVersion(ref string strVersion)
        {
            strVersion = "stand-in";
            return true;
        }

        public bool GetWiegandFmt(int dwMachineNumber, ref string sWiegandFmt) { return false; }

        public bool GetDeviceMAC(int dwMachineNumber, ref string sMAC) { return false; }

        // Attendance logs

        public bool ReadAllGLogData(int dwMachineNumber)
        {
            if (!Connected) return false;
            _logCursor = 0;
            return true;
        }

        public bool ReadGeneralLogData(int dwMachineNumber) { return ReadAllGLogData(dwMachineNumber); }

        private Log NextLog()
        {
            if (!Connected || _logCursor < 0 || _logCursor >= _logs.Count) return null;
            return _logs[_logCursor++];
        }

        public bool SSR_GetGeneralLogData(int dwMachineNumber, out string dwEnrollNumber, out int dwVerifyMode, out int dwInOutMode, out int dwYear, out int dwMonth, out int dwDay, out int dwHour, out int dwMinute, out int dwSecond, ref int dwWorkCode)
        {
            var log = NextLog();
            dwEnrollNumber = log?.Enroll ?? string.Empty;
            dwVerifyMode = log?.Verify ?? 0;
            dwInOutMode = log?.InOut ?? 0;
            dwYear = log?.Time.Year ?? 0;
            dwMonth = log?.Time.Month ?? 0;
            dwDay = log?.Time.Day ?? 0;
            dwHour = log?.Time.Hour ?? 0;
            dwMinute = log?.Time.Minute ?? 0;
            dwSecond = log?.Time.Second ?? 0;
            if (log != null) dwWorkCode = log.WorkCode;
            return log != null;
        }

        public bool GetGeneralLogData(int dwMachineNumber, ref int dwTMachineNumber, ref int dwEnrollNumber, ref int dwEMachineNumber, ref int dwVerifyMode, ref int dwInOutMode, ref int dwYear, ref int dwMonth, ref int dwDay, ref int dwHour, ref int dwMinute)
        {
            var log = NextLog();
            // The older call carries integer enroll numbers only.
            while (log != null && !int.TryParse(log.Enroll, out _)) log = NextLog();
            if (log == null) return false;
            dwTMachineNumber = dwMachineNumber;
            dwEMachineNumber = dwMachineNumber;
            dwEnrollNumber = int.Parse(log.Enroll);
            dwVerifyMode = log.Verify;
            dwInOutMode = log.InOut;
            dwYear = log.Time.Year;
            dwMonth = log.Time.Month;
            dwDay = log.Time.Day;
            dwHour = log.Time.Hour;
            dwMinute = log.Time.Minute;
            return true;
        }

        // Users

        public bool ReadAllUserID(int dwMachineNumber)
        {
            if (!Connected) return false;
            _userCursor = 0;
            return true;
        }

        public bool ReadAllTemplate(int dwMachineNumber) { return Connected; }

        private User NextUser()
        {
            if (!Connected || _userCursor < 0 || _userCursor >= _users.Count) return null;
            _lastUser = _users[_userCursor++];
            return _lastUser;
        }

        public bool SSR_GetAllUserInfo(int dwMachineNumber, out string dwEnrollNumber, out string Name, out string Password, out int Privilege, out bool Enabled)
        {
            var user = NextUser();
            dwEnrollNumber = user?.Enroll ?? string.Empty;
            Name = user?.Name ?? string.Empty;
            Password = user?.Password ?? string.Empty;
            Privilege = user?.Privilege ?? 0;
            Enabled = user?.Enabled ?? false;
            return user != null;
        }

        public bool GetAllUserInfo(int dwMachineNumber, ref int dwEnrollNumber, ref string Name, ref string Password, ref int Privilege, ref bool Enabled)
        {
            var user = NextUser();
            while (user != null && !int.TryParse(user.Enroll, out _)) user = NextUser();
            if (user == null) return false;
            dwEnrollNumber = int.Parse(user.Enroll);
            Name = user.Name;
            Password = user.Password;
            Privilege = user.Privilege;
            Enabled = user.Enabled;
            return true;
        }

        private User FindUser(string enroll)
        {
            return Connected ? _users.FirstOrDefault(u => u.Enroll == enroll) : null;
        }

        public bool SSR_GetUserInfo(int dwMachineNumber, string dwEnrollNumber, out string Name, out string Password, out int Privilege, out bool Enabled)
        {
            var user = FindUser(dwEnrollNumber);
            if (user != null) _lastUser = user;
            Name = user?.Name ?? string.Empty;
            Password = user?.Password ?? string.Empty;
            Privilege = user?.Privilege ?? 0;
            Enabled = user?.Enabled ?? false;
            return user != null;
        }

        public bool GetUserInfo(int dwMachineNumber, int dwEnrollNumber, ref string Name, ref string Password, ref int Privilege, ref bool Enabled)
        {
            var user = FindUser(dwEnrollNumber.ToString());
            if (user == null) return false;
            _lastUser = user;
            Name = user.Name;
            Password = user.Password;
            Privilege = user.Privilege;
            Enabled = user.Enabled;
            return true;
        }

        public bool GetStrCardNumber(out string ACardNumber)
        {
            ACardNumber = _lastUser?.Card ?? string.Empty;
            return _lastUser != null && !string.IsNullOrEmpty(_lastUser.Card);
        }

        public bool SetStrCardNumber(string ACardNumber)
        {
            _pendingCard = ACardNumber;
            return true;
        }

        public bool BeginBatchUpdate(int dwMachineNumber, int UpdateFlag) { return Connected; }

        public bool BatchUpdate(int dwMachineNumber)
        {
            if (!Connected) return false;
            Save();
            return true;
        }

        private bool PutUser(string enroll, string name, string password, int privilege, bool enabled)
        {
            if (!Connected || string.IsNullOrEmpty(enroll)) return false;
            var user = FindUser(enroll);
            if (user == null) { user = new User { Enroll = enroll }; _users.Add(user); }
            user.Name = name ?? string.Empty;
            user.Password = password ?? string.Empty;
            user.Privilege = privilege;
            user.Enabled = enabled;
            if (_pendingCard != null) { user.Card = _pendingCard; _pendingCard = null; }
            Save();
            return true;
        }

        public bool SSR_SetUserInfo(int dwMachineNumber, string dwEnrollNumber, string Name, string Password, int Privilege, bool Enabled)
        {
            return PutUser(dwEnrollNumber, Name, Password, Privilege, Enabled);
        }

        public bool SetUserInfo(int dwMachineNumber, int dwEnrollNumber, string Name, string Password, int Privilege, bool Enabled)
        {
            return PutUser(dwEnrollNumber.ToString(), Name, Password, Privilege, Enabled);
        }

        // Fingerprint and face templates

        private Template FindTemplate(string enroll, int finger)
        {
            return Connected ? _templates.FirstOrDefault(t => t.Enroll == enroll && t.Finger == finger) : null;
        }

        public bool GetUserTmpExStr(int dwMachineNumber, string dwEnrollNumber, int dwFingerIndex, out int Flag, out string TmpData, out int TmpLength)
        {
            var t = FindTemplate(dwEnrollNumber, dwFingerIndex);
            Flag = t?.Flag ?? 0;
            TmpData = t?.Data ?? string.Empty;
            TmpLength = TmpData.Length;
            return t != null;
        }

        public bool GetUserTmpEx(int dwMachineNumber, string dwEnrollNumber, int dwFingerIndex, out int Flag, out byte TmpData, out int TmpLength)
        {
            // Templates are kept as text; the binary form is not offered.
            Flag = 0;
            TmpData = 0;
            TmpLength = 0;
            return false;
        }

        public bool SSR_GetUserTmpStr(int dwMachineNumber, string dwEnrollNumber, int dwFingerIndex, out string TmpData, out int TmpLength)
        {
            var t = FindTemplate(dwEnrollNumber, dwFingerIndex);
            TmpData = t?.Data ?? string.Empty;
            TmpLength = TmpData.Length;
            return t != null;
        }

        public bool GetUserTmpStr(int dwMachineNumber, int dwEnrollNumber, int dwFingerIndex, ref string TmpData, ref int TmpLength)
        {
            var t = FindTemplate(dwEnrollNumber.ToString(), dwFingerIndex);
            if (t == null) return false;
            TmpData = t.Data;
            TmpLength = t.Data.Length;
            return true;
        }

        public bool FPTempConvertStr(string TmpData1, ref string TmpData2, ref int Size)
        {
            // One template format only, so the template stays as it is.
            TmpData2 = TmpData1;
            Size = TmpData1?.Length ?? 0;
            return TmpData1 != null;
        }

        private bool PutTemplate(string enroll, int finger, int flag, string data)
        {
            if (FindUser(enroll) == null || string.IsNullOrEmpty(data)) return false;
            var t = FindTemplate(enroll, finger);
            if (t == null) { t = new Template { Enroll = enroll, Finger = finger }; _templates.Add(t); }
            t.Flag = flag;
            t.Data = data;
            Save();
            return true;
        }

        public bool SetUserTmpExStr(int dwMachineNumber, string dwEnrollNumber, int dwFingerIndex, int Flag, string TmpData)
        {
            return PutTemplate(dwEnrollNumber, dwFingerIndex, Flag, TmpData);
        }

        public bool SSR_SetUserTmpStr(int dwMachineNumber, string dwEnrollNumber, int dwFingerIndex, string TmpData)
        {
            return PutTemplate(dwEnrollNumber, dwFingerIndex, 1, TmpData);
        }

        public bool SetUserTmpStr(int dwMachineNumber, int dwEnrollNumber, int dwFingerIndex, string TmpData)
        {
            return PutTemplate(dwEnrollNumber.ToString(), dwFingerIndex, 1, TmpData);
        }

        public bool GetUserFace(int dwMachineNumber, string dwEnrollNumber, int dwFaceIndex, ref byte TmpData, ref int TmpLength)
        {
            // Faces are kept as text; the binary form is not offered.
            return false;
        }

        public bool GetUserFaceStr(int dwMachineNumber, string dwEnrollNumber, int dwFaceIndex, ref string TmpData, ref int TmpLength)
        {
            var f = Connected ? _faces.FirstOrDefault(x => x.Enroll == dwEnrollNumber && x.Index == dwFaceIndex) : null;
            if (f == null) return false;
            TmpData = f.Data;
            TmpLength = f.Data.Length;
            return true;
        }

        public bool SetUserFaceStr(int dwMachineNumber, string dwEnrollNumber, int dwFaceIndex, string TmpData, int TmpLength)
        {
            if (FindUser(dwEnrollNumber) == null || string.IsNullOrEmpty(TmpData)) return false;
            _faces.RemoveAll(x => x.Enroll == dwEnrollNumber && x.Index == dwFaceIndex);
            _faces.Add(new Face { Enroll = dwEnrollNumber, Index = dwFaceIndex, Data = TmpData });
            Save();
            return true;
        }

        // The device file

        private void Load()
        {
            lock (FileLock)
            {
                _users = new List<User>();
                _templates = new List<Template>();
                _faces = new List<Face>();
                _logs = new List<Log>();
                foreach (var line in File.ReadAllLines(_file))
                {
                    var f = line.Split('|');
                    switch (f[0].Trim())
                    {
                        case "user":
                            _users.Add(new User { Enroll = f[1], Name = f[2], Password = f[3], Privilege = int.Parse(f[4]), Enabled = bool.Parse(f[5]), Card = f.Length > 6 ? f[6] : string.Empty });
                            break;
                        case "tmp":
                            _templates.Add(new Template { Enroll = f[1], Finger = int.Parse(f[2]), Flag = int.Parse(f[3]), Data = f[4] });
                            break;
                        case "face":
                            _faces.Add(new Face { Enroll = f[1], Index = int.Parse(f[2]), Data = f[3] });
                            break;
                        case "log":
                            _logs.Add(new Log { Enroll = f[1], Verify = int.Parse(f[2]), InOut = int.Parse(f[3]), Time = DateTime.ParseExact(f[4], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), WorkCode = f.Length > 5 ? int.Parse(f[5]) : 0 });
                            break;
                    }
                }
            }
        }

        private void Save()
        {
            if (!Connected) return;
            var lines = new List<string>();
            lines.AddRange(_users.Select(u => string.Join("|", "user", u.Enroll, u.Name, u.Password, u.Privilege, u.Enabled, u.Card)));
            lines.AddRange(_templates.Select(t => string.Join("|", "tmp", t.Enroll, t.Finger, t.Flag, t.Data)));
            lines.AddRange(_faces.Select(x => string.Join("|", "face", x.Enroll, x.Index, x.Data)));
            lines.AddRange(_logs.Select(l => string.Join("|", "log", l.Enroll, l.Verify, l.InOut, l.Time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), l.WorkCode)));
            lock (FileLock)
            {
                File.WriteAllLines(_file, lines);
            }
        }
    }
}
