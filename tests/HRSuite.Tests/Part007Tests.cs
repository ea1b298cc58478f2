using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BioMetrixCore;
using BLL.Machine.Utilities;
using MachineApp.Helper;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>
    /// 007/006: device reads through ZkemClient and DeviceManipulator, and a fingerprint transfer,
    /// on the zkemkeeper stand-in (a device file per address in the folder ZKEM_DEVICES names).
    /// </summary>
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
        public void FingerprintTransferCopiesUserCardAndTemplateToTheOtherDevice()
        {
            var dir = Device("10.0.0.9",
                "user|1001|Ahmed|12|0|True|55501",
                "tmp|1001|0|1|TEMPLATE-A",
                "tmp|1001|3|1|TEMPLATE-D");
            File.WriteAllText(Path.Combine(dir, "10.0.0.10_4370.txt"), "");

            var from = Connected("10.0.0.9");
            var user = TransferFingerprintFuncation.GetUserInfo(from, "1001");
            Assert.Equal(2, user.FingetPrintList.Count);

            var to = Connected("10.0.0.10");
            Assert.True(TransferFingerprintFuncation.SetUserInfo(2, to, user, null));

            var copied = Connected("10.0.0.10");
            var users = TransferFingerprintFuncation.GetAllUserInfoFrom(1, true, copied);
            Assert.Equal("1001", users.Single().EnrollNumber);
            Assert.Equal("Ahmed", users.Single().Name);
            Assert.Equal("55501", users.Single().CardNumber);
            var again = TransferFingerprintFuncation.GetUserInfo(copied, "1001");
            Assert.Equal(new[] { "TEMPLATE-A", "TEMPLATE-D" }, again.FingetPrintList.Select(f => f.TmpData).ToArray());
        }
    }

    /// <summary>
    /// 001: TransferDataService's reading of its settings, the choice of source, and the HTTP source.
    /// The service reads its settings once per process, so each case runs it in an application
    /// domain of its own whose configuration file holds the settings of that case.
    /// </summary>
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
