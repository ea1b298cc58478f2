/*
 * Serves the admin screens that list, create, edit and delete tracks. Every action first checks a
 * privilege through CheckAuthorization and returns the UnAuthorized view when that check fails.
 * Each action builds its own TrackRepository from ConnectionString and CurrentLanguage, and reads
 * the outcome of a write from the repository's OperationResult. When
 * AppSettings.AuditingDataEnabled is set, Save and Delete read the stored track before writing.
 * After a successful write they pass it to LogDataSave or LogDataDelete, which build a
 * LoggingModel on a background thread and hand it to LogAsync. The edit form also receives the
 * user types that can still be added to the track.
 */
using BLL.AdminComm;
using BLL.AdminComm.Tracks;
using BLL.Base;
using BLL.Common;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.AdminComm;
using Models.AdminComm.Resources;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.AdminComm.Controllers
{
    /// <summary>
    /// Controller for Track
    /// </summary>
    public class ACTrackController : BaseController
    {
        #region ACTrack Screen

        /// <summary>
        /// Load View
        /// <b> Route Request (Get):</b> AdminComm/ACTrack/Index
        /// </summary>
        /// <returns>Track View with Kendo Grid</returns>
        [Audit]
        public ActionResult Index()
        {
            #region Privileges

            if (!CheckAuthorization((int)AdminCommPrivileges.View_ACTrack))
                return View(UnAuthorized);

            #endregion

            return View();
        }

        /// <summary>
        /// Bind Track from database to Kendo Grid
        /// <b> Route Request (Get):</b> /AdminComm/ACTrack/Track_Read?take=20&skip=0&page=1&pageSize=20
        /// </summary>
        /// <param name="request">Kendo DataSourceRequest contains all parameters for paging,sorting,grouping and filter</param>
        /// <returns>Track List (Json Object), with number of all Tracks</returns>
        public ActionResult Track_Read([DataSourceRequest]DataSourceRequest request)
        {
            TrackRepository trackRepository = new TrackRepository(ConnectionString, CurrentLanguage);

            // The Kendo paging, sorting and filter parameters are converted into the repository's
            // paging request, and the result's Count is passed on as Total, which the grid uses
            // for its pager.
            var tracks = trackRepository.GetAll(ConvertDataSourceRequestToPagingRequest(request));

            var result = new DataSourceResult
            {
                Data = tracks.Items,
                Total = tracks.Count
            };

            // AllowGet is needed because MVC refuses to return JSON to a GET request otherwise.
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Add, Edit or View Track

        /// <summary>
        /// Load a View of Track entity
        /// <b> Route Request (Get):</b> /AdminComm/ACTrack/Save
        /// </summary>
        /// <returns>View of Track</returns>
        public ActionResult Save(int? id)
        {
            // A null id means a new track and needs the Add privilege; any id means editing and
            // needs the Edit privilege.
            AdminCommPrivileges privilege = id == null ? AdminCommPrivileges.ADD_ACTrack : AdminCommPrivileges.EDIT_ACTrack;
            if (!CheckAuthorization((int)privilege))
                return View(UnAuthorized);

            TrackModel track;
            var trackRepository = new TrackRepository(ConnectionString, CurrentLanguage);

            if (id != null) //Edit
                track = trackRepository.GetById((int)id);
            else //Add
                track = new TrackModel();

            // The view gets only the user types this track does not have yet, so the same type is
            // not offered twice.
            ViewBag.LstUserTypes = TrackDetailModels(track);
            // Ajax requests get the form without the layout; normal navigation gets the full page.
            if (Request.IsAjaxRequest())
                return PartialView(track);
            return View(track);
        }

        /// <summary>
        /// Get user types
        /// <returns>List of track detail model</returns>
        /// </summary>
        private IEnumerable<TrackDetailModel> TrackDetailModels(TrackModel track)
        {
            // These four user types are never offered for a track, whatever the lookup returns.
            int[] lstUserTypesToSkip = new int[]
            {
                (int)UserType.Applicant,
                (int)UserType.Recommendation,
                (int)UserType.ThirdPartySecondary,
                (int)UserType.ThirdPartyPartialPrimary
            };

            var lookupRepository = new LookupRepository(ConnectionString, CurrentLanguage);

            // Keeps an available type only when no AC_TrackDetail row already has its code. All
            // returns true on an empty detail list, so a track with no details gets every
            // available type. The name follows the current language, and a missing UserTypeCode
            // becomes 0. The query is deferred and runs when the view enumerates it.
            var userTypes = lookupRepository.GetUserTypesAvailable(lstUserTypesToSkip)
                .Where(p => track.AC_TrackDetail.All(x => x.UserTypeCode !=p.UserTypeCode))
                .Select(p => new TrackDetailModel
                {
                    UserTypeName = CurrentLanguage == Languages.Arabic ? p.Arabic_Name : p.Name,
                    UserTypeCode = p.UserTypeCode ?? 0
                });
            return userTypes;

        }
        /// <summary>
        /// Add or Edit
        /// <b> Route Request (Post):</b> /AdminComm/ACTrack/Save
        /// </summary>  
        /// <param name="track">Track Model</param>
        /// <returns>Json Result [ IsSuccessful, Message ]</returns>
        [HttpPost]
        public ActionResult Save(TrackModel track)
        {
            #region Privileges

            // Add and Edit both post here, so a single Save privilege covers both.
            if (!CheckAuthorization((int)AdminCommPrivileges.SAVE_ACTrack))
                return View(UnAuthorized);
            #endregion

            // Validation errors come back as a failed JSON result before the database is touched.
            if (!ModelState.IsValid)
                return Json(new { IsSuccessful = false, Message = GetModelError() });

            try
            {
                #region Save Track

                TrackRepository trackRepository = new TrackRepository(ConnectionString, CurrentLanguage);

                TrackModel oldEntity = null;
                // The stored state must be read before Edit runs, since afterwards only the new
                // values remain. A new track (null code) has no old state, and the read is skipped
                // when auditing is off.
                if (track.TrackCode != null && AppSettings.AuditingDataEnabled)
                    oldEntity = trackRepository.GetTrackById((int)track.TrackCode);

                // A null TrackCode marks an insert. Add returns the new code, which is written
                // back so the audit log can reload the saved row by it.
                if (track.TrackCode != null)
                    trackRepository.Edit(track);
                else
                    track.TrackCode = trackRepository.Add(track);
      
                bool isSuccessful;
                string message;

                // Here an OperationResult of zero or more counts as success; Delete below needs a
                // positive value.
                if (trackRepository.OperationResult >= 0)
                {
                    isSuccessful = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    isSuccessful = false;
                    message = ValidationMessageRes.SaveFailed;
                }

                // Only successful saves are audited; a null oldEntity at this point tells
                // LogDataSave it was an insert.
                if (isSuccessful && AppSettings.AuditingDataEnabled)
                    LogDataSave((int)track.TrackCode, oldEntity);

                return Json(new { IsSuccessful = isSuccessful, Message = message });

                #endregion
            }
            catch (Exception ex)
            {
                // Any exception is logged as fatal, and the client gets the general error message
                // instead of the exception text.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Fatal, "Save Track Error");
            }
            return Json(new { IsSuccessful = false, Message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Log data 
        /// </summary>
        /// <param name="trackId">int - Track Code</param>
        /// <param name="oldEntity">Track Entity Old Data</param>
        private void LogDataSave(int trackId, TrackModel oldEntity)
        {
            // The request, user code and connection strings are read here on the request thread
            // and captured by the closure, because the background thread can still be running
            // after the action has returned.
            HttpRequestBase request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;

            string connectionString = this.ConnectionString;
            string loggingConnectionString = this.LoggingConnectionString;

            Thread thread = new Thread(delegate (object resultClaim)
            {
                TrackRepository trackRepository = new TrackRepository(connectionString, CurrentLanguage);
                // The saved track is reloaded by code, so the log records what the database now
                // holds, not what the form posted.
                TrackModel newEntity = trackRepository.GetTrackById(trackId);

                // A null oldEntity selects the insert remarks and AuditTypes.Add; otherwise the
                // update remarks and AuditTypes.Update are used. Both remarks append the track's
                // name in the matching language.
                string remarks = oldEntity == null ? "Inserting new Transaction Track " + newEntity.Name : "Updating Transaction Track " + newEntity.Name;
                string remarksAr = oldEntity == null ? "إضافة مسار معاملة جديد " + newEntity.Arabic_Name : "تعديل مسار معاملة " + newEntity.Arabic_Name;

                LoggingModel loggingModel = new LoggingModel()
                {
                    NewEntity = newEntity,
                    OldEntity = oldEntity,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = oldEntity == null ? AuditTypes.Add : AuditTypes.Update
                };

                LogAsync(request, userCode, SystemMenus.Transaction_Path, new List<LoggingModel> { loggingModel }, connectionString, loggingConnectionString);
            });
            // A background thread does not keep the process alive, so an audit write still pending
            // when the process stops is lost.
            thread.IsBackground = true;
            thread.Start();
        }
        #endregion

        #region Delete

        /// <summary>
        /// Delete Selected Track
        /// <b> Route Request (Post):</b> /AdminComm/ACTrack/Delete
        /// </summary>  
        /// <param name="id">Track Code</param>
        /// <returns>Json Result [ IsSuccessful, Message ]</returns>
        [HttpPost]
        public ActionResult Delete(int id)
        {
            #region Privileges

            if (!CheckAuthorization((int)AdminCommPrivileges.DELETE_ACTrack))
                return View(UnAuthorized);
            #endregion

            try
            {
                TrackRepository trackRepository = new TrackRepository(ConnectionString, CurrentLanguage);
                TrackModel oldEntity = null;

                // The track is read before Delete because it no longer exists afterwards, and the
                // audit log needs its data.
                if (AppSettings.AuditingDataEnabled)
                    oldEntity = trackRepository.GetTrackById(id);

                trackRepository.Delete(id);

                bool isSuccessful;
                string message;

                // Only a positive OperationResult is success. A result of -1 gets the message that
                // the track is related to employees, and any other value gets the generic delete
                // failure.
                if (trackRepository.OperationResult > 0)
                {
                    isSuccessful = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    isSuccessful = false;
                    if (trackRepository.OperationResult == -1)
                        message = TrackRes.MsgTrackRelatedToEmployees;
                    else
                        message = ValidationMessageRes.DeleteFailed;
                }

                if (isSuccessful && AppSettings.AuditingDataEnabled)
                    LogDataDelete(oldEntity);

                return Json(new { IsSuccessful = isSuccessful, Message = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Fatal, "Delete Track Error");
            }
            return Json(new { IsSuccessful = false, Message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Log data 
        /// </summary>
        /// <param name="oldEntity">Track Entity Old Data</param>
        private void LogDataDelete(TrackModel oldEntity)
        {
            // Same capture as in LogDataSave: request-bound values are copied before the thread
            // starts.
            HttpRequestBase request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;

            string connectionString = this.ConnectionString;
            string loggingConnectionString = this.LoggingConnectionString;

            Thread thread = new Thread(delegate (object resultClaim)
            {
                // Only OldEntity is set, since the row is gone; the remarks carry the removed
                // track's English and Arabic names.
                LoggingModel loggingModel = new LoggingModel()
                {
                    OldEntity = oldEntity,
                    Remarks = "Removing Transaction Track " + oldEntity.Name,
                    RemarksAr = "حذف مسار معاملة " + oldEntity.Arabic_Name,
                    AuditType = AuditTypes.Remove
                };

                LogAsync(request, userCode, SystemMenus.Transaction_Path, new List<LoggingModel> { loggingModel }, connectionString, loggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        #endregion
    }
}
