/*
 * Handles the web side of air ticket workflow requests: a paged grid, a create/edit form filled in
 * from the employee's approved vacations and airline, and save, delete and cancel actions. Details
 * and signature views and a few JSON lookups for the form complete the set. No data is read
 * directly; every call goes through the injected IApiWorkFlowService, whose integration manager
 * gets its header set once in the constructor. The GET Save builds the form model and puts the
 * candidate vacations in ViewBag, and the POST Save sends that model to the API. New saves,
 * successful deletes and successful cancels then call StartWorkFlowHub.
 */
using System;
using Kendo.Mvc.Extensions;
using System.Collections.Generic;
using System.IO;
using System.Web.Mvc;
using BLL.Base;
using Kendo.Mvc.UI;
using ERPWeb.Helper;
using Models.Base;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using SST.Integration.Dto;
using Models.Personal;
using Models.Base.Resources;
using System.Threading.Tasks;
using Models.WorkFlow.ApiDto;
using Models.Common;
using SST.Integration;
using SSTArchitectureBase.Paging;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    /// <summary>
    /// Carries a set of spreadsheet sheets together with the number of days in the month they
    /// cover.
    /// </summary>
    public class SpreadsheetSheetsModel
    {

        public IEnumerable<SpreadsheetSheet> SpreadsheetSheets { get; set; }
        public int MonthDaysCount { get; set; }
    }
    public class AirTicketRequestController : WorkFlowBaseController
    {
        #region Properites
        /// <summary>
        /// The enum form names the request type for StartWorkFlowHub, and the int form is what the
        /// API service calls and search models take.
        /// </summary>
        const RequestType RequestTypeEnum = RequestType.AirTicketRequest;
        const int RequestTypeInt = (int)RequestType.AirTicketRequest;
        private readonly IApiWorkFlowService _apiWFService;
        #endregion

        #region Constructors
        public AirTicketRequestController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // The header is built once per controller instance, so every later API call through
            // this service is tagged with the air ticket request type.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }
        #endregion

        #region ActionMethods

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            // A null response means the request type could not be fetched, and the view is then
            // given ApiResponseFailure as its model instead of rendering the normal page.
            var requestTypeResponse = await _apiWFService.GetRequestType(RequestTypeInt);
            if (requestTypeResponse == null)
                return View(ApiResponseFailure);
            return View();

        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> AirTicketRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The user and request type are overwritten here whatever the client sent, so the grid
            // only ever lists this user's air ticket requests.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            // Paging is passed to the API rather than applied here, so only one page of rows comes
            // back per call.
            searchModel.PagingRequest = this.ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWFService.GetSearchAirTicketRequest(searchModel);
            // A null Response becomes an empty page, so the grid shows no rows instead of failing
            // on serialization.
            PagingResult<AirTicketRequestGridModel> result = response.Response ?? new PagingResult<AirTicketRequestGridModel>() { };

            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId)
        {
            int id = 0;

             id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
          
            // Stamps below use the client's local time, which base.GetClientDateTime derives from
            // UTC, with its Hijri form computed alongside.
            DateTime clientDateTime = base.GetClientDateTime(DateTime.UtcNow);
            RequestSearch searchModel = new RequestSearch();
            // The vacation filter matches only original requests that both department and HR
            // accepted and that are marked as needing a ticket; CombinedVacationsRequest_Read
            // repeats the same filter.
            searchModel.SrchMainType= (byte)MainRequestType.OriginalRequest;
            searchModel.DeptAccepted = true;
            searchModel.HRAccepted = true;
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchAirTicketRequired = (byte)Models.Base.AirTicketRequest.NeedTicket;

            AirTicketRequestModel model;
            List<CombinedVacationsRequestModel> result;
            // An id of 0 means a new request; any other value loads the stored request for
            // editing.
            if (id != 0)
            {
                var response = await _apiWFService.GetAirTicketRequest(id);
                model = response.Response;
                // Vacations are looked up for the request's own employee, not the current user, so
                // an edit shows the vacations the request was made against.
                searchModel.SrchEmployeeId = model.EmployeeCode;
                var responsevactaion = await _apiWFService.GetVacationsAndAirlineEmplyee(searchModel);
                result = responsevactaion.Response.CombinedVacationRequests;


                // Flags the vacation already tied to the request; with UnitVacationNumber 5 and
                // vacations numbered 3 and 5, only the second gets IsCombined true.
                foreach (var item in result)
                {
                    if (item.UnitNumber == model.UnitVacationNumber)
                    {
                        item.IsCombined = true;
                    }
                    else
                    {
                        item.IsCombined = false;
                    }
                    // Because this sits inside the loop, ViewBag.UnitVacationNumber is only set
                    // when the employee has at least one matching vacation.
                    ViewBag.UnitVacationNumber = model.UnitVacationNumber;
                }
                searchModel.SrchEmployeeId = model.EmployeeCode;
                // Stamps the current user and client time, in Gregorian and Hijri, onto the loaded
                // model before it is edited.
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentLanguage);
            }
            else
            {
                searchModel.SrchEmployeeId = CurrentUser.EmployeeCode;
                model = new AirTicketRequestModel();
                var response = await _apiWFService.GetVacationsAndAirlineEmplyee(searchModel);
                result = response.Response.CombinedVacationRequests;
                var airlineCode = response.Response.AirlineCode;

                // Replaces the empty model made above with a factory-built one carrying the
                // creating user and timestamps.
                model = AirTicketRequestModel.CreateFactory(CurrentUser.UserCode, null, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));

                // Both ticket dates start at today, so the user only has to change the dates that
                // differ.
                model.TicketFromDate = clientDateTime;
                model.TicketFromDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                model.TicketToDate = clientDateTime;
                model.TicketToDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                // Only a positive airline code prefills the going airline; a null or 0 code leaves
                // the factory default.
                if (airlineCode != null && airlineCode > 0)
                {
                    model.GoingAirlineCode = airlineCode.GetValueOrDefault();
                }

                // A user with no employee code gets no track, so TrackName and TrackCode keep
                // their factory values.
                if (CurrentUser.EmployeeCode != null)
                {
                    var employeeTrackresponse = await _apiWFService.GetEmployeeTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), RequestTypeInt);
                    ApiTrackModel employeetrack = employeeTrackresponse.Response;
                    // The Arabic UI shows TrackName, and every other language shows TrackNameEn.
                    model.TrackName = CurrentLanguage == Languages.Arabic
                       ? employeetrack.TrackName
                       : employeetrack.TrackNameEn;
                    model.TrackCode = employeetrack.TrackId.GetValueOrDefault();
                }
            }
            ViewBag.EmployeeVacation = result;
            // Ajax calls get a partial view to load into the current page, and normal navigation
            // gets the full page; the other views below follow the same rule.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AirTicketRequestModel model)
        {
            if (!ModelState.IsValid) return Json(new { status = false, result = GetModelError() });
            string message = string.Empty;
            var toMailingList = new List<EmployeeModel>();
            // Computed before the API call, from whether the form carried an existing request
            // code, so a new request can be told apart after saving.
            bool isAdd = model.AirTicketRequestCode == null ? true : false;
            List<int> userIdz = new List<int>();
            
           // An uploaded attachment is read from the workflow source folder and sent to the API as
           // base64; if the file is not on disk, Filebase64 is left as posted.
           if (!string.IsNullOrEmpty(model.FileName))
            {
                var sourceFile = GetWorkFlowSourceFileAttachment(model.FileName);
                if (System.IO.File.Exists(sourceFile))
                {
                    LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
                    byte[] bytes = _localStorageManagement.ReadFile(sourceFile);
                    model.Filebase64 = Convert.ToBase64String(bytes, 0, bytes.Length);
                }
            }


            bool success;
            WebApiResponse<AirTicketRequestModel> response;
            if (model.AirTicketRequestCode != null)
            {
                response = await _apiWFService.EditAirTicketRequest(model, model.AirTicketRequestCode);
                success = response.IsSucceded;
            }
            else
            {
                response = await _apiWFService.AddAirTicketRequest(model);
                success = response.IsSucceded;
            }
            // In both cases the API's own message is used, and success simply follows IsSucceded.
            if (response.IsSucceded == false)
            {
                success = false;
                message = response.Message;
            }

            if (response.IsSucceded == true)
            {
                success = true;
                message = response.Message;
            }

            // The hub is started for new requests only, and edits do not trigger it.
            if (isAdd)
            {
                StartWorkFlowHub(RequestType.AirTicketRequest);
            }
            // An empty message falls back to the save-success text that mentions the email being
            // sent.
            return Json(new { status = success, result = string.IsNullOrEmpty(message) ? message = ValidationMessageRes.SaveSuccessWithSendingEmail : message });
        }


        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            bool status;
            string message;
            // Any exception from the API call is logged and reported as a general error, so the
            // client always gets a JSON reply with status and result.
            try
            {
                var response = await _apiWFService.RemoveAirTicketRequest(id);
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
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Air Ticket Request Error", false);
            }
            // Other workflow clients are notified only after a delete that actually succeeded.
            if (status) StartWorkFlowHub(RequestType.AirTicketRequest);
            return Json(new { status, result = message });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            bool status = false;
            string message = string.Empty;
            DateTime clientDateTime = base.GetClientDateTime(DateTime.UtcNow);
            try
            {
                // The cancel payload is built from the id, the current user and the client
                // timestamps only; the stored request is not loaded first.
                AirTicketRequestModel airTicketRequest = new AirTicketRequestModel();
                airTicketRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));

                var response = await _apiWFService.CancelAirTicketRequest(airTicketRequest);

                if (response.IsSucceded)
                {
                    message = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                    status = true;
                }

                else
                {
                    message = WFCommonRes.CancelRequestFailed;
                    status = false;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Cancel Air Ticket Request Error", false);
            }
            if (status) StartWorkFlowHub(RequestType.AirTicketRequest);
            return Json(new { status, result = message });
        }

        public async Task<ActionResult> AirTicketRequestSignatures(int id)
        {
            var response = await _apiWFService.GetAirTicketRequestSignatures(id);
            var airTicketSignatures = response.Response;
            if (Request.IsAjaxRequest())
            {
                return PartialView(airTicketSignatures);
            }
            return View(airTicketSignatures);
        }

        public async Task<ActionResult> Details(int id)
        {
            var response = await _apiWFService.GetAirTicketRequestDetails(id);
            var model = response.Response;
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);
        }

        #region JSON Action Result
        public async Task<JsonResult> GetConsumedAirTicketRequest(int employeeCode, DateTime ticketFromDate, string ticketFromDateHijri)
        {
            // Consumed tickets are looked up using the Gregorian date only.
            DateTime currentDate = ticketFromDate;
            var response = await _apiWFService.GetConsumedAirTicketRequest(employeeCode, currentDate);
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        public async Task<JsonResult> GetAirLineCodeByEmployee(int employeeCode)
        {
            var response = await _apiWFService.GetAirlineEmployee(employeeCode);
            var airlineCode = response.Response;
            // GetValueOrDefault turns a missing airline into 0, so the client always receives a
            // number.
            return Json(airlineCode.GetValueOrDefault(), JsonRequestBehavior.AllowGet);
        }


        #endregion
        #endregion

        public async Task<ActionResult> CombinedVacationsRequest_Read([DataSourceRequest] DataSourceRequest request, int? SrchEmployeeId)
        {
                RequestSearch searchModel = new RequestSearch();
                // With no employee given, the grid shows the current user's own vacations.
                searchModel.SrchEmployeeId = SrchEmployeeId == null ? CurrentUser.EmployeeCode : SrchEmployeeId;
                searchModel.SrchMainType=(byte)MainRequestType.OriginalRequest;
                searchModel.DeptAccepted = true;
                searchModel.HRAccepted = true;
                searchModel.SrchUserId = CurrentUser.UserCode;
                searchModel.SrchAirTicketRequired = (byte)Models.Base.AirTicketRequest.NeedTicket;

            var response = await _apiWFService.GetVacationsAndAirlineEmplyee(searchModel);
            var combinedVacationsRequests = response.Response.CombinedVacationRequests;

            // Kendo's ToDataSourceResult pages, sorts and filters the full returned list in
            // memory, unlike AirTicketRequest_Read, which leaves paging to the API.
            return Json(combinedVacationsRequests.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
    }
}
