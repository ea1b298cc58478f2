using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using ERPWeb;
using ERPWeb.Controllers;
using Models.Base.Resources;
using Models.Common;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>The start of 002_ERPWeb: what MvcApplication registers, and the login.</summary>
    public class Part002StartTests
    {
        private class AnyController : Controller
        {
        }

        private static object BindString(string posted)
        {
            var values = new NameValueCollection();
            if (posted != null)
                values.Add("name", posted);
            var bindingContext = new ModelBindingContext
            {
                ModelName = "name",
                ValueProvider = new NameValueCollectionValueProvider(values, CultureInfo.InvariantCulture),
                ModelMetadata = ModelMetadataProviders.Current.GetMetadataForType(null, typeof(string))
            };
            return new TrimStringModelBinder().BindModel(new ControllerContext { Controller = new AnyController() }, bindingContext);
        }

        [Fact]
        public void StringBinder_TrimsPostedValues_ButLeavesBlankOnesAsTheyCame()
        {
            Assert.Equal("a b", BindString("  a b "));
            Assert.Equal("  ", BindString("  "));
            Assert.Null(BindString(null));
        }
    
        private class FakeApplication : HttpApplicationStateBase
        {
            private readonly Dictionary<string, object> values = new Dictionary<string, object>();

            public override object this[string name]
            {
                get { return values.TryGetValue(name, out var value) ? value : null; }
                set { values[name] = value; }
            }
        }

        private class FakeHttpContext : HttpContextBase
        {
            private readonly HttpApplicationStateBase application = new FakeApplication();

            public override HttpApplicationStateBase Application => application;
        }

        /// <summary>Binds the posted login form the way MVC does (model binder and the model's validation) and posts it.</summary>
        private static async Task<ViewResult> PostLogin(string userName, string password, string appConnection)
        {
            var controller = new LoginController();
            var httpContext = new FakeHttpContext();
            httpContext.Application["AppConnection"] = appConnection;
            controller.ControllerContext = new ControllerContext(httpContext, new RouteData(), controller);

            var form = new NameValueCollection { { "UserName", userName }, { "Password", password } };
            var bindingContext = new ModelBindingContext
            {
                ModelMetadata = ModelMetadataProviders.Current.GetMetadataForType(null, typeof(LoggedUser)),
                ModelState = controller.ModelState,
                ValueProvider = new NameValueCollectionValueProvider(form, CultureInfo.InvariantCulture)
            };
            var loginUser = (LoggedUser)new DefaultModelBinder().BindModel(controller.ControllerContext, bindingContext);

            var result = Assert.IsType<ViewResult>(await controller.Index(loginUser));
            Assert.Same(loginUser, result.Model);
            return result;
        }

        [Fact]
        public async Task Login_WithoutUserName_ShowsTheFormAgainWithTheRequiredMessage()
        {
            var result = await PostLogin("", "secret", null);

            var errors = result.ViewData.ModelState["UserName"].Errors;
            Assert.Equal(ValidationMessageRes.MsgUserNameRequired, Assert.Single(errors).ErrorMessage);
        }

        [Fact]
        public async Task Login_WhenTheApplicationDatabaseCantBeReached_ShowsTheGeneralError()
        {
            // SQL Server's port on this machine with nothing listening: the client and branch lookup fails.
            var result = await PostLogin("admin", "secret", "Data Source=127.0.0.1,1;Initial Catalog=SSTApp;User ID=sa;Password=x;Connect Timeout=2");

            Assert.Equal(ValidationMessageRes.GeneralError, Assert.Single(result.ViewData.ModelState[string.Empty].Errors).ErrorMessage);
        }
    
        private class FakeRequest : HttpRequestBase
        {
            private readonly NameValueCollection headers = new NameValueCollection();

            public FakeRequest(string userAgent)
            {
                headers["User-Agent"] = userAgent;
            }

            public override NameValueCollection Headers => headers;
        }

        private class FakeResponse : HttpResponseBase
        {
            public override int StatusCode { get; set; } = 200;
            public override string StatusDescription { get; set; }
            public override bool TrySkipIisCustomErrors { get; set; }
        }

        private class FakeRequestContext : HttpContextBase
        {
            private readonly HttpRequestBase request;
            private readonly HttpResponseBase response = new FakeResponse();

            public FakeRequestContext(string userAgent)
            {
                request = new FakeRequest(userAgent);
            }

            public override HttpRequestBase Request => request;
            public override HttpResponseBase Response => response;
        }

        private static ActionExecutingContext RunBlockApiAccess(string userAgent)
        {
            var controller = new AnyController();
            var context = new ActionExecutingContext { HttpContext = new FakeRequestContext(userAgent), Controller = controller };
            new ERPWeb.App_Start.BlockApiAccessAttribute().OnActionExecuting(context);
            return context;
        }

        [Fact]
        public void BlockApiAccess_RefusesApiTools_AndLetsBrowsersThrough()
        {
            var curl = RunBlockApiAccess("curl/7.88.1");
            Assert.IsType<JsonResult>(curl.Result);
            Assert.Equal(403, curl.HttpContext.Response.StatusCode);

            var browser = RunBlockApiAccess("Mozilla/5.0 (X11; Linux x86_64) Firefox/120.0");
            Assert.Null(browser.Result);
            Assert.Equal(200, browser.HttpContext.Response.StatusCode);
        }
    }
}
