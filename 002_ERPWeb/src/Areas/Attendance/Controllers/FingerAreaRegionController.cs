/*
 * Maintains finger area regions directly through `FingerAreaRegionRepository` and answers Kendo
 * grids and Ajax forms with JSON. Each save or delete creates a repository, performs the operation
 * and then reads the repository's `OperationResult` code to choose the success flag and message.
 * When `AppSettings.AuditingDataEnabled` is on, the entity is loaded before the change. After a
 * successful change, a background thread writes an audit record holding the old entity and, for
 * saves, the freshly reloaded new entity. Repository instances are created per action and not
 * shared between requests.
 */
using BLL.WorkFlow;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using BLL.Personal;
using BLL.Base;

namespace ERPWeb.Areas.Attendance.Controllers
{
    public class FingerAreaRegionController : BaseController
    {
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }
        public ActionResult FingerAreaRegion_Read([DataSourceRequest] DataSourceRequest request, FingerAreaProjectsSerchModel searchModel)
        {
            // Filtering is applied by the repository from `searchModel`, and then Kendo's
            // `ToDataSourceResult` applies the grid's paging and sorting in memory.
            return Json(new FingerAreaRegionRepository(this.ConnectionString, this.CurrentLanguage)
                .GetAll(searchModel).ToDataSourceResult(request)
                , JsonRequestBehavior.AllowGet);
        }
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Save(int? id)
        {
            List<EmployeeModel> employees = new List<EmployeeModel>();


            FingerAreaRegionModel fingerAreaRegionModel;

            // `employeeRepository` and `employees` are created here but never read in this action.
            FingerAreaRegionRepository fingerAreaRegionRepository = new FingerAreaRegionRepository(this.ConnectionString, this.CurrentLanguage);
            EmployeeRepository employeeRepository = new EmployeeRepository(this.ConnectionString, this.CurrentLanguage);

            //Set Data to Primary entity...
            if (id.HasValue)
            {
                //case update
                fingerAreaRegionModel = fingerAreaRegionRepository.GetById(id.Value);
            }
            else
            {
                //case create
                fingerAreaRegionModel = new FingerAreaRegionModel();
            }

            // Ajax requests get the partial form for a popup; direct navigation gets the full
            // page.
            if (Request.IsAjaxRequest())
                return PartialView(fingerAreaRegionModel);
            else
                return View(fingerAreaRegionModel);
        }
        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public ActionResult Save(FingerAreaRegionModel FingerArea)
        {
            // The audit dates are converted from UTC to the client's time through
            // `GetClientDateTime`.
            DateTime todayDate = GetClientDateTime(DateTime.UtcNow);
            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() });

            // The old state must be captured before saving, because after the edit the database
            // only holds the new values; it stays null for inserts and when auditing is off.
            FingerAreaRegionModel oldEntity = null;
            if (FingerArea.FingerAreaRegionCode != null && AppSettings.AuditingDataEnabled)
            {
                //for logging
                FingerAreaRegionRepository fingerAreaRegionRepository1 = new FingerAreaRegionRepository(this.ConnectionString, this.CurrentLanguage);
                oldEntity = fingerAreaRegionRepository1.GetById((int)FingerArea.FingerAreaRegionCode);
            }
            try
            {


                // The `using` block disposes the repository on every return path, including the
                // JSON return inside it.
                using (FingerAreaRegionRepository fingerAreaRegionRepository = new FingerAreaRegionRepository(this.ConnectionString, this.CurrentLanguage))
                {
                    //Set data to Primary entity...
                    if (FingerArea.FingerAreaRegionCode != null)//Update
                    {
                        FingerArea.ModifiedBy = CurrentUser.UserCode;
                        FingerArea.ModificationDate = todayDate;
                        fingerAreaRegionRepository.Edit(FingerArea);
                    }
                    else//Insert
                    {
                        FingerArea.CreatedBy = CurrentUser.UserCode;
                        FingerArea.CreationDate = todayDate;
                        // `Add` returns the new key, which is stored back on the model so the
                        // audit step can reload the inserted row.
                        FingerArea.FingerAreaRegionCode = fingerAreaRegionRepository.Add(FingerArea);
                    }

                    // The repository signals the outcome through `OperationResult`: zero or more
                    // is success, -1 selects the fewer-than-three-points message and any other
                    // negative value is a generic save failure.
                    bool result;
                    string message;
                    //Check if save success or not ...
                    if (fingerAreaRegionRepository.OperationResult >= 0)
                    {
                        // Success
                        result = true;
                        message = ValidationMessageRes.SaveSuccess;
                    }
                    else if (fingerAreaRegionRepository.OperationResult == -1)
                    {
                        //Check if total hit beond 3 points
                        result = false;
                        message = AttendanceRes.LessThan3PointsAreNotAllowedMsg;
                    }
                    else
                    {
                        //Failed
                        result = false;
                        message = ValidationMessageRes.SaveFailed;
                    }

                    if (result && AppSettings.AuditingDataEnabled)
                    {
                        // Only successful saves are audited; a null `oldEntity` makes the audit
                        // record an insert rather than an update.
                        this.LogDataSave(FingerArea.FingerAreaRegionCode.GetValueOrDefault(), oldEntity);
                    }
                    return Json(new { success = result, message = message });
                }

            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Save Finger Area Region Error", false);

                return Json(new { success = false, message = ValidationMessageRes.GeneralError });
            }
        }
        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public ActionResult Delete(int id)
        {
            try
            {
                // This repository is not wrapped in `using`, unlike the one in `Save`.
                FingerAreaRegionRepository fingerAreaRegionRepository = new FingerAreaRegionRepository(this.ConnectionString, this.CurrentLanguage);

                FingerAreaRegionModel oldEntity = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    //for logging
                    oldEntity = fingerAreaRegionRepository.GetById(id);
                }
                //set data to primary entity..
                fingerAreaRegionRepository.Delete(id);

                // Unlike `Save`, delete success needs `OperationResult` above zero, so a result of
                // 0 reports failure; -1 means the region is still referenced by finger areas.
                bool result;
                string message;
                //Check if delete success or not ...
                if (fingerAreaRegionRepository.OperationResult > 0)
                {
                    // Success
                    result = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else if (fingerAreaRegionRepository.OperationResult == -1)
                {
                    //It is foreign key
                    result = false;
                    message = ValidationMessageRes.MsgFingerAreaRegionUsedinFingerAreas;
                }
                else
                {
                    //Failed
                    result = false;
                    message = ValidationMessageRes.DeleteFailed;
                }
                // `oldEntity` is only loaded when auditing is on, and this check uses the same
                // setting, so a null entity is never logged.
                if (result && AppSettings.AuditingDataEnabled)
                {
                    this.LogDataDelete(oldEntity);
                }
                return Json(new { success = result, message = message });

            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Delete Finger Area Region  Error", false);

                return Json(new { success = false, message = ValidationMessageRes.GeneralError });
            }
        }
        private void LogDataDelete(FingerAreaRegionModel oldEntity)
        {
            // Request data, user code and connection strings are read into locals on the request
            // thread so the background thread does not depend on the controller state after the
            // response is sent.
            var request = this.HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;

            // The audit write runs on its own thread so the delete response is not delayed; any
            // failure inside it is not reported to the client.
            System.Threading.Thread thread = new System.Threading.Thread(t =>
            {
                LoggingModel model = new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = "Finger Area Region  Type",
                    RemarksAr = "حذف مناطق  مساحة البصمة",
                    AuditType = AuditTypes.Delete
                };

                LogAsync(request, userCode, SystemMenus.FingerAreaRegion,
                    new List<LoggingModel> { model }, connectionString, loggingConnectionString);
            });
            // As a background thread it does not keep the process alive at shutdown, so a pending
            // audit write can be lost.
            thread.IsBackground = true;
            thread.Start();

        }
        /// <summary>
        /// Builds the create or modify audit record after a successful save; the choice depends
        /// only on whether `oldEntity` is null.
        /// </summary>
        private void LogDataSave(int FingerAreaCode, FingerAreaRegionModel oldEntity)
        {
            var request = this.HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;
            System.Threading.Thread thread = new System.Threading.Thread(t =>
            {
                // The saved row is reloaded on the background thread so the audit holds the values
                // as stored, including the key assigned on insert.
                FingerAreaRegionRepository fingerAreaRegionRepository = new FingerAreaRegionRepository(connectionString, this.CurrentLanguage);
                var newEntity = fingerAreaRegionRepository.GetById(FingerAreaCode);

                LoggingModel model = new LoggingModel
                {
                    NewEntity = newEntity,
                    OldEntity = oldEntity,
                    Remarks = oldEntity == null ? "Inserting a new Finger Area Region" : "Updating a Finger Area Region",
                    RemarksAr = oldEntity == null ? "إضافة مناطق مساحة البصمة" : "تعديل مناطق  مساحة البصمة",
                    AuditType = oldEntity == null ? AuditTypes.Create : AuditTypes.Modify
                };

                LogAsync(request, userCode, SystemMenus.FingerAreaRegion,
                    new List<LoggingModel> { model }, connectionString, loggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }
        /// <summary>
        /// Returns every region unfiltered and uncached, for use in dropdown lists.
        /// </summary>
        public JsonResult GetAllAreaRegion()
        {
            FingerAreaRegionRepository repository = new FingerAreaRegionRepository(this.ConnectionString, this.CurrentLanguage);

            return Json(repository.GetAll(), JsonRequestBehavior.AllowGet);
        }
    }
}
