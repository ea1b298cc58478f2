/*
 * Manages user accounts for an admin grid: listing users, loading one for editing, saving and
 * deleting. Each action creates a fresh UserRepository and reads the outcome of a write from its
 * OperationResult. AJAX posts get a Success/Message JSON object in reply.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using NotificationServiceBLL;
using NotificationServiceModels;
using NotificationServiceModels.Resources;
using Kendo.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;

namespace NotificationServiceWeb.Controllers
{
    public class EmailUserController : BaseController
    {
        //
        // GET: /EmailUser/

        public ActionResult Index()
        {
            return View();
        }

        #region Methods
        /// <summary>
        /// Kendo grid read action: ToDataSourceResult pages, sorts and filters the full user list
        /// according to the grid's request.
        /// </summary>
        public ActionResult EmailUser_Read([DataSourceRequest] DataSourceRequest request)
        {
            var userBll = new UserRepository(ConnectionString, CurrentLanguage);
            var dataBase = userBll.GetAllUser().ToDataSourceResult(request);
            return Json(dataBase, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// A null id opens an empty UserModel for a new user. Any other id loads the stored user
        /// into the form.
        /// </summary>
        public ActionResult Save(int? id)
        {
            var userBll = new UserRepository(ConnectionString, CurrentLanguage);
            var userModel = new UserModel();

            if (id != null)
            {
                userModel = userBll.GetUserById(id.GetValueOrDefault());

            }

            return View(userModel);
        }

        [HttpPost]
        public ActionResult Save(UserModel userModel)
        {
            string successMsg;
            bool success;
            try
            {
                var userBll = new UserRepository(ConnectionString, CurrentLanguage);
                // The duplicate check gets both UserCode and UserName. If it returns true, the
                // action replies with DuplicateUserName before anything is written.
                if (userBll.CheckUserFound(userModel.UserCode, userModel.UserName))
                    return Json(new CommonMessageGeneric<bool, string> { Success = false, Message = ValidationMessages.DuplicateUserName });


                // A null UserCode means the user has no stored record yet, so it is added. Any
                // value means an update.
                if (userModel.UserCode != null)
                {
                    userBll.UpdateUser(userModel);
                }
                else
                {
                    userBll.AddeUser(userModel);
                }
                // Saving treats zero as success (>= 0), while Delete below requires a positive
                // result.
                if (userBll.OperationResult >= 0)
                {
                    success = true;
                    successMsg = ValidationMessages.SaveSuccess;
                }
                else
                {
                    success = false;
                    successMsg = ValidationMessages.SaveFailed;
                }
                return Json(new CommonMessageGeneric<bool, string> { Success = success, Message = successMsg });

            }
            catch (Exception)
            {

            }
            // Reached only when an exception was thrown above. The exception is discarded and
            // SaveFailed is reported.
            return Json(new CommonMessageGeneric<bool, string> { Success = false, Message = ValidationMessages.SaveFailed });
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            string successMsg;
            bool success;
            try
            {
                var userBll = new UserRepository(ConnectionString, CurrentLanguage);
                userBll.Delete(id);
                if (userBll.OperationResult > 0)
                {
                    success = true;
                    successMsg = ValidationMessages.DeleteSuccess;
                }
                else
                {
                    success = false;
                    successMsg = ValidationMessages.DeleteFailed;
                }
                return Json(new CommonMessageGeneric<bool, string> { Success = success, Message = successMsg });
            }
            catch (Exception)
            {

            }
            // Reached only after an exception in the delete. The reply is DeleteFailed.
            return Json(new CommonMessageGeneric<bool, string> { Success = false, Message = ValidationMessages.DeleteFailed });
        }
        #endregion
    }
}
