/*
 * Serves the promotion-request workflow screens by passing almost every action to an injected
 * workflow API service and turning its responses into views, partial views or JSON for Kendo
 * grids. The constructor stamps the integration manager's header data with the promotion request
 * type, so later service calls carry it without each action passing it. Save, Delete, Cancel and
 * ConfirmApproval all return a success flag and a message. The message prefers the API's own text
 * and falls back to a localized resource string. A few actions skip the service and build
 * repositories directly from ConnectionString and CurrentLanguage.
 */
using BLL.Base;
using BLL.Common;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.Recruitment;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using SSTArchitectureBase.Paging;
using SST.Integration;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class PromotionRequestApiController : WorkFlowBaseController
    {
        /// <summary>
        /// Shared by every action; its integration manager holds the header data set in the
        /// constructor.
        /// </summary>
        private readonly IApiWorkFlowService _apiWFService;

        /// <summary>
        /// The enum form is cast to int once as RequestTypeInt, which is the form the service
        /// methods and the header factory take.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.PromotionRequest;
        private const int RequestTypeInt = (int)RequestTypeEnum;

		public PromotionRequestApiController(IApiWorkFlowService apiWFService, IIntegrationManager integrationManager)
		{

			_apiWFService = apiWFService;
			// Runs once per controller instance, before any action, so every service call made
			// through _apiWFService carries this request type.
			_apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);

		}

		[Audit]
		[SSTAuthorizationActionFilterBefore]
		public async Task<ActionResult> Index()
		{
			// Only a missing response object sends the failure view; a present response with a
			// null payload would fail on the next lines.
			WebApiResponse<ApiRequestTypeModel> requestTypeResponse = await _apiWFService.GetRequestType(RequestTypeInt);
			if (requestTypeResponse == null) return View(ApiResponseFailure);

			var result = requestTypeResponse.Response;
			// The print setting of the request type is handed to the index view through ViewBag.
			ViewBag.RequestTypeRepoPrint = result.RequsetPrint;
			return View();
		}

		[SSTAuthorizationActionFilterBefore]
		public async Task<ActionResult> PromotionRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
		{

			// Any user id posted by the grid is overwritten with the signed-in user's code, so the
			// search always runs for the current user.
			searchModel.SrchUserId = CurrentUser.UserCode;

			// The grid posts its range as SrchFromDate/SrchToDate; these are copied into the
			// request-date fields the search model sends to the service.
			searchModel.FromRequestDate = searchModel.SrchFromDate;
			searchModel.ToRequestDate = searchModel.SrchToDate;
			// Kendo paging and sorting are turned into the service's paging request, and the
			// result is turned back by ConvertPagingResultToDataSourceResult below.
			searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

			WebApiResponse<PagingResult<PromotionRequestGridModel>> response = await _apiWFService.GetSearchPromotionRequest(searchModel);

			var result = response.Response;
			// A null payload becomes an empty paging result, so the grid receives an empty data
			// set instead of null.
			if (result == null)
			{
				result = new PagingResult<PromotionRequestGridModel>();
			}
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

		/// <summary>
		/// With an id, loads the stored request and refreshes its modification stamps, track and
		/// employee display fields. Without an id, builds a new draft for the current user. Both
		/// paths then load the shared salary, basis and condition lists into ViewBag.
		/// </summary>
		[SSTAuthorizationActionFilterBefore]
		public async Task<ActionResult> Save(int? id)
		{
			// One client-local time, taken from UTC, feeds both the Gregorian and the Hijri
			// stamps, so the two always describe the same moment.
			var clientDateTime = GetClientDateTime(DateTime.UtcNow);
			ApiPromotionRequestModel model = null;

			if (id != null)
			{
				WebApiResponse<PromotionRequestCustomDetailsModel> requestResponse = await _apiWFService.GetPromotionRequestDetails(id.GetValueOrDefault());
                PromotionRequestCustomDetailsModel requestDetails = requestResponse.Response;
            
                model = requestDetails.PromotionRequest;
			
				model.ModifiedBy = CurrentUser.UserCode;
                model.ModificationDate = clientDateTime;
                model.ModificationDateHijri= DateUtilities.ConvertDateToHijri(clientDateTime);

                WebApiResponse<ApiTrackModel> employeeTrackResponse = await _apiWFService.GetEmployeeTrack(model.EmployeeCode, RequestTypeInt);
                ApiTrackModel employeetrack = employeeTrackResponse.Response;
                // The track name follows the UI language, and a null TrackId becomes 0.
                model.TrackName = CurrentLanguage == Languages.Arabic ? employeetrack.TrackName : employeetrack.TrackNameEn;
                model.TrackCode = employeetrack.TrackId.GetValueOrDefault();

                EmployeeModel employee = requestDetails.EmployeeInfo;

                model.PositionName = employee.PositionName;
                model.LevelName = employee.LevelName;
                model.LocationName = employee.LocationName;

                model.OldSectionCode = employee.SectionName;
                model.HiringDate = employee.HiringDate;
                model.HiringDateHijri = employee.HiringDateHijri;

                // The request stays editable only when all three hold: no approval recorded yet,
                // main type is OriginalRequest, and the current user created it. Example: the
                // creator's own draft with HaveAnyApproval false stays editable, but once any
                // approval exists, or another user opens it, CantEdit becomes true.
                if (!(!model.HaveAnyApproval && model.MainType == (byte)MainRequestType.OriginalRequest && model.CreatedBy == CurrentUser.UserCode))
                {
                    model.CantEdit = true;
                }
            }
			else
			{
				// New requests start as an original request in Draft with no HR reply, and take
				// effect from the current client date.
				model = new ApiPromotionRequestModel();
				model.MainType = (byte)MainRequestType.OriginalRequest;
				model.DepartmentApproval = (byte)DepartmentApproval.Draft;
				model.HRApproval = (byte)RequestSignatureReply.None;
				model.CreatedBy = CurrentUser.UserCode;
				model.CreationDate = clientDateTime;
                model.CreationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                
				model.EffectDate = clientDateTime;
                model.EffectDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                
                // A user without an employee code gets 0 here, and the track and employee lookups
                // below are skipped, leaving those fields at their defaults.
                model.EmployeeCode = CurrentUser.EmployeeCode.GetValueOrDefault();

				if (CurrentUser.EmployeeCode.HasValue)
				{
                    WebApiResponse<ApiTrackModel> employeeTrackResponse = await _apiWFService.GetEmployeeTrack(model.EmployeeCode, RequestTypeInt);
                    ApiTrackModel employeetrack = employeeTrackResponse.Response;
                    model.TrackName = CurrentLanguage == Languages.Arabic ? employeetrack.TrackName : employeetrack.TrackNameEn;
                    model.TrackCode = employeetrack.TrackId.GetValueOrDefault();
					// Only the new-request path copies the overload-budget flag of the track into
					// the model.
					model.IsOverloadBudgetTrack = employeetrack.IsOverloadBudget;

                    WebApiResponse<EmployeeModel> employeeResponse = await _apiWFService.GetEmployeeInfo(model.EmployeeCode);
                    EmployeeModel employee = employeeResponse.Response;
                    // Position name follows the UI language, using the Arabic name when Arabic is
                    // active.
                    model.PositionName = CurrentLanguage == Languages.Arabic ? employee.PositionNameAr : employee.PositionName;
					model.CurrentPositionCode = employee.PositionCode;
					model.LevelName = employee.LevelName;

                    model.LocationName = employee.LocationName;

					model.OldSectionCode = employee.SectionName;
					model.HiringDate = employee.HiringDate;
					model.HiringDateHijri = employee.HiringDateHijri;

					// When the employee has no SectionCode, the value just placed in
					// OldSectionCode is used instead.
					model.SectionCode = employee.SectionCode??model.OldSectionCode;

                    model.LocationCode = employee.LocationCode;
					model.PositionCode = employee.PositionCode;
					model.LevelCode = employee.LevelCode;

					model.PositionCode = employee.PositionCode;

				}

			}

            // For a new request id is null, so 0 is sent to fetch the common data.
            WebApiResponse<PromotionRequestCommonDataModel> promotionCommonDataResponse = await _apiWFService.GetCommonDataPromotion(id.GetValueOrDefault());
            PromotionRequestCommonDataModel promotionCommonDataRe = promotionCommonDataResponse.Response;

            ViewBag.allSalaryDetails = promotionCommonDataRe.SalaryItemDetail;
            ViewBag.Basis = promotionCommonDataRe.Basis;
            ViewBag.ConditionCategory = promotionCommonDataRe.ConditionCategory;

            // AJAX requests get the partial view; normal requests get the full page with the same
            // model.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);
        }

        /// <summary>
        /// Model validation runs first; an invalid post returns the model errors without calling
        /// the service.
        /// </summary>
        [HttpPost]
		[SSTAuthorizationActionFilterBefore]
		public async Task<ActionResult> Save(ApiPromotionRequestModel model)
		{
            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() });

            // If the form names an uploaded file and it exists at the workflow attachment path,
            // its bytes are base64-encoded into Filebase64 so the file travels with the API call.
            // If the file is not found, the request is saved without it.
            if (!string.IsNullOrEmpty(model.FileName))
            {
                var sourceFile = GetWorkFlowSourceFileAttachment(model.FileName);

                if (System.IO.File.Exists(sourceFile))
                {
                    LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
                    var bytes = _localStorageManagement.ReadFile(sourceFile);
                    model.Filebase64=Convert.ToBase64String(bytes, 0, bytes.Length);
                }
            }

            WebApiResponse<ApiPromotionRequestModel>  response;

            // A missing PromotionRequestCode means a new request, which goes to Add; otherwise
            // Edit is called with that code.
            if (!model.PromotionRequestCode.HasValue)
            {
                response = await _apiWFService.AddPromotionRequest(model);
            }
            else
            {
                response = await _apiWFService.EditPromotionRequest(model, model.PromotionRequestCode.GetValueOrDefault());
            }

            string message = string.Empty;
            bool success = response.IsSucceded;

            // The API message wins when present; otherwise the localized save success or failure
            // text is used.
            if (success) message = string.IsNullOrEmpty(response.Message) ? ValidationMessageRes.SaveSuccess : response.Message;
            if (!success) message = string.IsNullOrEmpty(response.Message) ? ValidationMessageRes.SaveFailed : response.Message;

            // Save calls StartWorkFlowHub whether or not the save succeeded, while Delete and
            // Cancel call it only on success.
            StartWorkFlowHub((RequestType)RequestTypeInt);
            return Json(new { success, message });

        }

        [HttpPost]
		[SSTAuthorizationActionFilterBefore]
		public async Task<ActionResult> Delete(int id)
		{
			bool status;
			string message;

			// Any exception from the service is caught, logged with its full text and reported as
			// the general error, so the client always receives a status and message.
			try
			{

                WebApiResponse<bool> response = await _apiWFService.RemovePromotionRequest(id);

				if (response.IsSucceded)
				{
					status = true;
					message = string.IsNullOrEmpty(response.Message) ? ValidationMessageRes.DeleteSuccess : response.Message;
				}
				else
				{
					status = false;
					message = string.IsNullOrEmpty(response.Message) ? ValidationMessageRes.DeleteFailed : response.Message;
				}

			}
			catch (Exception ex)
			{
				status = false;
				message = ValidationMessageRes.GeneralError;
				LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete Promotion Request Error", false);
			}
			// StartWorkFlowHub is called only after a successful delete.
			if (status) StartWorkFlowHub((RequestType)RequestTypeInt);
			return Json(new { status, message });
		}

		[HttpPost]
		[SSTAuthorizationActionFilterBefore]
		public async Task<ActionResult> Cancel(int id)
		{
			string message = string.Empty;
			var clientDateTime = GetClientDateTime(DateTime.UtcNow);
			bool status;
			try
			{

                WebApiResponse<bool> response = await _apiWFService.CancelPromotionRequest(id);

                if (response.IsSucceded)
				{
					status = true;
					// When the API gives no text, success uses the resource text for a cancel
					// saved with email sending.
					message = string.IsNullOrEmpty(response.Message) ? WFCommonRes.RequestCancelSaveSuccessWithSendingEmail : response.Message;
				}
				else
				{
					status = false;
					message = string.IsNullOrEmpty(response.Message) ? WFCommonRes.CancelRequestFailed : response.Message;
				}
			}
			catch (Exception ex)
			{
				status = false;
				message = ValidationMessageRes.GeneralError;

				LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Cancel Promotion Request Error", false);
			}
			// StartWorkFlowHub is called only after a successful cancel.
			if (status) StartWorkFlowHub((RequestType)RequestTypeInt);
			return Json(new { status, message });
		}

		[HttpPost]
		public async Task<ActionResult> ConfirmApproval(int id)
		{
			bool status;
			string message;
			try
			{
				var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                // The stored request is read first so the whole model, with only the HR approval
                // fields changed, is sent back to the service.
                WebApiResponse<ApiPromotionRequestModel> response = await _apiWFService.GetPromotionRequest(id);
				ApiPromotionRequestModel model= response.Response;

				// HR approval is recorded as Approved by the current user at the client-local
				// time, in both calendars.
				model.HRApproval = (byte)RequestSignatureReply.Approved;
				model.HRApprovalUserCode = CurrentUser.UserCode;
				model.HRApprovalDate = clientDateTime;
				model.HRApprovalDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);

                WebApiResponse<ApiPromotionRequestModel> resultresponse = await _apiWFService.ConfirmPromotionApproval(model);

                if (resultresponse.IsSucceded)
				{
					status = true;
					message = string.IsNullOrEmpty(resultresponse.Message) ? ValidationMessageRes.SaveSuccess : resultresponse.Message;
				}
				else
				{
					status = false;
					message = string.IsNullOrEmpty(resultresponse.Message) ? ValidationMessageRes.SaveFailed : resultresponse.Message;
				}
			}
			catch (Exception ex)
			{
				status = false;
				message = ValidationMessageRes.GeneralError;
				LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Confirm Approval Request Error", false);
			}
			// Unlike Delete and Cancel, no StartWorkFlowHub call follows a confirmation.
			return Json(new { status, message });
		}

		public async Task<ActionResult> PromotionRequestSignatures(int id)
		{
            // The signature list is passed to the view as returned, with no null check.
            WebApiResponse<List<ApiPromotionRequestSignatureModel>> response = await _apiWFService.GetPromotionRequestSignatures(id);
            List<ApiPromotionRequestSignatureModel> promotionSignatures = response.Response;

            if (Request.IsAjaxRequest())
            {
                return PartialView(promotionSignatures);

            }
            return View(promotionSignatures);
        }

		public async Task<ActionResult> Details(int id)
		{
            WebApiResponse<PromotionRequestCustomDetailsModel> response = await _apiWFService.GetPromotionRequestDetails(id);
            PromotionRequestCustomDetailsModel requestDetails = response.Response;
            ApiPromotionRequestModel model = requestDetails.PromotionRequest;
			// Position name comes from the details' Position object, Arabic or English by UI
			// language.
			model.PositionName = CurrentLanguage== Languages.Arabic?
				requestDetails.Position.Arabic_Name: requestDetails.Position.Name;

			// Hiring dates come from the employee navigation object inside the request rather than
			// a separate employee lookup.
			model.HiringDate = model.EmployeesCodeNavgation.HiringDate;
            model.HiringDateHijri = model.EmployeesCodeNavgation.HiringDateHijri;

            if (Request.IsAjaxRequest())
			{
				return PartialView(model);
			}
			return View(model);
		}

		[HttpPost]
		public async Task<ActionResult> GetNewAmountTotal(int promotionRequestCode)
		{
			// For a code of 0 or less, the totals of a new GetNewAmountTotal are returned without
			// calling the service.
			GetNewAmountTotal model = new GetNewAmountTotal();
			if (promotionRequestCode > 0)
			{
                WebApiResponse<GetNewAmountTotal> response = await _apiWFService.GetNewAmountTotalFunc(promotionRequestCode);
				model = response.Response;
            }

			return Json(new
			{
				totalNewAmount = model.totalNewAmount,
				totalEffectAmount = model.totalEffectAmount
			});
		}

        public async Task<JsonResult> GetEmployeeTrackOverLoadBudget(int employeeId)
        {
            WebApiResponse<EmployeeTrackModel> response = await _apiWFService.GetEmpTrackOverLoadBudget(employeeId, RequestTypeInt);
			// On failure an empty EmployeeTrackModel is used, so the client receives default field
			// values instead of an error.
			var empTrackModel = response.IsSucceded? response.Response : new EmployeeTrackModel();
            return Json(new
            {
                trackId = empTrackModel.TrackId,
                trackName = empTrackModel.TrackName,
                isOverloadBudget = empTrackModel.IsOverloadBudget,			
            }, JsonRequestBehavior.AllowGet);

        }

        public ActionResult ReportPromotionRequestDetails(long id,int trackId)
        {
			// The overload flag is read through a repository on the database connection, not
			// through the API service.
			OtherEmployeeTrackRepository _otherEmployeeTrackRepository = new OtherEmployeeTrackRepository(ConnectionString, CurrentLanguage);

			ViewBag.PromotionRequestCode = id;
			ViewBag.IsOverloadBudget = _otherEmployeeTrackRepository.IsOverloadBudget(trackId);

			if (Request.IsAjaxRequest())
			{
				return PartialView("Report");
			}
			else
				return View("Report");
		}

		#region From Apparisal controller
		[HttpPost]
		public async Task<ActionResult> AddPromotionCalculatedFromAppraisal(PromotionCalculatedFromAppraisalModel promotionCalculatedFromAppraisalModel)
		{
			// Callers failing the 3269 check get the UnAuthorized view even though this action
			// otherwise returns JSON.
			if (!CommonHelper.CheckAuthorization(3269))
				return View(UnAuthorized);

			LookupRepository _lookupRepository = new LookupRepository(ConnectionString, CurrentLanguage);
			// One promotion reason from the lookup is applied to every request created in this
			// batch.
			var promotionReasonCode= _lookupRepository.GetPromotionResonForApparisal().PromotionReasonCode;
			var trackCode = promotionCalculatedFromAppraisalModel.TrackCode;
			var listBonusCalcFromAppraisal = promotionCalculatedFromAppraisalModel.ListCalculatingAnnualIncreases;

			bool anyException = false;

			try
			{
				EmployeeRepository _employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                // All employees named in the batch are fetched in one query, then matched per row
                // inside the loop.
                List<EmployeeModel> employees = _employeeRepository.GetEmployeesByEmpCodesList(listBonusCalcFromAppraisal.Select(p => p.EmployeeCode).ToList());
				var clientDateTime = GetClientDateTime(DateTime.UtcNow);
				var clientDateTimeHr = DateUtilities.ConvertDateToHijri(clientDateTime);

                foreach (var emp in listBonusCalcFromAppraisal)
				{
                    // Each appraisal row becomes one request with a single salary line under
                    // BandCode 1. Example: Salary 10000 and SalaryAfterBonus 10500 give OldAmount
                    // 10000 and NewAmount 10500.
                    PromotionRequestDetailModel promotionRequestDetailModel = new PromotionRequestDetailModel()
					{
                        BandCode = 1,
						OldAmount= (decimal)emp.Salary,
						NewAmount= (decimal)emp.SalaryAfterBonus
					};

                    List<PromotionRequestDetailModel> lstPromotionRequestDetail = new List<PromotionRequestDetailModel>();
					lstPromotionRequestDetail.Add(promotionRequestDetailModel);

					EmployeeModel employee = employees.Where(p => p.EmployeeCode == emp.EmployeeCode).FirstOrDefault();

                    ApiPromotionRequestModel model = new ApiPromotionRequestModel
					{
						MainType = (byte)MainRequestType.OriginalRequest,
						DepartmentApproval = (byte)DepartmentApproval.Draft,
						HRApproval = (byte)RequestSignatureReply.None,
						CreatedBy = CurrentUser.UserCode,
						CreationDate = clientDateTime,
						CreationDateHijri = clientDateTimeHr,
						EffectDate = clientDateTime,
						EffectDateHijri = clientDateTimeHr,
						EmployeeCode = emp.EmployeeCode,
						TrackCode = trackCode,
						IsFromAppraisal = true,
						SectionCode = employee.SectionCode,
						CurrentPositionCode = employee.PositionCode,
						OldSectionCode = employee.SectionCode,
						HiringDate = employee.HiringDate,
						HiringDateHijri = employee.HiringDateHijri,
						LocationCode = employee.LocationCode,
						PositionCode = employee.PositionCode,
						PromotionReasonCode = promotionReasonCode,
						LevelCode = employee.LevelCode,
						PromotionRequestDetailNavigation = lstPromotionRequestDetail
					};

                    WebApiResponse<ApiPromotionRequestModel> response = await _apiWFService.AddPromotionRequest(model);
                    // A failed add only sets the flag; the loop goes on with the next employee.
                    if (!response.IsSucceded) anyException = true;
				}
			}
			catch (Exception)
			{
				// An exception stops the remaining rows, but requests already added stay added.
				anyException = true;
			}

			// Both outcomes send success = true; only the message tells the client that some rows
			// were not saved.
			if (anyException)
			{
				return Json(new { success = true, message = ValidationMessageRes.SaveSuccessWithErrorinSomeRows });
			}
			return Json(new { success = true, message = ValidationMessageRes.SaveSuccess });
		}
		#endregion
		public async Task<ActionResult> EmployeeSalaryDetails_Read([DataSourceRequest] DataSourceRequest request, int? empcode, int promotionRequestCode)
		{
            List<SalaryItemModel> model = new List<SalaryItemModel>();

            // Without an employee code the grid receives an empty result and the service is not
            // called.
            if (empcode == null || (promotionRequestCode == 0 && empcode == null))
			{
				return Json(model.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
			}

            WebApiResponse<List<SalaryItemModel>> response = await _apiWFService.GetPromotionEmpSalaryDetails(empcode.GetValueOrDefault(), promotionRequestCode);

			// On failure the empty list is kept, so the grid shows no rows.
			if (response.IsSucceded) model = response.Response;

            return Json(model.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> gridPositionCondition_Read([DataSourceRequest] DataSourceRequest request, string positionCode,int? promotionRequestCode)
        {
            // Without a position code the grid receives JSON null rather than an empty data-source
            // result.
            if (string.IsNullOrEmpty(positionCode))
            {
                return Json(null, JsonRequestBehavior.AllowGet);
            }

            WebApiResponse<List<PromotionRequestConditionModel>> response = await _apiWFService.GetPositionCondition(positionCode, promotionRequestCode);

			var result = response.Response;
            if (result == null)
            {
                result = new List<PromotionRequestConditionModel>();
            }

            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> gridPromotionPenalty_Read([DataSourceRequest] DataSourceRequest request, int? employeeCode)
        {
            // Without an employee code the grid receives JSON null and the service is not called.
            if (employeeCode==null)
            {
                return Json(null, JsonRequestBehavior.AllowGet);
            }
            WebApiResponse<List<PromotionPenaltyCategoryModel>> response = await _apiWFService.GetPromotionPenalty(employeeCode.GetValueOrDefault());

            var result = response.Response;
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);

        }

        public async Task<ActionResult> GetPromotionReasons()
        {
            WebApiResponse<List<PromotionReasonModel>> response = await _apiWFService.GetPromotionReasons();
            // On failure the client receives null instead of a list.
            return Json(response.IsSucceded ? response.Response : null, JsonRequestBehavior.AllowGet);
        }

    }

}
