/*
 * Handles sign-in, sign-out and terms approval for foreign (online recruitment) users, whose
 * accounts are looked up per branch. A login takes its branch from the session, from the encrypted
 * branch parameter, or by trying every branch of the configured client in turn. CheckLogin
 * authenticates against the selected branch's connection and stores the user in
 * Session["ForeignerLoggedUser"]. After that it sets the forms cookie, enforces the
 * OnlineRecruitment licence and, when configured, terms approval, which the TermsAndConditions
 * actions complete using the session user. Sign-out keeps the branch so the user lands back on
 * that branch's login page.
 */
using BLL.Base;
using BLL.Common;
using ERPWeb.Helper;
using Models.SSTWebClients;
using Models.Base;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using Models.Common;
using SSTWebClients;
using System;
using System.Configuration;
using System.Threading.Tasks;

namespace ERPWeb.Controllers
{
    public class ForeignerLoginController : BaseForeignerController
    {
        [Audit]
        public ActionResult Index(string branch)
        {
            // A branch already in session wins over the query value; opening the page always signs
            // the forms login out.
            if (!string.IsNullOrEmpty(branch) && CommonHelper.CurrentForeignerSelectedBranch == null)
                FillForeignerBranch(branch);
            FormsAuthentication.SignOut();
            return View();
        }

        [HttpPost]
        [AllowAnonymous]
        public ActionResult Index(ForeignerLoggedUser loginUser, string branch)
        {
            // An invalid model returns the form with its validation errors and attempts no login.
            if (!ModelState.IsValid)
                return View(loginUser);

            bool login = false;
            if (CommonHelper.CurrentForeignerSelectedBranch != null)
            {
                if (CheckLogin(loginUser))
                {
                    login = true;
                }
            }
            else if (!string.IsNullOrEmpty(branch))
            {
                // FillForeignerBranch must run first, because CheckLogin reads the connection of
                // CommonHelper.CurrentForeignerSelectedBranch.
                FillForeignerBranch(branch);
                if (CheckLogin(loginUser))
                {
                    login = true;
                }
            }
            else
            {
                //// move to allow all login and passwords in all branches
                ErpClientRepository clientRepository = new ErpClientRepository(CommonHelper.AppConnectionString);
                // With no branch known, each branch id of the configured client is encrypted into
                // the same form the branch parameter uses and tried in order; the first branch
                // that accepts the credentials stays selected.
                var Branches = clientRepository.GetBranchListByClientCode(Convert.ToString(ConfigurationManager.AppSettings["ClientCode"]));
                foreach (BranchModel Branch in Branches)
                {
                    // A failure in one branch is swallowed so the loop goes on to the next branch.
                    try
                    {
                        var encryptedBranch = EncryptionManager.Encrypt(Branch.BranchId.ToString());
                        FillForeignerBranch(encryptedBranch);
                        if (CheckLogin(loginUser)) { login = true; break; }
                    }
                    catch (Exception)
                    {
                    }
                }
                // Clears the last branch tried so a failed login leaves no branch selected.
                if (!login)
                    Session["CurrentForeignerSelectedBranch"] = null;

            }
            if (login == true)
            {
                // The cookie is keyed by email, and RememberMe decides whether it persists.
                FormsAuthentication.SetAuthCookie(loginUser.Email, loginUser.RememberMe);

                if (!AppSettings.ModulesLicenses[SystemModules.OnlineRecruitment])
                    return View(UnAuthorizedForeigner);
                    
                ConfigParameterRepository configRepository = new ConfigParameterRepository(ConnectionString, CurrentLanguage);
                var showTermsAndConditions = Convert.ToBoolean(configRepository.GetById("Rec_ShowTermsAndConditions").ConfigValue);

                if (showTermsAndConditions)
                {
                    // An unapproved user gets success=false with the flag; the user is already in
                    // session from CheckLogin, which the TermsAndConditions POST relies on.
                    var isApproveTermsAndConditions = CheckIsApproveTermsAndConditions(loginUser);
                    if (!isApproveTermsAndConditions)
                    {
                        return Json(new { success = false, isApproveTermsAndConditions });
                    }
                }
                // Runs on every successful login, just before the client is sent the redirect
                // address.
                UnityConfig.RegisterOnlineRecruitment(CommonHelper.AppConnectionString);

                return Json(new { success = true, redirectUrl = Url.Content(RouteConfig.DefaultForeignerRedirectPage) });
            }
            else
            {
                ModelState.AddModelError(string.Empty, global::Models.Base.Resources.ValidationMessageRes.MsgInvalidUserNameOrPassword);
                return View(loginUser);
            }

        }

