/*
 * Serves the medical inquiry request screens of the workflow area: the grid read, a create/edit
 * form, save, delete, cancel, details, signature status and a report view. Nearly every action
 * goes through the injected IApiWorkFlowService, whose integration manager receives request-type
 * header data once in the constructor. The GET Save builds a prefilled model for the partial form,
 * and the POST Save takes it back, checks whether the request may still be edited, then calls the
 * add or edit endpoint. A successful new save, delete or cancel calls StartWorkFlowHub to push a
 * notification.
 */
using Kendo.Mvc.UI;
using ERPWeb.Helper;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using BLL.WorkFlow;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static BLL.Base.LogInterface;
using System.Web.Mvc;
using System.Web;
using Models.WorkFlow.ApiDto;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class MedicalInquiryRequestController : WorkFlowBaseController
    {
        private const RequestType RequestTypeEnum = RequestType.MedicalInquiryRequest;
        /// <summary>
        /// Integer form of the request type, used for the header data, the print lookup, the search
        /// filter, the track lookup and the saved model.
        /// </summary>
        private const int RequestTypeInt = (int)RequestType.MedicalInquiryRequest;

        private readonly IApiWorkFlowService _apiWFService;

        public MedicalInquiryRequestController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // Runs at construction, before any action touches the service, so every later API call
            // from this controller carries this request type's header data.
            _apiWFService._integrationManager.HeaderData = SST.Integration.Dto.HeaderData.CreateHeaderData(RequestTypeInt);

        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            // A null response renders the failure view instead of the grid page; otherwise the
            // print configuration is handed to the view through ViewBag.
            var response = await _apiWFService.GetRequestTypePrint(RequestTypeInt);
            if (response == null) return View(ApiResponseFailure);

            ViewBag.RequestTypeRepoPrint = response.Response;
            return View();
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> MedicalInquiryRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The user and type filters are always set on the server, overwriting whatever the
            // client posted for them.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            // Kendo paging and sorting are converted to the API's paging request, and the API's
            // paging result is converted back into a Kendo result below.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWFService.GetSearchMedicalInquiryRequest(searchModel);
            // A null payload becomes an empty paging result, so the grid still receives a valid
            // empty data source.
            var result = response.Response ?? new PagingResult<WfMedicalInquiryRequestOutPutGridModel>();

            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // Every stamp uses the client's local time, and each Gregorian date is paired with its
            // Hijri conversion.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            ApiMasterRequestsModel model;

            if (id.HasValue)
            {
                // Edit path: the stored request is loaded, then stamped for editing with the
                // current user, the time in both calendars and the UI language.
                var response = await _apiWFService.GetMedicalInquiryRequest(id.GetValueOrDefault());
                model = response.Response;

                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentLanguage);
            }
            else
            {
                // New path: the factory fills the creator fields, and the from and to dates both
                // default to the current client time.
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));

                model.MedicalInquiryRequest = new MedicalInquiryRequestModel();
                model.MedicalInquiryRequest.FromDate = clientDateTime;
                model.MedicalInquiryRequest.ToDate = clientDateTime;
                model.MedicalInquiryRequest.FromDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                model.MedicalInquiryRequest.ToDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);

                // A user with no employee code gets the form without a track, because the track
                // lookup needs an employee code.
                if (!CurrentUser.EmployeeCode.HasValue) return PartialView(model);

                // The track is read straight from the repository, not through the API. When one is
                // found, its name and id prefill the form, and a missing TrackId becomes 0.
                EmployeeTrackModel employeeTrack = new EmployeeTrackRepository(ConnectionString, CurrentLanguage)
                                                         .GetEmployeeTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), RequestTypeInt, false);

                if (employeeTrack != null)
                {
                    model.TrackName = employeeTrack.TrackName;
                    model.TrackCode = employeeTrack.TrackId.GetValueOrDefault();
                }
            }

            return PartialView(model);
        }


        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            // An existing request may be edited only if it has no approval yet, is an original
            // request, and was created by the current user. Failing any of these rejects it before
            // model validation runs. New requests have no MasterRequestCode and skip this check.
            if(model.MasterRequestCode.HasValue && !(!model.HaveAnyApproval && model.MainType == (int)MainRequestType.OriginalRequest &&
               model.CreatedBy == CurrentUser.UserCode))
                return Json(new { IsSuccessful = false, message = WFCommonRes.MsgCantEditRequestHaveAction });


            if (!ModelState.IsValid)
            {
                // Validation errors are returned as JSON rather than as a re-rendered form.
                return Json(new { Success = false, message = base.GetModelError() });
            }

            string message = string.Empty;
            List<EmployeeModel> toMailingList = new();
            // Captured before the save, so that only new requests trigger the hub below.
            bool isAdd = !model.MasterRequestCode.HasValue;
            // Always set from the constant, overriding any request type that was posted.
            model.RequestTypeCode = RequestTypeInt;

            SST.Integration.Dto.WebApiResponse<MasterRequestPostResponseModel> response;
            if (model.MasterRequestCode.HasValue)
            {
                response = await _apiWFService.EditMedicalInquiryRequest(model, model.MasterRequestCode);
            }
            else
            {
                response = await _apiWFService.AddMedicalInquiryRequest(model);
            }

            // On failure the API's own message is returned. On success it is replaced by the fixed
            // success message.
            if (!response.IsSucceded) return Json(new { IsSuccessful = false, message = response.Message });

            message = ValidationMessageRes.SaveSuccessWithSendingEmail;

            //trigger hub to send new notification message
            if (isAdd) StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new { IsSuccessful = response.IsSucceded, message });
        }



        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            bool status; string message;
            try
            {
                var response = await _apiWFService.RemoveMedicalInquiryRequest(id);

                // Any response that is not a success maps to DeleteFailed. An exception maps to
                // GeneralError and is logged. Only a successful delete notifies the hub.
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
                WriteLog(ex.ToString(), LogCategory.Error, "Delete Medical Inquiry Request Error");
            }

            if (status) StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new { status, message });
        }


        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            // Cancel requires authorization code 15185. Without it, the UnAuthorized view is
            // returned rather than JSON.
            if (!(CheckAuthorization(15185))) return View(UnAuthorized);

            bool status = false;
            string message = string.Empty;

            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            try
            {
                List<EmployeeModel> toMailingList = new();
                ApiMasterRequestsModel MedicalInquiryRequest = new();

                // The cancel payload is a new model that the cancel factory fills with just the id
                // and the cancelling user and time. A failed response leaves status false and the
                // message empty.
                MedicalInquiryRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));

                var response = await _apiWFService.CancelRequest(MedicalInquiryRequest);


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
                WriteLog(ex.ToString(), LogCategory.Error, "Cancel Medical Inquiry Request Error");
            }

            if (status) StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new { status, message = message }, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> RequestSignaturesStatus(int id)
        {
            // The signature list goes as-is to the shared _RequestSignaturesStatus partial.
            var response = await _apiWFService.GetMasterRequestsSignatures(id);
            List<ApiMasterRequestsSignatureModel> requestSignatures = response.Response;
            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }

        public async Task<ActionResult> Details(int id)
        {
            var response = await _apiWFService.GetMedicalInquiryRequestDetails(id);
            ApiMasterRequestsModel model = response.Response;
            // When MainType is above 0, the medical inquiry data lives on the parent request. It
            // is copied onto this model and the parent navigation is cleared, so the partial sees
            // one flat model.
            if (model != null && model.MainType > 0)
            {

                model.MedicalInquiryRequest = model.ParentRequestNavigation.MedicalInquiryRequest;
                model.ParentRequestNavigation = null;
            }
            return PartialView(model);

        }

        public ActionResult MedicalRequestDetails(int masterRequestCode)
        {
            // The report filter is built from the integer request code; for example, code 42 gives
            // a clause ending in "=42".
            ViewBag.Filter = " where [WF_MasterRequests].[MasterRequestCode] =" + masterRequestCode.ToString();
            // Ajax callers get the report as a partial, while normal requests get the full page.
            return Request.IsAjaxRequest() ? (ActionResult)PartialView("Report") : View("Report");
        }
    }
}
