/*
 * Serves the general-request screens of the workflow area: a Kendo grid read, detail and signature
 * partials, a create/edit form with its post, and delete and cancel actions. Each action calls the
 * injected workflow API service and unwraps its WebApiResponse. The constructor sets that
 * service's integration header once, from the general-request type code. Write actions reply with
 * a JSON Tuple of a success flag and a message, and after a change they call StartWorkFlowHub with
 * the same request type. Saving first reads locally staged attachment files into base64 inside the
 * model, then deletes them from disk once the API accepts the request.
 */
using BLL.Common;
using BLL.Logging;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Models.Base;
using Models.Common;
using Models.Logging;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Threading.Tasks;
using BLL.Base;
using Models.WorkFlow.ApiDto;
using Kendo.Mvc.UI;
using Models.Base.Resources;
using Models.Personal;
using SSTArchitectureBase.Paging;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class GeneralRequestController : WorkFlowBaseController
    {
        /// <summary>
        /// Both constants tie every search, save and hub notification here to the general-request
        /// type; RequestTypeInt is the integer form that the API models and repositories take.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.GeneralRequest;
        private const int RequestTypeInt = (int)RequestTypeEnum;

        private readonly IApiWorkFlowService _apiWFService;

        public GeneralRequestController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // Sets the header data on the service's integration manager at construction, before
            // any action runs, so the API calls made below use headers built for the
            // general-request type.
            _apiWFService._integrationManager.HeaderData =
                HeaderData.CreateHeaderData(RequestTypeInt);
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> GeneralRequest_Read([DataSourceRequest] DataSourceRequest request,
            RequestSearch searchModel)
        {
            // Client-supplied user and type filters are overwritten, so the grid only searches the
            // current user's general requests, whatever the query string holds.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType =
                RequestTypeInt;

            // Kendo's paging, sorting and filtering request is translated into the API's
            // PagingRequest, and the paging result is translated back before it is returned.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            WebApiResponse<PagingResult<GeneralRequestOutPutGridModel>> response =
                await _apiWFService.GetSearchGeneralRequest(searchModel);

            // A null response body becomes an empty page, so the grid shows no rows.
            PagingResult<GeneralRequestOutPutGridModel> result = response.Response ?? new PagingResult<GeneralRequestOutPutGridModel>();


            return Json(ConvertPagingResultToDataSourceResult<GeneralRequestOutPutGridModel>(result), JsonRequestBehavior.AllowGet);
        }


        public async Task<ActionResult> Details(int id)
        {
            WebApiResponse<ApiMasterRequestsModel> response = await _apiWFService.GetGeneralRequestDetails(id);

            ApiMasterRequestsModel model = response.Response;
            // The user list for the detail view is loaded straight from the repository with the
            // current location and user code, not through the API service.
            SecurityUserRepository securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            ViewBag.SecurityUsers = securityUserRepository.FindUsersByGroup((int)CurrentUser.LocationCode, CurrentUser.UserCode);

            return PartialView(model);
        }

        public async Task<ActionResult> GeneralRequestSignatures(int id)
        {
            WebApiResponse<List<ApiMasterRequestsSignatureModel>> response =
                await _apiWFService.GetMasterRequestsSignatures(id);

            // The signature list is passed unchanged to the shared _RequestSignaturesStatus
            // partial.
            var requestSignatures = response.Response;
            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id, bool isFromSign = false)
        {
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            ApiMasterRequestsModel model;
            // With an id the form edits an existing request; without one it builds a blank request
            // for the current user.
            if (id != null)
            {
                WebApiResponse<ApiMasterRequestsModel> response =
                    await _apiWFService.GetGeneralRequest(id.Value);
                model = response.Response;
                
                // Records on the loaded model whether the form was opened with isFromSign, for the
                // view to read.
                model.DisplayFromSig = isFromSign;
                
                // Stamps the editing user, the client-local time, its Hijri equivalent and the UI
                // language onto the loaded model.
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime,
                    DateUtilities.ConvertDateToHijri(clientDateTime), CurrentLanguage);
            }
            else
            {
                model = ApiMasterRequestsModel
                    .CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode,
                        clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));
                // Only users linked to an employee get a default track, looked up by employee and
                // general-request type; a track with no id falls back to code 0.
                if (CurrentUser.EmployeeCode.HasValue)
                {
                    EmployeeTrackRepository employeeTrackRepo =
                        new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
                    var employeeTrack = employeeTrackRepo.GetEmployeeTrack((int)CurrentUser.EmployeeCode,
                        RequestTypeInt);
                    if (employeeTrack != null)
                    {
                        model.TrackName = employeeTrack.TrackName;
                        model.TrackCode = employeeTrack.TrackId ?? 0;
                    }
                }
            }

            return PartialView(model);
        }


        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            // Edits are refused before validation when the request has an approval flag that is
            // not explicitly false, a non-zero MainType, or a different creator. Example:
            // HaveAnyApproval null makes null != false true, so the edit is rejected even with
            // MainType 0 and the same creator.
            if (model.MasterRequestCode != null
                && (model.HaveAnyApproval != false || model.MainType != 0 ||
                    model.CreatedBy != CurrentUser.UserCode))
                return Json(new Tuple<bool, string>(false,
                    WFCommonRes.MsgCantEditRequestHaveAction));
            if (!ModelState.IsValid)
            {
                return Json(new Tuple<bool, string>(false, GetModelError()));
            }

            string message = string.Empty;

            // The request type is set on the server, whatever the form posted.
            model.RequestTypeCode = RequestTypeInt;
            var stagedFiles = new List<string>();

            if (model.WfMasterRequestsFiles?.Any() == true)
            {
                LocalStorageManagement _localStorageManagement = new LocalStorageManagement();

                // Each attachment name is mapped to its local staging path. Only files found on
                // disk are read into Filebase64 and remembered for deletion; the others keep
                // whatever Filebase64 they were posted with.
                model.WfMasterRequestsFiles.ForEach(p =>
                {
                    var localFileUrl = GetWorkFlowSourceFileAttachment(p.FileName);
                    if (System.IO.File.Exists(localFileUrl))
                    {
                        var bytes = _localStorageManagement.ReadFile(localFileUrl);
                        p.Filebase64 =
                            Convert.ToBase64String(bytes, 0, bytes.Length);
                        stagedFiles.Add(localFileUrl);
                    }
                });
            }

            WebApiResponse<MasterRequestPostResponseModel> response;
            // A present MasterRequestCode sends the model to the edit endpoint; a null one creates
            // a new request.
            if (model.MasterRequestCode != null)
            {
                response = await _apiWFService.EditGeneralRequest(model, model.MasterRequestCode);
            }
            else
            {
                response = await _apiWFService.AddGeneralRequest(model);
            }

            // On failure the API message is returned and the staged files stay on disk, so a
            // resubmission can read them again.
            if (!response.IsSucceded)
                return Json(new Tuple<bool, string>(false, response.Message));
            // Staged copies are deleted only after the API has accepted their base64 content.
            stagedFiles.ForEach(System.IO.File.Delete);


            message = ValidationMessageRes.SaveSuccessWithSendingEmail;

            // Notifies the workflow hub for this request type after a successful save.
            StartWorkFlowHub(RequestTypeEnum);

            return Json(new Tuple<bool, string>(response.IsSucceded, message));
        }


        [HttpPost]
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            // A failed permission check returns the UnAuthorized view rather than the JSON tuple
            // the client otherwise gets.
            if (!CheckAuthorization(3345)) return View(UnAuthorized);
            bool status;
            string message;
            try
            {
                WebApiResponse<bool> response = await _apiWFService.RemoveGeneralRequest(id);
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
                // Exceptions from the API call are logged and reported as a general error instead
                // of propagating.
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Web, "Delete General Request Error", false);
            }

            // The hub is notified only when the removal succeeded.
            if (status)
                StartWorkFlowHub(RequestTypeEnum);

            return Json(new Tuple<bool, string>(status, message));
        }


        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            if (!CheckAuthorization(3346)) return View(UnAuthorized);
            bool status = false;
            string message = string.Empty;
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            try
            {
                WebApiResponse<ApiMasterRequestsModel> getrequestByIdresponse =
                    await _apiWFService.GetGeneralWithOutSigById(id);
                ApiMasterRequestsModel model = getrequestByIdresponse.Response;
                // The cancel payload is a new model that CreateFactoryForCancelRequest fills with
                // the id, the current user and the client and Hijri times; this is the model
                // CancelRequest receives.
                ApiMasterRequestsModel generalRequest = new ApiMasterRequestsModel();

                generalRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode,
                    clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));

                WebApiResponse<List<EmployeeModel>> response = await _apiWFService.CancelRequest(generalRequest);
                // An unsuccessful response leaves status false and the message empty.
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
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Web, "Cancel General Request Error", false);
            }

            // Unlike in Delete, the hub is notified whatever the outcome, including after a caught
            // exception.
            StartWorkFlowHub(RequestTypeEnum);

            return Json(new Tuple<bool, string>(status, message));
        }
    }
}
