/*
 * Maintains the units that belong to a finger area project, working directly against
 * `FingerAreaUnitRepository` with `FingerAreaProjectRepository` for project lookups. Units are
 * always scoped by a project code. The create form is prefilled with the parent project's code and
 * name, and the grid and list actions load units by that code. Saving first rejects a unit number
 * that already exists. It then adds or edits depending on whether `FingerAreaUnitCode` is set and
 * reads `OperationResult` to choose the message. With auditing enabled, the old entity is read
 * before the change and a background thread later records the change.
 */
using BLL.WorkFlow;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using BLL.Base;

namespace ERPWeb.Areas.Attendance.Controllers
{
    public class FingerAreaUnitController : BaseController
    {

        public ActionResult FingerAreaUnit_Read([DataSourceRequest] DataSourceRequest request, int? fingerAreaProjectCode)
        {
            // A missing `fingerAreaProjectCode` becomes 0 through `GetValueOrDefault`, so the grid
            // loads units for project code 0 instead of failing.
            return Json(new FingerAreaUnitRepository(this.ConnectionString, this.CurrentLanguage)
                .GetAllByProjectCode(fingerAreaProjectCode.GetValueOrDefault()).ToDataSourceResult(request)
                , JsonRequestBehavior.AllowGet);
        }
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Save(int fingerAreaProjectCode)
        {
            // This action only prepares a new unit; there is no edit path here, and the form
            // always starts empty apart from its parent project.
            FingerAreaProjectRepository FingerAreaProjectRepository = new FingerAreaProjectRepository(this.ConnectionString, this.CurrentLanguage);
            FingerAreaUnitModel fingerAreaProjectModel = new FingerAreaUnitModel();

            // The project must exist, since its name is read right after the lookup; the name
            // follows the UI language, using `Name` for English and `Arabic_Name` otherwise.
            FingerAreaProjectsModel fingerAreaProject = FingerAreaProjectRepository.GetById(fingerAreaProjectCode);
            fingerAreaProjectModel.FingerAreaProjectCode = fingerAreaProjectCode;
            fingerAreaProjectModel.FingerAreaProjectName = CurrentLanguage == Languages.English ? fingerAreaProject.Name : fingerAreaProject.Arabic_Name;

            if (Request.IsAjaxRequest())
                return PartialView(fingerAreaProjectModel);
            else
                return View(fingerAreaProjectModel);
        }
        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public ActionResult Save(FingerAreaUnitModel fingerAreaProject)
        {
            // The audit dates use the client's local time derived from UTC.
            DateTime todayDate = GetClientDateTime(DateTime.UtcNow);
            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() });

