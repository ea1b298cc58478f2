using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using ERPWeb.Controllers;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>
    /// Signing in to 002 on the first data of the databases (build/sqlserver.sh: SSTApp, SSTBranch, the empty licence
    /// database) through the Authentication stand-in (build/webapi.sh): the login form as the site binds it, the session it
    /// leaves, the home page's profile of the signed-in admin, and the sign-out.
    /// </summary>
    public class Part002SignInTests
    {
        /// <summary>
        /// The site in an application domain of its own, as fastcgi-mono-server makes it: 002_ERPWeb as its root, its
        /// Web.config as the configuration (client, licence server, encryption key), hosted, so that the controllers read
        /// the site's settings, map its paths and set the sign-in cookie. Its requests share one browser session.
        /// </summary>
        public class Site : MarshalByRefObject
        {
            private readonly SessionStateItemCollection session = new SessionStateItemCollection();

            public Site()
            {
                typeof(HostingEnvironment).GetProperty("IsHosted").SetValue(null, true);
            }

            /// <summary>A request of the browser.</summary>
            private HttpContext Request(string page)
            {
                var context = new HttpContext(new SimpleWorkerRequest(page, "", new StringWriter()));
                SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("browser", session,
                    new HttpStaticObjectsCollection(), 20, false, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
                context.Application["AppConnection"] = ConfigurationManager.ConnectionStrings["AppConnection"]?.ConnectionString;
                HttpContext.Current = context;
                return context;
            }

            private static T In<T>(HttpContext context, T controller) where T : Controller
            {
                var request = new RequestContext(new HttpContextWrapper(context), new RouteData());
                controller.ControllerContext = new ControllerContext(request, controller);
                controller.Url = new UrlHelper(request, RouteTable.Routes);
                return controller;
            }

            /// <summary>Posts the login form, bound as MVC binds it; answers what the browser sees and what the session keeps.</summary>
            public Dictionary<string, string> PostLogin(string userName, string password)
            {
                var context = Request("login");
                var controller = In(context, new LoginController());
                var bindingContext = new ModelBindingContext
                {
                    ModelMetadata = ModelMetadataProviders.Current.GetMetadataForType(null, typeof(LoggedUser)),
                    ModelState = controller.ModelState,
                    ValueProvider = new NameValueCollectionValueProvider(new NameValueCollection { { "UserName", userName }, { "Password", password } }, CultureInfo.InvariantCulture)
                };
                ActionResult result = controller.Index((LoggedUser)new DefaultModelBinder().BindModel(controller.ControllerContext, bindingContext)).GetAwaiter().GetResult();

                var answer = new Dictionary<string, string>();
                if (result is RedirectToRouteResult redirect)
                    answer["redirect"] = redirect.RouteValues["controller"] + "/" + redirect.RouteValues["action"];
                foreach (var field in controller.ModelState.Where(p => p.Value.Errors.Count > 0))
                    answer["error " + field.Key] = field.Value.Errors[0].ErrorMessage;
                var user = context.Session["LoggedUser"] as LoggedUser;
                var settings = context.Application["AppSettings"] as AppSettings;
                if (user != null)
                {
                    answer["user"] = user.UserName + " " + user.EmployeeCode + " client " + user.Client?.ClientCode;
                    answer["may see the profile"] = user.UserPrivileges.Contains(SecurityPrivilege.MyProfile).ToString();
                    answer["cookie"] = context.Response.Cookies.AllKeys.Contains(System.Web.Security.FormsAuthentication.FormsCookieName).ToString();
                    foreach (var key in new[] { "BranchAppConnection", "BranchLogConnection", "PayrollAppConnection" })
                        answer[key] = new System.Data.SqlClient.SqlConnectionStringBuilder((string)context.Session[key]).InitialCatalog;
                    answer["token"] = string.IsNullOrEmpty((string)context.Session["Token"]) ? "" : "given";
                    answer["modules"] = string.Join(",", Enum.GetValues(typeof(SystemModules)).Cast<SystemModules>().Where(settings.ModulesLicenses.ContainsKey));
                    answer["licensed"] = settings.ModulesLicenses.Count(p => p.Value).ToString();
                    answer["main location"] = settings.MainLocationCode.ToString();
                }
                return answer;
            }

            /// <summary>The name on the home page's profile of the signed-in user.</summary>
            public string MyProfile()
            {
                var result = (ViewResult)In(Request("Home/MyProfile"), new HomeController()).MyProfile(null).GetAwaiter().GetResult();
                return ((MyProfileModel)result.Model).EmployeeName;
            }

            /// <summary>Signs out: where the browser goes, and whether the session still holds a user.</summary>
            public string SignOut()
            {
                var context = Request("Login/SignOut");
                var result = (RedirectResult)In(context, new LoginController()).SignOut();
                return result.Url + (context.Session["LoggedUser"] == null ? "" : " still signed in");
            }
        }

        private static void InSite(Action<Site> job)
        {
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "002_ERPWeb")) + Path.DirectorySeparatorChar;
            var domain = AppDomain.CreateDomain("erpweb-signin-" + Guid.NewGuid().ToString("N"), null,
                new AppDomainSetup { ApplicationBase = root, PrivateBinPath = "bin", ConfigurationFile = Path.Combine(root, "Web.config") });
            domain.SetData(".appDomain", "*");
            domain.SetData(".appPath", root);
            domain.SetData(".appVPath", "/");
            domain.SetData(".hostingVirtualPath", "/");
            domain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
            try
            {
                job((Site)domain.CreateInstanceFromAndUnwrap(typeof(Site).Assembly.Location, typeof(Site).FullName));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void AdminSignsIn_SeesTheProfile_AndSignsOut()
        {
            InSite(site =>
            {
                var signedIn = site.PostLogin("admin", "admin123");
                Assert.Equal("Home/Index", signedIn["redirect"]);
                Assert.Equal("admin 1 client 1", signedIn["user"]);
                Assert.Equal("True", signedIn["may see the profile"]);
                Assert.Equal("True", signedIn["cookie"]);
                Assert.Equal(new[] { "SSTBranch", "SSTBranchLog", "Payroll" }, new[] { signedIn["BranchAppConnection"], signedIn["BranchLogConnection"], signedIn["PayrollAppConnection"] });
                Assert.Equal("given", signedIn["token"]);
                // the licence server grants nothing: every module is there and none is licensed
                Assert.Equal("Recruitment,OnlineRecruitment,ForeignerZone", signedIn["modules"]);
                Assert.Equal("0", signedIn["licensed"]);
                Assert.Equal("1", signedIn["main location"]);

                Assert.Equal("Administrator", site.MyProfile());
                Assert.Equal("~/login/", site.SignOut());
            });
        }

        [Fact]
        public void WrongPasswordUnknownUserAndEmptyName_ShowTheFormAgain()
        {
            InSite(site =>
            {
                var wrong = site.PostLogin("admin", "wrong");
                Assert.Equal(ValidationMessageRes.MsgInvalidUserNameOrPassword, wrong["error "]);
                Assert.False(wrong.ContainsKey("user"));
                Assert.Equal(ValidationMessageRes.MsgInvalidUserNameOrPassword, site.PostLogin("nobody", "admin123")["error "]);
                Assert.Equal(ValidationMessageRes.MsgUserNameRequired, site.PostLogin("", "admin123")["error UserName"]);
            });
        }
    }
}
