using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using SST.Integration;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>
    /// The workflow request screens of 002 (business cards, social care, vehicles, their signatures, WFCommon), called as MVC calls them with a
    /// signed-in user in the session; the workflow and ERP web APIs are a listener on 127.0.0.1.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowRequestScreensTests
    {
        private const string UnAuthorized = "Security/UnAuthorized";

        private static T Open<T>(T controller, LoggedUser user) where T : Controller => SignedIn.Open(controller, user, SignedIn.Utc);

        private static LoggedUser User(string apiUrl, params int[] privileges)
        {
            var user = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(privileges) };
            user.Client = new ClientModel();
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.ERP, ApiUrl = apiUrl, IsActive = true });
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.Workflow, ApiUrl = apiUrl, IsActive = true });
            return user;
        }

        private static object Member(object data, string name)
        {
            return data.GetType().GetProperty(name).GetValue(data);
        }

        private static ApiWorkFlowService Service()
        {
            return new ApiWorkFlowService(new IntegrationManager(), null);
        }

        [Fact]
        public void RequestSaveRefusesAnApprovedOrForeignRequestAndABookingThatEndsBeforeItStarts()
        {
            var user = User("http://127.0.0.1:1/");
            var approved = Open(new PrintBusinessCardRequestController(Service()), user)
                .Save(new ApiMasterRequestsModel { MasterRequestCode = 5, HaveAnyApproval = true, CreatedBy = 7 }).Result;
            Assert.Equal(WFCommonRes.MsgCantEditRequestHaveAction, Member(Assert.IsType<JsonResult>(approved).Data, "message"));

            var foreign = Open(new SocialCareRequestController(Service()), user)
                .Save(new ApiMasterRequestsModel { MasterRequestCode = 5, CreatedBy = 8 }).Result;
            Assert.Equal(WFCommonRes.MsgCantEditRequestHaveAction, Member(Assert.IsType<JsonResult>(foreign).Data, "message"));

            var backwards = Open(new SocialCareRequestController(Service()), user).Save(new ApiMasterRequestsModel
            {
                SocialCareRequestNavigations = new SocialCareRequestModel { StartBookingDate = new DateTime(2026, 5, 10), EndBookingDate = new DateTime(2026, 5, 1) }
            }).Result;
            var data = Assert.IsType<JsonResult>(backwards).Data;
            Assert.Equal(false, Member(data, "status"));
            Assert.Equal(SocialCareRequestRes.MsgEndBookingDateMustGraterThanStartBookingDate, Member(data, "message"));
        }

        [Fact]
        public void VehicleSignatureSaveNeedsItsPrivilege()
        {
            var signatures = new List<ApiMasterRequestsSignatureModel> { new ApiMasterRequestsSignatureModel { Approved = (byte)RequestSignatureReply.Approved } };
            var refused = Open(new VehicleRequestSignatureController(Service()), User("http://127.0.0.1:1/")).Save(signatures, null).Result;
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(refused).ViewName);
        }

        [Fact]
        public void TheClientTransferSignatureListAsksForTheClientTransferRequestType()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200, "{\"RequestTypeId\":23,\"SignatureRefusedComentMandatory\":true}");
                var controller = Open(new ClientTransferRequestSignatureController(Service()), User(prefix));
                Assert.IsType<ViewResult>(controller.Index(null).Result);
                Assert.Equal("GET /RequestType/23", served.Result.Method + " " + served.Result.Path);
                Assert.Equal("23", served.Result.Headers["RequestType"]);
            }
        }

        [Fact]
        public void TheDepartmentTransferScreenSearchesUnderTheFromDepartmentRequestType()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200, "{\"Items\":[],\"Count\":0}");
                var controller = Open(new TransferRequestFromDepartmentController(Service()), User(prefix));
                Assert.IsType<JsonResult>(controller.TransferRequest_Read(new Kendo.Mvc.UI.DataSourceRequest { Page = 1, PageSize = 10 }, new RequestSearch()).Result);
                Assert.Equal("POST /TransferRequestFromDepartment/SearchTransferRequestFromDepartment", served.Result.Method + " " + served.Result.Path);
                Assert.Equal(((int)RequestType.TransferRequestFromDepartment).ToString(), served.Result.Headers["RequestType"]);
            }
        }

        [Fact]
        public void PositionBudgetShowsWhatIsLeftAndNothingWhenTheActualIsUnknown()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200, "{\"Budget1\":10,\"Actual\":4}");
                var known = Open(new WFCommonController(Service()), User(prefix)).GetPostionBudgetDetails("P1", "S1").Result;
                Assert.Equal("GET /WfCommon/GetPostionBudgetDetails", served.Result.Method + " " + served.Result.Path);
                Assert.Equal(6, Member(Assert.IsType<JsonResult>(known).Data, "Available"));

                LocalApi.ServeOnce(listener, 200, "{\"Budget1\":10}");
                var unknown = Open(new WFCommonController(Service()), User(prefix)).GetPostionBudgetDetails("P1", "S1").Result;
                Assert.Null(Member(Assert.IsType<JsonResult>(unknown).Data, "Available"));
            }
        }
    }
}