        /// <summary>
        /// Returns false both for unknown credentials and for any exception; the exception is
        /// logged together with the email.
        /// </summary>
        private bool CheckLogin(ForeignerLoggedUser loginUser)
        {
            try
            {
                BLL.Common.ForeignerUserRepository userRepository = new BLL.Common.ForeignerUserRepository(CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection, CurrentLanguage);
                var foreignerUser = userRepository.AuthenticateUser(loginUser.Email, loginUser.Password);
                if (foreignerUser == null)
                    return false;
                // Users without a photo get the anonymous placeholder image.
                if (string.IsNullOrEmpty(foreignerUser.PersonalPhoto))
                    foreignerUser.PersonalPhoto = Url.Content("~/Content/anymnousImage.png");
                Session["ForeignerLoggedUser"] = foreignerUser;
                return true;
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog($"Error on Check Login : {ex} with user name {loginUser.Email}", LogInterface.LogCategory.Error, "Online Rec", true);
                return false;
            }
        }

        public ActionResult SignOut()
        {
            if (!AppSettings.ModulesLicenses[SystemModules.OnlineRecruitment])
                return View(UnAuthorizedForeigner);

            if (CommonHelper.CurrentForeignerSelectedBranch == null)
                return View(UnAuthorizedForeigner);

            // The branch is read before Session.Clear wipes it, then encrypted and passed to Index
            // so the login page reopens for the same branch.
            var branch = (BranchModel)HttpContext.Session["CurrentForeignerSelectedBranch"];
            var encryptedBranch = EncryptionManager.Encrypt(branch.BranchId.ToString());
            Session.Clear();
            Session.Abandon();
            FormsAuthentication.SignOut();
            return RedirectToAction("Index", new { branch = encryptedBranch });
        }

        public ActionResult RedirectToLogin()
        {
            ViewBag.IsAuthorized = false;
            return PartialView("_RedirectToLogin");
        }

        /// <summary>
        /// Looks up approval by email through ConnectionString, not the branch connection that
        /// CheckLogin used.
        /// </summary>
        private bool CheckIsApproveTermsAndConditions(ForeignerLoggedUser loginUser)
        {
            var repository = new ForeignerUserRepository(ConnectionString, CurrentLanguage);
            return repository.IsApproveTermsAndConditions(loginUser.Email);
        }

        [AllowAnonymous]
        [HttpGet]
        public ActionResult TermsAndConditions()
        {
            var repository = new ForeignerUserRepository(ConnectionString, CurrentLanguage);
            // Falls back to an empty model when no terms text is stored.
            var model = repository.GetTermAndCondition() ?? new TermAndConditionModel();
            ViewBag.AppConnection = ConnectionString;
            return View(model);
        }

        [AllowAnonymous]
        [HttpPost]
        public async Task<ActionResult> TermsAndConditions(bool isApproveTermsAndConditions)
        {
            try
            {
                bool status = false;
                string message = null;

                // Approving updates the flag of the session user and returns the redirect;
                // declining removes the session user so the login is not completed.
                if (isApproveTermsAndConditions)
                {
                    ForeignerLoggedUser foreignerUsers = Session["ForeignerLoggedUser"] as ForeignerLoggedUser;
                    int ForeignerUserCode = Convert.ToInt32(foreignerUsers.ForeignerUserCode);

                    var repository = new ForeignerUserRepository(ConnectionString, CurrentLanguage);
                    int result = repository.UpdateIsApproveTermsAndConditions(ForeignerUserCode);
                    if (result > 0)
                    {
                        return Json(new { success = true, redirectUrl = Url.Content(RouteConfig.DefaultForeignerRedirectPage) });
                    }

                }
                else
                {
                    Session["ForeignerLoggedUser"] = null;
                    return Json(new { Status = status, Message = message });
                }

                // Reached when approval was given but the update affected no rows.
                return Json(new { Status = false, Message = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Is First Login", false);
            }
            return Json(new { Status = false, Message = global::Models.Base.Resources.ValidationMessageRes.GeneralError });
        }
    }
}
