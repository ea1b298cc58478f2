using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Areas.WorkFlow.Controllers;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>The requisition form signature screen of 002, called as MVC calls it with a signed-in user in the session.</summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowRequisitionTests
    {
        private static T Open<T>(T controller, params int[] privileges) where T : Controller => SignedIn.Open(controller, new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(privileges), Client = new ClientModel() }, SignedIn.Utc);

        [Fact]
        public void RequisitionSignatureSaveNeedsItsPrivilegeAndAReply()
        {
            var refused = Open(new RequisitionFormRequestSignatureController()).Save(new MasterRequestsSignatureModel { MasterRequestSignatureCode = 3, Approved = 1 });
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(refused).ViewName);

            var noReply = Open(new RequisitionFormRequestSignatureController(), (int)NavigationMenuItems.Wf_RequisitionFormRequestSignatureSave)
                .Save(new MasterRequestsSignatureModel { MasterRequestSignatureCode = 3, Approved = 0 });
            var json = (KeyValuePair<bool, string>)Assert.IsType<JsonResult>(noReply).Data;
            Assert.False(json.Key);
        }

        [Fact]
        public void ReturningAStepOfAnOrderedTrackNeedsTheMarkAsPendingPrivilege()
        {
            var controller = Open(new RequisitionFormRequestSignatureController(), (int)NavigationMenuItems.Wf_RequisitionFormRequestSignatureSave);
            controller.TempData["RequestTrackIsOrdered"] = true;
            var result = controller.Save(new MasterRequestsSignatureModel { MasterRequestSignatureCode = 3, Approved = 3 });
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(result).ViewName);
        }
    }
}
