/*
 * Serves the workflow track screens: it lists tracks and their max-days rows for Kendo grids,
 * renders the add/edit forms, saves, deletes and copies tracks, and returns JSON lookups of tracks
 * and levels. Each action builds its own TrackRepository from the controller's connection string
 * and current language, calls a repository method, and then reads the repository's OperationResult
 * to decide success, so a mutation must always run before that value is inspected. Mutating
 * actions answer with a JSON object holding Status and Message instead of throwing; any exception
 * is logged and turned into the general error message. When data auditing is enabled, the stored
 * entity is read before the write, and after a successful write a background thread builds insert,
 * update or delete entries and hands them to LogAsync.
 */
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using BLL.Common;
using BLL.WorkFlow;
using Models.Base;
using Models.Common;
using Models.WorkFlow;
using Models.Personal;
using SSTArchitectureBase.Paging;
using System;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using System.Net;
using System.Collections.Generic;
using Models.Attendance.Resources;
using BLL.Base;
using ERPWeb.Controllers;
using System.Data;
using System.Transactions;
using ERPWeb.Helper;




namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    /// <summary>
    /// Controller for tracks and their max-days rows; it keeps no state of its own between calls,
    /// and every action creates the repositories it needs, so nothing is shared across requests
    /// except what the inherited members provide.
    /// </summary>
    public class TrackController : BaseController
    {
        #region Actions
        #region HTTPGet Actions

        /// <summary>
        /// Returns Tracks
        /// </summary>
        /// <returns></returns>
        [Audit]
        public ActionResult Index()
        {
            // Users without the show privilege get the UnAuthorized view instead of the page.
            if (!CheckAuthorization((int)WorkFlowPrivileges.ShowTracks))
                return View(UnAuthorized);

            return View();
        }

        /// <summary>
        /// track
        /// </summary>
        /// <param name="employeeSearch"></param>
        /// <returns></returns>
        public ActionResult Track_Read([DataSourceRequest] DataSourceRequest request,
            SerchEmpTrackModel employeeSearch)
        {
            // The Kendo grid request is converted into the repository's paging request, so
            // filtering by employeeSearch and page slicing are done inside GetAll rather than on a
            // loaded list in memory.
            TrackRepository _trackRepository = new TrackRepository(this.ConnectionString, CurrentLanguage);
            var result = _trackRepository.GetAll(employeeSearch, this.ConvertDataSourceRequestToPagingRequest(request));
            // Total is taken from result.Count rather than from the number of items returned, so
            // the grid can build its pager from it.
            var dataSourceResult = new DataSourceResult
            {
                Data = result.Items,
                Total = result.Count
            };
            // AllowGet is required because MVC otherwise refuses to return JSON to a GET request,
            // and the grid may read this way.
            return Json(dataSourceResult, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Return Add/Edit partial view
        /// </summary>
        /// <param name="id">Track ID.</param>
        /// <returns></returns>
        public ActionResult Save(int? id)
        {
            // An id means an existing track is being opened, so the edit privilege is required; no
            // id means a blank form for a new track and the add privilege is checked instead.
            WorkFlowPrivileges privilege = id.HasValue ?
                 WorkFlowPrivileges.EditTracks : WorkFlowPrivileges.AddTracks;

            if (!CheckAuthorization((int)privilege))
                return View(UnAuthorized);

            TrackModel track;
            var trackRepository = new TrackRepository(this.ConnectionString, CurrentLanguage);

            if (id.HasValue)
            {
                track = trackRepository.GetById(id.Value);
                // The stored value is a comma-separated list of user type ids, e.g. "3,7" becomes
                // the list [3, 7] bound to the form; a null or empty string leaves
                // SendEmailToUserTypes as loaded, and a non-numeric piece would make int.Parse
                // throw.
                if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                    track.SendEmailToUserTypes = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                // Flags whether requests of this track's request type still use the track, via the
                // per-type lookup in CheckTrackUsedInPendingRequest; both TrackId and
                // RequestTypeId of the loaded track are needed for that dispatch.
                track.IsUsedInPendingRequest = CheckTrackUsedInPendingRequest(track.TrackId, track.RequestTypeId);
            }
            else
            {
                // A new track starts as ordered and with the after-track email skipped.
                track = new TrackModel();
                track.IsOrdered = true;
                track.SkippSendEmailAfterTrack = true;
            }

            var repository = new LookupRepository(this.ConnectionString, CurrentLanguage);
            // Each user type becomes a selectable detail row whose UniqueId is the code plus "_0",
            // e.g. code 5 gives "5_0"; the displayed name follows the current language,
            // Arabic_Name for Arabic and Name otherwise.
            ViewBag.LstUserTypes = repository.GetAllUserTypesAndOrg().Select(p => new TrackDetailModel
            {
                UserTypeName = CurrentLanguage == Languages.Arabic ? p.Arabic_Name : p.Name,
                UniqueId = p.UserTypeCode.ToString() + "_0"
            });

            // Ajax requests receive only the partial view, while a normal request gets the full
            // view; both use the same prepared model and ViewBag list.
            if (Request.IsAjaxRequest())
                return PartialView(track);
            else
                return View(track);
        }

        [HttpPost]
        public ActionResult CheckTrackOptions(TrackModel model)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.ViewCheckTrackOptions))
                return View(UnAuthorized);

            TrackRepository _trackrepository = new TrackRepository(this.ConnectionString, CurrentLanguage);
            // The repository validates the posted options and returns a code: 1 is the only
            // success, -1, -2 and -3 each select a specific resource message, and any other value
            // gives Status false with an empty message, e.g. 0 yields { Status: false, Message: ""
            // }.
            int result = _trackrepository.CheckTrackOptions(model);
            bool status = result == 1 ? true : false;
            string message = string.Empty;
            switch (result)
            {
                case -1:
                    message = global::Models.WorkFlow.Resources.TrackRes.MsgCheckDefaultTrack;  
                    break;
                case -2:
                    message = global::Models.WorkFlow.Resources.TrackRes.MsgCheckBridgeTrack;
                    break;                                          
                case -3:
                    message = global::Models.WorkFlow.Resources.TrackRes.MsgCheckTrackOptions;  
                    break;           
            }
            return Json(new { Status = status, Message = message });
        }
        #endregion

        #region HTTPPost Actions

        /// <summary>
        /// Save Track Data.
        /// </summary>
        /// <param name="track"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Save(TrackModel track)
        {
            
            #region check Authorization
            // A TrackId above zero is treated as an edit and needs the edit privilege; zero or a
            // negative id is treated as a new track and needs the add privilege, the same rule
            // used later to choose Edit or Add.
            if (!CheckAuthorization((int)(track.TrackId > 0 ? WorkFlowPrivileges.EditTracks : WorkFlowPrivileges.AddTracks)))
                return View(UnAuthorized);
            #endregion
            
            #region check ModelState

            // Validation errors are returned as JSON with the collected model errors, so the
            // client handles them like any other failed save instead of receiving a page.
            if (!ModelState.IsValid)
                return Json(new { Status = false, Message = GetModelError() });
            #endregion
            
            try
            {
                #region Check if it missing HC
                // A hire-candidate track may not contain any direct-manager step; such a save is
                // refused before any repository call, so nothing is written.
                if (track.RequestTypeId == (int)PermissionRequestType.HireCandidate &&
                    track.WF_TrackDetail.Any(p => p.UserTypeId == (int)Usertype.DirectMgr))
                    return Json(new { Status = false, Message = global::Models.WorkFlow.Resources.TrackRes.MsgCantAddDirectManagerToHireCandidateRequestTrack });
                #endregion

                TrackRepository trackRepository = new TrackRepository(this.ConnectionString, CurrentLanguage);

                TrackModel oldEntity = null;
                // The stored track is read before Edit changes it, so the audit log can record the
                // earlier state; it stays null for new tracks and when auditing is off, and a null
                // here is what LogDataSave treats as an insertion.
                if (track.TrackId > 0 && AppSettings.AuditingDataEnabled)
                    oldEntity = trackRepository.GetTrackById(track.TrackId);

                #region check all other tracks if deleted
                if (track.RequestTypeId == (int)PermissionRequestType.Penalty)
                {
                    // For penalty tracks the save is refused whenever the repository reports an
                    // existing track that allows skipping penalty requests; the current TrackId is
                    // passed to that check, and new tracks pass zero.
                    if (trackRepository.CheckIfExistTrackAllowSkipPenaltyReq(track.TrackId))
                        return Json(new { Status = false, Message = global::Models.WorkFlow.Resources.TrackRes.MsgExistTrackAllowSkipPenaltyReq });
                }
                #endregion

                bool isAdd = false;


                // The after-track email flag is forced to skipped on every save, overriding
                // whatever the form posted.
                track.SkippSendEmailAfterTrack = true;


                // Edit and Add both report through OperationResult, read below; Add also returns
                // the new id, which is written back so that auditing and the later steps refer to
                // the stored track.
                if (track.TrackId > 0)
                    trackRepository.Edit(track);
                else
                {
                    isAdd = true;
                    track.TrackId = trackRepository.Add(track);
                }

                bool status;
                string message;

                // Here zero or any positive value counts as a successful save, whereas Delete
                // below requires a strictly positive result.
                if (trackRepository.OperationResult >= 0)
                {
                    status = true;
                    message = Models.Base.Resources.ValidationMessageRes.SaveSuccess;

                    #region Sync Cachedata when Adding new track
                    // Only when a brand-new track is marked default is the SyncEmployeeNow
                    // configuration value set to "true"; edits and non-default additions leave
                    // that setting untouched.
                    if (isAdd && track.IsDefault)
                    {
                        ConfigParameterRepository configRepo = new ConfigParameterRepository(this.ConnectionString, CurrentLanguage);
                        var cachedataConfig = configRepo.GetById("SyncEmployeeNow");
                        cachedataConfig.ConfigValue = "true";
                        configRepo.Edit(cachedataConfig);
                    }
                    #endregion

                }
                else
                {
                    status = false;

                    message = Models.Base.Resources.ValidationMessageRes.SaveFailed;
                }
                // Audit entries are written only after a successful save with auditing on, which
                // is also the only case in which oldEntity was loaded for an edit.
                if (status && AppSettings.AuditingDataEnabled)
                {
                    LogDataSave(track.TrackId, oldEntity);
                }
                return Json(new { Status = status, Message = message });
            }
            catch (Exception ex)
            {
                // The exception is logged and execution falls through to the general-error reply
                // after the catch block.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Track Error");
            }
            return Json(new { Status = false, Message = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }


        /// <summary>
        /// Collects the request, user code and both connection strings on the request thread and
        /// reads the freshly saved track there too, then builds and sends the audit list on a
        /// background thread so the HTTP reply does not wait for logging.
        /// </summary>
        private void LogDataSave(int trackId, TrackModel oldEntity)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string dbConnection = this.ConnectionString;
            string loggingConnectionString = this.LoggingConnectionString;
            var repo = new TrackRepository(this.ConnectionString, CurrentLanguage);
            TrackModel newEntity = repo.GetTrackById(trackId);

            var logThread = new Thread(t =>
            {
                var logList = new List<LoggingModel>();

                // A null old entity means the track was just added, so one insertion entry holding
                // the new track is logged.
                if (oldEntity == null)
                {
                    logList.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        Remarks = "Inserting new Track " + newEntity.TrackNameEn,
                        RemarksAr = "إضافة مسار جديد " + newEntity.TrackName,
                        AuditType = AuditTypes.Insertion
                    });
                }
                else
                {
                    // The detail lists are copied before the properties are nulled, otherwise the
                    // rows would be lost; nulling keeps the update entry to the track header only.
                    // Details are then logged as a deletion of every old row plus an insertion of
                    // every new row, with no matching, e.g. 3 old and 2 new rows give 6 entries: 1
                    // update, 3 deletions and 2 insertions.
                    var oldDetail = new List<TrackDetailModel>(oldEntity.WF_TrackDetail);
                    var newDetail = new List<TrackDetailModel>(newEntity.WF_TrackDetail);
                    oldEntity.WF_TrackDetail = null;
                    newEntity.WF_TrackDetail = null;

                    var remarks = "Updating Track " + newEntity.TrackNameEn;
                    var remarksAr = "تعديل مسار " + newEntity.TrackName;
                    logList.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Update
                    });

                    foreach (var item in oldDetail)
                    {
                        logList.Add(new LoggingModel
                        {
                            OldEntity = item,
                            Remarks = remarks,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.Deletion
                        });
                    }

                    foreach (var item in newDetail)
                    {
                        logList.Add(new LoggingModel
                        {
                            NewEntity = item,
                            Remarks = remarks,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.Insertion
                        });
                    }
                }

                LogAsync(request, userCode, SystemMenus.WorkflowTeams, logList, dbConnection, loggingConnectionString);
            });

            // As a background thread it does not keep the process alive, so logging still running
            // when the process ends is cut off.
            logThread.IsBackground = true;
            logThread.Start();
        }
        /// <summary>
        /// Delete Track.
        /// </summary>
        /// <param name="id">Track ID.</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(int id)
        {
            #region check Authorization
            // Deletion is blocked with the UnAuthorized view for users lacking the delete
            // privilege.
            if (!CheckAuthorization((int)WorkFlowPrivileges.DeleteTracks))
            {
                return View(UnAuthorized);
            }
            #endregion
            try
            {
                TrackRepository trackRepository = new TrackRepository(this.ConnectionString, CurrentLanguage);
                TrackModel oldEntity = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    // The track is read before it is deleted, because afterwards it can no longer
                    // be loaded for the audit entry; when auditing is off it stays null.
                    oldEntity = trackRepository.GetTrackById(id);
                }
                trackRepository.Delete(id);
                bool status;
                string message;

                // Only a positive result counts as deleted; -1 means employees are still linked to
                // the track, and any other value, zero included, gives the generic delete-failed
                // message.
                if (trackRepository.OperationResult > 0)
                {
                    status = true;
                    message = Models.Base.Resources.ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    status = false;
                    switch (trackRepository.OperationResult)
                    {
                        case -1:
                            message = global::Models.WorkFlow.Resources.TrackRes.MsgTrackRelatedToEmployees;
                            break;
                        default :
                            message = Models.Base.Resources.ValidationMessageRes.DeleteFailed;
                            break;
                    }
                }
                if (status && AppSettings.AuditingDataEnabled)
                {
                    // Called only on success with auditing on, which is exactly when oldEntity was
                    // loaded above, so LogDataDelete always receives a non-null track.
                    LogDataDelete(oldEntity);
                }
                return Json(new { Status = status, Message = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Track Error");
            }
            return Json(new { Status = false, Message = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }


        /// <summary>
        /// Logs one deletion entry carrying the removed track, with English and Arabic remarks
        /// built from its names; it reads oldEntity's names inside the thread, so the caller must
        /// pass a loaded entity.
        /// </summary>
        private void LogDataDelete(TrackModel oldEntity)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string dbConnection = this.ConnectionString;
            string loggingConnectionString = this.LoggingConnectionString;
            var logThread = new Thread(t =>
            {
                var logInfo = new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = "Removing Track " + oldEntity.TrackNameEn,
                    RemarksAr = "حذف مسار " + oldEntity.TrackName,

                    AuditType = AuditTypes.Deletion
                };

                LogAsync(request, userCode, SystemMenus.WorkflowTeams, new List<LoggingModel> { logInfo }, dbConnection, loggingConnectionString);
            });
            logThread.IsBackground = true;
            logThread.Start();
        }




        /// <summary>
        /// Prepares the max-days form for a track. With trackMaxDaysId the stored row is loaded,
        /// linked to the track and stamped with the current user and time as modifier; without it a
        /// new row is created whose MinDaysCount comes from GetNextMinDaysCount and is stamped as
        /// created by the current user.
        /// </summary>
        public ActionResult AddtionalTrack(int trackId, int? trackMaxDaysId)
        {
            var _trackRepository = new TrackRepository(ConnectionString, CurrentLanguage);
            var _track = _trackRepository.GetById(trackId);

            TrackMaxDaysModel newTrackMaxDays = new TrackMaxDaysModel();
            if (trackMaxDaysId.HasValue)
            {
                var _trackMaxDays = _trackRepository.GetTrackMaxDaysById(trackMaxDaysId.GetValueOrDefault());
                newTrackMaxDays = _trackMaxDays;
                newTrackMaxDays.WF_Track = _track;
                newTrackMaxDays.TrackId = trackId;
                newTrackMaxDays.ModifiedBy = CurrentUser.UserCode;
                // The current UTC time is passed through GetClientDateTime before being stored as
                // the modification time.
                newTrackMaxDays.ModificationDate = GetClientDateTime(DateTime.UtcNow);
            }
            else
            {
                newTrackMaxDays.WF_Track = _track;
                newTrackMaxDays.TrackId = trackId;
                newTrackMaxDays.MinDaysCount = _trackRepository.GetNextMinDaysCount(trackId);
                newTrackMaxDays.CreatedBy = CurrentUser.UserCode;
                newTrackMaxDays.CreationDate = GetClientDateTime(DateTime.UtcNow);
            }

            var repository = new LookupRepository(this.ConnectionString, CurrentLanguage);
            // UniqueId joins the user type code, a zero and the text of false, e.g. code 5 gives
            // "5,0,False", since bool.ToString yields "False".
            ViewBag.LstUserTypes = repository.GetAllUserTypesAndOrg().Select(p => new TrackMaxDaysDetailModel
            {
                UserTypeName = CurrentLanguage == Languages.Arabic ? p.Arabic_Name : p.Name,
                UniqueId = p.UserTypeCode.ToString() + ",0," + false.ToString()
            });

            return View(newTrackMaxDays);
        }

        /// <summary>
        /// Loads every max-days row of the track and lets Kendo's ToDataSourceResult apply the
        /// grid's paging, sorting and filtering to that list in memory, unlike Track_Read, which
        /// pages in the repository.
        /// </summary>
        public ActionResult TrackMaxDays_Read([DataSourceRequest] DataSourceRequest request, int trackId)
        {
            TrackRepository _trackRepository = new TrackRepository(ConnectionString, CurrentLanguage);
            var TrackMaxDaysList = _trackRepository.GetTrackMaxDays(trackId);
            return Json(TrackMaxDaysList.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult AddtionalTrack(TrackMaxDaysModel track)
        {
            try
            {
                TrackRepository trackRepository = new TrackRepository(this.ConnectionString, CurrentLanguage);

                TrackMaxDaysModel oldEntity = null;
                // A posted TrackMaxDaysId marks an edit and a null one an insert; for edits with
                // auditing on, the stored row is read before it changes.
                if (track.TrackMaxDaysId.HasValue && AppSettings.AuditingDataEnabled)
                {
                    oldEntity = trackRepository.GetTrackMaxDaysById(track.TrackMaxDaysId.GetValueOrDefault());
                }

                bool isAdd = false;
                if (track.TrackMaxDaysId.HasValue)
                    trackRepository.EditTrackMaxDays(track);
                else
                {
                    isAdd = true;
                    // The id returned by AddTrackMaxDays is written back so the audit step can
                    // load the new row by it.
                    track.TrackMaxDaysId = trackRepository.AddTrackMaxDays(track);
                }

                bool status;
                string message;

                // As in the track save, zero or a positive result counts as success.
                if (trackRepository.OperationResult >= 0)
                {
                    status = true;
                    message = Models.Base.Resources.ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    status = false;

                    message = Models.Base.Resources.ValidationMessageRes.SaveFailed;
                }
                if (status && AppSettings.AuditingDataEnabled)
                {
                    // After an add the id was just assigned and after an edit it was posted, so on
                    // this success path the value is set.
                    LogTrackMaxDaysDataSave(track.TrackMaxDaysId.GetValueOrDefault(), oldEntity);
                }
                return Json(new { Status = status, Message = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Track MaxDays Error");
            }
            return Json(new { Status = false, Message = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Same pattern as LogDataSave for a max-days row: the saved row and its parent track are
        /// read on the request thread, and the parent track's names are used in the remarks because
        /// the row itself carries no name.
        /// </summary>
        private void LogTrackMaxDaysDataSave(int trackMaxDaysId, TrackMaxDaysModel oldEntity)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string dbConnection = this.ConnectionString;
            string loggingConnectionString = this.LoggingConnectionString;
            var repo = new TrackRepository(this.ConnectionString, CurrentLanguage);
            TrackMaxDaysModel newEntity = repo.GetTrackMaxDaysById(trackMaxDaysId);
            TrackModel track = repo.GetTrackById(newEntity.TrackId);

            var logThread = new Thread(t =>
            {
                var logList = new List<LoggingModel>();

                if (oldEntity == null)
                {
                    logList.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        Remarks = "Inserting new Track MaxDays " + track.TrackNameEn,
                        RemarksAr = "إضافة مسار إضافى جديد " + track.TrackName,
                        AuditType = AuditTypes.Insertion
                    });
                }
                else
                {
                    // Copying before nulling keeps the detail rows; they are then logged as full
                    // deletion of the old set and insertion of the new set, e.g. 4 old and 4 new
                    // rows give 9 entries including the update.
                    var oldDetail = new List<TrackMaxDaysDetailModel>(oldEntity.WF_TrackMaxDaysDetail);
                    var newDetail = new List<TrackMaxDaysDetailModel>(newEntity.WF_TrackMaxDaysDetail);
                    oldEntity.WF_TrackMaxDaysDetail = null;
                    newEntity.WF_TrackMaxDaysDetail = null;

                    var remarks = "Updating Track MaxDays " + track.TrackNameEn;
                    var remarksAr = "تعديل مسار إضافى " + track.TrackName;
                    logList.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Update
                    });

                    foreach (var item in oldDetail)
                    {
                        logList.Add(new LoggingModel
                        {
                            OldEntity = item,
                            Remarks = remarks,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.Deletion
                        });
                    }

                    foreach (var item in newDetail)
                    {
                        logList.Add(new LoggingModel
                        {
                            NewEntity = item,
                            Remarks = remarks,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.Insertion
                        });
                    }
                }

                LogAsync(request, userCode, SystemMenus.WorkflowTeams, logList, dbConnection, loggingConnectionString);
            });

            logThread.IsBackground = true;
            logThread.Start();
        }

        [HttpPost]
        public ActionResult CopyTrack(int trackId)
        {
            #region check Authorization
            // Copying a track requires its own privilege, separate from add and edit.
            if (!CheckAuthorization((int)WorkFlowPrivileges.CreateATrackCopy))
                return View(UnAuthorized);
            #endregion

            try
            {
                bool Status = false;
                string message;
                int employeeId = CurrentUser.UserCode;
                TrackRepository trackRepository = new TrackRepository(this.ConnectionString, CurrentLanguage);

                // Both copies run inside one ambient transaction with the maximum allowed timeout;
                // leaving the using block without Complete rolls back the work enlisted in it,
                // which also happens when an exception escapes to the catch below.
                using (var transactionScope = new TransactionScope(TransactionScopeOption.Required,
                   new TransactionOptions { Timeout = TransactionManager.MaximumTimeout }))
                {
                    //Copy track and related track MaxDays
                    var newTrackId = trackRepository.CopyTrack(trackId);
                    // Employee assignments are copied only after the track copy reports a positive
                    // result, from the source track id to newTrackId.
                    if (trackRepository.OperationResult > 0)
                    {
                        //Copy Track Employee's
                        EmployeeTrackRepository empTrackRepo = new EmployeeTrackRepository(this.ConnectionString, CurrentLanguage);
                        empTrackRepo.CopyEmployeeTrack(trackId, newTrackId);
                    }
                    // Status follows trackRepository.OperationResult, and the transaction is
                    // committed only when that value is positive; otherwise disposal rolls the
                    // copy back.
                    if (trackRepository.OperationResult > 0)
                        Status = true;

                    if (Status)
                        transactionScope.Complete();
                }

                // A successful copy gets its own resource message instead of the generic
                // save-success text.
                if(Status == true)
                    message = global::Models.WorkFlow.Resources.TrackRes.SaveCopySuccess;
                else
                    message = Models.Base.Resources.ValidationMessageRes.SaveFailed;

                return Json(new { Status = Status, Message = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Copy Track Error");
            }
            return Json(new { Status = false, Message = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Delete TrackMaxDays.
        /// </summary>
        /// <param name="id">TrackMaxDays ID.</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult DeleteAddtionalTrack(int id)
        {
            try
            {
                TrackRepository trackRepository = new TrackRepository(this.ConnectionString, CurrentLanguage);
                TrackMaxDaysModel oldEntity = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    // The row is read before deletion so it is still available for the audit
                    // entry; with auditing off it stays null and is not used.
                    oldEntity = trackRepository.GetTrackMaxDaysById(id);
                }
                trackRepository.DeleteTrackMaxDays(id);

                bool status;
                string message;

                // Only a positive result counts as deleted; there is no special code mapping here,
                // so every other value gives the generic failure message.
                if (trackRepository.OperationResult > 0)
                {
                    status = true;
                    message = Models.Base.Resources.ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    status = false;
                    message = Models.Base.Resources.ValidationMessageRes.DeleteFailed;
                }
                if (status && AppSettings.AuditingDataEnabled)
                {
                    LogTrackMaxDaysDataDelete(oldEntity);
                }
                return Json(new { Status = status, Message = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Track MaxDays Error");
            }
            return Json(new { Status = false, Message = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Reads the parent track by the removed row's TrackId on the request thread, for its
        /// names, then logs one deletion entry on a background thread; oldEntity must be non-null,
        /// which the caller guarantees by loading it whenever auditing is on.
        /// </summary>
        private void LogTrackMaxDaysDataDelete(TrackMaxDaysModel oldEntity)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string dbConnection = this.ConnectionString;
            string loggingConnectionString = this.LoggingConnectionString;
            var trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
            TrackModel track = trackRepo.GetById(oldEntity.TrackId);
            var logThread = new Thread(t =>
            {
                var logInfo = new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = "Removing Track Max Days " + track.TrackNameEn,
                    RemarksAr = "حذف مسارإضافى " + track.TrackName,

                    AuditType = AuditTypes.Deletion
                };

                LogAsync(request, userCode, SystemMenus.WorkflowTeams, new List<LoggingModel> { logInfo }, dbConnection, loggingConnectionString);
            });
            logThread.IsBackground = true;
            logThread.Start();
        }
        #endregion HTTPPost Actions
        #endregion Action
        #region Methods

        /// <summary>
        /// Dispatches on the request type to the repository that holds that kind of request and
        /// asks whether requests using the track exist, as each repository defines it; Save uses
        /// the answer to set IsUsedInPendingRequest on the edit form.
        /// </summary>
        public bool CheckTrackUsedInPendingRequest(int trackId, int requestTypeId)
        {
            switch (requestTypeId)
            {
                case (int)PermissionRequestType.CombinedVacationsRequest:
                    CombinedVacationsRequestRepository combineRepository = new CombinedVacationsRequestRepository(this.ConnectionString, CurrentLanguage);
                    return combineRepository.CheckHavePendingRequestByTrackId(trackId);

                case (int)PermissionRequestType.Permission:
                    PermissionRequestRepository permissionRepository = new PermissionRequestRepository(this.ConnectionString, CurrentLanguage);
                    return permissionRepository.CheckHavePermissionRequestByTrackId(trackId);

                case (int)PermissionRequestType.OverTime:
                    OverTimeRequestRepository overtimeRepository = new OverTimeRequestRepository(this.ConnectionString, CurrentLanguage);
                    return overtimeRepository.CheckHaveOverTimeRequestByTrackId(trackId);

                case (int)PermissionRequestType.AirTicket:
                    AirTicketRequestRepository airTicketRepository = new AirTicketRequestRepository(this.ConnectionString, CurrentLanguage);
                    return airTicketRepository.CheckHaveAirTicketRequestByTrackId(trackId);

                case (int)PermissionRequestType.FingerPrint:
                    FingerPrintRequestRepository fingerPrintRepository = new FingerPrintRequestRepository(this.ConnectionString, CurrentLanguage);
                    return fingerPrintRepository.CheckHaveFingerPrintRequestByTrackId(trackId);

                case (int)PermissionRequestType.NewHireRequest:
                    NewHireRequestRepository newHireRepository = new NewHireRequestRepository(this.ConnectionString, CurrentLanguage);
                    return newHireRepository.CheckHaveNewHireRequestByTrackId(trackId);

                case (int)PermissionRequestType.Resignation:
                    ResignationRequestRepository resignationRepository = new ResignationRequestRepository(this.ConnectionString, CurrentLanguage);
                    return resignationRepository.CheckHaveResignationRequestByTrackId(trackId);

                case (int)PermissionRequestType.Casual:
                    CasualRequestRepository casualRepository = new CasualRequestRepository(this.ConnectionString, CurrentLanguage);
                    return casualRepository.CheckHaveCasualRequestByTrackId(trackId);

                case (int)PermissionRequestType.Loan:
                    LoanRequestRepository loanRepository = new LoanRequestRepository(this.ConnectionString, CurrentLanguage);
                    return loanRepository.CheckHaveLoanRequestByTrackId(trackId);

                case (int)PermissionRequestType.Promotion:
                    PromotionRequestRepository promotionRepository = new PromotionRequestRepository(this.ConnectionString, CurrentLanguage);
                    return promotionRepository.CheckHavePromotionRequestByTrackId(trackId);

                case (int)PermissionRequestType.Penalty:
                    PenaltyRequestRepository penaltyRepository = new PenaltyRequestRepository(this.ConnectionString, CurrentLanguage);
                    return penaltyRepository.CheckHavePenaltyRequestByTrackId(trackId);

                case (int)PermissionRequestType.ChangeDayoffRequest:
                    ChangeDayoffRequestRepository changeOffDayRepository = new ChangeDayoffRequestRepository(this.ConnectionString, CurrentLanguage);
                    return changeOffDayRepository.CheckHaveChangeDayoffRequestByTrackId(trackId);

                case (int)PermissionRequestType.OverTimeRequestFinalApprovalAfterHRBudget:
                    OverTimeRequestFinalSignatureRepository overtimefinalapprovalRepository = new OverTimeRequestFinalSignatureRepository(this.ConnectionString, CurrentLanguage);
                    return overtimefinalapprovalRepository.CheckHaveFinalApprovalForOvertimeRequestByTrackId(trackId);

                case (int)PermissionRequestType.NewEmployeesRequest:
                    NewEmployeesRequestRepository newEmployeesRequestRepository = new NewEmployeesRequestRepository(this.ConnectionString, CurrentLanguage);
                    return newEmployeesRequestRepository.CheckHaveNewEmployeesRequestByTrackId(trackId);

                case (int)PermissionRequestType.CompensationRequest:
                    CompensationRequestForADayOfRestRepository compensationRequestForADayOfRestRepository = new CompensationRequestForADayOfRestRepository(this.ConnectionString, CurrentLanguage);
                    return compensationRequestForADayOfRestRepository.CheckHaveCompensationRequestForADayOfRestByTrackId(trackId);

                case (int)PermissionRequestType.CompensationRequestFinalApprovalAfterHRBudget:
                    CompensationRequestFinalDayRestSignatureRepository compensationRequestFinalApprovalRepository = new CompensationRequestFinalDayRestSignatureRepository(this.ConnectionString, CurrentLanguage);
                    return compensationRequestFinalApprovalRepository.CheckHaveFinalApprovalForCompensationRequestByTrackId(trackId);

                case (int)PermissionRequestType.DisclaimerRequestSignature:
                    var disclaimerSignatureRequestRepository = new DisclaimerRequestSignatureRepository(this.ConnectionString, CurrentLanguage);
                    return disclaimerSignatureRequestRepository.CheckHaveDisclaimerRequestByTrackId(trackId);

                // Request types without a dedicated case fall back to the master signature
                // repository, which also receives the request type id to narrow its check.
                default:
                    MasterRequestsRepository mastersignatureRepository = new MasterRequestsSignatureRepository(this.ConnectionString, CurrentLanguage);
                    return mastersignatureRepository.CheckHavePendingRequestByTrackId(trackId, requestTypeId);
            }
        }


        #endregion

        #region Streaming Actions

        /// <summary>
        /// Get Tracks By RequestType 
        /// </summary>
        /// <param name="requestTypeId"></param>
        /// <returns></returns>
        [OutputCache(Duration = 60)]
        public JsonResult GetTracksByRequestType(int requestTypeId, bool? isOverloadBudget)
        {
            // A missing isOverloadBudget is treated as false; responses are output-cached for 60
            // seconds, so a track added or changed meanwhile may take up to a minute to appear
            // here.
            if (isOverloadBudget == null)
                isOverloadBudget = false;

            TrackRepository _trackRepository = new TrackRepository(this.ConnectionString, CurrentLanguage);

            List<TrackModel> tracks = _trackRepository.GetTracksByRequestType(requestTypeId, isOverloadBudget.GetValueOrDefault());
            return Json(tracks, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Get Appraisal Track For Bonus Request 
        /// </summary>
        /// <returns></returns>
        [OutputCache(Duration = 60)]
        public JsonResult GetAppraisalTracksForBonusRequest()
        {
            TrackRepository _trackRepository = new TrackRepository(this.ConnectionString, CurrentLanguage);
            // Tracks for bonus requests are looked up under the anticipate-promotion request type;
            // the result is cached for 60 seconds like the other lookups.
            var treacks = _trackRepository.GetAppraisalTracksByRequestType((int)PermissionRequestType.AnticipatePromotionRequest);

            return Json(treacks, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Get Appraisal Tracks for Promotion Rquests
        /// </summary>
        /// <returns></returns>
        [OutputCache(Duration = 60)]
        public JsonResult GetAppraisalTracksPromotion()
        {
            TrackRepository _trackRepository = new TrackRepository(this.ConnectionString, CurrentLanguage);
            // Promotion appraisal tracks are looked up under the promotion request type.
            var treacks = _trackRepository.GetAppraisalTracksPromotionByRequestType((int)PermissionRequestType.Promotion);

            return Json(treacks, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Get Levels By RequestType 
        /// </summary>
        /// <param name="requestTypeCode"></param>
        /// <param name="trackId"></param>
        /// <param name="isClosed"></param>
        /// <returns></returns>
        [OutputCache(Duration = 60)]
        public JsonResult GetLevelsByRequestType(int? requestTypeCode, int? trackId,byte isClosed)
        {
            TrackRepository _trackRepository = new TrackRepository(this.ConnectionString, CurrentLanguage);

            // Any positive isClosed returns every level regardless of request type and track;
            // otherwise a null requestTypeCode becomes 0 and trackId is passed on as given, null
            // included.
            if (isClosed > 0)
                return Json(_trackRepository.GetAllLevels(this.CurrentLanguage),
                JsonRequestBehavior.AllowGet);

            List<LevelModel> levels = _trackRepository.GetLevelsByRequestType(CurrentLanguage, requestTypeCode.GetValueOrDefault(), trackId);

            return Json(levels, JsonRequestBehavior.AllowGet);
        }

        #endregion
    }
}
