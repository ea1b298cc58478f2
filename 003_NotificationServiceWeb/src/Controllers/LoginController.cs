using System.Web.Mvc;
using NotificationServiceBLL;
using NotificationServiceModels;
using NotificationServiceModels.Resources;
using NotificationServiceWeb.Global;

namespace NotificationServiceWeb.Controllers
{
    /// <summary>
    /// The way in (~/login): checks the user name and password against the service's users
    /// (EmailUsers) and keeps the user in the session as "SecurityUser".
    /// </summary>
    public class LoginController : Controller
    {
        // Named in full: the address is "~/login" in lower case, and view folders are case-sensitive under Mono.
        private const string LoginView = "~/Views/Login/Index.cshtml";

        public ActionResult Index(string returnurl)
        {
            ViewBag.ReturnUrl = returnurl;
            return View(LoginView, new UserModel());
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Index(UserModel model, string returnurl)
        {
            ViewBag.ReturnUrl = returnurl;
            if (!ModelState.IsValid)
            {
                return View(LoginView, model);
            }

            UserModel user;
            using (var repository = new UserRepository(AppGlobals.GetConnectionString(HttpContext), Languages.Arabic))
            {
                user = repository.AuthenticateUser(model.UserName, model.Password);
            }
            if (user == null)
            {
                ModelState.AddModelError(string.Empty, ValidationMessages.InvalidUserNameOrPassword);
                return View(LoginView, model);
            }

            Session["SecurityUser"] = user;
            if (!string.IsNullOrEmpty(returnurl) && returnurl != "/" && Url.IsLocalUrl(returnurl))
            {
                return Redirect(returnurl);
            }
            return Redirect(RouteConfig.DefaultRedirectPage);
        }

        /// <summary>Where MyAuthorize sends an AJAX request without a session user: the address of the login page.</summary>
        public ActionResult RedirectToLogin(string returnurl)
        {
            return Json(new { redirectUrl = Url.Content("~/login?returnurl=" + returnurl) }, JsonRequestBehavior.AllowGet);
        }

        public ActionResult SignOut()
        {
            Session.Abandon();
            return Redirect("~/login");
        }
    }
}
