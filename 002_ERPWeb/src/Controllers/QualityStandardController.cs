/*
 * Manages quality standards: listing them in a Kendo grid, showing an add or edit form, saving and
 * deleting them, with Index, Save and Delete behind privilege checks. Save and Delete call the
 * repository and turn its OperationResult into an AjaxResult; exceptions are logged and answered
 * with a general error. LogDataSave and LogDataDelete build LoggingModel audit entries on
 * background threads and hand them to LogAsync with both connection strings. GetQualityStandard
 * returns the whole unpaged list as JSON.
 */
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using BLL.Common;
using BLL.Base;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Xml.Serialization;
using Models.Base.Resources;
using Kendo.Mvc.Extensions;
using System.Threading;

namespace ERPWeb.Controllers
{
    public class QualityStandardController : BaseController
    {
        #region Quality Standard
        [Audit]
        public ActionResult Index()
        {
            // Without the list privilege, the UnAuthorized view is returned instead of the grid
            // page.
            if (!CheckAuthorization((int)CommonPrivileges.View_Quality_standard_List))
            {
                return View(UnAuthorized);
            }

            return View();
        }


        /// <summary>
        ///  Fill Kendo Grid with list of Quality Standards
        /// </summary>
        /// <returns> List of Quality Standards with filtering and paging</returns>
        public ActionResult QualityStandard_Read([DataSourceRequest] DataSourceRequest request)
        {
            QualityStandardRepository _Repository = new QualityStandardRepository(ConnectionString, CurrentLanguage);
            List<QualityStandardModel> QualityStandardsDS = _Repository.GetAll();

            // All rows are loaded first, then ToDataSourceResult applies the grid's filtering,
            // sorting and paging in memory.
            return Json(QualityStandardsDS.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);

        }



        /// <summary>
        /// Get view of Save Quality Standard
        /// </summary>
        /// <param name="id">Id of Quality Standard to get its data in Edit mode, to view blank rederation mode if id not sent</param>
        /// <returns>view of Save Quality Standard</returns>
        public ActionResult Save(int? id)
        {
            // No id means a new record and needs the Add privilege; an id means editing and needs
            // the Edit privilege.
            CommonPrivileges privilege = id == null ? CommonPrivileges.Add_Quality_standard : CommonPrivileges.Edit_Quality_standard;
            if (!CheckAuthorization((int)privilege))
            {
                return View(UnAuthorized);
            }

            QualityStandardRepository _Repository = new QualityStandardRepository(ConnectionString, CurrentLanguage);

            QualityStandardModel model;
            if (id.HasValue)
            {
                model = _Repository.GetById(id.Value);
            }
            else
            {
                model = new QualityStandardModel();
            }


            // Ajax calls get a partial view and normal requests get the full page.
            if (Request.IsAjaxRequest()) return PartialView(model);

            return View(model);
        }

