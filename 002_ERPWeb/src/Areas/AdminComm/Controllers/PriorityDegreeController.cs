/*
 * Serves the admin screens for priority degrees: a privilege-gated index page, a paged grid read,
 * add, edit and delete actions, and a cached list for lookups. Each action creates its own
 * PriorityDegreeRepository from the connection string and current language, runs one operation,
 * and for writes reads Repo.OperationResult to decide success. Save and Delete reply with a
 * Tuple<bool, string> serialized as JSON, falling back to false with a general error after an
 * exception is caught and logged. When data auditing is enabled, the entity is read before the
 * change and, after a successful change, a background thread builds a LoggingModel and passes it
 * to LogAsync.
 */
using BLL.AdminComm;
using BLL.Base;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.AdminComm;
using Models.Base;
using Models.Base.Resources;
using SSTArchitectureBase;
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using ERPWeb.Controllers;

namespace ERPWeb.Areas.AdminComm.Controllers
{
    public class PriorityDegreeController : BaseController
    {
        #region MVC_Actions
        [Audit]
        public ActionResult Index()
        {
            if (CheckAuthorization((int)AdminCommPrivileges.ViewPriorityDegrees))
            {
                // The duration types are put in ViewBag only on the authorized path, for the view
                // to use.
                ViewBag.DurationTypes = CommonHelper.GetDurationTypes();
                return View();
            }
            else
                return View(UnAuthorized);
        }

        #endregion

