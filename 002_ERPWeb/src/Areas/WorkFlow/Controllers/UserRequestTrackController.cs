/*
 * Manages which workflow track a user follows for store requests, working directly with
 * repositories built from ConnectionString and CurrentLanguage. Each action except the grid read
 * first checks a WorkFlowPrivileges value and returns the UnAuthorized view if the check fails.
 * Save and Delete write through EmployeeTrackRepository and judge success from its
 * OperationResult. When AppSettings.AuditingDataEnabled is on, they pass before and after
 * snapshots to LogDataSave or LogDataDelete. Those methods build LoggingModel entries and hand
 * them to LogAsync on a background thread, so the JSON reply does not wait for auditing.
 */
using BLL.Base;
using BLL.Common;
using BLL.WorkFlow;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class UserRequestTrackController : BaseController
    {
        // GET: WorkFlow/UserRequestTrack
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.EmployeeTrackList))
                return View(UnAuthorized);

            // The security groups returned for the current user reach the view through
            // ViewBag.Groups.
            var repo = new SecurityGroupRepository(ConnectionString, CurrentLanguage);
            var groups = repo.GetAll(CurrentUser.UserCode);
            ViewBag.Groups = groups;

            return View();
        }

        public ActionResult UserRequestTrack_Read([DataSourceRequest] DataSourceRequest request, int? userId)
        {

            var repo = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
            // A null userId is passed straight to the repository, which decides what that returns.
            List<EmployeeTrackModel> userTrackList = repo.GetAllUserTrack(userId);
            return Json(userTrackList.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        // GET: WorkFlow/UserRequestTrack/Save/5
        public ActionResult Save(int? id)
        {
            // No id means a new track, so creating and editing need different privileges.
            var privilege = id == null ? WorkFlowPrivileges.EmployeeTrackCreate : WorkFlowPrivileges.EmployeeTrackEdit;
            if (!CheckAuthorization((int)privilege))
                return View(UnAuthorized);

            var groupRepo = new SecurityGroupRepository(ConnectionString, CurrentLanguage);
            var groups = groupRepo.GetAll(CurrentUser.UserCode);
            ViewBag.Groups = groups;

            var trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
            // The form's track list is limited to tracks of the store request type, with false
            // passed as the repository's second argument.
            ViewBag.StoreTrackRequest = trackRepo.GetTracksByRequestType((int)RequestType.StoreRequest, false);

            var repo = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
            EmployeeTrackModel userTrackModel;

            if (id != null)
            {
                userTrackModel = repo.GetById(id.Value);
                var userRepo = new SecurityUserRepository(ConnectionString, CurrentLanguage);
                // GroupId does not come with the track; it is filled from the linked security
                // user's group so the form can show it. A missing UserId becomes 0 through
                // GetValueOrDefault.
                userTrackModel.GroupId = userRepo.GetById(userTrackModel.UserId.GetValueOrDefault()).SecurityGroupCode;
            }
            else
            {
                // New tracks default to the store request type, matching the store request tracks
                // placed in ViewBag above.
                userTrackModel = new EmployeeTrackModel { RequestTypeId = (int)RequestType.StoreRequest };
            }

            if (Request.IsAjaxRequest())
                return PartialView(userTrackModel);
            else
                return View(userTrackModel);
        }

        [HttpPost]
        public ActionResult Save(EmployeeTrackModel userTrack)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.UserTrackSave))
                return View(UnAuthorized);

            EmployeeTrackModel oldEntity = null;
            // The pre-change snapshot is taken only for edits with auditing on. For adds oldEntity
            // stays null, which later selects the Add audit type. This read uses its own
            // repository, disposed before the save starts.
            if (userTrack.EmployeeTrackId != null && AppSettings.AuditingDataEnabled)
            {
                using (var repo = new EmployeeTrackRepository(ConnectionString, CurrentLanguage))
                    oldEntity = repo.GetById(userTrack.EmployeeTrackId.GetValueOrDefault());
            }
            try
            {
                using (var repo = new EmployeeTrackRepository(ConnectionString, CurrentLanguage))
                {
                    // Only a true result from UserNotHaveStoreTrack, given this track's id and
                    // user, allows the save. False returns the UserHaveStoreRequestTrack message
                    // at once.
                    var userHaveTrack = repo.UserNotHaveStoreTrack(userTrack.EmployeeTrackId, userTrack.UserId.GetValueOrDefault());

                    if (userHaveTrack)
                    {
                        if (userTrack.EmployeeTrackId != null)
                        {
                            repo.EditUserTrack(userTrack);

                        }
                        else
                        {
                            // The new key is written back to the model so the audit step below can
                            // reload the saved row.
                            userTrack.EmployeeTrackId = repo.AddUserTrack(userTrack);
                        }

                    }
                    else
                    {
                        return Json(new { Status = false, Message = EmployeeTrackRes.UserHaveStoreRequestTrack });
                    }

                    bool status;
                    string message;
                    // An OperationResult of zero or more counts as saved, while Delete below
                    // requires more than zero. So a result of 0 is a success here but a failure
                    // there.
                    if (repo.OperationResult >= 0)
                    {
                        status = true;
                        message = ValidationMessageRes.SaveSuccess;
                    }
                    else
                    {
                        status = false;
                        message = ValidationMessageRes.SaveFailed;
                    }
                    if (status && AppSettings.AuditingDataEnabled)
                    {
                        // The after-image is reloaded from the database rather than taken from the
                        // posted model, so the log shows what was actually stored.
                        EmployeeTrackModel newEntity = repo.GetById(userTrack.EmployeeTrackId.GetValueOrDefault());
                        LogDataSave(newEntity, oldEntity);
                    }
                    return Json(new { Status = status, Message = message });
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged here; control falls through to the GeneralError reply
                // below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save User Track Error", false);
            }

            return Json(new { Status = false, Message = ValidationMessageRes.GeneralError });
        }

        private void LogDataSave(EmployeeTrackModel newEntity, EmployeeTrackModel oldEntity)
        {
            // The request, user code and connection strings are read now on the request thread and
            // captured as locals, so the worker never reads controller members after the action
            // has returned.
            var request = HttpContext.Request;
            var currentUserCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var thread = new Thread((t) =>
            {

                // A null oldEntity marks an insert: the remarks then name newEntity's user and the
                // type is Add. Otherwise they name oldEntity's user and the type is Edit.
                var log = new LoggingModel
                {
                    NewEntity = newEntity,
                    OldEntity = oldEntity,
                    Remarks = oldEntity == null ? string.Format("Inserting new Track for User {0}", newEntity.UserId) : string.Format("Updating Track for User {0}", oldEntity.UserId),
                    RemarksAr = oldEntity == null ? string.Format("إضافة مسار جديد للمستخدم {0}", newEntity.UserId) : string.Format("تعديل مسار للمستخدم {0}", oldEntity.UserId),
                    AuditType = oldEntity == null ? AuditTypes.Add : AuditTypes.Edit
                };

                LogAsync(request, currentUserCode, SystemMenus.UserTrack, new System.Collections.Generic.List<LoggingModel> { log }, connectionString, loggingConnectionString);
            });

            // A background thread does not keep the process alive at shutdown, and the action
            // returns without waiting for it.
            thread.IsBackground = true;
            thread.Start();
        }

        // POST: WorkFlow/UserRequestTrack/Delete/5
        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.UserTrackDelete))
                return View(UnAuthorized);

            try
            {
                var repo = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
                EmployeeTrackModel oldEntity = null;
                // The row is read before deletion because LogDataDelete builds its remarks from
                // this snapshot's UserId.
                if (AppSettings.AuditingDataEnabled)
                {
                    oldEntity = repo.GetById(id);
                }
                EmployeeTrackModel updateRow = null;
                var deletedRows = new List<EmployeeTrackModel>();
                // The repository fills updateRow and deletedRows by reference with the rows it
                // changed or removed, and these become the audit entries.
                repo.Delete(id, ref updateRow, ref deletedRows);
                bool status;
                string message;
                if (repo.OperationResult > 0)
                {
                    status = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    status = false;
                    message = ValidationMessageRes.DeleteFailed;
                }

                if (status && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity, updateRow, deletedRows);
                }
                return Json(new { Status = status, Message = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete User Track Error", false);
            }

            return Json(new { Status = false, Message = ValidationMessageRes.GeneralError });
        }

        private void LogDataDelete(EmployeeTrackModel oldEntity, EmployeeTrackModel updatedRecord, List<EmployeeTrackModel> deletedRecords)
        {
            var request = HttpContext.Request;
            var currentUserCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var thread = new Thread((t) =>
            {
                // Every entry shares remarks built from the pre-delete snapshot, because the row
                // itself is gone.
                string remarks = string.Format("Removing Track for User {0}", oldEntity.UserId);
                string arRemarks = string.Format("حذف مسار للمستخدم {0}", oldEntity.UserId);

                var listLogs = new List<LoggingModel>();

                // One Edit entry is added when the repository reports an updated row, then one
                // Delete entry for each removed row. For example, one update plus two deletions
                // produce three entries in a single LogAsync call.
                if (updatedRecord != null)
                {
                    listLogs.Add(new LoggingModel
                    {
                        NewEntity = updatedRecord,
                        OldEntity = oldEntity,
                        Remarks = remarks,
                        RemarksAr = arRemarks,
                        AuditType = AuditTypes.Edit
                    });
                }

                foreach (var d in deletedRecords)
                {
                    listLogs.Add(new LoggingModel
                    {
                        OldEntity = d,
                        Remarks = remarks,
                        RemarksAr = arRemarks,
                        AuditType = AuditTypes.Delete
                    });
                }
                LogAsync(request, currentUserCode, SystemMenus.UserTrack, listLogs, connectionString, loggingConnectionString);
            });

            thread.IsBackground = true;
            thread.Start();
        }
    }
}
