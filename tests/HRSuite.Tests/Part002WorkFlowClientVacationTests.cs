using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using SST.Integration;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>The client vacation signature screen of 002's WorkFlow area, called as MVC calls it with a signed-in user.</summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowClientVacationTests
    {
        private static T Open<T>(T controller, LoggedUser user) where T : Controller => SignedIn.Open(controller, user, SignedIn.Utc);

        [Fact]
        public void ABatchWithARowWithoutADecisionIsRefusedBeforeAnythingIsSent()
        {
            var user = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>() };
            user.Client = new ClientModel();
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.Workflow, ApiUrl = "http://127.0.0.1:9/", IsActive = true });
            var controller = Open(new ClientVacationsRequestSignatureController(new ApiWorkFlowService(new IntegrationManager(), null)), user);

            var rows = new List<ApiCombinedVacationsRequestSignatureModel>
            {
                new ApiCombinedVacationsRequestSignatureModel { Approved = 1 },
                new ApiCombinedVacationsRequestSignatureModel { Approved = 0 },
            };
            var data = Assert.IsType<JsonResult>(controller.Save(rows, true).Result).Data;

            Assert.Equal(false, data.GetType().GetProperty("Status").GetValue(data));
            Assert.Equal(Models.Base.Resources.ValidationMessageRes.SelectAnotherOption, data.GetType().GetProperty("Message").GetValue(data));
            Assert.Null(rows[0].SignatureTime);
        }
    }
}
