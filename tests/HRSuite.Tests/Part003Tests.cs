using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using AutoMapper;
using Kendo.Mvc.UI;
using NotificationServiceBLL;
using NotificationServiceDAL;
using NotificationServiceModels;
using NotificationServiceWeb;
using NotificationServiceWeb.Controllers;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>003_NotificationServiceWeb and 010_NotificationServiceBLL: the paths that run without SQL Server.</summary>
    public class Part003Tests
    {
        [Fact]
        public void MappingSetUpAtStartIsValidAndKeepsTheUsersFields()
        {
            // The same configuration Application_Start builds and asserts.
            var configuration = new MapperConfiguration(cfg => AutoMapperConfig.Configure(cfg));
            configuration.AssertConfigurationIsValid();
            var mapper = configuration.CreateMapper();

            var stored = new EmailUser { UserCode = 4, UserName = "hr", Password = "x", Lang = "en", EnablePaySlip = true };
            var model = mapper.Map<EmailUser, UserModel>(stored);
            Assert.Equal(4, model.UserCode);
            Assert.Equal("hr", model.UserName);
            Assert.True(model.EnablePaySlip);

            var entity = mapper.Map<UserModel, EmailUser>(new UserModel { UserName = "new", Lang = "ar" });
            Assert.Equal("new", entity.UserName);
            Assert.Empty(entity.EmailPaySlips);
        }

        [Fact]
        public void MailTemplateBodyIsFilledFromTheEventsFields()
        {
            var repository = new NotificationRepository("HR", "Data Source=127.0.0.1", Languages.English);
            var fields = new LateShortTimeFields { EmployeeName = "Sara <HR>", MinutesCount = 12, EventDate = "2024-03-05" };

            var body = repository.RazorParse("Dear @Model.EmployeeName, you came @Model.MinutesCount minutes late on @Model.EventDate.", fields);

            Assert.Equal("Dear Sara &lt;HR&gt;, you came 12 minutes late on 2024-03-05.", body);
        }

        [Fact]
        public void SignInWithEmptyFieldsShowsTheMessagesAndSignsNobodyIn()
        {
            var context = new FakeHttpContext("/login", "POST");
            var controller = new LoginController();
            controller.ControllerContext = new ControllerContext(context, new RouteData(), controller);

            var model = Bind<UserModel>(controller, new NameValueCollection { { "UserName", "" }, { "Password", "" } });
            var result = Assert.IsType<ViewResult>(controller.Index(model, "/EmailUser"));

            var messages = controller.ModelState.Values.SelectMany(v => v.Errors).Select(e => e.ErrorMessage).ToList();
            Assert.Contains("User name required", messages);
            Assert.Contains("Password required", messages);
            Assert.Same(model, result.Model);
            Assert.Null(context.Session["SecurityUser"]);
        }

        [Fact]
        public void ScreensSendUsersWithoutSessionToTheLogin()
        {
            var page = Authorize(new FakeHttpContext("/EmailUser/Index", "GET"));
            Assert.Equal("~/login?returnurl=/EmailUser/Index", page.FakeResponse.RedirectedTo);

            // An AJAX read goes to the login's AJAX answer, with the address cut at the action.
            var ajax = new FakeHttpContext("/EmailUser/Index", "GET");
            ajax.FakeRequest.Headers["X-Requested-With"] = "XMLHttpRequest";
            Assert.Equal("~/login/RedirectToLogin?returnurl=/EmailUser/", Authorize(ajax).FakeResponse.RedirectedTo);

            var signedIn = new FakeHttpContext("/EmailUser/Index", "GET");
            signedIn.Session["SecurityUser"] = new UserModel { UserCode = 1, UserName = "hr" };
            Assert.Null(Authorize(signedIn).FakeResponse.RedirectedTo);
        }

        [Fact]
        public void VacationDueScreenAnswersWithoutQueryingWhenNothingIsChosen()
        {
            var controller = new EmailVactionDueController();

            // By section (2) with no section, or by group (3) with no group: an empty list.
            var bySection = Assert.IsType<JsonResult>(controller.EmployeeEmailVactionDue_Read(new DataSourceRequest(), null, null, null, 2, 2));
            Assert.Empty(Assert.IsType<List<EmailVactionDueDetailModel>>(bySection.Data));
            var byGroup = Assert.IsType<JsonResult>(controller.EmployeeEmailVactionDue_Read(new DataSourceRequest(), null, null, null, 2, 3));
            Assert.Empty(Assert.IsType<List<EmailVactionDueDetailModel>>(byGroup.Data));

            // An invalid form is refused with its messages before anything is saved.
            controller.ModelState.AddModelError("PYear", "The PYear field is required.");
            var save = Assert.IsType<JsonResult>(controller.Save(new EmailVactionDueModel()));
            var answer = Assert.IsType<CommonMessageGeneric<bool, string>>(save.Data);
            Assert.False(answer.Success);
            Assert.Equal("The PYear field is required.", answer.Message);
        }

        private static FakeHttpContext Authorize(FakeHttpContext context)
        {
            var controller = new EmailUserController();
            var controllerContext = new ControllerContext(context, new RouteData(), controller);
            var action = new ReflectedActionDescriptor(typeof(EmailUserController).GetMethod("Index"), "Index", new ReflectedControllerDescriptor(typeof(EmailUserController)));
            new MyAuthorizeAttribute().OnAuthorization(new AuthorizationContext(controllerContext, action));
            return context;
        }

        private static T Bind<T>(Controller controller, NameValueCollection form)
        {
            var bindingContext = new ModelBindingContext
            {
                ModelMetadata = ModelMetadataProviders.Current.GetMetadataForType(null, typeof(T)),
                ModelState = controller.ModelState,
                ValueProvider = new NameValueCollectionValueProvider(form, CultureInfo.InvariantCulture)
            };
            return (T)new DefaultModelBinder().BindModel(controller.ControllerContext, bindingContext);
        }

        /// <summary>A request to the site: its session, application values (the connection), cache and folder (siteRoot for Server.MapPath).</summary>
        internal class FakeHttpContext : HttpContextBase
        {
            private readonly FakeRequest request;
            private readonly FakeResponse response = new FakeResponse();
            private readonly FakeSession session = new FakeSession();
            private readonly FakeApplication application = new FakeApplication();
            private readonly FakeServer server;
            private readonly Hashtable items = new Hashtable();

            public FakeHttpContext(string path, string method, string siteRoot = null)
            {
                request = new FakeRequest(path, method);
                server = new FakeServer(siteRoot);
            }

            public FakeRequest FakeRequest => request;
            public FakeResponse FakeResponse => response;
            public override HttpRequestBase Request => request;
            public override HttpResponseBase Response => response;
            public override HttpSessionStateBase Session => session;
            public override HttpApplicationStateBase Application => application;
            public override HttpServerUtilityBase Server => server;
            public override System.Web.Caching.Cache Cache => HttpRuntime.Cache;
            public override IDictionary Items => items;
            public override IPrincipal User { get; set; } = new GenericPrincipal(new GenericIdentity(string.Empty), new string[0]);
        }

        internal class FakeRequest : HttpRequestBase
        {
            private readonly Uri url;
            private readonly string method;
            private readonly NameValueCollection headers = new NameValueCollection();

            public FakeRequest(string path, string method)
            {
                url = new Uri("http://127.0.0.1" + path);
                this.method = method;
            }

            public override Uri Url => url;
            public override string HttpMethod => method;
            public override NameValueCollection Headers => headers;
            public override NameValueCollection Form => new NameValueCollection();
            public override NameValueCollection QueryString => new NameValueCollection();
            public override string this[string key] => headers[key];
        }

        internal class FakeResponse : HttpResponseBase
        {
            public string RedirectedTo { get; private set; }
            public override void Redirect(string url) => RedirectedTo = url;
            public override HttpCachePolicyBase Cache => new FakeCachePolicy();
        }

        internal class FakeCachePolicy : HttpCachePolicyBase
        {
        }

        internal class FakeSession : HttpSessionStateBase
        {
            private readonly Dictionary<string, object> values = new Dictionary<string, object>();
            public override string SessionID { get; } = Guid.NewGuid().ToString("N");
            public override object this[string name]
            {
                get { object value; return values.TryGetValue(name, out value) ? value : null; }
                set { values[name] = value; }
            }
        }

        internal class FakeApplication : HttpApplicationStateBase
        {
            private readonly Dictionary<string, object> values = new Dictionary<string, object>();
            public override object this[string name]
            {
                get { object value; return values.TryGetValue(name, out value) ? value : null; }
                set { values[name] = value; }
            }
        }

        internal class FakeServer : HttpServerUtilityBase
        {
            private readonly string root;
            public FakeServer(string root) => this.root = root;
            public override string MapPath(string path) => System.IO.Path.Combine(root, path.TrimStart('~', '/'));
        }
    }
}
