/*
 * Serves the skill type list: a page behind a privilege check, grid and list reads, an add-or-edit
 * dialog, save and delete. Save treats a posted model without SkillTypeCode as an add and one with
 * a code as an edit. Delete refuses a skill type still used by employee skills. With auditing on,
 * the old state is read before each change. After a positive OperationResult, a background thread
 * writes the add, edit or delete log, with the saved state reread from the store by code.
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
using System.Collections.Generic;
using System.Threading;
using System.Web.Mvc;

namespace ERPWeb.Controllers
{
    using Models = global::Models;
    public class SkillTypeController : BaseController
    {
        #region View SkillType
        [Audit]
        public ActionResult Index()
        {
            if (!CommonHelper.CheckAuthorization((int)Models.Base.Privileges.SkillType))
                return View(UnAuthorized);

            return View();
        }

        #endregion

        #region Render Data Source
        [Audit]
        public ActionResult SkillType_Read([DataSourceRequest] DataSourceRequest request)
        {
            SkillTypeRepository recruitmentRequirmentTypeRepository = new SkillTypeRepository(ConnectionString, CurrentLanguage);
            // ToDataSourceResult applies the grid's paging, sorting and filtering to all rows
            // returned by GetAll.
            var dataSource = recruitmentRequirmentTypeRepository.GetAll().ToDataSourceResult(request);
            return Json(dataSource, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Add / Edit Action Methods 

        #region Save : Add & Edit With View 

        [Audit]
        public ActionResult Save(int? id)
        {
            // Opening the dialog needs the Add privilege when no id is given and the Edit
            // privilege otherwise; the POST Save is checked separately against SkillTypeSave.
            CommonPrivileges privilege = id == null ? CommonPrivileges.SkillTypeAdd : CommonPrivileges.SkillTypeEdit;
            if (!CommonHelper.CheckAuthorization((int)privilege))
                return View(UnAuthorized);

            SkillTypeModel SkillType;
            // One stamp, derived from the current UTC time by GetClientDateTime, is used for
            // whichever audit fields the model receives.
            DateTime currentDateTime = GetClientDateTime(DateTime.UtcNow);
            SkillTypeRepository SkillTypeRepository = new SkillTypeRepository(ConnectionString, CurrentLanguage);
            if (id != null)
            {
                // An existing skill type gets modification stamps with the current user's code,
                // while a new one gets creation stamps instead.
                SkillType = SkillTypeRepository.GetById(id.GetValueOrDefault());
                SkillType.ModificationDate = currentDateTime;
                SkillType.ModifiedBy = CurrentUser.UserCode;
                SkillType.ModifiedBy = CurrentUser.UserCode;
                SkillType.ModificationDate = currentDateTime;
            }
            else
            {
                SkillType = new Models.Common.SkillTypeModel();
                SkillType.CreationDate = currentDateTime;
                SkillType.CreatedBy = CurrentUser.UserCode;
            }


            //if ajax call; then the action returns partial view
            if (Request.IsAjaxRequest())
            {
                return PartialView(SkillType);
            }

            return View(SkillType);
        }

        [Audit]
        [HttpPost]
        public ActionResult Save(SkillTypeModel model)
        {
            if (!CommonHelper.CheckAuthorization((int)CommonPrivileges.SkillTypeSave))
                return View(UnAuthorized);

            if (!ModelState.IsValid)
            {
                return Json(new { result = false, message = GetModelError() });
            }

            // The old state is loaded only for an edit with auditing on, so it stays null on adds,
            // and LogDataSave then writes an add log.
            var isAddOperation = !model.SkillTypeCode.HasValue;
            SkillTypeModel SkillTypeOldEntity = null;
            SkillTypeRepository SkillTypeRepository = new SkillTypeRepository(ConnectionString, CurrentLanguage);
            if (!isAddOperation && AppSettings.AuditingDataEnabled)
            {
                SkillTypeOldEntity = SkillTypeRepository.GetById(model.SkillTypeCode.GetValueOrDefault());
            }
            try
            {
                if (model.SkillTypeCode.HasValue)
                {
                    SkillTypeRepository.Edit(model);
                }
                else
                {
                    // Add returns the new code, which is written back into the model so
                    // LogDataSave can reread the created row; an edit keeps the posted code.
                    model.SkillTypeCode = SkillTypeRepository.Add(model);
                }

                bool result;
                string message;
                // Success is judged only from OperationResult being above zero, whichever of Add
                // or Edit ran.
                if (SkillTypeRepository.OperationResult > 0)
                {
                    result = true;
                    message = Models.Base.Resources.ValidationMessageRes.SaveSuccess;

                    if (AppSettings.AuditingDataEnabled)
                    {
                        LogDataSave(model.SkillTypeCode.GetValueOrDefault(), SkillTypeOldEntity);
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
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Save Skill Type Error");
                return Json(new { result = false, message = Models.Base.Resources.ValidationMessageRes.GeneralError });
            }
        }

        [Audit]
        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CommonHelper.CheckAuthorization((int)CommonPrivileges.SkillTypeDelete))
                return View(UnAuthorized);

            try
            {
                SkillTypeRepository SkillTypeRepository = new SkillTypeRepository(ConnectionString, CurrentLanguage);
                SkillTypeModel SkillTypeOldEntity = null;
                // The old state is read before Delete so the log holds the row as it was.
                if (AppSettings.AuditingDataEnabled)
                {
                    SkillTypeOldEntity = SkillTypeRepository.GetById(id);
                }
                bool result;
                string message;

                // A skill type still used in employee skills is refused with a dedicated message,
                // and neither Delete nor the log runs.
                var isUseInEmployeeSkill = SkillTypeRepository.CheckIfUseInEmployeeSkill(id);

                if (isUseInEmployeeSkill)
                {
                    result = false;
                    message = Models.Common.Resources.SkillTypeRes.MsgSkillTypeRelatedWithEmployeeSkill;
                    return Json(new { result, message });
                }

                SkillTypeRepository.Delete(id);

                if (SkillTypeRepository.OperationResult > 0)
                {
                    result = true;
                    message = Models.Base.Resources.ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    result = false;
                    message = Models.Base.Resources.ValidationMessageRes.DeleteFailed;
                }
                // The delete log is written only after a successful delete, never on a refusal or
                // a failed delete.
                if (result && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(SkillTypeOldEntity);
                }
                return Json(new { result, message });
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Delete Skill Type Error");
                return Json(new { result = false, message = Models.Base.Resources.ValidationMessageRes.GeneralError });
            }
        }

        private void LogDataSave(int SkillTypeCode, SkillTypeModel oldEntity)
        {

            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;

            SkillTypeRepository SkillTypeRepository = new SkillTypeRepository(connectionString, CurrentLanguage);
            // The saved row is reread by its code on the request thread, before the thread starts,
            // so the log holds the stored values.
            SkillTypeModel newEntity = SkillTypeRepository.GetById(SkillTypeCode);

            var scheduleThread = new Thread(t =>
            {
                // A null old entity marks an add, any other an edit, and both remark texts follow
                // that choice.
                var log = new Models.Base.LoggingModel
                {
                    OldEntity = oldEntity,
                    NewEntity = newEntity,
                    Remarks = oldEntity == null ? "Inserting Skill Type  " : "Updating Skill Type",
                    RemarksAr = oldEntity == null ? " اضافة نواع المهارة " : "تعديل نواع المهارة",
                    AuditType = oldEntity == null ? AuditTypes.Add : AuditTypes.Edit
                };
                LogAsync(request, userCode, SystemMenus.SkillType, new System.Collections.Generic.List<Models.Base.LoggingModel>() { log }, connectionString, loggingConnectionString);
            });

            scheduleThread.IsBackground = true;
            scheduleThread.Start();
        }

        private void LogDataDelete(SkillTypeModel oldEntity)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;

            var scheduleThread = new Thread(t =>
            {
                // A delete log carries only the old entity; NewEntity is left unset.
                string remarks = "Removing Skill Type";
                string remarksAr = "حذف نواع المهارة";
                var logs = new System.Collections.Generic.List<Models.Base.LoggingModel>();
                logs.Add(new Models.Base.LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Delete
                });
                LogAsync(request, userCode, SystemMenus.SkillType, logs, connectionString, loggingConnectionString);
            });

            // Background threads are not waited on, so the JSON response may return before the log
            // is written.
            scheduleThread.IsBackground = true;
            scheduleThread.Start();

        }
        #endregion

        public JsonResult GetSkillType()
        {
            SkillTypeRepository SkillTypeRepo = new SkillTypeRepository(ConnectionString, CurrentLanguage);
            // Returns the plain list as JSON with GET allowed, without the grid envelope that
            // ToDataSourceResult adds.
            List<SkillTypeModel> models = SkillTypeRepo.GetSkillType();
            return Json(models, JsonRequestBehavior.AllowGet);
        }

        [Audit]
        public ActionResult SkillTypeName_Read([DataSourceRequest] DataSourceRequest request)
        {
            SkillTypeRepository SkillTypeRepository = new SkillTypeRepository(ConnectionString, CurrentLanguage);
            // Grid read over the display-name list, with the grid request applied by
            // ToDataSourceResult.
            var dataSource = SkillTypeRepository.GetAllDisplyName().ToDataSourceResult(request);
            return Json(dataSource, JsonRequestBehavior.AllowGet);
        }
        #endregion

    }

}
