/*
 * Serves the financial payment request screens of the workflow area, and every data call goes
 * through the injected workflow API service. Index loads the print setting for the request type,
 * and the Read action feeds the grid. The Save pair shows the create or edit form and then posts
 * an add or an edit. Delete and Cancel act on a single request. Details, GetEmployeeInfo and the
 * two report actions build views and lookups. Each successful save, delete or cancel then calls
 * StartWorkFlowHub, and failures come back as JSON with result and Message, with exceptions
 * written to the log.
 */
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class FinancialPaymentRequestController : WorkFlowBaseController
    {
        private const RequestType RequestTypeEnum = RequestType.FinancialPaymentRequest;
        private const int RequestTypeInt = (int)RequestTypeEnum; //30

        private readonly IApiWorkFlowService _apiWFService;
        public FinancialPaymentRequestController(IApiWorkFlowService apiWfService)
        {
            _apiWFService = apiWfService;
            // Builds the integration header from this request type and sets it in the constructor,
            // so it is in place before any action calls the service.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        [Audit(), SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> Index()
        {
            WebApiResponse<ApiRequestTypeModel> requestTypeResponse =
                await _apiWFService.GetRequestType(RequestTypeInt);

            // A null response renders the view with ApiResponseFailure as its model instead of
            // reading the print setting.
            if (requestTypeResponse is null) return View(ApiResponseFailure);

            ApiRequestTypeModel result = requestTypeResponse.Response;
            // The view reads the request type's print setting from ViewBag.
            ViewBag.RequestTypeRepoPrint = result.RequsetPrint;

            return View();
        }

        [SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> FinancialPaymentRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The user and request type are overwritten on the server, so whatever the client
            // sends for them is ignored and the search is always scoped to the current user and
            // this type.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            // Converts Kendo's page, sort and filter state into the API's paging request.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            WebApiResponse<SSTArchitectureBase.Paging.PagingResult<WfFinancialPaymentRequestOutPutGridModel>>
                response = await _apiWFService.GetSearchFinancialPaymentRequest(searchModel);

            SSTArchitectureBase.Paging.PagingResult<WfFinancialPaymentRequestOutPutGridModel> result = response.Response;

            // A missing result becomes an empty paging result, so the grid gets an empty data set.
            if (result is null)
            {
                result = new SSTArchitectureBase.Paging.PagingResult<WfFinancialPaymentRequestOutPutGridModel>();
            }

            return Json(ConvertPagingResultToDataSourceResult<WfFinancialPaymentRequestOutPutGridModel>(result), JsonRequestBehavior.AllowGet);
        }

        [Audit(), SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> Save(int? id)
        {
            // The client's local time comes from the current UTC time, and the Hijri date below is
            // converted from the same instant so both dates match.
            DateTime _now = base.GetClientDateTime(DateTime.UtcNow);
            ApiMasterRequestsModel model;

            // A supplied id means edit: the request is loaded and stamped with the editing user
            // and time, then enriched with the employee's department.
            if (id != null)
            {
                var response = await _apiWFService.GetFinancialPaymentRequest(id);

                model = response.Response;
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, _now, ERPWeb.Helper.DateUtilities.ConvertDateToHijri(_now), CurrentLanguage);

                WebApiResponse<Models.Personal.EmployeeModel> employeeResponse = null;
                // A null employee code is sent as 0.
                employeeResponse = await _apiWFService.GetDetailsEmployee(model.EmployeeCode ?? 0);
                Models.Personal.EmployeeModel employee = employeeResponse.Response;

          
                model.DepartmentName = employee.DepartmentName;
                // Sets the navigation child's master code to the request id so the detail record
                // stays tied to the master on save.
                model.FinancialPaymentRequestNavigations.MasterRequestCode = id ?? 0;

            }
            else
            {
                // A new request starts from the factory with the current user and that user's
                // employee code.
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode, _now, ERPWeb.Helper.DateUtilities.ConvertDateToHijri(_now));
                // Users without an employee code get the bare form with no track filled in.
                if (CurrentUser.EmployeeCode is null) return PartialView(model);

                WebApiResponse<ApiTrackModel> employeetrackResponse =
                    await _apiWFService.GetEmployeeTrack(model.EmployeeCode ?? 0, RequestTypeInt, false);

                ApiTrackModel track = employeetrackResponse.Response;

                if (track is not null)
                {
                    // The track name follows the UI language: Arabic uses TrackName and every
                    // other language uses TrackNameEn.
                    model.TrackName = (CurrentLanguage == Languages.Arabic ? track.TrackName : track.TrackNameEn);
                    model.TrackCode = track.TrackId ?? 0;
                }
            }
            return PartialView(model);
        }

        [HttpPost, Audit(), SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            string message = string.Empty;

            try
            {
                

                // An existing request can only be edited by its creator while it has no approval
                // and MainType is 0. For example, a request with HaveAnyApproval true is rejected
                // even when the creator submits it.
                if (model.MasterRequestCode != null && ((model.HaveAnyApproval || model.MainType != 0) || model.CreatedBy != CurrentUser.UserCode))
                    return Json(new { result = false, Message = WFCommonRes.MsgCantEditRequestHaveAction });

                // Model validation runs only after the edit-permission check, so a locked request
                // reports the lock message rather than field errors.
                if (!ModelState.IsValid)
                    return Json(new { result = false, Message = GetModelError() });

                List<int> userIdz = new List<int>();

                bool isAdd = (model.MasterRequestCode is null);

                // The request type is forced on the server whatever the posted model carries.
                model.RequestTypeCode = RequestTypeInt;

                // Each attachment is looked up by its bare file name, with directories stripped,
                // under the workflow source folder. Files that exist are read and embedded as
                // base64 for the API, and missing files are sent without content.
                if (model.WfMasterRequestsFiles?.Any() == true)
                {
                    Helper.LocalStorageManagement _localStorageManagement = new Helper.LocalStorageManagement();
                    model.WfMasterRequestsFiles.ForEach(p =>
                    {
                        string exeFilePath = GetWorkFlowSourceFileAttachment(System.IO.Path.GetFileName(p.FileName));
                        if (System.IO.File.Exists(exeFilePath))
                        {
                            var arrBytes = _localStorageManagement.ReadFile(exeFilePath);
                            p.Filebase64 = Convert.ToBase64String(arrBytes, 0, arrBytes.Length);
                        }
                    });
                }

                WebApiResponse<MasterRequestPostResponseModel>? response;

                // A present MasterRequestCode routes to edit and an absent one to add.
                if (model.MasterRequestCode is not null)
                {
                    response = await _apiWFService.EditFinancialPaymentRequest(model, model.MasterRequestCode);
                }
                else
                {
                    response = await _apiWFService.AddFinancialPaymentRequest(model);
                     
                }

                // On API failure the API's own message goes back to the client.
                if (!response.IsSucceded)
                    return Json(new { result = false, Message = response.Message });

                // Keeps the code returned by the API, which for an add is the newly created
                // request.
                model.MasterRequestCode = response.Response.MasterRequestCode;
                message = ValidationMessageRes.SaveSuccessWithSendingEmail;

                // The workflow hub is started only after the API reports success.
                StartWorkFlowHub((RequestType)RequestTypeInt);

                return Json(new { result = response.IsSucceded, Message = message });

            }
            catch (Exception ex)
            {
                // Any exception in the save path is logged under the Database category, and the
                // client gets only the general error message.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Database,
                    "Save Financial Payment  Request Error");
                return Json(new { result = false, Message = ValidationMessageRes.GeneralError });
            }
        }

        [HttpPost, SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> Delete(int id)
        {
            bool status;
            string message;
            try
            {
                WebApiResponse<bool>? response = await _apiWFService.RemoveFinancialPaymentRequest(id);
                var result = response.Response;

                // The outcome rests solely on IsSucceded, and the response's bool payload is not
                // consulted.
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
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Database,
                    "Delete Financial Payment Request Error");
            }

            // Exceptions leave status false, so the hub runs only after a confirmed delete.
            if (status)
                StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new { result = status, Message = message });
        }

        [HttpPost, SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> Cancel(int id)
        {
            // Status starts false, so an unsuccessful cancel returns result false with an empty
            // message, since only the exception path sets GeneralError.
            bool status = false;
            string message = string.Empty;
            DateTime _now = base.GetClientDateTime(DateTime.UtcNow);
            try
            {
                ApiMasterRequestsModel financialPaymentRequest = new ApiMasterRequestsModel();
                // Builds the cancel payload from the request id, the cancelling user and the same
                // Gregorian and Hijri timestamp.
                financialPaymentRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, _now, ERPWeb.Helper.DateUtilities.ConvertDateToHijri(_now));

                WebApiResponse<List<Models.Personal.EmployeeModel>> response =
                await _apiWFService.CancelRequest(financialPaymentRequest);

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
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Database,
                 "Cancel Financial Payment  Request Error");
            }

            if (status)
                StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new { result = status, Message = message });
        }

        public async Task<ActionResult> Details(string strId)
        {
            try
            {
                // The id arrives encrypted in the URL. A value that fails decryption or integer
                // conversion throws and ends in the catch block's JSON error.
                int id = Convert.ToInt32(BLL.Base.EncryptionManager.DecryptUrl(strId));

                var response = await _apiWFService.GetFinancialPaymentRequestDetails(id);

                // On API failure this action returns JSON instead of a view.
                if (!response.IsSucceded)
                    return Json(new { result = false, Message = response.Message });

                ApiMasterRequestsModel request = response.Response;
                ViewBag.FinancialPaymentSignatures = request.WfMasterRequestsSignatures;
                // The creator's display name is the Arabic name for Arabic and the English name
                // otherwise.
                request.CreatedByUser = (CurrentLanguage == Languages.Arabic ? request.CreatedByNavigation.Arabic_Name :
                                        request.CreatedByNavigation.Name);

                // Employee details here come straight from the local repository over the
                // connection string, not through the API service.
                var empRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);

                var employeeInfo = empRepository.GetEmployeeInfo(request.EmployeeCode ?? 0);
                employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
                ViewBag.EmployeeModel = employeeInfo;

                // Flattens the files of all previous signatures into one list for the view.
                ViewBag.PreviousMasterRequestsSignatureFiles = request.WfMasterRequestsSignatures.SelectMany(x => x.MasterRequestsSignatureFiles).ToList();


                return View(request);

            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Database,
                    "Details Financial Payment  Request Error");
                return Json(new { result = false, Message = ValidationMessageRes.GeneralError });
            }
        }

        public async Task<JsonResult> GetEmployeeInfo(int employeeCode)
        {
            var empRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);

            var empResponse = await _apiWFService.GetEmployeeInfoWithTheFoundation(employeeCode);
            var employee = empResponse.Response;
            // The client reads these positional resultData keys. A null hiring date becomes the
            // default DateTime and is formatted as 01/01/0001.
            return Json(new
            {
                resultData1 = employee.FoundationName,
                resultData2 = (CurrentLanguage == Languages.Arabic ? employee.PositionNameAr : employee.PositionName),
                resultData3 = employee.HiringDate.GetValueOrDefault().ToString("dd/MM/yyyy"),
                resultData4 = employee.ResidenceNumber,
                resultData5 = employee.HiringDateHijri,
                resultData6 = employee.CostCenterCode,
            }, JsonRequestBehavior.AllowGet);
        }

        public ActionResult FinancialPaymentReportDetails(long id)
        {
            // The report view receives a WHERE clause restricting it to one master request, and
            // because id is a long the appended text is only its numeric form.
            ViewBag.Filter = @"where [WF_FinancialPaymentRequest].MasterRequestCode = " + id.ToString();
            // AJAX calls get the report as a partial for embedding, and direct requests get the
            // full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView("Report");
            }
            
            return View("Report");
        }

        public ActionResult FinancialPaymentEmployeesReport(RequestSearch searchModel)
        {
            // The report filter is built from the search model by the base helper and passed to
            // the view through ViewBag.
            var filter = GetFilterWfReport(searchModel);
            ViewBag.Filter = filter;
            if (Request.IsAjaxRequest())
            {
                return PartialView("EmployeesReport", searchModel);
            }

            return View("EmployeesReport", searchModel);
        }
    }
}
