/*
 * MVC controller for scientific activity workflow requests. It lists, shows, creates, edits,
 * deletes and cancels these requests, mostly through the injected academic API service. Edit and
 * delete first reload the stored request and allow the change only for its creator, and only
 * before any approval. A successful save moves uploaded attachments into a per-request folder and
 * may email the people the API returns. Cancel sends a similar email. Child requests (MainType
 * greater than zero) carry no activity data of their own, so both the list and the details view
 * copy it from the parent request.
 */
using System;
using SSTArchitectureBase.Classes;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using BLL.Base;
using BLL.Common;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.Resources;
using SSTArchitectureBase.Paging;
using SST.Integration.Dto;
using ERPWeb.Helper;
using ERPWeb.Helper;
namespace ERPWeb.Areas.WFAcademic.Controllers
{
    using Models = global::Models;
    public class ScientificActivityRequestController : WorkFlowBaseController
    {
        /// <summary>
        /// Every search, save and attachment path in this controller uses this request type, so all
        /// requests it handles share one type code.
        /// </summary>
        private const RequestType RequestTypeEnum          = RequestType.ScientificActivity;

        /// <summary>
        /// Integer form of the request type. Search filters and the request model store it, and it
        /// is formatted as the three-digit request type folder for attachments.
        /// </summary>
        private const int         RequestTypeInt           = (int)RequestTypeEnum;

        /// <summary>
        /// Source of all request data. Every action except the track lookup, the email template and
        /// the notification settings goes through this service.
        /// </summary>
        private readonly IApiWFAcademicService _apiWFAcademicService;

        public ScientificActivityRequestController(IApiWFAcademicService apiWFAcademicService)
        {
            this._apiWFAcademicService = apiWFAcademicService;
        }

        #region ApplicationPages


        /// <summary>
        /// Index page which include all ScientificActivityRequest
        /// </summary>
        [SSTAuthorizationActionFilterBeforeAttribute]
        public async Task<ActionResult> Index()
        {
            // Beneficiary types feed the search filter on the index page. A null response becomes
            // an empty list, so the view can always loop over it.
            var responseBeneficiaryType = await _apiWFAcademicService.GetAcademicBeneficiaryType();
            ViewBag.BeneficiaryTypeList = responseBeneficiaryType.Response ?? new List<AcademicBeneficiaryTypeModel>();
            return View();
        }

        /// <summary>
        /// Return json of the paged ScientificActivityRequest list
        ///  For list grid
        /// </summary>
        [SSTAuthorizationActionFilterBeforeAttribute]
        public async Task<ActionResult> ScientificActivityRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // Search values the client must not choose are overwritten here: the user, the request
            // type and paging. A missing main type becomes 0.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchMainType = searchModel.SrchMainType ?? 0;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWFAcademicService.GetSearchScientificActivityRequest(searchModel);
            var result = response.Response;
            // Child requests have MainType above zero and take their activity details from
            // ParentRequestNavigation, so the grid shows the parent's activity. Items with
            // MainType 0 keep their own data.
            if (result != null && result.Items != null && result.Items.Any(p => p.MainType > 0))
            {
                result.Items.Where(p => p.MainType > 0).ToList()
                    .ForEach(p => p.AcademicScientificActivity = p.ParentRequestNavigation.AcademicScientificActivity);
            }
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// GET form. It loads an existing request when an id is given, otherwise it builds a new
        /// one for the current user. It always returns the partial editor view.
        /// </summary>
        [SSTAuthorizationActionFilterBeforeAttribute]
        public async Task<ActionResult> Save(int? id)
        {
            DateTime                clientDateTime = GetClientDateTime(DateTime.UtcNow);
            ApiMasterRequestsModel  model;
            if (id != null)
            {
                var response = await _apiWFAcademicService.GetScientificActivity(id.GetValueOrDefault());
                model = response.Response;
                // Stamps the current user, the client time and its Hijri form onto the loaded
                // model before it is shown for editing.
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime, clientDateTime.ConvertDateToHijri(), CurrentLanguage);
                // Rebuilds the radio choice that the POST action clears. With no beneficiary title
                // and no type code the choice is 1. With either value present it is 2. For
                // example, a stored type code of 3 with an empty title gives 2.
                if (string.IsNullOrEmpty(model.AcademicScientificActivity.BeneficiaryTitle) && !model.AcademicScientificActivity.BeneficiaryTypeCode.HasValue)
                    model.AcademicScientificActivity.BeneficiaryNUOrOther = 1; else model.AcademicScientificActivity.BeneficiaryNUOrOther = 2;
                
            }
            else
            {
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode, clientDateTime, clientDateTime.ConvertDateToHijri());
                model.RequestTypeCode = RequestTypeInt;
                // The employee's workflow track for this request type fills TrackName and
                // TrackCode. A user with no employee code gets the new model back at once, without
                // a track.
                if (CurrentUser.EmployeeCode != null)
                {
                    EmployeeTrackRepository         employeeTrackRepository         = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
                    Models.WorkFlow.EmployeeTrackModel  employeeTrack               = employeeTrackRepository.GetEmployeeTrack(CurrentUser.EmployeeCode.GetValueOrDefault(),
                                                                                                                                                          RequestTypeInt, false);
                    model.TrackName = employeeTrack.TrackName;
                    model.TrackCode = employeeTrack.TrackId.GetValueOrDefault();
                }
                else
                {
                    return PartialView(model);
                }

            }
            // Set again so the edit path also has the controller's fixed request type, whatever
            // the stored record held.
            model.RequestTypeCode = RequestTypeInt;
            return PartialView(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBeforeAttribute]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            // Model validation errors are returned as JSON before any API call.
            if (!ModelState.IsValid)
            {
                return Json(new { IsSucceeded = false, Message = GetModelError() });
            }