        #region Actions
        public ActionResult PriorityDegree_Read([DataSourceRequest] DataSourceRequest request)
        {
            PriorityDegreeRepository Repo = new PriorityDegreeRepository(ConnectionString, CurrentLanguage);
            // The Kendo grid request is converted to the repository's paging request, and the
            // returned page Items and overall Count become Data and Total so the grid can show one
            // page while knowing the full row count.
            SSTArchitectureBase.Paging.PagingResult<PriorityDegreeModel> pagingResult = Repo.GetAll(ConvertDataSourceRequestToPagingRequest(request));
            DataSourceResult result = new DataSourceResult()
            {
                Data = pagingResult.Items,
                Total = pagingResult.Count
            };
            // AllowGet is needed because MVC refuses to return JSON to GET requests without it.
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public ActionResult Save(int? id)
        {
            // A null id means a new record, so the add privilege is checked; any id checks the
            // update privilege.
            var privilege = id == null ? AdminCommPrivileges.AddPriorityDegree : AdminCommPrivileges.UpdatePriorityDegree;
            if (!CheckAuthorization((int)privilege))
                return View(UnAuthorized);
            PriorityDegreeModel model;
            PriorityDegreeRepository repo = new PriorityDegreeRepository(ConnectionString, CurrentLanguage);
            if (id != null)
                model = repo.GetById((int)id);
            else
                model = new PriorityDegreeModel();
            // Ajax callers get only the partial markup without the layout; a normal request gets
            // the full view.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }

        [HttpPost]
        public ActionResult Save(PriorityDegreeModel model)
        {
            // The posted save checks SavePriorityDegree for both inserts and edits, not the add or
            // update privileges used by the GET action.
            if (!CheckAuthorization((int)AdminCommPrivileges.SavePriorityDegree))
                return View(UnAuthorized);
            if (!ModelState.IsValid)
                return Json(new Tuple<bool, string>(false, GetModelError()));
            try
            {
                PriorityDegreeRepository Repo = new PriorityDegreeRepository(ConnectionString, CurrentLanguage);
                PriorityDegreeModel oldEntity = null;
                // The stored row is read before editing, and only when auditing is on, so the log
                // can hold the before state; on insert it stays null, which LogDataSave later
                // treats as an insert.
                if (model.PriorityDegreeCode != null && AppSettings.AuditingDataEnabled)
                    oldEntity = Repo.GetById((int)model.PriorityDegreeCode);
                // A null PriorityDegreeCode selects Add, and the key it returns is written back to
                // the model so the audit log can reload the new row.
                if (model.PriorityDegreeCode != null)
                    Repo.Edit(model);
                else
                    model.PriorityDegreeCode = Repo.Add(model);
                bool success;
                string message;
                // Only a positive OperationResult counts as success; zero or negative means the
                // write did not take effect.
                if (Repo.OperationResult > 0)
                {
                    success = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    success = false;
                    message = ValidationMessageRes.SaveFailed;
                }
                if (success && AppSettings.AuditingDataEnabled)
                    LogDataSave((int)model.PriorityDegreeCode, oldEntity);
                return Json(new Tuple<bool, string>(success, message));
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Priority Degree Error");
            }
            // Reached only when the try block threw, since every other path returns inside it.
            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
        }

        private void LogDataSave(int priorityDegreeCode, PriorityDegreeModel oldEntity)
        {
            // The request, user and connection strings are copied into locals on the request
            // thread so the background delegate works from these values rather than reading them
            // later.
            var request = HttpContext.Request;
            int currentUser = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;

            System.Threading.Thread thd = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(delegate
            {
                PriorityDegreeRepository Repo = new PriorityDegreeRepository(connectionString, CurrentLanguage);
                // The row is reloaded after the save so NewEntity holds what the database now
                // contains.
                PriorityDegreeModel newEntity = Repo.GetById(priorityDegreeCode);

                LoggingModel loggingModel = new LoggingModel();
                loggingModel.NewEntity = newEntity;
                loggingModel.OldEntity = oldEntity;
                // For example, a record added with no code gives a null oldEntity, so the remarks
                // read as inserting and AuditType is Insert; an edit with auditing on gives
                // Update.
                loggingModel.Remarks = oldEntity == null ? "Inserting Priority Degree" : "Updating Priority Degree";
                loggingModel.RemarksAr = oldEntity == null ? "إضافة درجة الأهمية" : "تعديل درجة الأهمية";
                loggingModel.AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update;
                List<LoggingModel> loggingModels = new List<LoggingModel>
                {
                    loggingModel
                };
                LogAsync(request, currentUser, SystemMenus.PriorityDegree, loggingModels, connectionString, loggingConnectionString);
            }));

            // A background thread does not keep the process alive, and Start is called without an
            // argument because the delegate ignores its parameter.
            thd.IsBackground = true;
            thd.Start();
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)AdminCommPrivileges.DeletePriorityDegree))
                return View(UnAuthorized);
            try
            {
                PriorityDegreeRepository Repo = new PriorityDegreeRepository(ConnectionString, CurrentLanguage);
                PriorityDegreeModel oldEntity = null;
                if (AppSettings.AuditingDataEnabled)
                    oldEntity = Repo.GetById(id);
                Repo.Delete(id);
                bool success;
                string message;
                if (Repo.OperationResult > 0)
                {
                    success = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else //Return -1 if the priority degree is related to transactions
                {
                    success = false;
                    // Any other non-positive result, such as 0, falls to the generic DeleteFailed
                    // message.
                    switch (Repo.OperationResult)
                    {
                        case -1:
                            message = PriorityDegreeRes.MsgPriorityDegreeRelatedToTransactions;
                            break;
                        default:
                            message = ValidationMessageRes.DeleteFailed;
                            break;
                    }
                }
                if (success && AppSettings.AuditingDataEnabled)
                    LogDataDelete(oldEntity);
                return Json(new Tuple<bool, string>(success, message));
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Priority Degree Error");
            }
            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
        }

        /// <summary>
        /// Builds a delete audit entry with only OldEntity, since the row no longer exists to fill
        /// NewEntity, and logs it on a background thread like LogDataSave.
        /// </summary>
        private void LogDataDelete(PriorityDegreeModel oldEntity)
        {
            var request = HttpContext.Request;
            int currentUser = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;
            System.Threading.Thread thd = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(delegate
            {

                LoggingModel loggingModel = new LoggingModel();
                loggingModel.OldEntity = oldEntity;
                loggingModel.Remarks = "Removing Priority Degree";
                loggingModel.RemarksAr = "حذف درجة الأهمية";
                loggingModel.AuditType = AuditTypes.Delete;
                List<LoggingModel> loggingModels = new List<LoggingModel>
                {
                     loggingModel
                };
                LogAsync(request, currentUser, SystemMenus.PriorityDegree, loggingModels, connectionString, loggingConnectionString);
            }));
            thd.IsBackground = true;
            thd.Start();
        }

        /// <summary>
        /// Responses are cached for 60 seconds, so additions, edits or deletes made through Save
        /// and Delete may not appear in this list until the cache expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetPriorityDegrees()
        {
            PriorityDegreeRepository Repo = new PriorityDegreeRepository(ConnectionString, CurrentLanguage);
            List<PriorityDegreeModel> priorityDegreeModels = Repo.GetPriorityDegrees();
            return Json(priorityDegreeModels, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