            FingerAreaUnitModel oldEntity = null;
            // For an edit with auditing on, the stored unit is read before any change so the audit
            // keeps the old values.
            if (fingerAreaProject.FingerAreaUnitCode != null && AppSettings.AuditingDataEnabled)
            {
                //for logging
                FingerAreaUnitRepository unitRepository = new FingerAreaUnitRepository(this.ConnectionString, this.CurrentLanguage);
                oldEntity = unitRepository.GetById((int)fingerAreaProject.FingerAreaUnitCode);
            }
            try
            {


                using (FingerAreaUnitRepository repository = new FingerAreaUnitRepository(this.ConnectionString, this.CurrentLanguage))
                {
                    FingerAreaProjectRepository FingerAreaProjectRepository = new FingerAreaProjectRepository(this.ConnectionString, this.CurrentLanguage);


                    #region Check if Unit Number is Exist

                    // The duplicate check runs before add or edit; if it reports the unit number
                    // as taken, nothing is written and the already-exists message is returned.
                    var exist = FingerAreaProjectRepository.IsFingerAreaUnitsCodeExist(fingerAreaProject);

                    if (exist)
                        return Json(new { success = false, message = AttendanceRes.ProjectUnitsAlreadyExistMsg });

                    #endregion

                    //Set data to Primary entity...
                    if (fingerAreaProject.FingerAreaUnitCode != null)//Update
                    {
                        fingerAreaProject.ModifiedBy = CurrentUser.UserCode;
                        fingerAreaProject.ModificationDate = todayDate;
                        repository.Edit(fingerAreaProject);
                    }
                    else//Insert
                    {
                        fingerAreaProject.CreatedBy = CurrentUser.UserCode;
                        fingerAreaProject.CreationDate = todayDate;
                        // The new key returned by `Add` is kept on the model so the audit thread
                        // can reload the inserted unit.
                        fingerAreaProject.FingerAreaUnitCode = repository.Add(fingerAreaProject);
                    }

                    //Check if save success or not ...
                    bool result;
                    string message;

                    // Any `OperationResult` of zero or more counts as success; every negative
                    // value gives the same save-failed message, with no special case as in the
                    // region controller.
                    if (repository.OperationResult >= 0)
                    {
                        // Success
                        result = true;
                        message = ValidationMessageRes.SaveSuccess;
                    }
                    else
                    {
                        //Failed
                        result = false;
                        message = ValidationMessageRes.SaveFailed;
                    }

                    // A null `oldEntity`, from an insert or disabled auditing when the entity was
                    // read, marks the audit as a create.
                    if (result && AppSettings.AuditingDataEnabled)
                    {
                        this.LogDataSave(fingerAreaProject.FingerAreaUnitCode.GetValueOrDefault(), oldEntity);
                    }
                    return Json(new { success = result, message = message });
                }

            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Save Finger Area Unit Error", false);

                return Json(new { success = false, message = ValidationMessageRes.GeneralError });
            }
        }

        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public ActionResult Delete(int id)
        {
            try
            {
                // The entity is loaded before deletion only when auditing is on, because
                // afterwards it can no longer be read.
                FingerAreaUnitRepository repository = new FingerAreaUnitRepository(this.ConnectionString, this.CurrentLanguage);

                FingerAreaUnitModel oldEntity = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    //for logging
                    oldEntity = repository.GetById(id);
                }
                //set data to primary entity..
                repository.Delete(id);

                //Check if delete success or not ...
                bool result;
                string message;
                // Delete needs a positive `OperationResult`; 0, such as when no row was removed,
                // and negative values both report failure.
                if (repository.OperationResult > 0)
                {
                    // Success
                    result = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    //Failed
                    result = false;
                    message = ValidationMessageRes.DeleteFailed;
                }

                if (result && AppSettings.AuditingDataEnabled)
                {
                    this.LogDataDelete(oldEntity);
                }
                return Json(new { success = result, message = message });

            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Delete Finger Area Unit Error", false);

                return Json(new { success = false, message = ValidationMessageRes.GeneralError });
            }
        }

        /// <summary>
        /// Writes the delete audit on a background thread, using values copied into locals
        /// beforehand so the thread does not rely on the finished request's controller state.
        /// </summary>
        private void LogDataDelete(FingerAreaUnitModel oldEntity)
        {
            var request = this.HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;

            System.Threading.Thread thread = new System.Threading.Thread(t =>
            {
                LoggingModel model = new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = "Delete Unit",
                    RemarksAr = "حذف الوحدة",
                    AuditType = AuditTypes.Delete
                };

                LogAsync(request, userCode, SystemMenus.FingerAreaUnits,
                    new List<LoggingModel> { model }, connectionString, loggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();

        }

        /// <summary>
        /// Writes the create or modify audit after a save; the unit is reloaded by code on the
        /// background thread so the audit has its stored values.
        /// </summary>
        private void LogDataSave(int fingerAreaUnitCode, FingerAreaUnitModel oldEntity)
        {
            var request = this.HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;
            System.Threading.Thread thread = new System.Threading.Thread(t =>
            {
                FingerAreaUnitRepository repository = new FingerAreaUnitRepository(connectionString, this.CurrentLanguage);
                var newEntity = repository.GetById(fingerAreaUnitCode);

                // `oldEntity` being null selects the insert wording and `AuditTypes.Create`;
                // otherwise the record is an update.
                LoggingModel model = new LoggingModel
                {
                    NewEntity = newEntity,
                    OldEntity = oldEntity,
                    Remarks = oldEntity == null ? "Inserting Unit" : "Updating Unit",
                    RemarksAr = oldEntity == null ? "إضافة وحدة" : "تعديل وحدة",
                    AuditType = oldEntity == null ? AuditTypes.Create : AuditTypes.Modify
                };

                LogAsync(request, userCode, SystemMenus.FingerAreaUnits,
                    new List<LoggingModel> { model }, connectionString, loggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Returns the units of one project as plain JSON, unpaged and uncached, for use outside
        /// the Kendo grid.
        /// </summary>
        public JsonResult GetAllFingerAreaUnitsByProjectCode(int fingerAreaProjectCode)
        {
            FingerAreaUnitRepository _FingerAreaProjectsRepository = new FingerAreaUnitRepository(this.ConnectionString, this.CurrentLanguage);
            List<FingerAreaUnitModel> data = _FingerAreaProjectsRepository.GetAllByProjectCode(fingerAreaProjectCode);

            return Json(data, JsonRequestBehavior.AllowGet);
        }
    }
}
