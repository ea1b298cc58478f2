/*
 * Serves the screens for requests that carry a section name together with either an existing
 * department code or free-text department names, plus an optional division. Reads and writes go
 * through the injected workflow API service; repositories are used only for departments,
 * divisions, employee tracks, employees and email templates. The constructor stamps header data
 * for the fixed request type before any action runs. Save (GET) builds the form, and Save (POST)
 * adds or edits after checking the stored request. Delete and Cancel return a JSON status and
 * message, and success on add, delete or cancel calls StartWorkFlowHub with the request type.
 */
using BLL.AdminComm;
using BLL.Archive;
using BLL.Common;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.AdminComm.Resources;
using Models.Base;
using static Models.Base.Constants;
using Models.Base.Resources;
using Models.Common;
using Models.Common.Resources;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using SST.Integration;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;
using ValidationMessageRes = Models.Base.Resources.ValidationMessageRes;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using EmployeeTrackRepository = BLL.WorkFlow.EmployeeTrackRepository;
    public class NewSectionDepartRequestController : WorkFlowBaseController
    {
        /// <summary>
        /// The enum form is used for the employee-track lookup and StartWorkFlowHub, and the
        /// integer for header data, search and the saved model; both stand for one request type and
        /// have to change together.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.AcademicNewDepart;
        private const int RequestTypeInt = 43;
        private readonly IApiWorkFlowService _apiWFService;
        public NewSectionDepartRequestController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // Runs once per controller instance, so the header data is in place before any action
            // calls the service.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        #region Views

        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // Every department is loaded into ViewBag.Departments for the index view.
            DepartmentRepository depart = new DepartmentRepository(ConnectionString, CurrentLanguage);
            ViewBag.Departments = depart.GetAllDepartments();
            return View();
        }



        #endregion

        #region Get Methods

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> NewSectionDepartRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The signed-in user and fixed request type replace any values the client posted for
            // these filters; paging comes from the Kendo grid request.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWFService.GetSearchNewSectionDepartRequest(searchModel);
            var result = response.Response ;

            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }
        #region Save

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // Client-local time from UTC, stored along with its Hijri conversion.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            ApiMasterRequestsModel model;

            if (id.HasValue)
            {
                var response = await _apiWFService.GetNewSectionDepartRequest(id.GetValueOrDefault());
                model = response.Response;
                // SetFactoryBeforeEdit stamps the current user, time, Hijri date and language onto
                // the loaded request.
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentLanguage);

                
                // IsNewDepartment is set from whether the stored DepartmentCode is non-empty, so
                // the edit form's flag follows the saved department choice.
                model.NewSectionDepartRequest.IsNewDepartment = !string.IsNullOrEmpty(model.NewSectionDepartRequest.DepartmentCode);
            }
            else
            {
                // A new model is created for the current user; track name and code are added only
                // when the user has an employee code and a track exists, with a null TrackId
                // giving TrackCode 0.
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));
                if (!CurrentUser.EmployeeCode.HasValue) return PartialView(model);
                EmployeeTrackModel employeeTrack = new EmployeeTrackRepository(ConnectionString, CurrentLanguage).GetEmployeeTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), (int)RequestTypeEnum, false);
                if (employeeTrack == null) return PartialView(model);
                model.TrackName = employeeTrack.TrackName;
                model.TrackCode = employeeTrack.TrackId.GetValueOrDefault();
            }

            return PartialView(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            // Edits are checked against the stored request and refused with one message if it is
            // missing, already has an approval, has a MainType other than 0, or belongs to another
            // creator.
            if (model.MasterRequestCode.HasValue)
            {
                var storedResponse = await _apiWFService.GetNewSectionDepartRequest(model.MasterRequestCode.GetValueOrDefault());
                ApiMasterRequestsModel storedModel = storedResponse.Response;
                if (storedModel == null || storedModel.HaveAnyApproval || storedModel.MainType != 0 || storedModel.CreatedBy != CurrentUser.UserCode)
                {
                    return Json(new { status = false, message = WFCommonRes.MsgCantEditRequestHaveAction });
                }
            }

            string message = string.Empty;
            // Captured before saving so the later notification step knows whether this was an add.
            bool isAdd = (!model.MasterRequestCode.HasValue);
            // The request type is forced on the server regardless of what the form posted.
            model.RequestTypeCode = RequestTypeInt;

            WebApiResponse<MasterRequestPostResponseModel> response;
            if (model.MasterRequestCode.HasValue)
            {
                response = await _apiWFService.EditNewSectionDepartRequest(model, model.MasterRequestCode);
            }
            else
            {
                response = await _apiWFService.AddNewSectionDepartRequest(model);
            }


            if (!response.IsSucceded)
            {
                // A failed API response returns the API's message; a successful one returns the
                // fixed save-with-email text.
                return Json(new { status = false, message = response.Message });
            }

            message =   ValidationMessageRes.SaveSuccessWithSendingEmail;

            // StartWorkFlowHub runs only after an add, never after an edit.
            if (isAdd)
                StartWorkFlowHub(RequestTypeEnum);

            return Json(new { status = response.IsSucceded, message = message });
        }

        #region Email Template

        /// <summary>
        /// Fills the email template fields from the passed model, the current employee's names and
        /// the recipients, then renders the body with RazorParse and may extend the subject. The
        /// template is chosen by code and by the current employee's level.
        /// </summary>
        private EmailTemplateModel GetEmailTemplateForRequest(ApiMasterRequestsModel model, EmailTemplateCodes emailTemplateCodes, List<EmployeeModel> lstMailAddresses)
        {
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            EmployeeModel currentEmployee = empRepository.GetEmployeeName(CurrentUser.EmployeeCode.GetValueOrDefault());

            EmailTemplateRepository emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            EmailTemplateModel emailTemplate = emailTemplateRepo.GetEmailTemplate((int)emailTemplateCodes, currentEmployee.LevelCode.GetValueOrDefault());

            //Default Value
            string receiverUserNameAr;
            string receiverUserNameEn;

            // More than one recipient gives fixed collective receiver labels; otherwise the first
            // entry's names are used, so an empty list cannot reach the else branch safely.
            if (lstMailAddresses.Count > 1)
            {
                receiverUserNameAr = "جميعاً";
                receiverUserNameEn = "All";
            }
            else
            {
                receiverUserNameAr = lstMailAddresses[0].Arabic_Name;
                receiverUserNameEn = lstMailAddresses[0].English_Name;
            }

            NewSectionDepartRequestFields templateFields = new NewSectionDepartRequestFields();

            //if Dapartment Exists  and Department filled
            if (!string.IsNullOrEmpty(model.NewSectionDepartRequest.DepartmentCode))
            {
                // With a DepartmentCode, names come from the department repository; otherwise the
                // model's free-text DepartmentAr and DepartmentEn are used.
                DepartmentRepository departRepo = new DepartmentRepository(ConnectionString, CurrentLanguage);
                DepartmentModel currentDepart = departRepo.GetDepartmentByCode(model.NewSectionDepartRequest.DepartmentCode);

                templateFields.DepartmentAr = currentDepart.Arabic_Name;
                templateFields.DepartmentEn = currentDepart.Name;
            }
            else
            {
                templateFields.DepartmentAr = model.NewSectionDepartRequest.DepartmentAr;
                templateFields.DepartmentEn = model.NewSectionDepartRequest.DepartmentEn;
            }
            if (!string.IsNullOrEmpty(model.NewSectionDepartRequest.DivisionCode))
            {
                // Division names come from the repository when DivisionCode is set, and are empty
                // strings otherwise.
                var _divisionRepository = new DivisionRepository(ConnectionString, CurrentLanguage);
                var division = _divisionRepository.GetDivision(model.NewSectionDepartRequest.DivisionCode);
                templateFields.DivisionAr = division.Arabic_Name;
                templateFields.DivisionEn = division.Name;
            }
            else
            {
                templateFields.DivisionAr = String.Empty;
                templateFields.DivisionEn = String.Empty;
            }

            templateFields.SectionNameEn = model.NewSectionDepartRequest.SectionNameEn;
            templateFields.SectionNameAr = model.NewSectionDepartRequest.SectionNameAr;

            // A null RequestDate formats as 0001-01-01, the DateTime.MinValue default.
            templateFields.RequestDate = model.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            templateFields.SignatoryName = currentEmployee.English_Name;
            templateFields.SignatoryNameAr = currentEmployee.Arabic_Name;
            templateFields.ReceiverUserNameAr = receiverUserNameAr;
            templateFields.ReceiverUserNameEn = receiverUserNameEn;

            emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);

            // With no SubjectAppendCode the stored subject is returned as is.
            if (emailTemplate.SubjectAppendCode == null) return emailTemplate;

            string appendedText = String.Empty;
            // Only the two name codes set appendedText; any other code leaves it empty, so the
            // subject ends with a lone added space. For example, "Request" with EmployeeNameAr
            // becomes "Request " plus the Arabic name.
            switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode.Value)
            {
                case SubjectAppendItems.EmployeeNameAr:
                    appendedText = currentEmployee.Arabic_Name;
                    break;

                case SubjectAppendItems.EmployeeNameEn:
                    appendedText = currentEmployee.English_Name;
                    break;
            }

            emailTemplate.Subject += " " + appendedText;
            return emailTemplate;
        }

        #endregion

        #endregion
        #endregion

        #region Post Methods

        #region Delete

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            // Any exception is logged with a fixed title and turned into a general-error message;
            // the hub is notified only when the API confirms removal.
            bool status;
            string message;
            try
            {
                var response = await _apiWFService.RemoveNewSectionDepartRequest(id);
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
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete NewSection Depart Request Error");
            }
            if (status)
                StartWorkFlowHub(RequestTypeEnum);
            return Json(new { status, message });
        }

        #endregion

        #region Cancel

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            // Besides the action filter, this action also requires CheckAuthorization with a fixed
            // code, and on failure returns the UnAuthorized view rather than JSON.
            if (!CheckAuthorization(15073))
            {
                return View(UnAuthorized);
            }

            // Defaults to false with an empty message, which is what a non-throwing failed cancel
            // returns.
            bool status = false;
            string message = String.Empty;
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            try
            {
                List<EmployeeModel> toMailingList = new List<EmployeeModel>();
                // Reads the request without signatures before cancelling; exceptions here or in
                // the cancel call are caught below.
                var getrequestByIdresponse = await _apiWFService.GetNewSectionDepartWithOutSigById(id);
                ApiMasterRequestsModel model = getrequestByIdresponse.Response;
                // The cancel call receives a new model from CreateFactoryForCancelRequest holding
                // the id, current user, client time and Hijri date.
                ApiMasterRequestsModel NewSectionDepartRequest = new ApiMasterRequestsModel();
                NewSectionDepartRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, clientDateTime,
                                                                     DateUtilities.ConvertDateToHijri(clientDateTime));

                var cancelResponse = await _apiWFService.CancelRequest(NewSectionDepartRequest);
                // The cancel response's employee list is held in toMailingList.
                toMailingList = cancelResponse.Response;
                if (cancelResponse.IsSucceded)
                {
                    message 
                        = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                    status = true;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Cancel NewSectionDepartRequest Error");
            }

            if (status)
                StartWorkFlowHub(RequestTypeEnum);
            return Json(new { status, message });
        }

        #endregion

        #region Related To Details Screen

        /// <summary>
        /// Loads the request's signatures for the shared _RequestSignaturesStatus partial.
        /// </summary>
        public async Task<ActionResult> RequestSignaturesStatus(int id)
        {
            var response = await _apiWFService.GetMasterRequestsSignatures(id);
            List<ApiMasterRequestsSignatureModel> requestSignatures = response.Response;
            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }

        public async Task<ActionResult> Details(int id)
        {

            var response = await _apiWFService.GetNewSectionDepartRequestDetails(id);
            ApiMasterRequestsModel model = response.Response;
            // For MainType above zero, the NewSectionDepartRequest payload comes from the parent
            // request, whose navigation is then cleared; a null model is passed on unchanged.
            if (model != null && (model.MainType > 0))
            {
                model.NewSectionDepartRequest = model.ParentRequestNavigation.NewSectionDepartRequest;
                model.ParentRequestNavigation = null;
            }
            
            return PartialView(model);
        }
        #endregion
        #endregion
    }


}
