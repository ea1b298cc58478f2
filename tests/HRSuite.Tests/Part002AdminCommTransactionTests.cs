using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using Models.AdminComm;
using Models.AdminComm.Constants;
using Models.Base.Resources;
using Models.Common;
using Xunit;
using static HRSuite.Tests.SignedIn;

namespace HRSuite.Tests
{
    /// <summary>The AdminComm dashboard and enquiry replies of 002, called as MVC calls them with a signed-in user (no SQL Server here).</summary>
    [Collection("HttpContext")]
    public class Part002AdminCommTransactionTests
    {
        private const string UnAuthorized = "Security/UnAuthorized";

        private static LoggedUser User(params int[] privileges) => new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(privileges) };

        private static string Message(ActionResult result)
        {
            var view = Assert.IsType<ViewResult>(result);
            Assert.Equal("_ShowMessage", view.ViewName);
            return ((ERPWeb.Models.WindowMessage)view.Model).Message;
        }

        [Fact]
        public void DashboardNeedsItsPrivilegeAnAuthorityAndTheLocationsCeoAuthority()
        {
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(Open(new ERPWeb.Areas.AdminComm.Controllers.AdminCommDashboardController(), User()).Index()).ViewName);

            var user = User((int)Authorization.VAC_Dashboard);
            Assert.Equal(ValidationMessageRes.MsgUserAuthorityUndefined, Message(Open(new ERPWeb.Areas.AdminComm.Controllers.AdminCommDashboardController(), user).Index()));

            user.UserAuthorities = new List<UserAuthorityModel> { new UserAuthorityModel { AuthorityCode = 4, AuthorityKind = 3 } };
            Assert.Equal(ValidationMessageRes.MsgCEOAuthorityUndefinedForLocation, Message(Open(new ERPWeb.Areas.AdminComm.Controllers.AdminCommDashboardController(), user).Index()));
        }

        [Fact]
        public void EnquiryRepliesNeedThePrivilegeAnAuthorityAndAValidForm()
        {
            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(Open(new ERPWeb.Areas.AdminComm.Controllers.TransactionEnquiryReplyController(), User()).Index(null)).ViewName);
            Assert.Equal(ValidationMessageRes.MsgUserAuthorityUndefined,
                Message(Open(new ERPWeb.Areas.AdminComm.Controllers.TransactionEnquiryReplyController(), User((int)ScreenCodeKind.TransactionEnquiryReply)).Index(null)));

            Assert.Equal(UnAuthorized, Assert.IsType<ViewResult>(Open(new ERPWeb.Areas.AdminComm.Controllers.TransactionEnquiryReplyController(), User())
                .Save(new TransactionEnquiryReplyModel())).ViewName);
            var reply = Open(new ERPWeb.Areas.AdminComm.Controllers.TransactionEnquiryReplyController(), User(2137));
            reply.ModelState.AddModelError("ReplyContent", "Reply is required");
            var data = Assert.IsType<JsonResult>(reply.Save(new TransactionEnquiryReplyModel())).Data;
            Assert.Equal(false, data.GetType().GetProperty("success").GetValue(data));
            Assert.Contains("Reply is required", (string)data.GetType().GetProperty("m").GetValue(data));
        }
    }
}
