/*
 * Serves the screens for academic or research sponsorship requests, which are one request type in
 * the workflow, and hands every data call to the academic workflow API service. The grid read and
 * Details copy the parent request's sponsorship data onto child action requests. Add and edit
 * share one Save form. After saving, the POST moves uploaded attachments into the request's folder
 * and prunes the ones no longer listed. When the request type has notifications switched on, it
 * emails the recipients the API returned. Delete and Cancel check the request's approval state or
 * call the cancel endpoint, then answer the client with a JSON status and message.
 */
using BLL.Base;
using BLL.Common;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using ERPWeb.Helper;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.AcademicResources;
using Models.WorkFlow.Resources;
using SST.Integration.Dto;
using SSTWebClients;
using System;
using System.Net.Http;
using ERPWeb.Helper;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using SSTArchitectureBase.Paging;
using Kendo.Mvc.UI;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    using Models = global::Models;
    /// <summary>
    /// Every action except RequestSignaturesStatus and Details runs through the authorization
    /// filter first; those two carry no attribute here.
    /// </summary>
    public class SponserRequestController : WorkFlowBaseController
    {

        private readonly IApiWFAcademicService _apiWFAcademicService;
        /// <summary>
        /// The enum and its integer form name the same request type, so search filters, folder
        /// paths and repository lookups all agree on which type this controller handles.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.AcademicOrResearchSponsership;
        private const int RequestTypeInt = (int)RequestType.AcademicOrResearchSponsership;

        public SponserRequestController(IApiWFAcademicService apiWFAcademicService)
        {
            _apiWFAcademicService = apiWFAcademicService;
        }


        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {

            return View();
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> SponserRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The server overwrites the user and request type whatever the client sent, so the
            // grid only lists this user's sponsorship requests; a missing main type becomes 0.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchMainType = searchModel.SrchMainType ?? 0;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWFAcademicService.GetSearchSponserRequest(searchModel);


            PagingResult<ApiMasterRequestsModel> result = response.Response;

            // Rows with MainType above 0 are child requests with no sponsorship data of their own,
            // so each one borrows its parent's AcademicSponser for display;
            // ParentRequestNavigation must be loaded for those rows.
            if (result != null && result.Items != null && result.Items.Where(p => p.MainType > 0).Any())
            {
                result.Items.Where(p => p.MainType > 0).ToList().ForEach(
                   p => p.AcademicSponser = p.ParentRequestNavigation.AcademicSponser);
            }
            return Json(ConvertPagingResultToDataSourceResult<ApiMasterRequestsModel>(result), JsonRequestBehavior.AllowGet);
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {

            // Audit fields are stamped with the client's local time, plus its Hijri form, rather
            // than server UTC.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            ApiMasterRequestsModel model;
            if (id != null)
            {
                var response = await _apiWFAcademicService.GetSponser(id);
                model = response.Response;
                // Edit path: the API's copy of the request is prepared for editing with the
                // current user, client time and language before the form is shown.
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime,
                    DateUtilities.ConvertDateToHijri(clientDateTime, 0),
                    CurrentLanguage);

            }
            else
            {
                // Add path: a fresh request is built for the current user and employee code.
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode,
                    CurrentUser.EmployeeCode, clientDateTime,
                    DateUtilities.ConvertDateToHijri(clientDateTime, 0));

                model.RequestTypeCode =(byte) RequestType.AcademicOrResearchSponsership ;

                // Only a user linked to an employee can have a workflow track. A user with no
                // employee code gets the form back without a track name or code.
                if (CurrentUser.EmployeeCode != null)
                {
                    var employeeTrack = new BLL.WorkFlow.EmployeeTrackRepository(ConnectionString, CurrentLanguage)
                        .GetEmployeeTrack(CurrentUser.EmployeeCode.Value, RequestTypeInt, false);

                    model.TrackName = employeeTrack.TrackName;
                    // A track with no id falls back to 0.
                    model.TrackCode = employeeTrack.TrackId ?? 0;

                }
                else
                {
                    return PartialView(model);
                }
            }

            // Set again after both branches so an edited request loaded from the API also carries
            // this request type.
            model.RequestTypeCode = (byte)RequestType.AcademicOrResearchSponsership;
            return PartialView(model);

        }


        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            if (ModelState.IsValid == false)
            {
                return Json(new { status = false, message = GetModelError() });
            }

            // An existing request may only be edited when it has no approvals, is a main request
            // (MainType 0) and was created by the current user; any other case gets the can't-edit
            // message.
            if (model.MasterRequestCode != null && (!(!model.HaveAnyApproval && model.MainType == 0) || model.CreatedBy != CurrentUser.UserCode))
                return Json(new { status = false, message = WFCommonRes.MsgCantEditRequestHaveAction });

            string message = string.Empty;
            List<EmployeeModel> toMailingList = new List<EmployeeModel>();
            // Whether this is an add is read before the code is overwritten at 153, because a
            // successful save always fills MasterRequestCode.
            var isAdd = model.MasterRequestCode == null;

            model.RequestTypeCode = (byte)RequestType.AcademicOrResearchSponsership;
            WebApiResponse<MasterRequestPostResponseModel> response;
            if (model.MasterRequestCode != null)
            {
                response = await _apiWFAcademicService.EditSponser(model, model.MasterRequestCode);
            }
            else
            {
                response = await _apiWFAcademicService.AddSponser(model);
            }

            if (response.IsSucceded == false)
                return Json(new { status = false, message = response.Message });

            // The API returns the employees to notify along with the saved request's code; the
            // code is needed below for the attachment folder.
            toMailingList = response.Response.lstMailAddresses;

            model.MasterRequestCode = response.Response.MasterRequestCode;



            #region Move Files

            // Attachment sync only runs when the model lists at least one file, so removing every
            // file leaves the folder untouched.
            if (model.WfMasterRequestsFiles?.Any() == true)
            {
                foreach (var File in model.WfMasterRequestsFiles)
                {
                    var fileName = Path.GetFileName(File.FileName);
                    // GetWorkFlowPathAttachment gives the target path for this request and type
                    // and passes back the file's current location through sourceFile, which
                    // SaveRequestFile then copies or moves from.
                    var destinationPath =
                        GetWorkFlowPathAttachment(fileName, model.MasterRequestCode.Value,
                            (RequestType)RequestTypeInt, out string sourceFile);
                    AttachmentHelper.SaveRequestFile(destinationPath, sourceFile, fileName, false);
                }
                //Delete deleted files
                var destinationFolderPath =
                    Server.MapPath(string.Format("{0}/{1:000}/", CommonHelper.SelectedBranch.WorkFlowFolder,
                        RequestTypeInt) + model.MasterRequestCode.Value.ToString("0000000"));
                var uplodedFiles = new DirectoryInfo(destinationFolderPath).GetFiles();

                // Any file already in the folder whose name is not in the posted list is deleted,
                // so the folder ends up holding exactly the listed attachments.
                foreach (var file in uplodedFiles)
                {
                    var isNewFile = model.WfMasterRequestsFiles.Where(p => Path.GetFileName(p.FileName) == file.Name).Any();
                    if (isNewFile == false)
                        file.Delete();
                }


            }

            #endregion

            #region Send Emails

            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestTypes = requestTypeRepository.GetById(RequestTypeInt);
            // Mail goes out only when this request type has email notification switched on;
            // otherwise the save still succeeds.
            if (requestTypes.SendEmailNotification)
            {

                var emailTemplate = await GetEmailTemplateForRequest(model,
                    EmailTemplateCodes.AddAcademicSponserRequest, toMailingList);

                // The body and subject come from the AddAcademicSponserRequest template, filled
                // with the request's and employee's details.
                SendMailWithEmbeddedImageWFAcademic(RequestType.AcademicOrResearchSponsership,
                       model.TrackCode, toMailingList, null, null, emailTemplate.Subject, emailTemplate.Body);



            }


            #endregion
            message = ValidationMessageRes.SaveSuccess;
            // Only a successful API response reaches this point, so status is always true here.
            return Json(new { status = response.IsSucceded, message = message });
        }


        /// <summary>
        /// Builds the email for a request: it picks the template by template code and the request
        /// employee's level, fills the Razor placeholders from the request, the employee and the
        /// current user, and may append the employee's name to the subject. Both Save and Cancel
        /// call it. It reads model.AcademicSponser without a null check, so that must be filled in.
        /// </summary>
        private async Task<EmailTemplateModel> GetEmailTemplateForRequest(ApiMasterRequestsModel model,
             EmailTemplateCodes emailTemplateCodes, List<EmployeeModel> lstMailAddresses)
        {
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var employee = empRepository.GetEmpInfoForEmailTemplate(model.EmployeeCode.GetValueOrDefault());
            var currentEmployee = empRepository.GetEmployeeName(CurrentUser.EmployeeCode.GetValueOrDefault());
            var emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var emailTemplate =
                emailTemplateRepo.GetEmailTemplate((int)emailTemplateCodes, employee.LevelCode.GetValueOrDefault());

            string receiverUserNameAr = string.Empty, receiverUserNameEn = string.Empty;
            // Receiver names depend on the mailing list: more than one recipient gets a fixed
            // group wording in both languages, exactly one gets that employee's Arabic and English
            // names, and an empty list leaves both empty.
            if (lstMailAddresses.Count > 1)
            {
                receiverUserNameAr = "جميعاً";
                receiverUserNameEn = "All";
            }
            else if (lstMailAddresses.Count == 1)
            {
                receiverUserNameAr = lstMailAddresses[0].Arabic_Name;
                receiverUserNameEn = lstMailAddresses[0].English_Name;
            }

            SponserRequestFields templateFields = new SponserRequestFields();
            // The fund status names are fetched from the API only when a code is set; otherwise
            // both are empty.
            if (model.AcademicSponser.FundStatusCode.HasValue)
            {
                var response = await _apiWFAcademicService.GetAcademicFundStatus(model.AcademicSponser.FundStatusCode);
                var fundStatus = response.Response;
                templateFields.FundStatusEn = fundStatus.Name;
                templateFields.FundStatusAr = fundStatus.Arabic_Name;
            }
            else
            {
                templateFields.FundStatusEn = string.Empty;
                templateFields.FundStatusAr = string.Empty;
            }

            if (model.AcademicSponser.StartDate.HasValue)
            {
                // Dates are written as yyyy-MM-dd, so 5 March 2024 becomes "2024-03-05"; a missing
                // date becomes an empty string.
                templateFields.StartDate = model.AcademicSponser.StartDate.Value.ToString("yyyy-MM-dd");
            }
            else
            {
                templateFields.StartDate = string.Empty;
            }

            if (model.AcademicSponser.EndDate.HasValue)
            {
                templateFields.EndDate = model.AcademicSponser.EndDate.Value.ToString("yyyy-MM-dd");
            }
            else
            {
                templateFields.EndDate = string.Empty;
            }

            templateFields.ProjectTitle = model.AcademicSponser.ProjectTitle;
            templateFields.AgencyTitle = model.AcademicSponser.AgencyTitle;
            templateFields.EmployeeName = employee.English_Name;
            templateFields.EmployeeNameAr = employee.Arabic_Name;
            templateFields.DepartmentName = employee.DepartmentName;
            templateFields.DepartmentNameAr = employee.DepartmentNameAr;
            templateFields.SectionName = employee.SectionName;
            templateFields.SectionNameAr = employee.SectionNameAr;
            // A missing request date prints as DateTime.MinValue, "0001-01-01".
            templateFields.RequestDate = model.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            templateFields.PositionName = employee.PositionName;
            templateFields.PositionNameAr = employee.PositionNameAr;
            templateFields.EmployeeCode = employee.EmployeeCode.ToString();
            // The signatory is the logged-in user's employee; a failed lookup leaves the names
            // null instead of throwing.
            templateFields.SignatoryName = currentEmployee?.English_Name;
            templateFields.SignatoryNameAr = currentEmployee?.Arabic_Name;
            templateFields.ReceiverUserNameAr = receiverUserNameAr;
            templateFields.ReceiverUserNameEn = receiverUserNameEn;
            emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);


            // SubjectAppendCode picks which employee name goes after the subject. A code that
            // matches neither case still appends a single space with empty text.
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
                }
                emailTemplate.Subject += " " + appendedText;
            }


            return emailTemplate;
        }




        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            string message;
            bool status;
            try
            {
                var getrequestByIdresponse = await _apiWFAcademicService.GetSponser(id);
                var request = getrequestByIdresponse.Response;
                // Delete is refused once any approval exists or when the caller did not create the
                // request. Unlike edit, the main type is not checked here.
                if (request.HaveAnyApproval || request.CreatedBy != CurrentUser.UserCode)
                    return Json(new
                    {
                        Result = false,
                        message = WFCommonRes.MsgCantDeleteRequestHaveAction
                    });


                // The API's success flag picks the delete-success or delete-failed message; any
                // exception is logged and turned into the general error message.
                var response = await _apiWFAcademicService.RemoveSponserRequest(id);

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
            catch (Exception e)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Delete Sponser Request Error",
                    false);
            }

            // This response uses the key Result instead of status, so the client script for delete
            // must read that key.
            return Json(new
            {
                Result = status,
                message = message
            });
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
                // The request is loaded without signatures only to get the data for the email
                // template; the cancel itself sends a separate model.
                var getrequestByIdresponse = await _apiWFAcademicService.GetSponserWithOutSigById(id);
                var model = getrequestByIdresponse.Response;
                var SponserRequest = new ApiMasterRequestsModel();
                // CreateFactoryForCancelRequest fills the empty model with the request id, the
                // current user and the client time in both calendars; this is what the cancel
                // endpoint receives.
                SponserRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, clientDateTime,
                    DateUtilities.ConvertDateToHijri(clientDateTime, 0));

                var cancelResponse = await _apiWFAcademicService.CancelRequest(SponserRequest);
                // The cancel endpoint returns the employees to notify. If it fails, status stays
                // false and the message stays empty.
                toMailingList = cancelResponse.Response;
                if (cancelResponse.IsSucceded)
                {
                    var emailTemplate = await GetEmailTemplateForRequest(model,
                     EmailTemplateCodes.RejectAcademicSponserRequest, toMailingList);
                    SendMailWithEmbeddedImageWFAcademic(RequestType.AcademicOrResearchSponsership, model.TrackCode,
                        toMailingList, null, null, emailTemplate.Subject, emailTemplate.Body);
                    message = WFCommonRes.RequestCancelSaveSuccess;
                    status = true;
                }
            }
            catch (Exception e)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Cancel Sponser Request Error",
                    false);
            }

            return Json(new
            {
                status = status,
                message = message
            });
        }

        public async Task<ActionResult> RequestSignaturesStatus(int id)
        {
            // Returns the request's signature records as a partial view, with no authorization
            // filter on this action.
            var response = await _apiWFAcademicService.GetMasterRequestsSignatures(id);
            var requestSignatures = response.Response;

            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }

        public async Task<ActionResult> Details(int id)
        {
            var response = await _apiWFAcademicService.GetSponserRequestDetails(id);
            var model = response.Response;
            //if request is child (Actions) do this condition
            if (model != null && model.MainType > 0)
            {
                model.AcademicSponser = model.ParentRequestNavigation.AcademicSponser;
                model.ParentRequestNavigation = null;
            }
            return PartialView(model);
        }

    }
}
