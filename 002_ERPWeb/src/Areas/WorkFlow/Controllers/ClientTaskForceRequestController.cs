/*
 * Serves the client task force request screens: grid search, create and edit form, save, delete,
 * cancel, signature status and details. Every data call goes through the injected
 * IApiWorkFlowService, whose integration header is set once to this request type in the
 * constructor. Saving first checks that a stored request can still be edited. It then reads staged
 * attachment files from local storage into base64, adds or edits through the API, and removes the
 * staged files only after success. Mutating actions answer with a Json Tuple of success flag and
 * message and call StartWorkFlowHub with the request type.
 */
using BLL.ConsolidatedDashboard;
using BLL.Logging;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.SSTWebClients;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.ClientRequestsDto;
using Models.WorkFlow.Resources;
using SST.Integration.Dto;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class ClientTaskForceRequestController : WorkFlowBaseController
    {
        /// <summary>
        /// The same request type is kept as an enum for StartWorkFlowHub and as an int for the
        /// header, search filter and saved model.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.ClientTaskForceRequest;
        private const int RequestTypeInt = (int)RequestType.ClientTaskForceRequest;
        private readonly IApiWorkFlowService _apiWFService;

        public ClientTaskForceRequestController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // Runs before any action, so every service call from this controller instance carries
            // this request type in its header.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        // GET: WorkFlow/ClientTaskForceRequest
        public ActionResult Index()
        {
            // Branches are read for the current client code and language and handed to the view
            // through ViewBag.
            BranchRepository branchRepository = new BranchRepository(base.AppConnectionString, ClientCode, CurrentLanguage);
            ViewBag.Branches = branchRepository.GetAll();
            
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> ClientTaskForceRequest_Read([DataSourceRequest] DataSourceRequest request, Models.WorkFlow.RequestSearch searchModel)
        {
            // The user and request type are overwritten on the server, so the grid only searches
            // this user's task force requests whatever values it posts.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchMainType = searchModel.SrchMainType;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWFService.GetSearchClientTaskForceRequest(searchModel);
            // A null API payload becomes an empty list, so the grid gets an empty result instead
            // of an error.
            var result = response.Response ?? new System.Collections.Generic.List<ApiClientMasterRequestsModel>();
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // The client-local time is the source of both the Gregorian stamp and its Hijri
            // conversion passed to the factories.
            var currentClientDateTime = GetClientDateTime(System.DateTime.UtcNow);
            ApiClientMasterRequestsModel model;
            if (id.HasValue)
            {
                var response = await _apiWFService.GetClientTaskForceRequest(id.Value);
                model = response.Response;
                // Edit mode stamps the loaded request with the current user, both dates and the
                // language before the form is rendered.
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, currentClientDateTime,
                    DateUtilities.ConvertDateToHijri(currentClientDateTime), CurrentLanguage);

            }
            else
            {
                model = ApiClientMasterRequestsModel.CreateFactory(CurrentUser.UserCode, null,
                    currentClientDateTime, DateUtilities.ConvertDateToHijri(currentClientDateTime));
                // A new request defaults its source branch to the user's selected branch and gets
                // an empty navigation object for the form to bind.
                model.FromBranchCode = CurrentUser.SelectedBranchId;
                model.TaskForceRequestNavigations = new ClientTaskForceRequestModel();
            }

            return PartialView(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiClientMasterRequestsModel model)
        {
            var currentClientDateTime = GetClientDateTime(System.DateTime.UtcNow);
            if (model.MasterRequestCode != null)
            {
                // The stored copy is fetched again rather than trusting the posted one. The
                // request is rejected if it is missing, has any approval, has a MainType other
                // than 0, or was created by another user.
                var storedResponse = await _apiWFService.GetClientTaskForceRequest(model.MasterRequestCode.Value);
                var storedRequest = storedResponse?.Response;
                if (storedRequest == null || storedRequest.HaveAnyApproval || storedRequest.MainType != 0 ||
                    storedRequest.CreatedBy != CurrentUser.UserCode)
                {
                    return Json(new Tuple<bool, string>(false,
                        WFCommonRes.MsgCantEditRequestHaveAction));
                }
            }
            // The lock check runs before model validation, so a locked request reports the
            // cannot-edit message even when the form is also invalid.
            if (!ModelState.IsValid)
            {
                return Json(new Tuple<bool, string>(false, GetModelError()));
            }

            var message = string.Empty;
            // The request type is forced here whatever value was posted.
            model.RequestTypeCode = RequestTypeInt;
            var stagedFiles = new System.Collections.Generic.List<string>();
            if (model.WfMasterRequestsFiles?.Any() ?? false)
            {
                var _localStorageManagement = new LocalStorageManagement();
                model.WfMasterRequestsFiles.ForEach(p =>
                {
                    // Only the file name part of the posted name is kept, so the file is always
                    // looked up inside the workflow attachment folder. Entries with no staged file
                    // keep the Filebase64 they were posted with.
                    var path = GetWorkFlowSourceFileAttachment(Path.GetFileName(p.FileName));
                    if (System.IO.File.Exists(path))
                    {
                        var status = _localStorageManagement.ReadFile(path);
                        p.Filebase64 = System.Convert.ToBase64String(status, 0, status.Length);
                        stagedFiles.Add(path);
                    }
                });
            }
            WebApiResponse<MasterRequestPostResponseModel> response = null;
            if (model.MasterRequestCode.HasValue)
            {
                // A present MasterRequestCode selects edit; otherwise the request is added as new.
                response = await _apiWFService.EditClientTaskForceRequest(model, model.MasterRequestCode);
            }
            else
            {
                response = await _apiWFService.AddClientTaskForceRequest(model);
            }

            // On failure the API message is returned and the staged files stay on disk, so the
            // same save can be retried.
            if (!response.IsSucceded)
                return Json(new Tuple<bool, string>(false, response.Message));
            // Staged copies are deleted only once the API has accepted the request.
            stagedFiles.ForEach(System.IO.File.Delete);

            model.MasterRequestCode = response.Response.MasterRequestCode;
            message = Models.Base.Resources.ValidationMessageRes.SaveSuccessWithSendingEmail;
            StartWorkFlowHub(RequestTypeEnum);
            return Json(new Tuple<bool, string>(response.IsSucceded, message));
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            bool status;
            string message;

            try
            {
                var getrequestByIdresponse = await _apiWFService.GetClientTaskForceRequest(id);
                ApiClientMasterRequestsModel request = getrequestByIdresponse.Response;
                // Deletion is refused unless the current user created the request and it has no
                // approvals. If the fetch returns no request, the null is caught below and
                // reported as a general error.
                if (request.HaveAnyApproval || request.CreatedBy != CurrentUser.UserCode)
                    return Json(new Tuple<bool, string>(false,
                        WFCommonRes.MsgCantDeleteRequestHaveAction));

                var response = await _apiWFService.RemoveClientTaskForceRequest(id);
                if (response.IsSucceded)
                {
                    status = true;
                    message = Models.Base.Resources.ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    status = false;
                    message = Models.Base.Resources.ValidationMessageRes.DeleteFailed;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = Models.Base.Resources.ValidationMessageRes.GeneralError;
                // Any exception, from fetching or removing, is logged and turned into the general
                // error message instead of being thrown.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Exception,
                    "Delete Task Force Request Request Error");
            }
            // The hub is notified after success, API failure or an exception, but not when
            // deletion was refused early.
            StartWorkFlowHub(RequestTypeEnum);
            return Json(new Tuple<bool, string>(status, message));
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id, string sectionCode)
        {
            var status = false;
            var message = string.Empty;
            var currentClientDateTime = GetClientDateTime(System.DateTime.UtcNow);
            try
            {
                var ClientTaskForceRequest = new ApiClientMasterRequestsModel();
                // The cancel model carries only the id, user, both timestamps and the section
                // code. Ownership is not checked here before calling the API.
                ClientTaskForceRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, currentClientDateTime,
                    DateUtilities.ConvertDateToHijri(currentClientDateTime), sectionCode);

                var response = await _apiWFService.CancelClientRequest(ClientTaskForceRequest);
                // An API failure returns its message without notifying the hub, while the
                // exception path below still reaches StartWorkFlowHub.
                if (!response.IsSucceded)
                    return Json(new Tuple<bool, string>(false, response.Message), JsonRequestBehavior.AllowGet);

                message = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                status = true;
            }
            catch (Exception ex)
            {
                status = false;
                message = Models.Base.Resources.ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Exception,
                    "Cancel Task Force Request Error");
            }
            StartWorkFlowHub(RequestTypeEnum);
            return Json(new Tuple<bool, string>(status, message), JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> RequestSignaturesStatus(int id)
        {
            // Signature status comes straight from the API and is rendered by the shared
            // _ClientRequestSignaturesStatus partial.
            var response = await _apiWFService.GetClientMasterRequestsSignatures(id);
            var requestSignatures = response.Response;
            return PartialView("_ClientRequestSignaturesStatus", requestSignatures);
        }

        public async Task<ActionResult> Details(int id)
        {
            // Details uses a separate details call rather than the fetch used for editing.
            ApiClientMasterRequestsModel model = (await (_apiWFService.GetClientTaskForceRequestDetails(id))).Response;
            return PartialView(model);
        }
    }
}
