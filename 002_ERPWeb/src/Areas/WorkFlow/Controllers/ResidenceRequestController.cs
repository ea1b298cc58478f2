/*
 * Serves the residence-request pages of the workflow area. Each action gets its data from
 * IApiWorkFlowService and returns a view, a partial view, or JSON for Kendo grids and client
 * scripts. The constructor stamps the shared service's integration header with this request type,
 * and every service call passes RequestTypeInt. Posting Save creates one draft request per listed
 * employee, and those requests can share a random group number. SaveOther adds or edits a single
 * request. Successful saves, deletes and cancels then call StartWorkFlowHub for this request type.
 */
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using Models.Base;
using static Models.Base.Constants;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class ResidenceRequestController : WorkFlowBaseController
    {
        #region Fields

        /// <summary>
        /// The enum form is passed to StartWorkFlowHub in Delete and Cancel. The int form below
        /// holds the same value and goes to the service calls and the report filter.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.ResidenceRequest;
        private const int RequestTypeInt = (int)RequestType.ResidenceRequest;
        private readonly IApiWorkFlowService _apiWFService;

        #endregion Fields

        #region Constructors

        public ResidenceRequestController(IApiWorkFlowService apiWfService)
        {
            _apiWFService = apiWfService;
            // The header is set on the integration manager that the injected service exposes, so
            // every later call through _apiWFService in this controller carries this request type.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }
        #endregion Constructors

        #region Methods
        [SSTAuthorizationActionFilterBefore]
        #region Actions
        public async Task<ActionResult> Index()
        {
            // A null reply renders the view named by ApiResponseFailure. Otherwise the residence
            // types and the print setting go to ViewBag for the index view.
            var response = await _apiWFService.GetResidenseTypesAndRequestType(RequestTypeInt);
            if (response == null)
                return View(ApiResponseFailure);
            var result = response.Response;
            ViewBag.ResidenceTypeList = result!.ResidenceTypesNavigation;
            ViewBag.RequestTypeRepoPrint = result!.RequestPrint;
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> ResidenceRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // User and request type are overwritten from the server side, so any client values for
            // them are ignored. The Kendo grid's paging and sorting are converted into the API's
            // PagingRequest, so the service pages the data.
            searchModel.SrchUserId = CurrentUser!.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWFService.GetSearchResidenceRequest(searchModel);
            var result = response.Response!;
            // A null result becomes an empty PagingResult, so the grid receives an empty data set
            // instead of an error.
            if (result == null)
            {
                result = new PagingResult<ResidenceRequestOutPutGridModel>();
            }
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        // get particular employee residence requests
        public async Task<ActionResult> EmployeeResidence_Read([DataSourceRequest] DataSourceRequest request, SearchEmployeeResidenceModel search)
        {
            // The service returns the whole list for the search, and Kendo's ToDataSourceResult
            // applies the grid's paging, sorting and filtering in memory. A null list becomes
            // empty.
            var result = await _apiWFService.SearchEmployeeResidence(search);
            var response = result.Response;
            if (response == null)
            {
                response = new List<ApiResidenceRequestViewModel>();
            }
            return Json(response!.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        #endregion Actions

        #region Save

        [HttpGet]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int id, bool isGroup)
        {
            // The route id is used as the residence type code, and the expiry date defaults to
            // now. Any exception is swallowed, and the view then gets this default model without
            // the nationality and establishment lists.
            ResidenceRequestViewModel model = new ResidenceRequestViewModel();
            try
            {
                var response = await _apiWFService.GetResidencyFeesNationalitiesEstablishmentModel();
                var result = response.Response!;
                // TempData carries the fee types to the next request as well as this view.
                TempData["TypeResidencyFees"] = result.ResidenceTypesNavigation;

                model = new ResidenceRequestViewModel()
                {
                    ResidenceTypeCode = id,
                    ResidenceExpireDate = DateTime.Now,
                    IsGroup = isGroup
                };
                ViewBag.Nationalities = result!.NationalityNavigation;
                ViewBag.EstablishmentList = result!.EstablishmentNavigation;
            }
            catch (Exception) { }
            return View(model);
        }

        [Audit]
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ResidenceRequestViewModel viewModel)
        {
            // Client time is taken once, so every request in a batch gets the same created and
            // request dates.
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            string message = string.Empty;
            bool success = true;
            bool anyException = false;
            // savedRequestCount counts accepted requests. anyException marks a missing track or a
            // failed call. success is cleared only by a failed call. message is filled only from a
            // track reply.
            var savedRequestCount = 0;
            var response = new WebApiResponse<MasterRequestPostResponseModel>();
            int? groupNo = null;

            // Random.Next excludes its upper bound, so the group number is between 1 and
            // Int32.MaxValue - 1. Non-group requests keep a null group number.
            if (viewModel.IsGroup)       // bulk request should have same group ID
            {
                Random random = new Random();
                groupNo = random.Next(1, Int32.MaxValue);
            }

            // save each request separately
            foreach (var item in viewModel.EmployeeResidences)
            {
                // employee track
                var responseTrack = await _apiWFService.GetOtherEmployeeTrackFromOtherEmp(item.EmployeeCode, RequestTypeInt, viewModel.ResidenceTypeCode, false);
                // The track is looked up per employee for this request type and residence type. A
                // null track becomes an empty model, so TrackCode below falls to 0.
                var employeetrackResult = responseTrack.Response!;
                ApiEmployeeTrackModel empTrackModel = employeetrackResult?.EmployeeTrackDto;

                // Each request is built as a draft original request with a null MasterRequestCode.
                // ResidenceExpireDate is sent only when ResidenceTypeCode is 1; other types send
                // null.
                if (empTrackModel == null)
                    empTrackModel = new ApiEmployeeTrackModel();

                // set master request
                var residenceReq = new ApiMasterRequestsModel
                {
                    MasterRequestCode = null,
                    MainType = (byte)MainRequestType.OriginalRequest,
                    DepartmentApproval = (byte)DepartmentApprovalType.Draft,
                    CreatedBy = CurrentUser!.UserCode,
                    CreatedDate = clientDateTime,
                    CreatedDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime),
                    RequestDate = clientDateTime,
                    RequestDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime),
                    EmployeeCode = item.EmployeeCode,
                    Notes = item.Notes,
                    WfMasterRequestsFiles = item.RequestsFilesx,
                    TrackCode = empTrackModel.TrackId ?? 0,     // track code

                    // Add residence request nav model
                    ResidenceRequestNavigations = new ApiResidenceRequestViewModel()
                    {
                        ResidenceTypeCode = viewModel.ResidenceTypeCode,
                        Fee1 = item.Fee1,
                        Fee2 = item.Fee2,
                        Fee3 = item.Fee3,
                        Fee4 = item.Fee4,
                        Fee5 = item.Fee5,
                        PaymentNo = item.PaymentNo,
                        GroupName = viewModel.GroupName,
                        GroupNo = groupNo,
                        ResidenceExpireDate = viewModel.ResidenceTypeCode == 1
                            ? item.ResidenceExpireDate : null,
                    }
                };
                #region Common server validations

                var model = residenceReq;
                // ModelState does not change inside the loop. An invalid model therefore returns
                // on the first employee, before any request is sent.
                if (!ModelState.IsValid)
                    return Json(new { success = false, message = GetModelError() });


                // A TrackCode of 0 means no track was found. That employee is skipped, and the
                // track reply's message is kept for the final answer.
                if (model.TrackCode == 0)
                {
                    message = responseTrack.Message;
                    anyException = true;
                }
                else
                {
                    // prepare file
                    if (model.WfMasterRequestsFiles != null && model.WfMasterRequestsFiles.Any())
                    {
                        LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
                        model.WfMasterRequestsFiles.ForEach((e) =>
                        {
                            // For a single request, the employee code is appended to the file
                            // name. For example, "scan.pdf" for employee 1050 becomes
                            // "scan_1050.pdf". Group requests keep the uploaded name.
                            if (!viewModel.IsGroup)
                                e.FileName = Path.GetFileNameWithoutExtension(e.FileName) + "_" + model.EmployeeCode.ToString() + Path.GetExtension(e.FileName);

                            // Only the file-name part is used to find the upload in the attachment
                            // folder. Existing files are read and base64-encoded into Filebase64;
                            // missing files are sent without content.
                            var filePath = GetWorkFlowSourceFileAttachment(Path.GetFileName(e.FileName))!;
                            if (System.IO.File.Exists(filePath))
                            {
                                var fileRes = _localStorageManagement.ReadFile(filePath)!;
                                e.Filebase64 = Convert.ToBase64String(fileRes, 0, fileRes.Length);
                            }
                        });
                    }
                    #endregion
                    // MasterRequestCode was set to null when the request was built, so in this
                    // method the request always goes to AddResidenceRequest.
                    if (model.MasterRequestCode != null)
                    {
                        response = await _apiWFService.EditResidenceRequest(model, model.MasterRequestCode);
                    }

                    else
                    {
                        // post the request
                        response = await _apiWFService.AddResidenceRequest(model);
                    }

                    // increase count for success request
                    if (response.IsSucceded) savedRequestCount++;

                    // A rejected request sets both flags. The loop still continues with the
                    // remaining employees.
                    if (!response.IsSucceded)
                    {
                        anyException = true;
                        success = false;
                    }
                }


            }

            // response holds only the last service reply. Example: three employees, two saved and
            // one without a track, gives a count of 2 with anyException set, so the reply is
            // success with the partial-save message. No saves with an error returns the track
            // message, or else the last reply's message. No saves and no error, as with an empty
            // employee list, returns the general error.
            if (savedRequestCount > 0 & anyException)
                return Json(new { success = true, message = string.IsNullOrEmpty(response.Message) ? Models.Base.Resources.ValidationMessageRes.SaveSuccessWithErrorinSomeRows : response.Message });
            else if (savedRequestCount == 0 & anyException)
                return Json(new { success = false, message = string.IsNullOrEmpty(message) ? response.Message : message });
            else if (savedRequestCount == 0)
                return Json(new { success = false, message = string.IsNullOrEmpty(response.Message) ? Models.Base.Resources.ValidationMessageRes.GeneralError : response.Message });


            if (success && anyException)
            {
                message = Models.Base.Resources.ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows;
            }

            // To get here at least one request was saved and none failed, so the workflow hub is
            // started for this request type.
            if (success)
                StartWorkFlowHub((RequestType)RequestTypeInt);

            // message is still empty at this point, so the reply carries SaveSuccess.
            return Json(new { success = success, message = string.IsNullOrEmpty(message) ? Models.Base.Resources.ValidationMessageRes.SaveSuccess : response.Message });
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> SaveOther(int? id, int? residenceType)
        {
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);

            // Fee types go to TempData as in the other views. A null reply object would throw on
            // the Response access.
            var response = await _apiWFService.GetResidenseTypeFees();
            TempData["TypeResidencyFees"] = response!.Response;

            ApiMasterRequestsModel model;
            if (id != null)
            {
                // With an id, the stored request is loaded and prepared for editing with the
                // current user, client time, Hijri date and language.
                var requestResponse = await _apiWFService.GetResidenceRequest(id);

                model = requestResponse!.Response!;

                model.SetFactoryBeforeEdit(CurrentUser!.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentLanguage);

            }
            else
            {
                // Without an id, a new request is created for the current user's own employee
                // code. A null residence type becomes 0.
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser!.UserCode, CurrentUser.EmployeeCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));
                model.ResidenceRequestNavigations = new ApiResidenceRequestViewModel();

                model.ResidenceRequestNavigations.ResidenceTypeCode = residenceType.GetValueOrDefault();

                #region employee tracks
                // The track is looked up for the request's employee. The name and code are filled
                // in only when a track exists; otherwise TrackCode keeps its default.
                var employeetrackResponse = await _apiWFService.GetOtherEmployeeTrackFromOtherEmp(model.EmployeeCode.GetValueOrDefault(), RequestTypeInt, residenceType.GetValueOrDefault(), false);
                var employeetrackResult = employeetrackResponse.Response!;

                if (employeetrackResult != null && employeetrackResult.EmployeeTrackDto != null)
                {
                    model.TrackName = employeetrackResult.EmployeeTrackDto.TrackName;
                    model.TrackCode = employeetrackResult.EmployeeTrackDto.TrackId.GetValueOrDefault();
                }
                #endregion

            }
            return PartialView(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> SaveOther(ApiMasterRequestsModel model)
        {
            // Editing is refused when the request already has an approval, is not an original
            // request, or was created by someone other than the current user. This check runs
            // before model validation.
            if (model.MasterRequestCode != null)
                if (model.HaveAnyApproval || model.MainType != (byte)MainRequestType.OriginalRequest || model.CreatedBy != CurrentUser!.UserCode)
                    return Json(new { success = false, message = WFCommonRes.MsgCantEditRequestHaveAction });

            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() });


            var message = string.Empty;
            var success = false;
            // The request type is forced on the server side, whatever the client posted.
            model.RequestTypeCode = RequestTypeInt;

            // The attachments are loaded in the same way as in the batch Save, but the employee
            // code is not added to the file name.
            if (model.WfMasterRequestsFiles != null && model.WfMasterRequestsFiles.Any())
            {
                LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
                model.WfMasterRequestsFiles.ForEach((p) =>
                {
                    var filePath = GetWorkFlowSourceFileAttachment(Path.GetFileName(p.FileName))!;
                    if (System.IO.File.Exists(filePath))
                    {
                        var fileRes = _localStorageManagement.ReadFile(filePath)!;
                        p.Filebase64 = Convert.ToBase64String(fileRes, 0, fileRes.Length);
                    }

                });
            }

            // The privilege result is sent with the request, so the API can decide whether the
            // workflow may be provided at any time.
            model.ProvideWorkflowAtAnyTime = CheckAuthorization((int)MainAdminPrivileges.ProvideWorkflowAtAnyTime);    // check if user have security privilege to provide workflow at any time

            #region Common server validations
            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() });

            #endregion
            var isAdd = model.MasterRequestCode == null;

            WebApiResponse<MasterRequestPostResponseModel> response;
            // A posted MasterRequestCode selects edit; a null code creates a new request.
            if (model.MasterRequestCode != null)
            {
                response = await _apiWFService.EditResidenceRequest(model, model.MasterRequestCode);
            }

            else
            {
                response = await _apiWFService.AddResidenceRequest(model);
            }

            if (!response.IsSucceded)
                return Json(new { success = response.IsSucceded, message = response.Message });

            // message is never assigned in this method, so a successful save always reports
            // SaveSuccess.
            return Json(new { success = response.IsSucceded, message = string.IsNullOrEmpty(message) ? Models.Base.Resources.ValidationMessageRes.SaveSuccess : response.Message });
        }
        #endregion Save

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            // The service's own message is preferred, with the resource delete texts as fallback.
            // Exceptions are logged and reported as the general error. The hub runs only after a
            // successful delete.
            bool status;
            string message;
            try
            {
                var response = await _apiWFService.RemoveResidenceRequest(id);
                if (response.IsSucceded)
                {
                    status = true;
                    message = (string.IsNullOrEmpty(response.Message)) ? Models.Base.Resources.ValidationMessageRes.DeleteSuccess : response.Message;
                }
                else
                {
                    status = false;
                    message = (string.IsNullOrEmpty(response.Message)) ? Models.Base.Resources.ValidationMessageRes.DeleteFailed : response.Message;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = Models.Base.Resources.ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Residence Request Error");
            }
            if (status)
                StartWorkFlowHub(RequestTypeEnum);

            return Json(new { success = status, message = message });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            // The cancel model is filled by CreateFactoryForCancelRequest from the id, user and
            // client time. A rejected reply without an exception returns success false with an
            // empty message.
            var status = false;
            var message = string.Empty;
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            try
            {
                ApiMasterRequestsModel residencceRequest = new ApiMasterRequestsModel();
                residencceRequest.CreateFactoryForCancelRequest(id, CurrentUser!.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));
                var response = await _apiWFService.CancelRequest(residencceRequest);
                if (response.IsSucceded)
                {
                    message = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                    status = true;
                }

            }
            catch (Exception ex)
            {
                status = false;
                message = Models.Base.Resources.ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Cancel Residence Request Error");
            }
            if (status)
                StartWorkFlowHub(RequestTypeEnum);

            return Json(new { success = status, message = message });
        }
        #region Details
        public async Task<ActionResult> Details(int id)
        {
            // Residency fees go to TempData and signature files to ViewBag beside the detail
            // model. A null Response would throw at the TempData assignment.
            var response = await _apiWFService.GetResidenceRequestDetails(id);

            var result = response.Response!;
            var model = result;
            TempData["TypeResidencyFees"] = result!.ResidencyFees;
            ViewBag.MasterRequestsSignatureFiles = result!.MasterRequestsSignatureFiles;
            return PartialView(model);
        }
        #endregion

        #region Payment No
        [HttpGet]
        public async Task<ActionResult> ChangePaymentNo(int id)
        {
            // Loads the same detail model as Details; only the partial view rendered for this
            // action differs.
            var response = await _apiWFService.GetResidenceRequestDetails(id);

            var result = response.Response!;
            var model = result;
            TempData["TypeResidencyFees"] = result!.ResidencyFees;
            ViewBag.MasterRequestsSignatureFiles = result!.MasterRequestsSignatureFiles;
            return PartialView(model);
        }

        /// <summary>
        /// The POST requires the ChangeResidenceRequestPaymentNo privilege. A rejected reply
        /// returns success false with an empty message, and exceptions are logged.
        /// </summary>
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPrivilegeDefineE.ChangeResidenceRequestPaymentNo })]
        public async Task<ActionResult> ChangePaymentNo(int requestId, string paymentNo)
        {
            var status = false;
            var message = string.Empty;
            try
            {
                var response = await _apiWFService.ChangeResidenceRequestPaymentNo(requestId, paymentNo);
                if (response.IsSucceded)
                {
                    message = Models.Base.Resources.ValidationMessageRes.SaveSuccess;
                    status = true;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = Models.Base.Resources.ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Change Payment No Residence Request Error");
            }
            return Json(new { success = status, message = message });
        }

        #endregion Payment No


        #region Get Other Employee Track

        /// <summary>
        /// Returns track and employee details for the client form. Missing track or employee data
        /// yields nulls. A missing hiring date becomes DateTime.MinValue, so JoinDate is then
        /// "01-01-0001".
        /// </summary>
        public async Task<JsonResult> GetOtherEmployeeTrack(int employeeCode, int residenceTypeCode)
        {
            var responseTrack = await _apiWFService.GetOtherEmployeeTrackFromOtherEmp(employeeCode, RequestTypeInt, residenceTypeCode, false);

            ApiEmployeeTrackWithExtraDetailModel result = responseTrack.Response!;
            ApiEmployeeTrackModel empTrackModel = result?.EmployeeTrackDto ?? new ApiEmployeeTrackModel();
            EmployeeModel empInfoModel = result?.EmployeeInfo;
            var TrackName = empTrackModel.TrackName;
            var PositionName = empInfoModel?.PositionName;
            var JoinDate = empInfoModel?.HiringDate.GetValueOrDefault().ToString("dd-MM-yyyy");
            var JoinDateHijri = empInfoModel?.HiringDateHijri;
            var EmployeeNationality = empInfoModel?.NationalityName;
            var EmployeeDivision = empInfoModel?.DivisionCode;
            return Json(new
            {
                TrackCode = empTrackModel.TrackId,
                TrackName,
                PositionName,
                JoinDate,
                JoinDateHijri,
                EmployeeNationality,
                EmployeeDivision
            }, JsonRequestBehavior.AllowGet);
        }

        #endregion
        #endregion Methods
        #region Reports
        public ActionResult ResidenceEmployeesReport(RequestSearch searchModel)
        {
            // The search filter gets a request-type clause appended; a null filter leaves only
            // that clause. An Ajax call gets the EmployeesReport partial view, any other call the
            // full view.
            StringBuilder filter = GetFilterWfReport(searchModel);

            ViewBag.Filter = filter?.ToString() + string.Format("and RequestTypeId = {0}", RequestTypeInt);
            if (Request.IsAjaxRequest())
            {
                return PartialView("EmployeesReport", searchModel);
            }

            return View("EmployeesReport", searchModel);
        }

        public ActionResult ResidenceEmployeesByRequestReport(int masterRequestCode)
        {
            // The report filter is limited to a single master request code. An Ajax call gets the
            // Report partial view, otherwise the full view.
            ViewBag.Filter = " where [WF_MasterRequests].MasterRequestCode =" + masterRequestCode;
            if (Request.IsAjaxRequest())
            {
                return PartialView("Report");
            }

            return View("Report");
        }

        #endregion
    }
}
