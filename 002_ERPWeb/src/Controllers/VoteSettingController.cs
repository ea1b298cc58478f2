/*
 * Manages vote settings: a grid read, an add or edit form, and the save that posts the form. The
 * POST Save rejects duplicate requests, adds or edits the setting through VoteSettingRepository,
 * and reads OperationResult to pick the reply message. When data auditing is on, the stored record
 * is read before the change and LogDataSave reloads it afterwards on a background thread. This
 * gives the audit log both the old and the new state.
 */
using BLL.Base;
using BLL.Common;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Common.Resources;
using Models.WorkFlow;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Controllers
{
    public class VoteSettingController : BaseController
    {
        #region Actions
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)CommonPrivileges.ListVoteSetting))
            {
                return View(UnAuthorized);
            }
            ViewBag.Months = CommonHelper.GetMonths();

            return View();
        }

        //Set Candidacy Setup
        public ActionResult VoteSetting_Read([DataSourceRequest] DataSourceRequest request, int? srchCandidacySetupCode)
        {
            VoteSettingRepository repo = new VoteSettingRepository(ConnectionString, CurrentLanguage);

            // A null srchCandidacySetupCode is passed to GetAll unchanged. Paging, sorting and
            // filtering of the result are applied by ToDataSourceResult.
            return Json(repo.GetAll(srchCandidacySetupCode).ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }



        public ActionResult Save(int? id)
        {
            // A present id means an existing setting is being edited, so the Edit privilege is
            // required; without an id the form opens for adding.
            CommonPrivileges privilege = id != null ? CommonPrivileges.EditVoteSetting : CommonPrivileges.AddVoteSetting;
            if (!CheckAuthorization((int)privilege))
            {
                return View(UnAuthorized);
            }
            VoteSettingModel model;
            VoteSettingRepository Repository = new VoteSettingRepository(ConnectionString, CurrentLanguage);
            if (id != null)
            {
                model = Repository.GetById((int)id);
                CandidacySetupRepository cnRep = new CandidacySetupRepository(ConnectionString, CurrentLanguage);
                // CandidacyTypeCode is filled from the linked candidacy setup; a null setup code
                // is passed as 0.
                model.CandidacyTypeCode = cnRep.GetTypeForCandidacySetup(model.CandidacySetupCode.GetValueOrDefault());
                ViewBag.Year = model.Year;

            }
            else
            {
                model = new VoteSettingModel();
                model.CandidacyTypeCode = 0; //default value
                // A new setting shows the current year from the server clock.
                ViewBag.Year = DateTime.Now.Year;
            }
            // Ajax callers get only the form as a partial view; direct requests get the full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);
        }
        [HttpPost]
        public ActionResult Save(VoteSettingModel model)
        {
            // A null VoteSettingID is not greater than 0, so a post without an id needs the Add
            // privilege.
            if (!CheckAuthorization((int)(model.VoteSettingID > 0 ? CommonPrivileges.EditVoteSetting : CommonPrivileges.AddVoteSetting)))
            {
                return View(UnAuthorized);
            }
            if (!ModelState.IsValid)
            {
                return Json(new { success = false, msg = GetModelError() });
            }
            bool success = false;
            string message;
            VoteSettingRepository repo = new VoteSettingRepository(ConnectionString, CurrentLanguage);
            // Insert mode for auditing depends on whether an id was posted. The old entity is read
            // before saving so the audit log can show what changed.
            bool auditInsertMode = !model.VoteSettingID.HasValue;
            VoteSettingModel oldEntity = null;
            if (!auditInsertMode && AppSettings.AuditingDataEnabled)
            { oldEntity = repo.GetById((int)model.VoteSettingID); }


            try
            {
                //check for duplication
                bool duplicated = repo.CheckDuplicateVoteSettingRequest(model);
                if (duplicated == true)
                {
                    message = VotingCandidateRes.MsgDuplicateVoteSetting;
                    success = false;
                    return Json(new { success = success, msg = message });
                }
                if (model.VoteSettingID > 0)
                {
                    repo.Edit(model);
                }
                else
                {
                    model.VoteSettingID = repo.Add(model);
                }

                // The OperationResult set by Add or Edit decides the reply: a positive value means
                // saved, -1 means the month already has a vote setting, and anything else is a
                // plain failure.
                if (repo.OperationResult > 0)
                {
                    success = true;
                    message = ValidationMessageRes.SaveSuccess;
                    // The audit entry is written only after a successful save, using the id that
                    // Add just returned for a new record.
                    if (AppSettings.AuditingDataEnabled)
                        LogDataSave((int)model.VoteSettingID, oldEntity);
                }
                else if (repo.OperationResult == -1)
                {
                    success = false;
                    message = VotingCandidateRes.ThisMonthHaveVoteSetting;
                }
                else
                {
                    success = false;
                    message = ValidationMessageRes.SaveFailed;
                }
                return Json(new { success, msg = message });


            }
            catch (Exception ex)
            {
                // The exception is logged and the client gets the general error reply below.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save  Vote Setting Error", false);
            }
            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });

        }

        #endregion
        #region Private Mehtods

        /// <summary>
        /// Writes one Insert or Edit audit entry without delaying the response; a null oldEntity
        /// means the record was just added.
        /// </summary>
        private void LogDataSave(int voteSettingId, VoteSettingModel oldEntity)
        {
            // The request, user code and connection strings are copied into locals before the
            // thread starts, so the background work uses values taken while the request was still
            // active.
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            Thread thread = new Thread(delegate (object t)
            {

                VoteSettingRepository VoteSettingRepo = new VoteSettingRepository(connectionString, CurrentLanguage);
                // The record is reloaded after the save, so NewEntity holds the stored state
                // rather than the posted model.
                var currentEntity = VoteSettingRepo.GetById(voteSettingId);
                LoggingModel model = new LoggingModel
                {
                    OldEntity = oldEntity,
                    NewEntity = currentEntity,
                    Remarks = oldEntity == null ? "Inserting Vote Setting " :
                                                   "Updating Vote Setting",
                    RemarksAr = oldEntity == null ? "إعدادات التصويت " :
                                    "تعديل إعدادات التصويت",
                    AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Edit
                };
                LogAsync(request, userCode, SystemMenus.VoteSetting, new List<LoggingModel> { model }, connectionString, loggingConnectionString);
            });

            // Marked as a background thread so that it never keeps the process running at
            // shutdown.
            thread.IsBackground = true;
            thread.Start();

        }

        #endregion

    }
}
