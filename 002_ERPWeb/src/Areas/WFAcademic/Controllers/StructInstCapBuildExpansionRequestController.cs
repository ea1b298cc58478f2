/*
 * Handles one workflow request type, structural and institutional capacity building and expansion
 * requests, through an injected academic API service plus local repositories for tracks,
 * employees, request types and email templates. The grid read narrows searches to the current user
 * and this request type. Save builds or loads the request, and the post sends it to the API, moves
 * uploaded decree files under the returned request code, and emails the returned recipients.
 * Cancel and the post-save mail share GetEmailTemplateForRequest, which fills a language-specific
 * template from the request details and the employee. Rows whose MainType is above zero take their
 * academic details from the parent request.
 */
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using SST.Integration;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    using Models = global::Models;
    public class StructInstCapBuildExpansionRequestController : WorkFlowBaseController
    {

        /// <summary>
        /// RequestTypeInt is the numeric form of this controller's request type. It tags searches
        /// and new requests, and it is the key for the request-type settings lookup.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.StructInstCapBuildExpansionRequest;
        private const int RequestTypeInt = (int)RequestTypeEnum;
        private readonly IApiWFAcademicService _apiWFAcademicService;

        public StructInstCapBuildExpansionRequestController(IApiWFAcademicService apiWFAcademicService)
        {
            _apiWFAcademicService = apiWFAcademicService;
        }

        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> StructInstCapBuildExpansionRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The search is always restricted to the signed-in user and this request type,
            // whatever the client sent. A missing main type defaults to 0.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchMainType = searchModel.SrchMainType ?? 0;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWFAcademicService.GetSearchStructInstCapBuildExpansionRequest(searchModel);
            PagingResult<ApiMasterRequestsModel> result = response.Response;
            // Rows with MainType above zero copy the academic detail from their parent request, so
            // the grid shows the same fields for them as for top-level rows. Rows with MainType 0
            // keep their own detail.
            if (result != null && result.Items != null && result.Items.Any(p => p.MainType > 0))
            {
                result.Items.Where(p => p.MainType > 0).ToList().ForEach(p => p.AcademicStructInstCapBuildExpansion = p.ParentRequestNavigation.AcademicStructInstCapBuildExpansion);
            }

            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // The client's local time is taken from the current UTC time, and it is stamped on the
            // model together with its Hijri conversion.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            ApiMasterRequestsModel model;
            if (id.HasValue)
            {
                // An existing request is loaded and prepared for editing with the current user,
                // the client time, its Hijri form and the current language.
                var response = await _apiWFAcademicService.GetStructInstCapBuildExpansionRequest(id.Value);
                model = response.Response;
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime,
                    DateUtilities.ConvertDateToHijri(clientDateTime), CurrentLanguage);
            }
            else
            {
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode, clientDateTime,
                    DateUtilities.ConvertDateToHijri(clientDateTime));
                model.RequestTypeCode = RequestTypeInt;

                // The track is looked up only when the user is linked to an employee. A null
                // TrackId on the found track gives TrackCode 0.
                if (CurrentUser.EmployeeCode.HasValue)
                {
                    EmployeeTrackRepository empTracksRepo = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
                    EmployeeTrackModel empTrack = empTracksRepo.GetEmployeeTrack(CurrentUser.EmployeeCode.Value, RequestTypeInt, false);
                    model.TrackName = empTrack.TrackName;
                    model.TrackCode = empTrack.TrackId.GetValueOrDefault();
                }
            }

            // The type code is set again after both branches, so a loaded request also renders
            // with this controller's type.
            model.RequestTypeCode = RequestTypeInt;
            return PartialView(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            if (!ModelState.IsValid)
            {
                return Json(new { status = false, message = GetModelError() });
            }
            // An existing request may be edited only when HaveAnyApproval is false, MainType is 0
            // and the current user created it. For example, a request with MainType 1, or one
            // created by another user, gets the cannot-edit message.
            if (model.MasterRequestCode != null && (!(model.HaveAnyApproval == false && model.MainType == 0) || model.CreatedBy != CurrentUser.UserCode))
            {
                return Json(new { status = false, message = WFCommonRes.MsgCantEditRequestHaveAction });
            }

            string message = string.Empty;

            List<EmployeeModel> toMailingList = new List<EmployeeModel>();
            bool isAdd = model.MasterRequestCode == null;
            model.RequestTypeCode = RequestTypeInt;
            WebApiResponse<MasterRequestPostResponseModel> response;
            // A missing MasterRequestCode means a new request. Either call returns the saved
            // request code and the recipients for the notification mail.
            if (model.MasterRequestCode.HasValue)
            {
                response = await _apiWFAcademicService.EditStructInstCapBuildExpansionRequest(model, model.MasterRequestCode);
            }
            else
            {
                response = await _apiWFAcademicService.AddStructInstCapBuildExpansionRequest(model);
            }
            if (response.IsSucceded == false)
            {
                return Json(new { status = false, message = response.Message });
            }
            // The code returned by the API is put on the model before the attachments are handled,
            // because both the destination path and the later email details are keyed by it.
            toMailingList = response.Response.lstMailAddresses;
            model.MasterRequestCode = response.Response.MasterRequestCode;

            // Each decree field holds an uploaded file name. An empty value skips that file, and
            // GetWorkFlowPathAttachment supplies both the source file and the destination under
            // this request's code.
            if (!string.IsNullOrEmpty(model.AcademicStructInstCapBuildExpansion.UploadInternalAprovalDecree))
            {
                string sourceFile;
                string destinationPath = GetWorkFlowPathAttachment(model.AcademicStructInstCapBuildExpansion.UploadInternalAprovalDecree, (double)model.MasterRequestCode, RequestType.StructInstCapBuildExpansionRequest, out sourceFile);
                AttachmentHelper.SaveRequestFile(destinationPath, sourceFile, model.AcademicStructInstCapBuildExpansion.UploadInternalAprovalDecree, false, false);
            }
            if (!string.IsNullOrEmpty(model.AcademicStructInstCapBuildExpansion.UploadExternalApprovalDecree))
            {
                string sourceFile;
                string destinationPath = GetWorkFlowPathAttachment(model.AcademicStructInstCapBuildExpansion.UploadExternalApprovalDecree, (double)model.MasterRequestCode, RequestType.StructInstCapBuildExpansionRequest, out sourceFile);
                AttachmentHelper.SaveRequestFile(destinationPath, sourceFile, model.AcademicStructInstCapBuildExpansion.UploadExternalApprovalDecree, false, false);
            }

            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestTypes = requestTypeRepository.GetById(RequestTypeInt);
            // Mail is sent only when the request-type settings for this type enable email
            // notification. Otherwise saving ends without mail.
            if (requestTypes.SendEmailNotification)
            {
                var emailTemplate = await GetEmailTemplateForRequest(model, EmailTemplateCodes.StructInstCapBuildExpansionRequestSending, toMailingList);
                SendMailWithEmbeddedImageWFAcademic(RequestType.StructInstCapBuildExpansionRequest, model.TrackCode, toMailingList, null, null, emailTemplate.Subject, emailTemplate.Body);
            }
            // The reply reports success here, because every API failure has already returned
            // earlier.
            message = global::Models.Base.Resources.ValidationMessageRes.SaveSuccess;
            return Json(new { status = response.IsSucceded, message });
        }

        /// <summary>
        /// Builds the mail for a request from the template for the given code and the requesting
        /// employee's level. Its body and subject are filled from the request details loaded from
        /// the API, the requesting employee and the current user as signatory.
        /// </summary>
        async Task<EmailTemplateModel> GetEmailTemplateForRequest(ApiMasterRequestsModel model, EmailTemplateCodes emailTemplateCodes, List<EmployeeModel> lstMailAddresses)
        {
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            EmployeeModel employee = empRepository.GetEmpInfoForEmailTemplate(model.EmployeeCode.GetValueOrDefault());
            EmployeeModel currentEmployee = empRepository.GetEmployeeName(CurrentUser.EmployeeCode.GetValueOrDefault());

            BLL.Common.EmailTemplateRepository emailTemplateRepo = new BLL.Common.EmailTemplateRepository(ConnectionString, CurrentLanguage);
            EmailTemplateModel emailTemplate = emailTemplateRepo.GetEmailTemplate((int)emailTemplateCodes, employee.LevelCode.GetValueOrDefault());


            string receiverUserNameAr;
            string receiverUserNameEn;

            // Zero recipients or more than one use the fixed "all" wording in both languages. Only
            // exactly one recipient is named.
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
            // The details are reloaded from the API by request code, because the activity type,
            // authorization and expansion item names come from navigation objects that the posted
            // model does not carry.
            var response = await _apiWFAcademicService.GetStructInstCapBuildExpansionRequestDetails(model.MasterRequestCode.GetValueOrDefault());
            ApiMasterRequestsModel requestModel = response.Response;
            StructInstCapBuildExpansionRequestFields templateFields = new StructInstCapBuildExpansionRequestFields();

            templateFields.ActivityTypeAr = requestModel.AcademicStructInstCapBuildExpansion.ActivityTypeCodeNavigation.Arabic_Name;
            templateFields.ActivityTypeEn = requestModel.AcademicStructInstCapBuildExpansion.ActivityTypeCodeNavigation.Name;

            templateFields.AuthorizationAr = requestModel.AcademicStructInstCapBuildExpansion.AuthorizationCodeNavigation.Arabic_Name;
            templateFields.AuthorizationEn = requestModel.AcademicStructInstCapBuildExpansion.AuthorizationCodeNavigation.Name;

            templateFields.ExpansionItemAr = requestModel.AcademicStructInstCapBuildExpansion.ExpansionItemCodeNavigation.Arabic_Name;
            templateFields.ExpansionItemEn = requestModel.AcademicStructInstCapBuildExpansion.ExpansionItemCodeNavigation.Name;

            templateFields.Title = model.AcademicStructInstCapBuildExpansion.Title;


            templateFields.EmployeeName = employee.English_Name;
            templateFields.EmployeeNameAr = employee.Arabic_Name;
            templateFields.DepartmentName = employee.DepartmentName;
            templateFields.DepartmentNameAr = employee.DepartmentNameAr;
            templateFields.SectionName = employee.SectionName;
            templateFields.SectionNameAr = employee.SectionNameAr;
            // The date is formatted as year-month-day. A missing RequestDate formats as the
            // default DateTime value.
            templateFields.RequestDate = model.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            templateFields.PositionName = employee.PositionName;
            templateFields.PositionNameAr = employee.PositionNameAr;
            templateFields.EmployeeCode = employee.EmployeeCode.ToString();
            templateFields.SignatoryName = currentEmployee?.English_Name;
            templateFields.SignatoryNameAr = currentEmployee?.Arabic_Name;
            templateFields.ReceiverUserNameAr = receiverUserNameAr;
            templateFields.ReceiverUserNameEn = receiverUserNameEn;

            // RazorParse fills the body's placeholders from templateFields, so the property names
            // here must match those used in the template.
            emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);

            // When an append code is set, the employee's Arabic or English name is appended to the
            // subject after a space. Any other code value appends empty text, leaving only a
            // trailing space.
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

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            bool status;
            string message;

            try
            {
                // Unlike the save path, an API failure here reports the fixed delete-failed
                // message rather than the API's own message.
                var response = await _apiWFAcademicService.RemoveStructInstCapBuildExpansionRequest(id);
                if (response.IsSucceded)
                {
                    status = true;
                    message = global::Models.Base.Resources.ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    status = false;
                    message = global::Models.Base.Resources.ValidationMessageRes.DeleteFailed;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = global::Models.Base.Resources.ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(),BLL.Base.LogInterface.LogCategory.Application,"Delete Structural and institutional capacity building and expansion Request Error",false);
            }

            return Json(new { status = status, message = message });
        }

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
                // The request is read before cancelling so that its employee, track and details
                // are still available for the cancel email. The cancel call itself receives a
                // separate model built only for cancellation.
                var getrequestByIdresponse = await _apiWFAcademicService.GetStructInstCapBuildExpansionWithOutSigById(id);
                ApiMasterRequestsModel model = getrequestByIdresponse.Response;
                ApiMasterRequestsModel StructInstCapBuildExpansionRequest = new ApiMasterRequestsModel();
                StructInstCapBuildExpansionRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, clientDateTime,
                DateUtilities.ConvertDateToHijri(clientDateTime));
                var cancelResponse = await _apiWFAcademicService.CancelRequest(StructInstCapBuildExpansionRequest);
                toMailingList = cancelResponse.Response;
              
                // If the API reports failure, status stays false and the message stays empty, and
                // no mail is sent. Exceptions from either call, or from the mail, end in the
                // general error.
                if (cancelResponse.IsSucceded)
                {
                    var emailTemplate = await GetEmailTemplateForRequest(model, EmailTemplateCodes.StructInstCapBuildExpansionRequestCanceling, toMailingList);
                    SendMailWithEmbeddedImageWFAcademic(RequestType.StructInstCapBuildExpansionRequest, model.TrackCode, toMailingList, null, null, emailTemplate.Subject, emailTemplate.Body);
                    message = WFCommonRes.RequestCancelSaveSuccess;
                    status = true;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = global::Models.Base.Resources.ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Application, "Cancel Structural and institutional capacity building and expansion Request Error", false);
            }

            return Json(new { status = status, message = message });
        }

        public async Task<ActionResult> RequestSignaturesStatus(int id)
        {
            var response = await _apiWFAcademicService.GetMasterRequestsSignatures(id);
            List<ApiMasterRequestsSignatureModel> requestSignatures = response.Response;
            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }

        public async Task<ActionResult> Details(int id)
        {
            var response = await _apiWFAcademicService.GetStructInstCapBuildExpansionRequestDetails(id);
            ApiMasterRequestsModel model = response.Response;
            if (model != null && model.MainType > 0)
            {
                // A child request (MainType above zero) shows the parent's academic detail. The
                // parent navigation is then cleared, so the view receives only the copied detail.
                model.AcademicStructInstCapBuildExpansion = model.ParentRequestNavigation.AcademicStructInstCapBuildExpansion;
                model.ParentRequestNavigation = null;
            }

            return PartialView(model);

        }

        /// <summary>
        /// Both lookup lists are cached for 60 seconds, so changes to activity types or expansion
        /// items may take up to a minute to appear.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicActivityType()
        {
            var response = await _apiWFAcademicService.GetAcademicActivityType();
            if (!response.IsSucceded)
                return ResponseFailedMessage<global::Models.WorkFlow.AcademicResources.AcademicCommonRes>(response.Message, response.StatusCode);
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicExpansionItem()
        {
            var response = await _apiWFAcademicService.GetAcademicExpansionItem();
            if (!response.IsSucceded)
                return ResponseFailedMessage<global::Models.WorkFlow.AcademicResources.AcademicCommonRes>(response.Message, response.StatusCode);
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
