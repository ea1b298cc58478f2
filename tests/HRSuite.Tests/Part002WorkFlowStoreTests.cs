using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using Kendo.Mvc.UI;
using BLL.Common;
using Dapper;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.SSTWebClients;
using Models.ERP.INV;
using Models.WorkFlow;
using SST.Integration;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>
    /// The store request signature screen of 002, called as MVC calls it with a signed-in user in the session; the workflow web API
    /// is a listener on 127.0.0.1.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowStoreTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        /// <summary>The controller on the branch database, its workflow API at apiUrl.</summary>
        private static StoreRequestSignatureController Open(string apiUrl, params int[] privileges)
        {
            var controller = Open(privileges);
            var user = (LoggedUser)HttpContext.Current.Session["LoggedUser"];
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.Workflow, ApiUrl = apiUrl, IsActive = true });
            HttpContext.Current.Session["BranchAppConnection"] = Branch;
            return controller;
        }

        private static StoreRequestSignatureController Open(params int[] privileges)
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            var session = new HttpSessionStateContainer("test", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
                HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            context.Session["LoggedUser"] = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(privileges), Client = new ClientModel() };
            context.Application["AppSettings"] = new AppSettings { TimeZoneInfo = TimeZoneInfo.Utc };
            HttpContext.Current = context;
            var controller = new StoreRequestSignatureController(new ApiWorkFlowService(new IntegrationManager(), null));
            controller.ControllerContext = new ControllerContext(new RequestContext(new HttpContextWrapper(context), new RouteData()), controller);
            return controller;
        }

        [Fact]
        public void ASignatureNeedsItsPrivilegeAndAReply()
        {
            var refused = Open().Save(new MasterRequestsSignatureModel { MasterRequestSignatureCode = 4, Approved = 1 });
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(refused).ViewName);

            var data = Assert.IsType<JsonResult>(Open((int)SystemMenus.Store_Request_Closure_Save)
                .Save(new MasterRequestsSignatureModel { MasterRequestSignatureCode = 4, Approved = 0 })).Data;
            var answer = Assert.IsType<AjaxResult<bool, string>>(data);
            Assert.False(answer.Result);
            Assert.Equal(ValidationMessageRes.SelectAnotherOption, answer.Message);
        }

        [Fact]
        public void AStoreIssueNeedsItsPrivilege()
        {
            var refused = Open().StoreTransaction(new StoreTransactionMasterModel { MasterRequestSignatureCode = 4, MasterRequestCode = 2 }).Result;
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(refused).ViewName);
        }

        [Fact]
        public void TheSameItemUnitAndExpiryAddedTwiceMakesOneLineWithBothQuantities()
        {
            var controller = Open();
            var line = new StoreTransactionDetailModel { ItemCode = 5, UnitCode = 2, Quantity = 3, StrExpireDate = "2026-01-31", StoreTransactionDetail = new StoreTransactionDetailModel() };
            controller.AddStoreTransactionDetails(line);
            controller.AddStoreTransactionDetails(new StoreTransactionDetailModel { ItemCode = 5, UnitCode = 2, Quantity = 4, StrExpireDate = "2026-01-31", StoreTransactionDetail = new StoreTransactionDetailModel() });
            controller.AddStoreTransactionDetails(new StoreTransactionDetailModel { ItemCode = 6, UnitCode = 2, Quantity = 1, StoreTransactionDetail = new StoreTransactionDetailModel() });

            var result = Assert.IsType<DataSourceResult>(Assert.IsType<JsonResult>(controller.StoreTransactionDetails_Read(new DataSourceRequest())).Data);
            var lines = result.Data.Cast<StoreTransactionDetailModel>().ToList();
            Assert.Equal(2, lines.Count);
            Assert.Equal(7, lines.Single(p => p.ItemCode == 5).Quantity);

            controller.RemoveStoreTransactionDetail(5, 2);
            lines = Assert.IsType<DataSourceResult>(Assert.IsType<JsonResult>(controller.StoreTransactionDetails_Read(new DataSourceRequest())).Data).Data.Cast<StoreTransactionDetailModel>().ToList();
            Assert.Equal(6, lines.Single().ItemCode);
        }

        [Fact]
        public void ALineAddedAfterTheFirstOfTwoWasRemovedIsKept()
        {
            var controller = Open();
            controller.AddStoreTransactionDetails(new StoreTransactionDetailModel { ItemCode = 5, UnitCode = 2, Quantity = 3, StoreTransactionDetail = new StoreTransactionDetailModel() });
            controller.AddStoreTransactionDetails(new StoreTransactionDetailModel { ItemCode = 6, UnitCode = 2, Quantity = 1, StoreTransactionDetail = new StoreTransactionDetailModel() });
            controller.RemoveStoreTransactionDetail(5, 2);
            controller.AddStoreTransactionDetails(new StoreTransactionDetailModel { ItemCode = 7, UnitCode = 2, Quantity = 2, StoreTransactionDetail = new StoreTransactionDetailModel() });

            var lines = Assert.IsType<DataSourceResult>(Assert.IsType<JsonResult>(controller.StoreTransactionDetails_Read(new DataSourceRequest())).Data).Data.Cast<StoreTransactionDetailModel>();
            Assert.Equal(new[] { 6, 7 }, lines.Select(p => p.ItemCode).OrderBy(p => p));
        }

        [Fact]
        public void AnApprovalIsMailedWithTheApprovedTemplateAndARefusalWithTheRejectedOne()
        {
            using (var connection = new SqlConnection(Branch))
                connection.Execute("INSERT INTO EmailTemplate (EmailTemplateTypeCode, Name, Subject, Body, IsDefault) SELECT c, s, s, N'<p>@Model.RequestDate</p>', 1 " +
                    "FROM (VALUES (@approved, N'Store request approved'), (@onHold, N'Store request on hold'), (@rejected, N'Store request rejected')) AS t(c, s) " +
                    "WHERE NOT EXISTS (SELECT 1 FROM EmailTemplate WHERE EmailTemplateTypeCode = t.c)",
                    new { approved = (int)EmailTemplateCodes.TrainingRequestApproved, onHold = (int)EmailTemplateCodes.TrainingRequestOnHold, rejected = (int)EmailTemplateCodes.TrainingRequestRejected });
            var controller = Open("http://127.0.0.1:9/");
            var templates = new EmailTemplateRepository(Branch, Languages.English);
            var level = new BLL.Personal.EmployeeRepository(Branch, Languages.English).GetEmployeeByUserType(userType: (int)EmployeeTypes.User, userId: 1).LevelCode.GetValueOrDefault();
            var mailBody = typeof(StoreRequestSignatureController).GetMethod("MailBody", BindingFlags.Instance | BindingFlags.NonPublic);
            var request = new MasterRequestsModel { MasterRequestCode = 1, CreatedBy = 1, RequestDate = DateTime.Today };

            var approved = (EmailTemplateModel)mailBody.Invoke(controller, new object[] { "", request, (byte)ApprovedValues.Approved, null, null, null });
            var refused = (EmailTemplateModel)mailBody.Invoke(controller, new object[] { "", request, (byte)ApprovedValues.Refused, null, null, null });
            Assert.Equal(templates.GetEmailTemplate((int)EmailTemplateCodes.TrainingRequestApproved, level).Subject, approved.Subject);
            Assert.Equal(templates.GetEmailTemplate((int)EmailTemplateCodes.TrainingRequestRejected, level).Subject, refused.Subject);
        }

        [Fact]
        public void AStoreIssueTheApiRefusesLeavesTheSuppliedQuantitiesAndTheSignatureUnsaved()
        {
            int request, signature;
            using (var connection = new SqlConnection(Branch))
            {
                request = connection.ExecuteScalar<int>("INSERT INTO WF_MasterRequests (RequestTypeCode, TrackCode, CreatedBy, RequestDate) VALUES (@type, 1, 1, GETDATE()); " +
                    "SELECT CAST(SCOPE_IDENTITY() AS INT)", new { type = (int)RequestType.StoreRequest });
                int store = connection.ExecuteScalar<int>("INSERT INTO WF_StoreTransactionRequests (MasterRequestCode, StoreCode, FromStoreCode) VALUES (@request, 1, 2); " +
                    "SELECT CAST(SCOPE_IDENTITY() AS INT)", new { request });
                connection.Execute("INSERT INTO WF_StoreTransactionRequestsDetails (StoreTransactionRequestCode, ItemCode, ItemUnitCode, Quantity) VALUES (@store, 5, 2, 4)", new { store });
                signature = connection.ExecuteScalar<int>("INSERT INTO WF_MasterRequestsSignature (MasterRequestCode, StepNumber, UserCode, Turn, Approved, IsStoreKeeper) " +
                    "VALUES (@request, 1, 7, 0, 0, 1); SELECT CAST(SCOPE_IDENTITY() AS INT)", new { request });
            }

            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 400, "{\"Message\":\"NotEnoughBalance\"}");
                var model = new StoreTransactionMasterModel { MasterRequestCode = request, MasterRequestSignatureCode = signature };
                model.StoreTransactionDetails.Add(new StoreTransactionDetailModel { ItemCode = 5, UnitCode = 2, Quantity = 4 });
                var answer = Assert.IsType<JsonResult>(Open(prefix, (int)SystemMenus.Store_Request_Closure_Save).StoreTransaction(model).Result).Data;

                Assert.Equal("POST /StoreTransaction", served.Result.Method + " " + served.Result.Path);
                Assert.False(Assert.IsType<AjaxResult<bool, string>>(answer).Result);
                Assert.Null(Supplied(request));
                using (var connection = new SqlConnection(Branch))
                    Assert.Equal(0, connection.ExecuteScalar<int>("SELECT Approved FROM WF_MasterRequestsSignature WHERE MasterRequestSignatureCode = @signature", new { signature }));

                // issued again, the API taking it: the quantities and the signature are kept
                served = LocalApi.ServeOnce(listener, 200, "{\"StoreTransactionMasterSerial\":12}");
                answer = Assert.IsType<JsonResult>(Open(prefix, (int)SystemMenus.Store_Request_Closure_Save).StoreTransaction(model).Result).Data;
                Assert.True(Assert.IsType<AjaxResult<bool, string>>(answer).Result);
                Assert.Equal(4, Supplied(request));
            }
        }

        private static double? Supplied(int request)
        {
            using (var connection = new SqlConnection(Branch))
                return connection.ExecuteScalar<double?>("SELECT d.QuantitySupplied FROM WF_StoreTransactionRequestsDetails d INNER JOIN WF_StoreTransactionRequests s " +
                    "ON s.StoreTransactionRequestCode = d.StoreTransactionRequestCode WHERE s.MasterRequestCode = @request", new { request });
        }
    }
}
