/*
 * Sets up the web application at startup and checks every request's session before its controller
 * runs. Application_Start registers areas, filters, routes and AutoMapper mappings, then builds
 * the database connection string and stores it in Application["AppConnection"]. Every per-request
 * repository reads that value, so it must be set before any request arrives. On each request,
 * Application_AcquireRequestState sets the thread culture from the session user and loads the menu
 * for the requested controller into Session["menu"]. It also makes sure Session["SecurityUser"]
 * holds the user behind the forms-authentication identity; if no such user can be found, it signs
 * the user out and redirects to the login page.
 */
using AutoMapper;
using System;
using System.Configuration;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using NotificationServiceModels;
using System.Threading;
using System.Globalization;
using NotificationServiceBLL;

using NotificationServiceWeb.Helper;

using System.Web.Security;
using System.Web.SessionState;
using System.Security.Principal;

namespace NotificationServiceWeb
{
    public class MvcApplication : System.Web.HttpApplication
    {
        #region Methods

        /// <summary>Application start event.</summary>
        protected void Application_Start()
        {
              AreaRegistration.RegisterAllAreas();

                FilterConfig.RegisterGlobalFilters(GlobalFilters.Filters);
                RouteConfig.RegisterRoutes(RouteTable.Routes);
             
                   //Mappng configuration 
                Mapper.Initialize(cfg => { AutoMapperConfig.Configure(cfg); });
                // Throws at startup if any configured mapping leaves destination members unmapped,
                // so the application fails to start instead of failing later when a map is used.
                Mapper.Configuration.AssertConfigurationIsValid();        
               //Get and Set connection strings into Application
                GetApplicationSettings();
         
        }

        /// <summary>Get and Set connection strings into Application. </summary>
        private void GetApplicationSettings()
        {
            // The string is stored in the finally block below, so Application["AppConnection"] is
            // set even when an exception propagates; in that case it keeps this empty value.
            var connectionString = string.Empty;
            try
            {

                // The ?? fallbacks apply only when a key is absent, and a missing ServerName or
                // Database setting is joined in as empty text.
                var user = ConfigurationManager.AppSettings["UserId"] ?? "app_user";
                var pwd = ConfigurationManager.AppSettings["Password"] ?? "YOUR_DB_PASSWORD";
                  
                connectionString = "data source=" + ConfigurationManager.AppSettings["ServerName"] +
                                   ";initial catalog=" +
                                   ConfigurationManager.AppSettings["Database"] +
                                   ";persist security info=True;user id=" + user + ";password=" + pwd +
                                   "; MultipleActiveResultSets=True;App=EntityFramework;";
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
            
                    Application["AppConnection"] = connectionString;

            }
        }