            if (model.MasterRequestCode != null)
            {
                var storedResponse = await _apiWFAcademicService.GetScientificActivity(model.MasterRequestCode.GetValueOrDefault());
                var storedRequest = storedResponse.Response;
                // Editing is allowed only when the stored request exists, has no approval, has
                // MainType 0 and was created by the current user. Any other case returns the
                // can't-edit message.
                if (storedRequest == null || (storedRequest.HaveAnyApproval == false && storedRequest.MainType == 0) == false || storedRequest.CreatedBy != CurrentUser.UserCode)
                    return Json(new { IsSucceeded = false, Message = WFCommonRes.MsgCantEditRequestHaveAction});
            }

            // Every attachment name must be a bare file name. Names with a path part or invalid
            // characters reject the whole save before anything is written.
            if (model.WfMasterRequestsFiles != null && model.WfMasterRequestsFiles.Any(p => !IsPlainFileName(p.FileName)))
                return Json(new { IsSucceeded = false, Message = ValidationMessageRes.GeneralError });

            string                          message;
            var toMailingList = new List<EmployeeModel>();
            bool isAdd = model.MasterRequestCode == null;
            model.RequestTypeCode = RequestTypeInt;
            // Choice 1 clears both beneficiary fields, so a stale title or type from the other
            // choice is never saved.
            if (model.AcademicScientificActivity.BeneficiaryNUOrOther == 1)
            {
                model.AcademicScientificActivity.BeneficiaryTitle = null;
                model.AcademicScientificActivity.BeneficiaryTypeCode = null;
            }

