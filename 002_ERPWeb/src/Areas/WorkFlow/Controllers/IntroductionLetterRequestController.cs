/*
 * Handles the web screens for introduction letter workflow requests: listing, creating, editing,
 * deleting, cancelling, viewing details and signatures, and running the letter report. Nearly
 * every action forwards to the injected workflow API service, which carries header data for this
 * request type that the constructor fixes. Some checks use local repositories, including the
 * employee's track, hiring date, letter type and security-user rights. Save is the most involved
 * path: edit permission, model validation, a minimum-service-period rule, then reading attached
 * files into base64 before calling Add or Edit. Mutating actions then call StartWorkFlowHub for
 * this request type.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Threading.Tasks;
using System.IO;
using Kendo.Mvc.UI;
using SST.Integration.Dto;
using Models.Base;
using Models.Common;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.Personal;
using ERPWeb.Helper;
using AutoMapper;
using Resources = Models.WorkFlow.Resources;
using SSTArchitectureBase.Classes;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class IntroductionLetterRequestController : WorkFlowBaseController
    {
        /// <summary>
        /// The request type is kept both as the enum and as its int value, because the API and
        /// repositories take the int while StartWorkFlowHub takes the enum.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.IntroductionLetterRequest;
        private const int RequestTypeInt = (int)RequestTypeEnum;

        #region Fields

        /// <summary>
        /// The single API gateway used by every action; its integration manager's header data is
        /// set once per controller instance.
        /// </summary>
        private readonly IApiWorkFlowService _apiWFService;

        #endregion

        #region Constructors

        public IntroductionLetterRequestController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // Header data is built from this controller's request type, so every API call made
            // through the service is tagged as an introduction letter request.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        #endregion


        #region Acions

        // GET: /WorkFlow/IntroductionLetterRequest/
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            // Loads the print settings for this request type into ViewBag for the index view; a
            // null response renders ApiResponseFailure instead.
            var response = await _apiWFService.GetRequestTypePrint(RequestTypeInt);
            if (response == null) return View(ApiResponseFailure);

            ViewBag.RequestTypeRepoPrint = response.Response;

            return View();
        }

        // Post: /WorkFlow/IntroductionLetterRequest/IntroductionLetterRequest_Read
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> IntroductionLetterRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The user, request type and paging values sent by the client are overwritten, so the
            // grid search always covers the current user's introduction letter requests.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWFService.GetSearchIntroductionLetterRequest(searchModel);
            var result = response.Response;

            if (result == null)
            {
                // An empty paging result stands in for a missing response, so the grid gets an
                // empty data set rather than a null.
                result = new SSTArchitectureBase.Paging.PagingResult<IntroductionletterRequestOutPutGridModel>();
            }

            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        // GET: /WorkFlow/IntroductionLetterRequest/Save
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            ApiMasterRequestsModel model;
            // With an id the stored request is loaded and prepared for editing; without one a new
            // model is built from the current user and client time, in both Gregorian and Hijri
            // form.
            if (id.HasValue)
            {
                var response = await _apiWFService.GetIntroductionLetterRequest(id.GetValueOrDefault());
                model = response.Response;
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime, clientDateTime.ConvertDateToHijri(), CurrentLanguage);
            }
            else
            {
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode, clientDateTime, clientDateTime.ConvertDateToHijri());

                // A user with no employee code gets no track; otherwise the track configured for
                // that employee and request type fills TrackName and TrackCode, and a null TrackId
                // becomes 0.
                if (CurrentUser.EmployeeCode.HasValue)
                {
                    var repository = new BLL.WorkFlow.EmployeeTrackRepository(ConnectionString, CurrentLanguage);
                    var employeeTrack = repository.GetEmployeeTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), RequestTypeInt);
                    if (employeeTrack != null)
                    {
                        model.TrackName = employeeTrack.TrackName;
                        model.TrackCode = employeeTrack.TrackId.GetValueOrDefault();
                    }
                }
            }

            return PartialView(model);
        }

        // POST: /WorkFlow/IntroductionLetterRequest/Save
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            // An existing request can't be edited once it has any approval, has a non-zero
            // MainType, or was created by another user; new requests (null MasterRequestCode) skip
            // this check.
            if (model.MasterRequestCode != null && (model.HaveAnyApproval || model.MainType != 0 || model.CreatedBy != CurrentUser.UserCode)) return Json(new { hasError = false, message = Resources.WFCommonRes.MsgCantEditRequestHaveAction });
            string message = string.Empty;

            if (!ModelState.IsValid)
            {
                return Json(new { hasError = false, message = GetModelError() });
            }

            // Reads the minimum service period in months from configuration; a value that isn't a
            // valid integer makes Convert.ToInt32 throw.
            var numberMonthsAppointment = CommonHelper.GetConfigParameter("WFNumberMonthsAppointment");
            int month = Convert.ToInt32(numberMonthsAppointment.ConfigValue);
            var userRepository = new BLL.Common.SecurityUserRepository(ConnectionString, CurrentLanguage);
            var hiringDate = userRepository.GetHiringDate(model.EmployeeCode.GetValueOrDefault());
            // A missing hiring date becomes DateTime.MinValue, so the computed date is far in the
            // past and the rule never blocks.
            var HiringDatenext = hiringDate.HiringDate.GetValueOrDefault().AddMonths(month);
            // Example: with 3 months configured and an employee hired two months ago, hiring date
            // plus 3 months is still after today, so the request is refused and the message shows
            // that earliest date as yyyy-MM-dd. A value of 0 or less turns the rule off.
            if (month > 0 && HiringDatenext > clientDateTime)
            {
                message = string.Format(Resources.IntroductionLetterRequestRes.MsgNotPossibleSubmitApplicationAfterDay, HiringDatenext.ToString("yyyy-MM-dd"));
                return Json(new { hasError = false, message = message });
            }

            //private request IntroductionLetter to validate
            model.RequestTypeCode = RequestTypeInt;
            var correctFile = true;
            // The null-conditional check treats a null file list the same as an empty one.
            if (model.WfMasterRequestsFiles?.Any() == true)
            {
                var _localStorageManagement = new LocalStorageManagement();
                
                //add file base64 to request to be saved on admin comm from local storage
                model.WfMasterRequestsFiles.ForEach(p =>
                {
                    // Returning from the lambda skips only this file; names that are empty, "." or
                    // "..", or that contain characters such as path separators, are never turned
                    // into a path.
                    if (!IsPlainFileName(p.FileName)) return;

                    // Only files already present in the local workflow attachment folder are read;
                    // names with no file on disk are left without base64 content.
                    var filePath = GetWorkFlowSourceFileAttachment(p.FileName);
                    if (System.IO.File.Exists(filePath))
                    {
                        byte[] fileBytes = _localStorageManagement.ReadFile(filePath);
                        var fileBase64 = Convert.ToBase64String(fileBytes, 0, fileBytes.Length);
                        var fileExtention = Path.GetExtension(p.FileName);
                        // The base64 string is empty only when the file has zero bytes, so this
                        // flags an empty Word document; message is overwritten on each hit, so it
                        // names the last empty file found.
                        if (string.IsNullOrEmpty(fileBase64) && (fileExtention == ".docx" || fileExtention == ".doc"))
                        {
                            correctFile = false;
                            message = string.Format(Resources.IntroductionLetterRequestRes.CheckContentFile, p.FileName);
                        }

                        // The base64 content travels inside the request so the API can store the
                        // attachment on its side.
                        p.Filebase64 = fileBase64;

                    }
                });
                if (!correctFile)
                    return Json(new { hasError = false, message = message });
            }

            WebApiResponse<MasterRequestPostResponseModel> response;

            // A present MasterRequestCode means edit, otherwise add; both calls return the same
            // response shape.
            if (model.MasterRequestCode.HasValue)
            {
                response = await _apiWFService.EditIntroductionLetterRequest(model, model.MasterRequestCode);
            }
            else
            {
                response = await _apiWFService.AddIntroductionLetterRequest(model);
            }

            if (!response.IsSucceded) return Json(new { hasError = false, message = response.Message });

            // The code assigned by the API is copied back onto the model, which matters when the
            // request was newly added.
            model.MasterRequestCode = response.Response.MasterRequestCode;
            message = Models.Base.Resources.ValidationMessageRes.SaveSuccessWithSendingEmail;

            // After a successful save the workflow hub is started for this request type.
            StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new { hasError = response.IsSucceded, message });
        }

        // POST: /WorkFlow/IntroductionLetterRequest/Delete/1
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            var status = false;
            var message = string.Empty;
            try
            {
                // Any exception from the API call is logged and reported as a general error
                // instead of being thrown to the client.
                var response = await _apiWFService.RemoveIntroductionLetterRequest(id);
                if (response.IsSucceded)
                {
                    status = true;
                    message = Models.Base.Resources.ValidationMessageRes.DeleteSuccess;

                }
                else
                {
                    status = false;
                    message = Models.Base.Resources.ValidationMessageRes.DeleteFailed;

                }
            }
            catch (Exception ex)
            {
                status = false;
                message = Models.Base.Resources.ValidationMessageRes.GeneralError;

                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Introduction Letter Request Error");
            }

            // The hub is started whether the delete succeeded, failed or threw.
            StartWorkFlowHub((RequestType)RequestTypeInt);
            return Json(new { hasError = status, message });
        }

        /// <summary>
        /// To Cancel request
        /// </summary>
        /// <param name="id">MasterRequestCode</param>
        /// <returns></returns>
        // Post: /WorkFlow/IntroductionLetterRequest/Cancel/1
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            #region CheckAuthorization

            // Cancelling needs the separate CancelLetterRequest screen right on top of the action
            // filter.
            if (!CheckAuthorization(ScreenCode.CancelLetterRequest)) return View(UnAuthorized);

            #endregion

            var status = false;
            var message = string.Empty;
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);

            try
            {
                var getrequestByIdresponse = await _apiWFService.GetIntroductionLetterWithOutSigById(id);
                var model = getrequestByIdresponse.Response;

                var IntroductionLetterRequest = new ApiMasterRequestsModel();
                // The cancel model carries only the request id, the cancelling user and the client
                // time in both calendars; CancelRequest does the rest.
                IntroductionLetterRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, clientDateTime, clientDateTime.ConvertDateToHijri());

                var response = await _apiWFService.CancelRequest(IntroductionLetterRequest);
                // When the API reports failure, status stays false and message stays empty, since
                // only the success branch sets them.
                if (response.IsSucceded)
                {
                    message = Models.WorkFlow.Resources.WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                    status = true;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = Models.Base.Resources.ValidationMessageRes.GeneralError;

                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Cancel Introduction Letter Request Error");
            }

            // As in Delete, the hub is started whatever the outcome.
            StartWorkFlowHub((RequestType)RequestTypeInt);
            return Json(new { hasError = status, message }, JsonRequestBehavior.AllowGet);
        }

        // GET: /WorkFlow/IntroductionLetterRequest/RequestSignaturesStatus/4
        public async Task<ActionResult> RequestSignaturesStatus(int id)
        {
            // Returns the signature status partial for the request; the response content is passed
            // to the view unchecked.
            var response = await _apiWFService.GetMasterRequestsSignatures(id);
            var requestSignatures = response.Response;

            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }

        // GET: /WorkFlow/IntroductionLetterRequest/Details/id
        public async Task<ActionResult> Details(int id)
        {
            // Loads the request's detail model from the API and renders it as a partial view.
            var response = await _apiWFService.GetIntroductionLetterRequestDetails(id);
            var model = response.Response;

            return PartialView(model);
        }

        /// <summary>
        /// Output caching keeps the rendered result for 60 seconds per URL, so the lookup lists are
        /// not fetched on every call and an error result is served for that time as well.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetLetterTypes()
        {
            var response = await _apiWFService.GetLetterTypes();
            if (!response.IsSucceded) return Json(new { hasError = false, message = response.Message });

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
        
        /// <summary>
        /// Same caching and error handling as GetLetterTypes, for the list of letter authorities.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetLetterAuthorities()
        {
            var response = await _apiWFService.GetLetterAuthorities();
            if (!response.IsSucceded) return Json(new { hasError = false, message = response.Message });

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Same pattern again, for the list of letter authentication options.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetLetterAuthentications()
        {
            var response = await _apiWFService.GetLetterAuthentications();
            if (!response.IsSucceded) return Json(new { hasError = false, message = response.Message });

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public async Task<ActionResult> CheckIfSecUserHaveEmployeeFullOption(int employeeId, int masterRequestCode)
        {

            // The request is loaded only to find its letter type, which decides whether a
            // financial access check applies.
            var response = await _apiWFService.GetIntroductionLetterRequest(masterRequestCode);
            int letterTypeCode = response.Response.IntroductionLetterRequest.LetterTypeCode;

            var repository =  new BLL.WorkFlow.letterTypesRepository(ConnectionString, CurrentLanguage);
            letterTypeModel letterType = repository.GetById(letterTypeCode);
            // Letter types that aren't shown according to financial data need no further check and
            // always return success.
            if (letterType.IsShowAccordingFinancial)
            {
                var secRepository = new BLL.Common.SecurityUserSectionRepository(ConnectionString, CurrentLanguage);

                // When the employee's own security user is the current user, access is allowed at
                // once; otherwise the current user must hold the employee full option for that
                // employee.
                int securityUserCodeForEmp = secRepository.GetSecurityUserForEmp(employeeId);
                if (securityUserCodeForEmp == CurrentUser.UserCode) return Json(new { success = true });
                else
                {
                    bool haveEmployeeFullOption = secRepository.CheckIfSecUserHaveEmployeeFullOption(CurrentUser.UserCode, employeeId);

                    if (!haveEmployeeFullOption)
                    {
                        string errorMessage = Models.WorkFlow.Resources.IntroductionLetterRequestRes.MsgEmployeeDontHaveFullOption;
                        return Json(new { hasError = false, message = errorMessage });
                    }
                    else return Json(new { success = true });
                }
            }
            else return Json(new { success = true });

        }
        /// <summary>
        /// Get reports from report view in kendo 
        /// </summary>
        /// <param name="masterRequestCode"></param>
        /// <returns></returns>
        public async Task<ActionResult> SalaryDefinitionReportDetails(int masterRequestCode)
        {
            // Builds the SQL where-clause the report view uses to limit data to this request; the
            // code is an int, so only digits are appended.
            ViewBag.Filter = " where [WF_MasterRequests].[MasterRequestCode] =" + masterRequestCode.ToString();

            //get report name according to introduction letter 
            var response = await _apiWFService.GetIntroductionLetterRequest(masterRequestCode);
            // The report to run comes from the letter type of the request, so different letter
            // types print with different report definitions.
            int letterTypeCode = response.Response.IntroductionLetterRequest.LetterTypeCode;
            var repository = new BLL.WorkFlow.letterTypesRepository(ConnectionString, CurrentLanguage);
            letterTypeModel letterType = repository.GetById(letterTypeCode);
    
            ViewBag.ReportName = letterType.ReportName;

            // AJAX calls get the report as a partial for embedding; other calls get the full
            // Report view.
            if (Request.IsAjaxRequest())
            {
                return PartialView("Report");
            }
            else
            {
                return View("Report");
            }
        }

        /// <summary>
        /// To Send Email after Approving a new request
        /// </summary>
        /// <param name="masterRequestCode">MasterRequestCode</param>
        /// <returns></returns>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> SendEmailAfterApprovingRequest(int masterRequestCode)
        {
            var status = false;
            var message = string.Empty;
            try
            {
                // Asks the API to send the post-approval email; failures and exceptions are mapped
                // to fixed resource messages, and exceptions are logged.
                var response = await _apiWFService.SendEmailAfterApprovingRequest(masterRequestCode);
                if (response.IsSucceded)
                {
                    status = true;
                    message = Models.Base.Resources.ValidationMessageRes.MsgSendEmailSuccess;
                }
                else
                {
                    status = false;
                    message = Models.Base.Resources.ValidationMessageRes.MsgErrorWhileSendEmail;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = Models.Base.Resources.ValidationMessageRes.GeneralError;

                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Send Email After Approving Request Error");
            }
            return Json(new { hasError = status, message }, JsonRequestBehavior.AllowGet);
        }
        #endregion

        /// <summary>
        /// Accepts a name only when it is non-blank, isn't "." or "..", and contains no character
        /// the platform bars in file names, which includes directory separators.
        /// </summary>
        private static bool IsPlainFileName(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName) || fileName == "." || fileName == "..") return false;
            return fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

    }

}
