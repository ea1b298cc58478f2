/*
 * Backs the assignment-request screens of the workflow area, passing grid reads, form loads,
 * saves, deletes, cancels and lookups to the injected workflow API service and returning views or
 * JSON. Each action stamps its search or model with the current user and the fixed assignment
 * request type. Dates come from the client clock, with a Hijri copy. Save first turns staged
 * attachment files into base64 and deletes them only after the API accepts the request. Every
 * write action then calls StartWorkFlowHub for this request type.
 */
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using Kendo.Mvc.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using System.Web.Mvc;

using SST.Integration.Dto;


using BLL.Base;

using Models.Base.Resources;
using Models.WorkFlow.Resources;


using ERPWeb.Helper;

using Models.WorkFlow.ApiDto;
using Models.Base.Enums;
using Models.Personal;
using Models.Base;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class AssignmentRequestController : WorkFlowBaseController
    {
        /// <summary>
        /// The enum and its integer form name the same request type; the integer is what search
        /// models, header data and RequestTypeCode take.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.AssignmentRequest;
        private const int RequestTypeInt = (int)RequestType.AssignmentRequest;

        private readonly IApiWorkFlowService _apiWFService;

        public AssignmentRequestController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // Stamps the service's integration manager header data with this request type while
            // the controller is built, so it is set before any action calls the service.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);

        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            WebApiResponse<ApiRequestTypeModel> requestTypeResponse = await _apiWFService.GetRequestType(RequestTypeInt);
            // Only a null response object selects the failure view; the request type returned
            // inside it is not used.
            if (requestTypeResponse == null) return View(ApiResponseFailure);        

            return View();
        }


        #region Assignment Request

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> AssignmentRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // Search fields are overwritten on the server, so the grid only ever lists the current
            // user's assignment requests, whatever the client posted.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;

            // Converts the Kendo grid's paging, sorting and filtering into the paging request the
            // API expects.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            WebApiResponse<SSTArchitectureBase.Paging.PagingResult<AssignmentRequestOutPutGridModel>> response = await _apiWFService.GetSearchAssignmentRequest(searchModel);

            SSTArchitectureBase.Paging.PagingResult<AssignmentRequestOutPutGridModel> result = response.Response;

            // A missing result becomes an empty paging result, so the grid receives an empty data
            // set instead of null.
            if (result == null)
            {
                result = new SSTArchitectureBase.Paging.PagingResult<AssignmentRequestOutPutGridModel>();
            }

            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

            ApiMasterRequestsModel model;

            if (id != null)
            {
                WebApiResponse<ApiMasterRequestsModel> response = await _apiWFService.GetAssignmentRequest(id.Value);

                model = response.Response;

                // An existing request is prepared for editing with the current user, client date,
                // its Hijri form and the UI language.
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentLanguage);

            }
            else
            {
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, null, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));
                // A new request gets an empty nested assignment object, so the form binds to an
                // instance rather than null.
                model.AssignmentRequestNavigations = new AssignmentRequestModel();
            }

            return PartialView(model);

        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

            // Existing requests can be edited only if they have no approval yet, are original
            // requests and were created by the current user. Example: code 15 with HaveAnyApproval
            // true is rejected; code 15 with no approval, original type, created by someone else
            // is also rejected.
            if (model.MasterRequestCode != null &&
                (!(!model.HaveAnyApproval && model.MainType == (int)MainRequestType.OriginalRequest) || model.CreatedBy != CurrentUser.UserCode))
            {
                return Json(new { Status = false, Message = WFCommonRes.MsgCantEditRequestHaveAction });
            }

            if (!ModelState.IsValid)
            {
                return Json(new { Status = false, Message = GetModelError() });

            }

            string message = string.Empty;
            bool isAdd = model.MasterRequestCode == null;

            // The request type is forced on the server, replacing any value posted with the form.
            model.RequestTypeCode = RequestTypeInt;
            var stagedFiles = new List<string>();


            // Attachments are matched by name to files already staged in the workflow attachment
            // folder, and their content is sent inline as base64.
            if (model.WfMasterRequestsFiles?.Any() == true)
            {
                LocalStorageManagement _localStorageManagement = new LocalStorageManagement();

                model.WfMasterRequestsFiles.ForEach(p =>
                {
                    string fileName = Path.GetFileName(p.FileName);

                    // Path.GetFileName strips directory parts, so a name such as "sub\\a.pdf"
                    // becomes "a.pdf", differs from the posted name and is skipped; empty names
                    // are skipped too.
                    if (string.IsNullOrEmpty(fileName) || fileName != p.FileName) return;

                    string path = GetWorkFlowSourceFileAttachment(fileName);

                    // Names with no staged file keep their posted Filebase64 unchanged and are not
                    // queued for deletion.
                    if (System.IO.File.Exists(path))
                    {
                        byte[] bytes = _localStorageManagement.ReadFile(path);
                        p.Filebase64 = Convert.ToBase64String(bytes);
                        stagedFiles.Add(path);
                    }
                });
            }

            WebApiResponse<MasterRequestPostResponseModel> response;

            // A non-null MasterRequestCode selects edit, null selects add; the same test gated the
            // edit-permission check above.
            if (model.MasterRequestCode != null)
            {
                response = await _apiWFService.EditAssignmentRequest(model, model.MasterRequestCode);
            }
            else
            {
                response = await _apiWFService.AddAssignmentRequest(model);
            }

            if (!response.IsSucceded) return Json(new { Status = false, Message = response.Message });
            // Staged files are deleted only after the API reports success; on failure they stay on
            // disk, so a resubmission can read them again.
            stagedFiles.ForEach(System.IO.File.Delete);


            model.MasterRequestCode = response.Response.MasterRequestCode;

            message = ValidationMessageRes.SaveSuccessWithSendingEmail;

            // The hub is notified only on a successful save, since failures have already returned.
            StartWorkFlowHub(RequestTypeEnum);

            return Json(new { Status = response.IsSucceded, Message = message });

        }


        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            bool status;
            string message;

            // Service failures and thrown exceptions both return Status false; exceptions are
            // logged and replaced by the general error message.
            try
            {
                WebApiResponse<bool> response = await _apiWFService.RemoveAssignmentRequest(id);

                if (response.IsSucceded)
                {
                    status = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    status = false;
                    message = response.Message;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Assignment Request Request Error");
            }

            // The hub is notified whether or not the delete succeeded.
            StartWorkFlowHub(RequestTypeEnum);

            return Json(new { Status = status, Message = message });

        }


        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            // Starts as failure with an empty message, so an unsuccessful API reply returns Status
            // false and no text.
            bool status = false;
            string message = string.Empty;
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

            try
            {
                ApiMasterRequestsModel AssignmentRequest = new ApiMasterRequestsModel();
                // Builds a cancel request for the given id, stamped with the current user and the
                // client date in both calendars.
                AssignmentRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));

                WebApiResponse<List<EmployeeModel>> response = await _apiWFService.CancelRequest(AssignmentRequest);
           
                if (response.IsSucceded)
                {
                    message = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                    status = true;
                }
  
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Cancel Assignment Request Request Error");
            }

            StartWorkFlowHub(RequestTypeEnum);

            // Unlike Save and Delete, this JSON result also allows GET.
            return Json(new { Status = status, Message = message }, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> RequestSignaturesStatus(int id)
        {
            // Signatures of the master request are passed to the partial view as returned,
            // including null.
            WebApiResponse<List<ApiMasterRequestsSignatureModel>> response = await _apiWFService.GetMasterRequestsSignatures(id);

            List<ApiMasterRequestsSignatureModel> requestSignatures = response.Response;

            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }

        public async Task<ActionResult> Details(int id)
        {
            WebApiResponse<ApiMasterRequestsModel> response = await _apiWFService.GetAssignmentRequestDetails(id);

            ApiMasterRequestsModel model = response.Response;

            return PartialView(model);
        }

        #endregion

        #region Common CONTENT

        /// <summary>
        /// Output is cached for 60 seconds, so changes to the band and salary list can take up to a
        /// minute to appear.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAssignmentRequestBandSalary()
        {
            WebApiResponse<List<BasisModel>> response = await _apiWFService.GetAssignmentRequestBandSalary();

            List<BasisModel> result = response.Response;

            // A null list is sent as an empty JSON array, so dropdowns always receive an array.
            if (result == null)
            {
                result = new List<BasisModel>();
            }

            return Json(result, JsonRequestBehavior.AllowGet);
        }



        /// <summary>
        /// Same 60-second caching and empty-array fallback as the band and salary lookup.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAssignmentRequestContracts()
        {
            WebApiResponse<List<ContractModel>> response = await _apiWFService.GetAssignmentRequestContracts();

            List<ContractModel> result = response.Response;

            if (result == null)
            {
                result = new List<ContractModel>();
            }

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        #endregion

    }
}
