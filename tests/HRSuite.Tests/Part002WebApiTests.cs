using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using ERPWeb;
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
    /// <summary>002's screens against the web API stand-in that build/test.sh starts on 127.0.0.1:8090 (build/webapi.sh).</summary>
    [Collection("HttpContext")]
    public class Part002WebApiTests
    {
        [Fact]
        public void AVacationRequestSavedThroughItsScreenIsListedWithTheIdTheApiGaveIt()
        {
            UnityConfig.RegisterComponents();
            var controller = (CombinedVacationsRequestApiController)DependencyResolver.Current.GetService(typeof(CombinedVacationsRequestApiController));
            var user = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(), Client = new ClientModel() };
            // a branch of its own, so that what earlier runs saved in the stand-in is not listed
            user.SelectedBranch = new BranchModel { ClientCode = 1, BranchId = new Random().Next(1000, int.MaxValue) };
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.Workflow, ApiUrl = "http://127.0.0.1:8090/Workflow", IsActive = true });
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            context.Session["LoggedUser"] = user;
            HttpContext.Current = context;
            controller.ControllerContext = new ControllerContext(new RequestContext(new HttpContextWrapper(context), new RouteData()), controller);

            var saved = controller.SaveRequest(new ApiCombinedVacationsRequestModel { EmployeeId = 12, FromDate = new DateTime(2026, 3, 1), ToDate = new DateTime(2026, 3, 4) }).Result;
            Assert.Equal(true, Field(saved, "Status"));

            var read = Assert.IsType<DataSourceResult>(Assert.IsType<JsonResult>(controller.CombinedVacationsRequest_Read(new DataSourceRequest { Page = 1, PageSize = 10 }, new RequestSearch()).Result).Data);
            var listed = Assert.Single(read.Data.Cast<ApiCombinedVacationsRequestModel>());
            Assert.Equal(12, listed.EmployeeId);
            Assert.Equal(1, listed.VacationRequestId);
        }

        [Fact]
        public void TheTranslatorAnswersFromTheTranslateServiceTheSiteSettingNames()
        {
            string answer = null;
            SiteDomain.Run<Translating>("erpweb-translator", site => answer = site.Translate("Good morning"));
            // the stand-in of the translate route cannot translate: the text comes back as sent
            Assert.Equal("Good morning", answer);
        }

        /// <summary>The site's translator action, run under the site's Web.config.</summary>
        public class Translating : MarshalByRefObject
        {
            public string Translate(string text) => (string)new ERPWeb.Controllers.TranslatorController().GetTranslator(text, "en", "ar").Result.Data;
        }
    }
}
