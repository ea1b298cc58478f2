/*
 * Serves the signing screens for new-job workflow requests. Index loads the request type's
 * comment-mandatory flags for the page, and NewJobRequestSignature_Read pages the current user's
 * signatures for a Kendo grid. The GET Save builds the signing form for one signature, and the
 * POST Save submits a batch of decisions. Remote reads and writes go through the injected workflow
 * API service, which the constructor configures for the new-job request type. Employee and
 * request-type details come from local repositories.
 */
using BLL.Base;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Microsoft.CSharp.RuntimeBinder;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SSTArchitectureBase.Paging;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Web.Mvc;
using SSTArchitectureBase.Classes;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class NewJobRequestSignatureController : WorkFlowBaseController
    {
        private const RequestType RequestTypeEnum = RequestType.NewJobRequest;
        private const int RequestTypeInt = (int)RequestType.NewJobRequest;

        private readonly IApiWorkFlowService _apiWorkFlowService;

        public NewJobRequestSignatureController(IApiWorkFlowService apiWFService)
        {
            _apiWorkFlowService = apiWFService;
            // Sets the integration header to the new-job request type once per controller
            // instance, before any action runs.
            _apiWorkFlowService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            // A missing response or an empty payload renders the view with ApiResponseFailure
            // instead of the normal page.
            if (requestTypeResponse == null || requestTypeResponse.Response == null) return View(ApiResponseFailure);
            var requestType = requestTypeResponse.Response;

            // The view reads these exact ViewBag keys, so they must keep their current spelling
            // even where it differs from the source property.
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;
            if (requestId != null)
                ViewBag.RequestId = requestId;

            return View();
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> NewJobRequestSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The user and request type are overwritten on the server, so the grid lists only the
            // current user's new-job signatures whatever filters the client sends.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWorkFlowService.GetRequestSignaturesByUser(searchModel);
            var newJobRequestSignaturesList = response.Response;

            // A null payload becomes an empty paging result, so the grid shows no rows instead of
            // receiving null.
            if (newJobRequestSignaturesList == null) newJobRequestSignaturesList = new PagingResult<ApiMasterRequestsSignatureModel>();

            return Json(ConvertPagingResultToDataSourceResult(newJobRequestSignaturesList), JsonRequestBehavior.AllowGet);
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int id, int requestId)
        {
            var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            var getNewJoberesponse = await _apiWorkFlowService.GetNewJobRequest(model.MasterRequestCode);

            ApiMasterRequestsModel request = getNewJoberesponse.Response;
            // Finds this signature among the request's signatures by its code. If it is absent,
            // the step number falls back to 0 on the next line.
            ApiMasterRequestsSignatureModel signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);

            model.StepNumber = signature?.StepNumber ?? 0;

            model.MasterRequestCodeNavigation = request;
            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;

            var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            ViewBag.EmployeeModel = empRepository.GetEmployeeInfo(request.EmployeeCode.GetValueOrDefault());
            ViewBag.RequestModel = request;

            var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            // Unlike Index, which asks the API, this action reads the mandatory-comment flags from
            // the local repository.
            RequestTypeModel requestType = requestTypeRepository.GetById(RequestTypeInt);
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;

            if (Request.IsAjaxRequest())
                return PartialView(model);
            else
                return PartialView(model);
        }


        /// <summary>
        /// JsonFilter deserializes the posted JSON into lstRequestSignatureModel before the action
        /// runs.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = nameof(lstRequestSignatureModel), JsonDataType = typeof(List<Models.WorkFlow.ApiDto.ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<Models.WorkFlow.ApiDto.ApiMasterRequestsSignatureModel> lstRequestSignatureModel, string sectionCode)
        {
            var message = string.Empty;
            var status = false;
            var anyException = false;
            var anySaved = false;

            var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
            var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestTypes = requestTypeRepository.GetById(RequestTypeInt);

            // The whole batch is rejected before anything is saved if any row still has Approved
            // equal to 0.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new Tuple<bool, string>(false, ValidationMessageRes.SelectAnotherOption));

            foreach (var requestSignatureModel in lstRequestSignatureModel)
            {
                try
                {
                    if (requestSignatureModel.Approved != 0)
                    {

                        var userId = 0;
                        var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                        // Stamps the client's local time, its Hijri form, the current user and the
                        // request type onto the signature before it is sent.
                        requestSignatureModel.SetFactorBeforeSaveSig(clientDateTime, clientDateTime.ConvertDateToHijri(), CurrentUser.UserCode, RequestTypeInt);

                        requestSignatureModel.UpdateRequestExtraProperty = new ApiUpdateRequestExtraPropertyModel();
                        // Every row in the batch carries the same section code from the form.
                        requestSignatureModel.UpdateRequestExtraProperty.NewJobRequestSectionCode = sectionCode;
                        var response = await _apiWorkFlowService.SaveSignature(requestSignatureModel);

                        userId = response.Response;
                        status = response.IsSucceded;
                        // anySaved stays true once any row succeeds, while status holds only the
                        // latest row's result.
                        anySaved |= status;

                        if (!status) anyException = true;
                    }

                }
                catch (Exception ex)
                {
                    // A failing row is logged and the loop moves on, so the other rows are still
                    // attempted.
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save New Job Request Signature Error");
                }
            }

            // Outcomes for a batch of three rows: if all three fail, the client gets false with
            // SaveFailed. If one throws and two save, the workflow hub starts and the client gets
            // true with the partial-error message. If all three save, the client gets the plain
            // success message.
            if (anyException && !anySaved)
            {
                return Json(new Tuple<bool, string>(false, ValidationMessageRes.SaveFailed));
            }

            // Reached when at least one row saved or the list was empty. The hub is started before
            // the JSON result is built.
            StartWorkFlowHub(RequestType.NewJobRequest);

            if (anyException)
            {
                return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows));
            }
            else
            {
                return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccessWithSendingEmail));
            }
        }

    }
}
