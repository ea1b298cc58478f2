/*
 * Serves the academic publication request screens of the workflow area: a Kendo grid search, an
 * add/edit form, delete, cancel, signature status and details, all fixed to the
 * AcademicPublication request type. Every data operation goes through the injected
 * IApiWFAcademicService, while track lookup, request type settings, employee data and email
 * templates come from repositories built on ConnectionString and CurrentLanguage. Save and Cancel
 * each take the recipient list returned by the service call. They pass it to
 * GetEmailTemplateForRequest, which fills a Razor template, and then to
 * SendMailWithEmbeddedImageWFAcademic. Follow-up requests (MainType > 0) hold their publication on
 * the parent request, so Read and Details copy it onto the child before returning it.
 */
using ERPWeb.Areas.WorkFlow.Controllers;
using ERPWeb.Helper;

using System;
using SSTArchitectureBase.Classes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using System.Web.Mvc.Ajax;

using BLL.Base;
using BLL.Common;
using BLL.Personal;
using BLL.WorkFlow;

using Models.WorkFlow;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;

using Models.Common;
using Models.Personal;
using Models.Base;
using Models.Base.Resources;

using Kendo.Mvc.UI;

using SST.Integration.Dto;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    using Models = global::Models;
    public class PublicationRequestController : WorkFlowBaseController
    {
        public PublicationRequestController(IApiWFAcademicService apiWFAcademicService)
        {
            _apiWFAcademicService = apiWFAcademicService;
        }
        /// <summary>
        /// Both constants pin every action to one request type. The int form is what the search
        /// model, repositories and API models take.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.AcademicPublication;
        private const int RequestTypeInt = (int)RequestTypeEnum;

        private readonly IApiWFAcademicService _apiWFAcademicService;

        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> PublicationRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // These fields are overwritten after model binding. Whatever user or request type the
            // client sends, the grid only ever searches the current user's publication requests. A
            // missing main type is treated as 0.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchMainType = searchModel.SrchMainType ?? 0;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWFAcademicService.GetSearchPublicationRequest(searchModel);
            var result = response.Response;

            // For follow-up items the service returns the publication on ParentRequestNavigation.
            // It is copied onto the item so the grid reads the same property for every row. This
            // assumes the navigation is loaded for every such item.
            if (result?.Items != null && result.Items.Any(p => p.MainType>0))
            {
                result.Items.Where(p => p.MainType > 0).ToList().ForEach(p => p.AcademicPublication = p.ParentRequestNavigation.AcademicPublication);
            }

            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

            ApiMasterRequestsModel model;
            if (id.HasValue)
            {
                var response = await _apiWFAcademicService.GetPublication(id.Value);
                model = response.Response;
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime, clientDateTime.ConvertDateToHijri(), CurrentLanguage);
            }

            else
            {
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode, clientDateTime, clientDateTime.ConvertDateToHijri());
                model.RequestTypeCode = RequestTypeInt;

                // A new request is only given a track when the user is linked to an employee. The
                // track lookup must return a TrackId, because .Value is read without a check.
                if (CurrentUser.EmployeeCode.HasValue)
                {
                    EmployeeTrackModel employeeTrack = new EmployeeTrackRepository(ConnectionString, CurrentLanguage).GetEmployeeTrack(CurrentUser.EmployeeCode.Value, RequestTypeInt);
                    model.TrackName = employeeTrack.TrackName;
                    model.TrackCode = employeeTrack.TrackId.Value;
                }
            }

            // Set again after both branches so a loaded record also carries this controller's
            // request type.
            model.RequestTypeCode = RequestTypeInt;

            return PartialView(model);
        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            if (!ModelState.IsValid)
            {
                return Json(new { IsSucceded = false, ErrorMsg = GetModelError() });
            }

            // An existing request may be edited only when three things hold: it has no approval
            // yet, it is not a follow-up (MainType 0), and the current user created it. Any other
            // combination is rejected before the service is called.
            if (model.MasterRequestCode.HasValue&& !(model.HaveAnyApproval ==false && model.MainType == 0 && model.CreatedBy == CurrentUser.UserCode))
            {
                return Json(new { IsSucceded = false, ErrorMsg = WFCommonRes.MsgCantEditRequestHaveAction });
            }

            string message = string.Empty;
            List<EmployeeModel> toMailingList = new List<EmployeeModel>();
            bool isAdd = !model.MasterRequestCode.HasValue;
            model.RequestTypeCode = RequestTypeInt;

            WebApiResponse<List<EmployeeModel>> success;

            if (model.MasterRequestCode.HasValue)
            {
                success = await _apiWFAcademicService.EditPublication(model, model.MasterRequestCode);
            }
            else
            {
                success = await _apiWFAcademicService.AddPublication(model);
            }

            // On failure the service message is returned and no mail is sent. On success the
            // response payload is the list of employees to notify.
            if (!success.IsSucceded)
                return Json(new { IsSucceded = false, ErrorMsg = success.Message });

            toMailingList = success.Response;

            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestTypes = requestTypeRepository.GetById(RequestTypeInt);

            // The request type row is read on every save. This flag alone decides whether the
            // decision email is built and sent.
            if (requestTypes.SendEmailNotification)
            {
                EmailTemplateModel emailTemplate = await GetEmailTemplateForRequest( model, EmailTemplateCodes.NsrDecisionPublicationRequest, toMailingList);

                SendMailWithEmbeddedImageWFAcademic((RequestType)RequestTypeInt, model.TrackCode, toMailingList, null, null, emailTemplate.Subject, emailTemplate.Body);

            }

            message = ValidationMessageRes.SaveSuccess;

            // Only reached after a successful service call, so IsSucceded is always true here.
            return Json(new { IsSucceded = success.IsSucceded, Message = message });
        }

        /// <summary>
        /// Builds the subject and body of a notification for a request. The template is chosen by
        /// template code and by the level of the request's employee. The body is rendered with a
        /// PublicationRequestFields object holding employee, department, section, position,
        /// publication and signatory values in both languages. The model's EmployeeCode must have a
        /// value. The current user's employee code falls back to 0 when absent, and a null result
        /// leaves the signatory names null.
        /// </summary>
        private async Task<EmailTemplateModel> GetEmailTemplateForRequest(ApiMasterRequestsModel model, EmailTemplateCodes emailTemplateCodes, List<EmployeeModel> lstMailAddresses)
        {
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            EmployeeModel employee = empRepository.GetEmpInfoForEmailTemplate(model.EmployeeCode.Value);
            EmployeeModel currentEmployee = empRepository.GetEmployeeName(CurrentUser.EmployeeCode.GetValueOrDefault());

            EmailTemplateModel emailTemplate = new EmailTemplateRepository(ConnectionString, CurrentLanguage).GetEmailTemplate((int)emailTemplateCodes, (byte)employee.LevelCode);

            string receiverUserNameAr;
            string receiverUserNameEn;

            // The salutation uses the recipient's own names only when there is exactly one
            // recipient. With zero or, say, three recipients it uses fixed collective values
            // ("All" in English).
            if (lstMailAddresses.Count != 1)
            {
                receiverUserNameAr = "جميعاً";
                receiverUserNameEn = "All";
            }
            else
            {
                receiverUserNameAr = lstMailAddresses[0].Arabic_Name;
                receiverUserNameEn= lstMailAddresses[0].English_Name;
            }

            PublicationRequestFields templateFields = new PublicationRequestFields();

            // Type and status names cost a service call each and are fetched only when a code is
            // set. Otherwise the template receives empty strings rather than null.
            if (model.AcademicPublication.PublicationTypeCode != null)
            {
                WebApiResponse<AcademicPublicationTypeModel> response = await _apiWFAcademicService.GetAcademicPublicationType(model.AcademicPublication.PublicationTypeCode);
                AcademicPublicationTypeModel academicPublicationType = response.Response;
                templateFields.PublicationTypeName = academicPublicationType.Name;
                templateFields.PublicationTypeNameAr = academicPublicationType.Arabic_Name;
            }
            else
            {
                templateFields.PublicationTypeName = string.Empty;
                templateFields.PublicationTypeNameAr = string.Empty;
            }

            if (model.AcademicPublication.PublicationStatusCode != null)
            {
                WebApiResponse<AcademicPublicationStatusModel> responseStatus = await _apiWFAcademicService.GetAcademicPublicationStatus( model.AcademicPublication.PublicationStatusCode);
                AcademicPublicationStatusModel academicPublicationStatus = responseStatus.Response;
                templateFields.PublicationStatusName = academicPublicationStatus.Name;
                templateFields.PublicationStatusNameAr = academicPublicationStatus.Arabic_Name;
            }
            else
            {
                templateFields.PublicationStatusName = string.Empty;
                templateFields.PublicationStatusNameAr = string.Empty;
            }
            
            templateFields.PublicationTitle = model.AcademicPublication.PublicationTitle;
            templateFields.EmployeeName = employee.English_Name;
            templateFields.EmployeeNameAr = employee.Arabic_Name;
            templateFields.DepartmentName = employee.DepartmentName;
            templateFields.DepartmentNameAr = employee.DepartmentNameAr;
            templateFields.SectionName = employee.SectionName;
            templateFields.SectionNameAr = employee.SectionNameAr;
            // RequestDate is cast directly, so it must be set. It is rendered as year-month-day
            // regardless of culture.
            templateFields.RequestDate = ((DateTime)model.RequestDate).ToString("yyyy-MM-dd");
            templateFields.PositionName = employee.PositionName;
            templateFields.PositionNameAr = employee.PositionNameAr;
            templateFields.EmployeeCode = employee.EmployeeCode.ToString();
            templateFields.SignatoryName = currentEmployee?.English_Name;
            templateFields.SignatoryNameAr = currentEmployee?.Arabic_Name;
            templateFields.ReceiverUserNameAr = receiverUserNameAr;
            templateFields.ReceiverUserNameEn = receiverUserNameEn;

            emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);

            // When the template asks for it, the employee name in the chosen language is added to
            // the subject after a space. A code outside the two handled values adds only the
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
        /// Deletion is refused unless the caller passes the numeric CheckAuthorization check, the
        /// request has no approval and the current user created it. Unlike Save, a follow-up
        /// request is not excluded here. Failures come back as Status and Message rather than
        /// IsSucceded.
        /// </summary>
        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            // A failed check returns the UnAuthorized view, not JSON, even though the action is
            // normally called for JSON.
            if (!CheckAuthorization(3841))
                return View(UnAuthorized);

            bool status;
            string message;

            try
            {
                var getrequestByIdresponse = await _apiWFAcademicService.GetPublication(id);
                ApiMasterRequestsModel request = getrequestByIdresponse.Response;

                if (request.HaveAnyApproval ||  !(request.CreatedBy == CurrentUser.UserCode))
                {
                    return Json(new
                    {
                        Status = false,
                        Message = WFCommonRes.MsgCantDeleteRequestHaveAction
                    });
                }

                var response = await _apiWFAcademicService.RemovePublicationRequest(id);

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
                BLL.Base.LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Publications Request Error");
                status = false;
                message = ValidationMessageRes.GeneralError;
            }

            return Json(new
            {
                Status = status,
                Message = message
            });
        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            if (!CheckAuthorization(3843))
                return View(UnAuthorized);

            bool status = false;
            string message = string.Empty;
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

            try
            {
                List<EmployeeModel> toMailingList = new List<EmployeeModel>();
                var getrequestByIdresponse = await _apiWFAcademicService.GetPublicationWithOutSigById(id);
                ApiMasterRequestsModel model = getrequestByIdresponse.Response;

                ApiMasterRequestsModel PublicationRequest = new ApiMasterRequestsModel();
                // The cancel call gets a fresh model carrying only the request id, user and client
                // dates from the factory, not the loaded request.
                PublicationRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, clientDateTime, clientDateTime.ConvertDateToHijri());

                var cancelResponse = await _apiWFAcademicService.CancelRequest(PublicationRequest);
                toMailingList = cancelResponse.Response;

                // If the service reports failure, the action returns Status false with an empty
                // message. Unlike Save, the cancellation email is sent without checking the
                // request type's notification flag.
                if (cancelResponse.IsSucceded)
                {
                    EmailTemplateModel emailTemplate = await GetEmailTemplateForRequest(model, EmailTemplateCodes.NsrCancelDecisionPublicationRequest, toMailingList);

                    SendMailWithEmbeddedImageWFAcademic((RequestType)RequestTypeInt, model.TrackCode, toMailingList, null, null, emailTemplate.Subject, emailTemplate.Body);
                    
                    message = WFCommonRes.RequestCancelSaveSuccess;
                    status = true;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Cancel Publications Request Error");
            }

            return Json(new { Status = status, Message = message });
        }

        /// <summary>
        /// Returns the request's signature records unchanged to the signatures partial view.
        /// </summary>
        public async Task<ActionResult> RequestSignaturesStatus(int id)
        {
            WebApiResponse<List<ApiMasterRequestsSignatureModel>> response = await _apiWFAcademicService.GetMasterRequestsSignatures(id);
            List<ApiMasterRequestsSignatureModel> requestSignatures = response.Response;
            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }

        public async Task<ActionResult> Details(int id)
        {
            WebApiResponse<ApiMasterRequestsModel> response = await _apiWFAcademicService.GetPublicationRequestDetails(id);
            var model = response.Response;

            // For a follow-up request the parent's publication is copied onto the request. The
            // parent navigation is then cleared, so the partial view receives only the flattened
            // model.
            if (model != null && model.MainType>0)
            {
                model.AcademicPublication = model.ParentRequestNavigation.AcademicPublication;
                model.ParentRequestNavigation = null;
            }

            return PartialView(model);
        }

    }
}
