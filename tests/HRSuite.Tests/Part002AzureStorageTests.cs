using System;
using System.IO;
using System.Web;
using System.Web.SessionState;
using Azure;
using ERPWeb.Helper;
using Models.Common;
using Models.SSTWebClients;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>
    /// 002's file storage: AzureStorageManagement as the employee image screen (Personal/Employee SaveEmployeeImage)
    /// calls it when WFWorkedAzure says Azure, with the account from 002's own Web.config (Plan1), against the Azure
    /// Files replacement on 127.0.0.1:10004 (build/azurefiles.sh). Runs in an application domain with that Web.config.
    /// </summary>
    public class Part002AzureStorageTests
    {
        public class EmployeeImages : MarshalByRefObject
        {
            /// <summary>The screen's upload of an employee's image; then where the helper's client for it points, and its bytes there.</summary>
            public Tuple<string, byte[]> Save(int clientCode, int branchId, string employeeCode, byte[] png)
            {
                // Built before the request starts System.Web, whose configuration reads no Web.config out of a web host.
                AzureStorageManagement storageManagement = new AzureStorageManagement(AzureServicePlanEnum.Plan1, "EmployeesImage", employeeCode);
                var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
                SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("az", new SessionStateItemCollection(),
                    new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
                context.Session["LoggedUser"] = new LoggedUser { SelectedBranchId = branchId, Client = new ClientModel { ClientCode = clientCode } };
                HttpContext.Current = context;

                using (MemoryStream ms = new MemoryStream(png))
                {
                    storageManagement.UploadFile("", "0.Png", ms);
                }
                // The helper's synchronous client: its asynchronous calls lose HttpContext.Current here after their first await.
                var file = storageManagement.GetFileNotAsync("", "0.Png");
                using (var saved = new MemoryStream())
                {
                    file.Download().Value.Content.CopyTo(saved);
                    return Tuple.Create(file.ShareName + "/" + file.Path, saved.ToArray());
                }
            }
        }

        private static T Run<T>(Func<EmployeeImages, T> job)
        {
            string webConfig = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "002_ERPWeb", "Web.config"));
            var domain = AppDomain.CreateDomain("erpweb-azure-" + Guid.NewGuid().ToString("N"), null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = webConfig });
            // An application path for System.Web, whose configuration (machine-wide only, out of a web host) the SDK's
            // WebRequest reads once a request has started.
            domain.SetData(".appVPath", "/");
            domain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            try
            {
                return job((EmployeeImages)domain.CreateInstanceAndUnwrap(typeof(EmployeeImages).Assembly.FullName, typeof(EmployeeImages).FullName));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void EmployeeImageLandsInTheClientsShareAndASecondOneReplacesIt()
        {
            string employee = new Random().Next(100000, 999999).ToString();
            byte[] first = new byte[5000], second = { 0x89, 0x50, 0x4E, 0x47 };
            new Random(3).NextBytes(first);

            var saved = Run(s => s.Save(1, 3, employee, first));
            var replaced = Run(s => s.Save(1, 3, employee, second));

            Assert.Equal("000001/3/EmployeesImage/" + employee + "/0.Png", saved.Item1);
            Assert.Equal(first, saved.Item2);
            Assert.Equal(second, replaced.Item2);
        }

        [Fact]
        public void AClientWithoutAShareGetsShareNotFound()
        {
            // Client 2's share, 000002, was never made; the screen logs the error and answers Result=false.
            var error = Assert.Throws<RequestFailedException>(() => Run(s => s.Save(2, 3, "1001", new byte[] { 1 })));

            Assert.Equal("ShareNotFound", error.ErrorCode);
        }
    }
}
