/*
 * Handles the signing side of client vacation requests. It shows the index page with comment
 * rules, fills the grid of signatures for the current user, prepares one signature form, and posts
 * a batch of signatures to the workflow API. Every call goes through IApiWorkFlowService. The
 * constructor sets its integration manager header once with the ClientVacation request type, so
 * all later calls in the controller carry it. Grid ids arrive encrypted and are decrypted before
 * the prepare call. The workflow hub is started after a batch in which at least one row saved, or
 * after an empty batch.
 */
using BLL.Base;
using BLL.WorkFlow;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using System;
using SSTArchitectureBase.Classes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using ERPWeb.Helper;
using ApiDto = SST.Integration.Dto;
using Resources = Models.Base.Resources;


namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class ClientVacationsRequestSignatureController : WorkFlowBaseController
    {
        #region Fields
        private const RequestType RequestTypeEnum = RequestType.ClientVacation;
        /// <summary>
        /// The integer form is what the API calls and the repository take; it always equals the
        /// enum constant above.
        /// </summary>
        private const int RequestTypeInt = (int)RequestTypeEnum;
        private readonly IApiWorkFlowService _apiWFService;
        #endregion

        public ClientVacationsRequestSignatureController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // The header is stamped on the service's shared integration manager at construction,
            // so no action sets the request type for the API again.
            _apiWFService._integrationManager.HeaderData = ApiDto.HeaderData.CreateHeaderData(RequestTypeInt);
        }

        #region Actions

        [Audit]
        public async Task<ActionResult> Index(int? requestId)
        {
            var response = await _apiWFService.GetRequestType(RequestTypeInt);
            // When the API returns no response, the view gets ApiResponseFailure as its model
            // instead of the normal page.
            if (response == null)
                return View(ApiResponseFailure);

            var requestType = response.Response;

            // These flags tell the view whether a comment is required when refusing or when
            // approving a signature.
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;

            // ViewBag.RequestId stays unset when no requestId is passed.
            if (requestId != null)
                ViewBag.RequestId = requestId;

            var repository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var rquestTypeRepoPrint = repository.GetRequestTypeRepoPrint(RequestTypeInt);
            // The print setting placed in ViewBag comes from the API request type.
            ViewBag.RequestTypeRepoPrint = requestType.RequsetPrint;
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> ClientVacationsRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            // The grid's search dates are copied into the creation and request date ranges the API
            // filters on. Request type and user are set on the server, so any values the client
            // sent for them are replaced.
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.FromCreationDate = searchModel.SrchFromDate;
            searchModel.ToCreationDate = searchModel.SrchToDate;
            searchModel.FromRequestDate = searchModel.SrchRequestFromDate;
            searchModel.ToRequestDate = searchModel.SrchRequestToDate;
            searchModel.SrchUserId = CurrentUser.UserCode;
            var response = await _apiWFService.GetRequestSignatureByClientUser(searchModel);
            var vacationRequestSignatures = response.Response;
            // ToDataSourceResult applies the grid's paging, sorting and filtering to the returned
            // list.
            return Json(vacationRequestSignatures.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId, string strBranchId)
        {
            // id becomes the signature id and requestId the unit number of the model built below.
            var id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            var requestId = Convert.ToInt64(EncryptionManager.DecryptUrl(strRequestId));
            var branchId = Convert.ToInt32(EncryptionManager.DecryptUrl(strBranchId));

            var response = await _apiWFService.PrepareClientVacationRequestSignature(id, requestId, branchId);
            var prepareSignatureRes = response.Response;

            ViewBag.IsReplacementEmployee = prepareSignatureRes.IsReplacementEmployee;
            ViewBag.RequestModel = prepareSignatureRes.CombinedVacationRequest;
            ViewBag.Annual = prepareSignatureRes.Annual;
            ViewBag.DayOff = prepareSignatureRes.DayOff;
            ViewBag.Holiday = prepareSignatureRes.Holiday;
            ViewBag.OtherBalance = prepareSignatureRes.OtherBalance;

            var employeeInfo = prepareSignatureRes.EmployeeInfo;
            // The employee image is fetched by employee code and attached before the employee
            // object goes to ViewBag.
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
            ViewBag.IsHaveDisclaimer = prepareSignatureRes.IsHaveDisclaimer;
            ViewBag.VacationShowAirTicketRequired = prepareSignatureRes.VacationShowAirTicketRequired;
            ViewBag.VacationShowSalaryAdvanceRequired = prepareSignatureRes.VacationShowSalaryAdvanceRequired;
            ViewBag.SignatureRefusedComentMandatory = prepareSignatureRes.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = prepareSignatureRes.SignatureApprovedCommentMandatory;
            // VacationRequestId falls back to 0 when the combined request has none.
            return View(new ApiCombinedVacationsRequestSignatureModel
            {
                VacationRequestSignatureId = id,
                UnitNumber = requestId,
                RepacementName = prepareSignatureRes.ReplacementEmployeeName,
                StepNumber = prepareSignatureRes.StepNumber,
                AddTrackDisclaimer = prepareSignatureRes.AddTrackDisclaimer,
                VacationRequestId = prepareSignatureRes.CombinedVacationRequest.VacationRequestId.GetValueOrDefault(),
            });
        }

        /// <summary>
        /// JsonFilter binds the posted JSON body to the list parameter.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiCombinedVacationsRequestSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiCombinedVacationsRequestSignatureModel> lstRequestSignatureModel, bool fromSaveIndex)
        {
            bool anyException = false;
            bool anySaved = false;
            string message = string.Empty;
            // One client time is taken before the loop, so every row in a batch gets the same
            // signature date, time string and Hijri date.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            bool status = false;
            // A single row with Approved equal to 0 rejects the whole batch before anything is
            // saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new { Status = false, Message = Resources.ValidationMessageRes.SelectAnotherOption });
            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    model.FromSaveIndex = fromSaveIndex;
                    model.SignatureDate = clientDateTime;
                    model.SignatureTime = clientDateTime.ToString("HH:mm:ss");
                    model.SignatureDateHijri = clientDateTime.ConvertDateToHijri();
                    model.UserId = CurrentUser.UserCode;
                    model.Turn = 1;
                    var response = await _apiWFService.SaveClientVacationRequestSignature(model);

                    (status, message) = (response.IsSucceded, response.Message);
                    // anySaved records whether at least one row succeeded. A failed response
                    // counts as a failure, the same as an exception.
                    anySaved |= status;
                    if (!status)
                        anyException = true;
                }
                catch (Exception ex)
                {
                    // An exception on one row is logged and the loop goes on with the remaining
                    // rows.
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save  Client Vacation Request Signature Error");
                }
            }

            // Example with three rows where one fails: anyException and anySaved are both true, so
            // this branch is skipped, the hub starts, and the partial-success message is returned.
            // If all three fail, Status false is returned here. An empty list sets neither flag
            // and ends in full success.
            if (anyException && !anySaved)
            {
                return Json(new { Status = false, Message = !string.IsNullOrEmpty(message) ? message : Resources.ValidationMessageRes.SaveFailed });
            }
            StartWorkFlowHub(RequestTypeEnum);
            if (anyException)
            {
                // A message from the last response takes priority over the generic partial-success
                // text.
                return Json(new { Status = true, Message = !string.IsNullOrEmpty(message) ? message : Resources.ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
            }

            return Json(new { Status = true, Message = Resources.ValidationMessageRes.SaveSuccessWithSendingEmail });
        }

        public async Task<ActionResult> ClientVacationsRequestSignatures(long id, int branchId)
        {
            var response = await _apiWFService.GetCombinedVacationRequestSignaturesByBranch(id, branchId);
            var vacationRequestSignatures = response.Response;
            // Ajax and normal requests both get the same partial view of the branch's signatures.
            if (Request.IsAjaxRequest())
            {
                return PartialView(vacationRequestSignatures);
            }

            return PartialView(vacationRequestSignatures);
        }
        #endregion
    }
}
