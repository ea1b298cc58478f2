using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using BioMetrixCore;
using BLL.Machine.MachineApp;
using BLL.Machine.Utilities;
using Dapper;
using MachineApp;
using MachineApp.Helper;
using MySql.Data.MySqlClient;
using Npgsql;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>
    /// 007/006: device reads through ZkemClient and DeviceManipulator, and a fingerprint transfer,
    /// on the zkemkeeper stand-in (a device file per address in the folder ZKEM_DEVICES names).
    /// </summary>
    [Collection("Attendance databases")]
    public class Part007Tests
    {
        private static readonly string Today = DateTime.Today.ToString("yyyy-MM-dd");

        private static string Device(string ip, params string[] lines)
        {
            var dir = Path.Combine(Path.GetTempPath(), "hrsuite-zkem-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllLines(Path.Combine(dir, ip + "_4370.txt"), lines);
            Environment.SetEnvironmentVariable("ZKEM_DEVICES", dir);
            return dir;
        }

        private static ZkemClient Connected(string ip)
        {
            var client = new ZkemClient((sender, action) => { });
            Assert.True(client.Connect_Net(ip, 4370));
            return client;
        }

        [Fact]
        public void TodayReadKeepsTodaysPunchesOnceAndCountsEveryRecord()
        {
            Device("10.0.0.5",
                "log|1001|1|0|" + Today + " 07:58:12|0",
                "log|1001|1|0|" + Today + " 07:58:12|0",
                "log|1002|1|1|" + Today + " 16:01:05|0",
                "log|1002|1|0|2020-01-05 08:00:00|0");

            var result = new DeviceManipulator().GetLogDataTodayWithTimeout(Connected("10.0.0.5"), 1, 1);

            Assert.True(result.IsDone);
            Assert.False(result.IsCanceled);
            Assert.Equal(4, result.TotalTransactionCount);
            Assert.Equal(new[] { "1001", "1002" }, result.MachineInfos.Select(p => p.IndRegID).ToArray());
            Assert.Equal(new[] { "0", "1" }, result.MachineInfos.Select(p => p.InOut).ToArray());
            Assert.Equal("07:58:12", result.MachineInfos.First().TimeOnlyRecord);
        }

        [Fact]
        public void ReadsFromADeviceThatIsNotReachedGiveNothing()
        {
            Device("10.0.0.6", "log|1001|1|0|" + Today + " 07:58:12|0");
            var client = new ZkemClient((sender, action) => { });

            Assert.False(client.Connect_Net("10.0.0.7", 4370));
            var result = new DeviceManipulator().GetLogDataTodayWithTimeout(client, 1, 1);
            Assert.False(result.IsDone);
            Assert.False(result.IsCanceled);
            Assert.Null(result.MachineInfos);
        }

        [Fact]
        public void MonthsWindowDropsOlderLogsButCountsThem()
        {
            Device("10.0.0.8",
                "log|1001|1|0|" + Today + " 07:58:12|0",
                "log|1001|1|1|" + DateTime.Today.AddMonths(-5).ToString("yyyy-MM-dd") + " 16:00:00|0");

            var logs = new DeviceManipulator().GetLogData(Connected("10.0.0.8"), 1, 1, out int total);

            Assert.Equal(2, total);
            Assert.Single(logs);
            Assert.Equal(DateTime.Today, logs[0].DateOnlyRecord);
        }

        [Fact]
        public void FingerprintTransferCopiesUserCardAndTemplateBetweenTheGroupsMachines()
        {
            var dir = Device("10.0.0.9",
                "user|1001|Ahmed|12|0|True|55501",
                "tmp|1001|0|1|TEMPLATE-A",
                "tmp|1001|3|1|TEMPLATE-D");
            File.WriteAllText(Path.Combine(dir, "10.0.0.10_4370.txt"), "");
            AttendanceDb.Clear(72);

            var users = AttendanceDb.MachineApp(p =>
            {
                p.AddMachine("10.0.0.9", 1);
                p.AddMachine("10.0.0.10", 2);
                return p.TransferFingerprint("10.0.0.9", "10.0.0.10", "1001");
            }, "GroupCode", "72");

            Assert.Equal(new[] { "1001|Ahmed|55501|TEMPLATE-A,TEMPLATE-D" }, users);
        }

        [Fact]
        public void TransferScreenCopiesTheTickedUsersInOneSyncAndListsThemInItsHistory()
        {
            var dir = Device("10.0.0.12", "user|1201|Ahmed|12|0|True|55501", "tmp|1201|0|1|TEMPLATE-A", "user|1202|Sara|34|0|True|55502");
            File.WriteAllText(Path.Combine(dir, "10.0.0.13_4370.txt"), "");
            AttendanceDb.Clear(73);
            Environment.SetEnvironmentVariable("DISPLAY", AttendanceDb.Display.Value);   // the screen is a form

            var history = AttendanceDb.MachineApp(p =>
            {
                p.AddMachine("10.0.0.12", 1);
                p.AddMachine("10.0.0.13", 2);
                return p.TransferFingerprintScreen("10.0.0.12", "10.0.0.13", "1201", "1202");
            }, "GroupCode", "73");

            Assert.Equal(new[] { "10.0.0.12|10.0.0.13|1201|Ahmed", "10.0.0.12|10.0.0.13|1202|Sara" }, history);
        }

        [Fact]
        public void TransferScreenConnectsAgainInOneClickAfterADeviceIsSwitchedOff()
        {
            var dir = Device("10.0.0.16", "user|1601|Ahmed|12|0|True|55501");
            File.WriteAllText(Path.Combine(dir, "10.0.0.17_4370.txt"), "");
            AttendanceDb.Clear(74);
            Environment.SetEnvironmentVariable("DISPLAY", AttendanceDb.Display.Value);   // the screen is a form

            var buttons = AttendanceDb.MachineApp(p =>
            {
                p.AddMachine("10.0.0.16", 1);
                p.AddMachine("10.0.0.17", 2);
                return p.TransferScreenReconnect("10.0.0.16", "10.0.0.17");
            }, "GroupCode", "74");

            Assert.Equal(new[] { "Disconnect", "Disconnect" }, buttons);
        }

        [Fact]
        public void TransferScreenRestartsTheTargetItHasJustConnected()
        {
            Device("10.0.0.18", "user|1801|Ahmed|12|0|True|55501");
            AttendanceDb.Clear(75);
            Environment.SetEnvironmentVariable("DISPLAY", AttendanceDb.Display.Value);   // the screen is a form

            var status = AttendanceDb.MachineApp(p =>
            {
                p.AddMachine("10.0.0.18", 1);
                return p.TransferScreenRestartTarget("10.0.0.18");
            }, "GroupCode", "75");

            Assert.Equal("The device is being restarted, Please wait...", status);
        }

        [Fact]
        public void TargetUserListKeepsUsersWithALetterInTheirId()
        {
            Device("10.0.0.14", "user|1401|Ahmed|12|0|True|55501", "user|A1402|Sara|34|0|True|55502");
            var target = new zkemkeeper.CZKEM();
            Assert.True(target.Connect_Net("10.0.0.14", 4370));

            var users = TransferFingerprintFuncation.GetAllUserInfoTO(2, target);

            Assert.Equal(new[] { "1401|1401", "A1402|0" }, users.Select(u => u.EnrollNumber + "|" + u.EnrollNumberInt).ToArray());
        }

        [Fact]
        public void ClosingMailThatCannotBeSentIsLoggedAndTheCloseGoesOn()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string closedPort = ((IPEndPoint)probe.LocalEndpoint).Port.ToString();
            probe.Stop();

            var logged = AttendanceDb.MachineApp(p => p.CloseStep(), "PortNumber", closedPort);

            Assert.Contains(" SendEmail:", logged);
        }

        [Fact]
        public void SupremaDayQueryAsksForTodayInGregorianDatesUnderTheSaudiCulture()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var server = Task.Run(() =>
                {
                    var login = listener.GetContext();
                    login.Response.AddHeader("bs-session-id", "s5401");
                    login.Response.Close();
                    var search = listener.GetContext();
                    string body = new StreamReader(search.Request.InputStream).ReadToEnd();
                    var answer = Encoding.UTF8.GetBytes("{\"EventCollection\":{\"rows\":[]}}");
                    search.Response.OutputStream.Write(answer, 0, answer.Length);
                    search.Response.Close();
                    return body;
                });

                bool done = AttendanceDb.MachineApp(p => p.SupremaToday(prefix.TrimEnd('/'), "ar-SA"));

                Assert.True(done);
                string day = DateTime.UtcNow.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                Assert.Contains("\"values\":[\"" + day + "T00:00:00Z\",\"" + day + "T23:59:59Z\"]", server.Result);
            }
        }

        [Fact]
        public void PullWritesTodaysPunchesOnceAndASecondPullAddsNone()
        {
            string yesterday = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
            Device("10.0.0.11",
                "log|7101|1|0|" + Today + " 07:58:12|0",
                "log|7101|1|1|" + Today + " 16:01:05|0",
                "log|7102|1|4|" + Today + " 08:10:00|0",
                "log|7102|1|1|" + yesterday + " 16:00:00|0");
            AttendanceDb.Clear(71, 7101, 7102);

            var added = AttendanceDb.MachineApp(p =>
            {
                p.AddMachine("10.0.0.11", 5);
                return new[] { p.PullToday(), p.PullToday() };
            }, "GroupCode", "71");

            Assert.Equal(new[] { 3, 0 }, added);
            Assert.Equal(new[] { "7101|" + Today + "|07:58:12|0|5", "7101|" + Today + "|16:01:05|1|5", "7102|" + Today + "|08:10:00|0|5" },
                AttendanceDb.Punches(7101, 7102));
        }

        [Fact]
        public void DatabaseTransferCopiesTodaysSourceRowsOnce()
        {
            AttendanceDb.Clear(0, 7601, 7602);
            AttendanceDb.SqlSource(7601, 1, "07:30:00", "0");
            AttendanceDb.SqlSource(7602, 2, "17:05:09", "1");
            Environment.SetEnvironmentVariable("DISPLAY", AttendanceDb.Display.Value);   // the screen is a form

            var added = AttendanceDb.MachineApp(p => p.DatabaseTransfer(), "WorkOnDay", "0");

            Assert.Equal(0, added[1]);
            Assert.Equal(new[] { "7601|" + Today + "|07:30:00|0|1", "7602|" + Today + "|17:05:09|1|2" }, AttendanceDb.Punches(7601, 7602));
        }
    }

    /// <summary>
    /// The databases 007 and 001 work on: Payroll and Attendance on the SQL Server replacement (127.0.0.1:1433), the device
    /// software databases attendance on PostgreSQL (127.0.0.1:5433) and MariaDB (127.0.0.1:3307). The programs read their
    /// settings once per process, so each case runs them in an application domain of its own whose configuration file is
    /// the program's shipped one with the case's settings over it.
    /// </summary>
    internal static class AttendanceDb
    {
        private const string Payroll = "data source=127.0.0.1;initial catalog=Payroll;user id=sa;password=";
        private const string Attendance = "data source=127.0.0.1;initial catalog=Attendance;user id=sa;password=";
        public const string Postgres = "Server=127.0.0.1;Port=5433;Database=attendance;User Id=attendance;Password=attendance;";
        public const string MariaDb = "Server=127.0.0.1;Port=3307;Database=attendance;User ID=attendance;Password=attendance;";
        private static readonly DateTime Today = DateTime.Today;

        /// <summary>Removes the machines of the group (0: none) and what earlier runs stored or left in the sources for the employees.</summary>
        public static void Clear(int group, params int[] employees)
        {
            using (var db = new SqlConnection(Payroll))
            {
                db.Execute("DELETE FROM MachineData WHERE GroupCode = @group", new { group });
                db.Execute("DELETE FROM TimeCheckInOutPureData WHERE EmployeeCode IN @employees", new { employees });
                db.Execute("DELETE FROM Employees WHERE EmployeeCode IN @employees", new { employees });
            }
            using (var db = new SqlConnection(Attendance))
                db.Execute("DELETE FROM SSTData WHERE EmployeeCode IN @employees", new { employees });
            using (var db = new NpgsqlConnection(Postgres))
                db.Execute("DELETE FROM checkinout WHERE userid = ANY(@codes)", new { codes = employees.Select(e => e.ToString()).ToArray() });
            using (var db = new MySqlConnection(MariaDb))
                db.Execute("DELETE FROM checkinout WHERE userid IN @employees", new { employees });
        }

        /// <summary>A punch of today in the SQL Server source table SSTData.</summary>
        public static void SqlSource(int employee, int machine, string time, string inOut)
        {
            using (var db = new SqlConnection(Attendance))
                db.Execute("INSERT INTO SSTData (EmployeeCode, MachineNumber, MyDate, MyTime, InOut) VALUES (@employee, @machine, @Today, @time, @inOut)",
                    new { employee, machine, Today, time, inOut });
        }

        public static void Employee(int employee)
        {
            using (var db = new SqlConnection(Payroll))
                db.Execute("INSERT INTO Employees (EmployeeCode, Name) VALUES (@employee, @name)", new { employee, name = "Employee " + employee });
        }

        /// <summary>The punches stored for the employees, as code|day|time|in-out|machine.</summary>
        public static string[] Punches(params int[] employees)
        {
            using (var db = new SqlConnection(Payroll))
                return db.Query("SELECT EmployeeCode, MyDate, MyTime, InOut, MachineNumber FROM TimeCheckInOutPureData WHERE EmployeeCode IN @employees",
                        new { employees })
                    .Select(r => (string)string.Join("|", r.EmployeeCode, ((DateTime)r.MyDate).ToString("yyyy-MM-dd"), r.MyTime, r.InOut, r.MachineNumber))
                    .OrderBy(p => p, StringComparer.Ordinal).ToArray();
        }

        public static T MachineApp<T>(Func<MachineAppProbe, T> run, params string[] settings)
        {
            return InProgram("MachineApp.exe.config", run, settings);
        }

        /// <summary>Runs the probe in a domain whose configuration is the program's shipped one with the settings over it.</summary>
        public static T InProgram<TProbe, T>(string configFile, Func<TProbe, T> run, params string[] settings) where TProbe : MarshalByRefObject
        {
            var doc = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, configFile));
            var appSettings = doc.Root.Element("appSettings");
            for (int i = 0; i < settings.Length; i += 2)
            {
                var add = appSettings.Elements("add").FirstOrDefault(a => (string)a.Attribute("key") == settings[i]);
                if (add == null)
                    appSettings.Add(add = new XElement("add", new XAttribute("key", settings[i])));
                add.SetAttributeValue("value", settings[i + 1]);
            }
            var config = Path.Combine(Path.GetTempPath(), "hrsuite-" + Guid.NewGuid().ToString("N") + ".config");
            doc.Save(config);
            var domain = AppDomain.CreateDomain("program-" + Guid.NewGuid().ToString("N"), null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                return run((TProbe)domain.CreateInstanceAndUnwrap(typeof(TProbe).Assembly.FullName, typeof(TProbe).FullName));
            }
            finally
            {
                AppDomain.Unload(domain);
                File.Delete(config);
            }
        }

        /// <summary>
        /// A display for the forms: DISPLAY when it is set, else an Xvfb of the test run's own (Xvfb picks a free number).
        /// </summary>
        public static readonly Lazy<string> Display = new Lazy<string>(() =>
        {
            var display = Environment.GetEnvironmentVariable("DISPLAY");
            if (!string.IsNullOrEmpty(display))
                return display;
            var xvfb = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -screen 0 1280x800x24 -nolisten tcp")
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            xvfb.BeginErrorReadLine();
            EventHandler stop = (sender, e) => { try { xvfb.Kill(); } catch (InvalidOperationException) { } };
            AppDomain.CurrentDomain.DomainUnload += stop;
            AppDomain.CurrentDomain.ProcessExit += stop;
            return ":" + xvfb.StandardOutput.ReadLine().Trim();
        });
    }

    /// <summary>MachineApp's jobs as the program runs them, in a domain of their own (see AttendanceDb).</summary>
    public class MachineAppProbe : MarshalByRefObject
    {
        public MachineAppProbe()
        {
            // Program.Main's database check; it keeps the connection for the helpers.
            AppConfiguration.SetConnectionString();
        }

        /// <summary>A stand-in clock of the configured group as a row of MachineData.</summary>
        public void AddMachine(string ip, int machineNo)
        {
            MachinesBll.AddMachineData(new MachineDataModel
            {
                MachineNo = machineNo, MachineName = "Clock " + machineNo, IPAddress = ip, PortNo = 4370, InVal = "0,4", OutVal = "1",
                MachinDirection = 2, IsActive = true, GroupCode = AppConfiguration.GroupCode.Single(), DeviceMachine = 1
            });
        }

        /// <summary>One sync of the group's machine as FrmMain runs it outside the WorkOnDay window: the rows it added.</summary>
        public int PullToday()
        {
            var machine = MachinesBll.GetMachineDataByGroupCode(AppConfiguration.GroupCode).Single();
            if (!DeviceHelper.ConnectMachinesLocalAsync(machine).Result)
                return -1;
            var result = DeviceHelper.GetLogDataTodayAsync(machine, 1).Result;
            DeviceHelper.ProcessTransferMachineTransactionToday(machine, result.MachineInfos, out int added);
            return added;
        }

        /// <summary>
        /// The transfer screen's steps: the machines of the group (LoadMachineFrom/LoadMachineTo), the target's function
        /// (MachinesBll.GetMachineDataById), the user read from one and written to the other; the target's users after.
        /// </summary>
        public string[] TransferFingerprint(string fromIp, string toIp, string enrollNumber)
        {
            var machines = MachinesBll.GetMachineDataByGroupCode(AppConfiguration.GroupCode);
            var from = machines.Single(m => m.IPAddress == fromIp);
            var to = machines.Single(m => m.IPAddress == toIp);
            int functionTo = MachinesBll.GetMachineDataById(to.IPAddress);
            var source = new zkemkeeper.CZKEM();
            var target = new zkemkeeper.CZKEM();
            if (!source.Connect_Net(from.IPAddress, from.PortNo) || !target.Connect_Net(to.IPAddress, to.PortNo))
                return null;
            var user = TransferFingerprintFuncation.GetUserInfo(source, enrollNumber);
            TransferFingerprintFuncation.SetUserInfo(2, target, user, functionTo);

            var copied = new zkemkeeper.CZKEM();
            copied.Connect_Net(to.IPAddress, to.PortNo);
            return TransferFingerprintFuncation.GetAllUserInfoFrom(1, true, copied)
                .Select(u => string.Join("|", u.EnrollNumber, u.Name, u.CardNumber,
                    string.Join(",", TransferFingerprintFuncation.GetUserInfo(copied, u.EnrollNumber).FingetPrintList.Select(f => f.TmpData))))
                .ToArray();
        }

        /// <summary>
        /// The program run (Program.Main), Transfer fingerprint opened from its menu and worked as a user does (history
        /// file of an earlier run removed): both machines connected, the users ticked, Sync (from another working folder);
        /// the History tab's rows after.
        /// A dialog the screen opens is closed; the program is closed at the end.
        /// </summary>
        public string[] TransferFingerprintScreen(string fromIp, string toIp, params string[] enrollNumbers)
        {
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TransferFingerprintHistory.xml"));
            return OnTransferScreen((screen, find) =>
            {
                ((ComboBox)find("cBoxMachineFrom")).SelectedValue = fromIp;
                ((ComboBox)find("cBoxMachineTO")).SelectedValue = toIp;
                Click(screen, "btnConnectFrom");
                Click(screen, "btnConnectsTo");
                foreach (DataGridViewRow row in ((DataGridView)find("dataGridInformation")).Rows)
                    row.Cells["checkBoxColumn"].Value = enrollNumbers.Contains(row.Cells["EnrollNumber"].Value as string);
                var closeDialogs = new System.Windows.Forms.Timer { Interval = 1000 };
                closeDialogs.Tick += (s, a) => Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => f.Close());
                closeDialogs.Start();
                // The program started from another folder than its own (as a shortcut's "Start in" may).
                string before = Environment.CurrentDirectory;
                Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "hrsuite-007-" + Guid.NewGuid().ToString("N"))).FullName;
                Click(screen, "btnTransferEmployeeFingerprint");
                Environment.CurrentDirectory = before;
                closeDialogs.Dispose();
                return ((DataGridView)find("GridViewTransferFingerprintHistory")).Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow)
                    .Select(r => string.Join("|", r.Cells["DeviceIPFrom"].Value, r.Cells["DeviceIPTo"].Value, r.Cells["EnrollNumber"].Value, r.Cells["Name"].Value))
                    .ToArray();
            });
        }

        /// <summary>
        /// The program run, Transfer fingerprint opened from its menu with both machines connected, each then reported
        /// switched off by its client (the "Disconnected" event the client raises on the screen), and Connect clicked once
        /// on each: the buttons' texts after. The program is closed at the end.
        /// </summary>
        public string[] TransferScreenReconnect(string fromIp, string toIp) => OnTransferScreen((screen, find) =>
        {
            ((ComboBox)find("cBoxMachineFrom")).SelectedValue = fromIp;
            ((ComboBox)find("cBoxMachineTO")).SelectedValue = toIp;
            Click(screen, "btnConnectFrom");
            Click(screen, "btnConnectsTo");
            Call(screen, "RaiseDeviceEventFrom", screen.objZkeeperFrom, "Disconnected");
            Call(screen, "RaiseDeviceEventTo", screen.objZkeeperTo, "Disconnected");
            Click(screen, "btnConnectFrom");
            Click(screen, "btnConnectsTo");
            return new[] { find("btnConnectFrom").Text, find("btnConnectsTo").Text };
        });

        /// <summary>
        /// The program run, Transfer fingerprint opened from its menu, the target machine connected and its Restart clicked
        /// (the question answered Yes): the status line after. The program is closed at the end.
        /// </summary>
        public string TransferScreenRestartTarget(string toIp) => OnTransferScreen((screen, find) =>
        {
            ((ComboBox)find("cBoxMachineTO")).SelectedValue = toIp;
            Click(screen, "btnConnectsTo");
            var answerYes = new System.Windows.Forms.Timer { Interval = 1000 };
            answerYes.Tick += (s, a) => Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => f.DialogResult = DialogResult.Yes);
            answerYes.Start();
            Click(screen, "btnRestartDeviceTo");
            answerYes.Dispose();
            return find("lblStatus").Text;
        });

        /// <summary>
        /// The program run (Program.Main) and Transfer fingerprint opened from its menu; work is done on the screen (find:
        /// its control of the name) once the program is idle, and its answer given back. The program is closed at the end.
        /// </summary>
        private static T OnTransferScreen<T>(Func<TransferFingerprint, Func<string, Control>, T> work)
        {
            T answer = default(T);
            Exception failure = null;
            EventHandler idle = null;
            idle = (sender, e) =>
            {
                Application.Idle -= idle;
                try
                {
                    Click(Application.OpenForms.OfType<FrmMain>().Single(), "menuTransferFingerprint");
                    var screen = Application.OpenForms.OfType<TransferFingerprint>().Single();
                    answer = work(screen, name => screen.Controls.Find(name, true).Single());
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
                Application.Exit();
            };
            Application.Idle += idle;
            AppDomain.CurrentDomain.ExecuteAssembly(typeof(FrmMain).Assembly.Location);
            return failure == null ? answer : throw new InvalidOperationException("the screen failed", failure);
        }

        /// <summary>The form's handler of a click on the named control, called as a click calls it.</summary>
        private static void Click(Form form, string name) => Call(form, name + "_Click", null, EventArgs.Empty);

        private static void Call(Form form, string method, params object[] args) =>
            form.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args);

        /// <summary>The day's events asked of a Suprema server (BioStar API at the address) by a program running under the culture.</summary>
        public bool SupremaToday(string address, string culture)
        {
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo(culture);
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(culture);
            var machine = new MachineDataModel { PathUrlSolutionMachine = address, UserNameSolution = "admin", PasswordSolution = "secret", SerialDevice = "5401", DeviceMachine = 2 };
            return new SupremaincApi().GetDataAttendanceTodaySupremainc(machine).Result.IsDone;
        }

        /// <summary>
        /// What the program runs when it closes or restarts (its ApplicationExit handler, the closing mail): what it added
        /// to its error log meanwhile.
        /// </summary>
        public string CloseStep()
        {
            string log = AppDomain.CurrentDomain.BaseDirectory + @"\Error\Error" + DeviceHelper.GetIPAddress() + ".txt";
            string before = File.Exists(log) ? File.ReadAllText(log) : string.Empty;
            typeof(FrmMain).Assembly.GetType("MachineApp.Program").GetMethod("Application_ApplicationExit", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { null, EventArgs.Empty });
            string after = File.Exists(log) ? File.ReadAllText(log) : string.Empty;
            return after.Substring(before.Length);
        }

        /// <summary>
        /// The Database transfer screen shown, and its background work run twice as its timer runs it: the new rows the
        /// screen shows after each run.
        /// </summary>
        public int[] DatabaseTransfer()
        {
            using (var form = new FrmDataBaseTransfer())
            {
                form.Show();
                var grid = (DataGridView)form.Controls.Find("DataBaseGridViewRow", true).Single();
                var doWork = typeof(FrmDataBaseTransfer).GetMethod("bakWorker_DataBaseTransfer_DoWork", BindingFlags.Instance | BindingFlags.NonPublic);
                return Enumerable.Range(0, 2).Select(run =>
                {
                    doWork.Invoke(form, new object[] { null, new DoWorkEventArgs(form.TransferMachineDataList) });
                    return Convert.ToInt32(grid.Rows[0].Cells["NewAddRow"].Value);
                }).ToArray();
            }
        }
    }

    /// <summary>
    /// 001: TransferDataService's reading of its settings, the choice of source, and the HTTP source.
    /// The service reads its settings once per process, so each case runs it in an application
    /// domain of its own whose configuration file holds the settings of that case.
    /// </summary>
    [Collection("Attendance databases")]
    public class Part001Tests
    {
        public class ServiceProbe : MarshalByRefObject
        {
            public string Settings()
            {
                var service = new TransferDataService();
                return string.Join(";", service.AttendanceType, service.NumberOfMachine, service.GetAPIDurationDays,
                    string.Join(",", service.InArray), string.Join(",", service.OutArray), service.IsUseGetAPI, service.IsUsePostAPI);
            }

            public string[] Dates()
            {
                var date = new DateTime(2024, 3, 11);
                return new[]
                {
                    TransferDataService.ConvertDateCalendar(date.AddHours(15), "G", "en-GB", "dd/MM/yyyy", -1),
                    TransferDataService.ConvertDateCalendar(date, "X", "en-US", "dd/MM/yyyy")
                };
            }

            public string[] Punches(DateTime from, DateTime to)
            {
                return new TransferDataService().MatrixMachineData(from, to)
                    .Select(p => string.Join("|", p.EmployeeCode, p.InOut, p.MachineNumber, p.MyDate.ToString("yyyy-MM-dd"), p.MyTime)).ToArray();
            }
        }

        private static T Service<T>(Func<ServiceProbe, T> read, params string[] settings)
        {
            var config = Path.Combine(Path.GetTempPath(), "hrsuite-service-" + Guid.NewGuid().ToString("N") + ".config");
            var adds = new StringBuilder();
            for (int i = 0; i < settings.Length; i += 2)
                adds.Append("<add key=\"" + settings[i] + "\" value=\"" + settings[i + 1] + "\" />");
            File.WriteAllText(config, "<?xml version=\"1.0\"?><configuration><appSettings>" + adds + "</appSettings></configuration>");
            var domain = AppDomain.CreateDomain("service-" + Guid.NewGuid().ToString("N"), null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                return read((ServiceProbe)domain.CreateInstanceAndUnwrap(typeof(ServiceProbe).Assembly.FullName, typeof(ServiceProbe).FullName));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        public class ServiceRun : MarshalByRefObject
        {
            /// <summary>The service as its console start runs it: OnStart's loops, on threads of this domain.</summary>
            public void Start()
            {
                new TransferDataService().Start();
            }
        }

        [Theory]
        [InlineData("sql")]
        [InlineData("postgresql")]
        [InlineData("mysql")]
        public void SourceDatabaseCopiesTodaysPunches(string provider)
        {
            var today = DateTime.Today.ToString("yyyy-MM-dd");
            string[] settings = { "AttendanceType", "2", "Provider", provider, "WorkOnDay", "0", "TableName", "checkinout", "EmpCol", "userid",
                "MachinNoCol", "sensorid", "MyDateCol", "checktime", "LogTimeCol", "checktime", "InOutCol", "checktype" };
            int[] codes;
            string[] expected;
            if (provider == "sql")
            {
                // Employees of the payroll database only, and not the overtime machine (OvertimeMachineNo 4).
                codes = new[] { 7301, 7302 };
                AttendanceDb.Clear(0, codes);
                AttendanceDb.Employee(7301);
                AttendanceDb.SqlSource(7301, 1, "07:45:00", "0");
                AttendanceDb.SqlSource(7301, 4, "12:00:00", "1");
                AttendanceDb.SqlSource(7302, 1, "07:50:00", "0");
                settings = new[] { "AttendanceType", "2", "Provider", "sql", "WorkOnDay", "0" };
                expected = new[] { "7301|" + today + "|07:45:00|0|1" };
            }
            else if (provider == "postgresql")
            {
                // Codes other than 0 are taken as out.
                codes = new[] { 7401 };
                AttendanceDb.Clear(0, codes);
                using (var db = new NpgsqlConnection(AttendanceDb.Postgres))
                    db.Execute("INSERT INTO checkinout (userid, checktime, checktype, sensorid) VALUES (@id, @a, '0', 'CL1'), (@id, @b, '5', 'CL1'), (@id, @c, '0', 'CL1')",
                        new { id = "7401", a = DateTime.Today.AddHours(7.75), b = DateTime.Today.AddHours(17), c = DateTime.Today.AddDays(-1).AddHours(8) });
                expected = new[] { "7401|" + today + "|07:45:00|0|CL1", "7401|" + today + "|17:00:00|1|CL1" };
            }
            else
            {
                codes = new[] { 7501 };
                AttendanceDb.Clear(0, codes);
                using (var db = new MySqlConnection(AttendanceDb.MariaDb))
                    db.Execute("INSERT INTO checkinout (userid, checktime, checktype, sensorid) VALUES (7501, @a, '0', '1'), (7501, @b, '1', '1')",
                        new { a = DateTime.Today.AddHours(7.75), b = DateTime.Today.AddDays(-1).AddHours(17) });
                // The MySQL connection string the service builds names no port: the port goes with the server name.
                settings = settings.Concat(new[] { "ServerNameConnection", "127.0.0.1;Port=3307" }).ToArray();
                expected = new[] { "7501|" + today + "|07:45:00|0|1" };
            }

            var stored = AttendanceDb.InProgram("BioMetrixCore.exe.config", (ServiceRun s) =>
            {
                s.Start();
                for (int i = 0; i < 120 && AttendanceDb.Punches(codes).Length < expected.Length; i++)
                    Thread.Sleep(500);
                Thread.Sleep(500);
                return AttendanceDb.Punches(codes);
            }, settings);

            Assert.Equal(expected, stored);
        }

        [Fact]
        public void SqlSourceFiltersEmployeesOnTheConfiguredCodeColumn()
        {
            // A source table whose employee column is not named EmployeeCode: EmpCol names it.
            int[] codes = { 7311 };
            AttendanceDb.Clear(0, codes);
            AttendanceDb.Employee(7311);
            AttendanceDb.SqlSource(7311, 1, "07:40:00", "0");
            using (var db = new SqlConnection("data source=127.0.0.1;initial catalog=Attendance;user id=sa;password="))
                db.Execute("IF OBJECT_ID(N'dbo.SSTDataByCode') IS NULL EXEC(N'CREATE VIEW dbo.SSTDataByCode AS SELECT EmployeeCode AS Code, MachineNumber, MyDate, MyTime, InOut FROM SSTData')");

            var stored = AttendanceDb.InProgram("BioMetrixCore.exe.config", (ServiceRun s) =>
            {
                s.Start();
                for (int i = 0; i < 60 && AttendanceDb.Punches(codes).Length == 0; i++)
                    Thread.Sleep(500);
                return AttendanceDb.Punches(codes);
            }, "AttendanceType", "2", "Provider", "sql", "WorkOnDay", "0", "TableName", "SSTDataByCode", "EmpCol", "Code");

            Assert.Equal(new[] { "7311|" + DateTime.Today.ToString("yyyy-MM-dd") + "|07:40:00|0|1" }, stored);
        }

        [Fact]
        public void SettingsFallBackToTheirDefaultsAndParseTheCodeLists()
        {
            Assert.Equal("2;1;0;3,0;1;False;True", Service(p => p.Settings(),
                "Provider", "sql", "AccessPath", "", "NumberOfMachine", "x", "In2", "3,x", "Out2", "", "PostAPI", "http://127.0.0.1:9/"));
            Assert.Equal("4;3;7;0;1;True;False", Service(p => p.Settings(),
                "Provider", "mysql", "AccessPath", "", "AttendanceType", "4", "NumberOfMachine", "3", "GetAPIDurationDays", "7", "GetAPI", "http://127.0.0.1:9/"));
        }

        [Fact]
        public void DatesDropTheTimeAndShiftByTheOffsetAndUnknownCalendarsGiveNothing()
        {
            // Hijri ("H") is left out: Mono's culture data offer no HijriCalendar for ar-SA.
            var dates = Service(p => p.Dates(), "Provider", "sql", "AccessPath", "");

            Assert.Equal("10/03/2024", dates[0]);
            Assert.Equal("", dates[1]);
        }

        [Fact]
        public void WebApiSourceMapsPunchesAndTreatsNoRecordsAsEmpty()
        {
            string body = "{\"template-data\":[{\"USERID\":\"1001\",\"EntryExitType\":1,\"EventDateTime\":\"05/03/2024 07:58:12\",\"MasterControlID\":7}]}";
            string query = null, auth = null;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); } catch { return; }
                    query = ctx.Request.Url.Query;
                    auth = ctx.Request.Headers["Authorization"];
                    var bytes = Encoding.UTF8.GetBytes(body);
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
            }) { IsBackground = true }.Start();
            try
            {
                string[] settings = { "Provider", "sql", "AccessPath", "", "AttendanceType", "4",
                    "GetAPI", $"http://127.0.0.1:{port}/api.svc", "GetAPIUsername", "user", "GetAPIPassword", "pass" };

                Assert.Equal(new[] { "1001|1|7|2024-03-05|07:58:12" }, Service(p => p.Punches(new DateTime(2024, 3, 1), new DateTime(2024, 3, 5)), settings));
                Assert.Contains("date-range=01032024-05032024", Uri.UnescapeDataString(query));
                Assert.Equal("Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("user:pass")), auth);

                body = "No Records Found";
                Assert.Empty(Service(p => p.Punches(DateTime.Today, DateTime.Today), settings));
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
