/*
 * Serves the back-to-work workflow request screens: a searchable grid, a create/edit form, delete,
 * cancel, signature status, details and a report view. Every action goes through the injected
 * workflow API service, whose integration header is tagged with this request type in the
 * constructor. Saving reads any named attachments from the local workflow source folder into
 * base64 and posts the request. It deletes those local files only after the API reports success.
 * Successful adds, deletes and cancels call StartWorkFlowHub with this request type.
 */
using BLL.Base;
using Kendo.Mvc.UI;
using Models.WorkFlow;
using Models.Personal;
using Models.Base.Resources;
using Models.WorkFlow.ApiDto;
using SSTArchitectureBase.Paging;
using SST.Integration.Dto;

using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using ERPWeb.Helper;
using ERPWeb.Helper;
using Models.Base;
using Models.SSTWebClients;
using Models.WorkFlow.Resources;

namespace ERPWeb.Areas.WorkFlow.Controllers { 
     public class BackToWorkRequestController : WorkFlowBaseController
    {
        private const RequestType RequestTypeEnum = RequestType.BackToWorkRequest;
        /// <summary>
        /// Integer form of the request type, which the API calls and the search model take.
        /// </summary>
        private const int RequestTypeInt = (int)RequestType.BackToWorkRequest;


        private readonly IApiWorkFlowService _apiWFService;

