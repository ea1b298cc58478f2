/*
 * An MVC controller for client transfer workflow requests. It lists requests in a Kendo grid,
 * creates, edits, deletes and cancels them, and shows their details and signature status, passing
 * every data operation to the injected workflow API service. Write actions answer with a JSON
 * Tuple<bool, string> of status and message. After a write, the workflow hub is started for this
 * request type.
 */
using Kendo.Mvc.UI;
using Models.WorkFlow;
using Models.WorkFlow.ClientRequestsDto;
using Models.WorkFlow.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using BLL.Base;
using ERPWeb.Helper;
using Models.Base;
using Models.Base.Resources;
using SST.Integration.Dto;
using static BLL.Base.LogInterface;
using Kendo.Mvc.Extensions;
using Models.Personal;
using System.Web;
using System.IO;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class ClientTransferRequestController : WorkFlowBaseController
    {
        /// <summary>
        /// The same request type is kept in two forms: the enum is passed to StartWorkFlowHub, and
        /// the int goes into header data, search filters and the saved model.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.ClientTransferRequest;
        private const int RequestTypeInt = (int)RequestType.ClientTransferRequest;
        private readonly IApiWorkFlowService _apiWFService;
        #region ctor
        public ClientTransferRequestController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // This sets header data on the injected service's integration manager when the
            // controller is built, so later API calls made through this service carry this request
            // type.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }
        #endregion
        #region ActionMethods

        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {

            var branchRepository = new BLL.ConsolidatedDashboard.BranchRepository(AppConnectionString, ClientCode, CurrentLanguage);
            ViewBag.Branches = branchRepository.GetAll();
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> ClientTransferRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // These filters are set on the server after binding, so the grid only queries the
            // current user's requests of this type, whatever the client posted for these fields.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchMainType = searchModel.SrchMainType;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWFService.GetSearchClientTransferRequest(searchModel);
            // A null response becomes an empty list, so the grid receives an empty result instead
            // of failing in ToDataSourceResult.
            var result = response.Response ?? new List<ApiClientMasterRequestsModel>();
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {

            // The client-local time is taken once, and the Hijri date is converted from that same
            // value, so the two dates stamped on the model match.
            var miladyDateTime = GetClientDateTime(DateTime.UtcNow);
            ApiClientMasterRequestsModel model;
            if (id.HasValue)
            {
                WebApiResponse<ApiClientMasterRequestsModel> response = await _apiWFService.GetClientTransferRequest(id.Value);
                model = response.Response;
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, miladyDateTime, DateUtilities.ConvertDateToHijri(miladyDateTime), CurrentLanguage);
            }
            else
            {
                model = ApiClientMasterRequestsModel.CreateFactory(CurrentUser.UserCode, null, miladyDateTime, DateUtilities.ConvertDateToHijri(miladyDateTime));
                // A new request starts from the user's selected branch, with an empty navigation
                // object so the partial view can bind the transfer fields.
                model.FromBranchCode = CurrentUser.SelectedBranchId;
                model.TransferRequestNavigations = new ClientTransferRequestModel();
            }
            return PartialView(model);
        }


        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiClientMasterRequestsModel model)
        {
            var miladyDateTime = GetClientDateTime(DateTime.UtcNow);
            // An edit is refused unless the stored request exists, has no approval, is an original
            // request and was created by the current user. This check runs before model
            // validation, so a refused edit reports the "has action" message even when the posted
            // model is also invalid.
            if (model.MasterRequestCode.HasValue)
            {
                var storedResponse = await _apiWFService.GetClientTransferRequest(model.MasterRequestCode.Value);
                var storedRequest = storedResponse?.Response;
                if (storedRequest == null
                    || storedRequest.HaveAnyApproval || storedRequest.MainType != (byte)MainRequestType.OriginalRequest || storedRequest.CreatedBy != CurrentUser.UserCode
                )
                    return Json(new Tuple<bool, string>(false, WFCommonRes.MsgCantEditRequestHaveAction));
            }
            if (!ModelState.IsValid)
            {
                return Json(new Tuple<bool, string>(false, GetModelError()));
            }
            string message = string.Empty;
            bool isAdd = (!model.MasterRequestCode.HasValue);

            // The request type is overwritten on the server, so a posted value is never saved.
            model.RequestTypeCode = RequestTypeInt;
            var stagedFiles = new List<string>();

            if (model.WfMasterRequestsFiles?.Any() == true)
            {

                LocalStorageManagement _localStorageManagement = new LocalStorageManagement();

                // Each attachment is looked up by file name in the workflow attachment folder.
                // Files that exist are base64-encoded into the model and remembered for cleanup.
                // Names with no file on disk are skipped, and their posted Filebase64 is left as
                // it is.
                model.WfMasterRequestsFiles.ForEach(p =>
                {
                    var filePath = GetWorkFlowSourceFileAttachment(p.FileName);
                    if (System.IO.File.Exists(filePath))
                    {
                        var file = _localStorageManagement.ReadFile(filePath);
                        p.Filebase64 = Convert.ToBase64String(file, 0, file.Length);
                        stagedFiles.Add(filePath);
                    }
                });
            }
            var response = model.MasterRequestCode.HasValue ? await _apiWFService.EditClientTransferRequest(model, model.MasterRequestCode) :
            await _apiWFService.AddClientTransferRequest(model);

            // On failure the staged files stay on disk, so resubmitting the same form can read
            // them again.
            if (!response.IsSucceded)
                return Json(new Tuple<bool, string>(false, response.Message.ToString()));
            // Staged files are deleted only after the API has accepted the add or edit.
            stagedFiles.ForEach(System.IO.File.Delete);

            // The code returned for a new request is copied back onto the model. The reply to the
            // client is always a success tuple from here on.
            model.MasterRequestCode = response.Response.MasterRequestCode;
            message = ValidationMessageRes.SaveSuccessWithSendingEmail;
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
                var getrequestByIdresponse = await _apiWFService.GetClientTransferRequest(id);
                var request = getrequestByIdresponse.Response;
                // Deleting follows the same creator-only and no-approval rule as editing, but
                // without the original-request check. This refusal returns before
                // StartWorkFlowHub. A failed lookup here throws and is reported through the catch
                // as a general error.
                if (request.HaveAnyApproval || request.CreatedBy != CurrentUser.UserCode)
                    return Json(new Tuple<bool, string>(false, WFCommonRes.MsgCantDeleteRequestHaveAction));

                var response = await _apiWFService.RemoveClientTransferRequest(id);
                if (response.IsSucceded)
                {
                    status = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    status = false;
                    message = ValidationMessageRes.DeleteFailed;
                }


            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                WriteLog(ex.ToString(), LogCategory.Error, "Delete Client Transfer Request Request Error", false);
            }
            // The hub is started after both successful and failed removals, including those caught
            // as exceptions.
            StartWorkFlowHub(RequestTypeEnum);
            return Json(new Tuple<bool, string>(status, message));
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id, string sectionCode)
        {
            bool status = false;
            string message = string.Empty;
            var miladyDateTime = GetClientDateTime(DateTime.UtcNow);
            try
            {
                var ClientTransferRequest = new ApiClientMasterRequestsModel();
                // The cancel model is built from the id, the acting user, both dates and the
                // section code rather than loaded from the API.
                ClientTransferRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, miladyDateTime, DateUtilities.ConvertDateToHijri(miladyDateTime), sectionCode);
                var response = await _apiWFService.CancelClientRequest(ClientTransferRequest);
                // An API rejection returns the service message directly and skips the hub call.
                // Exceptions fall through to a general error, and the hub is still started.
                if (!response.IsSucceded)
                    return Json(new Tuple<bool, string>(false, response.Message.ToString()), JsonRequestBehavior.AllowGet);
                message = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                status = true;
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                WriteLog(ex.ToString(), LogCategory.Error, "Cancel Client Transfer Request Error", false);
            }
            StartWorkFlowHub(RequestTypeEnum);
            return Json(new Tuple<bool, string>(status, message), JsonRequestBehavior.AllowGet);
        }



        /// <summary>
        /// This renders the signature status partial with the signatures returned for the request
        /// id.
        /// </summary>
        public async Task<ActionResult> RequestSignaturesStatus(int id)
        {
            var response = await _apiWFService.GetClientMasterRequestsSignatures(id);
            var requestSignatures = response.Response;
            return PartialView("_ClientRequestSignaturesStatus", requestSignatures);
        }

        /// <summary>
        /// This renders the details partial with whatever model the details call returns.
        /// </summary>
        public async Task<ActionResult> Details(int id)
        {
            WebApiResponse<ApiClientMasterRequestsModel> response = await _apiWFService.GetClientTransferRequestDetails(id);
            return PartialView(response.Response);
        }
        #endregion
    }
}
