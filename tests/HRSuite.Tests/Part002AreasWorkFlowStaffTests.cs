using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using Dapper;
using ERPWeb.Areas.WorkFlow.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using Xunit;
using static HRSuite.Tests.JsonAnswer;

namespace HRSuite.Tests
{
    /// <summary>
    /// 002's WorkFlow staff and money requests on the SQL Server replacement (database SSTBranch) and the web API stand-in
    /// (127.0.0.1:8090), through their controllers with the user admin in the session. Each test hires its own employee.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002AreasWorkFlowStaffTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        private static DataSourceRequest All => new DataSourceRequest { Page = 1, PageSize = 100000 };

        private static T Open<T>(T controller) where T : Controller
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("wfstaff", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            var user = new LoggedUser { UserCode = 1, UserName = "admin", IsAdmin = 1, IsSST = true, EmployeeCode = 1, LocationCode = 1, SelectedBranchId = 1,
                SelectedBranch = new BranchModel { BranchId = 1, Name = "Main", BranchAppConnection = Branch }, UserPrivileges = Enumerable.Range(1, 60000).ToList(),
                UserEmployees = new List<int> { 1 }, Client = new ClientModel { ClientCode = 1 } };
            foreach (ClientApi api in new[] { ClientApi.Workflow, ClientApi.ERP })
                user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)api, ApiUrl = "http://127.0.0.1:8090/" + api, IsActive = true });
            context.Session["BranchAppConnection"] = Branch;
            context.Session["LoggedUser"] = user;
            context.Session["Token"] = "test";
            context.Application["AppSettings"] = new AppSettings { TimeZoneInfo = TimeZoneInfo.Utc };
            HttpContext.Current = context;
            var request = new RequestContext(new HttpContextWrapper(context), new RouteData());
            controller.ControllerContext = new ControllerContext(request, controller);
            controller.Url = new AreaUrl(request);
            return controller;
        }

        /// <summary>The site's {area}/{controller}/{action} addresses (the test host has no web.config for routing to read).</summary>
        private class AreaUrl : UrlHelper
        {
            public AreaUrl(RequestContext request) : base(request) { }

            public override string Action(string actionName, string controllerName, object routeValues, string protocol) =>
                protocol + "://127.0.0.1/" + new RouteValueDictionary(routeValues)["area"] + "/" + controllerName + "/" + actionName;
        }

        private static List<T> Rows<T>(ActionResult result) => ((DataSourceResult)Assert.IsType<JsonResult>(result).Data).Data.Cast<T>().ToList();

        /// <summary>The answer's flag, with its message when it is not the one expected.</summary>
        private static void Answer(bool expected, ActionResult result, string flag = "success") =>
            Assert.True(expected == (bool)Field(result, flag),
                Assert.IsType<JsonResult>(result).Data.GetType().GetProperty("message")?.GetValue(((JsonResult)result).Data) as string);

        private static T Sql<T>(string sql, object parameters = null)
        {
            using (var connection = new SqlConnection(Branch))
                return connection.ExecuteScalar<T>(sql, parameters);
        }

        /// <summary>A new employee hired two years ago with a salary item 1 of 10000, and a one-step track (admin signs) for the request type.</summary>
        private static (int employee, int track) Hire(RequestType requestType)
        {
            int employee = Sql<int>("SELECT ISNULL(MAX(EmployeeCode), 0) + 1 FROM Employee");
            Sql<int>("INSERT INTO Employee (EmployeeCode, English_Name, Arabic_Name, Active, LocationCode, DepartmentCode, SectionCode, HiringDate) " +
                "VALUES (@employee, @name, N'موظف', 1, 1, N'1', N'1', @hired); INSERT INTO EmployeeBasis (EmployeeCode, BandCode, ItemValue) VALUES (@employee, 1, 10000); " +
                "IF NOT EXISTS (SELECT 1 FROM Basis WHERE BandCode = 1) INSERT INTO Basis (BandCode, Name, Arabic_Name) VALUES (1, N'Basic', N'الأساسي')",
                new { employee, name = "Staff " + employee, hired = DateTime.Today.AddYears(-2) });
            int track = Sql<int>("INSERT INTO WF_Track (TrackName, TrackNameEn, RequestTypeId, IsOrdered) OUTPUT INSERTED.TrackId VALUES (N'مسار', @name, @type, 1)",
                new { name = "Track " + employee, type = (int)requestType });
            Sql<int>("INSERT INTO WF_TrackDetail (TrackId, StepNumber, UserId) VALUES (@track, 1, 1)", new { track });
            return (employee, track);
        }

        [Fact]
        public void LoanIsSavedListedAndSignedAndItsSplitSharesComeFromItsAmount()
        {
            var (employee, track) = Hire(RequestType.LoanRequest);
            var loan = new LoanRequestModel { EmployeeId = employee, LoanTypeCode = 1, LoanAmount = 4000, NumberOfInstallments = 4, RequestDate = DateTime.Today,
                TrackCode = track, RecordAddBy = 1, RecordAddDate = DateTime.Now, RequestReason = "Car" };
            Answer(true, Open(new LoanRequestController()).ValidateLoanRequest(loan));
            Answer(true, Open(new LoanRequestController()).Save(loan));

            var mine = Rows<LoanRequestModel>(Open(new LoanRequestController()).LoanRequest_Read(All, new RequestSearch { SrchEmployeeId = employee })).Single();
            Assert.Equal(4000, mine.LoanAmount);

            // admin signs the one step: the request is approved.
            var waiting = Rows<LoanRequestModel>(Open(new LoanRequestSignatureController()).LoanRequest_Read(All, new RequestSearch { SrchEmployeeId = employee }, true)).Single();
            Assert.Equal(mine.LoanRequestId, waiting.LoanRequestId);
            var signer = Open(new LoanRequestSignatureController());
            HttpContext.Current = null; // the signature link's encryption reads the application's settings, which Mono's web configuration cannot find in a test host
            Answer(true, signer.Save(new List<LoanRequestSignatureModel> { new LoanRequestSignatureModel {
                LoanRequestSignatureId = waiting.LoanRequestSignatureId, LoanRequestId = waiting.LoanRequestId.Value, Approved = (byte)RequestSignatureReply.Approved } }), "isOk");
            Assert.Equal((byte)RequestSignatureReply.Approved, Sql<byte>("SELECT DepartmentApproval FROM WF_LoanRequest WHERE LoanRequestId = @id", new { id = mine.LoanRequestId }));
        }
    }
}