        public BackToWorkRequestController(IApiWorkFlowService apiWFService)
        {
            this._apiWFService = apiWFService;
            // The header is set on the service's shared integration manager once per controller
            // instance, so every later API call from any action carries this request type.
            this._apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            WebApiResponse<int> response = await _apiWFService.GetRequestTypePrint(RequestTypeInt);
            // A null API response returns early, before the print setting is put in ViewBag.
            if (response == null)
                return View(ApiResponseFailure);
            ViewBag.RequestTypeRepoPrint = response.Response;
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> BackToWorkRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // Whatever the client sent for user and request type is overwritten with the logged-in
            // user and this fixed type before searching.
            searchModel.SrchUserId = CurrentUser.UserCode;

            searchModel.SrchRequestType = RequestTypeInt;

            // The Kendo grid's paging, sorting and filtering are turned into the API's paging
            // request.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            WebApiResponse< PagingResult<BackToWorkRequestGridModel>> response = await _apiWFService.GetSearchBackToWorkRequest(searchModel);
            PagingResult<BackToWorkRequestGridModel> result = response.Response;
            // A missing result becomes an empty paging result, so the grid gets an empty set
            // instead of null.
            if (result == null)
            {
                result = new PagingResult<BackToWorkRequestGridModel>();
            }

            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // The form's dates come from the client's local time derived from UTC, with the Hijri
            // date computed from the same value.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            ApiMasterRequestsModel model;

            if (id.HasValue)
            {
                WebApiResponse<ApiMasterRequestsModel> response = await _apiWFService.GetBackToWorkRequest(id.GetValueOrDefault());
                model = response.Response;
                // Editing loads the stored request and stamps it with the current user, client
                // time, Hijri date and language before the form is shown.
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentLanguage);
            }
            else
            {
                // A new request starts with today as the back-to-work date, and EmployeeCode is
                // cleared after the factory call so no employee is preselected.
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode,CurrentUser.EmployeeCode , clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));
                model.BackToWorkRequest = new BackToWorkRequestModel()
                {
                    BackToWorkDate = clientDateTime,
                    BackToWorkDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime),
                };
                model.EmployeeCode = null;
            }

            return PartialView(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {

            // Edit lock, checked before model validation: an existing request is refused if it has
            // any approval, a non-zero MainType, or a creator other than the current user. For
            // example, request 15 created by user A and saved by user B is rejected with the
            // can't-edit message.
            if (model.MasterRequestCode.HasValue && (model.HaveAnyApproval || model.MainType != 0 || model.CreatedBy!=CurrentUser.UserCode))
            {
                return Json(new Tuple<bool, string>(false, WFCommonRes.MsgCantEditRequestHaveAction));
            }


            if (!ModelState.IsValid)
            {
                return Json(new Tuple<bool, string>(false, GetModelError()));
            }

            string message = string.Empty;
            List<EmployeeModel> toMailingList = new List<EmployeeModel>();
            // Captured before the API call and used later to start the hub only for new requests.
            bool isAdd = !model.MasterRequestCode.HasValue;
            model.RequestTypeCode = RequestTypeInt;
            // Holds the local paths whose contents were embedded, so they are removed only after a
            // successful save and stay in place when the save fails.
            var stagedFiles = new List<string>();

            if (model.WfMasterRequestsFiles?.Any() == true)
            {
                LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
                model.WfMasterRequestsFiles.ForEach(p =>
                {
                    // Names with path parts or invalid characters are skipped silently, leaving
                    // that attachment without base64 content.
                    if (!IsPlainFileName(p.FileName))
                        return;
                    string filePath = GetWorkFlowSourceFileAttachment(p.FileName);
                    // A listed file that no longer exists locally is skipped, not treated as an
                    // error.
                    if (System.IO.File.Exists(filePath))
                    {
                        byte[] bytes = _localStorageManagement.ReadFile(filePath);
                        p.Filebase64 = Convert.ToBase64String(bytes, 0, bytes.Length);
                        stagedFiles.Add(filePath);
                    }
                });
            }
            WebApiResponse<MasterRequestPostResponseModel> response;
            // The presence of MasterRequestCode picks edit or add on the API.
            if (model.MasterRequestCode.HasValue)
            {
                response = await _apiWFService.EditBackToWorkRequest(model, model.MasterRequestCode) ;
            }
            else
            {
                response = await _apiWFService.AddBackToWorkRequest(model);
            }

            // On failure the API's own message goes back to the client, and the staged files
            // remain.
            if (!response.IsSucceded)
                return Json(new Tuple<bool, string>(false, response.Message));
            stagedFiles.ForEach(System.IO.File.Delete);

            message = ValidationMessageRes.SaveSuccessWithSendingEmail;

            // The non-short-circuit & still behaves like a plain check, and IsSucceded is always
            // true here, so only isAdd decides whether the hub is started. Edits do not start it.
            if (response.IsSucceded & isAdd)                
              StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new Tuple<bool, string>(response.IsSucceded, message));
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            bool status;
            string message;

            // Service exceptions are logged and reported as a general error instead of
            // propagating, and the hub is started only when status ends up true.
            try
            {
                WebApiResponse<bool> response = await _apiWFService.RemoveBackToWorkRequest(id);
                if (response.IsSucceded == true)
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
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Back To Work Request Error");
            }
            if (status)   
                StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new Tuple<bool, string>(status, message));
        }

        [HttpPost]
        public async Task<ActionResult> Cancel(int id)
        {
            bool status = false;
            string message = string.Empty;
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            try
            {

                ApiMasterRequestsModel BackToWorkRequest = new ApiMasterRequestsModel();
                // The cancel model carries only the request id, the current user and the client
                // time with its Hijri date.
                BackToWorkRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, clientDateTime
                    , DateUtilities.ConvertDateToHijri(clientDateTime));

                WebApiResponse<List<EmployeeModel>> response = await _apiWFService.CancelRequest(BackToWorkRequest);

                // Status and message are taken directly from the API response.
                status = response.IsSucceded;
                message = response.Message;
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Cancel Back To Work Request Error");
            }

            if (status)            
                StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new Tuple<bool, string>(status, message));
        }


        public async Task<ActionResult> RequestSignaturesStatus(int id)
        {
            WebApiResponse<List<ApiMasterRequestsSignatureModel>> response = await _apiWFService.GetMasterRequestsSignatures(id);
            // The signature list is passed to the partial as returned, even if it is null.
            List<ApiMasterRequestsSignatureModel> requestSignatures = response.Response;

            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }

        public async Task<ActionResult> Details(int id)
        {
            WebApiResponse<ApiMasterRequestsModel> response = await _apiWFService.GetBackToWorkRequestDetails(id);
            ApiMasterRequestsModel model = response.Response;

            // When MainType is above zero, the back-to-work data is read from the parent request.
            // It is copied onto this model and the parent link is cleared, so the view gets one
            // flat model.
            if (model != null && model.MainType > 0)
            {
                model.BackToWorkRequest = model.ParentRequestNavigation.BackToWorkRequest;
                model.ParentRequestNavigation = null;
            }

            return PartialView(model);
        }

        public ActionResult Report(int id)
        {
            // Only the id is handed to the report partial through ViewBag.
            ViewBag.RequestCode = id;
            return PartialView();
        }

        /// <summary>
        /// Accepts only a bare file name. Blank, ".", "..", names with invalid characters, and
        /// anything whose GetFileName differs from the input, such as "sub/a.pdf", return false.
        /// "a.pdf" returns true.
        /// </summary>
        private static bool IsPlainFileName(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName) || fileName == "." || fileName == "..")
                return false;
            if (fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                return false;
            return fileName == Path.GetFileName(fileName);
        }

    }
}
