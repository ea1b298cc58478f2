/*
 * Serves the social care request screens of the workflow area: a grid of the user's requests, a
 * create/edit form, delete, cancel, details and two employee lookups. Almost every action goes
 * through the injected API workflow service, while GetEmpInfo reads an employee repository
 * directly. The constructor stamps the service's integration header with the social care request
 * type before any action runs. Read and save set the user and request type on the server,
 * overriding posted values. After each write action StartWorkFlowHub is called with the same
 * request type, and results return as JSON status/message pairs or partial views.
 */
using BLL.Base;
using Kendo.Mvc.UI;
using Models.Base;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class SocialCareRequestController : WorkFlowBaseController
    {
        const RequestType RequestTypeEnum = RequestType.SocialCareRequest;
        /// <summary>
        /// Integer form of the same enum value, used for the header data, search filters, track
        /// lookup and the saved model's RequestTypeCode.
        /// </summary>
        const int RequestTypeInt = (int)RequestType.SocialCareRequest;

        private readonly IApiWorkFlowService _apiWFService;

        public SocialCareRequestController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // Runs once per controller instance, so every service call made by the actions below
            // carries this request type in its header data.
            _apiWFService._integrationManager.HeaderData = SST.Integration.Dto.HeaderData.CreateHeaderData(RequestTypeInt);

        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            var response = await _apiWFService.GetSocialCareType();
            // A null response means the type list could not be fetched, so the failure view is
            // shown instead of an index without its social care type list.
            if (response == null)
                return View(ApiResponseFailure);

            ViewBag.SocialCareTypes = response.Response;
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> SocialCareRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // User and type are overwritten here, so the search always runs for the signed-in user
            // and this request type, whatever the grid posted.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWFService.GetSearchSocialCareRequest(searchModel);
            // An empty PagingResult stands in for a missing payload, so the grid receives an empty
            // data set instead of a null.
            var Data = response.Response ?? new SSTArchitectureBase.Paging.PagingResult<SocialCareRequestOutPutGridModel>();

            return Json(ConvertPagingResultToDataSourceResult(Data), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // The client-local time and its Hijri conversion of the same instant are both handed
            // to the model factories.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            ApiMasterRequestsModel model;
            if (id.HasValue)
            {
                // Edit path: the stored request is loaded and stamped as being edited by the
                // current user in the current language.
                var response = await _apiWFService.GetSocialCareRequest(id.Value);
                model = response.Response;
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime, ERPWeb.Helper.DateUtilities.ConvertDateToHijri(clientDateTime),
                    CurrentLanguage);
            }
            else
            {
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode,
                    clientDateTime, ERPWeb.Helper.DateUtilities.ConvertDateToHijri(clientDateTime));

                // A blank nested model is attached so the form's social care fields have an object
                // to bind to.
                model.SocialCareRequestNavigations = new SocialCareRequestModel();
                // The track is looked up only for users linked to an employee; a missing TrackId
                // becomes 0.
                if (CurrentUser.EmployeeCode != null)
                {
                    var employeeTrackResponse = await _apiWFService.GetEmployeeTrack(CurrentUser.EmployeeCode.Value, RequestTypeInt);
                    ApiTrackModel employeeTrack = employeeTrackResponse.Response;
                    if (employeeTrack != null)
                    {
                        model.TrackName = CurrentLanguage == Languages.Arabic ? employeeTrack.TrackName : employeeTrack.TrackNameEn;
                        model.TrackCode = employeeTrack.TrackId.GetValueOrDefault();
                    }
                }
            }
            return PartialView(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            // Only existing requests are checked: any approval, a non-zero MainType, or a creator
            // other than the current user blocks the edit. For example, request 15 created by user
            // A and posted by user B is refused.
            if (model.MasterRequestCode != null && (model.HaveAnyApproval || model.MainType != 0 || model.CreatedBy != CurrentUser.UserCode))
                return Json(new { status = false, message = WFCommonRes.MsgCantEditRequestHaveAction });

            // Equal start and end dates pass; only an end before the start is rejected. This runs
            // before ModelState, so its message wins.
            if (model.SocialCareRequestNavigations.StartBookingDate > model.SocialCareRequestNavigations.EndBookingDate)
                return Json(new { status = false, message = SocialCareRequestRes.MsgEndBookingDateMustGraterThanStartBookingDate });

            if (!ModelState.IsValid)
            {
                return Json(new { status = false, message = GetModelError() });
            }

            string message = string.Empty;

            // The type is forced server-side, regardless of what the form sent.
            model.RequestTypeCode = RequestTypeInt;

            // Load file contents for attachments before sending to API
            if (model.WfMasterRequestsFiles != null && model.WfMasterRequestsFiles.Any())
            {
                Helper.LocalStorageManagement _localStorageManagement = new Helper.LocalStorageManagement();
                model.WfMasterRequestsFiles.ForEach(p =>
                {
                    // Each attachment's name is resolved to a local path; only files that exist
                    // there get Filebase64 filled, and the others are sent unchanged.
                    var filePath = GetWorkFlowSourceFileAttachment(p.FileName);
                    if (System.IO.File.Exists(filePath))
                    {
                        byte[] fileContent = _localStorageManagement.ReadFile(filePath);
                        p.Filebase64 = Convert.ToBase64String(fileContent, 0, fileContent.Length);
                    }
                });
            }

            SST.Integration.Dto.WebApiResponse<MasterRequestPostResponseModel> response;
            // Whether a MasterRequestCode is present decides between edit and add, matching the
            // check at the top.
            if (model.MasterRequestCode != null)
            {
                response = await _apiWFService.EditSocialCareRequest(model, model.MasterRequestCode);
            }
            else
            {
                response = await _apiWFService.AddSocialCareRequest(model);
            }
            if (!response.IsSucceded)
                return Json(new { status = false, message = response.Message });

            // The code assigned by the API is copied back, though only status and message reach
            // the client.
            model.MasterRequestCode = response.Response.MasterRequestCode;
            message = Models.Base.Resources.ValidationMessageRes.SaveSuccessWithSendingEmail;

            StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new { status = response.IsSucceded, message = message });
        }


        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            bool status;
            string message;
            try
            {
                // Any exception is logged and reported as a general error instead of reaching the
                // client.
                var response = await _apiWFService.RemoveSocialCareRequest(id);
                if (response.IsSucceded)
                {
                    status = true;
                    message = Models.Base.Resources.ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    status = false;
                    message = response.Message;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = Models.Base.Resources.ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete SocialCare Request Request Error");
            }

            // Called whether the delete succeeded, failed or threw.
            StartWorkFlowHub((RequestType)RequestTypeInt);
            return Json(new { status = status, message = message });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            // These defaults mean a failed API response without an exception returns status false
            // with an empty message, unlike Delete, which forwards the API message.
            bool status = false;
            string message = string.Empty;
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            try
            {
                ApiMasterRequestsModel SocialCareRequest = new ApiMasterRequestsModel();
                // The cancel payload is built by the factory from the id, user and both date
                // forms; no existing request is loaded first.
                SocialCareRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, clientDateTime, ERPWeb.Helper.DateUtilities.ConvertDateToHijri(clientDateTime));

                var response = await _apiWFService.CancelRequest(SocialCareRequest);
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
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Cancel Social Care Request Request Error");
            }
            StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new { status = status, message = message }, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> Details(int id)
        {
            // The API's details payload is passed straight to the partial view.
            var response = await _apiWFService.GetSocialCareRequestDetails(id);
            ApiMasterRequestsModel model = response.Response;

            return PartialView(model);
        }

        public JsonResult GetEmpInfo(int employeeCode)
        {
            // Reads the employee synchronously from the database, using the connection string and
            // current language.
            var _repository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            var model = _repository.GetById(employeeCode);

            // A missing hiring date falls back to DateTime.MinValue and so is sent as 01/01/0001.
            return Json(new
            {
                Position = model.PositionName,
                HiringDate = model.HiringDate.GetValueOrDefault().ToString("dd/MM/yyyy"),
                HiringDateHijri = model.HiringDateHijri,
                Nationality = model.NationalityName,
                Section = model.SectionName,
                Level = model.LevelName,
                LevelCode = model.LevelCode,
            }, JsonRequestBehavior.AllowGet);

        }

        public async Task<JsonResult> GetEmpDataBySocialCareTypeCode(int employeeCode, int socialCareTypeCode, DateTime? startBookingDate,int? masterRequestCode)
        {
            // The quota year comes from the booking start date when one is given; otherwise it is
            // the server's current local year, so a booking starting next year is checked against
            // next year's data.
            var year = startBookingDate.HasValue ? startBookingDate.Value.Year : DateTime.Now.Year;
            var response = await _apiWFService.GetEmpDataBySocialCareTypeCode(employeeCode, socialCareTypeCode,masterRequestCode, year);
            SocialCareEmpCheckDataModel data = response.Response;

            return Json(data, JsonRequestBehavior.AllowGet);
        }
    }
}
