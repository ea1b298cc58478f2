/*
 * Serves the resignation-request screens of the workflow area by passing each action to the
 * injected API workflow service and turning its WebApiResponse into views, partial views or JSON.
 * The constructor sets the resignation request type as the header on the service's integration
 * manager before any action runs, so every later call carries it. Listing converts Kendo grid
 * requests to the service's paging model and back. Save (GET) builds an existing or default model
 * for the form, while Save (POST), Delete and Cancel call the service and start the workflow hub
 * only on success. AJAX requests get partial views and direct navigation gets full views.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using ERPWeb.Helper;
using Models.Base;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using System.IO;
using System.Threading.Tasks;
using Models.Base.Resources;
using Models.ERP;
using Models.Personal;
using SST.Integration;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using Models.WorkFlow.ApiDto;
using BLL.WorkFlow;
using AutoMapper;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class ResignationRequestApiController : WorkFlowBaseController
    {
        /// <summary>
        /// Workflow API client used by every action; its integration manager carries the header set
        /// in the constructor.
        /// </summary>
        private readonly IApiWorkFlowService _apiWfService;
        private const RequestType RequestTypeEnum = RequestType.ResignationRequest;
        /// <summary>
        /// The request type as the int the service expects, used for print settings, the header and
        /// track lookups.
        /// </summary>
        private const int RequestTypeInt = (int)RequestTypeEnum;
        public ResignationRequestApiController(
            IApiWorkFlowService apiWfService,
            IntegrationManager integrationManager)
        {
            _apiWfService = apiWfService;
            // Runs for each controller instance, so the header is in place before any action calls
            // the service.
            _apiWfService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        #region Actions

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            // Loads the print settings for this request type; a null response shows the failure
            // view instead of the grid page.
            var response = await _apiWfService.GetRequestTypePrint(RequestTypeInt);
            if (response == null)
                return View(ApiResponseFailure);
            ViewBag.RequestTypeRepoPrint = response.Response;
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> ResignationRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The search is always scoped to the signed-in user, and any user id posted by the
            // client is overwritten.
            searchModel.SrchUserId = CurrentUser.UserCode;
            // The screen posts SrchFromDate and SrchToDate, but the service filters on
            // FromRequestDate and ToRequestDate, so the values are copied across.
            searchModel.FromRequestDate = searchModel.SrchFromDate;
            searchModel.ToRequestDate = searchModel.SrchToDate;
            // The Kendo grid request is converted to the service's paging request here, and the
            // paging result is converted back to a DataSourceResult below.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWfService.GetSearchResignationRequest(searchModel);
            PagingResult<ResignationRequestGridModel> result = response.Response;

            return Json(this.ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);

        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            ApiResignationRequestModel model;
            // One client-local timestamp feeds every date on the model, so the creation,
            // resignation and posting dates match.
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);

            if (id != null && id.HasValue)
            {
                // Editing loads the stored request and stamps the current user and time as the
                // modifier.
                var response = await _apiWfService.GetResignationRequestDetails(id.Value);
                model = response.Response;
                model.ModifiedBy = CurrentUser.UserCode;
                model.ModificationDate = clientDateTime;
                model.ModificationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime, 0);

                // The track name follows the UI language, and a null TrackId becomes 0.
                model.TrackName = CurrentLanguage == Languages.Arabic ? model.TrackCodeNavigation.TrackName : model.TrackCodeNavigation.TrackNameEn;
                model.TrackCode = model.TrackCodeNavigation.TrackId ?? 0;
                // Editing stays allowed only when the request has no approvals yet, its main state
                // is Accepted and the current user created it; otherwise CantEdit is set. Example:
                // a request created by the current user that already has one approval gets
                // CantEdit = true.
                if (!(!model.HaveAnyApproval && model.MainType == (int)RequestState.Accepted && model.CreatedBy == CurrentUser.UserCode))
                    model.CantEdit = true;
            }
            else
            {
                // A new request starts with every approval stage at Accepted and all dates set to
                // now. A user with no employee code gets EmployeeCode 0, and no track is looked up
                // for them.
                model = new ApiResignationRequestModel
                {
                    MainType = (int)RequestState.Accepted,
                    DepartmentApproval = (int)RequestState.Accepted,
                    DisclaimerDepartmentApproval = (int)RequestState.Accepted,
                    HRApproval = (int)RequestState.Accepted,
                    CreatedBy = CurrentUser.UserCode,
                    CreationDate = clientDateTime,
                    CreationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime, 0),
                    ResignationDate = clientDateTime,
                    ResignationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime, 0),
                    PostingDate = clientDateTime,
                    PostingDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime, 0),
                    EmployeeCode = CurrentUser.EmployeeCode ?? 0
                };

                if (CurrentUser.EmployeeCode != null)
                {
                    var response = await _apiWfService.GetEmployeeTrack(CurrentUser.EmployeeCode ?? 0, (int)RequestType.ResignationRequest);
                    var employeetrack = response.Response;

                    model.TrackName = CurrentLanguage == Languages.Arabic ? employeetrack.TrackName : employeetrack.TrackNameEn;
                    model.TrackCode = employeetrack.TrackId ?? 0;
                    // This configuration value is read as a boolean. When it is true, the
                    // employee's disclaimer-request track is also resolved and stored in
                    // DisclaimerTrackCode.
                    ViewBag.AddDisclaimerRequest = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFAddDisclaimerRequestAfterResignationApproval").ConfigValue);

                    if (ViewBag.AddDisclaimerRequest)
                    {
                        var disclaimerTrackresponse = await _apiWfService.GetEmployeeTrack(CurrentUser.EmployeeCode ?? 0, (int)RequestType.DisclaimerRequest);
                        var empDisclaimerTrack = disclaimerTrackresponse.Response;

                        model.DisclaimerTrackCode = empDisclaimerTrack.TrackId ?? 0;
                    }
                }
            }

            // AJAX calls get the form as a partial view for embedding, and direct navigation gets
            // the full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }

            return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiResignationRequestModel model)
        {
            // An invalid post returns false with the model errors and never reaches the service.
            if (!ModelState.IsValid)
                return Json(new JsonResultModel<bool, string>(false, GetModelError()));

            string message = string.Empty;
            var toMailingList = new List<EmployeeModel>();
            // A request with no ResignationRequestCode is new. This flag picks add or edit and
            // decides whether the workflow hub starts.
            var isAdd = !model.ResignationRequestCode.HasValue;

            // Only attachment paths that pass IsRelativeAttachmentPath are resolved on the server.
            // If the file exists, its bytes go to the API as Base64; if it is missing, Filebase64
            // is left as posted.
            if (!string.IsNullOrEmpty(model.AttachementFilePath) && IsRelativeAttachmentPath(model.AttachementFilePath))
            {
                var sourceFile = GetWorkFlowSourceFileAttachment(model.AttachementFilePath);
                if (System.IO.File.Exists(sourceFile))
                {
                    LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
                    byte[] bytes = _localStorageManagement.ReadFile(sourceFile);
                    model.Filebase64 = Convert.ToBase64String(bytes, 0, bytes.Length);
                }
            }
            WebApiResponse<ApiResignationRequestModel> response;
            if (isAdd)
            {
                response = await _apiWfService.AddResignationRequest(model);
            }
            else
            {
                response = await _apiWfService.EditResignationRequest(model, model.ResignationRequestCode);
            }

            bool success;
            if (response.IsSucceded)
            {
                success = true;
                message = response.Message;
            }
            else
            {
                success = false;
                message = response.Message;
            }
            if (success && isAdd)
            {

                // Only a successful add starts the workflow hub; edits do not.
                StartWorkFlowHub(RequestType.ResignationRequest);
            }

            // The API message is shown when present; otherwise the generic save-success or
            // save-failed text is used.
            if (success)
                return Json(new JsonResultModel<bool, string>(true, string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveSuccess : message));
            else if (!success)
                return Json(new JsonResultModel<bool, string>(false, string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message));
            return Json(new JsonResultModel<bool, string>(success, message));
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            var status = false;
            string message;
            try
            {
                // Success depends only on IsSucceded. An exception is logged and reported as a
                // general error, and the hub starts only after a successful delete.
                var response = await _apiWfService.RemoveResignationRequest(id);
                status = response.IsSucceded;
                message = response.IsSucceded ? ValidationMessageRes.DeleteSuccess : ValidationMessageRes.DeleteFailed;
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.General, "Delete Resignation Request Error");
            }
            if (status)
                StartWorkFlowHub(RequestType.ResignationRequest);
            return Json(new JsonResultModel<bool, string>(status, message));
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            var message = string.Empty;
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            bool status;
            try
            {
                var userIdz = new List<int>();
                var toMailingList = new List<EmployeeModel>();
                // Only IsSucceded is checked on the cancel response. An exception is logged and
                // becomes a general error, and the hub starts only when status is true.
                var response = await _apiWfService.CancelResignationRequest(id);

                var result = response.Response;
                if (response.IsSucceded)
                {
                    status = true;
                    message = ResignationRequestRes.CancelResignationSuccess;
                }
                else
                {
                    status = false;
                    message = ResignationRequestRes.CancelResignationFailed;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.General, "Cancel Resignation Request Error");
            }
            if (status)
                StartWorkFlowHub(RequestType.ResignationRequest);
            return Json(new JsonResultModel<bool, string>(status, message));
        }
        #endregion

        #region Details
        /// <summary>
        /// Returns the signature list of a resignation request, as a partial view for AJAX calls.
        /// </summary>
        public async Task<ActionResult> ResignationRequestSignatures(int id)
        {
            var response = await _apiWfService.GetResignationRequestSignatures(id);
            var resignationSignatures = response.Response;
            if (Request.IsAjaxRequest())
            {
                return PartialView(resignationSignatures);
            }

            return View(resignationSignatures);
        }
        /// <summary>
        /// Follows the same pattern for the disclaimer request's signatures.
        /// </summary>
        public async Task<ActionResult> DisclaimerRequestSignatures(int id)
        {
            var response = await _apiWfService.GetDisclaimerRequestSignatures(id);
            var resignationSignatures = response.Response;

            if (Request.IsAjaxRequest())
            {
                return PartialView(resignationSignatures);
            }

            return View(resignationSignatures);
        }

        public async Task<ActionResult> Details(int id)
        {
            // Makes two calls: first the request, then the employee record for its EmployeeCode.
            // The view reads that record from ViewBag together with the disclaimer signature
            // files.
            var response = await _apiWfService.GetResignationRequestDetails(id);
            ApiResignationRequestModel model = response.Response;
            var employeeresponse = await _apiWfService.GetEmployeeInfo(model.EmployeeCode);
            ViewBag.EmployeeModel = employeeresponse.Response;

            ViewBag.DisclaimerSignFils = model.DisclaimerRequestSignatureFils;


            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }

            return View(model);
        }

        public JsonResult GetEmployeeVacationBalance(int employeeCode, DateTime requestDate, string requestDateHijri)
        {
            // Reads straight from the repository with the controller's connection string and
            // language, not through the API service, and returns the balance as a plain number
            // array.
            var vacationDueService = new VacationDueRepository(ConnectionString, CurrentLanguage);
            double[] balance = vacationDueService.GetEmployeeVacationBalanceForResignation(employeeCode, requestDate, requestDateHijri);
            return Json(balance, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Report
        /// <summary>
        /// Accepts a path only if it has no invalid path characters, is not rooted, and has no
        /// segment that, once trimmed, is made only of two or more dots. Example:
        /// "uploads/../x.pdf" fails on "..", while "uploads/./x.pdf" passes because "." has length
        /// 1.
        /// </summary>
        private static bool IsRelativeAttachmentPath(string path)
        {
            if (path.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || Path.IsPathRooted(path))
                return false;
            foreach (var segment in path.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar))
            {
                var trimmed = segment.Trim();
                // The Length > 1 test lets a single dot through but rejects "..", "..." and " ..
                // ".
                if (trimmed.Length > 1 && trimmed.Trim('.').Length == 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Only passes the id and status to the shared Report view through ViewBag; AJAX calls get
        /// it as a partial view.
        /// </summary>
        public ActionResult ReportResignationRequestDetails(long id, int status)
        {
            ViewBag.ResignationRequestId = id;
            ViewBag.Status = status;

            if (Request.IsAjaxRequest())
                return PartialView("Report");

            return View("Report");
        }
        #endregion
    }

}