            // An existing MasterRequestCode means an edit and null means a new request. The API
            // response gives the saved code and the employees to notify.
            WebApiResponse<MasterRequestPostResponseModel> response;
            if (model.MasterRequestCode != null)
            {
                response = await _apiWFAcademicService.EditScientificActivity(model, model.MasterRequestCode);
            }
            else
            {
                response = await _apiWFAcademicService.SaveScientificActivity(model);
            } 
            if (!response.IsSucceded)
                return Json(new { IsSucceeded = false, response.Message });
            toMailingList = response.Response.lstMailAddresses ?? new List<EmployeeModel>();
            // The code from the API is copied back so that new requests have an id for the
            // attachment folder and the email template.
            model.MasterRequestCode = response.Response.MasterRequestCode;
            if (model.WfMasterRequestsFiles?.Any() ?? false)
            {
                // Each listed file is moved from the path that GetWorkFlowPathAttachment returns
                // in sourceFile to the request's destination path.
                foreach (var File in model.WfMasterRequestsFiles)
                {
                    var destinationPath = GetWorkFlowPathAttachment(File.FileName, model.MasterRequestCode.GetValueOrDefault(),
                                                                    (RequestType)RequestTypeInt, out string sourceFile);
                    AttachmentHelper.SaveRequestFile(destinationPath, sourceFile, File.FileName);
                }
                // The folder is WorkFlowFolder, then the request type as three digits, then the
                // request code as seven digits. For example, request code 42 gives a last segment
                // of 0000042.
                string         destinationFolderPath = Server.MapPath($"{CommonHelper.SelectedBranch.WorkFlowFolder }/{RequestTypeInt:000}/" + model.MasterRequestCode.GetValueOrDefault().ToString("0000000"));
                DirectoryInfo  directory             = new DirectoryInfo(destinationFolderPath);
                FileInfo[]     uplodedFiles          = directory.GetFiles();
                // Files in the folder that are not in the submitted list are deleted. This runs
                // only when the list has at least one file, so a save with no files leaves the
                // folder as it is.
                foreach (var file in uplodedFiles)
                {
                    bool isNewFile = model.WfMasterRequestsFiles.Where(p => p.FileName == file.Name).Any();
                    if (!isNewFile)
                    {
                        file.Delete();
                    }
                }
            }
           

            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            // Reads the notification setting of the request type record with id 35. Email is sent
            // only when SendEmailNotification is set.
            Models.WorkFlow.RequestTypeModel requestTypes = requestTypeRepository.GetById(35);
            if (requestTypes.SendEmailNotification)
            {
                // The new-request template is filled from this request and addressed to the
                // recipients returned by the API.
                EmailTemplateModel emailTemplate = await GetEmailTemplateForRequest(model, EmailTemplateCodes.NewScientificActivityRequest,
                                                                                             toMailingList);
                SendMailWithEmbeddedImageWFAcademic(RequestType.ScientificActivity, model.TrackCode, toMailingList, null, null, emailTemplate.Subject, emailTemplate.Body);

            }
            message = ValidationMessageRes.SaveSuccess;
            return Json(new { IsSucceeded = response.IsSucceded, Message = message});
        }

        /// <summary>
        /// True only for a name without path parts. It rejects blank names, "." and "..", and any
        /// invalid file-name character. The last check catches a remaining directory part, because
        /// Path.GetFileName then returns something shorter than the input.
        /// </summary>
        private static bool IsPlainFileName(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName) || fileName == "." || fileName == "..")
                return false;
            if (fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                return false;
            return Path.GetFileName(fileName) == fileName;
        }

        /// <summary>
        /// Builds a filled email for a request. It picks the template by code and by the requesting
        /// employee's level, renders the body with employee, activity and recipient fields, and may
        /// append a name to the subject.
        /// </summary>
        private async Task<EmailTemplateModel> GetEmailTemplateForRequest(ApiMasterRequestsModel model,EmailTemplateCodes emailTemplateCodes, List<EmployeeModel> lstMailAddresses)
        {
            EmployeeRepository employeeRepository       = new EmployeeRepository(ConnectionString, CurrentLanguage);

            EmployeeModel      employee = employeeRepository.GetEmpInfoForEmailTemplate(model.EmployeeCode.GetValueOrDefault());
            // The signatory is the current user's employee record. If the lookup returns null,
            // both signatory names stay null.
            EmployeeModel     currentEmployee =employeeRepository.GetEmployeeName(CurrentUser.EmployeeCode.GetValueOrDefault());
            EmailTemplateRepository  emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);

            EmailTemplateModel emailTemplate   = emailTemplateRepo.GetEmailTemplate((int)emailTemplateCodes, employee.LevelCode.GetValueOrDefault(), null);
            string receiverUserNameAr;
            string receiverUserNameEn;
            // Several recipients get a group wording in each language, one recipient gets that
            // person's names, and no recipients (or null) gives empty strings.
            if (lstMailAddresses != null && lstMailAddresses.Count > 1)
            {
                receiverUserNameAr = "جميعاً";
                receiverUserNameEn = "All";
            }
            else if (lstMailAddresses != null && lstMailAddresses.Count == 1)
            {
                receiverUserNameAr = lstMailAddresses[0].Arabic_Name;
                receiverUserNameEn = lstMailAddresses[0].English_Name;
            }
            else
            {
                receiverUserNameAr = string.Empty;
                receiverUserNameEn = string.Empty;
            }

            ScientificActivityRequestFields templateFields = new ScientificActivityRequestFields();

            // Each lookup runs only when its code is set. A missing code gives empty strings in
            // both languages, so the template never gets null for these fields.
            if (model.AcademicScientificActivity.ScientificActivityTypeCode != null)
            {
                var responseScientificActivityType = await _apiWFAcademicService.GetAcademicScientificActivityType(model.AcademicScientificActivity.ScientificActivityTypeCode);
                var scientificActivityType = responseScientificActivityType.Response;
                templateFields.ScientificActivityTypeAr = scientificActivityType.Arabic_Name;
                templateFields.ScientificActivityTypeEn = scientificActivityType.Name;
            }
            else
            {
                templateFields.ScientificActivityTypeAr = string.Empty;
                templateFields.ScientificActivityTypeEn = string.Empty;

            }

            if (model.AcademicScientificActivity.BeneficiaryTypeCode != null)
                {
                    var responseBeneficiaryType = await _apiWFAcademicService.GetAcademicBeneficiaryType(model.AcademicScientificActivity.BeneficiaryTypeCode);
                    var beneficiaryType = responseBeneficiaryType.Response;
                    templateFields.BeneficiaryTypeAr = beneficiaryType.Arabic_Name;
                    templateFields.BeneficiaryTypeEn = beneficiaryType.Name;
                }
                else
                {
                    templateFields.BeneficiaryTypeAr = string.Empty;
                    templateFields.BeneficiaryTypeEn = string.Empty;

                }

            if (model.AcademicScientificActivity.EventLocationType != null)
                {
                    var responseEventLocationType= await _apiWFAcademicService.GetAcademicAgencyType(model.AcademicScientificActivity.EventLocationType);
                    var eventLocationType = responseEventLocationType.Response;
                    templateFields.EventLocationTypeAr = eventLocationType.Arabic_Name;
                    templateFields.EventLocationTypeEn = eventLocationType.Name;
                }
                else
                {
                    templateFields.EventLocationTypeAr = string.Empty;
                    templateFields.EventLocationTypeEn = string.Empty;
                }

           
            templateFields.EmployeeName = employee.English_Name;
            templateFields.EmployeeNameAr = employee.Arabic_Name;
            templateFields.DepartmentName = employee.DepartmentName;
            templateFields.DepartmentNameAr = employee.DepartmentNameAr;
            templateFields.SectionName = employee.SectionName;
            templateFields.SectionNameAr = employee.SectionNameAr;
            // The request date is written as yyyy-MM-dd. A null date becomes the DateTime default.
            templateFields.RequestDate = model.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            templateFields.PositionName = employee.PositionName;
            templateFields.PositionNameAr = employee.PositionNameAr;
            templateFields.EmployeeCode = employee.EmployeeCode.ToString();
            templateFields.SignatoryName = currentEmployee?.English_Name;
            templateFields.SignatoryNameAr = currentEmployee?.Arabic_Name;
            templateFields.ReceiverUserNameAr = receiverUserNameAr;
            templateFields.ReceiverUserNameEn = receiverUserNameEn;
            // RazorParse renders the stored body with the field object as its model. The returned
            // template is changed in place before it is returned.
            emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);
            // SubjectAppendCode picks which name is appended to the subject after a space. A code
            // that matches neither case appends only the space.
            if (emailTemplate.SubjectAppendCode.HasValue)
            {
                string appendedText = string.Empty;
                switch (emailTemplate.SubjectAppendCode)
                {
                    case (byte)SubjectAppendItems.EmployeeNameAr:
                        appendedText = employee.Arabic_Name;
                        break;
                    case (byte)SubjectAppendItems.EmployeeNameEn:
                        appendedText = employee.English_Name;
                        break;
                }

                emailTemplate.Subject = emailTemplate.Subject + " " + appendedText;
            }
            return emailTemplate;
        }

        /// <summary>
        /// Delete is allowed only when the request has no approval and was created by the current
        /// user. Unlike edit, MainType is not checked.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBeforeAttribute]
        public async Task<ActionResult> Delete(int id)
        {
            bool status;
            string action;
            try
            {
                var getrequestByIdresponse = await _apiWFAcademicService.GetScientificActivity(id);
                var request = getrequestByIdresponse.Response;

                // The request is read here without a null check. A missing id therefore fails
                // inside the try and ends as the general error.
                if (request.HaveAnyApproval || request.CreatedBy != CurrentUser.UserCode)
                    return Json(new { IsSucceeded = false, Message = WFCommonRes.MsgCantDeleteRequestHaveAction });

                var response = await _apiWFAcademicService.RemoveScientificActivityRequest(id);
                if (response.IsSucceded)
                {
                    status = true;
                    action = ValidationMessageRes.DeleteSuccess;

                }
                else
                {
                    
                    status = false;
                   action = ValidationMessageRes.DeleteFailed;
                }
               
            }
            catch (Exception e)
            {
                status = false;
                action = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error,
                                      "Delete Scientific Activity Request Error");
            }

            return Json(new { IsSucceeded = status, Message = action });
        }

        /// <summary>
        /// Cancel needs its own privilege check on top of the action filter. Without the privilege
        /// the UnAuthorized view is returned, not JSON.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBeforeAttribute]
        public async Task<ActionResult> Cancel(int id)
        {

            if (CheckAuthorization((int)AcademicPrivileges.ScientificActivityRequestCancel) == false)
                return View(UnAuthorized);
            bool   status  = false;
            string message = string.Empty;
            DateTime                        clientDateTime          = GetClientDateTime(DateTime.UtcNow);
            try
            {
                var toMailingList                = new List<EmployeeModel>();


                // The request is loaded before cancelling because the email template needs its
                // employee, activity codes and track.
                var getrequestByIdresponse = await _apiWFAcademicService.GetScientificActivityWithOutSigById(id);
                var model = getrequestByIdresponse.Response;

                var ScientificActivityRequest = new ApiMasterRequestsModel();
                // The cancel model holds only the request id, the user and the client time.
                // CancelRequest returns the employees to notify.
                ScientificActivityRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, clientDateTime, clientDateTime.ConvertDateToHijri());
                var cancelResponse = await _apiWFAcademicService.CancelRequest(ScientificActivityRequest);
                 toMailingList             = cancelResponse.Response ?? new List<EmployeeModel>();
                // The email and success message happen only when the cancel succeeds. Otherwise
                // status stays false with an empty message.
                if (cancelResponse.IsSucceded)
                {
                    EmailTemplateModel emailTemplate = await GetEmailTemplateForRequest(model, EmailTemplateCodes.CancelScientificActivityRequestAlert, toMailingList);
                    SendMailWithEmbeddedImageWFAcademic(RequestType.ScientificActivity, model.TrackCode, toMailingList, null, null, emailTemplate.Subject,
                                                emailTemplate.Body);
                    message = WFCommonRes.RequestCancelSaveSuccess;
                    status  = true;
                }
                      
            }
            catch (Exception e)
            {
                status  = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error,
                                      "Cancel Scientific Activity Request Error");
            }

            return Json(new { IsSucceeded = status, Message = message });
        }

        /// <summary>
        /// Returns the signature list of a request for the status partial view.
        /// </summary>
        public async Task<ActionResult> RequestSignaturesStatus(int id)
        {
            WebApiResponse<List<ApiMasterRequestsSignatureModel>> response = await _apiWFAcademicService.GetMasterRequestsSignatures(id);
            List<ApiMasterRequestsSignatureModel> requestSignatures = response.Response;

            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }

        public async Task<ActionResult> Details(int id)
        {
            var response = await _apiWFAcademicService.GetScientificActivityRequestDetails(id);
            var model = response.Response;
            if (model != null)
            {
                // A child request shows its parent's activity details. ParentRequestNavigation is
                // then set to null, so the view gets the request without the parent object.
                if (model.MainType > 0)
                {
                    model.AcademicScientificActivity = model.ParentRequestNavigation.AcademicScientificActivity;
                    model.ParentRequestNavigation = null;
                }
            }

            var result                       = model;
            return PartialView(result);
        }
        #endregion
    }
}