        [HttpPost]
        public ActionResult Save(QualityStandardModel model)
        {
            if (!CheckAuthorization((int)CommonPrivileges.Save_Quality_standard))
            {
                return View(UnAuthorized);
            }

            // Validation failures return a JSON AjaxResult carrying the model errors instead of a
            // view.
            if (!ModelState.IsValid)
            {
                return Json(new AjaxResult(false, GetModelError()));
            }


            try
            {
                QualityStandardRepository _QualityStandardRepository = new QualityStandardRepository(ConnectionString, CurrentLanguage);
                // A filled QualityStandardCode marks an existing record to edit; a null code adds
                // a new one.
                if (model.QualityStandardCode.HasValue)
                {
                    _QualityStandardRepository.Edit(model);
                }
                else
                {
                    _QualityStandardRepository.Add(model);
                }


                //Return success message
                return Json(_QualityStandardRepository.OperationResult > 0 ?
                new AjaxResult(true, ValidationMessageRes.SaveSuccess) :
                new AjaxResult(false, ValidationMessageRes.SaveFailed));
            }
            catch (Exception ex)
            {
                // The error text goes to the log, and the client only gets the general error
                // message below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Quality Standard Type Error");
            }
            return Json(new AjaxResult(false, ValidationMessageRes.GeneralError));
        }
        private void LogDataSave(int qualityStandardCode, QualityStandardModel oldEntity)
        {
            // The request, user code and connection strings are copied into locals on the request
            // thread, so the lambda reads these copies rather than controller properties when it
            // runs later.
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var sstDBEntities = ConnectionString;
            var systemLogEntities = LoggingConnectionString;

            Thread thread = new Thread(new ParameterizedThreadStart((object t) =>
            {
                QualityStandardRepository qualityStandardRepository = new QualityStandardRepository(sstDBEntities, CurrentLanguage);

                // The saved entity is read back by its code, so the audit entry records the stored
                // state after the save.
                QualityStandardModel newEntity = qualityStandardRepository.GetById(qualityStandardCode);

                #region Logging
                LoggingModel loggingModel = new LoggingModel();
                loggingModel.NewEntity = newEntity;
                loggingModel.OldEntity = oldEntity;

                // A null oldEntity marks an insert and anything else an update, with the English
                // and Arabic remarks chosen to match.
                loggingModel.Remarks = oldEntity == null ? "Inserting new Quality Standard" : "Updating Quality Standard";
                loggingModel.RemarksAr = oldEntity == null ? "إضافة معيار الجودة " : "تعديل معيار الجودة";
                loggingModel.AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update;

                LogAsync(request, userCode, SystemMenus.QualityStandard, new List<LoggingModel>() { loggingModel }, sstDBEntities, systemLogEntities);
                #endregion
            }));

            // As a background thread it does not keep the process alive, and the caller returns
            // without waiting for the log write.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Delete Quality Standard
        /// </summary>
        /// <param name="id">Id of Quality Standard to Delete </param>
        /// <returns>return success operation and done</returns>
        [HttpPost]
        public ActionResult Delete(int id)
        {
            // Deleting needs its own privilege, separate from the add, edit and save privileges.
            if (!CheckAuthorization((int)CommonPrivileges.Delete_Quality_standard))
            {
                return View(UnAuthorized);
            }

            try
            {
                QualityStandardRepository _QualityStandardRepository = new QualityStandardRepository(ConnectionString, CurrentLanguage);
                _QualityStandardRepository.Delete(id);

                // An OperationResult above zero is reported as a successful delete; zero or less
                // gives DeleteFailed.
                return Json(_QualityStandardRepository.OperationResult > 0 ?
                    new AjaxResult(true, ValidationMessageRes.DeleteSuccess) :
                    new AjaxResult(false, ValidationMessageRes.DeleteFailed));
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Qualit yStandard  Error");
            }

            return Json(new AjaxResult(false, ValidationMessageRes.GeneralError));
        }

        private void LogDataDelete(QualityStandardModel oldEntity)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var sstDBEntities = ConnectionString;
            var systemLogEntities = LoggingConnectionString;

            Thread thread = new Thread(new ParameterizedThreadStart((object t) =>
            {
                #region Logging
                LoggingModel loggingModel = new LoggingModel();
                // Only the old entity is set, since a delete has no new state to record.
                loggingModel.OldEntity = oldEntity;

                loggingModel.Remarks = "Removing Quality Standard";
                loggingModel.RemarksAr = "حذف معيار الجودة";
                loggingModel.AuditType = AuditTypes.deleted;

                LogAsync(request, userCode, SystemMenus.QualityStandard, new List<LoggingModel>() { loggingModel }, sstDBEntities, systemLogEntities);
                #endregion
            }));

            thread.IsBackground = true;
            thread.Start();
        }

        #endregion


        #region API Methods 
        public JsonResult GetQualityStandard()
        {
            
            // There is no privilege check or paging here; the whole list from GetAll is returned.
            QualityStandardRepository _QualityStandardRepository = new QualityStandardRepository(ConnectionString, CurrentLanguage);
            List<QualityStandardModel> _List = _QualityStandardRepository.GetAll();

            return Json(_List, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
