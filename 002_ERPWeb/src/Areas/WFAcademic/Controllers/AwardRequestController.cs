/*
 * An MVC controller for academic award requests in the workflow area. It lists, creates, edits,
 * deletes, cancels and shows these requests, and hands storage and lookups to the injected
 * IApiWFAcademicService. Employees, tracks, request types and email templates are read through
 * repositories that each action builds from ConnectionString and CurrentLanguage. Save and Cancel
 * both take the recipient list returned by the service and pass it to GetEmailTemplateForRequest,
 * which renders the template before the base class sends the mail. Rows whose MainType is above
 * zero take their AcademicAward from ParentRequestNavigation, both in the grid and in Details.
 */
using BLL.AdminComm;
using BLL.Common;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;

using static BLL.Base.LogInterface;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    using Models = global::Models;


    public class AwardRequestController : WorkFlowBaseController
    {
        /// <summary>
        /// The same request type in enum and int form. Every search, new model and posted model is
        /// stamped with RequestTypeInt, so these actions always work on academic award requests
        /// whatever the client sends.
        /// </summary>
        const RequestType RequestTypeEnum = RequestType.AcademicAward;
        const int RequestTypeInt = (int)RequestType.AcademicAward;

        private readonly IApiWFAcademicService _apiWFAcademicService;

        public AwardRequestController(IApiWFAcademicService apiWFAcademicService)
        {
            _apiWFAcademicService = apiWFAcademicService;
        }

        #region Index and Read

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> AwardRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // These filters are overwritten on the server, so the user id always comes from
            // CurrentUser and never from the query. A null SrchMainType becomes 0 before the
            // search.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchMainType = searchModel.SrchMainType ?? 0;
            searchModel.SrchRequestType = RequestTypeInt;
            // Turns the Kendo grid's paging and sorting into the paging request the service
            // expects. The result is converted back into a DataSourceResult at the end.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWFAcademicService.GetSearchAwardRequest(searchModel);
            var result = response.Response;

            // For rows with MainType above zero, the award data is copied from
            // ParentRequestNavigation. This fills the grid's award columns from the parent
            // request.
            if (result != null && result.Items != null &&
              result.Items.Any(p => p.MainType > 0))

                result.Items.Where(p => p.MainType > 0).ToList().ForEach(p =>
                {
                    p.AcademicAward = p.ParentRequestNavigation.AcademicAward;
                });

            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Save

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // The client's local time is derived from UtcNow. It is passed in both Gregorian and
            // Hijri form to the model factories.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            ApiMasterRequestsModel model;

            if (id != null)
            {

                // Edit path: loads the stored request, then SetFactoryBeforeEdit stamps the
                // editing user, the times and the language on it.
                var response = await _apiWFAcademicService.GetAwardRequest(id.GetValueOrDefault());
                model = response.Response;

                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentLanguage);
            }
            else
            {
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));
                model.RequestTypeCode = RequestTypeInt;
                // The track lookup runs only when the user is linked to an employee. TrackCode is
                // later handed to the mail sender in Save and Cancel.
                if (CurrentUser.EmployeeCode != null)
                {
                    EmployeeTrackRepository employeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
                    EmployeeTrackModel employeeTrack = employeeTrackRepository.GetEmployeeTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), RequestTypeInt);
                    model.TrackName = employeeTrack.TrackName;
                    model.TrackCode = employeeTrack.TrackId.GetValueOrDefault();
                }
            }
            // Set after both branches, so a model loaded for editing also carries this request
            // type.
            model.RequestTypeCode = RequestTypeInt;
            return PartialView(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            // An invalid model returns status false with the collected model errors, and the
            // service is never called.
            if (!ModelState.IsValid)
            {
                return Json(new { status = false, message = GetModelError() });
            }

            // Edit guard: the edit is refused when the stored request is missing, has any
            // approval, is a child (MainType other than 0), or was created by another user. For
            // example, your own request with one approval returns MsgCantEditRequestHaveAction.
            if (model.MasterRequestCode != null)
            {
                var storedRequestResponse = await _apiWFAcademicService.GetAwardRequest(model.MasterRequestCode.GetValueOrDefault());
                var storedRequest = storedRequestResponse.Response;

                if (storedRequest == null || storedRequest.HaveAnyApproval || storedRequest.MainType != 0 || storedRequest.CreatedBy != CurrentUser.UserCode)
                    return Json(new { status = false, message = WFCommonRes.MsgCantEditRequestHaveAction });
            }

            // some iniatial
            string message = string.Empty;
            List<EmployeeModel> toMailingList = new List<EmployeeModel>();
            bool isAdd = model.MasterRequestCode == null;
            // Stamped again before saving, so the posted form cannot change the request type.
            model.RequestTypeCode = RequestTypeInt;

            // save operation
            var response = model.MasterRequestCode != null
              ? await _apiWFAcademicService.EditAwardRequest(model, model.MasterRequestCode)
              : await _apiWFAcademicService.SaveAwardRequest(model);

            var success = response;

            // On failure the service's own message is returned. On success, Response holds the
            // employees to notify, and that list drives both the receiver name and the mail
            // recipients.
            if (!success.IsSucceded)
                return Json(new { status = false, message = success.Message });
            else
                toMailingList = success.Response;

            // Sent email if needed
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            // Mail is sent only when this request type's configuration has SendEmailNotification
            // set. Saving succeeds either way.
            var requestTypes = requestTypeRepository.GetById(RequestTypeInt);
            if (requestTypes.SendEmailNotification)
            {

                var emailTemplate = await GetEmailTemplateForRequest(model, EmailTemplateCodes.ApplyRequestAcceptedInAcademicAwardRequest, toMailingList);
                SendMailWithEmbeddedImageWFAcademic(RequestTypeEnum, model.TrackCode, toMailingList, null, null, emailTemplate.Subject, emailTemplate.Body);
            }

            message = ValidationMessageRes.SaveSuccess;

            // The success reply carries isSuccess and the save message.
            return Json(new { isSuccess = success.IsSucceded, message });
        }

        /// <summary>
        /// Loads the requester (model.EmployeeCode) and the signatory (the current user's
        /// employee). It picks the template by code and by the requester's LevelCode, using 0 when
        /// that is null. It fills AwardRequestFields, renders the body with RazorParse, and may
        /// append the employee's name to the subject.
        /// </summary>
        private async Task<EmailTemplateModel> GetEmailTemplateForRequest(ApiMasterRequestsModel model, EmailTemplateCodes emailTemplateCodes, List<EmployeeModel> lstMailAddresses)
        {
            EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            EmployeeModel employee = employeeRepository.GetEmpInfoForEmailTemplate(model.EmployeeCode.GetValueOrDefault());
            EmployeeModel currentEmployee = employeeRepository.GetEmployeeName(CurrentUser.EmployeeCode.GetValueOrDefault());

            EmailTemplateRepository emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var emailTemplate = emailTemplateRepo.GetEmailTemplate((int)emailTemplateCodes, employee.LevelCode ?? 0);

            string receiverUserNameAr;
            string receiverUserNameEn;
            // With exactly one recipient, that person's Arabic and English names are used. With
            // zero or several recipients, a fixed group pair is used instead; for example, three
            // recipients give "All" in English.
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

            var templateFields = new AwardRequestFields();

            // Award type names are looked up only when a code is set. Otherwise they are empty
            // strings, so the template still renders.
            if (model.AcademicAward.AwardTypeCode != null)
            {
                var awardTypeResponse = await _apiWFAcademicService.GetAcademicAwardType(model.AcademicAward.AwardTypeCode ?? null);
                AcademicAwardTypeModel awardType = awardTypeResponse.Response;

                templateFields.AwardTypeAr = awardType.Arabic_Name;
                templateFields.AwardTypeEn = awardType.Name;
            }
            else
            {
                templateFields.AwardTypeAr = string.Empty;
                templateFields.AwardTypeEn = string.Empty;
            }

            templateFields.AwardTitle = model.AcademicAward.AwardTitle;
            templateFields.AgencyTitle = model.AcademicAward.AgencyTitle;
            templateFields.EmployeeName = employee.English_Name;
            templateFields.EmployeeNameAr = employee.Arabic_Name;
            templateFields.DepartmentName = employee.DepartmentName;
            templateFields.DepartmentNameAr = employee.DepartmentNameAr;
            templateFields.SectionName = employee.SectionName;
            templateFields.SectionNameAr = employee.SectionNameAr;
            // A null RequestDate becomes default(DateTime) and prints as 0001-01-01.
            templateFields.RequestDate = model.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            templateFields.PositionName = employee.PositionName;
            templateFields.PositionNameAr = employee.PositionNameAr;
            templateFields.EmployeeCode = employee.EmployeeCode.ToString();
            // If GetEmployeeName returns null, the signatory fields stay null rather than
            // throwing.
            templateFields.SignatoryName = currentEmployee?.English_Name;
            templateFields.SignatoryNameAr = currentEmployee?.Arabic_Name;
            templateFields.ReceiverUserNameAr = receiverUserNameAr;
            templateFields.ReceiverUserNameEn = receiverUserNameEn;

            emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);
            // SubjectAppendCode picks which employee name is appended after a space. For example,
            // EmployeeNameEn turns "Award Request" into "Award Request " plus the English name. An
            // unknown code appends only the space.
            if (emailTemplate.SubjectAppendCode != null)
            {
                string appendedText = string.Empty;
                switch (emailTemplate.SubjectAppendCode.Value)
                {
                    case (int)SubjectAppendItems.EmployeeNameAr:
                        appendedText = employee.Arabic_Name;
                        break;
                    case (int)SubjectAppendItems.EmployeeNameEn:
                        appendedText = employee.English_Name;
                        break;
                    default:
                        break;
                }
                emailTemplate.Subject = emailTemplate.Subject + " " + appendedText;
            }
            return emailTemplate;
        }
        #endregion

        #region Delete

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            var status = false;
            var message = string.Empty;

            try
            {


                // Delete guard: the delete is refused when the request has any approval or was
                // created by another user. Unlike edit, MainType is not checked here. Any
                // exception, including one from a missing request, is caught below, logged, and
                // returned as GeneralError.
                var getrequestByIdresponse = await _apiWFAcademicService.GetAwardRequest(id);
                var request = getrequestByIdresponse.Response;

                if (request.HaveAnyApproval || request.CreatedBy != CurrentUser.UserCode)
                    return Json(new { status = false, message = WFCommonRes.MsgCantDeleteRequestHaveAction });

                var response = await _apiWFAcademicService.RemoveAwardRequest(id);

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
                WriteLog(ex.ToString(), LogCategory.Error, "Delete Award Request Error");
            }

            return Json(new { status = status, message = message });
        }

        #endregion

        #region Cancel

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            var status = false;
            var message = string.Empty;
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            try
            {
                List<EmployeeModel> toMailingList = new List<EmployeeModel>();

                // The request is loaded without signatures. It is used only to build the email
                // once the cancel succeeds.
                var getrequestByIdresponse = await _apiWFAcademicService.GetAwardWithOutSigById(id);
                var model = getrequestByIdresponse.Response;

                ApiMasterRequestsModel AwardRequest = new ApiMasterRequestsModel();
                // A separate cancel model is built from the id, the user and the client times.
                // This model, not the loaded one, is sent to CancelRequest.
                AwardRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));



                var cancelResponse = await _apiWFAcademicService.CancelRequest(AwardRequest);
                // The recipient list is taken before IsSucceded is checked. It is used only on
                // success.
                toMailingList = cancelResponse.Response;

                // If the cancel fails without throwing, status stays false and the message stays
                // empty.
                if (cancelResponse.IsSucceded)
                {
                    var emailTemplate = await GetEmailTemplateForRequest(model, EmailTemplateCodes.CancelAcademicAwardRequest, toMailingList);
                    SendMailWithEmbeddedImageWFAcademic(RequestTypeEnum, model.TrackCode, toMailingList, null, null, emailTemplate.Subject, emailTemplate.Body);
                    message = WFCommonRes.RequestCancelSaveSuccess;
                    status = true;
                }

            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                WriteLog(ex.ToString(), LogCategory.Error, "Cancel Scientific Activity Request Error");
            }
            return Json(new { status = status, message = message });
        }

        #endregion

        #region Details

        /// <summary>
        /// Returns the signature state of the request as the _RequestSignaturesStatus partial view.
        /// </summary>
        public async Task<ActionResult> RequestSignaturesStatus(int id)
        {
            var response = await _apiWFAcademicService.GetMasterRequestsSignatures(id);
            var requestSignatures = response.Response;

            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }

        public async Task<ActionResult> Details(int id)
        {
            var response = await _apiWFAcademicService.GetAwardRequestDetails(id);

            var model = response.Response;

            // For a child request, the parent's award is shown. ParentRequestNavigation is then
            // cleared, so the view model no longer carries the parent object.
            if (model != null && model.MainType > 0)
            {
                model.AcademicAward = model.ParentRequestNavigation.AcademicAward;
                model.ParentRequestNavigation = null;
            }

            return PartialView(model);
        }

        #endregion

    }
}
