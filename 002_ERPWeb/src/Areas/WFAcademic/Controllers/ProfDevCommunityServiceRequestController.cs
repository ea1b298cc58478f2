/*
 * Serves the screens for the AcademicProfessionalDevCommunityService workflow request: grid
 * listing, add/edit form, save, delete, cancel, signature status and details. Request data is read
 * and written through the injected academic workflow API service. Employee track, request-type
 * settings, employee details and email templates come from repositories built with the
 * controller's connection string and current language. Saving runs in a fixed order: the API call
 * first, then syncing attachment files on disk, then an optional notification email to the
 * recipients the API returns. For requests whose MainType is above zero, the list and details
 * actions copy the service details from the parent request before handing the model to the view.
 */
using ERPWeb.Helper;
using ERPWeb.Helper;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BLL.Base;
using BLL.Common;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using Kendo.Mvc.UI;

using SST.Integration.Dto;

using Models.Base.Resources;

using Models.Base;
using Models.Common;
using Models.WorkFlow;
using Models.Personal;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.AcademicDto;
using System.Web.Mvc;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    using Models = global::Models;
    public class ProfDevCommunityServiceRequestController : WorkFlowBaseController
    {
        #region Constants
        /// <summary>
        /// The same request type is kept both as the enum and as its int value; the int form feeds
        /// search models, repositories and the attachment folder path.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.AcademicProfessionalDevCommunityService;
        private const int RequestTypeInt = (int)RequestType.AcademicProfessionalDevCommunityService;
        #endregion Constants

        #region Fields
        /// <summary>
        /// Gives access to the API endpoints for this request type and its lookups; it is set once
        /// in the constructor.
        /// </summary>
        private readonly IApiWFAcademicService _apiWFAcademicService;
        #endregion Fields

        #region Constructor
        public ProfDevCommunityServiceRequestController(IApiWFAcademicService apiWFAcademicService)
        {
            this._apiWFAcademicService = apiWFAcademicService;
        }
        #endregion Constructor

        #region Actions
        /// <summary>
        /// Returns the page shell only; the grid fills itself through
        /// ProfDevCommunityServiceRequest_Read.
        /// </summary>
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> ProfDevCommunityServiceRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // Whatever the client sends, the search is limited to the current user and this
            // request type; a missing MainType defaults to 0.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchMainType = searchModel.SrchMainType ?? 0;
            searchModel.SrchRequestType = RequestTypeInt;
            // Converts Kendo's page, sort and filter state into the paging request the API
            // expects.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await this._apiWFAcademicService.GetSearchProfDevCommunityServiceRequest(searchModel);

            var result = response.Response;
            // Rows with MainType above zero carry no service details of their own, so the parent
            // request's details are copied onto them for the grid columns.
            if (result != null && result.Items != null && result.Items.Any(p => p.MainType > 0))
            {
                result.Items.Where(p => p.MainType > 0)
                    .ToList()
                    .ForEach(p => p.AcademicProfessionalDevelopmentCommunityService = p.ParentRequestNavigation.AcademicProfessionalDevelopmentCommunityService);
            }
            // AllowGet lets the grid read this JSON through a GET request.
            return Json(this.ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Save record
        /// </summary>
        /// <param name="id">id</param>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // Converts UTC to the client's local time, which is used for both the Gregorian and
            // the Hijri audit stamps.
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);

            ApiMasterRequestsModel model;
            // With an id, the stored request is loaded and stamped with the current user as
            // editor; without one, a new request is built for the current user.
            if (id.HasValue)
            {
                var response = await this._apiWFAcademicService.GetProfDevCommunityService(id.Value);
                model = response.Response;
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentLanguage);
            }
            else
            {
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));
                model.RequestTypeCode = RequestTypeInt;

                // A track is looked up only when the user is linked to an employee; a null TrackId
                // becomes 0.
                if (CurrentUser.EmployeeCode.HasValue)
                {
                    var repoTrack = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
                    var employeeTrack = repoTrack.GetEmployeeTrack(CurrentUser.EmployeeCode.Value, RequestTypeInt);
                    model.TrackName = employeeTrack.TrackName;
                    model.TrackCode = employeeTrack.TrackId.GetValueOrDefault();
                }
            }

            // Set again after both branches so the form always posts back this request type, even
            // when editing.
            model.RequestTypeCode = RequestTypeInt;

            return PartialView(model);
        }

        /// <summary>
        /// save Request
        /// </summary>
        /// <param name="model"></param>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            if (!ModelState.IsValid)
                return Json(new { success = false, userMessage = GetModelError() });

            // Editing needs all of these: the request exists, has no approvals, has MainType 0,
            // and was created by the current user. If another user created it, or any approval
            // exists, the edit is refused.
            if (model.MasterRequestCode.HasValue)
            {
                var storedResponse = await this._apiWFAcademicService.GetProfDevCommunityService(model.MasterRequestCode.Value);
                var storedRequest = storedResponse.Response;
                if ((storedRequest == null) || ((storedRequest.HaveAnyApproval) || (storedRequest.MainType != 0)) || (storedRequest.CreatedBy != CurrentUser.UserCode))
                {
                    return Json(new { success = false, userMessage = Models.WorkFlow.Resources.WFCommonRes.MsgCantEditRequestHaveAction });
                }
            }

            var message = string.Empty;
            var toMailingList = new List<EmployeeModel>();
            var isAdd = model.MasterRequestCode == null;

            model.RequestTypeCode = RequestTypeInt;
            WebApiResponse<MasterRequestPostResponseModel> response;
            // MasterRequestCode decides the call: with a value it edits, and when null it creates
            // a new request.
            if (model.MasterRequestCode.HasValue)
            {
                response = await this._apiWFAcademicService.EditProfDevCommunityService(model, model.MasterRequestCode);
            }
            else
            {
                response = await this._apiWFAcademicService.SaveProfDevCommunityService(model);
            }
            if (!response.IsSucceded)
                return Json(new { success = false, userMessage = response.Message });

            // The API returns the people to notify, and this list later drives the email.
            toMailingList = response.Response.lstMailAddresses;

            // After a create, this is the newly assigned code, which the attachment folder path
            // below needs.
            model.MasterRequestCode = response.Response.MasterRequestCode;

            // Attachment sync runs only when the posted list has files. Each listed file is copied
            // into the request folder, then any file in that folder that is not listed is deleted.
            // An empty list leaves the existing files untouched.
            if (model.WfMasterRequestsFiles?.Any() == true)
            {
                foreach (var file in model.WfMasterRequestsFiles)
                {
                    var destinationPath = GetWorkFlowPathAttachment(file.FileName, model.MasterRequestCode.Value, (RequestType)RequestTypeInt, out string sourceFile);
                    AttachmentHelper.SaveRequestFile(destinationPath, sourceFile, file.FileName);
                }
                // The folder is the branch's workflow folder, then the type padded to three
                // digits, then the code padded to seven. For example, type 5 and code 42 give
                // ".../005/0000042".
                var destinationFolderPath = Server.MapPath(string.Format("{0}/{1:000}/", CommonHelper.SelectedBranch.WorkFlowFolder, RequestTypeInt) + model.MasterRequestCode.Value.ToString("0000000"));
                var uplodedFiles = new DirectoryInfo(destinationFolderPath).GetFiles();
                foreach (var file in uplodedFiles)
                {
                    // File names are compared exactly, so a file that differs only in letter case
                    // counts as not listed and is deleted.
                    bool isNewFile = model.WfMasterRequestsFiles.Where(p => p.FileName == file.Name).Any();
                    if (!isNewFile)
                    {
                        file.Delete();
                    }
                }
            }

            var requestTypeRepo = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestTypes = requestTypeRepo.GetById(RequestTypeInt);
            // Email goes out only when the request type is flagged for notifications; otherwise
            // the save still succeeds silently.
            if (requestTypes.SendEmailNotification)
            {
                EmailTemplateModel emailTemplate = await GetEmailTemplateForRequest(model, EmailTemplateCodes.general_request_sendemail, toMailingList);
                SendMailWithEmbeddedImageWFAcademic(RequestTypeEnum, model.TrackCode, toMailingList, null, null, emailTemplate.Subject, emailTemplate.Body);
            }

            message = ValidationMessageRes.SaveSuccess;
            return Json(new { success = response.IsSucceded, userMessage = message });
        }

        /// <summary>
        /// Builds the notification email for a request. It picks the template by code and by the
        /// request employee's level, fills a field object from the request, the employee and
        /// lookups, renders the body with it, and may append a name to the subject. Save and Cancel
        /// both use it with different template codes.
        /// </summary>
        private async Task<EmailTemplateModel> GetEmailTemplateForRequest(ApiMasterRequestsModel model, EmailTemplateCodes emailTemplateCodes, List<EmployeeModel> lstMailAddresses)
        {
            var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var employee = empRepository.GetEmpInfoForEmailTemplate(model.EmployeeCode.GetValueOrDefault());
            // The signatory is the logged-in user's employee, which may differ from the employee
            // the request belongs to.
            var currentEmployee = empRepository.GetEmployeeName(CurrentUser.EmployeeCode.GetValueOrDefault());

            EmailTemplateRepository emailTemplateRepo;
            emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);

            EmailTemplateModel emailTemplate = emailTemplateRepo.GetEmailTemplate((int)emailTemplateCodes, employee.LevelCode.GetValueOrDefault(), null);

            // One recipient is greeted by name; any other count, including zero, gets the group
            // wording.
            var receiverUserNameAr = lstMailAddresses.Count != 1 ? "جميعاً" : lstMailAddresses[0].Arabic_Name;
            var receiverUserNameEn = lstMailAddresses.Count != 1 ? "All" : lstMailAddresses[0].English_Name;

            ProfDevCommunityServiceFields templateFields = new ProfDevCommunityServiceFields();
            // The service type name is fetched from the API only when a code is set; otherwise
            // both language versions stay empty.
            if (model.AcademicProfessionalDevelopmentCommunityService.ServiceTypeCode.HasValue)
            {
                var responseSeriveType = await _apiWFAcademicService.GetAcademicProfDevCommServiceType(model.AcademicProfessionalDevelopmentCommunityService.ServiceTypeCode);
                var serviceType = responseSeriveType.Response;
                templateFields.ServiceTypeAr = serviceType.Arabic_Name;
                templateFields.ServiceTypeEn = serviceType.Name;
            }
            else
            {
                templateFields.ServiceTypeAr = string.Empty;
                templateFields.ServiceTypeEn = string.Empty;
            }

            // The partner name is resolved the same way, with empty strings when no partner is
            // chosen.
            if (model.AcademicProfessionalDevelopmentCommunityService.PartnerCode.HasValue)
            {
                var responsePartner = await _apiWFAcademicService.GetAcademicPartener(model.AcademicProfessionalDevelopmentCommunityService.PartnerCode);
                var partner = responsePartner.Response;
                templateFields.PartnerAr = partner.Arabic_Name;
                templateFields.PartnerEn = partner.Name;
            }
            else
            {
                templateFields.PartnerAr = string.Empty;
                templateFields.PartnerEn = string.Empty;
            }

            templateFields.TotalBudget = model.AcademicProfessionalDevelopmentCommunityService.TotalBudget;

            templateFields.EmployeeName = employee.English_Name;
            templateFields.EmployeeNameAr = employee.Arabic_Name;
            templateFields.DepartmentName = employee.DepartmentName;
            templateFields.DepartmentNameAr = employee.DepartmentNameAr;
            templateFields.SectionName = employee.SectionName;
            templateFields.SectionNameAr = employee.SectionNameAr;
            // A missing request date becomes DateTime's default and renders as "0001-01-01".
            templateFields.RequestDate = model.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            templateFields.PositionName = employee.PositionName;
            templateFields.PositionNameAr = employee.PositionNameAr;
            templateFields.EmployeeCode = employee.EmployeeCode.ToString();
            // Null-conditional, so a user with no matching employee leaves the signatory blank
            // instead of failing.
            templateFields.SignatoryName = currentEmployee?.English_Name;
            templateFields.SignatoryNameAr = currentEmployee?.Arabic_Name;
            templateFields.ReceiverUserNameAr = receiverUserNameAr;
            templateFields.ReceiverUserNameEn = receiverUserNameEn;

            // The template body is Razor markup rendered against templateFields, so field names in
            // the template must match these property names.
            emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);

            // When the template asks for it, the employee's Arabic or English name is appended.
            // Any other code appends an empty string, but the subject still gains a trailing
            // space.
            if (emailTemplate.SubjectAppendCode.HasValue)
            {
                string appendedText = string.Empty;
                switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.EmployeeNameAr:
                        appendedText = employee.Arabic_Name;
                        break;

                    case SubjectAppendItems.EmployeeNameEn:
                        appendedText = employee.English_Name;
                        break;
                }
                emailTemplate.Subject = emailTemplate.Subject + " " + appendedText;
            }

            return emailTemplate;
        }

        /// <summary>
        /// Deletes a request when it has no approvals and the current user created it. Exceptions
        /// are logged and reported as a general error.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(Int32 id)
        {
            Boolean status;
            String message;
            try
            {
                var getrequestByIdresponse = await this._apiWFAcademicService.GetProfDevCommunityService(id);
                var request = getrequestByIdresponse.Response;

                // Unlike the edit check, this does not look at MainType.
                if ((request.HaveAnyApproval) || (request.CreatedBy != CurrentUser.UserCode))
                    return Json(new { success = false, userMessage = Models.WorkFlow.Resources.WFCommonRes.MsgCantDeleteRequestHaveAction });

                // The success message is set only when the API confirms the removal; otherwise the
                // user gets the delete-failed message.
                var response = await this._apiWFAcademicService.RemoveProfDevCommunityServiceRequest(id);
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
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Scientific Activity Request Error");
            }
            return Json(new { success = status, userMessage = message });
        }

        /// <summary>
        /// Cancels a request on behalf of a user who holds the cancel privilege, then emails the
        /// recipients the API returns. It reports success only when the cancel call succeeds.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(Int32 id)
        {
            // Without the privilege, the UnAuthorized view is returned instead of JSON.
            if (!(CheckAuthorization((int)AcademicPrivileges.ProfDevCommunityServiceRequestCancel)))
                return View(UnAuthorized);

            var status = false;
            var message = string.Empty;
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            try
            {
                List<EmployeeModel> toMailingList = new List<EmployeeModel>();

                Models.WorkFlow.ApiDto.ApiMasterRequestsModel model;
                // The request is loaded before cancelling because its fields are needed for the
                // email template afterwards.
                var getrequestByIdresponse = await this._apiWFAcademicService.GetProfDevCommunityServiceWithOutSigById(id);
                model = getrequestByIdresponse.Response;

                var ProfDevCommunityServiceRequest = new ApiMasterRequestsModel();
                // The cancel call takes a fresh model that carries only the id, the cancelling
                // user and the client-time stamps.
                ProfDevCommunityServiceRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));

                var cancelResponse = await this._apiWFAcademicService.CancelRequest(ProfDevCommunityServiceRequest);
                toMailingList = cancelResponse.Response;

                // On an unsuccessful cancel, status stays false and the message stays empty.
                if (cancelResponse.IsSucceded)
                {
                    EmailTemplateModel emailTemplate = await GetEmailTemplateForRequest(model, EmailTemplateCodes.cancelPublicServiceRequest, toMailingList);
                    SendMailWithEmbeddedImageWFAcademic(RequestType.AcademicProfessionalDevCommunityService, model.TrackCode, toMailingList, null, null, emailTemplate.Subject, emailTemplate.Body);
                    message = Models.WorkFlow.Resources.WFCommonRes.RequestCancelSaveSuccess;
                    status = true;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Cancel Scientific Activity Request Error");
            }
            return Json(new { success = status, userMessage = message });
        }

        /// <summary>
        /// Returns the signature list for a request as a partial view, with no ownership check.
        /// </summary>
        public async Task<ActionResult> RequestSignaturesStatus(int id)
        {
            var response = await this._apiWFAcademicService.GetMasterRequestsSignatures(id);
            var requestSignatures = response.Response;
            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }

        /// <summary>
        /// Loads a request for read-only display, flattening requests with MainType above zero onto
        /// their parent's service details.
        /// </summary>
        public async Task<ActionResult> Details(int id)
        {
            var response = await _apiWFAcademicService.GetProfDevCommunityServiceRequestDetails(id);
            var model = response.Response;

            if (model != null && model.MainType > 0)
            {
                model.AcademicProfessionalDevelopmentCommunityService = model.ParentRequestNavigation.AcademicProfessionalDevelopmentCommunityService;
                // The parent link is cleared after copying so the view receives a flat model.
                model.ParentRequestNavigation = null;
            }
            return PartialView(model);
        }
        #endregion Actions
    }
}
