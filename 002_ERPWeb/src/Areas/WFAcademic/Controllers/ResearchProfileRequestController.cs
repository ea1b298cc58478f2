/*
 * Runs the research profile request workflow: listing the current user's requests, preparing the
 * add/edit form, saving, deleting, cancelling, and showing signatures and details. Request data is
 * read and written through the injected academic API service. Request type settings, employee
 * track, employee data and email templates are read through repositories created per call from
 * ConnectionString and CurrentLanguage. Save and Cancel both treat the employee list returned by
 * the service as mail recipients, build the message with GetEmailTemplateForRequest, and send it
 * through SendMailWithEmbeddedImageWFAcademic. Editing and deleting are refused once a request has
 * approvals or when the current user did not create it, and child requests (MainType above 0) show
 * their parent request's research profile.
 */
using BLL.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Personal;
using Models.Common;
using Models.WorkFlow;
using Models.WorkFlow.AcademicResources;
using System;
using SSTArchitectureBase.Classes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using BLL.Base;
using BLL.Common;
using SST.Integration.Dto;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.AcademicDto;
using PagingRequest = SSTArchitectureBase.Paging.PagingRequest;
using BLL.Personal;
using ERPWeb.Helper;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    using Models = global::Models;
    /// <summary>
    /// ResearchProfileRequest Controller
    /// </summary>
    public class ResearchProfileRequestController : WorkFlowBaseController
    {

        #region Constructors
        /// <summary>
        /// Both constants name the same request type. The enum form is used for mail sending, and
        /// the int form is used in service models, searches and repository lookups.
        /// </summary>
        private const Models.Base.RequestType RequestTypeEnum = Models.Base.RequestType.ResearchProfileRequest;
        private const int RequestTypeInt = (int)RequestType.ResearchProfileRequest;

        /// <summary>
        /// Holds the API service that every read and write of research profile requests goes
        /// through; it is set once by the constructor.
        /// </summary>
        private readonly IApiWFAcademicService _apiWFAcademicService;
        public ResearchProfileRequestController(IApiWFAcademicService apiWFAcademicService)
        {
            _apiWFAcademicService = apiWFAcademicService;

        }

        #endregion

        ///
        /// GET: /ResearchProfileRequest/
        ///
        #region Public Actions

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> ResearchProfileRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The user, request type and paging are always overwritten on the server, whatever the
            // client posted, so the grid lists only this user's research profile requests. A
            // missing main type defaults to 0.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchMainType = searchModel.SrchMainType ?? 0;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWFAcademicService.GetSearchResearchProfileRequest(searchModel);
            var result = response.Response;
            // Child items (MainType above 0) take their research profile from
            // ParentRequestNavigation, so each grid row shows the parent's profile data. The null
            // checks skip this step when the service returned no page or no items.
            if (result != null && result.Items != null && result.Items.Any(p => p.MainType > 0))
            {
                result.Items.Where(p => p.MainType > 0).ToList().ForEach(p =>
                    p.AcademicResearchProfile = p.ParentRequestNavigation.AcademicResearchProfile
                );
            }

            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// GET:/ResearchProfileRequest/Save
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // The client-local time is derived from UTC, and it and its Hijri conversion become
            // the request's date stamps.
            DateTime RequestClientDateTime = GetClientDateTime(DateTime.UtcNow);
            ApiMasterRequestsModel model;
            // With an id, the stored request is loaded and stamped by SetFactoryBeforeEdit with
            // the user, client date, Hijri date and language before it is shown.
            if (id != null)
            {
                var response = await _apiWFAcademicService.GetResearchProfile(id.GetValueOrDefault());
                model = response.Response;
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, RequestClientDateTime, RequestClientDateTime.ConvertDateToHijri(), CurrentLanguage);
            }
            else
            {
                // A new request is built by the factory for the current user and employee, then
                // tagged with this request type.
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode, RequestClientDateTime, RequestClientDateTime.ConvertDateToHijri());
                model.RequestTypeCode = RequestTypeInt;

                // A user without an employee code gets the bare new form at once, skipping the
                // track lookup and the publication statistics below.
                if (CurrentUser.EmployeeCode == null)
                    return PartialView(model);

                // The employee's track for this request type is copied onto the model and later
                // used as TrackCode when mail is sent.
                var employeeTrack = new EmployeeTrackRepository(ConnectionString, CurrentLanguage).GetEmployeeTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), RequestTypeInt);
                model.TrackName = employeeTrack.TrackName;
                model.TrackCode = employeeTrack.TrackId.GetValueOrDefault();
            }


            // Publication statistics for the current employee are loaded on both paths. The three
            // totals on the profile are overwritten, so an edited request shows current totals
            // rather than the stored ones.
            var statisticsResponse = await _apiWFAcademicService.GetPublicationsStatistics(CurrentUser.EmployeeCode.GetValueOrDefault());
            var academicResearchProfileModel = statisticsResponse.Response;
            // A new request has no profile object yet, so one is created before the totals are
            // copied into it.
            if (!id.HasValue)
            {
                model.AcademicResearchProfile = new AcademicResearchProfileModel();

            }
            model.AcademicResearchProfile.TotalNoOfPublishedJournals = academicResearchProfileModel.TotalNoOfPublishedJournals;
            model.AcademicResearchProfile.TotalNoOfPublishedConferences = academicResearchProfileModel.TotalNoOfPublishedConferences;
            model.AcademicResearchProfile.TotalImpactTactors = academicResearchProfileModel.TotalImpactTactors;
            model.RequestTypeCode = RequestTypeInt;

            return PartialView(model);
        }

        /// <summary>
        /// POST:/ResearchProfileRequest/Save
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            if (!ModelState.IsValid)
            {
                return Json(new { status = false, message = GetModelError() });
            }


            // When editing, the checks use the stored copy, not the posted values. Editing is
            // refused if the request is missing, has any approval, is a child request (MainType
            // not 0), or was created by someone else.
            if (model.MasterRequestCode != null)
            {
                var storedRequestResponse = await _apiWFAcademicService.GetResearchProfile(model.MasterRequestCode.GetValueOrDefault());
                var storedRequest = storedRequestResponse.Response;
                if (storedRequest == null || storedRequest.HaveAnyApproval == true || storedRequest.MainType != 0 ||
                    storedRequest.CreatedBy != CurrentUser.UserCode)
                    return Json(new
                    {
                        status = false,
                        message = Models.WorkFlow.Resources.WFCommonRes.MsgCantEditRequestHaveAction
                    });
            }

            string message = string.Empty;
            List<EmployeeModel> toMailingList = new List<EmployeeModel>();
            bool isAdd = model.MasterRequestCode == null;
            // The request type is forced to this controller's type before the model is sent,
            // whatever the form posted.
            model.RequestTypeCode = RequestTypeInt;
            WebApiResponse<List<EmployeeModel>> success;
            // Edit and add both return, as Response, the employees who should be notified.
            if (model.MasterRequestCode != null)
                success = await _apiWFAcademicService.EditResearchProfile(model, model.MasterRequestCode);
            else
                success = await _apiWFAcademicService.SaveResearchProfile(model);
            // On failure the service's message is returned as is, and no email is sent.
            if (!success.IsSucceded)
                return Json(new { status = false, message = success.Message });
            toMailingList = success.Response;
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            // The request type settings are read on every save. SendEmailNotification decides
            // whether any mail goes out.
            RequestTypeModel requestTypes = requestTypeRepository.GetById(RequestTypeInt);

            if (requestTypes.SendEmailNotification)
            {
                // The new-request template is used for both adds and edits.
                EmailTemplateModel emailTemplate = await GetEmailTemplateForRequest(model, EmailTemplateCodes.ResearchProfileRequestNewRequestSent, toMailingList);

                SendMailWithEmbeddedImageWFAcademic(RequestType.ResearchProfileRequest, model.TrackCode, toMailingList, null, null, emailTemplate.Subject, emailTemplate.Body);
            }
            message = Models.Base.Resources.ValidationMessageRes.SaveSuccess;
            return Json(new { status = success.IsSucceded, message = message });
        }

        /// <summary>
        /// Builds the notification mail for a request. The template is chosen by template code and
        /// by the level code of the request's employee. Its body is rendered with RazorParse over
        /// an AcademicResearchProfileFields object, and the subject may gain the employee's name.
        /// The template object is returned with Body and Subject replaced.
        /// </summary>
        private async Task<EmailTemplateModel> GetEmailTemplateForRequest(ApiMasterRequestsModel model, EmailTemplateCodes emailTemplateCodes, List<EmployeeModel> lstMailAddresses)
        {
            var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var employee = empRepository.GetEmpInfoForEmailTemplate(model.EmployeeCode.GetValueOrDefault());
            var currentEmployee = empRepository.GetEmployeeName(CurrentUser.EmployeeCode.GetValueOrDefault());

            var emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var emailTemplate = emailTemplateRepo.GetEmailTemplate((int)emailTemplateCodes, employee.LevelCode.GetValueOrDefault());
            string receiverUserNameAr, receiverUserNameEn;
            // The receiver name depends on the number of recipients. None gives empty strings.
            // More than one gives a fixed Arabic word together with "All"; for example, three
            // recipients give "All". Exactly one gives that employee's own Arabic and English
            // names.
            if (lstMailAddresses == null || lstMailAddresses.Count == 0)
            {
                receiverUserNameAr = string.Empty;
                receiverUserNameEn = string.Empty;
            }
            else if (lstMailAddresses.Count > 1)
            {
                receiverUserNameAr = "جميعاً";
                receiverUserNameEn = "All";
            }
            else
            {
                receiverUserNameAr = lstMailAddresses[0].Arabic_Name;
                receiverUserNameEn = lstMailAddresses[0].English_Name;
            }

            var templateFields = new AcademicResearchProfileFields();

            // The profile type is looked up only for a positive code; otherwise both type name
            // fields are left empty.
            if (model.AcademicResearchProfile.ResearchProfileTypeCode > 0)
            {
                var response = await _apiWFAcademicService.GetAcademicResearchProfileType(model.AcademicResearchProfile.ResearchProfileTypeCode);
                var academicResearchProfileType = response.Response;
                templateFields.ResearchProfileTypeName = academicResearchProfileType.Name;
                templateFields.ResearchProfileTypeNameAr = academicResearchProfileType.Arabic_Name;
            }
            else
            {
                templateFields.ResearchProfileTypeName = string.Empty;
                templateFields.ResearchProfileTypeNameAr = string.Empty;
            }
            templateFields.EmployeeName = employee.English_Name;
            templateFields.EmployeeNameAr = employee.Arabic_Name;
            templateFields.DepartmentName = employee.DepartmentName;
            templateFields.DepartmentNameAr = employee.DepartmentNameAr;
            templateFields.SectionName = employee.SectionName;
            templateFields.SectionNameAr = employee.SectionNameAr;
            // The request date is formatted as yyyy-MM-dd. A null date falls back to
            // default(DateTime), which gives "0001-01-01".
            templateFields.RequestDate = model.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            templateFields.PositionName = employee.PositionName;
            templateFields.PositionNameAr = employee.PositionNameAr;
            templateFields.EmployeeCode = employee.EmployeeCode.ToString();
            // The signatory is the current user's employee. The null-conditional access leaves
            // both signatory fields null when no name record is found.
            templateFields.SignatoryName = currentEmployee?.English_Name;
            templateFields.SignatoryNameAr = currentEmployee?.Arabic_Name;
            templateFields.ReceiverUserNameAr = receiverUserNameAr;
            templateFields.ReceiverUserNameEn = receiverUserNameEn;

            //Generate Email body 
            emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);

            // SubjectAppendCode chooses which employee name goes after the subject, separated by a
            // space. For example, EmployeeNameEn turns "Subject" into "Subject <English name>".
            // Any other code appends empty text, which leaves only a trailing space.
            if (emailTemplate.SubjectAppendCode != null)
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
                emailTemplate.Subject = $"{emailTemplate.Subject} {appendedText}";
            }

            return emailTemplate;
        }

        /// <summary>
        /// POST:/ResearchProfileRequest/Delete
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            // This is checked against a fixed authorization code. Failure returns the UnAuthorized
            // view, not a JSON object.
            if (!CheckAuthorization(3584))
                return View(UnAuthorized);

            bool status;
            string message;

            try
            {
                var getrequestByIdresponse = await _apiWFAcademicService.GetResearchProfile(id);
                var request = getrequestByIdresponse.Response;

                // The request is re-read from the service. Deletion is refused if it has any
                // approval or was created by another user.
                if (request.HaveAnyApproval == true || request.CreatedBy != CurrentUser.UserCode)
                    return Json(new
                    {
                        status = false,
                        message = Models.WorkFlow.Resources.WFCommonRes.MsgCantDeleteRequestHaveAction
                    });

                var response = await _apiWFAcademicService.RemoveResearchProfileRequest(id);

                // A service failure maps to DeleteFailed, not to the service's own message.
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
                // Any exception is logged and reported with the general error message.
                status = false;
                message = Models.Base.Resources.ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Debug,
                    "Delete Research Profile Request Error");
            }
            return Json(new { status = status, message = message });
        }


        /// <summary>
        /// POST:/ResearchProfileRequest/Cancel
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            // Cancel is guarded by a different fixed authorization code from Delete.
            if (!CheckAuthorization(3828))
                return View(UnAuthorized);

            // If the cancel call does not succeed, status stays false and the message stays empty.
            bool status = false;
            string message = string.Empty;
            DateTime RequestClientDateTime = GetClientDateTime(DateTime.UtcNow);
            try
            {
                List<EmployeeModel> toMailingList = new List<EmployeeModel>();
                // The stored request, loaded without signatures, is used only to build the email
                // and to supply the track code.
                var getrequestByIdresponse = await _apiWFAcademicService.GetWithOutSigById(id);
                var model = getrequestByIdresponse.Response;
                var researchProfileRequest = new ApiMasterRequestsModel();
                // A separate model, filled by CreateFactoryForCancelRequest with the id, user,
                // client date and Hijri date, is what gets sent to CancelRequest.
                researchProfileRequest.CreateFactoryForCancelRequest(id,
                                                                       CurrentUser.UserCode,
                                                                       RequestClientDateTime,
                                                                       RequestClientDateTime.ConvertDateToHijri());



                var cancelResponse = await _apiWFAcademicService.CancelRequest(researchProfileRequest);
                toMailingList = cancelResponse.Response;
                if (cancelResponse.IsSucceded)
                {
                    // The cancel template is built and mailed only after the cancel call has
                    // succeeded, addressed to the employees returned by that call.
                    EmailTemplateModel emailTemplate = await GetEmailTemplateForRequest(model, EmailTemplateCodes.ResearchProfileRequestCancel, toMailingList);
                    SendMailWithEmbeddedImageWFAcademic(RequestType.ResearchProfileRequest, model.TrackCode, toMailingList, null, null, emailTemplate.Subject, emailTemplate.Body);
                    message = Models.WorkFlow.Resources.WFCommonRes.RequestCancelSaveSuccess;
                    status = true;
                }

            }
            catch (Exception ex)
            {
                status = false;
                message = Models.Base.Resources.ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Debug,
                    "Cancel Research Profile Request Error");
            }
            return Json(new { status = status, message = message });
        }

        /// <summary>
        /// GET:/ResearchProfileRequest/RequestSignaturesStatus
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<ActionResult> RequestSignaturesStatus(int id)
        {
            var response = await _apiWFAcademicService.GetMasterRequestsSignatures(id);
            var requestSignatures = response.Response;
            // Renders the shared _RequestSignaturesStatus partial with the request's signature
            // list.
            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }

        /// <summary>
        /// GET:/ResearchProfileRequest/Details
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<ActionResult> Details(int id)
        {
            var response = await _apiWFAcademicService.GetResearchProfileRequestDetails(id);
            var model = response.Response;
            // For a child request, the parent's research profile is copied onto the model and the
            // parent navigation is then cleared, so the view receives the profile without the
            // parent object.
            if (model != null && model.MainType > 0)
            {
                model.AcademicResearchProfile = model.ParentRequestNavigation.AcademicResearchProfile;
                model.ParentRequestNavigation = null;
            }
            return PartialView(model);
        }
        #endregion


    }
}
