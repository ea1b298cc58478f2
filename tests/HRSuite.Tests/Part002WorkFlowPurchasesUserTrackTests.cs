using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using Models.Base;
using Models.Common;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using SST.Integration;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>The workflow screens PurchasesRequest and UserRequestTrack of 002, called as MVC calls them with a signed-in user in the session.</summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowPurchasesUserTrackTests
    {
        private static T Open<T>(T controller, LoggedUser user) where T : Controller => SignedIn.Open(controller, user, SignedIn.Utc);

        private static object Member(object data, string name)
        {
            return data.GetType().GetProperty(name).GetValue(data);
        }

        [Fact]
        public void PurchasesRequestSaveRefusesARequestWithAnApprovalOrOfAnotherUser()
        {
            var user = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>() };
            foreach (var request in new[] { new ApiMasterRequestsModel { MasterRequestCode = 5, HaveAnyApproval = true, CreatedBy = 7 }, new ApiMasterRequestsModel { MasterRequestCode = 5, CreatedBy = 8 } })
            {
                var result = Open(new PurchasesRequestController(new ApiWorkFlowService(new IntegrationManager(), null)), user).Save(request).Result;
                var data = Assert.IsType<JsonResult>(result).Data;
                Assert.Equal(false, Member(data, "IsSuccess"));
                Assert.Equal(WFCommonRes.MsgCantEditRequestHaveAction, Member(data, "Message"));
            }
        }

        [Fact]
        public void UserTrackSaveAndDeleteNeedTheirPrivileges()
        {
            var user = new LoggedUser { UserCode = 7, UserPrivileges = new List<int> { (int)WorkFlowPrivileges.UserTrackDelete } };
            var save = Open(new UserRequestTrackController(), user).Save(new EmployeeTrackModel { UserId = 3 });
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(save).ViewName);
            user.UserPrivileges = new List<int> { (int)WorkFlowPrivileges.UserTrackSave };
            var delete = Open(new UserRequestTrackController(), user).Delete(1);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(delete).ViewName);
        }
    }
}
