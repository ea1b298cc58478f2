/*
 * Serves the print-business-card request screens of the workflow area: a grid read, an add/edit
 * form and its save, delete, cancel, signature status and details, plus lookups for employee info
 * and card numbers. Nearly every action goes through the injected workflow service, whose
 * integration header is set once in the constructor for this request type, so every later call
 * carries that type. Edit and delete share one gate: the request must have no approvals, be an
 * original request and have been created by the current user. A successful add, delete or cancel
 * calls StartWorkFlowHub for this request type; an edit does not.
 */
using BLL.Base;
using BLL.Common;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Attendance;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Logging;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using SharpCompress.Common;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using System.Web.UI;
using System.Web.UI.WebControls;
using static Azure.Core.HttpHeader;
using IActionResult = System.Web.Mvc.ActionResult;
using SST.Integration.Dto;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class PrintBusinessCardRequestController : WorkFlowBaseController
    {
        private readonly IApiWorkFlowService _apiWorkFlowService;

        private const RequestType RequestTypeEnum = RequestType.PrintBusinessCardRequest;
        /// <summary>
        /// The integer form of the request type is used as the search filter, the integration
        /// header, the saved RequestTypeCode and the key for the track lookup.
        /// </summary>
        private const int RequestTypeInt = (int)RequestTypeEnum;
        public PrintBusinessCardRequestController(IApiWorkFlowService apiWorkFlowService)
        {
            _apiWorkFlowService = apiWorkFlowService;
            // The header is built here, before any action runs, so that every service call made by
            // this controller is tagged with the print-business-card request type.
            _apiWorkFlowService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);

        }
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // The card language options reach the Index view through ViewBag.
            ViewBag.CardLanguage = CommonHelper.GetCardLanguage();
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<IActionResult>  PrintBusinessCardRequest_Read([DataSourceRequest]DataSourceRequest request, RequestSearch searchModel)
        {
            // The user and the request type are set on the server and replace whatever the client
            // posted, so the search is scoped to the current user's requests of this type.
            searchModel.SrchUserId = CurrentUser.UserCode;
            // A null main type becomes the default value of its underlying type, for example 0 for
            // a numeric type, so the service always receives a concrete value.
            searchModel.SrchMainType = searchModel.SrchMainType.GetValueOrDefault();
            searchModel.SrchRequestType = RequestTypeInt;
            // Kendo's paging and sorting are converted to the service's paging model, and the
            // paged result is converted back into a DataSourceResult for the grid.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWorkFlowService.GetSearchPrintBusinessCardRequest(searchModel);
            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<IActionResult> Save(int? id)
        {
            // The client's local time is computed once, so the Gregorian and Hijri stamps below
            // describe the same moment.
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            ApiMasterRequestsModel model;
            // With an id, the stored request is loaded and stamped with the editor's data; without
            // one, a new model is created for the current user.
            if (id.HasValue)
            {
                var response = await _apiWorkFlowService.GetPrintBusinessCardRequest(key: id.GetValueOrDefault());
                model = response.Response;
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentLanguage);
            }
            else
            {
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));
                // A user with no employee code gets the blank form without track data, because the
                // track lookup needs an employee code.
                if (!CurrentUser.EmployeeCode.HasValue) return PartialView(model);
                // The approval track is looked up per employee and request type; a missing TrackId
                // becomes 0.
                var employeeTrack = new EmployeeTrackRepository(ConnectionString, CurrentLanguage).GetEmployeeTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), RequestTypeInt);
                model.TrackName = employeeTrack.TrackName;
                model.TrackCode = employeeTrack.TrackId.GetValueOrDefault();
            }
            return PartialView(model);
        }

        [SSTAuthorizationActionFilterBefore]
        [HttpPostAttribute]
        public async Task<IActionResult> Save(ApiMasterRequestsModel model)
        {
            // Only an existing request, one with MasterRequestCode set, is checked here; new
            // requests skip straight to the add call. The check uses the fields of the posted
            // model.
            if (model.MasterRequestCode.HasValue && (model.HaveAnyApproval || model.MainType != (byte)MainRequestType.OriginalRequest ||
                             model.CreatedBy != CurrentUser.UserCode))
                return Json(new { status = false, message = WFCommonRes.MsgCantEditRequestHaveAction });

            var message = string.Empty;
            var toMailingList = new List<EmployeeModel>();
            // isAdd is captured before saving, because MasterRequestCode is overwritten from the
            // response further down and the add/edit distinction would otherwise be lost.
            var isAdd = !model.MasterRequestCode.HasValue;
            model.RequestTypeCode = RequestTypeInt;

            WebApiResponse<MasterRequestPostResponseModel> response;
            if (model.MasterRequestCode.HasValue)
            {
                response = await _apiWorkFlowService.EditPrintBusinessCardRequest(model, model.MasterRequestCode);
            }
            else
            {
                response = await _apiWorkFlowService.AddPrintBusinessCardRequest(model);
            }

            // On failure, the service's own message is passed back to the client unchanged.
            if (!response.IsSucceded) return Json(new { status = false, message = response.Message });
            toMailingList = response.Response.lstMailAddresses;

            model.MasterRequestCode = response.Response.MasterRequestCode;
            var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestTypes = requestTypeRepository.GetById(RequestTypeInt);
            message = ValidationMessageRes.SaveSuccessWithSendingEmail;


            // The workflow hub is notified only for new requests.
            if (isAdd) StartWorkFlowHub((RequestType)RequestTypeInt);
            return Json(new { status = response.IsSucceded, message });
        }

        [SSTAuthorizationActionFilterBefore]
        [HttpPostAttribute]
        public async Task<ActionResult> Delete(int id)
        {
            // Unlike Save, this check uses the stored request fetched from the service, not posted
            // data; a request that isn't found gets the same refusal message.
            var stored = (await _apiWorkFlowService.GetPrintBusinessCardRequest(key: id)).Response;
            if (stored == null || stored.HaveAnyApproval || stored.MainType != (byte)MainRequestType.OriginalRequest || stored.CreatedBy != CurrentUser.UserCode)
                return Json(new { status = false, message = WFCommonRes.MsgCantEditRequestHaveAction });

            bool status;
            string message;
            // A failed response yields DeleteFailed, and a thrown exception is logged and reported
            // as GeneralError; in both cases the hub is not notified.
            try
            {
                var response = await _apiWorkFlowService.RemovePrintBusinessCardRequest(id);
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
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete PrintBusinessCard Request Error");
            }
            if (status) StartWorkFlowHub((RequestType)RequestTypeInt);
            return Json(new { status, message });
        }

        [SSTAuthorizationActionFilterBefore]
        [HttpPostAttribute]
        public async Task<ActionResult> Cancel(int id)
        {
            // A caller who fails permission check 15140 gets the UnAuthorized view instead of the
            // JSON result.
            if (!CheckAuthorization(15140)) return View(UnAuthorized);
            // If the service reports failure without throwing, status stays false and the message
            // stays empty.
            var status = false;
            var message = string.Empty;
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            try
            {
                var getrequestByIdresponse = await _apiWorkFlowService.GetPrintBusinessCardWithOutSigById(id);
                var model = getrequestByIdresponse.Response;

                var PrintBusinessCardRequest = new ApiMasterRequestsModel();
                // The cancel payload is built fresh from the id and the current user, with
                // matching Gregorian and Hijri timestamps.
                PrintBusinessCardRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode,
                        clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));

                var response = await _apiWorkFlowService.CancelRequest(PrintBusinessCardRequest);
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
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Cancel PrintBusinessCard Request Error");
            }
            if (status) StartWorkFlowHub((RequestType)RequestTypeInt);
            return Json(new { status, message });
        }

        public async Task<ActionResult> RequestSignaturesStatus(int id)
        {
            // The signature list of the request is rendered by the _RequestSignaturesStatus
            // partial view.
            var response = await _apiWorkFlowService.GetMasterRequestsSignatures(id);
            var requestSignatures = response.Response;
            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }

        public async Task<ActionResult> Details(int id)
        {
            // The details model is passed to the partial view exactly as the service returns it.
            var response = await _apiWorkFlowService.GetPrintBusinessCardRequestDetails(id);
            var model = response.Response;
            return PartialView(model);
        }


        public JsonResult GetEmployeeInfo(int employeeCode)
        {
            var repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var employee = repository.GetEmployeeInfo(employeeCode);
            // The anonymous object renames SectionName and DepartmentName with an En suffix to
            // pair them with the Ar fields. A null hiring date becomes DateTime.MinValue and is
            // formatted as 01/01/0001; the slash in the format is replaced by the current
            // culture's date separator.
            return Json(new
            {
                HiringDate = employee.HiringDate.GetValueOrDefault().ToString("dd/MM/yyyy"),
                employee.HiringDateHijri,
                employee.English_Name,
                employee.Arabic_Name,
                employee.PositionName,
                employee.PositionNameAr,
                SectionNameEn = employee.SectionName,
                employee.SectionNameAr,
                DepartmentNameEn = employee.DepartmentName,
                employee.DepartmentNameAr,
                employee.Mobile,
                employee.EMail
            }, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetAllCardNo()
        {
            var response = await _apiWorkFlowService.GetAllCardNo();
            // The card numbers are materialized into a list and returned as JSON that GET requests
            // are allowed to read.
            var model = response.Response.ToList();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

    }
}
