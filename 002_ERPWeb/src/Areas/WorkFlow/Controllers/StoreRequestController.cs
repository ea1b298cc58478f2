/*
 * Serves the store-request workflow screens. It lists, creates, edits, deletes, cancels and closes
 * store requests, and it receives the store transactions raised against them. Request records are
 * read and written through StoreTransactionRequestsRepository against ConnectionString. Items,
 * units, stores and store transactions come from IApiWorkFlowService instead. The item lines being
 * edited are kept between calls in a TempData dictionary keyed by item code: the grid actions add
 * to it, remove from it and read it, and the save actions check quantities against it. That
 * dictionary is cleared by the list read and re-seeded by the edit and details pages. Successful
 * writes can send notification mail, refresh the workflow hub and write audit entries on
 * background threads.
 */
using AutoMapper;
using BLL.Base;
using BLL.Common;
using BLL.Personal;
using BLL.WorkFlow;
using Kendo.Mvc;
using Kendo.Mvc.UI;
using Microsoft.AspNet.SignalR.Hubs;
using Models.Base;
using Models.Common;
using Models.ERP.INV;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using Models.Base.Resources;
using Models.ERP.Resources.INV;
using Kendo.Mvc.Extensions;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Mvc;
using ERPWeb.Helper;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ERPWeb.Helper;
using Models.ERP.INV;
using Kendo.Mvc.UI;
using SST.Integration.Dto;
using Unity.Interception.Utilities;
using Models.WorkFlow.Resources;
using System.Linq;
using ERPWeb.Helper;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    /// <summary>
    /// Every action that changes a request repeats its own rules before writing. Those rules are
    /// the privilege check, the creator and approval checks, and the check that the track has store
    /// users. The view or the other overload is never trusted to have done them.
    /// </summary>
    public class StoreRequestController : WorkFlowBaseController
    {
        /// <summary>
        /// This one service instance is used for every integration call in the controller. Its
        /// integration manager gets its header data once, in the constructor, so every call made by
        /// this controller carries the store-request type.
        /// </summary>
        private readonly IApiWorkFlowService _apiWorkFlowService;

        /// <summary>
        /// Holds the item lines of the request being edited, keyed by ItemCode, so an item can
        /// appear only once. Adding the same item again merges into its existing line. The getter
        /// uses Peek, so reading does not mark the entry for removal at the end of the request and
        /// the list survives several grid calls.
        /// </summary>
        private Dictionary<int, StoreTransactionRequestsDetailsModel> StoreRequestDetailsList
        {
            get
            {
                // When nothing is stored, a fresh empty dictionary is returned but not saved.
                // Anything added to that fresh instance is lost unless the caller assigns it back
                // through the setter.
                return (Dictionary<int, StoreTransactionRequestsDetailsModel>)TempData.Peek("StoreRequestDetailsList") ?? new Dictionary<int, StoreTransactionRequestsDetailsModel>();
            }
            set
            {
                // Assigning null, as the read and edit actions do, drops the lines of any request
                // edited earlier. After that, the getter hands back an empty dictionary.
                TempData["StoreRequestDetailsList"] = value;
            }
        }
        /// <summary>
        /// Every repository call, search, mail, hub refresh and signature link in this controller
        /// uses this request type. The controller therefore handles store requests only.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.StoreRequest;
        private const int RequestTypeInt = (int)RequestTypeEnum;
        public StoreRequestController(IApiWorkFlowService apiWorkFlowService)
        {
            _apiWorkFlowService = apiWorkFlowService;
            // Sets the header once per controller instance. All later calls through
            // _apiWorkFlowService in this controller carry it.
            _apiWorkFlowService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        [Audit]
        public async Task<ActionResult> Index()
        {
            // The print repository data and the store list are loaded before the privilege check.
            // They are loaded even when the user ends up on the unauthorized view.
            RequestTypeRepository repository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            ViewBag.RequestTypeRepoPrint = repository.GetRequestTypeRepoPrint(RequestTypeInt);
            var response = await _apiWorkFlowService.GetStore();
            // A null response from the store service ends the page with the failure view. A
            // non-null response whose Response list is null still renders, just with an empty
            // store list.
            if (response == null)
                return View(ApiResponseFailure);

            List<StoreModel> lstResult = [];
            // Only stores with a non-zero ParentId are offered. Each one is labelled with its
            // parent's name first. For example, parent store 1 "Main" and child "Cold" with
            // ParentId 1 give "Main - Cold". If no store matches the ParentId, FirstOrDefault
            // yields null, C# treats it as empty in the concatenation, and the label becomes " -
            // Cold".
            if (response.Response != null)
                lstResult = response.Response.Where(p => p.ParentId != 0)
                    .Select(store => new StoreModel
                    {
                        StoreCode = store.StoreCode,
                        Name = response.Response.Where(x => x.StoreCode == store.ParentId).Select(x => x.Name).FirstOrDefault()
                                                                                    + " - " + store.Name,
                        Arabic_Name = response.Response.Where(x => x.StoreCode == store.ParentId).Select(x => x.Arabic_Name).FirstOrDefault()
                                                                                    + " - " + store.Arabic_Name
                    }).ToList();
            ViewBag.StoreReqest = lstResult;

            return CommonHelper.CheckAuthorization((int)WorkFlowPrivileges.StoreRequestSearch) ? View() : View(UnAuthorized);
        }

        public async Task<ActionResult> StoreRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The search is narrowed on the server side to the current user, to this request type,
            // and to MainType 0 when none was posted. The client can only choose the remaining
            // filters.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchMainType = searchModel.SrchMainType ?? 0;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            // Loading the request list clears any item lines left in TempData. This keeps a later
            // Save from starting with lines that belong to a different request.
            StoreRequestDetailsList = null;
            var storeIdzForUser = await _apiWorkFlowService.GetStoreIdz(CurrentUser.UserCode);
            // The repository search is limited to the store codes that the integration reports for
            // the current user.
            searchModel.SrchStoreIdz = storeIdzForUser.Response;

            StoreTransactionRequestsRepository repository = new StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);
            var responseStore = await _apiWorkFlowService.GetStore();

            var result = repository.GetAll(searchModel);
            // The Kendo grid request is turned into the repository's paging form above. The paged
            // result is turned back into a DataSourceResult here, so that sorting and paging are
            // done by the repository.
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Enriches the given detail lines with localized item and unit names and then stores them
        /// as the TempData working set. The lines are changed in place, so the model that holds
        /// them also sees the new names.
        /// </summary>
        private async Task FillStoreRequestDetailsList(List<StoreTransactionRequestsDetailsModel> list)
        {
            StoreRequestDetailsList = null;
            foreach (var item in list)
            {
                // The back-reference from each detail to its parent is cleared. Only the line
                // itself is kept in the stored dictionary.
                item.WF_StoreTransactionRequests = null;
                // Makes two integration calls per line, one after the other. A request with ten
                // lines therefore makes twenty round trips before the page can render.
                var responseItemCard = await _apiWorkFlowService.GetItemCard(item.ItemCode);
                var itemCard = responseItemCard.Response;
                // A line with no unit code asks for unit 0, because GetValueOrDefault turns the
                // missing code into 0.
                var responseUnit = await _apiWorkFlowService.GetItemUnit(item.ItemUnitCode.GetValueOrDefault());
                var itemUnit = responseUnit.Response;

                // Arabic names are used only when CurrentLanguage is Arabic. Every other language
                // gets the English Name fields.
                item.ItemName = CurrentLanguage == Languages.Arabic ? itemCard.Arabic_Name : itemCard.Name;
                item.UnitName = CurrentLanguage == Languages.Arabic ? itemUnit.Arabic_Name : itemUnit.Name;
            }
            // The key is taken from ItemCode. ToDictionary throws ArgumentException if two lines
            // share an item code, so a stored request is expected to hold each item once.
            StoreRequestDetailsList = list.ToDictionary(p => p.ItemCode, p => p);
        }

        /// <summary>
        /// Returns the add/edit form. With an id, it loads the request, seeds the TempData lines
        /// and stamps the modification fields. Without an id, it builds a blank request and looks
        /// up the track that the request will follow.
        /// </summary>
        public async Task<ActionResult> Save(int? id)
        {
            StoreRequestDetailsList = null;
            WorkFlowPrivileges privilegeCode = id.HasValue ? WorkFlowPrivileges.StoreRequestEdit :
                                               WorkFlowPrivileges.StoreRequestAdd;

            // The privilege depends on the mode. Opening an existing request needs
            // StoreRequestEdit, and opening a blank one needs StoreRequestAdd.
            if (!CommonHelper.CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);
            StoreTransactionRequestsRepository repository = new StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);
            // All audit timestamps are taken from the client's local time, not from UTC. The Hijri
            // copies are derived from that same value, so both calendars agree.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

            MasterRequestsModel model;
            if (id.HasValue)
            {
                model = repository.GetById(id.Value);
                // The stored lines are loaded into TempData before the form renders. This lets the
                // details grid and the later POST work on the saved items.
                await FillStoreRequestDetailsList(model.WF_StoreTransactionRequests.WF_StoreTransactionRequestsDetails);

                model.ModifiedBy = CurrentUser.UserCode;
                model.ModificationDate = clientDateTime;
                model.ModificationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);

                var request = repository.GetDetails(id.Value);
                // A request is read-only when any approval exists, when it has a non-zero
                // MainType, or when someone other than the creator opens it. The flag only drives
                // the view. The POST action checks the same three conditions again before it
                // saves.
                if (request.HaveAnyApproval || request.MainType > 0 || request.CreatedBy != CurrentUser.UserCode)
                {
                    model.CantEdit = true;
                }
            }
            else
            {
                model = new MasterRequestsModel
                {
                    MainType = 0,
                    DepartmentApproval = 0,
                    CreatedBy = CurrentUser.UserCode,
                    CreationDate = clientDateTime,
                    CreationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime),
                    RequestDate = clientDateTime,
                    RequestDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime)
                };

                // A user with no employee code gets the blank form without a track. The user-track
                // lookup below is skipped even when tracks are configured per user.
                if (!CurrentUser.EmployeeCode.HasValue)
                    return PartialView(model);

                // The config value "StoreRequestTrackByUser" decides whether the track comes from
                // the user or from the employee. Convert.ToBoolean accepts "True" or "False" in
                // any letter case and throws FormatException for any other text.
                var storeRequestTrackByUser = Convert.ToBoolean(CommonHelper.GetConfigParameter("StoreRequestTrackByUser").ConfigValue);
                EmployeeTrackRepository employeeTrackRepo = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
                EmployeeTrackModel employeeTrack = storeRequestTrackByUser ?
                    employeeTrackRepo.GetUserTrack(CurrentUser.UserCode, RequestTypeInt) :
                    employeeTrackRepo.GetEmployeeTrack(CurrentUser.EmployeeCode.Value, RequestTypeInt);
                model.TrackName = employeeTrack.TrackName;
                // A track record with no TrackId leaves TrackCode at 0.
                model.TrackCode = employeeTrack.TrackId.GetValueOrDefault();
            }

            return PartialView(model);
        }
        [HttpPost]
        public async Task<ActionResult> Save(MasterRequestsModel model)
        {
            // Saving a request, whether new or edited, is gated by StoreRequestSignatureApproval,
            // not by the Add or Edit privilege used to open the form.
            if (!CommonHelper.CheckAuthorization((int)WorkFlowPrivileges.StoreRequestSignatureApproval))
                return View(UnAuthorized);


            // Repeats the read-only rule from the GET action on the server side. A form opened
            // before an approval arrived cannot overwrite the request afterwards.
            if (model.MasterRequestCode.HasValue)
            {
                StoreTransactionRequestsRepository repository = new StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);
                var request = repository.GetDetails(model.MasterRequestCode.Value);
                if (request.HaveAnyApproval || request.MainType > 0 || request.CreatedBy != CurrentUser.UserCode)
                {
                    return Json(new StoreRequestResult<bool>(false, WFCommonRes.MsgCantEditRequestHaveAction));
                }
            }

            // The repository receives this flag on the model. It tells the repository whether the
            // user holds AddRequestWithoutWorkflow.
            model.ProvideWorkflowAtAnyTime = CheckAuthorization((int)WorkFlowPrivileges.AddRequestWithoutWorkflow);

            if (!ModelState.IsValid)
                return Json(new StoreRequestResult<bool>(false, GetModelError()));

            // Quantities are checked on the TempData lines, not on the lines in the posted model.
            // A zero or negative quantity on any line rejects the whole save.
            if (StoreRequestDetailsList.Select(p => p.Value).Any(p => p.Quantity <= 0))
                return Json(new StoreRequestResult<bool>(false, PurchasesRequestRes.MsgNotAllowedToAddItemsWithMinusQuantity));

            string message = string.Empty;
            List<EmployeeModel> toMailingList = [];
            bool isAdd = !model.MasterRequestCode.HasValue;
            MasterRequestsModel oldEntity = null;
            // The old state is read before the save, and only for edits with auditing on. It is
            // later compared with the re-read new state in LogDataSave.
            if (!isAdd && AppSettings.AuditingDataEnabled)
            {
                StoreTransactionRequestsRepository repository = new StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);
                oldEntity = repository.GetById(model.MasterRequestCode.Value);
            }

            if (!isAdd)
                model.WF_StoreTransactionRequests.WF_StoreTransactionRequestsDetails.ForEach(p => p.MasterRequestCode = model.MasterRequestCode.Value);

            TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
            TrackModel track = trackRepo.GetById(model.TrackCode);
            // The track decides whether store users must sign. If any step in the track has the
            // StoreKeeper user type, the source store must have users assigned.
            var haveStoreKeeper = track.WF_TrackDetail.Any(p => p.UserTypeId == (int)UserType.StoreKeeper);

            var userIdz = new List<int>();
            if (haveStoreKeeper)
            {
                var storeIdzForUser = await _apiWorkFlowService.GetStoreUserIdz(model.WF_StoreTransactionRequests.FromStoreCode.GetValueOrDefault());
                // A store-keeper track whose source store has no users is rejected before anything
                // is written. Without this check, the request would have a signing step with
                // nobody who could sign it.
                if (storeIdzForUser.Response.Count == 0)
                {
                    return Json(new StoreRequestResult<bool>(false, PurchasesRequestRes.FromStoreCodeShouldBeHaveUserPrivilage));
                }
                userIdz = storeIdzForUser.Response;
            }

            // The message and mailing list are filled by the repository through ref. On success,
            // the mailing list holds the recipients for the notification mail.
            bool success = SaveStoreRequest(model, ref message, ref toMailingList, userIdz);
            if (!success)
                return Json(new StoreRequestResult<bool>(false, message));

            // The new request's code is read back from the model after the save. The link, the
            // mail and the audit entry all depend on the repository having set it on Add. A
            // missing code becomes 0.
            string SignatureLink = GetSignatureLink(RequestTypeInt, model.MasterRequestCode.GetValueOrDefault());

            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestTypes = requestTypeRepository.GetById(model.RequestTypeCode);
            // Mail is sent only when the request type has email notification turned on. The
            // success message says mail was sent either way.
            if (requestTypes.SendEmailNotification)
            {
                ////Send Mail
                EmailTemplateModel emailTemplate = GetEmailTemplateForRequest(SignatureLink,
                    model, EmailTemplateCodes.RequestAdded, toMailingList);

                // The send call is not awaited. The JSON response can return before the mail goes
                // out.
                SendMailWithEmbeddedImagesAsync(RequestTypeEnum, model.TrackCode,
                    toMailingList, null, null, emailTemplate.Subject, emailTemplate.Body,
                    model.MasterRequestCode.GetValueOrDefault());
            }

            message = ValidationMessageRes.SaveSuccessWithSendingEmail;

            if (AppSettings.AuditingDataEnabled)
                LogDataSave(model.MasterRequestCode.GetValueOrDefault(), oldEntity);

            // The workflow hub is refreshed only for new requests, because only a new request adds
            // an item to other users' pending lists. Edits return without a refresh.
            if (success && isAdd)
                StartWorkFlowHub(RequestTypeEnum);

            return Json(new StoreRequestResult<bool>(true, message));
        }

        /// <summary>
        /// Writes one audit entry for a save. With no old entity it is recorded as an insert;
        /// otherwise it is recorded as a modification. The new state is re-read from the database,
        /// so the entry shows what was actually stored.
        /// </summary>
        private void LogDataSave(int maintenanceRequestId, MasterRequestsModel oldEntity)
        {
            // The request, user code and connection strings are copied into locals on the request
            // thread. The background lambda then works from those captured values rather than
            // reading them later.
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            Thread thread = new Thread((t) =>
            {
                StoreTransactionRequestsRepository repository = new StoreTransactionRequestsRepository(connectionString, CurrentLanguage);
                var newEntity = repository.GetById(maintenanceRequestId);
                var loggings = new LoggingModel
                {
                    OldEntity = oldEntity,
                    NewEntity = newEntity,
                    Remarks = oldEntity == null ? "Inserting new Store request" : "Updating Store request",
                    RemarksAr = oldEntity == null ? "إضافة طلب مخزن جديد" : "تعديل طلب مخزن",
                    AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Modify
                };

                LogAsync(request, userCode, SystemMenus.StoreRequestForm, [loggings],
                    connectionString, loggingConnectionString);
            });
            // A background thread does not keep the process alive. An audit write still running at
            // shutdown can be dropped.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Returns a fresh copy of the user ids that the integration reports for the given store.
        /// The caller can change the copy without touching the service response.
        /// </summary>
        private async Task<List<int>> GetStoreUserIdz(int fromStoreCode)
        {
            var userIdzLang = new List<int>();
            var storeIdzForUser = await _apiWorkFlowService.GetStoreUserIdz(fromStoreCode);
            userIdzLang.AddRange(storeIdzForUser.Response);
            return userIdzLang;
        }

        /// <summary>
        /// Adds or edits a request inside a disposed repository scope. It returns false with
        /// errorMessage set on a failed write or on any exception. On success it also records the
        /// store users who must sign and appends their employees to the mailing list.
        /// </summary>
        private bool SaveStoreRequest(MasterRequestsModel model, ref string errorMessage,
                                      ref List<EmployeeModel> lstMailAddresses, List<int> userIdz)
        {
            try
            {
                bool isEdit = model.MasterRequestCode.HasValue;
                using (StoreTransactionRequestsRepository repository = new StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage))
                {
                    model.RequestTypeCode = RequestTypeInt;

                    // The child record receives the master code, or 0 for a new request, before
                    // Add or Edit is called.
                    model.WF_StoreTransactionRequests.MasterRequestCode = model.MasterRequestCode.GetValueOrDefault();

                    // userIdz is passed by ref. The repository may replace it, and the count check
                    // below reads the list as the repository left it.
                    if (model.MasterRequestCode.HasValue)
                        repository.Edit(model, ref errorMessage, ref lstMailAddresses, ref userIdz);
                    else
                        repository.Add(model, ref errorMessage, ref lstMailAddresses, ref userIdz);

                    // OperationResult at or below zero counts as failure. errorMessage is whatever
                    // the repository wrote into it.
                    if (repository.OperationResult <= 0)
                        return false;

                    // Signature rows for the store users are written only when the track needed
                    // them. For tracks without a store keeper the list stays empty and this step
                    // is skipped.
                    if (userIdz.Count > 0)
                    {
                        List<EmployeeModel> employees = new List<EmployeeModel>();
                        repository.SaveStoreUserRequestSignature(userIdz, model, isEdit, ref employees);
                        lstMailAddresses.AddRange(employees);
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Store Request Error", false);
                errorMessage = ValidationMessageRes.GeneralError;
                return false;
            }
        }

        /// <summary>
        /// Builds the subject and body for a request mail. It loads a template by code and by the
        /// signer's level, fills the body from a StoreRequestFields model, and can append the
        /// signer's name to the subject.
        /// </summary>
        private EmailTemplateModel GetEmailTemplateForRequest(string signatureLink, MasterRequestsModel model, EmailTemplateCodes emailTemplateCodes,
            List<EmployeeModel> lstMailAddresses)
        {
            EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            EmployeeModel employee = employeeRepository.GetEmployeeName(CurrentUser.EmployeeCode.GetValueOrDefault());
            EmailTemplateRepository emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            // A user with no employee record gets the template for level 0, because the null level
            // becomes 0.
            EmailTemplateModel emailTemplate = emailTemplateRepo.GetEmailTemplate((int)emailTemplateCodes, (employee?.LevelCode).GetValueOrDefault());
            string receiverArName, receiverEnName;
            // The greeting depends on how many recipients there are. Two or more recipients get a
            // collective greeting ("All" in English), exactly one gets that person's own names,
            // and none gives empty strings.
            if (lstMailAddresses.Count > 1)
            {
                receiverArName = "جميعاً";
                receiverEnName = "All";
            }
            else if (lstMailAddresses.Count == 1)
            {
                receiverArName = lstMailAddresses[0].Arabic_Name;
                receiverEnName = lstMailAddresses[0].English_Name;
            }
            else
            {
                receiverArName = string.Empty;
                receiverEnName = string.Empty;
            }

            // When no employee record is found, the signatory names fall back to the current
            // user's names.
            StoreRequestFields razorLogModel = new StoreRequestFields
            {
                RequestDate = model.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                RequestContent = model.Notes,
                SignatoryName = employee != null ? employee.English_Name : CurrentUser.Name,
                SignatoryNameAr = employee != null ? employee.Arabic_Name : CurrentUser.Arabic_Name,
                ReceiverUserNameAr = receiverArName,
                ReceiverUserNameEn = receiverEnName,
                SignatureLink = signatureLink
            };

            // The body template is rendered against the field model above. The subject is not
            // rendered, so only the body can use the placeholders.
            emailTemplate.Body = emailTemplate.Body.RazorParse(razorLogModel);
            if (!emailTemplate.SubjectAppendCode.HasValue) return emailTemplate;

            string emplTerm = string.Empty;
            // Only the two name codes add text. For example, subject "Request Added" with the
            // English code and a signer whose English_Name is "N" becomes "Request Added N". Any
            // other code, or a missing employee, appends just the single space.
            switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode.Value)
            {
                case SubjectAppendItems.Arabic_EmployeeLevel:
                    emplTerm = employee?.Arabic_Name;
                    break;
                case SubjectAppendItems.English_EmployeeLevel:
                    emplTerm = employee?.English_Name;
                    break;
            }
            emailTemplate.Subject = emailTemplate.Subject + " " + emplTerm;

            return emailTemplate;
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CommonHelper.CheckAuthorization((int)WorkFlowPrivileges.StoreRequestDelete))
                return View(UnAuthorized);

            bool status;
            string message;
            try
            {
                StoreTransactionRequestsRepository repository = new StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);
                var request = repository.GetDetails(id);
                if (request.HaveAnyApproval || request.CreatedBy != CurrentUser.UserCode)
                {
                    return Json(new StoreRequestResult<bool>(false, WFCommonRes.MsgCantDeleteRequestHaveAction));
                }

                MasterRequestsModel oldEntity = null;
                // The old state is captured before deletion because nothing remains to read
                // afterwards.
                if (AppSettings.AuditingDataEnabled)
                    oldEntity = repository.GetById(id);

                repository.Delete(id);
                // Success is judged from OperationResult after Delete. The audit entry is written
                // only when this is positive.
                if (repository.OperationResult > 0)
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
                    LogDataDelete(oldEntity);
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete Store Request Error", false);
            }

            // The hub refresh runs outside the try block. It happens only when the delete
            // succeeded.
            if (status)
                StartWorkFlowHub(RequestTypeEnum);

            return Json(new StoreRequestResult<bool>(status, message));
        }

        /// <summary>
        /// Records a deletion. If the deleted request had CancelRequestNumber set, a second entry
        /// records that request's Canceled flag going from true to false.
        /// </summary>
        private void LogDataDelete(MasterRequestsModel oldEntity)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            Thread thread = new Thread((t) =>
            {
                var loggings = new List<LoggingModel>
                {
                    new LoggingModel
                    {
                        OldEntity = oldEntity,
                        Remarks = "Removing Store request",
                        RemarksAr = "حذف طلب مخزن",
                        AuditType = AuditTypes.Delete
                    }
                };

                // oldEntity must not be null here. LogDataDelete is called only when auditing is
                // on, which is also when Delete loaded it.
                if (oldEntity.CancelRequestNumber.HasValue)
                {
                    loggings.Add(new LoggingModel
                    {
                        OldEntity = new MasterRequestsModel { MasterRequestCode = oldEntity.CancelRequestNumber, Canceled = true },
                        Remarks = "Removing Store request",
                        RemarksAr = "حذف طلب مخزن",
                        AuditType = AuditTypes.Modify,
                        NewEntity = new MasterRequestsModel { MasterRequestCode = oldEntity.CancelRequestNumber, Canceled = false }
                    });
                }

                LogAsync(request, userCode, SystemMenus.StoreRequestForm, loggings,
                    connectionString, loggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        [HttpPost]
        public ActionResult Cancel(int id)
        {
            if (!CommonHelper.CheckAuthorization((int)WorkFlowPrivileges.StoreRequestCancel))
                return View(UnAuthorized);

            bool status;
            string message = string.Empty;
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            try
            {
                StoreTransactionRequestsRepository repository = new StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);
                // The request is loaded without its signatures. It supplies the track code, master
                // code, date and notes for the mail, so the mail describes the request as it was
                // before cancelling.
                MasterRequestsModel request = repository.GetWithOutSigById(id);

                List<EmployeeModel> toMailingList = [];
                List<int> userIdz = [];
                string SignatureLink = GetSignatureLink(RequestTypeInt, request.MasterRequestCode.GetValueOrDefault());

                // CancelRequest stamps the current user and the client time in both calendars. It
                // returns the status and fills the message, mailing list and user ids through ref.
                status = repository.CancelRequest(id, CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), ref message, ref toMailingList, ref userIdz);

                if (status)
                {
                    // Cancellation mail is always sent on success. It does not check the request
                    // type's SendEmailNotification setting the way Save does.
                    EmailTemplateModel emailTemplate = GetEmailTemplateForRequest(SignatureLink, request,
                        EmailTemplateCodes.RequestCancelled, toMailingList);

                    SendMailWithEmbeddedImagesAsync(RequestTypeEnum, request.TrackCode,
                        toMailingList, null, null, emailTemplate.Subject, emailTemplate.Body,
                        request.MasterRequestCode.GetValueOrDefault());

                    message = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;

                    if (AppSettings.AuditingDataEnabled)
                        LogDataCancel(id, request.MasterRequestCode.GetValueOrDefault());
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Cancel Store Request Error", false);
            }

            if (status)
                StartWorkFlowHub(RequestTypeEnum);

            return Json(new StoreRequestResult<bool>(status, message));
        }

        /// <summary>
        /// Logs a cancellation as two entries. The first is a modification of the first id's
        /// Canceled flag from false to true. The second is an insert holding the request loaded by
        /// the second id, fetched fresh on the background thread.
        /// </summary>
        private void LogDataCancel(int maintenanceRequestId, int maintenanceRequestIdCancelled)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            Thread thread = new Thread((t) =>
            {
                StoreTransactionRequestsRepository repository = new StoreTransactionRequestsRepository(connectionString, CurrentLanguage);
                var newEntity = repository.GetById(maintenanceRequestIdCancelled);
                var remarksEn = "Cancelling Store request";
                var remarksAr = "إلغاء طلب مخزن";
                var loggings = new List<LoggingModel>
                {
                    new LoggingModel
                    {
                        OldEntity = new MasterRequestsModel { MasterRequestCode = maintenanceRequestId, Canceled = false },
                        Remarks = remarksEn,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Modify,
                        NewEntity = new MasterRequestsModel { MasterRequestCode = maintenanceRequestId, Canceled = true }
                    },
                    new LoggingModel
                    {
                        Remarks = remarksEn,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Insert,
                        NewEntity = newEntity
                    }
                };

                LogAsync(request, userCode, SystemMenus.StoreRequestForm, loggings,
                    connectionString, loggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Returns the signature history of the request for a partial view. No privilege check is
        /// made here.
        /// </summary>
        public ActionResult StoreRequestSignatures(int id)
        {
            StoreTransactionRequestsRepository repository = new StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);
            var model = repository.GetMasterRequestsSignatures(id);
            return PartialView(model);
        }

        /// <summary>
        /// Shows a request read-only. When MainType is above zero, the store details are taken from
        /// the parent request. The item lines are loaded into TempData so the details grid can show
        /// them.
        /// </summary>
        public async Task<ActionResult> Details(int id)
        {
            StoreTransactionRequestsRepository repository = new StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);
            MasterRequestsModel model = repository.GetById(id);

            if (model != null && model.MainType > 0)
            {
                // Derived requests (MainType above zero) take the store data of their parent
                // request. The parent navigation is then cleared so the view receives only the
                // copied data.
                model.WF_StoreTransactionRequests = model.ParentRequestNavigation.WF_StoreTransactionRequests;
                model.ParentRequestNavigation = null;
            }

            await FillStoreRequestDetailsList(model.WF_StoreTransactionRequests.WF_StoreTransactionRequestsDetails);

            SecurityUserRepository securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            // Loads the users of the current user's location group for the view. The cast assumes
            // LocationCode has a value.
            ViewBag.SecurityUsers = securityUserRepository.FindUsersByGroup((int)CurrentUser.LocationCode, CurrentUser.UserCode);
            return PartialView(model);
        }

        public JsonResult GetVendors()
        {
            CommonRepository repository = new CommonRepository(ConnectionString, CurrentLanguage);
            List<VendorModel> result = repository.GetVendors();
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetUnits(int? itemCode = null)
        {
            // A missing item code asks the service for the units of item 0.
            var response = await _apiWorkFlowService.GetItemUnitByCard(itemCode.GetValueOrDefault());

            // A failed service call is turned into an error result, with the message looked up in
            // the inventory resources.
            if (!response.IsSucceded)
                return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);

            List<ItemUnitModel> itemUnitModel = new List<ItemUnitModel>();
            // A successful call that returns no units gives an empty JSON array.
            if (response.Response.Count > 0)
            {
                return Json(response.Response.ToList(), JsonRequestBehavior.AllowGet);
            }
            return Json(itemUnitModel, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetItems()
        {
            var response = await _apiWorkFlowService.GetItemCard();

            if (!response.IsSucceded)
                return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);

            // Each item is labelled "serial - name" in both languages. Its default unit is the
            // first unit flagged IsDefault.
            var result = response.Response.Select(s => new ItemCardModel
            {
                ItemCardCode = s.ItemCardCode,
                Name = s.ItemCardSerial + " - " + s.Name,
                Arabic_Name = s.ItemCardSerial + " - " + s.Arabic_Name,
                DefaultItemUnitCode = s.ItemCardUnit.FirstOrDefault(p => p.IsDefault).ItemUnitCode
            }).ToList();
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Returns the same "Parent - Child" store labels that Index builds, as JSON, for stores
        /// with a non-zero ParentId.
        /// </summary>
        public async Task<ActionResult> GetStore()
        {
            var response = await _apiWorkFlowService.GetStore();
            var lstResult = response.Response.Where(p => p.ParentId != 0)
                .Select(store => new StoreModel
                {
                    StoreCode = store.StoreCode,
                    Name = response.Response.Where(x => x.StoreCode == store.ParentId).Select(x => x.Name).FirstOrDefault()
                                                                                    + " - " + store.Name,
                    Arabic_Name = response.Response.Where(x => x.StoreCode == store.ParentId).Select(x => x.Arabic_Name).FirstOrDefault()
                                                                                    + " - " + store.Arabic_Name
                }).ToList();
            return Json(lstResult, JsonRequestBehavior.AllowGet);
        }
        public async Task<ActionResult> GetStoreByUserList()
        {
            var storeIdz = new List<int>();
            // The user's store codes are copied into a local list. The Contains filter below then
            // checks that list for every store.
            var storeIdzForUser = await _apiWorkFlowService.GetStoreIdz(CurrentUser.UserCode);
            storeIdz.AddRange(storeIdzForUser.Response);

            var response = await _apiWorkFlowService.GetStore();
            // Keeps only stores the user may use that also have a parent. A store with a null
            // StoreCode is matched as code 0.
            var lstResult = response.Response.Where(p => storeIdz.Contains(p.StoreCode.GetValueOrDefault()) && p.ParentId != 0)
                .Select(store => new StoreModel
                {
                    StoreCode = store.StoreCode,
                    Name = response.Response.Where(x => x.StoreCode == store.ParentId).Select(x => x.Name).FirstOrDefault()
                                                                                    + " - " + store.Name,
                    Arabic_Name = response.Response.Where(x => x.StoreCode == store.ParentId).Select(x => x.Arabic_Name).FirstOrDefault()
                                                                                    + " - " + store.Arabic_Name
                }).ToList();
            return Json(lstResult, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Adds an item line to the TempData set, or merges into the existing line. The line's unit
        /// never changes once the line exists. Every call replaces AverageCost with the new cost.
        /// </summary>
        public async Task<JsonResult> AddStoreRequestDetails(int itemCode, double qty, double cost, int unitCode)
        {
            CommonRepository repository = new CommonRepository(ConnectionString, CurrentLanguage);
            if (StoreRequestDetailsList.ContainsKey(itemCode))
            {
                // When the posted unit is the line's own unit, the quantity is added as it is.
                if (StoreRequestDetailsList[itemCode].ItemUnitCode == unitCode)
                {
                    // These updates change the dictionary instance that Peek returned from
                    // TempData, so there is nothing to assign back.
                    StoreRequestDetailsList[itemCode].AverageCost = cost;
                    StoreRequestDetailsList[itemCode].Quantity += qty;
                    return Json(true, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    var response = await _apiWorkFlowService.GetItemCard(itemCode);
                    var item = response.Response;
                    StoreRequestDetailsList[itemCode].AverageCost = cost;
                    // When another unit is posted, the quantity is converted with that unit's
                    // Factor before it is added. For example, a line holding 5 of its own unit,
                    // plus 2 of a unit with Factor 12, ends at 5 + 2 × 12 = 29, still in the
                    // original unit.
                    StoreRequestDetailsList[itemCode].Quantity += qty * item.ItemCardUnit.FirstOrDefault(p => p.ItemUnitCode == unitCode).Factor;
                    return Json(true, JsonRequestBehavior.AllowGet);
                }
            }

            var responseItem = await _apiWorkFlowService.GetItemCard(itemCode);
            var itemCard = responseItem.Response;

            var responseUnits = await _apiWorkFlowService.GetItemUnitByCard(itemCode);
            // The unit must be one of the units listed for this item.
            ItemUnitModel itemUnit = responseUnits.Response.FirstOrDefault(p => p.ItemUnitCode == unitCode);

            // A new line goes into a local reference. That reference is assigned back through the
            // setter, so the line is kept even when the getter returned a fresh empty dictionary.
            var list = StoreRequestDetailsList;
            list.Add(itemCode,
                new StoreTransactionRequestsDetailsModel
                {
                    ItemCode = itemCard.ItemCardCode.GetValueOrDefault(),
                    ItemName = (bool)ViewBag.IsRTL ? itemCard.Arabic_Name : itemCard.Name,
                    UnitName = (bool)ViewBag.IsRTL ? itemUnit.Arabic_Name : itemUnit.Name,
                    Quantity = qty,
                    AverageCost = cost,
                    ItemUnitCode = unitCode
                });
            StoreRequestDetailsList = list;
            return Json(true, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Removes the line for the item if it is present. The response is true whether or not the
        /// item was there.
        /// </summary>
        public JsonResult RemoveStoreRequestDetails(int itemCode)
        {
            if (StoreRequestDetailsList.ContainsKey(itemCode))
                StoreRequestDetailsList.Remove(itemCode);
            return Json(true, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Feeds the details grid from the TempData lines. Kendo applies the grid's sorting,
        /// filtering and paging in memory.
        /// </summary>
        public ActionResult StoreRequestDetails_Read([DataSourceRequest] DataSourceRequest request)
        {
            return Json(StoreRequestDetailsList.Select(p => p.Value).ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public async Task<ActionResult> CloseRequest(int id)
        {
            if (!CommonHelper.CheckAuthorization((int)WorkFlowPrivileges.StoreRequsetClose))
                return View(UnAuthorized);

            // The search asks for pending, accepted and refused transactions of this request. Only
            // pending ones block closing.
            SearchStoreTransactionModel searchModel = new SearchStoreTransactionModel();
            searchModel.SrchPending = true;
            searchModel.SrchAccepted = true;
            searchModel.SrchRefused = true;
            searchModel.MasterRequestCode = id;
            var searchResponse = await _apiWorkFlowService.GetStoreTransaction(searchModel);
            // havePendingTransaction is a nullable bool. When the service returns no list it is
            // null, the comparison with true fails, and closing goes ahead.
            var havePendingTransaction = searchResponse.Response?.Any(p => p.TransactionStatus == (int)TransactionStatus.Pending);
            if (havePendingTransaction == true)
            {
                return Json(new StoreRequestResult<bool>(false, PurchasesRequestRes.RequestHavePendingTransaction));
            }

            string message = string.Empty;
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

            bool status;
            try
            {
                StoreTransactionRequestsRepository repository = new StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);
                MasterRequestsModel oldEntity = null;
                if (AppSettings.AuditingDataEnabled)
                    oldEntity = repository.GetById(id);

                repository.CloseRequest(id);

                if (repository.OperationResult > 0)
                {
                    status = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    status = false;
                    message = ValidationMessageRes.SaveFailed;
                }

                // The audit entry is written whenever auditing is on, whether or not the close
                // itself succeeded.
                if (AppSettings.AuditingDataEnabled)
                    LogDataCloseRequest(id, oldEntity);
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Close Store Request Error", false);
            }

            return Json(new StoreRequestResult<bool>(status, message));
        }

        /// <summary>
        /// Records closing as a modification. It logs the state loaded before the close and the
        /// state re-read on the background thread.
        /// </summary>
        private void LogDataCloseRequest(int requestId, MasterRequestsModel oldEntity)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            Thread thread = new Thread((t) =>
            {
                StoreTransactionRequestsRepository repository = new StoreTransactionRequestsRepository(connectionString, CurrentLanguage);
                var newEntity = repository.GetById(requestId);
                var loggings = new LoggingModel
                {
                    OldEntity = oldEntity,
                    NewEntity = newEntity,
                    Remarks = "Closing Store request",
                    RemarksAr = "إغلاق طلب مخزن",
                    AuditType = AuditTypes.Modify
                };

                LogAsync(request, userCode, SystemMenus.StoreRequestForm, [loggings],
                    connectionString, loggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Stores the master request code in session. ReceiveStoreTransaction reads it back, so
        /// this action must be called before the receive page is opened.
        /// </summary>
        public ActionResult SetSessionVariable(int masterRequestCode)
        {
            Session["MasterRequestCode"] = masterRequestCode;
            return Json(new StoreRequestResult<bool>(true));
        }
        public async Task<ActionResult> ReceiveStoreTransaction()
        {
            // Unboxing the session value with (int) throws if SetSessionVariable has not run in
            // this session.
            ViewBag.MasterRequestCode = (int)Session["MasterRequestCode"];

            var responseStoreList = await _apiWorkFlowService.GetStore();
            ViewBag.StoreList = responseStoreList.Response;

            // The store list is loaded before the privilege check. The check picks only which view
            // is returned.
            return CommonHelper.CheckAuthorization((int)WorkFlowPrivileges.StoreRequestTransaction) ? View() : View(UnAuthorized);
        }

        public async Task<ActionResult> StoreTransaction_Read([DataSourceRequest] DataSourceRequest request, SearchStoreTransactionModel searchModel)
        {
            // Whatever the posted filters are, pending, accepted and refused transactions are
            // always included.
            searchModel.SrchPending = true;
            searchModel.SrchAccepted = true;
            searchModel.SrchRefused = true;
            var searchResponse = await _apiWorkFlowService.GetStoreTransaction(searchModel);

            // Each transaction's destination store is taken from its first detail with Indicator
            // 1. Accepted transactions arrive already ticked in the grid, and null comments become
            // empty strings.
            searchResponse.Response.ForEach(p => p.TransactionToStoreCode = p.StoreTransactionDetails.FirstOrDefault(x => x.Indicator == 1).StoreCode);
            searchResponse.Response.ForEach(p => p.IsSelected = p.TransactionStatus == (int)TransactionStatus.Accepted);
            searchResponse.Response.ForEach(p => p.TransactionStatusComment = string.IsNullOrEmpty(p.TransactionStatusComment) ? string.Empty : p.TransactionStatusComment);

            if (!searchResponse.IsSucceded)
                return ResponseFailedMessage<InventoryCommonRes>(searchResponse.Message, searchResponse.StatusCode);

            return Json(searchResponse.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> StoreTransactionDetails(int storeTransactionMasterCode)
        {
            var itemCard = await _apiWorkFlowService.GetItemCard();
            ViewBag.ItemCard = itemCard.Response ?? [];

            var itemUnit = await _apiWorkFlowService.GetItemUnit();
            ViewBag.ItemUnit = itemUnit.Response ?? [];

            var result = await _apiWorkFlowService.GetStoreTransaction(storeTransactionMasterCode);
            // Only details with Indicator 1 are shown. These are the same rows that
            // StoreTransaction_Read uses as the destination.
            var model = result.Response.StoreTransactionDetails.Where(p => p.Indicator == 1).ToList();

            return PartialView(model);
        }

        /// <summary>
        /// The JsonFilter attribute reads the posted JSON into the list parameter, so the client
        /// sends the list as a JSON body instead of form fields.
        /// </summary>
        [HttpPost]
        [JsonFilter(Param = nameof(lstStoreTransactionSignatureModel), JsonDataType = typeof(List<StoreTransactionSignatureModel>))]
        public async Task<ActionResult> ReceiveStoreTransaction(List<StoreTransactionSignatureModel> lstStoreTransactionSignatureModel)
        {
            if (!CommonHelper.CheckAuthorization((int)WorkFlowPrivileges.StoreRequestTransaction))
                return View(UnAuthorized);

            try
            {
                lstStoreTransactionSignatureModel.ForEach(p => p.TransactionStatusBy = CurrentUser.UserCode);
                // GetClientDateTime runs once per item. Items in one post can carry slightly
                // different timestamps.
                lstStoreTransactionSignatureModel.ForEach(p => p.TransactionStatusDate = GetClientDateTime(DateTime.UtcNow));

                bool isSucceded = true;
                string message = "";

                // Signatures are saved one at a time and the loop continues after a failure.
                // Earlier successes are not undone. Each failure appends two spaces and its
                // localized message, so two failures give "  A  B".
                foreach (var model in lstStoreTransactionSignatureModel)
                {
                    var response = await _apiWorkFlowService.SaveStoreTransactionSignature(model);

                    if (!response.IsSucceded)
                    {
                        isSucceded = false;
                        message += "  " + ResourceMessage<StoreTransactionRes>(response.Message);
                    }
                }

                return isSucceded ? Json(new StoreRequestResult<bool>(true, ValidationMessageRes.SaveSuccess))
                                : Json(new StoreRequestResult<bool>(false, message));
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Store Transaction Signature Error", false);
            }
            // This line is reached only when an exception was thrown. The normal paths return
            // inside the try block.
            return Json(new StoreRequestResult<bool>(false, ValidationMessageRes.GeneralError));
        }

        /// <summary>
        /// Builds the same add/edit form as Save(int?), but also loads all item units into ViewBag.
        /// On edit it does not seed the TempData lines from the stored request.
        /// </summary>
        public async Task<ActionResult> SaveRequest(int? id)
        {
            StoreRequestDetailsList = null;
            WorkFlowPrivileges privilegeCode = id.HasValue ? WorkFlowPrivileges.StoreRequestEdit :
                                               WorkFlowPrivileges.StoreRequestAdd;

            if (!CommonHelper.CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);
            StoreTransactionRequestsRepository repository = new StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

            // A null unit list becomes an empty array, so the view always receives a list.
            var responseItemUnit = await _apiWorkFlowService.GetItemUnit();
            ViewBag.ItemUnit = responseItemUnit.Response ?? [];

            MasterRequestsModel model;
            if (id.HasValue)
            {
                model = repository.GetById(id.Value);

                model.ModifiedBy = CurrentUser.UserCode;
                model.ModificationDate = clientDateTime;
                model.ModificationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);

                var request = repository.GetDetails(id.Value);
                if (request.HaveAnyApproval || request.MainType > 0 || request.CreatedBy != CurrentUser.UserCode)
                {
                    model.CantEdit = true;
                }
            }
            else
            {
                model = new MasterRequestsModel
                {
                    MainType = 0,
                    DepartmentApproval = 0,
                    CreatedBy = CurrentUser.UserCode,
                    CreationDate = clientDateTime,
                    CreationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime),
                    RequestDate = clientDateTime,
                    RequestDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime)
                };

                if (!CurrentUser.EmployeeCode.HasValue)
                    return PartialView(model);
                var storeRequestTrackByUser = Convert.ToBoolean(CommonHelper.GetConfigParameter("StoreRequestTrackByUser").ConfigValue);
                EmployeeTrackRepository employeeTrackRepo = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
                EmployeeTrackModel employeeTrack = storeRequestTrackByUser ?
                    employeeTrackRepo.GetUserTrack(CurrentUser.UserCode, RequestTypeInt) :
                    employeeTrackRepo.GetEmployeeTrack(CurrentUser.EmployeeCode.Value, RequestTypeInt);
                model.TrackName = employeeTrack.TrackName;
                model.TrackCode = employeeTrack.TrackId.GetValueOrDefault();
            }

            return PartialView(model);
        }
        [HttpPost]
        public async Task<ActionResult> SaveRequest(MasterRequestsModel model)
        {
            if (!CommonHelper.CheckAuthorization((int)WorkFlowPrivileges.StoreRequestSignatureApproval))
                return View(UnAuthorized);


            if (model.MasterRequestCode.HasValue)
            {
                StoreTransactionRequestsRepository repository = new StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);
                var request = repository.GetDetails(model.MasterRequestCode.Value);
                if (request.HaveAnyApproval || request.MainType > 0 || request.CreatedBy != CurrentUser.UserCode)
                {
                    return Json(new StoreRequestResult<bool>(false, WFCommonRes.MsgCantEditRequestHaveAction));
                }
            }

            model.ProvideWorkflowAtAnyTime = CheckAuthorization((int)WorkFlowPrivileges.AddRequestWithoutWorkflow);

            if (!ModelState.IsValid)
                return Json(new StoreRequestResult<bool>(false, GetModelError()));

            // The quantity check reads the TempData lines. This overload's GET action clears those
            // lines and does not reload them, so for an edit the check covers only lines added in
            // this session.
            if (StoreRequestDetailsList.Select(p => p.Value).Any(p => p.Quantity <= 0))
                return Json(new StoreRequestResult<bool>(false, PurchasesRequestRes.MsgNotAllowedToAddItemsWithMinusQuantity));

            string message = string.Empty;
            List<EmployeeModel> toMailingList = [];
            bool isAdd = !model.MasterRequestCode.HasValue;
            MasterRequestsModel oldEntity = null;
            if (!isAdd && AppSettings.AuditingDataEnabled)
            {
                StoreTransactionRequestsRepository repository = new StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);
                oldEntity = repository.GetById(model.MasterRequestCode.Value);
            }

            if (!isAdd)
                model.WF_StoreTransactionRequests.WF_StoreTransactionRequestsDetails.ForEach(p => p.MasterRequestCode = model.MasterRequestCode.Value);

            TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
            TrackModel track = trackRepo.GetById(model.TrackCode);
            var haveStoreKeeper = track.WF_TrackDetail.Any(p => p.UserTypeId == (int)UserType.StoreKeeper);

            var userIdz = new List<int>();
            if (haveStoreKeeper)
            {
                var storeIdzForUser = await _apiWorkFlowService.GetStoreUserIdz(model.WF_StoreTransactionRequests.FromStoreCode.GetValueOrDefault());
                if (storeIdzForUser.Response.Count == 0)
                {
                    return Json(new StoreRequestResult<bool>(false, PurchasesRequestRes.FromStoreCodeShouldBeHaveUserPrivilage));
                }
                userIdz = storeIdzForUser.Response;
            }

            bool success = SaveStoreRequest(model, ref message, ref toMailingList, userIdz);
            if (!success)
                return Json(new StoreRequestResult<bool>(false, message));

            string SignatureLink = GetSignatureLink(RequestTypeInt, model.MasterRequestCode.GetValueOrDefault());

            ////Send Mail
            EmailTemplateModel emailTemplate = GetEmailTemplateForRequest(SignatureLink,
                model, EmailTemplateCodes.RequestAdded, toMailingList);

            SendMailWithEmbeddedImagesAsync(RequestTypeEnum, model.TrackCode,
                toMailingList, null, null, emailTemplate.Subject, emailTemplate.Body,
                model.MasterRequestCode.GetValueOrDefault());

            message = ValidationMessageRes.SaveSuccessWithSendingEmail;

            if (AppSettings.AuditingDataEnabled)
                LogDataSave(model.MasterRequestCode.GetValueOrDefault(), oldEntity);

            return Json(new StoreRequestResult<bool>(true, message));
        }

        /// <summary>
        /// Lists the catalog items that match the filters as request lines. For an existing request
        /// (code above zero), each item shows the quantity already requested for it. Every other
        /// item shows 0.
        /// </summary>
        public async Task<ActionResult> StoreRequestItems_Read([DataSourceRequest] DataSourceRequest request, int masterRequestCode, int? srchNatureItemCode, int? srchItemCategoryCode, int? srchItemGroupCode, int? srchItemTypeCode)
        {
            var searchResponse = await _apiWorkFlowService.GetItemCarForRequest(srchNatureItemCode, srchItemCategoryCode,
                                                                                   srchItemGroupCode, srchItemTypeCode);

            List<StoreTransactionRequestsDetailsModel> result = [];
            if (masterRequestCode > 0)
            {
                StoreTransactionRequestsRepository repository = new StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);
                MasterRequestsModel model = repository.GetById(masterRequestCode);
                var transactionDetail = model.WF_StoreTransactionRequests.WF_StoreTransactionRequestsDetails;

                // Quantities are matched by item code against the stored lines. For example, if
                // the stored lines hold item 7 with quantity 3, catalog item 7 shows 3 and the
                // other items show 0.
                result = searchResponse.Response.Select(s => new StoreTransactionRequestsDetailsModel
                {
                    ItemCode = s.ItemCardCode.GetValueOrDefault(),
                    ItemName = CurrentLanguage == Languages.English ? s.ItemCardSerial + " - " + s.Name : s.ItemCardSerial + " - " + s.Arabic_Name,
                    ItemUnitCode = s.ItemCardUnit.FirstOrDefault(p => p.IsDefault).ItemUnitCode,
                    Quantity = transactionDetail.Any(x => x.ItemCode == s.ItemCardCode) ? transactionDetail.FirstOrDefault(x => x.ItemCode == s.ItemCardCode).Quantity : 0
                }).ToList();

                if (!searchResponse.IsSucceded)
                    return ResponseFailedMessage<InventoryCommonRes>(searchResponse.Message, searchResponse.StatusCode);

                return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }

            result = searchResponse.Response.Select(s => new StoreTransactionRequestsDetailsModel
            {
                ItemCode = s.ItemCardCode.GetValueOrDefault(),
                ItemName = CurrentLanguage == Languages.English ? s.ItemCardSerial + " - " + s.Name : s.ItemCardSerial + " - " + s.Arabic_Name,
                ItemUnitCode = s.ItemCardUnit.FirstOrDefault(p => p.IsDefault).ItemUnitCode,
                Quantity = 0
            }).ToList();

            if (!searchResponse.IsSucceded)
                return ResponseFailedMessage<InventoryCommonRes>(searchResponse.Message, searchResponse.StatusCode);

            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);

        }
        /// <summary>
        /// Opens the shared Report view for one request. It returns a partial view for AJAX calls
        /// and a full view otherwise.
        /// </summary>
        public ActionResult StoreRequestDetails(int masterRequestCode)
        {
            // Passes the report a ready-made where clause that selects this master request. The
            // code is an int, so the clause can only hold digits.
            ViewBag.RequestCode = " where [WF_MasterRequests].[MasterRequestCode] =" + masterRequestCode.ToString();

            if (Request.IsAjaxRequest())
            {
                return PartialView("Report");
            }
            else
                return View("Report");
        }
    }
}
