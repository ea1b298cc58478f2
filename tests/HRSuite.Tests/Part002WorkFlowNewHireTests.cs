using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Dapper;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using SST.Integration;
using Xunit;
using static HRSuite.Tests.JsonAnswer;
using static HRSuite.Tests.OnRequest;

namespace HRSuite.Tests
{
    /// <summary>
    /// 002's new hire request screen (NewHireRequestController) on the SQL Server replacement, with the user admin in the
    /// session: a request for an employee code of the test's own, on a one-step track admin signs, signed through
    /// NewHireRequestSignatureController.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowNewHireTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        /// <summary>Runs a test's body in an application domain rooted at the site (the signature link reads the site's settings).</summary>
        private static void InSite(string body) => SiteDomain.Run("erpweb-newhire", typeof(Part002WorkFlowNewHireTests), body);

        private static T Open<T>(T controller) where T : Controller
        {
            var user = new LoggedUser { UserCode = 1, UserName = "admin", IsAdmin = 1, IsSST = true, EmployeeCode = 1, LocationCode = 1, SelectedBranchId = 1,
                SelectedBranch = new BranchModel { BranchId = 1, Name = "Main", BranchAppConnection = Branch }, UserPrivileges = Enumerable.Range(1, 60000).ToList(),
                UserEmployees = new List<int> { 1 }, Client = new ClientModel { ClientCode = 1 } };
            // a request of the site: the request folder is mapped under the site (Server.MapPath)
            SignedIn.Begin("newhire", user, Branch, new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("WorkFlow/NewHireRequest", "", new StringWriter())));
            return SignedIn.Open(controller, new RouteCollection());
        }

        private static T Sql<T>(string sql, object parameters = null)
        {
            using (var connection = new SqlConnection(Branch))
                return connection.ExecuteScalar<T>(sql, parameters);
        }

        /// <summary>A request for an employee code nobody has, on a one-step track of its own that admin signs.</summary>
        private static NewHireRequestModel Request()
        {
            int employee = Sql<int>("SELECT ISNULL(MAX(c), 0) + 1 FROM (SELECT MAX(EmployeeCode) AS c FROM Employee UNION ALL SELECT MAX(EmployeeCode) FROM WF_NewHireRequest) x");
            int track = Sql<int>("INSERT INTO WF_Track (TrackName, TrackNameEn, RequestTypeId, IsOrdered) OUTPUT INSERTED.TrackId VALUES (N'مسار', @name, 5, 1)",
                new { name = "New hire track " + employee });
            Sql<int>("INSERT INTO WF_TrackDetail (TrackId, StepNumber, UserId) VALUES (@track, 1, 1)", new { track });
            return new NewHireRequestModel
            {
                EmployeeCode = employee, Name = "New hire " + employee, Arabic_Name = "موظف جديد", TrackCode = track, GenderCode = 1, CreatedBy = 1, CreationDate = DateTime.Now,
                SalaryDetails = new List<SalaryDetailModel> { new SalaryDetailModel { BandCode = 1, Amount = 1500, LocalAmount = 1500 } }
            };
        }

        private static int Code(int? employee) =>
            Sql<int>("SELECT NewHireRequestCode FROM WF_NewHireRequest WHERE EmployeeCode = @employee AND MainType = 0", new { employee });

        [Fact]
        public void NewHireIsFiledListedSignedCancelledAndItsCancelDeleted() => InSite(nameof(NewHireIsFiledListedSignedCancelledAndItsCancelDeletedInSite));

        private static void NewHireIsFiledListedSignedCancelledAndItsCancelDeletedInSite()
        {
            var model = Request();
            Answer(true, Open(new NewHireRequestController()).Save(model));
            int code = Code(model.EmployeeCode);

            var listed = (DataSourceResult)Assert.IsType<JsonResult>(Open(new NewHireRequestController())
                .NewHireRequest_Read(new DataSourceRequest { Page = 1, PageSize = 100000 }, new RequestSearch())).Data;
            Assert.Contains(listed.Data.Cast<NewHireRequestModel>(), r => r.NewHireRequestCode == code && r.Name == model.Name);
            Assert.Contains("Thousand", Sql<string>("SELECT LocalAmountNumberingEn FROM WF_NewHireRequestSalaryDetail WHERE NewHireRequestCode = @code", new { code }));

            int signature = Sql<int>("SELECT NewHireRequestSignatureCode FROM WF_NewHireRequestSignature WHERE NewHireRequestCode = @code AND UserCode = 1 AND Turn = 0", new { code });
            Answer(true, Open(new NewHireRequestSignatureController()).Save(new List<NewHireRequestSignatureModel>
            {
                new NewHireRequestSignatureModel { NewHireRequestSignatureCode = signature, NewHireRequestCode = code, StepNumber = 1, Approved = 1 }
            }));
            Assert.Equal(1, Sql<int>("SELECT DepartmentApproval FROM WF_NewHireRequest WHERE NewHireRequestCode = @code", new { code }));
            Answer(false, Open(new NewHireRequestController()).Delete(code));

            Answer(true, Open(new NewHireRequestController()).Cancel(code));
            int cancel = Sql<int>("SELECT NewHireRequestCode FROM WF_NewHireRequest WHERE CancelRequestNumber = @code AND MainType = 1", new { code });
            Assert.True(Sql<bool>("SELECT Closed FROM WF_NewHireRequest WHERE NewHireRequestCode = @code", new { code }));

            Answer(true, Open(new NewHireRequestController()).Delete(cancel));
            Assert.Equal(0, Sql<int>("SELECT COUNT(1) FROM WF_NewHireRequest WHERE NewHireRequestCode = @cancel", new { cancel }));
            Assert.False(Sql<bool>("SELECT Closed FROM WF_NewHireRequest WHERE NewHireRequestCode = @code", new { code }));
        }

        [Fact]
        public void ASecondRequestForTheSameEmployeeCodeIsRefused() => InSite(nameof(ASecondRequestForTheSameEmployeeCodeIsRefusedInSite));

        private static void ASecondRequestForTheSameEmployeeCodeIsRefusedInSite()
        {
            var model = Request();
            Answer(true, Open(new NewHireRequestController()).Save(model));
            var again = Request();
            again.EmployeeCode = model.EmployeeCode;
            var refused = Open(new NewHireRequestController()).Save(again);
            Assert.Equal(NewHireRequestRes.CannotRepeatedEmpCode, Field(refused, "message"));
        }

        /// <summary>
        /// A new employees request (the ERP web API's, signed on the Workflow API's: the stand-in on 127.0.0.1:8090) filed through its
        /// screen on a one-step track admin signs: the request's signature list is its own one row.
        /// </summary>
        [Fact]
        public void ANewEmployeesRequestsSignatureListIsItsOwn()
        {
            int number = new Random().Next(1000, int.MaxValue);
            int track = Sql<int>("INSERT INTO WF_Track (TrackName, TrackNameEn, RequestTypeId, IsOrdered) OUTPUT INSERTED.TrackId VALUES (N'مسار', @name, 16, 1)",
                new { name = "New employees track " + number });
            Sql<int>("INSERT INTO WF_TrackDetail (TrackId, StepNumber, UserId) VALUES (@track, 1, 1)", new { track });
            var service = new ApiWorkFlowService(new IntegrationManager(), null);
            var screen = Open(new NewEmployeesRequestController(service));
            foreach (var api in new[] { ClientApi.ERP, ClientApi.Workflow })
                ((LoggedUser)HttpContext.Current.Session["LoggedUser"]).Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)api, ApiUrl = "http://127.0.0.1:8090/" + api, IsActive = true });
            Answer(true, OnSite(() => screen.Save(new NewEmployeesRequestModel { RequiredNumber = number, RequestDate = DateTime.Today, TrackCode = track, CreatedBy = 1 })));
            int code = Rows<NewEmployeesRequestGridModel>(screen.NewEmployeesRequest_Read(All, new RequestSearch()).Result).Single(p => p.RequiredNumber == number).NewEmployeesRequestCode.Value;
            Assert.Equal(code, Assert.Single(service.GetNewEmployeesRequestsSignatures(code).Result.Response).NewEmployeesRequestCode);
        }

        /// <summary>
        /// The new hire report service (ReportNewHireRequestServiceController) on a report of the requests whose select command ends
        /// in WHERE, with a subreport of its own kind: asked for with "column=value$" after its name, the report and its subreport
        /// list the filed request holding that value, its name as well as its code.
        /// </summary>
        [Fact]
        public void TheNewHireReportAndItsSubreportListTheRequestHoldingTheValueAskedFor_ANameAsWellAsACode() =>
            InSite(nameof(TheNewHireReportAndItsSubreportListTheRequestHoldingTheValueAskedForInSite));

        private static void TheNewHireReportAndItsSubreportListTheRequestHoldingTheValueAskedForInSite()
        {
            var model = Request();
            Answer(true, Open(new NewHireRequestController()).Save(model));
            int code = Code(model.EmployeeCode);
            string folder = "App_Data/Branch1/Temp/" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(HttpContext.Current.Server.MapPath("~/" + folder));
            File.WriteAllText(HttpContext.Current.Server.MapPath("~/" + folder + "/NewHires.trdx"), "<Report Name=\"New hires\" DataSource=\"rows\"><DataSources>" +
                "<SqlDataSource Name=\"rows\" SelectCommand=\"SELECT NewHireRequestCode, Name FROM WF_NewHireRequest WHERE \" /></DataSources><Items><DetailSection Name=\"detail\">" +
                "<Items><SubReport Name=\"employee\"><ReportSource><UriReportSource Uri=\"NewHireEmployee.trdx\" /></ReportSource></SubReport></Items></DetailSection></Items></Report>");
            File.WriteAllText(HttpContext.Current.Server.MapPath("~/" + folder + "/NewHireEmployee.trdx"), "<Report Name=\"New hire employee\" DataSource=\"rows\"><DataSources>" +
                "<SqlDataSource Name=\"rows\" SelectCommand=\"SELECT Name, EmployeeCode FROM WF_NewHireRequest WHERE \" /></DataSources></Report>");
            try
            {
                foreach (var filter in new[] { "NewHireRequestCode=" + code, "Name=" + model.Name })
                {
                    var answer = new ERPWeb.Areas.WorkFlow.Controllers.Reports.ReportNewHireRequestServiceController().Get(folder + "/NewHires.trdx?" + filter + "$");
                    string pdf = Encoding.ASCII.GetString(answer.Content.ReadAsByteArrayAsync().Result);
                    Assert.Contains(code + " | " + model.Name, pdf);
                    Assert.Contains(model.Name + " | " + model.EmployeeCode, pdf);
                }
            }
            finally
            {
                Directory.Delete(HttpContext.Current.Server.MapPath("~/" + folder), true);
            }
        }
    }
}
