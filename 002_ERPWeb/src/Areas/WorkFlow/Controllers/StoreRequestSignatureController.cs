/*
 * Lets the signed-in user act on pending store-request signatures. It lists the signatures
 * assigned to that user and shows one request, with store, item and unit names fetched through the
 * injected API workflow service. It records an approval decision for one signature or for a batch,
 * sends notification emails, and can write audit records on a background thread. It also builds an
 * outgoing store transaction for a request: SetSessionVariable must run first so that the GET
 * StoreTransaction action can read the signature and request ids from Session. Detail lines
 * collect in a TempData dictionary until the POST sends them to the API and marks the signature
 * done. TempData also caches the last search result and the track's ordered flag between requests.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Mvc;
using BLL.Base;
using BLL.Common;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.ERP;
using Models.ERP.INV;
using Models.ERP.Resources.INV;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using SST.Integration.Dto;
using Unity.Interception.Utilities;

#endregion

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public partial class StoreRequestSignatureController : WorkFlowBaseController
    {
        /// <summary>
        /// Both forms of the store-request type are used throughout. The enum goes to the workflow
        /// hub, and the int goes to repository lookups, the API header data, email sends and link
        /// building.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.StoreRequest;
        private const int RequestTypeInt = (int) RequestType.StoreRequest;

        /// <summary>
        /// The one API client for every store, item, unit and transaction lookup in this
        /// controller. The constructor configures it, so every action uses it with the same header
        /// data.
        /// </summary>
        private readonly IApiWorkFlowService _apiWorkFlowService;

        #region Constructors

        /// <summary>
        /// Builds header data from the store-request type code and assigns it to the service's
        /// integration manager before any action runs.
        /// </summary>
        public StoreRequestSignatureController(IApiWorkFlowService apiWorkFlowService)
        {
            _apiWorkFlowService = apiWorkFlowService;
            _apiWorkFlowService._integrationManager.HeaderData =
                HeaderData.CreateHeaderData(RequestTypeInt);
        }

        #endregion

        #region Properites

        /// <summary>
        /// Peek reads the value without marking it for removal, so it survives across requests
        /// until it is set again. It reads false when absent. Index resets it, GET Save sets it
        /// from the request's track, and POST Save reads it to decide whether value 3 needs the
        /// extra approve permission.
        /// </summary>
        private bool StoreRequestTrackIsOrdered
        {
            get => (bool) (TempData.Peek("StoreRequestTrackIsOrdered") ?? false);
            set => TempData["StoreRequestTrackIsOrdered"] = value;
        }

        /// <summary>
        /// Holds the last search result, so grid paging can reuse it without querying again. When
        /// nothing is stored, the getter returns a new empty list that is not written back.
        /// </summary>
        private List<MasterRequestsModel> StoreRequestSignaturesList
        {
            get => (List<MasterRequestsModel>) (TempData.Peek("StoreRequestSignaturesList") ??
                                                new List<MasterRequestsModel>());
            set => TempData["StoreRequestSignaturesList"] = value;
        }
        /// <summary>
        /// Working set of transaction detail lines, keyed by sequential ints starting at 1. When
        /// nothing is stored, the getter hands out a fresh dictionary that is not saved. Changes
        /// made to that returned instance last only if it goes back through the setter, as
        /// AddStoreTransactionDetails does for new lines.
        /// </summary>
        private Dictionary<int, StoreTransactionDetailModel> StoreTransactionDetailsList
        {
            get => (Dictionary<int, StoreTransactionDetailModel>) (TempData.Peek("StoreTransactionDetailsList") ??
                                                                   new Dictionary<int, StoreTransactionDetailModel>());
            set => TempData["StoreTransactionDetailsList"] = value;
        }
        #endregion

        #region Actions



        // GET: WF/StoreRequestSignature
        [Audit]
        public async Task<ActionResult> Index(int? requestId)
        {
            // The request-type row tells the view whether a comment is required when refusing or
            // approving, so the client can check this before posting.
            var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestType = requestTypeRepository.GetById(RequestTypeInt);
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;
            // Clears any ordered-track flag left from an earlier request, so a stale true cannot
            // affect a later POST Save.
            StoreRequestTrackIsOrdered = false;

            // Fetches every store from the API. A null response shows the failure view before any
            // grid data is prepared.
            var response = await _apiWorkFlowService.GetStore();

            if (response == null)
            {
                return View(ApiResponseFailure);
            }
            // Keeps only child stores (ParentId not 0) and labels each with its parent's name,
            // looked up by matching StoreCode to ParentId. Example: parent "Main" with code 5 and
            // child "Cold" with ParentId 5 gives "Main - Cold". If no parent matches,
            // FirstOrDefault yields null, null concatenates as empty, and the label becomes " -
            // Cold".
            var lstResult = response.Response.Where(p => p.ParentId != 0).Select(store =>
                    new StoreModel
                    {
                        StoreCode = store.StoreCode,
                        Name = response.Response.Where(x => x.StoreCode == store.ParentId).Select(x => x.Name).FirstOrDefault()+" - "+store.Name,
                        Arabic_Name = response.Response.Where(x => x.StoreCode == store.ParentId).Select(x => x.Arabic_Name).FirstOrDefault()+" - "+ store.Arabic_Name

                    }).ToList();

            // The optional request id is passed to the view only when supplied.
            if (requestId != null)
            {
                ViewBag.RequestId = requestId;
            }

            ViewBag.StoreReqest = lstResult;

            // The menu permission check comes after the API call and ViewBag setup. An
            // unauthorized user gets the UnAuthorized view instead of the page.
            if (!CommonHelper.CheckAuthorization((int) SystemMenus.Store_Request_Closure))
                return View(UnAuthorized);

            return View();
        }


        /// <summary>
        /// Kendo grid read endpoint for the user's pending signatures. It pages, sorts and filters
        /// in memory over a list kept in TempData.
        /// </summary>
        public ActionResult StoreRequest_Read([DataSourceRequest] DataSourceRequest request,
            RequestSearch searchModel, bool? isSearch)
        {
            // Any page other than the first is served from the cached list unless isSearch is
            // true. Example: page 2 with isSearch null uses the cache, while page 1, or any page
            // with isSearch true, queries the repository again.
            if (request.Page != 1 && isSearch != true)
            {
                return Json(StoreRequestSignaturesList.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }

            // Overwrites the user and request type sent by the client, so the query is always
            // scoped to the current user and to store requests.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;

            var repository = new StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);

            // The full result is cached before paging, so later page requests in the branch above
            // have data to slice.
            StoreRequestSignaturesList = repository.GetRequestSignaturesByUser(searchModel);

            return Json(StoreRequestSignaturesList.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region Save Signature Actions

        // GET StoreRequestSignature/Save
        public async Task<ActionResult> Save(int id, int requestId)
        {
            // Returns the UnAuthorized view for users without the confirm menu permission before
            // any data is loaded.
            if (!CommonHelper.CheckAuthorization((int) SystemMenus.Store_Request_Closure_Confirm))
                return View(UnAuthorized);
            // Carries the signature id and request id into the partial view, which posts them back
            // to the POST Save action.
            var model = new MasterRequestsSignatureModel
            {
                MasterRequestSignatureCode = id,
                MasterRequestCode = requestId
            };
            var repository = new StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);
            var request = repository.GetById(requestId);
            // When MainType is above zero, the store transaction data lives on the parent request.
            // It is copied onto this request, and the parent link is cleared so the view model
            // carries a single level.
            if (request != null && request.MainType > 0)
            {
                request.WF_StoreTransactionRequests = request.ParentRequestNavigation.WF_StoreTransactionRequests;
                request.ParentRequestNavigation = null;
            }

            // Resolves the destination store name and then the source store name. English uses
            // Name, and any other language uses Arabic_Name.
            var store = await _apiWorkFlowService.GetStore(request.WF_StoreTransactionRequests.StoreCode);
            ViewBag.StoreName = CurrentLanguage == Languages.English
                ? store.Response.Name
                : store.Response.Arabic_Name;


            var fromStore = await _apiWorkFlowService.GetStore(request.WF_StoreTransactionRequests.FromStoreCode);
            ViewBag.FromStoreName = CurrentLanguage == Languages.English
                ? fromStore.Response.Name
                : fromStore.Response.Arabic_Name;

            // Each detail line costs two API calls, one for its item card and one for its unit.
            // Only the matching detail is then given language-specific names. Its back reference
            // is also cleared, and a null QuantitySupplied is shown as 0.
            foreach (var item in request.WF_StoreTransactionRequests.WF_StoreTransactionRequestsDetails)
            {
                var responseItemCard = await _apiWorkFlowService.GetItemCard(item.ItemCode);
                var itemCard = responseItemCard.Response;

                var responseUnit = await _apiWorkFlowService.GetItemUnit(item.ItemUnitCode.GetValueOrDefault());
                var itemUnit = responseUnit.Response;

                request.WF_StoreTransactionRequests.WF_StoreTransactionRequestsDetails
                    .Where(p => p.StoreTransactionRequestDetailCode == item.StoreTransactionRequestDetailCode).ToList()
                    .ForEach(p => {
                        p.WF_StoreTransactionRequests = null;
                        p.ItemName = CurrentLanguage == Languages.Arabic ?  itemCard.Arabic_Name : itemCard.Name;
                        p.UnitName = CurrentLanguage == Languages.Arabic ?  itemUnit.Arabic_Name : itemUnit.Name;
                        p.QuantitySupplied =
                            p.QuantitySupplied.HasValue ? p.QuantitySupplied : 0;
                        });
            }

            // When the signature id is not on the request, StepNumber falls back to 0 and the
            // inverse comment to null.
            var signature =
                request.WF_MasterRequestsSignature.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            model.StepNumber = signature?.StepNumber ?? 0;
            model.SignatureCommentInverse = signature?.SignatureCommentInverse;
            request.CreatedByUser = CurrentLanguage == Languages.Arabic
                ? request.CreationSecurityUser.Arabic_Name
                : request.CreationSecurityUser.Name;
            ViewBag.RequestModel = request;
            // Records whether the track is ordered, for the permission rule in POST Save.
            StoreRequestTrackIsOrdered = request.WF_Track.IsOrdered;

            // The same mandatory-comment flags as Index, for the partial view's own client-side
            // checks.
            var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestType = requestTypeRepository.GetById(RequestTypeInt);
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;

            return PartialView(model);
        }

        /// <summary>
        /// Returns false with errorMessage set by the first rule that fails. The comment rules
        /// depend on the decision value. Refused and approved decisions consult the request-type
        /// flags, and value 3 always needs a comment. Value 0 is then rejected. Finally the stored
        /// signature's Turn must be neither 1 nor 2, and its UserCode must match the current user.
        /// Example: Approved 3 with an empty comment returns SignatureCommentInverseRequired
        /// whatever the request-type settings are.
        /// </summary>
        private bool validateSaveSignature(MasterRequestsSignatureModel dto, ref string errorMessage)
        {
            // The else-if chain runs only one comment check, and a non-empty comment skips all
            // three of them.
            if (dto.Approved == (byte)ApprovedValues.Refused && String.IsNullOrEmpty(dto.SignatureComment))
            {
                var requestTypeRepositor = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                var isComentMandatory =
                    requestTypeRepositor.CheckSignatureRefusedComentMandatory(RequestTypeInt);
                if (isComentMandatory)
                {
                    errorMessage = WFCommonRes.MsgSignatureRefusedComentMandatory;
                    return false;
                }
            }
            else if (dto.Approved == (byte)ApprovedValues.Approved && String.IsNullOrEmpty(dto.SignatureComment))
            {
                var requestTypeRepositor = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                var isComentMandatory =
                    requestTypeRepositor.CheckSignatureApprovedComentMandatory(RequestTypeInt);
                if (isComentMandatory)
                {
                    errorMessage = WFCommonRes.MsgSignatureApprovedComentMandatory;
                    return false;
                }
            }
            else if (dto.Approved == 3 && String.IsNullOrEmpty(dto.SignatureComment))
            {
                errorMessage = WFCommonRes.SignatureCommentInverseRequired;
                return false;
            }

            // The pending value 0 is never accepted as a decision.
            if (dto.Approved == 0)
            {
                errorMessage = WFCommonRes.ApprovedActionCantBePending;
                return false;
            }

            // Checks turn and ownership against the stored signature, not the posted model, so a
            // client cannot claim a turn it does not hold.
            var masterRequestsSignatureRepository = new MasterRequestsSignatureRepository(ConnectionString, CurrentLanguage);
            var dbSignature =
                masterRequestsSignatureRepository.GetSignaturesById(dto.MasterRequestSignatureCode);
            // POST Save writes Turn = 1 into the model it hands to the repository, so a signature
            // stored with Turn 1 is refused here as already acted on. Turn 2 is refused as not yet
            // this signer's turn. Any other value goes on to the user check.
            if (dbSignature.Turn == 1)
            {
                errorMessage = WFCommonRes.SignatureActionTaken;
                return false;
            }

            if (dbSignature.Turn == 2)
            {
                errorMessage = WFCommonRes.SignatureNotPendingYourTurn;
                return false;
            }

            if (dbSignature.UserCode != CurrentUser.UserCode)
            {
                errorMessage = WFCommonRes.SignatureNotPendingInThisUser;
                return false;
            }

            return true;
        }
        //POST StoreRequestSignature/Save
        [HttpPost]
        public ActionResult Save(MasterRequestsSignatureModel model)
        {
            // Needs the save menu permission. A second check applies only to decision value 3 on
            // tracks that GET Save marked as ordered, and only then requires the approve
            // permission.
            if (!CommonHelper.CheckAuthorization((int) SystemMenus.Store_Request_Closure_Save))
                return View(UnAuthorized);

            if (!CommonHelper.CheckAuthorization((int)SystemMenus.Store_Request_Closure_Approve) && model.Approved == 3 && StoreRequestTrackIsOrdered)
                return View(UnAuthorized);

            try
            {
                // Value 0 is turned away before validation with a prompt to pick another option.
                if (model.Approved == 0)
                    return Json(new AjaxResult<bool, string>(false, ValidationMessageRes.SelectAnotherOption));

                string err = "";
                if (!validateSaveSignature(model, ref err))
                    return Json(new AjaxResult<bool, string>(false, err));

                // Get Old Entity for Auditing
                var repository = new StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);

                // Snapshots are taken before anything is written, so LogData can pair each old
                // signature with its new state. They are loaded only when auditing is on.
                var oldSignatures = new List<MasterRequestsSignatureModel>();

                if (AppSettings.AuditingDataEnabled)
                    oldSignatures.AddRange(repository.GetAll(model.MasterRequestCode));

                // The signature is stamped with the client's local time in three forms: the date,
                // an HH:mm:ss string, and a Hijri date derived from the same value.
                var date = GetClientDateTime(DateTime.UtcNow);

                model.SignatureDate = date;
                model.SignatureTime = date.ToString("HH:mm:ss");
                model.SignatureDateHijri = DateUtilities.ConvertDateToHijri(date);
                model.UserCode = CurrentUser.UserCode;
                model.Turn = 1;

                var requestTypeRepositor = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                var requestType =
                    requestTypeRepositor.GetById(RequestTypeInt);
                var trackRepository = new TrackRepository(ConnectionString, CurrentLanguage);
                var request = repository.GetById(model.MasterRequestCode);
                var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                var signer = employeeRepository.GetEmployeeByUserType(userType: (int)EmployeeTypes.User, userId: CurrentUser.UserCode);
                // Compares the step being signed with the highest step on the request to detect
                // the final signature. A signature code that is not on the request makes the
                // StepNumber access throw, which the catch block below reports as GeneralError.
                var maxStepNumber = request.WF_MasterRequestsSignature.Select(x => x.StepNumber).Max();
                var currentStepNumber = request.WF_MasterRequestsSignature.FirstOrDefault(x => x.MasterRequestSignatureCode == model.MasterRequestSignatureCode).StepNumber;
                // The link inserted into every email body built in this action.
                var  signatureLink = GetSignatureLink(RequestTypeInt, request.MasterRequestCode.GetValueOrDefault());
                
                // Before the signature is saved, the final step may email each user type listed on
                // the track. The list is a comma-separated string of ints, for example "3,7" gives
                // types 3 and 7. For each type, the receiver is found relative to the request
                // creator's employee code.
                if (maxStepNumber == currentStepNumber && requestType.SendEmailNotification)
                {
                    var track = trackRepository.GetById(request.TrackCode);
                    if (!String.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                    {
                        var userTypes = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse)
                            .ToList();
                        foreach (var toEmpType in userTypes)
                        {
                            var fromEmpCode = employeeRepository.GetEmployeeCodeByUserId(request.CreatedBy);

                            var receiver = employeeRepository.GetEmployeeByUserType(fromEmpCode, toEmpType);
                            // A missing receiver stops the whole save with an error unless the
                            // track allows skipping it. Emails already sent for earlier types in
                            // the list are not withdrawn.
                            if (receiver == null && (!track.SkippSendEmailAfterTrack))
                                return Json(new AjaxResult<bool, string>(false,
                                    WFCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist));

                            if (receiver != null)
                            {
                                var emailTemplate = MailBody(signatureLink, request, model.Approved, signer, receiver, track.EmailUserTypeAfterTrackTemplateCode);
                                SendMail(receiver, emailTemplate, request);
                            }
                          
                        }
                    }
                }

                // Reloads the stored signature to get its step number for the storekeeper check.
                var signatureModel = repository.GetSignaturesById(model.MasterRequestSignatureCode);

                // An approval whose next step belongs to a storekeeper goes through
                // UpdateStoreUserSignature instead of SaveSignature. Each non-zero user code it
                // returns is notified, with decision 0 so MailBody keeps its default template.
                if (repository.IsNextSignatureStoreKeeper(signatureModel.StepNumber, model.MasterRequestCode) &&
                    model.Approved == (byte)ApprovedValues.Approved)
                {
                    var updatedSignatures = repository.UpdateStoreUserSignature(model);

                    if (repository.OperationResult > 0)
                    {
                        foreach (var signature in updatedSignatures)
                        {
                            if (signature != 0)
                            {
                                if (requestType.SendEmailNotification)
                                {
                                    var employee = employeeRepository.GetEmployeeByUserType(userId: signature);
                                    var emailTemplate = MailBody(signatureLink, request, 0, signer,employee);
                                    SendMail(employee, emailTemplate, request);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // SaveSignature returns the next signer's user code, or 0 when no signer
                    // follows.
                    var nextSignatureUserCode = 0;
                    var enumCode = repository.SaveSignature(model, (RequestType) RequestTypeInt,
                        out nextSignatureUserCode);


                    if (repository.OperationResult > 0)
                    {
                        // With DepartmentApproval 1 and an address configured on the track, the
                        // track's template is sent to that raw address. The address travels in an
                        // otherwise empty EmployeeModel.
                        if (request.DepartmentApproval == 1)
                        {
                            var track = trackRepository.GetById(request.TrackCode);
                            if (!String.IsNullOrEmpty(track.SendEmailAfterTrack))
                            {
                                var dto = new EmployeeModel();
                                var emailTemplate = MailBody(signatureLink, request, model.Approved, signer, null, track.EmailAfterTrackTemplateCode);
                                dto.EMail = track.SendEmailAfterTrack;
                                SendMail(dto, emailTemplate, request);
                            }
                        }

                        // A non-zero code means another signer is waiting and is notified. Zero
                        // with an approval means the chain is finished, and the creator is
                        // notified.
                        if (enumCode != 0)
                        {
                            if (requestType.SendEmailNotification)
                            {
                                var employee = employeeRepository.GetEmployeeByUserType(userId: enumCode);
                                var emailTemplate = MailBody(signatureLink, request, 0, signer,employee);
                                SendMail(employee, emailTemplate, request);
                            }
                        }
                        else
                        {
                            // that was the last signature so the workflow is done
                            if (model.Approved == (byte)ApprovedValues.Approved)
                            {
                                // Send final notification to the request owner that their request Apporved
                                if (requestType.SendEmailNotification)
                                {
                                    var employee = employeeRepository.GetEmployeeByUserType(userId: request.CreatedBy);
                                    var emailTemplate = MailBody(signatureLink, request, model.Approved, signer,employee);
                                    SendMail(employee, emailTemplate, request);
                                }
                            }
                        }
                    }
                }



                // OperationResult reflects whichever repository call ran in the branch above. Only
                // a positive result triggers the creator email, audit logging and the success
                // reply.
                if (repository.OperationResult > 0)
                {
                    if (requestType.SendEmailNotification)
                    {
                        var employee = employeeRepository.GetEmployeeByUserType(userId: request.CreatedBy);
                        var emailTemplate = MailBody(signatureLink, request, model.Approved, signer,employee);
                        SendMail(employee, emailTemplate, request);
                    }

                    // A refusal goes through this block as well as the one above. Both use the
                    // same MailBody arguments.
                    if (model.Approved == (byte)ApprovedValues.Refused)
                    {
                        if (requestType.SendEmailNotification)
                        {
                            var employee = employeeRepository.GetEmployeeByUserType(userId: request.CreatedBy);
                            var emailTemplate = MailBody(signatureLink, request, model.Approved, signer,employee);
                            SendMail(employee, emailTemplate, request);
                        }
                    }
                    // The request's DepartmentApproval value goes to LogData, which may add a
                    // separate audit entry for it.
                    if (AppSettings.AuditingDataEnabled)
                        LogData(model.MasterRequestCode, oldSignatures, request.DepartmentApproval);


                    var result = new AjaxResult<bool, string>(true, ValidationMessageRes.SaveSuccessWithSendingEmail);

                    // The workflow hub is notified before the success reply, so other clients see
                    // the change.
                    StartWorkFlowHub(RequestTypeEnum);
                    return Json(result);
                }

                // When OperationResult is not positive, the hub is still notified, and the method
                // falls through to the SaveFailed reply.
                StartWorkFlowHub(RequestTypeEnum);
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported as GeneralError. Emails sent before the
                // failure have already gone.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error,
                    "Save Store Request Signature Error");
                return Json(new AjaxResult<bool, string>(false, ValidationMessageRes.GeneralError));
            }

            return Json(new AjaxResult<bool, string>(false, ValidationMessageRes.SaveFailed));
        }

        /// <summary>
        /// Request, user and connection strings are captured on the request thread before the
        /// background thread starts. The thread reloads the signatures and compares them with the
        /// snapshots taken before the save.
        /// </summary>
        private void LogData(int StoreRequestId,
            List<MasterRequestsSignatureModel> oldSignatures, byte departmentApproval)
        {
            var httpRequest = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var thread = new Thread(t =>
            {
                // Get New Entity for Auditing 
                var repository = new StoreTransactionRequestsRepository(connectionString, CurrentLanguage);
                var newSignatures = repository.GetAll(StoreRequestId);
                var lstLogingModels = new List<LoggingModel>();

                foreach (var newEntity in newSignatures)
                {
                    // Single needs exactly one old snapshot per new signature code. Because the
                    // snapshots come from the same GetAll call before the save, each code is
                    // expected once.
                    var oldEntity = oldSignatures.Single(p =>
                        p.MasterRequestSignatureCode == newEntity.MasterRequestSignatureCode);

                    lstLogingModels.Add(new LoggingModel
                    {
                        Remarks = "Updating Store request Signatures",
                        RemarksAr = "تعديل اعتمادات طلب مخزن",
                        AuditType = AuditTypes.Modification,
                        OldEntity = oldEntity,
                        NewEntity = newEntity
                    });
                }

                // A non-zero DepartmentApproval adds one more entry recording the change from 0 to
                // the given value on the request itself.
                if (departmentApproval != 0)
                {
                    lstLogingModels.Add(new LoggingModel
                    {
                        Remarks = "Updating Store request Signatures",
                        RemarksAr = "تعديل اعتمادات طلب مخزن",
                        AuditType = AuditTypes.Modification,
                        OldEntity = new MasterRequestsModel
                        {
                            MasterRequestCode = StoreRequestId,
                            DepartmentApproval = 0
                        },
                        NewEntity = new MasterRequestsModel
                        {
                            MasterRequestCode = StoreRequestId,
                            DepartmentApproval = departmentApproval
                        }
                    });
                }

                // All entries go to LogAsync in one call, under Masar_Menu.
                LogAsync(httpRequest, userCode, SystemMenus.Masar_Menu, lstLogingModels, connectionString,
                    loggingConnectionString);
            });
            // A background thread does not keep the process alive, and the HTTP response does not
            // wait for it.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Wraps a single recipient in a list for the shared send helper. It passes the request
        /// type, track and request code, with the code defaulting to 0 when null.
        /// </summary>
        private void SendMail(EmployeeModel employee, EmailTemplateModel emailTemplate, MasterRequestsModel model)
        {
            var employees = new List<EmployeeModel>() {employee};
            string imagePath = null;
            SendMailWithEmbeddedImagesAsync((RequestType) RequestTypeInt, model.TrackCode, employees, null, null,
                emailTemplate.Subject, emailTemplate.Body, model.MasterRequestCode.GetValueOrDefault(), imagePath);
        }

        /// <summary>
        /// The decision value chooses the template: 2 uses the rejected template, 3 the on-hold
        /// one, and any other value, including 0 used for next-signer mails, keeps the approved
        /// default. That template is looked up by the creator's employee level. A non-null
        /// after-track template code replaces it, loaded by id alone.
        /// </summary>
        private EmailTemplateModel MailBody(string signatureLink, MasterRequestsModel model, byte emptype,
            EmployeeModel signatoryEmployee, EmployeeModel receiverUser, int? afterTrackEmailTemplateCode = null)
        {
            var repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var traineeEmployee = repository.GetEmployeeByUserType(userType: (int) EmployeeTypes.User,
                userId: (int) model.CreatedBy);

            var emailTemplateCode = EmailTemplateCodes.TrainingRequestApproved;
            switch (emptype)
            {
                case 2:
                    emailTemplateCode = EmailTemplateCodes.TrainingRequestRejected;
                    break;
                case 3:
                    emailTemplateCode = EmailTemplateCodes.TrainingRequestOnHold;
                    break;
            }

            var emailTemplateRepository = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            // A creator with no LevelCode is looked up with level 0.
            var emailTemplate = emailTemplateRepository.GetEmailTemplate((int) emailTemplateCode,
                traineeEmployee.LevelCode.GetValueOrDefault());

            if (afterTrackEmailTemplateCode != null)
            {
                emailTemplate = emailTemplateRepository.GetById(afterTrackEmailTemplateCode.Value);
            }

            // Set employee names
            var fields = new StoreRequestFields
            {
                RequestDate = model.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                RequestContent = model.Notes,
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
                ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name,
                ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name,
                SignatureLink = signatureLink,
            };
            // The body is rendered with Razor against the fields object above. A missing signatory
            // or receiver becomes an empty name, and a missing request date formats as 0001-01-01.
            emailTemplate.Body = emailTemplate.Body.RazorParse(fields);
            // Templates without a subject-append code return here with the subject unchanged.
            if (!emailTemplate.SubjectAppendCode.HasValue)
                return emailTemplate;

            var subjectAppend = string.Empty;
            // Appends the creator's Arabic or English name depending on the code. Any other code
            // appends an empty string. Example: subject "Store request" and creator "Sara" give
            // "Store request Sara".
            switch (emailTemplate.SubjectAppendCode.Value)
            {
                case (int) SubjectAppendItems.EmployeeNameAr:
                    subjectAppend = traineeEmployee.Arabic_Name;
                    break;
                case (int) SubjectAppendItems.EmployeeNameEn:
                    subjectAppend = traineeEmployee.English_Name;
                    break;
            }

            emailTemplate.Subject = $"{emailTemplate.Subject} {subjectAppend}";
            return emailTemplate;
        }

        #endregion


        #region Multi Signature Actions

        /// <summary>
        /// Batch version of POST Save. It binds a JSON array through the filter and handles each
        /// signature in its own try block, so one failure does not stop the rest.
        /// </summary>
        [HttpPost]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<MasterRequestsSignatureModel>))]
        public ActionResult SaveStoreSignatureLst(List<MasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            if (!CommonHelper.CheckAuthorization((int) SystemMenus.Store_Request_Closure_Confirm_Multi))
                return View(UnAuthorized);

            // Turns true on any validation failure, failed save or exception. It only changes the
            // reply message unless the batch has exactly one item.
            var IsError = false;

            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    // Undecided rows are skipped silently and do not count as errors.
                    if (model.Approved == 0)
                    {
                        continue;
                    }

                    // The validation text is discarded here, so a rejected row shows only as an
                    // error flag in the final reply.
                    var validationError = "";
                    if (!validateSaveSignature(model, ref validationError))
                    {
                        IsError = true;
                        continue;
                    }

                    // Get Old Entity for Auditing
                    var repository = new StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);

                    var oldSignatures = new List<MasterRequestsSignatureModel>();

                    if (AppSettings.AuditingDataEnabled)
                        oldSignatures.AddRange(repository.GetAll(model.MasterRequestCode));

                    var date = GetClientDateTime(DateTime.UtcNow);

                    model.SignatureDate = date;
                    model.SignatureTime = date.ToString("HH:mm:ss");
                    model.SignatureDateHijri = DateUtilities.ConvertDateToHijri(date);
                    model.UserCode = CurrentUser.UserCode;
                    model.Turn = 1;

                    var requestTypeRepositor = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                    var requestType =
                        requestTypeRepositor.GetById(RequestTypeInt);

                    var trackRepository = new TrackRepository(ConnectionString, CurrentLanguage);
                    var request = repository.GetById(model.MasterRequestCode);
                    var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                    var signer = employeeRepository.GetEmployeeByUserType(userType: (int)EmployeeTypes.User, userId: CurrentUser.UserCode);
                    var maxStepNumber = request.WF_MasterRequestsSignature.Select(x => x.StepNumber).Max();
                    var currentStepNumber = request.WF_MasterRequestsSignature.FirstOrDefault(x => x.MasterRequestSignatureCode == model.MasterRequestSignatureCode).StepNumber;
                    var signatureLink = GetSignatureLink(RequestTypeInt, model.MasterRequestCode);

                    // Same final-step email rule as POST Save. A missing receiver returns at once
                    // and ends the whole batch, with rows before it already saved and rows after
                    // it untouched.
                    if (maxStepNumber == currentStepNumber && requestType.SendEmailNotification)
                    {
                        var track = trackRepository.GetById(request.TrackCode);
                        if (!String.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                        {
                            var userTypes = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse)
                                .ToList();
                            foreach (var toEmpType in userTypes)
                            {
                                var fromEmpCode = employeeRepository.GetEmployeeCodeByUserId(request.CreatedBy);

                                var receiver = employeeRepository.GetEmployeeByUserType(fromEmpCode, toEmpType);
                                if (receiver == null && (!track.SkippSendEmailAfterTrack))
                                    return Json(new AjaxResult<bool, string>(false,
                                        WFCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist));

                                if (receiver != null)
                                {
                                    var emailTemplate = MailBody(signatureLink, request, model.Approved, signer, receiver, track.EmailUserTypeAfterTrackTemplateCode);
                                    SendMail(receiver, emailTemplate, request);
                                }

                            }
                        }
                    }

                    var signatureModel = repository.GetSignaturesById(model.MasterRequestSignatureCode);

                    // Same storekeeper branch as POST Save. The emails below are sent without
                    // checking requestType.SendEmailNotification.
                    if (repository.IsNextSignatureStoreKeeper(signatureModel.StepNumber, model.MasterRequestCode) &&
                        model.Approved == (byte)ApprovedValues.Approved)
                    {
                        var updatedSignatures = repository.UpdateStoreUserSignature(model);

                        if (repository.OperationResult > 0)
                        {
                            foreach (var signature in updatedSignatures)
                            {
                                if (signature != 0)
                                {
                                    var employee = employeeRepository.GetEmployeeByUserType(userId: signature);
                                    var emailTemplate = MailBody(signatureLink, request, 0, signer, employee);
                                    SendMail(employee, emailTemplate, request);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Unlike POST Save, this path sends no after-track email on
                        // DepartmentApproval.
                        var nextSignatureUserCode = 0;
                        var enumCode = repository.SaveSignature(model, (RequestType)RequestTypeInt,
                            out nextSignatureUserCode);

                        if (repository.OperationResult > 0)
                        {
                            if (enumCode != 0)
                            {
                                var employee = employeeRepository.GetEmployeeByUserType(userId: enumCode);
                                var emailTemplate = MailBody(signatureLink, request, 0, signer, employee);
                                SendMail(employee, emailTemplate, request);
                            }
                            else
                            {
                                if (model.Approved == (byte)ApprovedValues.Approved)
                                {
                                    var employee = employeeRepository.GetEmployeeByUserType(userId: request.CreatedBy);
                                    var emailTemplate = MailBody(signatureLink, request, model.Approved, signer, employee);
                                    SendMail(employee, emailTemplate, request);
                                }
                            }
                        }
                    }


                    // A non-positive OperationResult marks the row as an error but keeps the loop
                    // going.
                    if (repository.OperationResult > 0)
                    {
                        var employee = employeeRepository.GetEmployeeByUserType(userId: request.CreatedBy);
                        var emailTemplate = MailBody(signatureLink, request, model.Approved, signer, employee);
                        SendMail(employee, emailTemplate, request);

                        if (model.Approved == (byte)ApprovedValues.Refused)
                        {
                            var employee2 = employeeRepository.GetEmployeeByUserType(userId: request.CreatedBy);
                            var emailTemplate2 = MailBody(signatureLink, request, model.Approved, signer, employee2);
                            SendMail(employee2, emailTemplate2, request);
                        }
                        if (AppSettings.AuditingDataEnabled)
                            LogData(model.MasterRequestCode, oldSignatures, request.DepartmentApproval);

                        // if one of the sending request success then we don't need to display error alert 
                    }
                    else
                    {
                        IsError = true;
                    }
                }
                catch (Exception ex)
                {
                    IsError = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error,
                        "Save Store Request Signature Error");
                }
            }

            // Only a one-item batch reports an error as failure. Larger batches report success
            // with an error note. Example: three rows with one failure gives true with
            // SaveSuccessWithEmailAndErrorinSomeRows. An empty list gives plain success.
            if (IsError && lstRequestSignatureModel.Count == 1)
            {
                return Json(new AjaxResult<bool, string>(false, ValidationMessageRes.SaveFailed));
            }

            StartWorkFlowHub(RequestTypeEnum);

            var result = new AjaxResult<bool, string>(true,
                IsError
                    ? ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows
                    : ValidationMessageRes.SaveSuccessWithSendingEmail);

            return Json(result);
        }

        #endregion

        #region Store Transaction Actions

        /// <summary>
        /// Stores the ids that the GET StoreTransaction action reads back by cast. Calling it first
        /// is required, because a missing Session entry makes that cast throw.
        /// </summary>
        public ActionResult SetSessionVariable(int id, int requestId)
        {
            Session["sigId"] = id;
            Session["requestId"] = requestId;

            return Json(new AjaxResult<bool>(true));
        }

        public async Task<ActionResult> StoreTransaction()
        {
            if (!CommonHelper.CheckAuthorization((int) SystemMenus.Store_Request_Closure_Confirm))
                return View(UnAuthorized);

            // Both values come from Session, not from query parameters, so they reflect the last
            // SetSessionVariable call in this session.
            var id = (int) Session["sigId"];
            var requestId = (int) Session["requestId"];
            // The transaction is always a store-request output that transfers to another store.
            var transactionTypeCode = (int)TransactionsTypes.StoreRequestOutput;
            var indicatorType = (byte)StoreTransactionIndicatorType.TransferToAnotherStore;




            var transactionType = await _apiWorkFlowService.GetTransactionType(transactionTypeCode);
            ViewBag.transactionType = CurrentLanguage == Languages.Arabic ? transactionType.Response.Arabic_Name : transactionType.Response.Name;
            ViewBag.transactionColor = transactionType.Response.Color;
            ViewBag.ShownPrice = transactionType.Response.ShownPrice;

            var itemCard = await _apiWorkFlowService.GetItemCard();
            // Null item and unit lists from the API become empty lists, so the view can enumerate
            // them.
            ViewBag.ItemCard = itemCard.Response ?? new List<ItemCardModel>();

            var itemUnit = await _apiWorkFlowService.GetItemUnit();
            ViewBag.ItemUnit = itemUnit.Response ?? new List<ItemUnitModel>();

            // The user's privilege on this transaction type decides whether the view allows
            // editing and shows prices.
            var transactionTypeUserPrivilege = await _apiWorkFlowService.GetTransactionTypeUserPrivilege(transactionTypeCode, CurrentUser.UserCode);
            ViewBag.CanEdit = transactionTypeUserPrivilege.Response.CanEdit;
            ViewBag.ViewPrice = transactionTypeUserPrivilege.Response.ViewPrice;

            var repository = new StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);
            var request = repository.GetById(requestId);

            var model = new StoreTransactionMasterModel();
            model.TransactionDate = GetClientDateTime(DateTime.UtcNow);
            model.TransactionTypeCode = transactionTypeCode;
            model.MasterRequestSignatureCode = id;
            model.MasterRequestCode = requestId;
            // The serial number is requested for the source store, which becomes the transaction
            // store. The request's store becomes the destination. A null FromStoreCode becomes 0.
            var serialResponse = await _apiWorkFlowService.GetTransactionSerialNo(request.WF_StoreTransactionRequests.FromStoreCode.GetValueOrDefault(), transactionTypeCode);
            model.StoreTransactionMasterSerial = serialResponse.Response;
            model.TransactionStoreCode = request.WF_StoreTransactionRequests.FromStoreCode.GetValueOrDefault();
            model.TransactionToStoreCode = request.WF_StoreTransactionRequests.StoreCode;


            var store = await _apiWorkFlowService.GetStore(request.WF_StoreTransactionRequests.StoreCode);
            ViewBag.StoreName = CurrentLanguage == Languages.English
                ? store.Response.Name
                : store.Response.Arabic_Name;

            var fromStore = await _apiWorkFlowService.GetStore(request.WF_StoreTransactionRequests.FromStoreCode);
            ViewBag.FromStoreName = CurrentLanguage == Languages.English
                ? fromStore.Response.Name
                : fromStore.Response.Arabic_Name;

            // Same per-detail enrichment as GET Save: two API calls per line, language-specific
            // names, and a null supplied quantity shown as 0.
            foreach (var item in request.WF_StoreTransactionRequests.WF_StoreTransactionRequestsDetails)
            {
                var responseItemCard = await _apiWorkFlowService.GetItemCard(item.ItemCode);
                var itemCardDetial = responseItemCard.Response;

                var responseUnit = await _apiWorkFlowService.GetItemUnit(item.ItemUnitCode.GetValueOrDefault());
                var itemUnitDetial = responseUnit.Response;

                request.WF_StoreTransactionRequests.WF_StoreTransactionRequestsDetails
                    .Where(p => p.StoreTransactionRequestDetailCode == item.StoreTransactionRequestDetailCode).ToList()
                    .ForEach(p => {
                        p.WF_StoreTransactionRequests = null;
                        p.ItemName = CurrentLanguage == Languages.Arabic ?  itemCardDetial.Arabic_Name : itemCardDetial.Name;
                        p.UnitName = CurrentLanguage == Languages.Arabic ?  itemUnitDetial.Arabic_Name : itemUnitDetial.Name;
                        p.QuantitySupplied =
                            p.QuantitySupplied.HasValue ? p.QuantitySupplied : 0;
                    });
            }

            request.CreatedByUser = CurrentLanguage == Languages.Arabic
                ? request.CreationSecurityUser.Arabic_Name
                : request.CreationSecurityUser.Name;

            ViewBag.RequestModel = request;
            // Clears the TempData detail dictionary, so the grid for this page starts empty.
            StoreTransactionDetailsList = null;

            model.IndicatorType = (int) indicatorType;
            return View(model);
        }

        [HttpPost]
        public async Task<ActionResult> StoreTransaction(StoreTransactionMasterModel model)
        {
            if (!CommonHelper.CheckAuthorization((int) SystemMenus.Store_Request_Closure_Save))
                return View(UnAuthorized);
            // Model validation errors are returned as JSON before any repository or API work.
            if (!ModelState.IsValid)
                return Json(new AjaxResult<bool, string>(false, GetModelError()));
            try
            {
                var repository = new StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);

                // Get Old Entity for Auditing 
                var oldSignatures = new List<MasterRequestsSignatureModel>();
                // The old signatures are snapshotted before the save. The entries are loaded only
                // when auditing is on, and nothing in this action logs them.
                if (AppSettings.AuditingDataEnabled)
                    oldSignatures.AddRange(repository.GetAll(model.MasterRequestCode.GetValueOrDefault()));

                // The signature must belong to the current user and to the posted request id, or
                // nothing is saved.
                var signatureModel = repository.GetSignaturesById(model.MasterRequestSignatureCode);
                if (signatureModel.UserCode != CurrentUser.UserCode || signatureModel.MasterRequestCode != model.MasterRequestCode)
                    return Json(new AjaxResult<bool, string>(false, WFCommonRes.SignatureNotPendingInThisUser));
                var date = GetClientDateTime(DateTime.UtcNow);

                signatureModel.SignatureDate = date;
                signatureModel.SignatureTime = date.ToString("HH:mm:ss");
                signatureModel.SignatureDateHijri = DateUtilities.ConvertDateToHijri(date);
                signatureModel.UserCode = CurrentUser.UserCode;

                var request = repository.GetById(model.MasterRequestCode.GetValueOrDefault());

                // Adds each posted line's quantity to QuantitySupplied on every request detail
                // with the same item and unit. Example: supplied 4 and posted 3 gives 7. Two
                // posted lines for the same item and unit both add.
                var StoreTransactionDetail = request.WF_StoreTransactionRequests.WF_StoreTransactionRequestsDetails;
                foreach (var item in model.StoreTransactionDetails)
                {
                    StoreTransactionDetail.Where(p => p.ItemCode == item.ItemCode && p.ItemUnitCode == item.UnitCode)
                        .ForEach(p =>
                            p.QuantitySupplied = (p.QuantitySupplied ?? 0) + item.Quantity);
                }

                // A posted master code means an existing transaction is edited through the API.
                // Otherwise a new one is added.
                if (model.StoreTransactionMasterCode != null)
                {
                    var response = await _apiWorkFlowService.EditStoreTransaction(model,model.StoreTransactionMasterCode);
                    // The signature and the supplied quantities are written only after the API
                    // reports success. A failed API call leaves them unchanged.
                    if (response.IsSucceded)
                        repository.SaveStoreUserSignature(signatureModel, StoreTransactionDetail);
                    return response.IsSucceded ? Json(new AjaxResult<bool, string>(true, ValidationMessageRes.SaveSuccess))
                        : this.ResponseFailedMessage<StoreTransactionRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiWorkFlowService.AddStoreTransaction(model);
                    if (response.IsSucceded)
                        repository.SaveStoreUserSignature(signatureModel, StoreTransactionDetail);
                    // On success the reply includes the serial the API assigned to the new
                    // transaction.
                    var serialNo = response.Response.StoreTransactionMasterSerial;
                    return response.IsSucceded ? Json(new AjaxResult<bool, string>(true, string.Format(StoreTransactionRes.SaveSuccessWithSerial,serialNo)))
                        : this.ResponseFailedMessage<StoreTransactionRes>(response.Message, response.StatusCode);

                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged under a transaction-specific category and returned as
                // GeneralError.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error,
                    "Save Store Transaction Error");
                return Json(new AjaxResult<bool, string>(false, ValidationMessageRes.GeneralError));
            }
        }

        public JsonResult AddStoreTransactionDetails(StoreTransactionDetailModel model)
        {
            // A non-empty StrExpireDate string is converted and wins. Otherwise the nested
            // detail's ExpireDate is used.
            var expireDate = string.IsNullOrEmpty(model.StrExpireDate) ? model.StoreTransactionDetail.ExpireDate : Convert.ToDateTime(model.StrExpireDate);
            // Lines merge when item, unit and expiry date all match. Example: an existing quantity
            // of 2 and a posted 5 give 7. The increase is made on the objects held in the stored
            // dictionary.
            var exist = StoreTransactionDetailsList.Values.Any(p =>
                p.ItemCode == model.ItemCode && p.UnitCode == model.UnitCode && p.ExpireDate == expireDate);

            if (exist)
                StoreTransactionDetailsList.Values.Where(p =>
                        p.ItemCode == model.ItemCode && p.UnitCode == model.UnitCode && p.ExpireDate == expireDate).ToList()
                    .ForEach(p => p.Quantity = p.Quantity + model.Quantity);
            else
            {
                var detailsList = StoreTransactionDetailsList;
                // A new key is one more than the largest existing key. DefaultIfEmpty yields 0 on
                // an empty dictionary, so the first line gets key 1. The dictionary is assigned
                // back so a freshly created one is kept.
                detailsList.Add(detailsList.Keys.DefaultIfEmpty().Max() + 1, new StoreTransactionDetailModel
                {
                    ItemCode = model.ItemCode,
                    UnitCode = model.UnitCode,
                    Quantity = model.Quantity,
                    Unit = model.Unit,
                    UnitPrice = model.UnitPrice,
                    NoteAr = model.StoreTransactionDetail.NoteAr,
                    NoteEn = model.StoreTransactionDetail.NoteEn,
                    ExpireDate = expireDate,
                    StoreTransactionMasterCode = model.StoreTransactionMasterCode
                });
                StoreTransactionDetailsList = detailsList;
            }

            return Json(new AjaxResult<bool, string>(true, ValidationMessageRes.SaveSuccess), JsonRequestBehavior.AllowGet);
        }

        public JsonResult RemoveStoreTransactionDetail(int itemCode, int unitCode)
        {
            // Takes the first key whose line matches item and unit, whatever its expiry date. With
            // no match, FirstOrDefault gives 0, and since keys start at 1 nothing is removed.
            var index = StoreTransactionDetailsList.ToList()
                .Where(p => p.Value.ItemCode == itemCode && p.Value.UnitCode == unitCode).Select(p => p.Key)
                .FirstOrDefault();

            if (StoreTransactionDetailsList.ContainsKey(index))
                StoreTransactionDetailsList.Remove(index);

            return Json(true, JsonRequestBehavior.AllowGet);
        }

        public JsonResult ClearStoreTransactionDetail()
        {
            // Storing null empties the list in practice, because the getter then returns a new
            // empty dictionary.
            StoreTransactionDetailsList = null;
            return Json(true, JsonRequestBehavior.AllowGet);
        }
        public ActionResult StoreTransactionDetails_Read([DataSourceRequest] DataSourceRequest request)
        {
            if (StoreTransactionDetailsList.Count == 0)
            {
                Json(new List<StoreTransactionMasterModel>().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }

            // Sends the line values, not the keys, through Kendo's paging and sorting.
            return Json(StoreTransactionDetailsList.Select(p => p.Value).ToDataSourceResult(request),
                JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region Get Items

        /// <summary>
        /// Output caching keeps the response for 60 seconds, which makes repeated calls for the
        /// same request id cheap.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetItemCardRequest(int requestId)
        {
            var repository = new StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);
            var requestModel = repository.GetById(requestId);
            // The full item catalog from the API is narrowed to the items on this request. Each is
            // labelled "serial - name", and its default unit is taken from the unit flagged as
            // default.
            var ItemCardCodes = requestModel.WF_StoreTransactionRequests.WF_StoreTransactionRequestsDetails.Select(p => p.ItemCode)
                .ToList();
            var response = await _apiWorkFlowService.GetItemCard();
            var result = response.Response.Where(p=>ItemCardCodes.Contains(p.ItemCardCode.GetValueOrDefault())).Select(s =>
                new ItemCardModel
                {
                   ItemCardCode = s.ItemCardCode,
                   Name = s.ItemCardSerial+" - "+s.Name ,
                   Arabic_Name = s.ItemCardSerial+" - "+s.Arabic_Name,
                   HaveExpireDate = s.HaveExpireDate,
                   DefaultItemUnitCode = s.ItemCardUnit.FirstOrDefault(p => p.IsDefault).ItemUnitCode,

                }).ToList();
            return Json(result, JsonRequestBehavior.AllowGet);
        }


        public async Task<ActionResult> GetItemUnitByCard(int? itemCardCode, int masterRequestCode)
        {

            // A null card code is sent to the API as 0. The units returned are then narrowed to
            // those the request uses for that item.
            var response = await _apiWorkFlowService.GetItemUnitByCard(itemCardCode.GetValueOrDefault());
            var repository = new StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);
            var request = repository.GetById(masterRequestCode);
            var itemUnitCodes = request.WF_StoreTransactionRequests.WF_StoreTransactionRequestsDetails.Where(p => p.ItemCode == itemCardCode)
                .Select(p => p.ItemUnitCode).ToList();
            var result = response.Response.Where(p => itemUnitCodes.Contains(p.ItemUnitCode));

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        #endregion

    }
}
