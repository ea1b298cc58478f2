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
    /// <summary>
    /// The workflow permission, fingerprint and monthly effects screens of 002, called as MVC calls them with a signed-in user in
    /// the session.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowPermissionTests
    {
        private static T Open<T>(T controller, params int[] privileges) where T : Controller => SignedIn.Open(controller, new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(privileges), Client = new ClientModel() }, SignedIn.Utc);

        [Fact]
        public void MonthlyEffectsApprovalNeedsItsPrivilegeForTheListTheFormAndTheSave()
        {
            var index = Open(new MonthlyEffectsRequestSignatureController()).Index(null);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(index).ViewName);

            var form = Open(new MonthlyEffectsRequestSignatureController(), 3479, 3481).Save("x", "y").Result;
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(form).ViewName);

            var rows = new List<MonthlyEffectsRequestSignatureSaveModel> { new MonthlyEffectsRequestSignatureSaveModel { MasterRequestSignatureCode = 3, MasterRequestCode = 9, Approved = 1 } };
            var save = Open(new MonthlyEffectsRequestSignatureController(), 3479, 3480).Save(rows, true);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(save).ViewName);
        }
    }
}
