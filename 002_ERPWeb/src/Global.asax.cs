using System;
using System.Configuration;
using System.Globalization;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using ERPWeb.Helper;
using Models.Common;

namespace ERPWeb
{
    public class MvcApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            RouteTable.Routes.MapHubs();
            AreaRegistration.RegisterAllAreas();
            FilterConfig.RegisterGlobalFilters(GlobalFilters.Filters);
            RouteConfig.RegisterRoutes(RouteTable.Routes);
            App_Start.ApiSessionRouteHandler.Apply(RouteTable.Routes);
            ModelBinders.Binders.Add(typeof(string), new TrimStringModelBinder());
            UnvalidatedFormValueProviderFactory.Apply(ValueProviderFactories.Factories);
            UnityConfig.RegisterComponents();
            Application["AppConnection"] = ConfigurationManager.ConnectionStrings["AppConnection"]?.ConnectionString;
        }

        /// <summary>
        /// Each request runs in the language of the signed-in user (LoggedUser.Lang), else in the login language setting.
        /// </summary>
        protected void Application_AcquireRequestState(object sender, EventArgs e)
        {
            if (Context.Session == null)
                return;
            var user = Context.Session["LoggedUser"] as LoggedUser;
            string lang = user?.Lang ?? ConfigurationManager.AppSettings["LoginLang"];
            var cultureInfo = CultureHelper.CreateCulture(lang);
            cultureInfo.DateTimeFormat.Calendar = new GregorianCalendar();
            cultureInfo.DateTimeFormat.ShortDatePattern = "dd/MM/yyyy";
            Thread.CurrentThread.CurrentCulture = cultureInfo;
            Thread.CurrentThread.CurrentUICulture = cultureInfo;
        }

        /// <summary>
        /// The rest of the request runs under <see cref="RequestSynchronizationContext"/>, so that the async actions find
        /// HttpContext.Current after their awaits on Mono. (HttpContext.Current put in the logical call context instead goes
        /// with the calls into fastcgi-mono-server's domain, which can't serialize it: the answer is never sent.)
        /// </summary>
        protected void Application_PostAcquireRequestState(object sender, EventArgs e) => RequestSynchronizationContext.Enter(Context);
    }
}
