/*
 * Serves the workflow screens for target requests, where an employee submits achievement values
 * against measure targets. Reads, saves and deletes go through IApiWorkFlowService, and employee
 * targets and measure categories come from IApiPMSService. The controller turns the grid paging
 * into API requests and maps the results back into Kendo grid data. Edits and deletes are refused
 * unless the stored request has no approval, has MainType 0 and was created by the current user.
 * Successful adds and deletes then call StartWorkFlowHub.
 */
using AutoMapper;
using BLL.WorkFlow;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.PMS;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using SST.Integration.Dto;
using SSTArchitectureBase;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using static BLL.Base.LogInterface;
using static ERPWeb.Helper.DateUtilities;
using EmployeeTargetModel = Models.WorkFlow.EmployeeTargetModel;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class TargetRequestController : WorkFlowBaseController
    {
        #region Fields

        /// <summary>
        /// Every query and save in this controller is pinned to the target request type, so the
        /// client cannot choose a different request type.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.TargetRequest;
        /// <summary>
        /// Integer form of the request type, used wherever the API models store the type as an int
        /// (the search filter and RequestTypeCode on save).
        /// </summary>
        private const int RequestTypeInt = (int)RequestTypeEnum;

        #endregion Fields

        #region Constructors

        private readonly IApiWorkFlowService _apiWorkFlowService;
        private readonly IApiPMSService _apiPMSService;

        /// <summary>
        /// Both services are injected, and the controller keeps no state of its own between
        /// requests.
        /// </summary>
        public TargetRequestController(IApiWorkFlowService apiWorkFlowService, IApiPMSService apiPMSService)
        {
            _apiWorkFlowService = apiWorkFlowService;
            _apiPMSService = apiPMSService;
        }

        #endregion Constructors

        #region Actions

        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // If the authorization check fails, the UnAuthorized view is returned in place of the
            // index page.
            if (!CheckAuthorization(15311))
                return View(UnAuthorized);
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> TargetRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The user id and request type are set on the server and overwrite anything the client
            // posted, so the grid only lists the current user's target requests.
            searchModel.SrchUserId = CurrentUser.UserCode;
            // A missing main type becomes its default value, so the API always receives a concrete
            // filter.
            searchModel.SrchMainType = searchModel.SrchMainType.GetValueOrDefault();
            searchModel.SrchRequestType = RequestTypeInt;
            // The grid's page, sort and filter are converted to the API paging model, and the
            // paged result is converted back into a DataSourceResult below.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            WebApiResponse<PagingResult<TargetRequestOutPutGridModel>> response = await _apiWorkFlowService.GetSearchTargetRequest(searchModel);
            var result = response.Response;
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> EmployeeTarget_Read([DataSourceRequest] DataSourceRequest request, int? employeeCode, int? measureCategoryCode, int? masterRequestCode)
        {
            // Without both an employee and a measure category there is nothing to look up, so the
            // grid gets an empty result and no API call is made.
            if (!employeeCode.HasValue || !measureCategoryCode.HasValue)
                return Json((new List<EmployeeTargetModel>()).ToDataSourceResult(request), JsonRequestBehavior.AllowGet);

            // Dates are printed year-first in Arabic and day-first otherwise; this format is used
            // for target bounds and achievement dates alike.
            var _dateTimeFormat = (CurrentLanguage == Languages.Arabic ? "yyyy/MM/dd" : "dd/MM/yyyy");

            var strMeasureSettingAssignationCodes = string.Empty;
            List<TargetRequestModel> targetRequest = null;
            // When an existing request is opened, its stored target lines are loaded and their
            // assignation codes are joined into a comma list (for example 4, 9 and 12 become
            // "4,9,12"). The list is passed on with the employee target lookup. For a new request
            // the list stays empty and targetRequest stays null.
            if (masterRequestCode.HasValue)
            {
                var responseMasterRequest = await _apiWorkFlowService.GetTargetRequest(masterRequestCode.Value);
                targetRequest = responseMasterRequest.Response.TargetRequestNavigations;
                List<int> MeasureSettingAssignationCodes = targetRequest.Select(x => x.MeasureSettingAssignationCode).ToList();
                strMeasureSettingAssignationCodes = string.Join(",", MeasureSettingAssignationCodes);
            }

            var result = await _apiPMSService.GetEmployeeTarget(employeeCode.Value, measureCategoryCode.Value, strMeasureSettingAssignationCodes);
            var response = result.Response.ToList();

            // Each target is projected into a grid row with names in the current language. Target,
            // lower and upper values come from the date fields when the value type is Date and
            // from the numeric fields otherwise. Achievement, comment, approval and waiver fields
            // are copied from the stored line with the same assignation code. With no stored
            // request they fall back to null, empty or false.
            var employeeTargetLst = response.Select(x => new EmployeeTargetModel()
            {
                MeasureSettingName = CurrentLanguage == Languages.Arabic ? x.MeasureSettingNameAr : x.MeasureSettingNameEn,
                Description = CurrentLanguage == Languages.Arabic ? x.DescriptionAr : x.DescriptionEn,
                MeasureTypeName = CurrentLanguage == Languages.Arabic ? x.MeasureTypeNameAr : x.MeasureTypeNameEn,
                Sequence = x.Sequence,
                TargetValue = x.TargetValueTypeCode == (int)TargetValueType.Date ? x.DateTargetValue.GetValueOrDefault().ToString(_dateTimeFormat) : x.NumericTargetValue.ToString(),
                LowerValue = x.TargetValueTypeCode == (int)TargetValueType.Date ? x.DateLowerValue.GetValueOrDefault().ToString(_dateTimeFormat) : x.NumericLowerValue.ToString(),
                UpperValue = x.TargetValueTypeCode == (int)TargetValueType.Date ? x.DateUpperValue.GetValueOrDefault().ToString(_dateTimeFormat) : x.NumericUpperValue.ToString(),
                ContributionRate = x.ContributionRate,
                TargetValueTypeCode = x.TargetValueTypeCode,
                HowToMeasureCode = x.HowToMeasureCode,
                MeasureSettingAssignationCode = x.MeasureSettingAssignationCode,
                MeasureSettingCode = x.MeasureSettingCode,
                AchievementDate = targetRequest == null ? null : targetRequest.FirstOrDefault(w => w.MeasureSettingAssignationCode == x.MeasureSettingAssignationCode).AchievementDate,
                AchievementDateStr = targetRequest == null ? string.Empty : targetRequest.FirstOrDefault(w => w.MeasureSettingAssignationCode == x.MeasureSettingAssignationCode).AchievementDate.GetValueOrDefault().ToString(_dateTimeFormat),
                AchievementNumeric = targetRequest == null ? null : targetRequest.FirstOrDefault(w => w.MeasureSettingAssignationCode == x.MeasureSettingAssignationCode).AchievementNumeric,
                Comment = targetRequest == null ? string.Empty : targetRequest.FirstOrDefault(w => w.MeasureSettingAssignationCode == x.MeasureSettingAssignationCode).Comment,
                IsApproved = targetRequest != null && targetRequest.FirstOrDefault(w => w.MeasureSettingAssignationCode == x.MeasureSettingAssignationCode).IsApproved,
                ApprovedComment = targetRequest == null ? string.Empty : targetRequest.FirstOrDefault(w => w.MeasureSettingAssignationCode == x.MeasureSettingAssignationCode).ApprovedComment,
                IsWaived = targetRequest != null && targetRequest.FirstOrDefault(w => w.MeasureSettingAssignationCode == x.MeasureSettingAssignationCode).IsWaived,
            }).OrderBy(x => x.Sequence).ToList();

            // Rows are ordered by Sequence before Kendo applies its own request paging and
            // sorting.
            return Json(employeeTargetLst.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // The client's local time is used as the modified or created timestamp, along with its
            // Hijri equivalent.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            ViewBag.MeasureCategoryCode = "";
            ViewBag.IsRequestUpdate = false;

            ApiMasterRequestsModel model;
            // An id means edit mode: the stored request is loaded and stamped with the current
            // user and time before the form is shown.
            if (id.HasValue)
            {
                WebApiResponse<ApiMasterRequestsModel> response = await _apiWorkFlowService.GetTargetRequest(id.Value);
                model = response.Response;
                model.SetFactoryBeforeEdit(
                    userCode: CurrentUser.UserCode,
                    modifiedDate: clientDateTime,
                    modifiedDateHijri: ConvertDateToHijri(clientDateTime),
                    CurrentLanguage
                    );

                // The form takes its measure category from the first stored target line.
                ViewBag.MeasureCategoryCode = model.TargetRequestNavigations.FirstOrDefault().MeasureCategoryCode;

                // The request counts as an update when any line is unapproved yet carries an
                // approval comment.
                bool isRequestUpdate = model.TargetRequestNavigations.Any(x => !x.IsApproved && x.ApprovedComment != null);
                ViewBag.IsRequestUpdate = isRequestUpdate;
            }
            else
            {
                // A new request is built for the current user and employee. When the user has an
                // employee code, the employee's track for target requests is looked up with
                // useDefaultTrack false, and its name and id are shown on the form.
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode, clientDateTime, ConvertDateToHijri(clientDateTime));

                if (CurrentUser.EmployeeCode.HasValue)
                {
                    var employeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
                    var employeeTrack = employeeTrackRepository.GetEmployeeTrack(CurrentUser.EmployeeCode.Value, (int)RequestType.TargetRequest, useDefaultTrack: false);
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
            // Before editing, the stored copy is reloaded and checked on the server. If it is
            // missing, already has an approval, has a non-zero MainType or belongs to another
            // user, the save is rejected.
            if (model.MasterRequestCode.HasValue)
            {
                WebApiResponse<ApiMasterRequestsModel> storedResponse = await _apiWorkFlowService.GetTargetRequest(model.MasterRequestCode.Value);
                var storedRequest = storedResponse?.Response;
                if (storedRequest == null || !((!storedRequest.HaveAnyApproval && storedRequest.MainType == 0) && (storedRequest.CreatedBy == CurrentUser.UserCode)))
                    return Json(new
                    {
                        status = false,
                        message = WFCommonRes.MsgCantEditRequestHaveAction
                    });
            }

            string message = string.Empty;
            // Whether this is an add is captured before saving, so that only a newly created
            // request calls StartWorkFlowHub.
            bool isAdd = !model.MasterRequestCode.HasValue;

            // The request type is forced here whatever the posted form contains.
            model.RequestTypeCode = RequestTypeInt;
            WebApiResponse<MasterRequestPostResponseModel> response;

            if (model.MasterRequestCode.HasValue)
            {
                response = await _apiWorkFlowService.EditTargetRequest(model, model.MasterRequestCode);
            }
            else
            {
                response = await _apiWorkFlowService.AddTargetRequest(model);
            }

            // A failed API call returns the API's own message with status false, and no further
            // steps run.
            if (!response.IsSucceded)
                return Json(new
                {
                    status = false,
                    message = response.Message
                });

            message = ValidationMessageRes.SaveSuccessWithSendingEmail;

            if (isAdd)
                StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new
            {
                status = response.IsSucceded,
                message = message
            });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            // Deletion applies the same ownership and no-approval guard as editing, checked
            // against the stored request and not the client's data.
            WebApiResponse<ApiMasterRequestsModel> storedResponse = await _apiWorkFlowService.GetTargetRequest(id);
            var storedRequest = storedResponse?.Response;
            if (storedRequest == null || !((!storedRequest.HaveAnyApproval && storedRequest.MainType == 0) && (storedRequest.CreatedBy == CurrentUser.UserCode)))
                return Json(new
                {
                    status = false,
                    message = WFCommonRes.MsgCantEditRequestHaveAction
                });

            var status = false;
            var message = string.Empty;

            // A service exception is logged and turned into a general error message, so the client
            // always receives a JSON status and message.
            try
            {
                var response = await _apiWorkFlowService.RemoveTargetRequest(id);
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

                WriteLog(ex.ToString(), LogCategory.Error, "Delete Target Request Error");
            }

            // StartWorkFlowHub is called only when the delete actually succeeded.
            if (status)
                StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new { status, message });
        }

        public async Task<ActionResult> RequestSignaturesStatus(int id)
        {
            // Returns the signature list of the request for the status partial view.
            var response = await _apiWorkFlowService.GetMasterRequestsSignatures(id);
            List<ApiMasterRequestsSignatureModel> requestSignatures = response.Response;
            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }

        public async Task<ActionResult> Details(int id)
        {
            var response = await _apiWorkFlowService.GetTargetRequestDetails(id);
            var model = response.Response;
            // When MainType is greater than zero, the target lines are taken from the parent
            // request and the parent is then cleared. The view therefore shows the parent's
            // targets directly.
            if (model != null && model.MainType > 0)
            {
                model.TargetRequestNavigations = model.ParentRequestNavigation.TargetRequestNavigations;
                model.ParentRequestNavigation = null;
            }

            return PartialView(model);
        }

        /// <summary>
        /// The action result is output-cached for 60 seconds.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetMeasureCategoryByEmployee(DateTime requestDate, int employeeCode, bool isAddMode)
        {
            var response = await _apiPMSService.GetMeasureCategoryByEmployee(requestDate, employeeCode);
            IList<MeasureCategoryModel> result = response.Response;

            // In add mode, categories whose codes the workflow service already returns for this
            // employee are filtered out of the list. Edit mode keeps the full list.
            if (response.IsSucceded && result!=null && isAddMode)
            {
                var measureCategoryResponse = await _apiWorkFlowService.GetMeasureCategoryCodesByEmployee(employeeCode);
                List<int> measureCategoryCodes = measureCategoryResponse.Response.ToList();
                result = result.Where(x => !measureCategoryCodes.Contains(x.MeasureCategoryCode.Value)).ToList();
            }

            // A null result is replaced with an empty list, so the client always receives a JSON
            // array.
            if (result == null)
                result = new List<MeasureCategoryModel>();

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetMeasureCategories()
        {
            var response = await _apiPMSService.GetMeasureCategorys();
            // A failed lookup returns the failure message and status code instead of the category
            // list.
            if (!response.IsSucceded)
                return ResponseFailedMessage<WFCommonRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        #endregion Actions
    }
}
