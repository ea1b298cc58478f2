/*
 * Serves the labels name screen, where labels keyed by a string are listed and edited. Index, the
 * grid read and the POST Save check the LabelsName privilege. The GET Save loads a label by its
 * key, or a blank model when no key is given, and shows it as a partial view for AJAX calls or as
 * a full page otherwise. The POST Save validates the model and updates a label that has a key.
 * When auditing is on, it passes the label's before state and key to LogDataSave, which rereads
 * the stored label and logs both states on a background thread.
 */
using BLL.Base;
using BLL.Common;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.Common.Resources;
using System;
using System.Threading;
using System.Web.Mvc;

namespace ERPWeb.Controllers
{
    using Models = global::Models;
    public class LabelsNameController : BaseController
    {
        #region View LabelsName
        [Audit]
        public ActionResult Index()
        {
            if (!CommonHelper.CheckAuthorization((int)Models.Base.Privileges.LabelsName))
                return View(UnAuthorized);

            return View();
        }

        #endregion

        #region Render Data Source
        [Audit]
        public ActionResult LabelsName_Read([DataSourceRequest] DataSourceRequest request)
        {
            if (!CommonHelper.CheckAuthorization((int)Models.Base.Privileges.LabelsName))
                return View(UnAuthorized);

            LabelsNameRepository labelsNameRepository = new LabelsNameRepository(ConnectionString, CurrentLanguage);
            // ToDataSourceResult applies the grid request's paging, sorting and filtering to the
            // full list returned by GetAllLabelsNames.
            var dataSource = labelsNameRepository.GetAllLabelsNames().ToDataSourceResult(request);
            return Json(dataSource, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Add / Edit Action Methods 

        #region Save : Add & Edit With View 

        [Audit]
        public ActionResult Save(string id)
        {
            LabelsNameModel labelModel;
            LabelsNameRepository labelsNameRepository = new LabelsNameRepository(ConnectionString, CurrentLanguage);
            // An empty or null id opens a blank model; any other id loads the stored label with
            // that key.
            if (!string.IsNullOrEmpty(id))
            {
                labelModel = labelsNameRepository.GetById(id);
            }
            else
            {
                labelModel = new LabelsNameModel();
            }


            //if ajax call; then the action returns partial view
            if (Request.IsAjaxRequest())
            {
                return PartialView(labelModel);
            }

            return View(labelModel);
        }

        [Audit]
        [HttpPost]
        public ActionResult Save(LabelsNameModel model)
        {
            if (!CommonHelper.CheckAuthorization((int)Models.Base.Privileges.LabelsName))
                return View(UnAuthorized);

            // Validation errors go back as JSON with the collected model error text, before any
            // repository is created.
            if (!ModelState.IsValid)
            {
                return Json(new { result = false, message = GetModelError() });
            }

            // A label counts as existing when it carries a LabelKey; its old state is loaded only
            // for existing labels and only with auditing on, so labelModel stays null otherwise.
            var isAddOperation = string.IsNullOrEmpty(model.LabelKey);
            LabelsNameModel labelModel = null;
            LabelsNameRepository labelsNameRepository = new LabelsNameRepository(ConnectionString, CurrentLanguage);
            if (!isAddOperation && AppSettings.AuditingDataEnabled)
            {
                labelModel = labelsNameRepository.GetById(model.LabelKey);
            }
            try
            {
                // Only a label with a key reaches Edit; the outcome is then read from the
                // repository's OperationResult, which must be above zero to count as saved.
                if (!string.IsNullOrEmpty(model.LabelKey))
                {
                    labelsNameRepository.Edit(model);
                }

                bool result;
                string message;
                if (labelsNameRepository.OperationResult > 0)
                {
                    result = true;
                    message = Models.Base.Resources.ValidationMessageRes.SaveSuccess;

                    if (AppSettings.AuditingDataEnabled)
                    {
                        // The key is passed rather than the posted model so LogDataSave can reread
                        // the label as it was stored.
                        LogDataSave(model.LabelKey, labelModel);
                    }

                }
                else
                {
                    result = false;
                    message = Models.Base.Resources.ValidationMessageRes.SaveFailed;
                }

                return Json(new { result, message });
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Save Labels Name Error");
                return Json(new { result = false, message = Models.Base.Resources.ValidationMessageRes.GeneralError });
            }
        }
        private void LogDataSave(string labelKey, LabelsNameModel oldEntity)
        {

            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;

            LabelsNameRepository labelsNameRepository = new LabelsNameRepository(connectionString, CurrentLanguage);
            // The new state is read here on the request thread, before the background thread
            // starts, so the log holds the stored values right after the save.
            LabelsNameModel newEntity = labelsNameRepository.GetById(labelKey);

            var scheduleThread = new Thread(t =>
            {
                // A null old entity marks the log as an add, any other as an edit, and the English
                // and Arabic remarks follow the same choice.
                var log = new Models.Base.LoggingModel
                {
                    OldEntity = oldEntity,
                    NewEntity = newEntity,
                    Remarks = oldEntity == null ? "Inserting Labels Name  " : "Updating Labels Name",
                    RemarksAr = oldEntity == null ? " اضافة ترجمة عناصر الشاشات " : "تعديل ترجمة عناصر الشاشات",
                    AuditType = oldEntity == null ? AuditTypes.Add : AuditTypes.Edit
                };
                LogAsync(request, userCode, SystemMenus.LabelsName, new System.Collections.Generic.List<Models.Base.LoggingModel>() { log }, connectionString, loggingConnectionString);

            });

            // As a background thread it is not waited on; the JSON response can return before the
            // log is written.
            scheduleThread.IsBackground = true;
            scheduleThread.Start();
        }

        #endregion


        #endregion

    }

}