        /// <summary>
        /// Changes the thread culture only when the session user has a non-blank Lang value;
        /// otherwise the request keeps the thread's existing culture.
        /// </summary>
        private void LoadCurrentCulture()
        {
            try
            {
                if (!string.IsNullOrEmpty(((UserModel)Session["SecurityUser"])?.Lang?.Trim()))
                {

                    var localizationLanguage = ((UserModel)Session["SecurityUser"])?.Lang?.Trim() ?? "ar";

                    // The culture name comes from the helper, and the date format is overridden on
                    // top of it: Gregorian calendar, day/month/year order and "/" as separator.
                    // Dates therefore parse and print the same way in every language.
                    var culture = new CultureInfo(NotificationServiceWeb.Helper.CultureHelper.GetImplementedCulture(localizationLanguage))
                    {
                        DateTimeFormat =
                        {
                            Calendar = new GregorianCalendar(),
                            ShortDatePattern = "dd/MM/yyyy",
                            AMDesignator = "AM",
                            PMDesignator = "PM",
                            DateSeparator = "/"
                        }
                    };

                    Thread.CurrentThread.CurrentCulture = culture;
                    // The UI culture is set to the same object, so resource lookup follows the
                    // same language as formatting.
                    Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Runs at AcquireRequestState because this is the first pipeline event where Session can
        /// be used.
        /// </summary>
        protected void Application_AcquireRequestState(object sender, EventArgs e)
        {
            Uri requestUrl = HttpContext.Current.Request.Url;
            string actionName = string.Empty;

            try
            {
                LoadCurrentCulture();

                var urlSegments = requestUrl.Segments;

                // Skip(1) drops the root "/" segment. Any later segment containing a dot, such as
                // "/Content/site.css" (segments "/", "Content/", "site.css"), and Browser Link
                // requests skip the menu lookup.
                if (!urlSegments.Skip(1).Any(x => x.Contains(".")) && !urlSegments.Any(x => x.Contains("__browserLink")))
                {
                    
                    // For "/Notifications/Edit/" the segments are "/", "Notifications/", "Edit/",
                    // which gives controller "/Notifications" and action "Edit".
                    var controllerName = getControllerName(urlSegments, out actionName);
                    //For redirection to same previous view after login,eg: products/2 
                    actionName += string.IsNullOrEmpty(requestUrl.Query) ? "" : "/" + requestUrl.Query;
                    if (!controllerName.Contains('/') )
                    {
                        // The default name "home" becomes "/home", so each lookup key starts with
                        // a slash.
                        controllerName = "/" + controllerName;
                    }
                    var connectionString = Convert.ToString(Application["AppConnection"]);

                    // A new repository is created for each use, built from the stored connection
                    // string and Languages.Arabic.
                    var _userRepo = new UserRepository(connectionString, Languages.Arabic);
                    var menuModel = _userRepo.GetSystemMenu(controllerName);

                    if (menuModel != null)
                    {
                        Session["menu"] = menuModel;
                    }
                    else
                    {
                        //when there is no any menu defined in the database 
                        Session["menu"] = _userRepo.GetSystemMenu("home");
                    }


                }


                



                  // This is an exact, case-sensitive match on the last segment: "/login" matches,
                  // but "/Login" and "/login/" do not.
                  if (urlSegments[urlSegments.Length - 1] == "login")
                {
                    // A user who is already forms-authenticated and opens the login page gets a
                    // session and is sent away from the login page.
                    if (!string.IsNullOrEmpty(Context.User.Identity.Name))
                    {
                        var connectionString = Convert.ToString(Application["AppConnection"]);
                        var _userRepo = new UserRepository(connectionString, Languages.Arabic);
                        var authenticatedUser = _userRepo.AuthenticateUser(Context.User.Identity.Name);
                        if (authenticatedUser != null)
                        {
                            Session["SecurityUser"] = authenticatedUser;

                            // The return URL is used only if it is non-empty, is not "/" or
                            // "logout", and passes IsLocalUrl; in every other case the user goes
                            // to DefaultRedirectPage.
                            if (!string.IsNullOrEmpty(Request.QueryString["returnurl"]) && Request.QueryString["returnurl"] != "/" && Request.QueryString["returnurl"] != "logout" && new UrlHelper(Request.RequestContext).IsLocalUrl(Request.QueryString["returnurl"]))
                            {
                            
                            Response.Redirect(Request.QueryString["returnurl"]);
                            }
                            else
                            {
                                
                                Response.Redirect(RouteConfig.DefaultRedirectPage);
                            }

                            return;
                        }
                    }

                    // Anonymous visitors to the login page are let through URL authorization, so
                    // the login page itself can be shown.
                    System.Web.HttpContext.Current.SkipAuthorization = true;
                   
                }
                else
                {

                // For any page other than login, a missing session user is rebuilt from the forms
                // identity. If that fails, the user is signed out and redirected to login.
                if (Session["SecurityUser"] == null)
                {
                    if (!string.IsNullOrEmpty(Context.User.Identity.Name))
                    {
                        var connectionString = Convert.ToString(Application["AppConnection"]);
                        var _userRepo = new UserRepository(connectionString, Languages.Arabic);
                        var authenticatedUser = _userRepo.AuthenticateUser(Context.User.Identity.Name);
                        if (authenticatedUser != null)
                        {
                            Session["SecurityUser"] = authenticatedUser;                         
                            return;
                        }
                    }
                    LogoutFromApplication(requestUrl.LocalPath, actionName);
                }
                }
            }
            catch (HttpException)
            {
            }
            catch (ThreadAbortException)
            {
                LogoutFromApplication(requestUrl.LocalPath, actionName);
            }
            catch (CryptographicException)
            {
                // Handled the same way as a missing session user: sign out and redirect to login.
                LogoutFromApplication(requestUrl.LocalPath, actionName);
            }
            catch (Exception)
            {
                // Without a session user, any page other than login still goes to login.
                if (Context.Session != null && Context.Session["SecurityUser"] == null && requestUrl.Segments.Last() != "login")
                {
                    LogoutFromApplication(requestUrl.LocalPath, actionName);
                }
            }
        }

        /// <summary>
        /// Signs the user out in every case, but redirects only non-AJAX requests; AJAX callers get
        /// no redirect from this method.
        /// </summary>
        private void LogoutFromApplication(string reqUrl, string action)
        {
            FormsAuthentication.SignOut();

            HttpRequestWrapper request = new HttpRequestWrapper(Request);
            if (!request.IsAjaxRequest())
            {
                // If the logout string already contains a returnurl part then it should not be appended again
                if (action.Contains("index/?returnurl="))
                {
                    // When action starts with the marker, for example
                    // "index/?returnurl=/Reports/", everything after the marker is kept, here
                    // "/Reports/".
                    string returnUrl = action.Substring("index/?returnurl=".Length);
                    Response.Redirect(string.Format("~/login?returnurl=" + returnUrl));
                }
                else
                {
                    // Paths containing "/Security/" return with an empty returnurl. For other
                    // paths "Protection/" is removed, so "/Protection/Users/Edit" becomes
                    // "/Users/Edit".
                    string returnUrl = reqUrl.Contains("/Security/") ? string.Empty : reqUrl.Replace("Protection/", string.Empty);
                    Response.Redirect(string.Format("~/login?returnurl=" + returnUrl));
                }
            }
        }

        /// <summary>
        /// Gets the name of the controller.
        /// </summary>
        /// <param name="reqSegment">The request segment.</param>
        /// <param name="action">The action.</param>
        /// <param name="defaultControllerame">The default controllerame.</param>
        /// <returns></returns>
        private string getControllerName(string[] reqSegment, out string action, string defaultControllerame = "home")
        {
            string controller = defaultControllerame;
            action = "index";

            // The count includes the leading "/" segment. With two segments, such as
            // "/Notifications", the defaults "home" and "index" stay.
            switch (reqSegment.Length)
            {
                //for xxx.com/ or xxx.com
                case 0:
                    controller = defaultControllerame;
                    break;
                //for xxx.com/index.html or xxx.com/index
                case 1:
                    controller = defaultControllerame;
                    break;
                //for xxx.com/mvc/ or xxx.com/mvc/index.html
                case 2:
                    break;
                //for xxx.com/mvc/cntroller/ or xxx.com/mvc/controller/index.html
                case 3:
                    controller = "/" + reqSegment[1].Replace("/", "");
                    action = reqSegment[2].Replace("/", "");
                    break;
                //for xxx.com/mvcd/controller/name/index or xxx.com/mvcd/controller/name/index.html
                case 4:
                    // Four segments "/", "Admin/", "Users/", "Edit" give "/Admin/Users" and action
                    // "Edit".
                    controller = "/" + reqSegment[1] + reqSegment[2].Replace("/", "");
                    action = reqSegment[3].Replace("/", "");
                    break;
                //for xxx.com/mvcd/controller/name/1/index or xxx.com/mvcd/controller/name/1/index.html
                case 5:
                    // Same as four segments; the fifth segment is ignored. Six or more segments
                    // keep the defaults.
                    controller = "/" + reqSegment[1] + reqSegment[2].Replace("/", "");
                    action = reqSegment[3].Replace("/", "");
                    break;

            }
            return controller;
        }

        #endregion Methods
    }
}
