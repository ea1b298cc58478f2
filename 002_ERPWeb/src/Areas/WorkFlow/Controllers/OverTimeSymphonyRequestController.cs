/*
 * Serves the overtime request screens of the workflow area. It lists, shows, creates (one or many
 * at once), edits, cancels and deletes requests, and answers small JSON lookups for salary,
 * overtime type and budget. Each write action checks a privilege first; edits and deletes reread
 * the stored request and refuse once it has an approval or was added by another user. Writes run
 * in one TransactionScope in a fixed order: request row (SaveOverTimeRequest), approval signatures
 * (SaveRequestSignatures), then the attached file. The scope completes only if all succeed;
 * emails, background audit logging and the workflow hub notification follow only after a
 * successful scope.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using BLL.WorkFlow;
using Telerik.Reporting.Processing;
using Telerik.Reporting.Services;
using Telerik.Reporting.Services.WebApi;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using ERPWeb.Models;
using BLL.Common;
using Models.Personal;
using Models.WorkFlow.Resources;
using ERPWeb.Helper;
using BLL.Base;
using BLL.Personal;
using System.Transactions;
using System.Web.Configuration;
using SSTWebClients;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    /// <summary>
    /// Uses inherited members such as CheckAuthorization, CurrentUser, ConnectionString,
    /// GetClientDateTime, SendMailWithEmbeddedImagesAsync, LogAsync and StartWorkFlowHub. Each
    /// action builds its own repositories from ConnectionString and CurrentLanguage instead of
    /// keeping them in fields, so no repository state is shared between actions.
    /// </summary>
    public class OverTimeSymphonyRequestController : WorkFlowBaseController
    {
        #region Consts

        const RequestType RequestTypeEnum = RequestType.OverTimeRequest;
        const int RequestTypeInt = (int)RequestType.OverTimeRequest;

        #endregion

        #region Views

        [Audit]
        public ActionResult Index()
        {
            // Viewing the list needs the report privilege; without it the shared unauthorized view
            // is returned in place of the index.
            if (!CheckAuthorization((int)WorkFlowPrivileges.ReportOverTimeSymphonyRequest))//Overtime report
            {
                return View(UnAuthorized);
            }
            ViewBag.RequestEmployeeTypes = ERPWeb.Helper.CommonHelper.GetEmployeeOverTimeRequestType();
            return View();
        }

        public ActionResult OverTimeRequest_Read([DataSourceRequest]DataSourceRequest request, RequestSearch searchModel)
        {

            // User code and sections are always overwritten from the signed-in user, so values
            // posted in these fields are ignored and the repository filters by the caller. A
            // missing main type is searched as 0.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchMainType = (byte?)(searchModel.SrchMainType ?? 0);

            searchModel.SrchUserSections = CurrentUser.UserSections;
            OverTimeSymphonyRequestRepository repository = new OverTimeSymphonyRequestRepository(ConnectionString, CurrentLanguage);

            // Kendo paging, sorting and filtering are turned into the repository's paging request.
            // Items holds one page while Count is the total row count, which the grid needs to
            // draw its pager.
            var overTimeRequests = repository.GetAll(searchModel, ConvertDataSourceRequestToPagingRequest(request));

            var dataSourceResult = new DataSourceResult { Data = overTimeRequests.Items, Total = overTimeRequests.Count };

            // JsonRequestBehavior.AllowGet is required because MVC refuses to return JSON to a GET
            // request without it, and the grid may read with GET.
            return Json(dataSourceResult, JsonRequestBehavior.AllowGet);
        }

        public ActionResult Details(long id)
        {
            OverTimeSymphonyRequestRepository repository = new OverTimeSymphonyRequestRepository(ConnectionString, CurrentLanguage);
            var model = repository.GetDetailsById(id);
            // Ajax callers get the partial view to embed in a window; direct navigation gets the
            // full page with the same model.
            return IsAjaxRequest() ? PartialView(model) : View(model);
        }

        public ActionResult OverTimeRequestSignatures(long id)
        {
            var repository = new OverTimeSymphonyRequestSignatureRepository(ConnectionString, CurrentLanguage);
            var signatures = repository.GetAllByOverTimeSymphonyRequest(id);
            return IsAjaxRequest() ? PartialView(signatures) : View(signatures);
        }

        public ActionResult Save(long? id)
        {
            // A null id means a new request and needs the add privilege; any id means an edit and
            // needs the edit privilege.
            WorkFlowPrivileges workFlowPrivileges = id == null ? WorkFlowPrivileges.AddOverTimeSymphonyRequest : WorkFlowPrivileges.EditOverTimeSymphonyRequest;

            if (!CheckAuthorization((int)workFlowPrivileges))//Overtime save
            {
                return View(UnAuthorized);
            }
            // Times are converted to the client's time zone, so RequestDate and the record dates
            // fall on the user's calendar day rather than the UTC day.
            DateTime currentDate = GetClientDateTime(DateTime.UtcNow);
            OverTimeSymphonyRequestModel model;
            OverTimeSymphonyRequestRepository repository = new OverTimeSymphonyRequestRepository(ConnectionString, CurrentLanguage);

            if (id != null) //Edit
            {
                model = repository.GetById(id.Value);
                model.RecordLastChangeBy = CurrentUser.UserCode;
                model.RecordChangeDate = currentDate;

                // Editability is read from GetDetailsById, not from the GetById model above.
                // CantEdit is set when any approval exists, when the main type is not an add (for
                // instance a cancellation), or when another user created it. The POST actions
                // enforce the same three rules again.
                OverTimeSymphonyRequestModel currentRequest = repository.GetDetailsById(id.Value);
                if (currentRequest.HaveAnyApproval == true || currentRequest.MainType != (byte)RequestModifyType.AddOverTime || currentRequest.RecordAddBy != CurrentUser.UserCode)
                { model.CantEdit = true; }

            }
            else //Add
            {
                // New requests start with main type 0, both approvals at 0, today's date in both
                // calendars, and the current user as creator. A user with no employee code gets
                // EmployeeId 0 and no track lookup.
                model = new OverTimeSymphonyRequestModel();
                model.RequestDate = currentDate.Date;
                model.MainType = 0;
                model.RequestDateHijri = DateUtilities.ConvertDateToHijri(currentDate, (byte)DateTypes.Hijri);
                model.DepartmentApproval = (byte)0;
                model.HRApproval = (byte)0;
                model.RecordAddBy = CurrentUser.UserCode;
                model.RecordAddDate = currentDate;
                model.AddDateHijri = DateUtilities.ConvertDateToHijri(currentDate, (byte)DateTypes.Hijri);
                model.EmployeeId = CurrentUser.EmployeeCode ?? 0;

                if (CurrentUser.EmployeeCode != null)
                {
                    EmployeeTrackRepository employeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
                    // The track is looked up for the current employee; a missing TrackId becomes
                    // track code 0.
                    var employeeTrack = employeeTrackRepository.GetEmployeeTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), 3, false);
                    model.TrackName = employeeTrack.TrackName;
                    model.TrackCode = employeeTrack.TrackId ?? 0;
                }

            }
            // Starts from an empty overtime type so Factor and the type name still get values when
            // there is no positive type code, as with every new request.
            OvertimeTypeModel overtimeType = new OvertimeTypeModel();
            if (model.OvertimeTypeCode != null && model.OvertimeTypeCode > 0)
            {
                OvertimeTypeRepository overtimeTypeRepository = new OvertimeTypeRepository(ConnectionString, CurrentLanguage);
                overtimeType = overtimeTypeRepository.GetById(model.OvertimeTypeCode.GetValueOrDefault());
            }
            // Both divisors come from configuration; Convert.ToInt32 throws if a stored value is
            // not numeric.
            var monthelyWorkingDays = Convert.ToInt32(CommonHelper.GetConfigParameter("WFMonthelyWorkingDays").ConfigValue);
            var dailyWorkingHours = Convert.ToInt32(CommonHelper.GetConfigParameter("WFDailyWorkingHours").ConfigValue);
            double gorssSalary = 0;
            // Salary is looked up only for an existing employee on a normal-type request; every
            // other case keeps 0, which makes SalaryForHour 0.
            if (model.EmployeeId != null && model.EmployeeId > 0 && model.RequestTypeCode == (byte)OverTimeType.Normal)
            {
                EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                gorssSalary = employeeRepository.GetEmployeeBasicSalary(model.EmployeeId.GetValueOrDefault());
            }
            // Hourly rate is salary / working days per month / hours per day, e.g. 9000 / 30 / 8 =
            // 37.5. Because gorssSalary is a double, a zero configuration value yields infinity or
            // NaN rather than an exception.
            model.SalaryForHour = gorssSalary / monthelyWorkingDays / dailyWorkingHours;
            model.Factor = overtimeType.Factor;
            // The type name follows the UI language: Arabic_Name for Arabic, Name otherwise.
            model.OverTimeTypeName = CurrentLanguage == Languages.Arabic ? overtimeType.Arabic_Name : overtimeType.Name;
            return IsAjaxRequest() ? PartialView(model) : View(model);
        }

        [HttpPost]
        public ActionResult ValidateOverTimeRequest(OverTimeSymphonyRequestModel overTimeRequest)
        {
            // Uses the same request privilege as the POST Save, so the client can validate with
            // the rights it will need to save.
            if (!CheckAuthorization((int)WorkFlowPrivileges.RequestOverTimeSymphonyRequest))//Overtime save
            {
                return View(UnAuthorized);
            }

            // For an existing request the stored copy, not the posted one, decides whether it may
            // still change. This runs before model validation, so a locked request gets the locked
            // message even when the form is also invalid.
            if (overTimeRequest.OverTimeRequestId != null)
            {
                OverTimeSymphonyRequestRepository requestRepository = new OverTimeSymphonyRequestRepository(ConnectionString, CurrentLanguage);
                OverTimeSymphonyRequestModel currentRequest = requestRepository.GetDetailsById(overTimeRequest.OverTimeRequestId.GetValueOrDefault());
                if (currentRequest.HaveAnyApproval == true || currentRequest.MainType != (byte)RequestModifyType.AddOverTime || currentRequest.RecordAddBy != CurrentUser.UserCode)
                { return Json(new { success = false, message = WFCommonRes.MsgCantEditRequestHaveAction }); }

            }

            if (!ModelState.IsValid)
            {
                return Json(new { success = false, message = GetModelError() });
            }

            using (OverTimeSymphonyRequestRepository requestRepository = new OverTimeSymphonyRequestRepository(ConnectionString, CurrentLanguage))
            {
                // WFOverTimeCountPerDay is handed to the repository as the per-day limit used by
                // the duplicate check.
                var overTimeCountPerDay = Convert.ToInt32(CommonHelper.GetConfigParameter("WFOverTimeCountPerDay").ConfigValue);
                byte duplicateResult = requestRepository.CheckDuplicateOverTimeRequest(overTimeRequest, overTimeCountPerDay);
                // Duplicate codes: 1 returns the overlapping-time message, 2 the
                // overlapping-requests message. Any other value counts as no conflict and returns
                // success with data 0.
                if (duplicateResult == 1)
                {
                    return Json(new { success = false, message = OverTimeRequestRes.MsgEmployeeHaveOverlappedRequestsTime });
                }
                if (duplicateResult == 2)
                {
                    return Json(new { success = false, message = OverTimeRequestRes.MsgEmployeeHaveOverlappedRequests });
                }
                return Json(new { success = true, data = 0 });
            }
        }

        [HttpPost]
        public ActionResult Save(OverTimeSymphonyRequestModel overTimeRequest)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.RequestOverTimeSymphonyRequest))//Overtime save
            {
                return View(UnAuthorized);
            }

            // Same lock rules as the GET Save: an approval, a non-add main type or another creator
            // blocks the update before anything is written.
            if (overTimeRequest.OverTimeRequestId != null)
            {
                OverTimeSymphonyRequestRepository requestRepository = new OverTimeSymphonyRequestRepository(ConnectionString, CurrentLanguage);
                OverTimeSymphonyRequestModel currentRequest = requestRepository.GetDetailsById(overTimeRequest.OverTimeRequestId.GetValueOrDefault());
                if (currentRequest.HaveAnyApproval == true || currentRequest.MainType != (byte)RequestModifyType.AddOverTime || currentRequest.RecordAddBy != CurrentUser.UserCode)
                { return Json(new { success = false, message = WFCommonRes.MsgCantEditRequestHaveAction }); }
            }

            string errorMessage = string.Empty;
            bool saved;
            List<EmployeeModel> lstMailAddresses = new List<EmployeeModel>();

            // isAdd is captured before saving because SaveOverTimeRequest fills OverTimeRequestId
            // on insert; afterwards the id can no longer tell an add from an edit.
            bool isAdd = overTimeRequest.OverTimeRequestId == null;

            OverTimeSymphonyRequestModel oldEntity = null;
            // The pre-edit row is read only when auditing is on, and before the transaction
            // writes, so the audit entry can compare old and new values.
            if (!isAdd && AppSettings.AuditingDataEnabled)
            {
                OverTimeSymphonyRequestRepository repository = new OverTimeSymphonyRequestRepository(ConnectionString, CurrentLanguage);
                oldEntity = repository.GetById(overTimeRequest.OverTimeRequestId.GetValueOrDefault());
            }


            // Writes in the scope persist only if ts.Complete() is reached. On any failure the
            // scope is disposed uncommitted and enlisted database work rolls back. The file copy
            // is not part of the transaction, so it runs last, after both database steps
            // succeeded.
            using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required))
            {
                // Every save, including an edit, puts the request back to NotConfirmed.
                overTimeRequest.RequesStatus = (byte)RequestStatusTypes.NotConfirmed;

                saved = SaveOverTimeRequest(overTimeRequest, ref errorMessage);

                // Before signatures are built, EmployeeId is replaced with the current user's
                // employee code (0 if none), so track members are resolved relative to the
                // requester rather than the employee in the request.
                if (saved)
                {
                    // حفظ التواقيع بعد حفظ الطلب
                    overTimeRequest.EmployeeId = CurrentUser.EmployeeCode ?? 0;
                    saved = SaveRequestSignatures(overTimeRequest, isAdd, ref errorMessage, ref lstMailAddresses);
                }

                if (saved)
                {
                    SaveRequestFile(overTimeRequest);
                    ts.Complete();
                }
            }

            if (saved)
            {
                // On success the message becomes the one that mentions email, even when the
                // request type has notifications turned off.
                errorMessage = ValidationMessageRes.SaveSuccessWithSendingEmail;

                //إرسال إيميل
                RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                // Whether to email is a per-request-type setting, read from the database on each
                // save.
                RequestTypeModel requestType = requestTypeRepository.GetById((int)RequestType.OverTimeRequest);
                if (requestType.SendEmailNotification)
                {
                    // lstMailAddresses was filled by SaveRequestSignatures, so recipients are the
                    // signers it resolved. The template also uses the list's size to choose the
                    // greeting name.
                    EmailTemplateModel emailTemplate = GetEmailTemplateForRequest(overTimeRequest, EmailTemplateCodes.AddOverTimeSymphonyRequest, lstMailAddresses);

                    // Sending is asynchronous and happens after the transaction has ended, so a
                    // mail failure cannot undo the saved request.
                    SendMailWithEmbeddedImagesAsync(RequestType.OverTimeRequest, overTimeRequest.TrackCode, lstMailAddresses, null, null, emailTemplate.Subject, emailTemplate.Body, overTimeRequest.OverTimeRequestId.GetValueOrDefault());
                }

                if (AppSettings.AuditingDataEnabled)
                {
                    LogDataSave(overTimeRequest.OverTimeRequestId.GetValueOrDefault(), oldEntity);
                }
            }
            // The workflow hub is notified only for new requests; a successful edit does not
            // notify it.
            if (saved && isAdd) StartWorkFlowHub(RequestType.OverTimeRequest);
            return Json(new { success = saved, message = errorMessage });
        }


        /// <summary>
        /// Builds the audit entry on a separate thread so the response is not delayed. Request,
        /// user code and both connection strings are copied into locals first, so the thread does
        /// not read them from the controller after the action has returned. The new state is
        /// reloaded from the database; a null oldEntity marks an insert, otherwise an update.
        /// </summary>
        void LogDataSave(long overtimeRequestId, OverTimeSymphonyRequestModel oldEntity)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var setLogThread = new System.Threading.Thread((t) =>
            {
                OverTimeSymphonyRequestRepository repository = new OverTimeSymphonyRequestRepository(connectionString, CurrentLanguage);
                var overtimeRequest = repository.GetByIdForLogData(overtimeRequestId);
                var loggingModel = new LoggingModel();
                loggingModel.OldEntity = oldEntity;
                loggingModel.NewEntity = overtimeRequest;
                loggingModel.Remarks = oldEntity == null ? $"Inserting Overtime request for Employee {overtimeRequest.EmployeeId}" : $"Updating Overtime request for Employee {overtimeRequest.EmployeeId}";
                loggingModel.RemarksAr = oldEntity == null ? $"إضافة طلب وقت إضافي للموظف {overtimeRequest.EmployeeId}" : $"تعديل طلب وقت إضافي للموظف {overtimeRequest.EmployeeId}";
                loggingModel.AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update;
                LogAsync(request, userCode, SystemMenus.Overtime, new List<LoggingModel> { loggingModel }, connectionString,
                    loggingConnectionString);
            });
            // A background thread does not keep the process running once all foreground threads
            // have finished.
            setLogThread.IsBackground = true;
            setLogThread.Start();
        }

        /// <summary>
        /// Writes one request row and reports success through the bool, with a user-facing message
        /// in errorMessage on failure. Exceptions are logged and turned into the general error
        /// instead of propagating, so callers inside a transaction only check the return value.
        /// </summary>
        private bool SaveOverTimeRequest(OverTimeSymphonyRequestModel overTimeRequest, ref string errorMessage)
        {
            try
            {

                using (OverTimeSymphonyRequestRepository repository = new OverTimeSymphonyRequestRepository(ConnectionString, CurrentLanguage))
                {


                    // The save continues only when DuplicationEmployee returns true. A false
                    // result ends it with the same-day message for that employee, before any
                    // period field is set.
                    bool haveRequestSameDay = repository.DuplicationEmployee(overTimeRequest.EmployeeId.GetValueOrDefault(), overTimeRequest.RequestDate.Date);
                    if (!haveRequestSameDay)
                    {
                        errorMessage = string.Format(OverTimeRequestRes.EmployeeHasRequestSameDay, overTimeRequest.EmployeeId);
                        return false;
                    }
                    // PYear and Period come from the request date in the branch's calendar.
                    // Gregorian 2024-03-15 gives PYear 2024, Period 3. Hijri parses the stored
                    // string: for 1445/09/12 the year is the first four characters; the month runs
                    // from index 5 to the last slash at index 7, so Substring(5, 2) is 09 and
                    // Period is 9.
                    if (!AppBranchProperties.IsHijri)
                    {
                        overTimeRequest.PYear = (short)overTimeRequest.RequestDate.Year;
                        overTimeRequest.Period = (byte)overTimeRequest.RequestDate.Month;
                    }
                    else
                    {
                        overTimeRequest.PYear = Convert.ToInt16(overTimeRequest.RequestDateHijri.Substring(0, 4));
                        overTimeRequest.Period = Convert.ToByte(overTimeRequest.RequestDateHijri.Substring(5, overTimeRequest.RequestDateHijri.LastIndexOf("/") - 5));
                    }
                    // The time of day is dropped so the saved date matches date-only lookups.
                    overTimeRequest.RequestDate = overTimeRequest.RequestDate.Date;

                    if (overTimeRequest.OverTimeRequestId != null)
                    {
                        repository.Edit(overTimeRequest);
                    }
                    else
                    {
                        // Add returns the new key, which is stored on the model because
                        // signatures, the file folder, the email link and the audit all use
                        // OverTimeRequestId afterwards.
                        overTimeRequest.OverTimeRequestId = repository.Add(overTimeRequest);
                    }

                    // OperationResult is the repository's status for the last Edit or Add; zero or
                    // negative is treated as a failed save.
                    if (repository.OperationResult <= 0)
                    {
                        errorMessage = ValidationMessageRes.SaveFailed;
                        return false;
                    }

                    return true;

                }
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Overtime Request Error");
                errorMessage = ValidationMessageRes.GeneralError;
                return false;
            }
        }

        /// <summary>
        /// Returns the login name for a user id; here it only fills the inactive-user messages.
        /// </summary>
        private string GetUserName(int userId)
        {
            SecurityUserRepository securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            return securityUserRepository.GetById(userId).UserName;
        }


        /// <summary>
        /// Builds approval signature rows from the request's track and collects the people to email
        /// in lstMailAddresses. In an ordered track the lowest step's signer gets Turn 0 and later
        /// steps Turn 2; in an unordered track every step gets Turn 0. A missing signer fails the
        /// save unless the step is Skippable, and each skip shifts later step numbers down by one.
        /// </summary>
        private bool SaveRequestSignatures(OverTimeSymphonyRequestModel overTimeRequest, bool isAdd, ref string errorMessage, ref List<EmployeeModel> lstMailAddresses)
        {
            try
            {
                // When this flag is true, editing builds the full signature set again. When false,
                // an edit only re-resolves signers and fills the mail list, adding no rows.
                var deleteSignatureAndAddInRequestModified = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFDeleteSignatureAndAddInRequestModified").ConfigValue); //حذف التواقيع وإعادة حفظها عند التعديل

                var trackRepository = new TrackRepository(ConnectionString, CurrentLanguage);
                var track = trackRepository.GetById(overTimeRequest.TrackCode);

                var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);

                var employeeDelegationRepositry = new EmployeeDelegationRepositry(ConnectionString, CurrentLanguage);

                var requestSignatures = new List<OverTimeSymphonyRequestSignatureModel>();
                int skippedSteps = 0;
                // In an ordered track only the first step's signer is checked for delegation and
                // activity and put on the mail list. Later steps are examined only while rows are
                // being built.
                if (track.IsOrdered)
                {
                    // The first step is found by sorting on StepNumber, so steps need not be
                    // stored in order. An empty track makes First() throw, which the catch turns
                    // into the general error.
                    TrackDetailModel trackDetail = track.WF_TrackDetail.OrderBy(p => p.StepNumber).First();
                    EmployeeModel employee = employeeRepository.GetEmployeeByUserType(overTimeRequest.EmployeeId.GetValueOrDefault(), trackDetail.UserTypeId, trackDetail.UserId);
                    // Unlike later steps, the first step can never be skipped: no employee, or a
                    // user id of 0, stops the save.
                    if (employee == null || employee.UserId == 0)
                    {
                        errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetail.UserTypeName);
                        return false;
                    }

                    // A non-null delegate result is used in place of the signer, both for the
                    // signature and for the mail list; the lookup is keyed on the request's add
                    // date.
                    EmployeeModel delegatedEmployee = employeeDelegationRepositry.GetDelegatorId(overTimeRequest.RecordAddDate, employee.EmployeeCode, RequestType.OverTimeRequest, overTimeRequest.EmployeeId);
                    if (delegatedEmployee != null && delegatedEmployee.UserId == 0)
                    {
                        errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetail.UserTypeName);
                        return false;
                    }

                    // A delegate with user id 0 or an inactive delegate blocks the request instead
                    // of falling back to the original signer. The signer's own activity is checked
                    // after the delegate's.
                    if (delegatedEmployee != null && delegatedEmployee.Active == false)
                    {
                        errorMessage = string.Format(ValidationMessageRes.MsgUserDelegatorNotActive, GetUserName(delegatedEmployee.UserId.GetValueOrDefault()), trackDetail.UserTypeName);
                        return false;
                    }

                    if (employee.Active == false)
                    {
                        errorMessage = string.Format(ValidationMessageRes.MsgUserNotActive, GetUserName(employee.UserId.GetValueOrDefault()), trackDetail.UserTypeName);
                        return false;
                    }

                    lstMailAddresses.Add(delegatedEmployee ?? employee);

                    if (isAdd || deleteSignatureAndAddInRequestModified)
                    {
                       
                        // Falls back to the signer's UserId when there is no delegate or the
                        // delegate's UserId is null.
                        int? signatureUserId = delegatedEmployee?.UserId ?? employee.UserId;
                        requestSignatures.Add(new OverTimeSymphonyRequestSignatureModel
                        {
                            UserId = signatureUserId,
                            StepNumber = trackDetail.StepNumber,
                            Turn = 0,
                            Approved = 0,
                            OverTimeRequestId = overTimeRequest.OverTimeRequestId.GetValueOrDefault(),
                            UserTypeCode = trackDetail.UserTypeId
                        });

                        // Later steps are visited in the order the track holds them while
                        // skippedSteps grows. With steps 1,2,3,4 and step 2 skipped, step 3 is
                        // saved as 2 and step 4 as 3, keeping numbers contiguous.
                        foreach (TrackDetailModel trackDetailInner in track.WF_TrackDetail.Where(p => p.StepNumber > trackDetail.StepNumber))
                        {
                            // Later steps use the resolved user directly; delegation is looked up
                            // only for the first step of an ordered track.
                            EmployeeModel anotherUser = employeeRepository.GetEmployeeByUserType(overTimeRequest.EmployeeId.GetValueOrDefault(), trackDetailInner.UserTypeId, trackDetailInner.UserId);

                            // A later step with no employee or user id 0 is skipped when
                            // Skippable, otherwise the whole save fails. Inactive users get the
                            // same treatment just below.
                            if (anotherUser == null || anotherUser.UserId == 0)
                            {
                                if (trackDetailInner.Skippable)
                                {
                                    skippedSteps++;
                                    continue;
                                }
                                else
                                {
                                    errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetailInner.UserTypeName);
                                    return false;
                                }
                            }

                            if (anotherUser != null && anotherUser.Active == false)
                            {
                                if (trackDetailInner.Skippable)
                                {
                                    skippedSteps++;
                                    continue;
                                }
                                else
                                {
                                    errorMessage = string.Format(ValidationMessageRes.MsgUserNotActive, GetUserName(anotherUser.UserId.GetValueOrDefault()), trackDetailInner.UserTypeName);
                                    return false;
                                }
                            }
                            // With IgnoreDuplicateUser set, a user who already has a row in this
                            // request gets no second one; without it every step adds a row. A step
                            // dropped as a duplicate does not increase skippedSteps.
                            if (anotherUser != null && (!track.IgnoreDuplicateUser || !requestSignatures.Any(x => x.UserId == anotherUser.UserId)))
                            {
                                requestSignatures.Add(new OverTimeSymphonyRequestSignatureModel
                                {
                                    UserId = anotherUser.UserId,
                                    StepNumber = trackDetailInner.StepNumber - skippedSteps,
                                    Approved = 0,
                                    Turn = 2,
                                    OverTimeRequestId = overTimeRequest.OverTimeRequestId.GetValueOrDefault(),
                                    UserTypeCode = trackDetailInner.UserTypeId
                                });
                            }
                        }
                    }
                }
                else
                {
                    // Unordered tracks treat every step alike, in stored order. A skippable step
                    // with no signer, or whose delegate has user id 0, is skipped and renumbers
                    // the steps after it. Each resolved signer or delegate is mailed.
                    foreach (TrackDetailModel trackDetail in track.WF_TrackDetail)
                    {
                        EmployeeModel employee = employeeRepository.GetEmployeeByUserType(overTimeRequest.EmployeeId.GetValueOrDefault(), trackDetail.UserTypeId, trackDetail.UserId);
                        if (employee == null || employee.UserId == 0)
                        {
                            if (trackDetail.Skippable)
                            {
                                skippedSteps++;
                                continue;
                            }
                            else
                            {
                                errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetail.UserTypeName);
                                return false;
                            }
                        }
                        // Here a delegate with user id 0 counts like a missing signer and may be
                        // skipped, whereas in the ordered branch it always fails.
                        EmployeeModel delegatedEmployee = employeeDelegationRepositry.GetDelegatorId(overTimeRequest.RecordAddDate, employee.EmployeeCode, RequestType.OverTimeRequest, overTimeRequest.EmployeeId);
                        if (delegatedEmployee != null && delegatedEmployee.UserId == 0)
                        {
                            if (trackDetail.Skippable)
                            {
                                skippedSteps++;
                                continue;
                            }
                            else
                            {
                                errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetail.UserTypeName);
                                return false;
                            }
                        }

                        // Every resolved step is added to the mail list, so a track with more than
                        // one resolved step produces the All greeting in the email.
                        lstMailAddresses.Add(delegatedEmployee ?? employee);

                        if (isAdd || deleteSignatureAndAddInRequestModified)
                        {                           
                            int? signatureUserId = delegatedEmployee?.UserId ?? employee.UserId;
                            requestSignatures.Add(new OverTimeSymphonyRequestSignatureModel
                            {
                                UserId = signatureUserId,
                                StepNumber = trackDetail.StepNumber - skippedSteps,
                                Approved = 0,
                                Turn = 0,
                                OverTimeRequestId = overTimeRequest.OverTimeRequestId.GetValueOrDefault(),
                                UserTypeCode = trackDetail.UserTypeId
                            });
                        }
                    }
                }

                // Rows are inserted with one AddRange call, and success follows its
                // OperationResult. When no rows were built, as for an edit with the flag off,
                // nothing is written and true is returned.
                if (requestSignatures.Any())
                {
                    OverTimeSymphonyRequestSignatureRepository signatureRepository = new OverTimeSymphonyRequestSignatureRepository(ConnectionString, CurrentLanguage);
                    signatureRepository.AddRange(requestSignatures);

                    return signatureRepository.OperationResult > 0;
                }

                return true;
            }
            catch (Exception ex)
            {
                // On an exception the request's attachment folder is also removed, and the general
                // error is returned so the caller's scope is not completed.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Request Signatures Error");

                DeleteRequestFile(overTimeRequest.OverTimeRequestId);

                errorMessage = ValidationMessageRes.GeneralError;
                return false;
            }
        }

        /// <summary>
        /// Prepares the notification for a request. It picks the template by the creator's level,
        /// renders the body with the request fields and a link to the signature page, and may
        /// append the creator's name to the subject. The object returned is the one from
        /// GetEmailTemplate, with Body and Subject overwritten.
        /// </summary>
        private EmailTemplateModel GetEmailTemplateForRequest(OverTimeSymphonyRequestModel model, EmailTemplateCodes emailTemplateCodes, List<EmployeeModel> lstMailAddresses)
        {
            string link = CommonHelper.GetConfigParameter("RedirectLinkText").ConfigValue;

            // The link is absolute, using the current request's scheme. It carries the request id
            // as-is and the selected branch id through EncryptionManager.EncryptUrl. Its visible
            // text is the RedirectLinkText configuration value.
            string actualLink = "<a href='" +
                                Url.Action("Index", "OverTimeSymphonyRequestSignature", new { Area = "WorkFlow" },
                                    Request.Url.Scheme) +
                                "?requestId=" + model.OverTimeRequestId.GetValueOrDefault() + "&branchId=" +
                                EncryptionManager.EncryptUrl(CurrentUser.SelectedBranchId.ToString()) + "'>" + link + "</a>";

            EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // The creator is always the signed-in user's employee record, not the request's
            // EmployeeId. When it is null, names fall back to the user's own Name and Arabic_Name,
            // and the template level falls back to 0.
            EmployeeModel overTimeRequestCreatorEmployee = employeeRepository.GetEmployeeName(CurrentUser.EmployeeCode.GetValueOrDefault()); // معلومات منشئ الطلب

            EmailTemplateRepository emailTemplateRepository = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var emailTemplate = emailTemplateRepository.GetEmailTemplate((int)emailTemplateCodes, (overTimeRequestCreatorEmployee?.LevelCode).GetValueOrDefault(), null); // قالب الإيميل بناءاً على منشئ الطلب

            string recipientEmployeeNameAr = "";
            string recipientEmployeeNameEn = "";
            // More than one recipient gives the All greeting in both languages, exactly one gives
            // that person's names, and none gives empty strings.
            if (lstMailAddresses.Count > 1)
            {
                recipientEmployeeNameAr = "جميعاً";
                recipientEmployeeNameEn = "All";
            }
            else if (lstMailAddresses.Count == 1)
            {
                recipientEmployeeNameAr = lstMailAddresses[0].Arabic_Name;
                recipientEmployeeNameEn = lstMailAddresses[0].English_Name;
            }
            else
            {
                recipientEmployeeNameAr = string.Empty;
                recipientEmployeeNameEn = string.Empty;
            }

            OverTimeRequestFields fields = new OverTimeRequestFields
            {
                RequestDate = model.RequestDate.ToString("yyyy-MM-dd"),
                EventLocation = model.EventLocation,
                Comment = model.Comment,
                SignatoryName = overTimeRequestCreatorEmployee != null ? overTimeRequestCreatorEmployee.English_Name : CurrentUser.Name,
                SignatoryNameAr = overTimeRequestCreatorEmployee != null ? overTimeRequestCreatorEmployee.Arabic_Name : CurrentUser.Arabic_Name,
                ReceiverUserNameAr = recipientEmployeeNameAr,
                ReceiverUserNameEn = recipientEmployeeNameEn,
                SignatureLink = actualLink
            };

            // The body is rendered by RazorParse with the fields object as its model.
            emailTemplate.Body = emailTemplate.Body.RazorParse(fields);

            // A subject append code adds the creator's Arabic or English name after a space. Any
            // other code leaves appendName empty, so the subject only gains a trailing space.
            if (emailTemplate.SubjectAppendCode != null)
            {
                string appendName = string.Empty;
                switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode)
                {
                    case SubjectAppendItems.SignatoryNameAr:
                        appendName = overTimeRequestCreatorEmployee != null ? overTimeRequestCreatorEmployee.Arabic_Name : CurrentUser.Arabic_Name;
                        break;
                    case SubjectAppendItems.SignatoryNameEn:
                        appendName = overTimeRequestCreatorEmployee != null ? overTimeRequestCreatorEmployee.English_Name : CurrentUser.Name;
                        break;
                }

                emailTemplate.Subject = emailTemplate.Subject + " " + appendName;
            }

            return emailTemplate;
        }

        /// <summary>
        /// Copies the uploaded attachment from the user's temp archive folder into a folder named
        /// after the request id padded to seven digits; id 42 goes to 0000042. Does nothing when
        /// FileName is empty, and the request must already have its id.
        /// </summary>
        private void SaveRequestFile(OverTimeSymphonyRequestModel model)
        {
            if (!string.IsNullOrEmpty(model.FileName))
            {
                string destFilePath = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.WorkFlowFolder + "OverTimeSymphonyRequest/"), model.OverTimeRequestId.GetValueOrDefault().ToString("0000000"));
                string sourceFolderPath = Path.GetFullPath(Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName));
                string sourceFilePath = Path.GetFullPath(Path.Combine(sourceFolderPath, model.FileName));
                // The source path is normalized with GetFullPath first, so a FileName whose ..
                // segments resolve outside the user's temp folder is refused and the copy is
                // skipped without an error.
                if (!IsInsideFolder(sourceFolderPath, sourceFilePath))
                {
                    return;
                }
                AttachmentHelper.SaveRequestFile(destFilePath, sourceFilePath, model.FileName, true, false);
            }
        }
        private static bool IsInsideFolder(string folderPath, string filePath)
        {
            string basePath = folderPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return filePath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        [HttpPost]
        public ActionResult Delete(long id)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.DeleteOverTimeSymphonyRequest))
            {
                return View(UnAuthorized);
            }
            bool deleted = false;
            string resultMessage;
            try
            {
                var repository = new OverTimeSymphonyRequestRepository(ConnectionString, CurrentLanguage);
                var request = repository.GetDetailsById(id);
                // Deletion is refused once any approval exists or when another user created the
                // request. Unlike editing, the main type is not checked, so the creator can also
                // delete a cancellation request.
                if (request.HaveAnyApproval == true || request.RecordAddBy != CurrentUser.UserCode)
                {
                    return Json(new { success = false, message = WFCommonRes.MsgCantDeleteRequestHaveAction });

                }
                OverTimeSymphonyRequestModel oldEntity = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    // The full row is captured before deletion so the audit entry still has its
                    // values afterwards.
                    oldEntity = repository.GetByIdForLogData(id);
                }

                // Completion depends only on the repository's OperationResult, and the folder is
                // removed only after the row delete reports success.
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required))
                {
                    repository.Delete(id);
                    if (repository.OperationResult > 0)
                    {
                        DeleteRequestFile(id);
                        deleted = true;
                    }
                    if (deleted)
                    {
                        ts.Complete();
                    }
                }


                resultMessage = deleted ? ValidationMessageRes.DeleteSuccess : ValidationMessageRes.DeleteFailed;

                if (deleted && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity);
                }
            }
            catch (Exception constraintException)
            {
                // Any exception, including database constraint errors, returns the general error
                // with success false and skips the hub notification.
                deleted = false;
                resultMessage = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(constraintException.ToString(), LogInterface.LogCategory.Error, "Delete Overtime Request Error");
            }
            if (deleted) StartWorkFlowHub(RequestType.OverTimeRequest);
            return Json(new { success = deleted, message = resultMessage });
        }

        /// <summary>
        /// Removes the request's attachment folder with everything in it; a missing folder is
        /// ignored. A null id becomes 0, meaning folder 0000000.
        /// </summary>
        private void DeleteRequestFile(long? requestCode)
        {
            string folderPath = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.WorkFlowFolder + "/OverTimeSymphonyRequest/"), requestCode.GetValueOrDefault().ToString("0000000"));
            if (System.IO.Directory.Exists(folderPath))
            {
                System.IO.Directory.Delete(folderPath, true);
            }
        }

        /// <summary>
        /// Logs the removal on a background thread. When the deleted row was itself a cancellation
        /// (CancelRequestNumber set), a second entry records the original request's Closed changing
        /// from true to false.
        /// </summary>
        void LogDataDelete(OverTimeSymphonyRequestModel oldEntity)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var setLogThread = new System.Threading.Thread((t) =>
            {
                var sectionRemarks = $"Removing Overtime request for Employee {oldEntity.EmployeeId}";
                var sectionRemarksAr = $"حذف طلب وقت إضافي للموظف {oldEntity.EmployeeId}";
                var loggingModels = new List<LoggingModel>();
                loggingModels.Add(new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = sectionRemarks,
                    RemarksAr = sectionRemarksAr,
                    AuditType = AuditTypes.Remove
                });
                if (oldEntity.CancelRequestNumber != null)
                {
                    loggingModels.Add(new LoggingModel
                    {
                        OldEntity = new OverTimeSymphonyRequestModel { OverTimeRequestId = oldEntity.CancelRequestNumber, Closed = true },
                        Remarks = sectionRemarks,
                        RemarksAr = sectionRemarksAr,
                        AuditType = AuditTypes.Update,
                        NewEntity = new OverTimeSymphonyRequestModel { OverTimeRequestId = oldEntity.CancelRequestNumber, Closed = false }
                    });
                }
                LogAsync(request, userCode, SystemMenus.Overtime, loggingModels, connectionString,
                    loggingConnectionString);
            });
            setLogThread.IsBackground = true;
            setLogThread.Start();
        }


        [HttpPost]
        public ActionResult Cancel(long id)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.CancelOverTimeSymphonyRequest))
            {
                return View(UnAuthorized);
            }
            bool saved;
            var errorMessage = string.Empty;
            DateTime currentDate = GetClientDateTime(DateTime.UtcNow);
            try
            {
                var repository = new OverTimeSymphonyRequestRepository(ConnectionString, CurrentLanguage);

                // Cancelling leaves the original row as it is. It clones the stored row into a new
                // request of the cancel main type that points back through CancelRequestNumber,
                // with a fresh add date and creator, zeroed approvals and no attachment. Clearing
                // OverTimeRequestId lets CancelOverTime insert it and return the new id.
                var request = repository.GetById(id);
                request.OverTimeRequestId = null;
                request.MainType = (byte)RequestModifyType.CancelOverTime;
                request.Closed = false;
                request.CancelRequestNumber = id;
                request.RecordAddDate = currentDate;
                request.AddDateHijri = DateUtilities.ConvertDateToHijri(currentDate, (byte)DateTypes.Hijri);
                request.RecordAddBy = CurrentUser.UserCode;
                request.DepartmentApproval = 0;
                request.HRApproval = 0;
                request.FileName = null;
                List<EmployeeModel> lstMailAddresses = new List<EmployeeModel>();

                using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required))
                {
                    request.OverTimeRequestId = repository.CancelOverTime(request);
                    if (repository.OperationResult > 0)
                    {
                        // Signers are resolved as for a new request (isAdd true), starting from
                        // the current user's employee code.
                        request.EmployeeId = CurrentUser.EmployeeCode ?? 0;
                        saved = SaveRequestSignatures(request, true, ref errorMessage, ref lstMailAddresses);
                    }
                    else
                    {
                        saved = false;
                        // A zero or negative OperationResult from CancelOverTime fails with the
                        // cancel-specific message.
                        errorMessage = OverTimeRequestRes.CancelOverTimeFailed;
                    }

                    if (saved)
                    {
                        ts.Complete();
                    }
                }

                // The email reuses the recipients collected while building signatures. Unlike
                // Save, it is sent without reading the request type's notification setting.
                if (saved)
                {
                    errorMessage = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;

                    //إرسال إيميل

                    EmailTemplateModel emailTemplate = GetEmailTemplateForRequest(request, EmailTemplateCodes.CancelOverTimeRequest, lstMailAddresses);

                    SendMailWithEmbeddedImagesAsync(RequestType.OverTimeRequest, request.TrackCode, lstMailAddresses, null, null, emailTemplate.Subject, emailTemplate.Body, request.OverTimeRequestId.GetValueOrDefault());


                    if (AppSettings.AuditingDataEnabled)
                    {
                        // The audit receives both ids: the original request (id) and the new
                        // cancellation request.
                        LogDataCancel(id, request.OverTimeRequestId.GetValueOrDefault());
                    }
                }

            }
            catch (Exception ex)
            {
                saved = false;
                errorMessage = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Cancel Overtime Request Error");
            }
            if (saved) StartWorkFlowHub(RequestType.OverTimeRequest);
            return Json(new { success = saved, message = errorMessage });
        }

        /// <summary>
        /// Writes two entries: the original request shown going from Closed false to true, and an
        /// insert of the new cancellation request read back by its id.
        /// </summary>
        void LogDataCancel(long overtimeRequestId, long overtimeRequestIdCancelled)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var setLogThread = new System.Threading.Thread((t) =>
            {
                OverTimeSymphonyRequestRepository repository = new OverTimeSymphonyRequestRepository(connectionString, CurrentLanguage);
                var overtimeRequest = repository.GetByIdForLogData(overtimeRequestIdCancelled);
                var overtimeRemarks = $"Cancelling Overtime request for Employee {overtimeRequest.EmployeeId}";
                var overtimeRemarksAr = $"إلغاء طلب وقت إضافي للموظف {overtimeRequest.EmployeeId}";
                var loggingModels = new List<LoggingModel>();
                loggingModels.Add(new LoggingModel
                {
                    OldEntity = new OverTimeSymphonyRequestModel { OverTimeRequestId = overtimeRequestId, Closed = false },
                    Remarks = overtimeRemarks,
                    RemarksAr = overtimeRemarksAr,
                    AuditType = AuditTypes.Update,
                    NewEntity = new OverTimeSymphonyRequestModel { OverTimeRequestId = overtimeRequestId, Closed = true }
                });
                loggingModels.Add(new LoggingModel
                {
                    Remarks = overtimeRemarks,
                    RemarksAr = overtimeRemarksAr,
                    AuditType = AuditTypes.Insert,
                    NewEntity = overtimeRequest
                });
                LogAsync(request, userCode, SystemMenus.Overtime, loggingModels, connectionString,
                    loggingConnectionString);
            });
            setLogThread.IsBackground = true;
            setLogThread.Start();
        }


        /// <summary>
        /// Prepares the multi-employee entry form with default header values. ViewBag lists cover
        /// employees visible to the user (by sections, employees and locations), request types,
        /// genders, the user's sections, positions and overtime types whose IsClose is false.
        /// </summary>
        public ActionResult Add()
        {
            WorkFlowPrivileges workFlowPrivileges = WorkFlowPrivileges.AddOverTimeSymphonyRequest;

            if (!CheckAuthorization((int)workFlowPrivileges))//Overtime save
            {
                return View(UnAuthorized);
            }
            DateTime currentDate = GetClientDateTime(DateTime.UtcNow);
            OverTimeRequestAddingModel model = new OverTimeRequestAddingModel();

            model.MainType = (byte)0;
            model.DepartmentApproval = (byte)0;
            model.HRApproval = (byte)0;
            model.RecordAddBy = CurrentUser.UserCode;
            model.RecordAddDate = currentDate;
            model.AddDateHijri = DateUtilities.ConvertDateToHijri(currentDate, (byte)DateTypes.Hijri);
            var employeeSearch = new EmployeeSearch(true)
            {
                SectionCode = CurrentUser.UserSections,
                EmpCode = CurrentUser.EmployeeCode,
                UserEmployees = CurrentUser.UserEmployees,
                LocationCode = CurrentUser.LocationCode,
                SrchUserLocations = CurrentUser.UserLocations.Select(x => x.LocationCode).ToList()
            };
            var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            
            ViewBag.Employees = employeeRepository.GetEmployees(employeeSearch, CurrentCountry);
            
            ViewBag.RequestEmployeeTypes = ERPWeb.Helper.CommonHelper.GetEmployeeOverTimeRequestType();
            ViewBag.GenderType = ERPWeb.Helper.CommonHelper.GetGender();
            
            var sectionRepository = new SecurityUserSectionRepository(ConnectionString, CurrentLanguage);
            
            ViewBag.Sections = sectionRepository.GetSectionsByUser(CurrentUser.UserCode,CurrentUser.LocationCode);
            
            var positionRepositry = new PositionRepository(ConnectionString, CurrentLanguage);
            ViewBag.Positions = positionRepositry.GetAll();
            
            var overtimeTypeRepositry = new OvertimeTypeRepository(ConnectionString, CurrentLanguage);
            ViewBag.OvertimeTypes = overtimeTypeRepositry.GetAll().Where(x => x.IsClose == false).ToList();

            var employeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);

            // The track comes from the current employee; a user without an employee code is looked
            // up as employee 0, and a missing TrackId gives 0.
            var employeeTrack = employeeTrackRepository.GetEmployeeTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), 3, false);
            model.TrackCode = employeeTrack.TrackId ?? 0;

            return IsAjaxRequest() ? PartialView(model) : View(model);
        }

        /// <summary>
        /// Returns the fields the form fills in once an employee is chosen. Without the privilege
        /// the response is only success false, with no data. Sex true maps to Male, false or null
        /// to Female. The hourly rate uses the same formula as the GET Save.
        /// </summary>
        public JsonResult GetEmployeeInfo(int employeeCode)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.RequestOverTimeSymphonyRequest))
            {
                return Json(new { success = false }, JsonRequestBehavior.AllowGet);
            }
            EmployeeRepository employeeRepositry = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var empInformation = employeeRepositry.GetEmployeeInfo(employeeCode);
            var monthelyWorkingDays = Convert.ToInt32(CommonHelper.GetConfigParameter("WFMonthelyWorkingDays").ConfigValue);
            var dailyWorkingHours = Convert.ToInt32(CommonHelper.GetConfigParameter("WFDailyWorkingHours").ConfigValue);
            double gorssSalary = employeeRepositry.GetEmployeeBasicSalary(employeeCode);
            double perHourSalary = gorssSalary / monthelyWorkingDays / dailyWorkingHours;
            int genderCode = empInformation.Sex == true ? (int)EmployeeGender.Male : (int)EmployeeGender.Female;
            return Json(new { section = empInformation.SectionCode, perHour = perHourSalary, position = empInformation.PositionCode, gender = genderCode }, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ValidateOvertimeRequestEmployees(OverTimeRequestAddingModel overTimeRequest)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.RequestOverTimeSymphonyRequest))//Overtime save
            {
                return View(UnAuthorized);
            }

            if (!ModelState.IsValid)
            {
                return Json(new { success = false, message = GetModelError() });
            }

            using (OverTimeSymphonyRequestRepository repository = new OverTimeSymphonyRequestRepository(ConnectionString, CurrentLanguage))
            {
                var overTimeCountPerDay = Convert.ToInt32(CommonHelper.GetConfigParameter("WFOverTimeCountPerDay").ConfigValue);
                // Each employee line is checked in turn, and the first conflict ends the loop with
                // its message. Success means no line conflicted, which includes an empty list.
                foreach (var OvertimeRequestEmployee in overTimeRequest.OvertimeRequestEmployees)
                {
                    byte duplicateResult = repository.CheckDuplicateOvertimeRequestEmployee(OvertimeRequestEmployee, overTimeCountPerDay);
                    if (duplicateResult == 1)
                    {
                        return Json(new { success = false, message = OverTimeRequestRes.MsgEmployeeHaveOverlappedRequestsTime });
                    }
                    if (duplicateResult == 2)
                    {
                        return Json(new { success = false, message = OverTimeRequestRes.MsgEmployeeHaveOverlappedRequests });
                    }
                }
                return Json(new { success = true });
            }
        }

        /// <summary>
        /// Saves one request per employee line, all in one transaction, so a single failed line
        /// leaves none committed. Every line copies the header fields and shares the unit number
        /// read once before the loop, which groups them as one submission.
        /// </summary>
        [HttpPost]
        public ActionResult Add(OverTimeRequestAddingModel overtimeRequest)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.RequestOverTimeSymphonyRequest))//Overtime save
            {
                return View(UnAuthorized);
            }

            bool saved = false;
            string errorMessage = string.Empty;
            List<long> overtimeRequestIdz = new List<long>();
            OverTimeSymphonyRequestModel overTimeRequest = new OverTimeSymphonyRequestModel();
            List<EmployeeModel> lstMailAddresses = new List<EmployeeModel>();
            using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required))
            {
                var repository = new OverTimeSymphonyRequestRepository(ConnectionString, CurrentLanguage);

                var unitnumberMaxCount = repository.GetMaxUnutNumber();

                foreach (var TimeRequest in overtimeRequest.OvertimeRequestEmployees)
                {
                    overTimeRequest = new OverTimeSymphonyRequestModel()
                    {
                        HRApproval = overtimeRequest.HRApproval,
                        MainType = overtimeRequest.MainType,
                        DepartmentApproval = overtimeRequest.DepartmentApproval,
                        EventLocation = overtimeRequest.EventLocation,
                        EventName = overtimeRequest.EventName,
                        SectionCodeRequest = overtimeRequest.SectionCodeRequest,
                        RequestReason = overtimeRequest.RequestReason,
                        EventTypeCode = overtimeRequest.EventTypeCode,
                        AddDateHijri = overtimeRequest.AddDateHijri,
                        ExpectedRevenue = overtimeRequest.ExpectedRevenue,
                        FileName = overtimeRequest.FileName,
                        GuestCount = overtimeRequest.GuestCount,
                        RecordAddBy = overtimeRequest.RecordAddBy,
                        RecordAddDate = overtimeRequest.RecordAddDate,
                        RequiredHours = overtimeRequest.RequiredHours,
                        RequiredStaffCount = overtimeRequest.RequiredStaffCount,
                        TrackCode = overtimeRequest.TrackCode,

                        SectionCode = TimeRequest.SectionCode,
                        TimeFrom = TimeRequest.TimeFrom,
                        Cost = TimeRequest.Cost,
                        RequestDate = TimeRequest.RequestDate,
                        RequestDateHijri = DateUtilities.ConvertDateToHijri(TimeRequest.RequestDate, (byte)DateTypes.Hijri),
                        IsNextDay = TimeRequest.IsNextDay,
                        HoursCount = TimeRequest.HoursCount,
                        HoursCountAfterFactor = TimeRequest.HoursCountAfterFactor,
                        MinutesCount = TimeRequest.MinutesCount,
                        MinutesCountAfterFactor = TimeRequest.MinutesCountAfterFactor,
                        OvertimeTypeCode = TimeRequest.OvertimeTypeCode,
                        TimeTo = TimeRequest.TimeTo,
                        RequesStatus = (byte)RequestStatusTypes.NotConfirmed,
                        RequestTypeCode = TimeRequest.RequestTypeCode,
                        PositionCode = TimeRequest.PositionCode,
                        UnitNumber = unitnumberMaxCount
                    };
                    // Mobilization lines store a gender instead of an employee; normal lines store
                    // the employee code parsed from EmployeeCodeStr. An empty string gives 0,
                    // while a non-numeric one makes Convert throw outside any try block.
                    if (TimeRequest.RequestTypeCode == (byte)OverTimeType.Mobilization)
                        overTimeRequest.GenderCode = Convert.ToInt16(string.IsNullOrEmpty(TimeRequest.GenderCode) == true ? 0 : Convert.ToInt16(TimeRequest.GenderCode));
                    else if (TimeRequest.RequestTypeCode == (byte)OverTimeType.Normal)
                        overTimeRequest.EmployeeId = Convert.ToInt32(string.IsNullOrEmpty(TimeRequest.EmployeeCodeStr) == true ? 0 : Convert.ToInt32(TimeRequest.EmployeeCodeStr));


                    // After each row is saved, EmployeeId is set to the current user's employee
                    // code so signatures are resolved from the requester, as in Save.
                    saved = SaveOverTimeRequest(overTimeRequest, ref errorMessage);
                    overTimeRequest.EmployeeId = CurrentUser.EmployeeCode ?? 0;
                    if (saved)
                    {
                        saved = SaveRequestSignatures(overTimeRequest, true, ref errorMessage, ref lstMailAddresses);
                    }

                    if (saved)
                    {
                        SaveRequestFile(overTimeRequest);
                    }

                    // The first failing line stops the loop. errorMessage keeps that line's
                    // message and the scope is left uncommitted.
                    if (!saved)
                    {
                        break;
                    }
                }
                if (saved)
                {
                    ts.Complete();
                }
            }

            // Only the last request built in the loop is used for the email and added to
            // overtimeRequestIdz. lstMailAddresses holds signers collected across all lines, so
            // with several lines the greeting is All.
            if (saved)
            {
                EmailTemplateModel emailTemplate = GetEmailTemplateForRequest(overTimeRequest, EmailTemplateCodes.SubmitOvertimeWithLoveForAllSymphony, lstMailAddresses);
                SendMailWithEmbeddedImagesAsync(RequestType.OverTimeRequest, overTimeRequest.TrackCode, lstMailAddresses, null, null, emailTemplate.Subject, emailTemplate.Body, overTimeRequest.OverTimeRequestId.GetValueOrDefault());
                overtimeRequestIdz.Add(overTimeRequest.OverTimeRequestId.GetValueOrDefault());
            }

            // The helpers set errorMessage only on failure, so an empty message means success or
            // an empty line list. In the empty case the loop never runs, saved stays false and the
            // general error is returned.
            if (string.IsNullOrEmpty(errorMessage))
            {
                errorMessage = saved ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.GeneralError;
            }

            if (saved && AppSettings.AuditingDataEnabled)
            {
                LogDataAdd(overtimeRequestIdz);
            }
            return Json(new { success = saved, message = errorMessage });
        }

        /// <summary>
        /// Builds one insert entry per id, each reloaded from the database on the background
        /// thread, and sends them in a single LogAsync call.
        /// </summary>
        void LogDataAdd(List<long> overtimeRequestIdz)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var setLogThread = new System.Threading.Thread((t) =>
            {
                var loggingModels = new List<LoggingModel>();
                var userRemarks = "Inserting Overtime request";
                var userRemarksAr = "إضافة طلب وقت إضافي";
                OverTimeSymphonyRequestRepository repository = new OverTimeSymphonyRequestRepository(connectionString, CurrentLanguage);
                foreach (var overtime in overtimeRequestIdz)
                {
                    var employee = repository.GetByIdForLogData(overtime);
                    loggingModels.Add(new LoggingModel
                    {
                        NewEntity = employee,
                        Remarks = userRemarks,
                        RemarksAr = userRemarksAr,
                        AuditType = AuditTypes.Insert
                    });
                }
                LogAsync(request, userCode, SystemMenus.Overtime, loggingModels, connectionString,
                    loggingConnectionString);
            });
            setLogThread.IsBackground = true;
            setLogThread.Start();
        }

        public ActionResult GetSectionBudgetDetails(string sectionCode)
        {
            BudgetRepository budgetRepository = new BudgetRepository(ConnectionString, CurrentLanguage);
            var sectionBudget = budgetRepository.GetBudgetBySection(sectionCode);
            var SectionActual = budgetRepository.GetActualBySection(sectionCode);
            return Json(new { sectionBudget = sectionBudget, SectionActual = SectionActual }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Picks the overtime type for an employee on a date in priority order. A scheduled day off
        /// or a change-day-off record for that date gives DayOf; otherwise an office holiday gives
        /// OfficeHoliday; otherwise Normal. Null inputs become employee 0 and the default DateTime.
        /// </summary>
        public JsonResult GetOvertimeType(int? employeeCode, DateTime? overtimeDate)
        {
            OvertimeTypeModel overtimeType;
            OvertimeTypeRepository overTimeTypeRepositry = new OvertimeTypeRepository(ConnectionString, CurrentLanguage);
            EmployeeRepository employeeRepositry = new EmployeeRepository(ConnectionString, CurrentLanguage);
            ChangeDayoffRequestRepository changeDayoffRepository = new ChangeDayoffRequestRepository(ConnectionString, CurrentLanguage);
            bool haveChangeDayOff = changeDayoffRepository.CheckEmployeeChangeDayOff(employeeCode.GetValueOrDefault(), overtimeDate.GetValueOrDefault().Date);
            if (employeeRepositry.CheckDayOffByTimeSchedule(employeeCode.GetValueOrDefault(), overtimeDate.GetValueOrDefault()) || haveChangeDayOff == true)
            {
                overtimeType = overTimeTypeRepositry.GetById((int)OverTimeTypes.DayOf);
            }
            else if (employeeRepositry.CheckHoliday(overtimeDate.GetValueOrDefault()))
            {
                overtimeType = overTimeTypeRepositry.GetById((int)OverTimeTypes.OfficeHoliday);
            }
            else
            {
                overtimeType = overTimeTypeRepositry.GetById((int)OverTimeTypes.Normal);
            }
            return Json(new { data = overtimeType }, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetOvertimeTypeByCode(int overtimeTypeCode)
        {
            OvertimeTypeRepository overtimeTypeRepository = new OvertimeTypeRepository(ConnectionString, CurrentLanguage);
            var overtimeType = overtimeTypeRepository.GetById(overtimeTypeCode);
            return Json(new { data = overtimeType }, JsonRequestBehavior.AllowGet);
        }
        public JsonResult GetFactor(int? overTypeCode)
        {
            OvertimeTypeRepository overtimeTypeRepository = new OvertimeTypeRepository(ConnectionString, CurrentLanguage);
            var overtimeType = overtimeTypeRepository.GetById(overTypeCode.GetValueOrDefault());

            // Returns only the factor value as JSON; a null code is looked up as 0.
            return Json(overtimeType.Factor, JsonRequestBehavior.AllowGet);
        }

        #endregion
    }
}
