/*
 * Serves the committee-request workflow screens: the grid listing, the add/edit form, save with
 * attachments and a notification mail, delete, cancel, signature status and details. All request
 * data goes through the injected academic API service. Local repositories supply the employee
 * track, the request-type mail setting, employee names and email templates. Save and Cancel both
 * call GetEmailTemplateForRequest to fill a template before mailing the recipients the API
 * returned. Requests with MainType above 0 carry their committee data on the parent request, so
 * the grid read and Details copy it from ParentRequestNavigation.
 */
using BLL.Personal;
using BLL.WorkFlow;
using BLL.Common;
using ERPWeb.Areas.WorkFlow.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.ERP;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.Resources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Threading.Tasks;
using SSTArchitectureBase.Paging;
using SSTWebClients;
using ERPWeb.Helper;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    using Models = global::Models;
    public class CommitteeRequestController : WorkFlowBaseController
    {
        /// <summary>
        /// Every search, save, attachment path and mail in this controller uses this one request
        /// type, so the actions only handle committee requests.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.CommitteeRequest;
        private const int RequestTypeInt = (int)RequestTypeEnum;

        #region Constructor and Property

        private readonly IApiWFAcademicService _apiWFAcademicService;

        public CommitteeRequestController(IApiWFAcademicService apiWFAcademicService)
        {
            this._apiWFAcademicService = apiWFAcademicService;
        }

        #endregion Constructor and Property

        #region Views

        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> CommitteeRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The client's user and type filters are always overwritten, so a user only searches
            // their own committee requests; a missing MainType becomes 0.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchMainType = searchModel.SrchMainType ?? 0;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWFAcademicService.GetSearchCommitteeRequest(searchModel);
            PagingResult<ApiMasterRequestsModel> result = response.Response;


            // Rows with MainType above 0 hold their committee on the parent request; copying it
            // gives every grid row an AcademicCommittee. This relies on ParentRequestNavigation
            // being filled for those rows.
            if (result?.Items != null && result.Items.Any(p => p.MainType > 0))
            {
                result.Items.Where(p => p.MainType > 0).ToList().ForEach(p => p.AcademicCommittee = p.ParentRequestNavigation.AcademicCommittee);
            }
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        #endregion Views

        #region Save And Update
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // The client-local time is stamped in both Gregorian and Hijri form by the factory
            // calls below.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            ApiMasterRequestsModel model;

            if (id.HasValue)
            {
                var response = await _apiWFAcademicService.GetCommitteeRequest(id.GetValueOrDefault());
                model = response.Response;

                // An existing request keeps its data and only gets edit stamps for the current
                // user and time.
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime).ToString(), CurrentLanguage);
            }
            else
            {
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime).ToString());
                model.RequestTypeCode = RequestTypeInt;

                // A user without an employee code gets the form without a track; RequestTypeCode
                // is already set above.
                if (CurrentUser.EmployeeCode == null)
                    return PartialView(model);

                // The track comes from the employee's code and this request type, and it later
                // selects the mail sender track.
                EmployeeTrackModel employeeTrack = new EmployeeTrackRepository(ConnectionString, CurrentLanguage)
                    .GetEmployeeTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), RequestTypeInt);
                model.TrackName = employeeTrack.TrackName;
                model.TrackCode = employeeTrack.TrackId.GetValueOrDefault();
            }
            // Set again so the edit path also carries the type code.
            model.RequestTypeCode = RequestTypeInt;
            return PartialView(model);
        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            // An invalid model state is rejected only when GetModelError returns text; otherwise
            // the save goes on.
            if (!ModelState.IsValid)
            {
                var errors = GetModelError();
                if (!string.IsNullOrEmpty(errors))
                {
                    return Json(new { status = false, message = GetModelError() });
                }
            }

            // An existing request can be edited only by its creator while it has no approval and
            // MainType is 0. For example, an unapproved request with MainType 1 is still refused.
            if (model.MasterRequestCode.HasValue && (!(model.HaveAnyApproval == false && model.MainType == 0) || model.CreatedBy != CurrentUser.UserCode))
                return Json(new { status = false, message = WFCommonRes.MsgCantEditRequestHaveAction });

            string message = string.Empty;
            List<Models.Personal.EmployeeModel> toMailingList = new List<Models.Personal.EmployeeModel>();
            bool isAdd = !model.MasterRequestCode.HasValue;

            model.RequestTypeCode = RequestTypeInt;
            // The navigation object is cleared so that only the type code goes to the API.
            model.AcademicCommittee.CommitteeTypeCodeNavigation = null;
            var response = model.MasterRequestCode.HasValue ? await _apiWFAcademicService.EditCommitteeRequest(model, model.MasterRequestCode)
                        : await _apiWFAcademicService.AddCommitteeRequest(model);
            if (!response.IsSucceded)
                return Json(new { status = false, message = response.Message });

            // The API returns the new or existing code, which the attachment folder path needs,
            // and the list of mail recipients.
            toMailingList = response.Response.lstMailAddresses;
            model.MasterRequestCode = response.Response.MasterRequestCode;

            // Each listed file is saved into the request's folder. Any file in that folder whose
            // name is not in the list is then deleted, so the folder matches the list. An empty
            // list skips this block and leaves the old files in place.
            if (model.WfMasterRequestsFiles?.Any() == true)
            {
                foreach (ApiMasterRequestsFileModel File in model.WfMasterRequestsFiles)
                {
                    string sourceFile = null;
                    string destinationPath = GetWorkFlowPathAttachment(File.FileName, model.MasterRequestCode.GetValueOrDefault(), (RequestType)RequestTypeInt, out sourceFile);
                    AttachmentHelper.SaveRequestFile(destinationPath, sourceFile, File.FileName, false);
                }

                // The path is WorkFlowFolder/type as three digits/code as seven digits. For
                // example, a type value of 5 and code 42 give ".../005/0000042".
                var destinationFolderPath = Server.MapPath(string.Format("{0}/{1:000}/",
                        CommonHelper.SelectedBranch.WorkFlowFolder,
                        RequestTypeInt)
                        + model.MasterRequestCode.GetValueOrDefault().ToString("0000000"));

                var uplodedFiles = new DirectoryInfo(destinationFolderPath).GetFiles();
                foreach (var file in uplodedFiles)
                {
                    // File names must match exactly, including case, or the file is deleted.
                    var isNewFile = model.WfMasterRequestsFiles.Where(p => p.FileName == file.Name).Any();
                    if (!isNewFile)
                    {
                        file.Delete();
                    }
                }
            }

            // Mail
            var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            // A mail is sent only when this request type has email notification turned on.
            var requestTypes = requestTypeRepository.GetById(RequestTypeInt);

            if (requestTypes.SendEmailNotification)
            {
                Models.Common.EmailTemplateModel emailTemplate = await GetEmailTemplateForRequest(model, EmailTemplateCodes.CreateCommitteRequest, toMailingList);
                SendMailWithEmbeddedImageWFAcademic((RequestType)RequestTypeInt, model.TrackCode, toMailingList, null, null, emailTemplate.Subject, emailTemplate.Body);
            }

            // Only reached after a successful API call, so the reply status is true.
            message = Models.Base.Resources.ValidationMessageRes.SaveSuccess;

            return Json(new { status = response.IsSucceded, message });
        }

 

        /// <summary>
        /// Loads the request owner, whose level code chooses the template, and the current user,
        /// who becomes the signatory. It fills CommitteeRequestFields and renders the body, then
        /// optionally appends the owner's name to the subject.
        /// </summary>
        private async Task<Models.Common.EmailTemplateModel> GetEmailTemplateForRequest(ApiMasterRequestsModel model, EmailTemplateCodes emailTemplateCodes,
            List<EmployeeModel> lstMailAddresses)
        {
            EmployeeModel employee = new EmployeeRepository(ConnectionString, CurrentLanguage).GetEmpInfoForEmailTemplate(model.EmployeeCode.GetValueOrDefault());
            EmployeeModel currentEmployee = new EmployeeRepository(ConnectionString, CurrentLanguage).GetEmployeeName(CurrentUser.EmployeeCode.GetValueOrDefault());

            EmailTemplateRepository emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);

            EmailTemplateModel emailTemplate = emailTemplateRepo.GetEmailTemplate((int)emailTemplateCodes, employee.LevelCode.GetValueOrDefault());

            string receiverUserNameAr;
            string receiverUserNameEn;

            // A single recipient is named personally. Zero or several recipients get the generic
            // Arabic and English "All" wording.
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


            var templateFields = new CommitteeRequestFields();

            // Get committee type name from API using committee code
            if (model.AcademicCommittee.CommitteeTypeCode.HasValue)
            {
                var response =  await _apiWFAcademicService.GetAcademicCommitteeType(model.AcademicCommittee.CommitteeTypeCode.Value);
                var academicCommitteeType = response.Response;
                templateFields.CommitteeTypeAr = academicCommitteeType.Arabic_Name;
                templateFields.CommitteeTypeEn = academicCommitteeType.Name;
            }
            else
            {
                templateFields.CommitteeTypeAr = string.Empty;
                templateFields.CommitteeTypeEn = string.Empty;
            }
            // Missing values become 0, and a missing request date prints as 0001-01-01.
            templateFields.BudgetAmount = model.AcademicCommittee.BudgetAmount.GetValueOrDefault().ToString();
            templateFields.TotalWorkHoursDuration = model.AcademicCommittee.TotalWorkHoursDuration.GetValueOrDefault().ToString();
            templateFields.CouncilTitle = model.AcademicCommittee.CouncilTitle;
            templateFields.Title = model.AcademicCommittee.Title;
            templateFields.EmployeeName = employee.English_Name;
            templateFields.EmployeeNameAr = employee.Arabic_Name;
            templateFields.DepartmentName = employee.DepartmentName;
            templateFields.DepartmentNameAr = employee.DepartmentNameAr;
            templateFields.SectionName = employee.SectionName;
            templateFields.SectionNameAr = employee.SectionNameAr;
            templateFields.RequestDate = model.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            templateFields.PositionName = employee.PositionName;
            templateFields.PositionNameAr = employee.PositionNameAr;
            templateFields.EmployeeCode = employee.EmployeeCode.ToString();
            templateFields.SignatoryName = currentEmployee?.English_Name;
            templateFields.SignatoryNameAr = currentEmployee?.Arabic_Name;
            templateFields.ReceiverUserNameAr = receiverUserNameAr;
            templateFields.ReceiverUserNameEn = receiverUserNameEn;

            // The body is run through RazorParse with templateFields as its model.
            emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);

            if (emailTemplate.SubjectAppendCode.HasValue)
            {
                string appendedText = string.Empty;

                // Other append codes leave appendedText empty, so the subject just gains a
                // trailing space.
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

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            bool status;
            string message;
            try
            {
                // Like edit, delete is allowed only for the creator and only while the request has
                // no approval.
                var getrequestByIdresponse = await _apiWFAcademicService.GetCommitteeRequest(id);
                var request = getrequestByIdresponse.Response;
                if (request.HaveAnyApproval || request.CreatedBy != CurrentUser.UserCode)
                    return Json(new { status = false, message = WFCommonRes.MsgCantDeleteRequestHaveAction });

                var response = await _apiWFAcademicService.RemoveCommitteeRequest(id);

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
                // Any exception, including a failed lookup of the request, becomes a general error
                // reply; the details go to the log.
                status = false;
                message = Models.Base.Resources.ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Committee Request Error", false);
            }

            return Json(new { status, message });
        }

        #endregion Save And Update

        #region Show Request Cancel

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            // Without the cancel privilege the reply is the UnAuthorized view, not the JSON
            // result.
            if (!CheckAuthorization((int)AcademicPrivileges.CommitteeRequestCancel))
                return View(UnAuthorized);

            bool status = false;
            string message = string.Empty;
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

            try
            {
                List<Models.Personal.EmployeeModel> toMailingList = new List<Models.Personal.EmployeeModel>();

                // The request is read without signatures and used only to fill the cancel mail.
                var getrequestByIdresponse = await _apiWFAcademicService.GetCommitteeWithOutSigById(id);
                var model = getrequestByIdresponse.Response;

                // The factory turns this object into a cancel command for the id, stamped with the
                // current user and both date forms.
                ApiMasterRequestsModel CommitteeRequest = new ApiMasterRequestsModel();
                CommitteeRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, clientDateTime,
                    DateUtilities.ConvertDateToHijri(clientDateTime).ToString());
                var cancelResponse = await _apiWFAcademicService.CancelRequest(CommitteeRequest);
                // The recipients are taken before the success check. When cancel fails, no mail is
                // sent and the reply keeps status false with an empty message.
                toMailingList = cancelResponse.Response;
                if (cancelResponse.IsSucceded)
                {
                    Models.Common.EmailTemplateModel emailTemplate = await GetEmailTemplateForRequest(model, EmailTemplateCodes.CancelRequest, toMailingList);
                    SendMailWithEmbeddedImageWFAcademic((RequestType)RequestTypeInt, model.TrackCode, toMailingList, null, null, emailTemplate.Subject, emailTemplate.Body);

                    message = WFCommonRes.RequestCancelSaveSuccess;
                    status = true;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = Models.Base.Resources.ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Cancel Committee Request Error", false);
            }

            return Json(new { status, message });
        }

        #endregion Show Request Cancel

        #region Show Request Status

        /// <summary>
        /// Returns the request's signature list in the shared status partial.
        /// </summary>
        public async Task<ActionResult> RequestSignaturesStatus(int id)
        {
            var response = await _apiWFAcademicService.GetMasterRequestsSignatures(id);
            List<ApiMasterRequestsSignatureModel> requestSignatures = response.Response;
            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }
        public async Task<ActionResult> Details(int id)
        {
            var response = await _apiWFAcademicService.GetCommitteeRequestDetails(id);
            ApiMasterRequestsModel model = response.Response;
            // Same parent-committee copy as the grid. The parent is then cleared so the view only
            // gets the committee.
            if (model != null && model.MainType > 0)
            {
                model.AcademicCommittee = model.ParentRequestNavigation.AcademicCommittee;
                model.ParentRequestNavigation = null;
            }

            return PartialView(model);
        }
        #endregion Show Request Status
    }
}
