/*
 * Handles the signed-in user's display preferences and password. Language and skin changes update
 * the UserModel kept in Session["SecurityUser"], persist it through UpdateUserLangAndSkin and send
 * the browser back to the page it came from. The compact-layout flag is stored only in the
 * session. Password changes always act on CurrentUser, and the repository's OperationResult
 * decides which message is returned.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Security.AccessControl;
using System.Security.Principal;
using NotificationServiceModels;
using NotificationServiceBLL;
using NotificationServiceWeb.Global;
using NotificationServiceBLL.Global;
using NotificationServiceModels.Resources;
using System.DirectoryServices.AccountManagement;


namespace NotificationServiceWeb.Controllers
{
    public class HomeController : BaseController
    {
        public ActionResult Index()
        {
            return View();
        }
        

        public ActionResult ChangeLanguage(string lang)
        {
            // Session["SecurityUser"] must hold a UserModel. The object is changed and saved to
            // the database, then stored back in the session so later requests see the new
            // language.
            var securityUser = (UserModel)Session["SecurityUser"];
            securityUser.Lang = lang;
            var userBLL = new UserRepository(ConnectionString, CurrentLanguage);
            userBLL.UpdateUserLangAndSkin(securityUser);

            Session["SecurityUser"] = securityUser;

            // Without a referrer there is no redirect, and an empty response is returned.
            if (Request.UrlReferrer != null)
            {
                Response.Redirect(Request.UrlReferrer.ToString());
            }

            return new EmptyResult();
        }

        public ActionResult ChangeSkin(string skin)
        {
            // Same steps as ChangeLanguage, except that only the skin changes.
            var securityUser = (UserModel)Session["SecurityUser"];
            securityUser.Skin = skin;
            var userBLL = new UserRepository(ConnectionString, CurrentLanguage);
            userBLL.UpdateUserLangAndSkin(securityUser);

            Session["SecurityUser"] = securityUser;

            if (Request.UrlReferrer != null)
            {
                Response.Redirect(Request.UrlReferrer.ToString());
            }

            return new EmptyResult();
        }
        [HttpGet]
        public ActionResult ChangeCompact(bool? Ischecked)
        {
            // A null or false flag clears the compact layout. The reply's Message of "2" is a
            // fixed value.
            Session["hover"] = Ischecked.GetValueOrDefault() ? "compact" : "";
            return Json(new CommonMessageGeneric<bool, string> { Success = true, Message = "2" }, JsonRequestBehavior.AllowGet);
        }

        public ActionResult ChangePassword()
        {
            var userModel = new ChangePasswordModel()
            {
                SecurityUserCode = CurrentUser.UserCode.Value,
                UserName = CurrentUser.UserName
            };
            return View(userModel);
        }

        [HttpPost]
        public ActionResult ChangePassword(ChangePasswordModel loginuser)
        {
            try
            {
                // The user code and name are taken from CurrentUser and overwrite any posted
                // values, so the change always applies to the signed-in account.
                loginuser.SecurityUserCode = CurrentUser.UserCode.Value;
                loginuser.UserName = CurrentUser.UserName;
                var bll = new UserRepository(ConnectionString, CurrentLanguage);
                bll.ChangePassword(loginuser);
                var success = false;
                string successMsg;
                if (bll.OperationResult > 0)
                {
                    success = true;
                    successMsg = ValidationMessages.SaveSuccess;
                }
                else
                {
                    // An OperationResult of -2 means the new password equals the old one, and -1
                    // means the old password was wrong. Any other non-positive value maps to
                    // SaveFailed.
                    switch (bll.OperationResult)
                    {
                        case -2:
                            successMsg = ValidationMessages.MsgOldPasswordMustNotMatchPassword;
                            break;
                        case -1:
                            successMsg = ValidationMessages.MsgOldPasswordIsInvalid;
                            break;
                        default:
                            successMsg = ValidationMessages.SaveFailed;
                            break;
                    }
                }
                return Json(new CommonMessageGeneric<bool, string> { Success = success, Message = successMsg });
            }
            catch (Exception)
            {

            }
            // Reached only when an exception was thrown above. The reply is GeneralError.
            return Json(new CommonMessageGeneric<bool, string> { Success = false, Message = ValidationMessages.GeneralError });
        }
    }
}
