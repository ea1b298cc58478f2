/*
 * Serves the manpower budget workflow request screens: the grid, the add and edit form, delete,
 * cancel, details and a grid of position budgets for a section. Every action hands its work to the
 * injected IApiWorkFlowService. The constructor stamps that service's integration header with this
 * request type, so all later calls carry it. Saving is a GET that builds the form model, then a
 * POST that checks whether the request may still be edited, inlines staged attachments as base64
 * and calls add or edit. Actions that change a request call StartWorkFlowHub when they finish.
 */
using BLL.WorkFlow;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Enums;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SSTArchitectureBase.Paging;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using ERPWeb.Helper;
using System.IO;
using Models.Recruitment;
using Models.WorkFlow.Resources;
using Models.Personal;
using Models.Common;
using Resources = Models.Base.Resources;
using BLL.Base;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class ManpowerBudgetRequestController : WorkFlowBaseController

    {
        #region Private Properties
        private const RequestType RequestTypeEnum = RequestType.ManpowerBudgetRequest;
        /// <summary>
        /// Integer form of the request type, for the service methods and search fields that take a
        /// number.
        /// </summary>
        private const int RequestTypeInt = (int)RequestType.ManpowerBudgetRequest;
        private readonly IApiWorkFlowService _apiWFService;
        #endregion

        #region Constructor
        public ManpowerBudgetRequestController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // Runs before any action, so every service call this controller makes carries this
            // request type in its header.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData((int)RequestType.ManpowerBudgetRequest);
        }
        #endregion
        #region Actions
        [SSTAuthorizationActionFilterBefore]
        [HttpGet]
        public async Task<ActionResult> Index()
        {
            // Only a null response matters here; the returned value itself is not used by the
            // view.
            WebApiResponse<int> response = await _apiWFService.GetRequestTypePrint(RequestTypeInt);

            if (response == null)
                return this.View(ApiResponseFailure);

            return View();
        }
        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public async Task<ActionResult> ManpowerBudgetRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // Scopes the search to the current user and this request type, overwriting whatever
            // the client posted in those fields.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            WebApiResponse<PagingResult<ManpowerBudgetRequestOutPutGridModel>> response = await _apiWFService.GetManpowerBudgetRequestSearch(searchModel);
            // A null Response gives an empty page rather than an exception; the response object
            // itself is assumed non-null.
            var result = response.Response ?? new PagingResult<ManpowerBudgetRequestOutPutGridModel>();
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);

        }
    

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // Client-local time, used for both the Gregorian and the Hijri stamps on the model.
            var CreateFactory = GetClientDateTime(DateTime.UtcNow);
            ApiMasterRequestsModel model;
            if (id.HasValue)
            {
                WebApiResponse<ApiMasterRequestsModel> responseDetailsModel = await _apiWFService.GetManpowerBudgetRequest(id.Value);
                model = responseDetailsModel.Response;
                // The loaded request is prepared for editing with the current user, time and
                // language.
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, CreateFactory, DateUtilities.ConvertDateToHijri(CreateFactory), CurrentLanguage);
            }
            else
            {
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, null, CreateFactory, DateUtilities.ConvertDateToHijri(CreateFactory));
                // A new request takes the track configured for the employee and this request type;
                // a missing employee code is looked up as 0.
                EmployeeTrackModel employeeTrack = new EmployeeTrackRepository(ConnectionString, CurrentLanguage).GetEmployeeTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), RequestTypeInt);
                model.TrackName = employeeTrack.TrackName;
                model.TrackCode = employeeTrack.TrackId.GetValueOrDefault();
                model.WF_ManpowerBudgetRequestNavigations = new ManpowerBudgetRequestModel();
                // Year and period default to the server's current year and month number (1 to 12),
                // not the client time computed above.
                model.WF_ManpowerBudgetRequestNavigations.PYear = (short)(DateTime.Now.Year);
                model.WF_ManpowerBudgetRequestNavigations.Period = (byte)(DateTime.Now.Month);
            }
            WebApiResponse<List<LevelModel>> responseLevels = await _apiWFService.GetLeveles();
            // The view reads its level choices from ViewBag.Levels.
            ViewBag.Levels = responseLevels.Response;
            return PartialView(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            var now = GetClientDateTime(DateTime.UtcNow);
            // An existing request is refused if it has any approval, is not an original request,
            // or was created by another user. This check runs before model validation.
            if (model.MasterRequestCode != null && (model.HaveAnyApproval || model.MainType != (byte)MainRequestType.OriginalRequest || model.CreatedBy != CurrentUser.UserCode))
            {
                return Json(new { success = false, message = WFCommonRes.MsgCantEditRequestHaveAction });
            }

            if (!ModelState.IsValid)
            {
                return Json(new { success = false, message = GetModelError() });
            }

            var message = string.Empty;
            var isAdd = !model.MasterRequestCode.HasValue;
            model.RequestTypeCode = RequestTypeInt;
            // Collects the local paths of attachments that were inlined, so they can be removed
            // only after the save succeeds.
            var stagedFiles = new List<string>();
            if (model.WfMasterRequestsFiles?.Any() == true)
            {
                LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
                model.WfMasterRequestsFiles.ForEach(p =>
                {
                    // Only the file name part is kept, so any folder in FileName is ignored. Files
                    // that are not found are skipped and keep whatever Filebase64 they already
                    // had.
                    string sourceFile = GetWorkFlowSourceFileAttachment(System.IO.Path.GetFileName(p.FileName));
                    if (System.IO.File.Exists(sourceFile))
                    {
                        var fileBytes = _localStorageManagement.ReadFile(sourceFile);
                        p.Filebase64 = Convert.ToBase64String(fileBytes, 0, fileBytes.Length);
                        stagedFiles.Add(sourceFile);
                    }

                });
            }
            WebApiResponse<MasterRequestPostResponseModel> response;
            if (model.MasterRequestCode != null)
            {
                response = await _apiWFService.EditManpowerBudgetRequest(model, model.MasterRequestCode);
            }
            else
            {
                response = await _apiWFService.AddManpowerBudgetRequest(model);
            }

            // On failure the staged files stay on disk, so a retry can read them again.
            if (!response.IsSucceded)
                return Json(new { success = false, message = response.Message });
            // Staged files are deleted only after the service has accepted the request.
            stagedFiles.ForEach(System.IO.File.Delete);

            // Copies the code assigned by the service back onto the model, so an added request now
            // has its key.
            model.MasterRequestCode = response.Response.MasterRequestCode;
            message = Resources.ValidationMessageRes.SaveSuccessWithSendingEmail;
            // Notifies the workflow hub for this request type after a successful save.
            StartWorkFlowHub((RequestType)RequestTypeInt);
            return Json(new { success = response.IsSucceded, message });
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            var status = false;
            var message = string.Empty;
            // A service failure and an exception both report failure. Only the exception is
            // logged, and it returns the general error message.
            try
            {
                var response = await _apiWFService.RemoveManpowerBudgetRequest(id);
                if (response.IsSucceded)
                {
                    status = true;
                    message = Resources.ValidationMessageRes.DeleteSuccess;

                }
                else
                {
                    status = false;
                    message = Resources.ValidationMessageRes.DeleteFailed;
                }
            }
            catch (Exception e)
            {
                status = false;
                message = Resources.ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Delete Manpower Budget  Request Request Error");
            }
            // Runs whatever the outcome, including after an exception.
            StartWorkFlowHub((RequestType)RequestTypeInt);
            return Json(new { success = status, message });
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            var status = false;
            var message = string.Empty;
            var CreateFactory = GetClientDateTime(DateTime.UtcNow);
            try
            {
                ApiMasterRequestsModel ManpowerBudgetRequest = new ApiMasterRequestsModel();
                // The cancel payload carries only the request id, the current user and the cancel
                // time in both calendars.
                ManpowerBudgetRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, CreateFactory, DateUtilities.ConvertDateToHijri(CreateFactory));
                // The returned employee list is not used; only IsSucceded and Message are read.
                WebApiResponse<List<EmployeeModel>> response = await _apiWFService.CancelRequest(ManpowerBudgetRequest);

                if (response.IsSucceded)
                {
                    message = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                    status = true;
                }
                else
                {
                    // On a refused cancel, the service's own message is passed to the client as it
                    // stands.
                    message = response.Message;
                }
            }
            catch (Exception e)
            {
                status = false;
                message = Resources.ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Cancel Manpower Budget  Request Request Error");
            }
            // As in Delete, the hub is notified even when the cancel failed.
            StartWorkFlowHub((RequestType)RequestTypeInt);
            return Json(new { success = status, message }, JsonRequestBehavior.AllowGet);
        }
        [HttpGet]
        public async Task<ActionResult> Details(int id)
        {
            WebApiResponse<ApiMasterRequestsModel> response = await _apiWFService.GetManpowerBudgetRequestDetails(id);
            // The Response is passed straight to the partial view, so a missing request reaches
            // the view as a null model.
            ApiMasterRequestsModel model = response.Response;
            return PartialView(model);
        }
        public async Task<ActionResult> gridPositionBudgetBySection_Read([DataSourceRequest] DataSourceRequest request, string sectionCode, int? masterRequestCode, int? details)
        
        {

            // Without a section the action returns JSON null, not an empty grid result.
            if (string.IsNullOrEmpty(sectionCode))
                return Json(null, JsonRequestBehavior.AllowGet);

            WebApiResponse<List<BudgetPositionModel>> response = await _apiWFService.GetPositionBudgetBySection(sectionCode, masterRequestCode);
            var result = response.Response ?? new List<BudgetPositionModel>();
            // When details is 1, only positions flagged IsSelected are kept. A null or any other
            // value returns every position for the section.
            if (details == 1)
                result = result.Where(x => x.IsSelected).ToList();
            // Paging, sorting and filtering from the grid request are applied in memory to the
            // full list the service returned.
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);

        }

        #endregion
    }
}
