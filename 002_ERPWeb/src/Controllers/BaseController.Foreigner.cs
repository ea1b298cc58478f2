/*
 * Base controller for foreigner-facing pages. It replaces the inherited user and branch with ones
 * kept in session under foreigner keys, sets the thread culture from a ForeignerLang cookie, and
 * offers language switching and audit logging. FillForeignerBranch must run before actions that
 * rely on the branch, since CurrentBranchModel and the branch connection are read only from
 * session. LogAsync turns LoggingModel entries into audit rows in the logging database.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using AutoMapper;
using BLL.Base;
using BLL.Common;
using BLL.Logging;
using ERPWeb.Helper;
using Kendo.Mvc;
using Models.Attendance;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Logging;
using Models.Personal;
using Models.Recruitment;
using Models.SSTWebClients;
using Models.Training;
using ERPWeb.Helper;

namespace ERPWeb.Controllers
{
    public class BaseForeignerController : BaseController
    {
        /// <summary>
        /// Declaring CurrentUser again hides the base member, so this class and its subclasses get
        /// the foreigner user from session. It is null when none is stored or there is no session.
        /// </summary>
        protected ForeignerLoggedUser CurrentUser
        {
            get => Session?["ForeignerLoggedUser"] as ForeignerLoggedUser;
        }

        protected BranchModel CurrentBranchModel
        {
            // Null until FillForeignerBranch stores a branch in this session key.
            get => (BranchModel)HttpContext.Session["CurrentForeignerSelectedBranch"];
        }

        /// <summary>
        /// Get current user folder name
        /// </summary>
        protected string CurrentUserFolderName
        {
            get
            {
                // With no user or a zero code, a fixed folder name is used. Otherwise the code is
                // zero-padded to eight digits, so 123 gives 00000123.
                if (CurrentUser == null || CurrentUser.ForeignerUserCode == 0)
                    return "90909090";
                return CurrentUser.ForeignerUserCode.ToString("00000000");
            }
        }

        /// <summary>
        /// Fill current branch data
        /// </summary>
        /// <param name="branch">Encrypted Branch Code</param>
        protected void FillForeignerBranch(string branch)
        {
            var clientRepo = new SSTWebClients.ErpClientRepository(AppConnectionString);
            // The branch is found by its encrypted code. It and its app connection are kept in
            // session for later requests before its settings are loaded.
            var currentBranch = clientRepo.GetBranchByEncryptedCode(branch);
            HttpContext.Session["CurrentForeignerSelectedBranch"] = currentBranch;
            HttpContext.Session["BranchAppConnection"] = currentBranch.BranchAppConnection;
            GetAppSettings(currentBranch);
        }
        
     
        /// <summary>
        /// Override default include page load context
        /// </summary>
        /// <param name="filterContext"></param>
        protected override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            string currentLang = CultureHelper.GetCurrentCulture();
            // Views get an RTL flag that is true only for Arabic, plus the connection string.
            filterContext.Controller.ViewBag.IsRTL = currentLang == "ar";
            filterContext.Controller.ViewBag.AppConnection = ConnectionString;
            base.OnActionExecuting(filterContext);
        }
        /// <summary>
        /// Initial request context
        /// </summary>
        /// <param name="requestContext"></param>
        protected override void Initialize(RequestContext requestContext)
        {
            var cookie = System.Web.HttpContext.Current.Request.Cookies["ForeignerLang"];
            // Without the cookie the language defaults to Arabic.
            string sysDate = cookie != null ? cookie.Value : "ar";

            var cultureInfo = CultureHelper.CreateCulture(sysDate);
            // In every language, dates use the Gregorian calendar, dd/MM/yyyy, slash separators
            // and AM/PM, so display and parsing stay the same when the language changes.
            cultureInfo.DateTimeFormat.Calendar = new GregorianCalendar();
            cultureInfo.DateTimeFormat.ShortDatePattern = "dd/MM/yyyy";
            cultureInfo.DateTimeFormat.AMDesignator = "AM";
            cultureInfo.DateTimeFormat.PMDesignator = "PM";
            cultureInfo.DateTimeFormat.DateSeparator = "/";

            Thread.CurrentThread.CurrentCulture = cultureInfo;
            Thread.CurrentThread.CurrentUICulture = cultureInfo;



            base.Initialize(requestContext);
        }
        /// <summary>
        /// Change language cookie controller
        /// </summary>
        /// <param name="lang"></param>
        /// <returns></returns>
        public ActionResult ChangeLanguage(string lang)
        {
            // The request's cookie is reused when present, otherwise a new one is made. An empty
            // lang falls back to Arabic, and the cookie lasts ten days.
            Response.Cookies.Remove("ForeignerLang");
            var cookie = System.Web.HttpContext.Current.Request.Cookies["ForeignerLang"];
            if (cookie == null)
                cookie = new HttpCookie("ForeignerLang");

            cookie.Value = string.IsNullOrEmpty(lang) ? "ar" : lang;
            cookie.Expires = DateTime.UtcNow.AddDays(10);
            Response.SetCookie(cookie);

            // The user goes back to the referring page so it reloads in the new language; with no
            // referrer an empty result is returned.
            if (Request.UrlReferrer != null)
            {
                Response.Redirect(Request.UrlReferrer.ToString());
            }
            return new EmptyResult();
        }
        /// <summary>
        /// Log an list of login model in LoggingDB, in a background thread
        /// </summary>
        /// <param name="request">Request that made the audit</param>
        /// <param name="foreignerUserCode">User initiated the audit</param>
        /// <param name="logs">List of logs</param>
        /// <param name="connectionString">Database string used for user info</param>
        /// <param name="loggingConnectionString">Database String for logging</param>
        protected void LogAsync(HttpRequestBase request, int foreignerUserCode, List<LoggingModel> logs, string connectionString,
                 string loggingConnectionString)
        {
            // Everything runs on the calling thread. Any exception, including one from a single
            // write, is swallowed and stops the remaining entries, so logging never fails the
            // caller.
            try
            {
                var foreignerUserRepository = new ForeignerUserRepository(connectionString, CurrentLanguage);
                var foreignerUser = foreignerUserRepository.GetForeignerById(foreignerUserCode);

                // IP and host name stay empty if reading them throws. The IP comes from
                // remote_addr, or UserHostAddress when that is null. The host name is "Mobile" for
                // mobile browsers, otherwise the web server's own DNS name.
                string ipAddress = "";
                string hostname = "";
                try
                {
                    ipAddress = request.ServerVariables["remote_addr"] ?? request.UserHostAddress;
                    hostname = request.Browser.IsMobileDevice ? "Mobile" : Dns.GetHostName();
                }
                catch (Exception)
                {
                }

                foreach (LoggingModel log in logs)
                {
                    // Each entry gets menu code 0 and empty menu descriptions, the user's names
                    // (null if the foreigner isn't found), and the log time converted to client
                    // time.
                    var auditModel = new AuditDataModel
                    {
                        AuditType = log.AuditType,
                        Remarks = log.Remarks,
                        RemarksAr = log.RemarksAr,
                        OldEntity = log.OldEntity,
                        NewEntity = log.NewEntity,
                        UserCode = foreignerUserCode,
                        MenuCode = 0,
                        LogDate = GetClientDateTime(DateTime.UtcNow),
                        UserDescription = foreignerUser?.Name,
                        UserDescriptionAr = foreignerUser?.Arabic_Name,
                        MenuDescription = "",
                        MenuDescriptionAr = "",
                        IPAddress = ipAddress,
                        UserNameWin = hostname,
                    };

                    var remkam = new AuditingDataRepository(loggingConnectionString, Languages.English);
                    remkam.Log(auditModel, 0);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
