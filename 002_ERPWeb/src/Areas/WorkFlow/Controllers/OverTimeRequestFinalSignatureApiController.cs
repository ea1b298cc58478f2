/*
 * Serves the screens where a final signer approves or refuses overtime requests, plus a screen
 * that calculates employees' overtime. Most actions fetch data from the workflow API service and
 * pass it either to Razor views through ViewBag or to Kendo grids as JSON. The GET Save decrypts
 * its id parameters, loads one request and fills ViewBag with the figures the signing form shows.
 * The POST Save submits one or many signatures, stamping each with a single timestamp and the
 * current user, and answers with a JSON result flag and message. Details reads through a
 * repository rather than the API.
 */
using BLL.Base;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
#region Aliases
using ValidationMessageRes = Models.Base.Resources.ValidationMessageRes;
#endregion


namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class OverTimeRequestFinalSignatureApiController : WorkFlowBaseController
    {
        private readonly IApiWorkFlowService _apiWFService;
        public OverTimeRequestFinalSignatureApiController(IApiWorkFlowService apiWFService)
        {

            _apiWFService = apiWFService;
            // The header is built from RequestTypeInt, so every call this controller makes through
            // _apiWFService carries the overtime request type.
            _apiWFService._integrationManager.HeaderData = SST.Integration.Dto.HeaderData.CreateHeaderData(RequestTypeInt);
        }

        const RequestType RequestTypeEnum = RequestType.OverTimeRequest;
        const int RequestTypeInt = (int)RequestType.OverTimeRequest;


        /// <summary>
        /// Peek reads TempData without marking the entry for removal, so the value survives into
        /// later requests. An empty entry yields a new empty PagingResult, but an entry holding
        /// another type yields null because of the as cast.
        /// </summary>
        private PagingResult<OverTimeRequestFinalSignatureGridModel> OverTimeRequestFinalSignaturesModel
        {
            get
            {
                return (TempData.Peek("OverTimeRequestFinalSignatureGridModel") ??
                            new PagingResult<OverTimeRequestFinalSignatureGridModel>()) as PagingResult<OverTimeRequestFinalSignatureGridModel>;

            }
            set { TempData["OverTimeRequestFinalSignatureGridModel"] = value; }
        }


        #region Index
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            var response = await _apiWFService.GetRequestType(RequestTypeInt);
            // A null response renders the ApiResponseFailure view instead of the index page.
            if (response == null) return View(ApiResponseFailure);

            var requestType = response.Response;

            // These two flags tell the view whether a comment is required when refusing or
            // approving.
            ViewBag.SignatureRefusedCommentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;




            // The config text is parsed with Convert.ToBoolean, so it must read True or False in
            // any letter case; other text throws FormatException, and a null ConfigValue gives
            // false.
            var WorkingMoneyAndBalance = Convert.ToBoolean(CommonHelper.GetConfigParameter("WF_WorkingByAllowanceTypeMoneyAndBalance").ConfigValue);
            ViewBag.OvertimeEffect = CommonHelper.GetOverTimeAllowanceType(WorkingMoneyAndBalance);
            // When the query has no requestId, the view gets no RequestId entry at all.
            if (requestId != null)
                ViewBag.RequestId = requestId;

            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> OverTimeRequestFinal_Read([DataSourceRequest]DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            // The Kendo paging and sort state is converted into the service's paging request, so
            // the API does the paging. The paged result is converted back into a DataSourceResult.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            // The search is always scoped to the logged-in user's code, replacing any user id the
            // client posted.
            searchModel.SrchUserId = CurrentUser.UserCode;
            // The grid posts SrchFromDate and SrchToDate, which are copied into the request-date
            // fields sent to the service.
            searchModel.FromRequestDate = searchModel.SrchFromDate;
            searchModel.ToRequestDate = searchModel.SrchToDate;

            var response = await _apiWFService.GetOverTimeRequestFinalSignaturesByUser(searchModel);

            var result = response.Response;
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        public ActionResult CalculateEmployeesOvertime()
        {
            // Authorization is checked here against the screen code instead of through the filter
            // attribute; a failed check renders the UnAuthorized view.
            if(!CheckAuthorization(ScreenCode.CalculateEmployeesOvertime))
            {
                return View(UnAuthorized);
            }
            var WorkingMoneyAndBalance = Convert.ToBoolean(CommonHelper.GetConfigParameter("WF_WorkingByAllowanceTypeMoneyAndBalance").ConfigValue);
            ViewBag.AllowanceType = CommonHelper.GetOverTimeAllowanceType(WorkingMoneyAndBalance);
            return View();
        }

        public async Task<ActionResult> CalculateEmployeesOvertimeFinal_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            if (!CheckAuthorization(ScreenCode.CalculateEmployeesOvertime))
            {
                // Even for a grid read, a failed check returns a view rather than JSON.
                return View(UnAuthorized);
            }
            searchModel.SrchUserId = CurrentUser.UserCode;
            // The copy runs the opposite way from OverTimeRequestFinal_Read: the request-date
            // fields are copied into SrchFromDate and SrchToDate.
            searchModel.SrchFromDate = searchModel.SrchRequestFromDate;
            searchModel.SrchToDate = searchModel.SrchRequestToDate;

            var response = await _apiWFService.CalculateEmployeesOvertimeFinal(searchModel);

            var OverTimeRequestFinalSignaturesModel = response.Response;
            // The service result is not paged by the API; ToDataSourceResult applies the grid's
            // paging, sorting and filtering here in the controller.
            return Json(OverTimeRequestFinalSignaturesModel.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);


        }


        #endregion


        #region Action

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {

            // Both ids arrive encrypted in the URL, and their decrypted text is parsed with
            // Convert, which throws on non-numeric text. Only requestId is used to load data.
            int id = Convert.ToInt32(BLL.Base.EncryptionManager.DecryptUrl(strId));
            long requestId = Convert.ToInt64(BLL.Base.EncryptionManager.DecryptUrl(strRequestId));


            var response = await _apiWFService.PrepareOverTimeRequestFinalSignature(requestId);

            var result = response.Response;

            EmployeeModel employeeInfo = result.EmployeeInfo;
            // The employee image is fetched separately by employee code and attached before the
            // employee goes to the view.
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;

            ViewBag.OverTimeRequestModel = result.OverTimeRequest;
            ViewBag.OvertimeTypeName = result.OvertimeTypeName;
            ViewBag.OverMinutes = result.OverMinutes;
            ViewBag.MsgOverTimeDependOn = result.MsgOverTimeDependOn;
            ViewBag.DependOnTimeFrom = result.DependOnTimeFrom;
            ViewBag.DependOnTimeTo = result.DependOnTimeTo;
            ViewBag.ShiftName = result.ShiftName;
            ViewBag.ShiftFromTime = result.ShiftFromTime;
            ViewBag.ShiftToTime = result.ShiftToTime;
            ViewBag.OverMinutesEvening = result.OverMinutesEvening;
            ViewBag.OverMinutesMorning = result.OverMinutesMorning;
            ViewBag.AttandanceOverMinutesEvening = result.AttandanceOverMinutesEvening;
            ViewBag.AttandanceOverMinutesMorning = result.AttandanceOverMinutesMorning;
            ViewBag.Factor = result.Factor;
            ViewBag.FactorMorning = result.FactorMorning;
            ViewBag.FactorEvening = result.FactorEvening;
            ViewBag.BalanceDueDay= result.BalanceDueDay;
            var model = result.OverTimeRequestFinalSignature;
            // The signature id taken from the URL replaces whatever id the service returned on the
            // model.
            model.OverTimeRequestFinalSignatureId = id;

            model.CantEdit = result.CantEdit;


            // This resource message is always passed to the view, whatever the loaded data.
            ViewBag.ErrorMessage = OverTimeRequestRes.MsgOvertimeFinalFromTimeAttandanceNotVaild;
            ViewBag.SignatureRefusedComentMandatory = result.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedcommentMandatory = result.SignatureApprovedCommentMandatory;


            // Ajax calls get the partial view without a layout; direct navigation gets the full
            // page.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);

            }

            return View(model);
        }

        /// <summary>
        /// JsonFilter deserializes the posted JSON named lstOverTimeRequestFinalModel into the list
        /// parameter.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstOverTimeRequestFinalModel", JsonDataType = typeof(List<ApiOverTimeRequestFinalSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiOverTimeRequestFinalSignatureModel> lstOverTimeRequestFinalModel, bool fromSaveIndex = false)
        {
            bool anyException = false;
            string errorMessage = string.Empty;

            try
            {


                // One timestamp is taken before the loop, so every row in a batch gets the same
                // signature date, time and Hijri date.
                var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                bool status = false;
                foreach (var model in lstOverTimeRequestFinalModel)
                {
                    // errorMessage is reset for each row, so after the loop it holds only the last
                    // row's message; anyException is what remembers earlier failures.
                    errorMessage = string.Empty;
                    // A row with Approved equal to 0 ends the whole request with
                    // SelectAnotherOption. Rows earlier in the list have already been sent to the
                    // service by then.
                    if (model.Approved != 0)
                    {
                        model.SignatureDate = clientDateTime;
                        model.SignatureTime = clientDateTime.ToString("HH:mm:ss");
                        model.SignatureDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);

                        model.UserId = this.CurrentUser.UserCode;
                        // Turn is fixed at 1 for every row saved here.
                        model.Turn = 1;
                        model.FromSaveIndex = fromSaveIndex;
                        var response = await _apiWFService.SaveOverTimeRequestFinalSignature(model);

                        status = response.IsSucceded;
                        errorMessage = response.Message;
                        if (!status)
                            anyException = true;
                    }
                    else
                    {
                        return Json(new { result = false, Message = ValidationMessageRes.SelectAnotherOption });
                    }


                }

            }



            catch (Exception ex)
            {
                // An exception stops the remaining rows; it is logged and counted as a failure.
                anyException = true;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save OverTime Request Final Signature Error");
            }


            // For example, a single row that fails returns false with the service message, or
            // SaveFailed if that message is empty. With three rows where only the second fails,
            // anyException is true, so the result is true with the some-rows-failed message. A
            // non-empty message on a successful save also counts as an error, and an empty list
            // goes to the success branch.
            if ((anyException || !string.IsNullOrEmpty(errorMessage)) && lstOverTimeRequestFinalModel.Count == 1)
            {
                return Json(new { result = false, Message = string.IsNullOrEmpty(errorMessage) ? ValidationMessageRes.SaveFailed : errorMessage });

            }
            else
            {
                // The workflow hub is started for every batch of several rows and for a successful
                // single row, even when some rows failed.
                StartWorkFlowHub(RequestType.OverTimeRequest);
                if (anyException || !string.IsNullOrEmpty(errorMessage))
                {
                    return Json(new { result = true, Message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
                }
                return Json(new { result = true, Message = ValidationMessageRes.SaveSuccessWithSendingEmail });


            }

        }
        #endregion



        #region Details

        [SSTAuthorizationActionFilterBefore]
        public ActionResult Details(long id)
        {
            // The repository is built with the controller's connection string and current
            // language, bypassing the API service.
            var repo = new OverTimeRequestRepository(ConnectionString, CurrentLanguage);
            var model = repo.GetFinalDetailsById(id);

            if (Request.IsAjaxRequest())
            {
                return PartialView(model);

            }

            return View(model);
        }

        #endregion









    }
}
