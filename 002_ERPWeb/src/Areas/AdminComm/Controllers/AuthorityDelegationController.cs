/*
 * Manages authority delegation records through an index page, a Kendo grid read endpoint, a create
 * or edit form (a GET that builds the model, then a POST that saves it) and a delete. Each page
 * action first checks a privilege code with CheckAuthorization. The config flag
 * DelegationOfAdministrativeCommunications changes which authorities the user is shown and may
 * pick. Writes go through AuthorityDelegationRepository, and its OperationResult decides the JSON
 * reply. When data auditing is on, the prior record is read before the write so that LogDataSave
 * can log it beside the stored record on a background thread.
 */
using BLL.AdminComm;
using BLL.Base;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using ERPWeb.Models;
using Kendo.Mvc.UI;
using Models.AdminComm;
using Models.AdminComm.Resources;
using Models.Base;
using Models.Base.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web.Mvc;

namespace ERPWeb.Areas.AdminComm.Controllers
{
    public class AuthorityDelegationController : BaseController
    {
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization(2117))
                return View(UnAuthorized);
            // The view data below is built from UserAuthorities, so a user with no authorities set
            // up gets a message instead of an exception.
            if (CurrentUser.UserAuthorities == null)
                return View("_ShowMessage", new WindowMessage { Message = ValidationMessageRes.MsgUserAuthorityUndefined });
            var repository = new AuthorityRepository(ConnectionString, CurrentLanguage);
            ViewBag.UserAuthorities = repository.GetAuthoritiesByLocation(CurrentUser.LocationCode);
            ViewBag.Authorities = repository.GetAuthoritiesByLocationOther(CurrentUser.LocationCode);
            ViewBag.MyAuthoritiesIdz = CurrentUser.UserAuthorities.Select(p => p.AuthorityCode);
            var DelegationOfAdministrativeCommunications = Convert.ToBoolean(CommonHelper.GetConfigParameter("DelegationOfAdministrativeCommunications").ConfigValue);
            // With the flag on, any authority whose kind is not 2 qualifies, and with it off, any
            // whose kind is not 3. For example, a user holding only kind-2 authorities gets false
            // with the flag on and true with it off.
            if (DelegationOfAdministrativeCommunications)
                ViewBag.IsCeoOrAcAuthority = CurrentUser.UserAuthorities.Any(p => p.AuthorityKind != 2);
            else
                ViewBag.IsCeoOrAcAuthority = CurrentUser.UserAuthorities.Any(p => p.AuthorityKind != 3);
            return View();
        }

        // Read Data 
        public ActionResult AuthorityDelegation_Read([DataSourceRequest] DataSourceRequest request, int? SrcAuthority, int? SrcDelegatorAuthority, DateTime? SrcFromDate, DateTime? SrcToDate)
        {
            var repository = new AuthorityDelegationRepository(ConnectionString, CurrentLanguage);
            var DelegationOfAdministrativeCommunications = Convert.ToBoolean(CommonHelper.GetConfigParameter("DelegationOfAdministrativeCommunications").ConfigValue);
            List<int> MyAuthoritiesIdz = new List<int>();
            // With the flag on, GetAll receives null instead of a list, while with it off it
            // receives the codes of the current user's authorities.
            if (DelegationOfAdministrativeCommunications)
                MyAuthoritiesIdz = null;
            else
                MyAuthoritiesIdz = CurrentUser.UserAuthorities.Select(p => p.AuthorityCode).ToList();
            var result = repository.GetAll(MyAuthoritiesIdz, ConvertDataSourceRequestToPagingRequest(request),
                SrcAuthority , SrcDelegatorAuthority , SrcFromDate , SrcToDate);
            // Total comes from result.Count rather than the page's item count, and the grid uses
            // it for its pager.
            var dsResult = new DataSourceResult { Data = result.Items, Total = result.Count };
            return Json(dsResult, JsonRequestBehavior.AllowGet);
        }

        // Update Or Create
        public ActionResult Save(int? id)
        {
            AdminCommPrivileges page;
            // A supplied id means an existing delegation is being edited, so the edit privilege is
            // checked instead of the create privilege.
            if (id != null)
                page = AdminCommPrivileges.AuthorityDelegation_Edit;
            else
                page = AdminCommPrivileges.AuthorityDelegation_Create;
            if (!CheckAuthorization((int)page))
                return View(UnAuthorized);
            if (CurrentUser.UserAuthorities == null)
                return View("_ShowMessage", new WindowMessage { Message = ValidationMessageRes.MsgUserAuthorityUndefined });


            AuthorityDelegationModel model;
            var repository = new AuthorityDelegationRepository(ConnectionString, CurrentLanguage);
            DateTime ClientDateTime = GetClientDateTime(DateTime.UtcNow);
            if (id != null)
            {
                // An edited record keeps its creation fields, and only the modifier and
                // modification time are stamped, in both Gregorian and Hijri form.
                model = repository.GetById(id.Value);
                model.ModifiedBy = CurrentUser.UserCode;
                model.ModificationDate = ClientDateTime;
                model.ModificationDateHijri = DateUtilities.ConvertDateToHijri(ClientDateTime);
            }
            else
            {
                model = new AuthorityDelegationModel();
                // A new delegation defaults to the user's first authority, or to 0 when the user
                // holds none. Both dates start at midnight of the client's next day, because the
                // POST rejects any FromDate that is not after today.
                model.AuthorityCode = CurrentUser.UserAuthorities.Count > 0 ? CurrentUser.UserAuthorities.First().AuthorityCode : 0;
                model.FromDate = ClientDateTime.AddDays(1).Date;
                model.ToDate = ClientDateTime.AddDays(1).Date;
                model.RowStatusCode = 1;
                model.CreatedBy = CurrentUser.UserCode;
                model.CreationDate = ClientDateTime;
                model.CreationDateHijri = DateUtilities.ConvertDateToHijri(ClientDateTime);
            }
            // Return Data
            var AuthorityRepository = new AuthorityRepository(ConnectionString, CurrentLanguage);
            var DelegationOfAdministrativeCommunications = Convert.ToBoolean(CommonHelper.GetConfigParameter("DelegationOfAdministrativeCommunications").ConfigValue);
            // With the flag on, the user may choose any authority at their location; with it off,
            // only the authorities assigned to the user.
            if (DelegationOfAdministrativeCommunications)
                ViewBag.UserAuthorities = AuthorityRepository.GetAuthoritiesByLocation(CurrentUser.LocationCode);
            else
                ViewBag.UserAuthorities = AuthorityRepository.GetUserAuthorities(CurrentUser.UserCode, CurrentUser.LocationCode);
            var Acrepository = new AuthorityRepository(ConnectionString, CurrentLanguage);
            ViewBag.Authorities = Acrepository.GetAuthoritiesByLocationOther(CurrentUser.LocationCode);
            // Editing stays allowed only while the delegation has not yet started, meaning
            // FromDate is after the client's current date. A new model always passes this check
            // because its FromDate is tomorrow.
            ViewBag.CanEditDelegation = (model.FromDate.Date > ClientDateTime.Date);
            // An Ajax call gets a partial view without the layout, while a direct request gets the
            // full page.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            else
                return View(model);
        }

        [HttpPost]
        public ActionResult Save(AuthorityDelegationModel model)
        {
            // The privilege is chosen the same way as in the GET: a DelegationCode means edit and
            // null means create.
            if (!CheckAuthorization((int)(model.DelegationCode != null ? AdminCommPrivileges.AuthorityDelegation_Edit : AdminCommPrivileges.AuthorityDelegation_Create)))
                return View(UnAuthorized);
            if (!ModelState.IsValid)
                return Json(new { Result = false, Message = GetModelError() });
            // validate (From Date > Today)
            if (model.FromDate.Date <= GetClientDateTime(DateTime.UtcNow).Date)
                return Json(new { Result = false, Message = AuthorityDelegationRes.MsgFromDateLessThanToday });
            try
            {
                var repository = new AuthorityDelegationRepository(ConnectionString, CurrentLanguage);
                // For Log
                AuthorityDelegationModel oldEntity = null;
                // The old record is fetched only for an edit with auditing on. For an insert it
                // stays null, and LogDataSave treats null as an insertion.
                if (model.DelegationCode != null && AppSettings.AuditingDataEnabled)
                {
                    oldEntity = repository.GetById(model.DelegationCode.Value);
                }

                if (model.DelegationCode != null)
                    repository.Edit(model);
                else
                    model.DelegationCode = repository.Add(model);
                bool result;
                string message;
                // A positive OperationResult means success, -1 means the delegation already
                // exists, and any other value is a generic save failure.
                if (repository.OperationResult > 0)
                {
                    result = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    result = false;
                    if (repository.OperationResult == -1)
                        message = AuthorityDelegationRes.MsgAuthorityDelegationExist;
                    else
                        message = ValidationMessageRes.SaveFailed;
                }

                // An entry is logged only after a successful write, so DelegationCode is set by
                // this point on both the edit and the insert path.
                if (result && AppSettings.AuditingDataEnabled)
                    LogDataSave(model.DelegationCode.Value, oldEntity);
                return Json(new { Result = result, Message = message });
            }
            catch (Exception exc)
            {
                // Any exception is written to the log and returned as Result false with a general
                // message, so the client always gets JSON.
                LogInterface.WriteLog(exc.ToString(), LogInterface.LogCategory.Exception, "Save Authority Delegation Error");
                return Json(new { Result = false, Message = ValidationMessageRes.GeneralError });
            }
        }

        /// <summary>
        /// Reads the request, the user code and both connection strings on the request thread
        /// before starting the worker thread. The worker may run after the request has finished.
        /// </summary>
        private void LogDataSave(int delegationCode, AuthorityDelegationModel oldEntity)
        {
            // Cash Current Request To use it in thread
            var currentRequest = HttpContext.Request;
            // Cash Data That Will Be Used in Thread means *only* using (Session, Request, HttpContext object)
            int currentUserCode = CurrentUser.UserCode;
            var conString = ConnectionString;
            var logConString = LoggingConnectionString;
            Thread t = new Thread(delegate ()
            {
                var repository = new AuthorityDelegationRepository(conString, CurrentLanguage);
                // The record is read back from the database so that the logged new entity reflects
                // what was actually stored after the edit, insert or delete.
                var newEntity = repository.GetById(delegationCode);
                var loggingOperations = new List<LoggingModel>();
                // Whether oldEntity is null picks the remark text in both languages and the audit
                // type: null gives Insertion, anything else gives Editing.
                var loggingSet = new LoggingModel
                {
                    NewEntity = newEntity,
                    OldEntity = oldEntity,
                    Remarks = oldEntity == null ? "Inserting new Authority Delegation" : "Updating Authority Delegation",
                    RemarksAr = oldEntity == null ? "إضافة تفويض جهة جديد" : "تعديل تفويض الجهة",
                    AuditType = oldEntity == null ? AuditTypes.Insertion : AuditTypes.Editing
                };
                loggingOperations.Add(loggingSet);
                LogAsync(currentRequest, currentUserCode, SystemMenus.AuthorityDelegation, loggingOperations, conString, logConString);
            });
            // A background thread does not keep the process alive, so an audit write still pending
            // at shutdown can be dropped.
            t.IsBackground = true;
            t.Start();
        }

        // delete row
        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization(2121))
                return View(UnAuthorized);
            try
            {
                DateTime ClientDateTime = GetClientDateTime(DateTime.UtcNow);
                var repository = new AuthorityDelegationRepository(ConnectionString, CurrentLanguage);
                //For Log
                AuthorityDelegationModel oldModel = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    oldModel = repository.GetById(id);
                }
                //End
                repository.Delete(id, CurrentUser.UserCode, ClientDateTime, DateUtilities.ConvertDateToHijri(ClientDateTime));
                bool result;
                string message;
                // Only a positive OperationResult counts as a deletion. Any other value is
                // reported as a failure with no further detail.
                if (repository.OperationResult > 0)
                {
                    result = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    result = false;
                    message = ValidationMessageRes.DeleteFailed;
                }
                // The record captured before the delete is passed to LogDataSave as the old
                // entity.
                if (result && AppSettings.AuditingDataEnabled)
                {
                    LogDataSave(id, oldModel);
                }
                return Json(new { Result = result, Message = message });
            }
            catch (Exception exc)
            {
                LogInterface.WriteLog(exc.ToString(), LogInterface.LogCategory.Exception, "Delete Authority Delegation Error");
                return Json(new { Result = false, Message = ValidationMessageRes.GeneralError });
            }
        }


    }
}
