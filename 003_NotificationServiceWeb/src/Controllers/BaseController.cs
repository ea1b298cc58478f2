using System;
using System.Linq;
using System.Web.Mvc;
using NotificationServiceBLL.Global;
using NotificationServiceModels;
using NotificationServiceWeb.Global;

namespace NotificationServiceWeb.Controllers
{
    /// <summary>
    /// What the screens share: only a signed-in user gets through (MyAuthorize sends others to the
    /// login), and the connection string, language and user of the request.
    /// </summary>
    [MyAuthorize]
    public abstract class BaseController : Controller
    {
        protected string ConnectionString => AppGlobals.GetConnectionString(HttpContext);

        /// <summary>The signed-in user, kept in the session under "SecurityUser".</summary>
        protected UserModel CurrentUser => (UserModel)Session["SecurityUser"];

        protected Languages CurrentLanguage => LanguageHelper.ToLanguage(CurrentUser?.Lang);

        protected bool IsAjaxRequest()
        {
            return Request.IsAjaxRequest();
        }

        /// <summary>The model's validation messages, one a line.</summary>
        protected string GetModelError()
        {
            return string.Join(Environment.NewLine, ModelState.Values.SelectMany(v => v.Errors)
                .Select(e => string.IsNullOrEmpty(e.ErrorMessage) ? e.Exception?.Message : e.ErrorMessage));
        }
    }
}
