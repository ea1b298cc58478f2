/*
 * Serves the condition and qualification category maintenance screens: an index page, a paged grid
 * read, a get/post pair that adds or edits one category, a delete, and a JSON list of categories.
 * Each page and write action checks a privilege with CheckAuthorization first and returns the
 * UnAuthorized view when it fails. A ConditionCategoryRepository is created per call from
 * ConnectionString and CurrentLanguage. After Add, Edit or Delete the outcome is read from
 * repository.OperationResult, where any value above zero means success and picks the success
 * message; any other value picks the failure message.
 */
using BLL.Base;
using BLL.Common;
using Kendo.Mvc.UI;
using ERPWeb.Controllers;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.BasicData.Controllers
{
    public class ConditionCategoryController : BaseController
    {
        /// <summary>
        ///  Index Page
        /// </summary>
        /// <returns></returns>
        [Audit()]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)CommonPrivileges.ViewConditiondQualificationCategory))
            {
                return View(UnAuthorized);
            }

            return View();
        }



        /// <summary>
        /// Read Condition Categories
        /// </summary>
        /// <param name="request"></param>
        /// <param name="quickSearch"></param>
        /// <returns></returns>
        public ActionResult ConditionCategory_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel quickSearch)
        {
            // The grid's DataSourceRequest becomes the repository's paging request, and GetAll
            // filters with the plain QuickSearchModel. The paged result is converted back into a
            // DataSourceResult for the grid.
            ConditionCategoryRepository repository = new ConditionCategoryRepository(ConnectionString, CurrentLanguage);

            var data = repository.GetAll(quickSearch, ConvertDataSourceRequestToPagingRequest(request));
            return Json(ConvertPagingResultToDataSourceResult(data), JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Save Action Get
        /// </summary>
        /// <param name="id">Condition Category Id</param>
        /// <returns>View</returns>
        [Audit()]
        public ActionResult Save(int? id)
        {
            //setting user priviliage according to the operation
            var privilegeCode = id.HasValue ? CommonPrivileges.EditConditiondQualificationCategory : CommonPrivileges.AddConditiondQualificationCategory;

            if (!CheckAuthorization((int)privilegeCode))
            {
                return View(UnAuthorized);
            }

            ConditionCategoryModel model;

            var repository = new ConditionCategoryRepository(ConnectionString, CurrentLanguage);

            // A supplied id loads the stored category for editing, and no id gives an empty model,
            // so one view serves both add and edit.
            if (id.HasValue)
            {
                model = repository.GetById(id.Value);
            }
            else
            {
                model = new ConditionCategoryModel();
            }

            // Ajax callers get only the partial form, while a direct navigation gets the full
            // page.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            else
            {
                return View(model);
            }
        }



        /// <summary>
        /// Save Condition And Qualification Type 
        /// </summary>
        /// <param name="model">Condition model</param>
        /// <returns></returns>
        [Audit()]
        [HttpPost]
        public ActionResult Save(ConditionCategoryModel model)
        {
            // Posting checks the separate Save privilege, not the Add or Edit one used when the
            // form was opened.
            if (!CheckAuthorization((int)CommonPrivileges.SaveConditiondQualificationCategory))
            {
                return View(UnAuthorized);
            }

            // Invalid input is answered with JSON holding the model errors, in the same shape the
            // client receives for success and failure.
            if (!ModelState.IsValid)
            {
                return Json(BuildFailedJsonResult(GetModelError()));
            }

            try
            {
                // The repository is built inside the try here, so a failure while creating it is
                // also logged and answered with the general error.
                var repository = new ConditionCategoryRepository(ConnectionString, CurrentLanguage);

                //"add" operation
                if (!model.ConditioncategoryCode.HasValue)
                {
                    repository.Add(model);
                }
                //"edit" operation
                else
                {
                    repository.Edit(model);
                }

                // Zero or a negative OperationResult gives SaveFailed. Only a positive value
                // reports success.
                var sucsess = repository.OperationResult > 0;
                var msg = sucsess ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed;

                return Json(BuildJsonResult(sucsess, msg));
            }
            catch (Exception ex)
            {
                // Any exception is logged with its full text, and control falls through to the
                // general error result below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Conditions And Qualifications categories Type Error");
            }

            return Json(BuildFailedJsonResult(ValidationMessageRes.GeneralError));
        }

        private void LogDataSave(ConditionCategoryModel newEntity, ConditionCategoryModel oldEntity)
        {
            var request = HttpContext.Request;
            var userId = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            Thread thread = new Thread(t =>
            {
                var loggingData = new LoggingModel
                {
                    OldEntity = oldEntity,
                    NewEntity = newEntity,
                    Remarks = oldEntity == null ? "Inserting Condition And Qualification categorie" : "Updating  Condition And Qualification categorie",
                    RemarksAr = oldEntity == null ? "إضافة الشرط والمؤهل " : "تعديل الشرط والمؤهل",
                    AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update
                };

                LogAsync(request, userId, SystemMenus.ConditionCategories, new List<LoggingModel> { loggingData }, connectionString, loggingConnectionString);
            }
            );

            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Delete Condition And Qualification category
        /// </summary>
        /// <param name="id">Condition Category Id</param>
        /// <returns></returns>
        [Audit()]
        [HttpPost]
        public ActionResult Delete(int id)
        {
            // Deleting needs its own privilege, checked before any repository work.
            if (!CheckAuthorization((int)CommonPrivileges.DeleteConditiondQualificationCategory))
            {
                return View(UnAuthorized);
            }

            try
            {
                var repository = new ConditionCategoryRepository(ConnectionString, CurrentLanguage);

                repository.Delete(id);
                // The success flag and message come only from OperationResult: above zero gives
                // DeleteSuccess, and anything else gives DeleteFailed with no more specific
                // reason.
                var success = repository.OperationResult > 0;

                var message = success ? ValidationMessageRes.DeleteSuccess : ValidationMessageRes.DeleteFailed;
                return Json(BuildJsonResult(success, message));
            }
            catch (Exception ex)
            {
                // Errors are logged here and then answered with the general error JSON that
                // follows.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Condition And Qualification categorie  Error");
            }

            return Json(BuildFailedJsonResult(ValidationMessageRes.GeneralError));
        }


        private void LogDataDelete(ConditionCategoryModel oldEntity)
        {
            var request = HttpContext.Request;
            var userId = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            Thread thread = new Thread(t =>
            {
                string remarks = "Removing Condition And Qualification categorie";
                string remarksAr = "حذف فئة الشروط والمؤهلات ";

                var loggingData = new List<LoggingModel>{ new LoggingModel { OldEntity = oldEntity, Remarks = remarks,RemarksAr=remarksAr,
                         AuditType = AuditTypes.Delete} };

                LogAsync(request, userId, SystemMenus.ConditionCategories, loggingData, connectionString, loggingConnectionString);
            }
         );

            thread.IsBackground = true;
            thread.Start();
        }


        /// <summary>
        /// Get Condition Categories
        /// </summary>
        /// <returns>JsonResult of condition categories</returns>
        public JsonResult GetConditionCategories()
        {
            // There is no output cache on this action, so each call queries the repository. The
            // full category list is returned as JSON, and GET requests are allowed.
            var repository = new ConditionCategoryRepository(ConnectionString, CurrentLanguage);

            var conditionCategory = repository.GetConditionsCategorys();

            return Json(conditionCategory, JsonRequestBehavior.AllowGet);
        }
    }
}
