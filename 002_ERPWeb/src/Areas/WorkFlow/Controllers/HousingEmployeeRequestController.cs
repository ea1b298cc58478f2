/*
 * Serves the housing-employee-request screens: a Kendo grid, a create/edit form, details and
 * signature views, and delete and cancel actions. All data goes through the injected workflow API
 * service. Its integration manager gets header data built from this request type's number when the
 * controller is constructed. Every write action returns a JSON Tuple of success flag and message.
 * Successful adds and deletes then call StartWorkFlowHub. Edits and deletes first reload the
 * stored request and refuse it when it already has an approval or was created by another user.
 */
using Kendo.Mvc.UI;
using Models.Base;
using Models.WorkFlow;
using Models.Personal;
using SSTArchitectureBase.Paging;
using SST.Integration.Dto;
using Models.WorkFlow.ApiDto;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;
using System;
using ERPWeb.Helper;
using BLL.Base;
using BLL.Logging;
using Models.WorkFlow.Resources;
using Models.Base.Resources;
using static BLL.Base.LogInterface;
using Models.Archive;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class HousingEmployeeRequestController : WorkFlowBaseController
    {
        #region Attributes
        /// <summary>
        /// Fixed request type for every search, save and hub call in this controller; the int copy
        /// below is what the search model, the saved model and the header data take.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.HousingEmployeeRequest;

        private const int RequestTypeInt = (int)RequestTypeEnum;
        #endregion
        #region Fields
        private readonly IApiWorkFlowService _apiWFService;
        #endregion
        #region Constructors
        public HousingEmployeeRequestController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // Runs once per controller instance, before any action, so the service's integration
            // manager already holds this request type's header data when an action calls it.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        #endregion
        #region Actions
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {

            return View();

        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> HousingEmployeeRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {

            // Whatever user id the client sent is replaced, so the grid always searches the
            // signed-in user's requests of this type.
            searchModel.SrchUserId = CurrentUser.UserCode;
            // A missing main type becomes 0 before the search is sent.
            searchModel.SrchMainType = searchModel.SrchMainType.GetValueOrDefault();
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWFService.GetSearchHousingEmployeeRequest(searchModel);
            // When the service returns no payload, an empty paging result is converted instead, so
            // the grid gets an empty data set rather than an error.
            var result = response.Response ?? new PagingResult<HousingEmployeeRequestOutPutGridModel>();

            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);

            ApiMasterRequestsModel model;
            if (id != null)
            {
                // Edit path: loads the stored request, then stamps the editing user, the client
                // time, its Hijri form and the current language onto it.
                var response = await _apiWFService.GetHousingEmployeeRequest(id);
                model = response.Response;

                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime, ERPWeb.Helper.DateUtilities.ConvertDateToHijri(clientDateTime), CurrentLanguage);
            }
            else
            {
                // New path: the factory takes the user, employee code, client time and Hijri date,
                // and the housing date defaults to the client's current time.
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode, clientDateTime, ERPWeb.Helper.DateUtilities.ConvertDateToHijri(clientDateTime));
                model.HousingEmployeeRequestNavigations = new HousingEmployeeRequestModel();
                model.HousingEmployeeRequestNavigations.HousingDate = clientDateTime;
                model.EmployeeCode = CurrentUser.EmployeeCode.GetValueOrDefault();

                var employeeTrack = new BLL.WorkFlow.EmployeeTrackRepository(ConnectionString, CurrentLanguage).GetEmployeeTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), RequestTypeInt, false);
                // With no track found, TrackName and TrackCode keep whatever the factory set.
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
            // The stored request is checked before ModelState, so an edit of a missing request,
            // one with any approval, one with a nonzero MainType or one created by another user
            // always gets the can't-edit message, even when the form is also invalid.
            if (model.MasterRequestCode != null)
            {
                var storedResponse = await _apiWFService.GetHousingEmployeeRequest(model.MasterRequestCode);
                var storedRequest = storedResponse.Response;
                if (storedRequest == null || storedRequest.HaveAnyApproval || storedRequest.MainType != 0 || storedRequest.CreatedBy != CurrentUser.UserCode)
                    return Json(new Tuple<bool, string>(false, WFCommonRes.MsgCantEditRequestHaveAction));
            }

            if (!ModelState.IsValid)
            {
                return Json(new Tuple<bool, string>(false, GetModelError()));
            }
            string message = string.Empty;
            List<EmployeeModel> toMailingList = new List<EmployeeModel>();

            // Captured before MasterRequestCode is overwritten by the service response further
            // down, which would otherwise make every save look like an edit.
            var isAdd = (model.MasterRequestCode == null);
            // The request type is forced here, whatever the posted form held.
            model.RequestTypeCode = RequestTypeInt;

            WebApiResponse<MasterRequestPostResponseModel> response;

            if (model.MasterRequestCode != null)
            {
                response = await _apiWFService.EditHousingEmployeeRequest(model, model.MasterRequestCode);
            }
            else
            {
                response = await _apiWFService.AddHousingEmployeeRequest(model);
            }

            // On failure the service's own message is returned to the client unchanged.
            if (!response.IsSucceded) return Json(new Tuple<bool, string>(false, response.Message));

            model.MasterRequestCode = response.Response.MasterRequestCode;
            message = ValidationMessageRes.SaveSuccessWithSendingEmail;

            // Only a new request calls StartWorkFlowHub; a successful edit just returns the
            // success message.
            if (response.IsSucceded && isAdd)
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
                var getrequestByIdresponse = await _apiWFService.GetHousingEmployeeRequest(id);
                var request = getrequestByIdresponse.Response;
                // Deletion is refused once any approval exists or the caller didn't create the
                // request; a null payload throws here and ends in the catch below as a general
                // error.
                if (request.HaveAnyApproval || request.CreatedBy != CurrentUser.UserCode)
                    return Json(new Tuple<bool, string>(false, WFCommonRes.MsgCantDeleteRequestHaveAction));

                var response = await _apiWFService.RemoveHousingEmployeeRequest(id);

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
                LogInterface.WriteLog(ex.ToString(), LogCategory.Error, "Delete Housing Employee Request Error", false);
            }
            // Called after the try block and only when the delete succeeded, so a refused, failed
            // or thrown delete never calls StartWorkFlowHub.
            if (status)
                StartWorkFlowHub(RequestTypeEnum);
            return Json(new Tuple<bool, string>(status, message));
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            bool status = false;
            string message = string.Empty;

            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            try
            {
                var getrequestByIdresponse = await _apiWFService.GetHousingEmployeeRequestWithOutSigById(id);
                var model = getrequestByIdresponse.Response;

                ApiMasterRequestsModel HousingEmployeeRequest = new ApiMasterRequestsModel();
                // The cancel model is built from the id, current user, client time and Hijri date,
                // not from the request loaded above.
                HousingEmployeeRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, clientDateTime, ERPWeb.Helper.DateUtilities.ConvertDateToHijri(clientDateTime));
                var response = await _apiWFService.CancelRequest(HousingEmployeeRequest);

                if (response.IsSucceded)
                {
                    message = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                    status = true;
                }
                else
                {
                    // A failed cancel shows the service's message, and status stays false.
                    message = response.Message;
                    status = response.IsSucceded;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogCategory.Error, "Cancel Housing Employee Request Error", false);
            }
            return Json(new Tuple<bool, string>(status, message));
        }
        public async Task<ActionResult> RequestSignaturesStatus(int id)
        {
            var response = await _apiWFService.GetMasterRequestsSignatures(id);
            var requestSignatures = response.Response;
            // Renders the signature list in the _RequestSignaturesStatus partial, passing the
            // service payload as is.
            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }
        public async Task<ActionResult> Details(int id)
        {

            var response = await _apiWFService.GetHousingEmployeeRequest(id);
            var model = response.Response;
            // byte.Parse("0") is 0, so any MainType above zero, for example 1, takes its housing
            // details from ParentRequestNavigation, copies them onto the model and clears the
            // parent before rendering.
            if (model != null && model.MainType > byte.Parse("0"))
            {
                model.HousingEmployeeRequestNavigations = model.ParentRequestNavigation.HousingEmployeeRequestNavigations;
                model.ParentRequestNavigation = null;
            }
            return PartialView(model);

        }

        #endregion
    }
}
