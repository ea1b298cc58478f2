/*
 * Serves the signature pages and grid data for combined vacation requests, delegating all workflow
 * data to an API workflow service. The constructor tags the service's integration header with this
 * request type before any action runs. The read actions turn a Kendo grid request plus search form
 * into a paging request scoped to the signed-in user, and convert the paged result back for the
 * grid. The GET Save prepares one signature form from decrypted ids. The POST Save stamps and
 * submits a batch of signatures, then folds per-row outcomes into a single JSON reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using BLL.Base;
using BLL.WorkFlow;
using Kendo.Mvc.UI;
using Models.Base;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using ERPWeb.Helper;
using System.Threading.Tasks;
using Models.Base.Resources;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class CombinedVacationsRequestSignatureApiController : WorkFlowBaseController
    {
        /// <summary>
        /// Injected service that every action uses for workflow reads and saves.
        /// </summary>
        private readonly IApiWorkFlowService _apiWFService;
        /// <summary>
        /// The same request type kept in two forms: the enum is passed to the workflow hub, the int
        /// to service calls and the header.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.CombinedVacationsRequest;
        private const int RequestTypeInt = (int)RequestType.CombinedVacationsRequest;

        public CombinedVacationsRequestSignatureApiController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // Stored on the service's integration manager so later calls from this controller
            // carry this request type.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        [Audit]
        public async Task<ActionResult> Index(int? requestId)
        {
            // A null response stops here with the failure view; otherwise its request-type
            // settings drive the view.
            var response = await _apiWFService.GetRequestType(RequestTypeInt);
            if (response is null) return View(ApiResponseFailure);
            ApiRequestTypeModel requestType = response.Response;

            // Passes the comment-mandatory flags for refusal and approval through to the view.
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            // ViewBag.RequestId is set only when a request id is supplied, so the view reads null
            // otherwise.
            if (requestId != null) ViewBag.RequestId = requestId;

            var repository = new RequestTypeRepository(ConnectionString, CurrentLanguage);

            int rquestTypeRepoPrint = repository.GetRequestTypeRepoPrint(RequestTypeInt);
            // The print setting sent to the view comes from the API request type.
            ViewBag.RequestTypeRepoPrint = requestType.RequsetPrint;

            return View();
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> CombinedVacationsRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            // The request type and current user are forced here, so values posted by the client
            // for them are replaced.
            searchModel.SrchRequestType = RequestTypeInt;
            // Copies the search form's date range fields into the creation-date and request-date
            // fields the service call receives.
            searchModel.FromCreationDate = searchModel.SrchFromDate;
            searchModel.ToCreationDate = searchModel.SrchToDate;
            searchModel.FromRequestDate = searchModel.SrchRequestFromDate;
            searchModel.ToRequestDate = searchModel.SrchRequestToDate;
            // Kendo paging and sorting become a PagingRequest; the PagingResult returned is
            // converted back for the grid.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            searchModel.SrchUserId = CurrentUser.UserCode;

            var response = await _apiWFService.GetCombinedVacationRequestSignaturesByUser(searchModel);
            PagingResult<ApiCombinedVacationsRequestModel> vacationRequestSignatures = response.Response;
            return Json(ConvertPagingResultToDataSourceResult(vacationRequestSignatures), JsonRequestBehavior.AllowGet);
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // Both ids arrive encrypted in the URL; decrypted text that is not numeric makes
            // Convert throw a FormatException, and too large a value an OverflowException, out of
            // the action.
            int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            long requestId = Convert.ToInt64(EncryptionManager.DecryptUrl(strRequestId));

            var response = await _apiWFService.PrepareVacationRequestSignature(id, requestId);
            PrepareVacationRequestSignatureModel prepareSignatureRes = response.Response;

            ViewBag.IsReplacementEmployee = prepareSignatureRes.IsReplacementEmployee;
            ViewBag.RequestModel = prepareSignatureRes.CombinedVacationRequest;
            ViewBag.Annual = prepareSignatureRes.Annual;
            ViewBag.DayOff = prepareSignatureRes.DayOff;
            ViewBag.Holiday = prepareSignatureRes.Holiday;
            ViewBag.OtherBalance = prepareSignatureRes.OtherBalance;
            ViewBag.VacationConsumption = prepareSignatureRes.VacationConsumption;
            var employeeInfo = prepareSignatureRes.EmployeeInfo;
            // The employee image is fetched by employee code and attached before the employee
            // model reaches the view.
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;
            ViewBag.VacationTypes = prepareSignatureRes.VacationTypes;
            ViewBag.MissionPlaces = prepareSignatureRes.MissionPlaces;
            ViewBag.AnnualAfter = prepareSignatureRes.AnnualAfter;
            ViewBag.DayOffAfter = prepareSignatureRes.DayOffAfter;
            ViewBag.HolidayAfter = prepareSignatureRes.HolidayAfter;
            ViewBag.OtherBalanceAfter = prepareSignatureRes.OtherBalanceAfter;
            ViewBag.IsVacCollectCodeValid = prepareSignatureRes.IsVacCollectCodeValid;
            ViewBag.SalaryAdvanceRequired = prepareSignatureRes.SalaryAdvanceRequired;
            ViewBag.AirTicketRequired = prepareSignatureRes.AirTicketRequired;
            ViewBag.VisaRequired = prepareSignatureRes.VisaRequired;
            ViewBag.IsHaveDisclaimer = prepareSignatureRes.IsHaveDisclaimer;
            ViewBag.VacationShowAirTicketRequired = prepareSignatureRes.VacationShowAirTicketRequired;
            ViewBag.VacationShowSalaryAdvanceRequired = prepareSignatureRes.VacationShowSalaryAdvanceRequired;
            ViewBag.VacationShowVisaRequired = prepareSignatureRes.VacationShowVisaRequired;
            ViewBag.SignatureRefusedComentMandatory = prepareSignatureRes.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = prepareSignatureRes.SignatureApprovedCommentMandatory;

            // The decrypted id becomes the signature id and the request id is stored as
            // UnitNumber; a null VacationRequestId becomes 0.
            return View(new ApiCombinedVacationsRequestSignatureModel
            {
                VacationRequestSignatureId = id,
                UnitNumber = requestId,
                RepacementName = prepareSignatureRes.ReplacementEmployeeName,
                StepNumber = prepareSignatureRes.StepNumber,
                AddTrackDisclaimer = prepareSignatureRes.AddTrackDisclaimer,
                VacationRequestId = prepareSignatureRes.CombinedVacationRequest.VacationRequestId.GetValueOrDefault()
            });

        }

        public ActionResult IndexBridge()
        {
            // Access is checked against the listed ArabicRequestTypeEnum value; a failed check
            // returns the UnAuthorized view.
            if (!CheckAuthorization((int)ArabicRequestTypeEnum.VacationResumptionRequest))
            {
                return View(UnAuthorized);
            }

            return View();
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiCombinedVacationsRequestSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiCombinedVacationsRequestSignatureModel> lstRequestSignatureModel, bool fromSaveIndex, bool isFromBridge)
        {
            bool anyException = false;
            bool anySaved = false;
            string message = string.Empty;

            // Taken once so every row in the batch shares the same signature date, time and Hijri
            // date.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            bool status = false;
            // Any row still at Approved 0 rejects the whole batch before anything is saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new
                {
                    result = false,
                    msg = ValidationMessageRes.SelectAnotherOption
                });
            foreach (ApiCombinedVacationsRequestSignatureModel model in lstRequestSignatureModel)
            {
                try
                {
                    model.FromSaveIndex = fromSaveIndex;
                    model.IsFromBridge = isFromBridge;
                    model.SignatureDate = clientDateTime;
                    model.SignatureTime = clientDateTime.ToString("HH:mm:ss");
                    model.SignatureDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime, 0);
                    model.UserId = CurrentUser.UserCode;
                    // Every row is submitted with Turn set to 1.
                    model.Turn = 1;
                    var response = await _apiWFService.SaveCombinedVacationRequestSignature(model);
                    status = response.IsSucceded;
                    anySaved |= status;
                    // Overwritten on each row, so only the last response's message is kept; a row
                    // that throws leaves the previous message in place.
                    message = response.Message;

                    // A row fails either through an unsuccessful response or an exception; an
                    // exception is logged and the loop goes on to the next row.
                    if (!status) anyException = true;
                }
                catch (Exception ex)
                {
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Combined Vacation Request Signature Error", false);
                }
            }
            // A failure is reported as a failed save only when no row was saved. For several rows
            // the save counts as successful as long as at least one row was saved.
            if (anyException && !anySaved)
            {
                // For example, with three rows that all fail, anySaved stays false and the last
                // non-empty message, or SaveFailed, is returned with result false.
                return Json(new
                {
                    result = false,
                    msg = !string.IsNullOrEmpty(message) ? message : ValidationMessageRes.SaveFailed
                });
            }
            else
            {
                // Reached when at least one row saved, or when the list is empty, since an empty
                // list sets neither flag and is treated as success.
                StartWorkFlowHub(RequestTypeEnum);
                if (anyException)
                {
                    // Partial success, such as two of three rows saved, still returns result true
                    // with the last message or the some-rows-failed text.
                    return Json(new
                    {
                        result = true,
                        msg = !string.IsNullOrEmpty(message) ? message : ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows
                    });
                }
                else
                {
                    return Json(new
                    {
                        result = true,
                        msg = ValidationMessageRes.SaveSuccessWithSendingEmail
                    }); 
                }
            }
        }

        /// <summary>
        /// Read action for the bridge grid: it scopes the search to the current user and request
        /// type but maps no date fields.
        /// </summary>
        public async Task<ActionResult> VacationRequest_ReadBridge([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {

            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWFService.GetVacationRequest_ReadBridge(searchModel);
            PagingResult<ApiCombinedVacationsRequestModel> result = response.Response;
            // A null paging result is replaced with an empty one so the grid receives an empty
            // set.
            if (result is null) result = new PagingResult<ApiCombinedVacationsRequestModel>();
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }
    }
}
