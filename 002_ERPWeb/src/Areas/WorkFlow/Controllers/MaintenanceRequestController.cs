/*
 * Serves the maintenance-request screens of the workflow area: a grid read, details and signatures
 * partials, an add/edit form with its post, and delete and cancel actions. Request data goes
 * through the injected workflow API service, whose integration manager gets maintenance-request
 * header data in the constructor. The track lookup for a new form is the one direct repository
 * read. Each action unwraps the service's response wrapper, and actions that change a request
 * answer with a JSON status flag and a localized message. StartWorkFlowHub runs after a successful
 * save or delete and after every cancel attempt.
 */
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using SST.Integration;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using ERPWeb.Helper;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class MaintenanceRequestController : WorkFlowBaseController
    {
		private const RequestType RequestTypeEnum = RequestType.MaintenanceRequest;
		/// <summary>
		/// Integer form of the request type; it builds the header data, fixes the grid search
		/// filter and is stamped on saved models as RequestTypeCode, so one value ties all three
		/// together.
		/// </summary>
		private const int RequestTypeInt = (int)RequestType.MaintenanceRequest;
		private readonly IApiWorkFlowService _apiWFService;
		public MaintenanceRequestController(IApiWorkFlowService apiWFService)
		{
			_apiWFService=apiWFService;
			// This runs before any action, so the service already carries maintenance-request
			// header data when an action calls it.
			_apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
		}
		[Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> MaintenanceRequest_Read([DataSourceRequestAttribute] DataSourceRequest request, RequestSearch searchModel)
        {
			// User and request type are overwritten on the server side, so the search is filtered
			// by the signed-in user's code and this request type whatever the grid sent for those
			// fields.
			searchModel.SrchUserId = CurrentUser.UserCode;
			searchModel.SrchRequestType = RequestTypeInt;
			// The Kendo grid request is converted to the API's paging type, and the result is
			// converted back the same way on return.
			searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            
            var response= await _apiWFService.GetSearchMaintenanceRequest(searchModel);
            PagingResult<MaintenancesRequestGridModel> result = response.Response;
            // A missing paging result is replaced by an empty one, so the grid gets an empty data
            // set instead of null.
            if(result is null)
            {
				result = new PagingResult<MaintenancesRequestGridModel>();

			}
			return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> Details(int id)
        {
			var response = await _apiWFService.GetMaintenanceRequestDetails(id);
			ApiMasterRequestsModel model = response.Response;
			return PartialView(model);
        }

        public async Task<ActionResult> MaintenanceRequestSignatures(int id)
        {
            var response = await _apiWFService.GetMasterRequestsSignatures(id);
            var requestSignatures = response.Response;
            return PartialView("_RequestSignaturesStatus", requestSignatures);
		}

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
			DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
			ApiMasterRequestsModel model;
            // With an id, the stored request is loaded and stamped for editing with the current
            // user, the client time, its Hijri form and the UI language. Without one, a new model
            // is built from the user, the employee code and the same dates.
            if (id.HasValue)
            {
				var response = await _apiWFService.GetMaintenanceRequest(id ?? 0);
				model = response.Response;
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentLanguage);
            }
            else
            {
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));
                // Users with no linked employee code get the new model without a track, because
                // the track lookup is keyed by employee code.
                if (!CurrentUser.EmployeeCode.HasValue) return PartialView(model);
				EmployeeTrackModel employeeTrack = new EmployeeTrackRepository(ConnectionString, CurrentLanguage).GetEmployeeTrack(CurrentUser.EmployeeCode ?? 0, RequestTypeInt);
                if (employeeTrack is not null)
                {
                    model.TrackName = employeeTrack.TrackName;
                    // A null TrackId becomes 0.
                    model.TrackCode = employeeTrack.TrackId ?? 0;
                }
            }

            return PartialView(model);
        }

		[HttpPost]
		[SSTAuthorizationActionFilterBefore]
		public async Task<ActionResult> Save(ApiMasterRequestsModel model)
		{
			// The edit rule is checked against the stored copy, not the posted fields. Editing is
			// allowed only when the request exists, has no approval, has MainType 0 and was
			// created by the current user. Example: a request this user created with MainType 0
			// but one approval has HaveAnyApproval true, so the inner test is false and the post
			// is refused.
			if (model.MasterRequestCode.HasValue)
			{
				var storedResponse = await _apiWFService.GetMaintenanceRequest(model.MasterRequestCode.Value);
				var storedRequest = storedResponse?.Response;
				if (storedRequest is null || !(!storedRequest.HaveAnyApproval && storedRequest.MainType == 0 && storedRequest.CreatedBy == CurrentUser.UserCode))
					return Json(new { status = false, message = WFCommonRes.MsgCantEditRequestHaveAction });
			}
			string message = string.Empty;
			// The type is forced on the server side, so a posted value cannot change it.
			model.RequestTypeCode = RequestTypeInt;
			WebApiResponse<MasterRequestPostResponseModel> response;
            // A model that already has a code is edited, otherwise it is added; a failed call
            // returns the API's own message.
            if (model.MasterRequestCode.HasValue)
            {
				response = await _apiWFService.EditMaintenanceRequest(model, model.MasterRequestCode);
			}
            else {

				response =  await _apiWFService.AddMaintenanceRequest(model);
			}
			if (!response.IsSucceded) return Json(new { status = false, message = response.Message });
            // On success the returned code is copied onto the model, and only then is the hub
            // started.
            model.MasterRequestCode = response.Response.MasterRequestCode;
			message = ValidationMessageRes.SaveSuccessWithSendingEmail;
			this.StartWorkFlowHub(RequestType.MaintenanceRequest);
			return Json(new { status = response.IsSucceded, message = message });
		}

		[HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
			// An API failure maps to the generic delete-failed message. An exception is logged
			// with its full text and reported as a general error. The hub starts only when status
			// ends true.
			bool status;
			string message;
			try
			{
				var response = await _apiWFService.RemoveMaintenanceRequest(id);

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
				BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Web, "Delete Maintenance  Request Error", false);
			}
            if (status) this.StartWorkFlowHub(RequestType.MaintenanceRequest);
			return Json(new { status, message });
        }

		[HttpPost]
		[SSTAuthorizationActionFilterBefore]
		public async Task<ActionResult> Cancel(int id)
		{
			// Status starts false and message empty, so an unsuccessful API reply that throws no
			// exception returns false with an empty message.
			bool status = false;
			string message = string.Empty;
			DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
			try
			{
				var getrequestByIdresponse = await _apiWFService .GetMaintenanceRequestWithOutSigById(id);
				var model = getrequestByIdresponse.Response;

				// The cancel payload is a fresh model filled by CreateFactoryForCancelRequest with
				// the request id, the current user and the client date in both calendars.
				ApiMasterRequestsModel IntroductionLetterRequest = new ApiMasterRequestsModel();
				IntroductionLetterRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode,clientDateTime,DateUtilities.ConvertDateToHijri(clientDateTime));
				var response = await _apiWFService.CancelRequest(IntroductionLetterRequest);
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
				BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Web, "Cancel Maintenance Request Error", false);
			}

			// This line is reached after success, failure or a caught exception alike, so the hub
			// starts on every cancel attempt.
			this.StartWorkFlowHub(RequestType.MaintenanceRequest);
			return Json(new { status, message }, JsonRequestBehavior.AllowGet);
		}
	}
}
