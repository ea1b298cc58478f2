/*
 * Serves the web screens for co-extra-curricular activity workflow requests: searching, creating
 * and editing them, deleting, cancelling, showing details and signature status, serving attachment
 * files and listing outcome types. All request data is read and written through the injected
 * academic workflow API service, while employee, track, request-type and email-template lookups
 * use repositories built from the connection string. Saving calls the API first, then updates the
 * evidence files on disk, then sends a notification built by GetEmailTemplateForRequest. Child
 * requests (MainType above zero) take their activity details from the parent request. File paths
 * are checked with IsInsideFolder before any file is read or deleted.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Areas.WorkFlow.Controllers;
using ERPWeb.Helper;
using BLL.Base;
using BLL.Common;
using BLL.Personal;
using BLL.WorkFlow;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using ERPWeb.Helper;
using SST.Integration.Dto;
using ERPWeb.Helper;
using BLL.Base;
using BLL.Common;
using BLL.Personal;
using BLL.WorkFlow;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using ERPWeb.Helper;
using Models.Base;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.ApiDto;
using SST.Integration.Dto;
using Models.WorkFlow.ApiDto;
using Models.Personal;

#endregion

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    using Models = global::Models;
    /// <summary>
    /// Every action fixes the request type to the constants below, so searches, saves, e-mails and
    /// attachment folders are always scoped to this one request type.
    /// </summary>
    public class CoExtraCurricularActivityRequestController : WorkFlowBaseController
    {
        /// <summary>
        /// Gateway to the workflow academic API; every read and write of request records passes
        /// through it.
        /// </summary>
        private readonly IApiWFAcademicService _apiWFAcademicService;
        const RequestType RequestTypeEnum = RequestType.CoExtraCurricularActivity;
        /// <summary>
        /// Integer form of the request type, sent to the API and repositories and used as the
        /// zero-padded folder number for attachments (the format "{1:000}" turns 7 into "007").
        /// </summary>
        const int RequestTypeInt = (int)RequestTypeEnum;

        /// <summary>
        /// Receives the API service by injection; no other state is held per request.
        /// </summary>
        public CoExtraCurricularActivityRequestController(IApiWFAcademicService apiWFAcademicService)
        {
            _apiWFAcademicService = apiWFAcademicService;
        }
        #region Actions
        /// <summary>
        /// Returns the list view only; its rows come from the read action below.
        /// </summary>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            return View();
        }
        /// <summary>
        /// Feeds the paged Kendo grid, overwriting several client-sent search fields so the query
        /// is bound to the current user and to this request type.
        /// </summary>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> CoExtraCurricularActivityRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            searchModel.SrchUserId = CurrentUser.UserCode;
            // A missing main type defaults to 0 rather than being left null in the API query.
            searchModel.SrchMainType = searchModel.SrchMainType ?? 0;
            searchModel.SrchRequestType = RequestTypeInt;
            // Kendo's paging, sorting and filtering request is translated into the API's own
            // paging shape; the reverse conversion happens on the way out.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWFAcademicService.GetSearchCoExtraCurricularActivityRequest(searchModel);

            var result = response.Response;
            // Rows with MainType above zero hold no activity data of their own, so it is copied
            // from the parent request; such rows are expected to carry a loaded
            // ParentRequestNavigation, and a null result or item list skips the copy.
            if (result != null && result.Items != null && result.Items.Any(p => p.MainType > 0))
                result.Items.Where(p => p.MainType > 0).ToList().ForEach(p => p.AcademicCoExtraCurricularActivity = p.ParentRequestNavigation.AcademicCoExtraCurricularActivity);
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds the form model: with an id it loads the existing request for editing, without one
        /// it creates a blank request; outcome types go to ViewBag in both cases.
        /// </summary>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

            WebApiResponse<IList<AcademicOutcomeTypeModel>> outComeTypesResponse = await _apiWFAcademicService.GetAcademicOutcomeType();
            ViewBag.OutComeTypes = outComeTypesResponse.Response;
            ApiMasterRequestsModel model;
            if (id.HasValue)
            {
                WebApiResponse<ApiMasterRequestsModel> response = await _apiWFAcademicService.GetCoExtraCurricularActivityRequest(id ?? 0);
                model = response.Response;
                // Stamps the loaded request with the current user, the client's Gregorian date,
                // its Hijri equivalent and the UI language before it is edited.
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime, 0), CurrentLanguage);
                ViewBag.Year = model.AcademicCoExtraCurricularActivity.Year;

            }
            else
            {
                // A new request gets an empty outcome list so the view can bind to it, and
                // location code 1 as its default.
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime, 0));
                model.AcademicCoExtraCurricularActivity = new AcademicCoExtraCurricularActivityModel();
                model.AcademicCoExtraCurricularActivity.CoExtraCurricularActivitiesOutComeTypes = new List<AcademicCoExtraCurricularActivitiesOutComeTypeModel>();
                model.AcademicCoExtraCurricularActivity.CoExtraCurricularLocationCode = 1;

                model.RequestTypeCode = RequestTypeInt;
                // Without an employee code the form is returned before the track lookup, so
                // TrackName, TrackCode and ViewBag.Year stay unset.
                if (CurrentUser.EmployeeCode == null)
                    return PartialView(model);
                // The employee's track for this request type fills the track fields; a null
                // TrackId becomes 0.
                EmployeeTrackModel employeeTrack = new EmployeeTrackRepository(ConnectionString, CurrentLanguage).GetEmployeeTrack((int)CurrentUser.EmployeeCode, RequestTypeInt);
                model.TrackName = employeeTrack.TrackName;
                model.TrackCode = employeeTrack.TrackId ?? 0;
                ViewBag.Year = DateTime.Now.Year;
            }
            // Set again after both branches so an edited request also carries this request type.
            model.RequestTypeCode = RequestTypeInt;
            return PartialView(model);
        }

        /// <summary>
        /// Saves an add or edit, writes outcome evidence files and sends the notification e-mail;
        /// it answers with JSON Status and Message in every case.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            if (ModelState.IsValid)
            {
                if (model.MasterRequestCode != null)
                {
                    // The empty block is the allowed case: an edit passes only when there is no
                    // approval, MainType is 0 and the posted creator is the current user; every
                    // other case is refused.
                    if (!model.HaveAnyApproval && model.MainType == 0 && model.CreatedBy == CurrentUser.UserCode)
                    { }
                    else
                        return Json(new { Status = false, Message = WFCommonRes.MsgCantEditRequestHaveAction });
                }

                string message = string.Empty;
                List<EmployeeModel> toMailingList = new List<EmployeeModel>();
                // Captured before the API call because MasterRequestCode is overwritten from the
                // response further down, after which an add could no longer be told from an edit.
                bool isAdd = !model.MasterRequestCode.HasValue;
                model.RequestTypeCode = RequestTypeInt;
                WebApiResponse<MasterRequestPostResponseModel> response;
                if (model.MasterRequestCode != null)
                {
                    response = await _apiWFAcademicService.EditCoExtraCurricularActivityRequest(model, model.MasterRequestCode);
                }
                else
                {
                    response = await _apiWFAcademicService.AddCoExtraCurricularActivityRequest(model);
                }

                // On API failure the method returns before any file or e-mail work.
                if (!response.IsSucceded)
                    return Json(new { Status = false, Message = response.Message });

                toMailingList = response.Response.lstMailAddresses;
                // For an add this is the newly assigned code, so evidence files are stored in the
                // new request's folder.
                model.MasterRequestCode = response.Response.MasterRequestCode;

                foreach (var outComeType in model.AcademicCoExtraCurricularActivity.CoExtraCurricularActivitiesOutComeTypes)
                {
                    // On edit, the file named by LastFileName is deleted only when its path stays
                    // inside the request's attachment folder and the file exists.
                    if (!isAdd && !string.IsNullOrEmpty(outComeType.LastFileName))
                    {
                        var destinationPathForLastFile = GetWorkFlowPathAttachment(outComeType.LastFileName, model.MasterRequestCode ?? 0, (RequestType)RequestTypeInt, out _);
                        // Joined with a backslash; a name such as "..\x" resolves outside the
                        // folder and is rejected by IsInsideFolder.
                        string fullPath = destinationPathForLastFile + @"\" + outComeType.LastFileName;
                        if (IsInsideFolder(destinationPathForLastFile, fullPath) && System.IO.File.Exists(fullPath))
                        {
                            System.IO.File.Delete(fullPath);
                        }
                    }
                    if (!string.IsNullOrEmpty(outComeType.OutComeEvidence))
                    {
                        // The helper reports the source file through its out parameter, and
                        // SaveRequestFile stores the evidence under the destination folder.
                        var destinationPath = GetWorkFlowPathAttachment(outComeType.OutComeEvidence, model.MasterRequestCode ?? 0, (RequestType)RequestTypeInt, out string sourceFile);
                        AttachmentHelper.SaveRequestFile(destinationPath, sourceFile, outComeType.OutComeEvidence);
                    }
                }

                // An e-mail is sent only when the request type's SendEmailNotification flag is
                // set; the "Add" template is used for edits as well.
                RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                RequestTypeModel requestTypes = requestTypeRepository.GetById(RequestTypeInt);
                if (requestTypes.SendEmailNotification)
                {
                    EmailTemplateModel emailTemplate = await GetEmailTemplateForRequest(model, Models.Base.EmailTemplateCodes.CoExtraCurricularActivityRequestAdd, toMailingList);
                    SendMailWithEmbeddedImageWFAcademic((RequestType)RequestTypeInt, model.TrackCode, toMailingList, null, null, emailTemplate.Subject, emailTemplate.Body);

                }

                message = Models.Base.Resources.ValidationMessageRes.SaveSuccess;

                // Status is always true here, since a failed response already returned above.
                return Json(new { Status = response.IsSucceded, Message = message });
            }
            else
            {

                // Invalid model state is reported through GetModelError and nothing is sent to the
                // API.
                return Json(new { Status = false, Message = GetModelError() });
            }
        }

        /// <summary>
        /// Loads the template for the given code and fills it from the request, semester, logistic
        /// record, request owner, current user as signatory and the recipients; Razor renders the
        /// body and an optional employee name is appended to the subject.
        /// </summary>
        async Task<EmailTemplateModel> GetEmailTemplateForRequest(ApiMasterRequestsModel model, Models.Base.EmailTemplateCodes emailTemplateCodes, List<EmployeeModel> lstMailAddresses)
        {

            WebApiResponse<AcademicSemesterModel> responseSemester = await _apiWFAcademicService.GetAcademicSemester(model.AcademicCoExtraCurricularActivity.SemesterCode);
            var semester = responseSemester.Response;
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            EmployeeModel employee = empRepository.GetEmpInfoForEmailTemplate(model.EmployeeCode ?? 0);
            EmployeeModel currentEmployee = empRepository.GetEmployeeName(CurrentUser.EmployeeCode ?? 0);

            EmailTemplateRepository emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            // The template is chosen by template code and the owner's level code; a null level
            // becomes 0.
            EmailTemplateModel emailTemplate = emailTemplateRepo.GetEmailTemplate((int)emailTemplateCodes
                , employee.LevelCode ?? 0
                , null);
            string receiverUserNameAr;
            string receiverUserNameEn;
            // Zero or several recipients both get the Arabic and English words for everyone; only
            // a list of exactly one uses that person's names.
            if (lstMailAddresses.Count != 1)
            {

                receiverUserNameAr = "جميعاً";
                receiverUserNameEn = "All";
            }
            else
            {
                receiverUserNameAr = lstMailAddresses[0].Arabic_Name;
                receiverUserNameEn = lstMailAddresses[0].English_Name;
            }
            WebApiResponse<AcademicLogisticModel> responseAcademicLogistic = await _apiWFAcademicService.GetAcademicLogistic(model.AcademicCoExtraCurricularActivity.LogisticCode);

            var academicLogistic = responseAcademicLogistic.Response;
            WebApiResponse<AcademicSemesterModel> response = await _apiWFAcademicService.GetAcademicSemester(model.AcademicCoExtraCurricularActivity.SemesterCode);
            var academicSemester = response.Response;

            CoExtraCurricularActivityRequestFields templateFields = new CoExtraCurricularActivityRequestFields();
            templateFields.LogisticAr = academicLogistic.Arabic_Name;
            templateFields.LogisticEn = academicLogistic.Name;
            templateFields.SemesterAr = academicSemester.Arabic_Name;
            templateFields.SemesterEn = academicSemester.Name;
            templateFields.DirectBudget = model.AcademicCoExtraCurricularActivity.DirectBudget;
            templateFields.StudentsCount = model.AcademicCoExtraCurricularActivity.StudentsCount;
            templateFields.TotalContactHours = model.AcademicCoExtraCurricularActivity.TotalContactHours;

            templateFields.EmployeeName = employee.English_Name;
            templateFields.EmployeeNameAr = employee.Arabic_Name;
            templateFields.DepartmentName = employee.DepartmentName;
            templateFields.DepartmentNameAr = employee.DepartmentNameAr;
            templateFields.SectionName = employee.SectionName;
            templateFields.SectionNameAr = employee.SectionNameAr;
            // A null RequestDate becomes default(DateTime), which formats as "0001-01-01".
            templateFields.RequestDate = model.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            templateFields.PositionName = employee.PositionName;
            templateFields.PositionNameAr = employee.PositionNameAr;
            templateFields.EmployeeCode = employee.EmployeeCode.ToString();
            // The null-conditional leaves the signatory names null when no employee record is
            // found for the current user.
            templateFields.SignatoryName = currentEmployee?.English_Name;
            templateFields.SignatoryNameAr = currentEmployee?.Arabic_Name;
            templateFields.ReceiverUserNameAr = receiverUserNameAr;
            templateFields.ReceiverUserNameEn = receiverUserNameEn;
            // Body placeholders are filled from templateFields, so the template's field names must
            // match this class's properties.
            emailTemplate.Body = ExtentionMethods.RazorParse(emailTemplate.Body, templateFields);

            // Only the two employee-name codes add text; any other code leaves appendedText empty,
            // so the subject just gains a trailing space.
            if (emailTemplate.SubjectAppendCode != null)
            {
                var appendedText = string.Empty;
                switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode)
                {
                    case SubjectAppendItems.EmployeeNameAr:
                        appendedText = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEn:
                        appendedText = employee.English_Name;
                        break;
                }

                emailTemplate.Subject += " " + appendedText;
            }
            return emailTemplate;
        }

        /// <summary>
        /// Deletes a request after a permission check and an ownership check made against the
        /// stored record rather than the posted data.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            // The fixed permission code is checked before any API call.
            if (!CheckAuthorization(3584))
                return View(UnAuthorized);

            bool status;
            string message;

            try
            {

                WebApiResponse<ApiMasterRequestsModel> getrequestByIdresponse = await _apiWFAcademicService.GetCoExtraCurricularActivityRequest(id);
                var request = getrequestByIdresponse.Response;

                // Deletion is refused once any approval exists or when someone other than the
                // creator asks.
                if (request.HaveAnyApproval || request.CreatedBy != CurrentUser.UserCode)
                    return Json(new { Status = false, Message = WFCommonRes.MsgCantDeleteRequestHaveAction });

                var response = await _apiWFAcademicService.RemoveCoExtraCurricularActivityRequest(id);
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
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete CoExtraCurricularActivity Request Error");
            }

            return Json(new { Status = status, Message = message });
        }

        /// <summary>
        /// Cancels a request through the API and e-mails the recipients it returns, using the
        /// cancel template.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            bool status = false;
            string message = string.Empty;
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            try
            {

                List<EmployeeModel> toMailingList = new List<EmployeeModel>();

                // The stored request is loaded first because its activity and track data are
                // needed for the e-mail after cancelling.
                WebApiResponse<ApiMasterRequestsModel> getrequestByIdresponse = await _apiWFAcademicService.GetCoExtraCurricularActivityWithOutSigById(id);
                ApiMasterRequestsModel model = getrequestByIdresponse.Response;
                ApiMasterRequestsModel CoExtraCurricularActivityRequest = new ApiMasterRequestsModel();
                // The cancel model holds only the request id, user and Gregorian and Hijri client
                // dates set by the factory.
                CoExtraCurricularActivityRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime, 0));


                var cancelResponse = await _apiWFAcademicService.CancelRequest(CoExtraCurricularActivityRequest);
                toMailingList = cancelResponse.Response;
                // When cancelling fails without an exception, status stays false with an empty
                // message and no e-mail is sent.
                if (cancelResponse.IsSucceded)
                {
                    EmailTemplateModel emailTemplate = await GetEmailTemplateForRequest(model, Models.Base.EmailTemplateCodes.CoExtraCurricularActivityRequestCancel, toMailingList);
                    SendMailWithEmbeddedImageWFAcademic((RequestType)RequestTypeInt, model.TrackCode, toMailingList, null, null, emailTemplate.Subject, emailTemplate.Body);
                    message = WFCommonRes.RequestCancelSaveSuccess;
                    status = true;
                }


            }
            catch (Exception ex)
            {
                status = false;
                message = Models.Base.Resources.ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Cancel Co-Extra Curricular Activity Request Error");
            }

            return Json(new { Status = status, Message = message });
        }

        /// <summary>
        /// Shows the signature records of a request in a shared partial view.
        /// </summary>
        public async Task<ActionResult> RequestSignaturesStatus(int id)
        {
            WebApiResponse<List<ApiMasterRequestsSignatureModel>> response = await _apiWFAcademicService.GetMasterRequestsSignatures(id);
            var requestSignatures = response.Response;

            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }
        /// <summary>
        /// Loads a request for display; a child request takes its activity from the parent and the
        /// parent link is then cleared, so the view gets one flattened object.
        /// </summary>
        public async Task<ActionResult> Details(int id)
        {
            WebApiResponse<ApiMasterRequestsModel> response = await _apiWFAcademicService.GetCoExtraCurricularActivityRequestDetails(id);
            var model = response.Response;
            if (model != null && model.MainType > 0)
            {
                model.AcademicCoExtraCurricularActivity = model.ParentRequestNavigation.AcademicCoExtraCurricularActivity;
                model.ParentRequestNavigation = null;
            }
            return PartialView(model);
        }

        /// <summary>
        /// Streams an attachment inline from the request's folder: the branch workflow folder, then
        /// the three-digit request type, then the code padded to seven digits (code "42" gives
        /// "0000042").
        /// </summary>
        public ActionResult ShowRequstFile(string filePath, string code)
        {
            var _code = Convert.ToInt32(code);
            try
            {
                var path = System.IO.Path.Combine(Server.MapPath(string.Format("{0}/{1:000}//", CommonHelper.SelectedBranch.WorkFlowFolder, RequestTypeInt)), _code.ToString("0000000"));
                string fullPath = System.IO.Path.Combine(path, filePath);
                // A file name that resolves outside the request folder yields empty content
                // instead of a file.
                if (!IsInsideFolder(path, fullPath))
                    return Content(string.Empty);
                Response.AppendHeader("content-disposition", "inline; filename=" + filePath);
                // The MIME type is inferred from the file name's extension.
                return new FileContentResult(System.IO.File.ReadAllBytes(fullPath), System.Web.MimeMapping.GetMimeMapping(filePath));
            }
            catch (Exception ex)
            {
                // Read errors such as a missing file are logged, and the method then falls through
                // to empty content.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Show  Request File Error");

            }
            return Content(string.Empty);
        }

        /// <summary>
        /// Resolves both paths to absolute form, collapsing "..", and checks that the file path
        /// starts with the folder plus one separator, ignoring case.
        /// </summary>
        private static bool IsInsideFolder(string folder, string fullPath)
        {
            try
            {
                // The trailing separator stops a sibling from matching: folder "C:\a\12" does not
                // contain "C:\a\123\x".
                string basePath = System.IO.Path.GetFullPath(folder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
                return System.IO.Path.GetFullPath(fullPath).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Paths that GetFullPath cannot resolve, such as ones with invalid characters,
                // count as outside.
                return false;
            }
        }

        /// <summary>
        /// Lists all outcome types, and for an existing request marks which ones it uses along with
        /// their evidence file and activity code.
        /// </summary>
        public async Task<ActionResult> OutcomeTypeCoExtraCA_Read([DataSourceRequest] DataSourceRequest request, int? masterRequestCode)
        {
            WebApiResponse<IList<AcademicOutcomeTypeModel>> responseAcademicOutcomeType = await _apiWFAcademicService.GetAcademicOutcomeType();
            IList<AcademicOutcomeTypeModel> academicOutcomeTypes = responseAcademicOutcomeType.Response;
            // A null masterRequestCode compares false here, so new requests get the plain list.
            if (masterRequestCode > 0)
            {
                WebApiResponse<ApiMasterRequestsModel> responseCoExtraCurricularActivity = await _apiWFAcademicService.GetCoExtraCurricularActivityRequest(masterRequestCode ?? 0);
                var coExtraCurricularActivity = responseCoExtraCurricularActivity.Response;

                if (coExtraCurricularActivity != null && coExtraCurricularActivity.MainType > 0)
                {
                    coExtraCurricularActivity.AcademicCoExtraCurricularActivity = coExtraCurricularActivity.ParentRequestNavigation.AcademicCoExtraCurricularActivity;
                    coExtraCurricularActivity.ParentRequestNavigation = null;
                }
                foreach (AcademicOutcomeTypeModel outcomeType in academicOutcomeTypes)
                {

                    // Absent types get IsSelected false, a null FileName and a default activity
                    // code from FirstOrDefault.
                    outcomeType.IsSelected = coExtraCurricularActivity.AcademicCoExtraCurricularActivity.CoExtraCurricularActivitiesOutComeTypes.Any(p => p.OutComeTypeCode == outcomeType.OutcomeTypeCode);
                    outcomeType.FileName = coExtraCurricularActivity.AcademicCoExtraCurricularActivity.CoExtraCurricularActivitiesOutComeTypes.Where(p => p.OutComeTypeCode == outcomeType.OutcomeTypeCode).Select(p => p.OutComeEvidence).FirstOrDefault();
                    outcomeType.CoExtraCurricularActivityCode = coExtraCurricularActivity.AcademicCoExtraCurricularActivity.CoExtraCurricularActivitiesOutComeTypes.Where(p => p.OutComeTypeCode == outcomeType.OutcomeTypeCode).Select(p => p.CoExtraCurricularActivityCode).FirstOrDefault();

                }

                return Json(academicOutcomeTypes.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);

            }
            return Json(academicOutcomeTypes.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
