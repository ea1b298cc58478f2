/*
 * Drives the PG supervision workflow request screens (grid, create and edit form, delete, cancel,
 * signature status, details and a publications lookup), each backed by the injected academic
 * workflow API service. Every search and save pins the request type to 40, and the grid is always
 * scoped to the signed-in user. Saving calls the API first. It then uses the returned request code
 * to copy uploaded attachments into that request's folder and prune files no longer listed. If the
 * request type has notifications enabled, it sends an email built by GetEmailTemplateForRequest.
 * Cancel reuses the same template builder with a different template code and the recipient list
 * returned by the cancel call.
 */
#region

using BLL.Base;
using BLL.Common;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using SST.Integration.Dto;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;

#endregion

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    using Models = global::Models;
  public class PGSupervisionRequestController : WorkFlowBaseController
  {
    #region Private Fields
    private const RequestType RequestTypeEnum = RequestType.PGSupervision;
    /// <summary>
    /// Numeric request type code stamped on every search and model, and used as the three-digit
    /// folder segment when attachments are stored.
    /// </summary>
    private const int RequestTypeInt = 40;

    private readonly IApiWFAcademicService _apiWFAcademicService;
    public PGSupervisionRequestController
      (
      IApiWFAcademicService apiWFAcademicService
      )
    {
      _apiWFAcademicService = apiWFAcademicService;
    }
    #endregion Private Fields
    #region Public Methods
    [SSTAuthorizationActionFilterBefore]
    public ActionResult Index()
    {
      return View();
    }
    [SSTAuthorizationActionFilterBefore]
    public async Task<ActionResult> PGSupervisionRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
    {
      // Overwrites whatever user and request type the client sent, so the grid only lists this
      // user's requests of this type; a missing main type becomes 0.
      searchModel.SrchUserId = CurrentUser.UserCode;
      searchModel.SrchMainType = searchModel.SrchMainType.GetValueOrDefault();
      searchModel.SrchRequestType = RequestTypeInt;
      searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

      var response = await _apiWFAcademicService.GetSearchPGSupervisionRequest(searchModel);
      var result = response.Response;
      // Rows with MainType above 0 take their supervision details from the parent request, so
      // those are copied onto the row itself and every grid row exposes the same fields; the null
      // checks skip the copy when the response carries no items.
      if (result != null && result.Items != null && result.Items.Any(p => p.MainType > 0))
      {
        result.Items.Where(p => p.MainType > 0).ToList().ForEach(p => p.AcademicPgsupervision = p.ParentRequestNavigation.AcademicPgsupervision);
      }
      return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);

    }

    [SSTAuthorizationActionFilterBefore]
    public async Task<ActionResult> Save(int? id)
    {
      // One client-local timestamp feeds both the Gregorian and the Hijri dates, so the two stamps
      // always describe the same moment.
      DateTime clientTime = GetClientDateTime(DateTime.UtcNow);
      ApiMasterRequestsModel model;
      if (id != null)
      {
        var response = await _apiWFAcademicService.GetPGSupervision(id.GetValueOrDefault());
        model = response.Response;
        model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientTime, DateUtilities.ConvertDateToHijri(clientTime), CurrentLanguage);
        if (model.AcademicPgsupervision.PgsupervisionPublications != null)
        {
          // Each publication's code is copied into its MasterRequestCode, so the edit view sees
          // the same value in both fields; Details does the same.
          model.AcademicPgsupervision.PgsupervisionPublications.ForEach(p => p.MasterRequestCode = p.PublicationCode);
        }
      }
      else
      {
        // A new request is stamped with the current user, the employee and the client-local
        // Gregorian and Hijri dates, and starts with an empty supervision section.
        model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode, clientTime, DateUtilities.ConvertDateToHijri(clientTime));
        model.AcademicPgsupervision = new AcademicPgsupervisionModel();
        model.RequestTypeCode = RequestTypeInt;
        // The track lookup runs only when the user is linked to an employee; it prefills the track
        // name and code from that employee's track for request type 40.
        if (CurrentUser.EmployeeCode != null)
        {
          EmployeeTrackModel employeeTrack = new EmployeeTrackRepository(ConnectionString, CurrentLanguage).GetEmployeeTrack
              (CurrentUser.EmployeeCode.GetValueOrDefault(), RequestTypeInt, false);
          model.TrackName = employeeTrack.TrackName;
          model.TrackCode = employeeTrack.TrackId.GetValueOrDefault();
        }
      }
      // Set again after both branches, so an edited request loaded from the API also carries type
      // 40 into the form.
      model.RequestTypeCode = RequestTypeInt;
      return PartialView(model);
    }

    [HttpPost, SSTAuthorizationActionFilterBefore]
    public async Task<ActionResult> Save(ApiMasterRequestsModel model)
    {
      if (!ModelState.IsValid)
      {
        return Json(new { status = false, message = GetModelError() });
      }

      // For edits the stored copy is reloaded first; the edit is refused if the request is
      // missing, already has any approval, is a child request (MainType not 0), or was created by
      // a different user.
      if (model.MasterRequestCode != null)
      {
        var storedResponse = await _apiWFAcademicService.GetPGSupervision(model.MasterRequestCode.GetValueOrDefault());
        if (!storedResponse.IsSucceded)
          return Json(new { status = false, message = storedResponse.Message });
        var storedRequest = storedResponse.Response;
        if (storedRequest == null || (storedRequest.HaveAnyApproval || storedRequest.MainType != 0) || storedRequest.CreatedBy != CurrentUser.UserCode)
          return Json(new { status = false, message = WFCommonRes.MsgCantEditRequestHaveAction });
      }
      string message = string.Empty;
      List<EmployeeModel> toMailingList = new List<EmployeeModel>();
      bool isAdd = model.MasterRequestCode == null;
      model.RequestTypeCode = RequestTypeInt;
      WebApiResponse<MasterRequestPostResponseModel> response;
      // A non-null MasterRequestCode selects edit, null selects add; both return the saved code
      // and the mailing list.
      if (model.MasterRequestCode != null)
      {
        response = await _apiWFAcademicService.EditPGSupervision(model, model.MasterRequestCode);
      }
      else
      {
        response = await _apiWFAcademicService.AddPGSupervision(model);
      }

      if (!response.IsSucceded)
        return Json(new { status = false, message = response.Message });
      toMailingList = response.Response.lstMailAddresses;
      // The returned code is required before attachments can be placed, because it names the
      // destination folder (for a new request the posted model had none).
      model.MasterRequestCode = response.Response.MasterRequestCode;
      if (model.WfMasterRequestsFiles?.Any() == true)
      {
        foreach (var File in model.WfMasterRequestsFiles)
        {
          // Each listed file is resolved to its destination under this request's folder and copied
          // there from its source location.
          string destinationPath = GetWorkFlowPathAttachment(File.FileName, model.MasterRequestCode.GetValueOrDefault(), (RequestType)RequestTypeInt, out string sourceFile);
          AttachmentHelper.SaveRequestFile(destinationPath, sourceFile, File.FileName, false, false);
        }
        // Folder path is the branch workflow folder, the type as three digits, then the request
        // code padded to seven digits; for example code 123 gives ".../040/0000123".
        string destinationFolderPath = Server.MapPath(string.Format("{0}/{1:000}/", CommonHelper.SelectedBranch.WorkFlowFolder, RequestTypeInt) +
                    model.MasterRequestCode.GetValueOrDefault().ToString("0000000"));
        DirectoryInfo directoryInfo = new DirectoryInfo(destinationFolderPath);
        FileInfo[] uplodedFiles = directoryInfo.GetFiles();
        // Any file in the folder whose name is not in the submitted list is deleted, so the folder
        // mirrors the form. This only runs when the list is non-empty, so a save with no files
        // leaves existing files untouched.
        foreach (FileInfo file in uplodedFiles)
        {
          bool isNewFile = model.WfMasterRequestsFiles.Where(p => p.FileName == file.Name).Any();
          if (!isNewFile)
          {
            file.Delete();
          }

        }
      }

      RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
      RequestTypeModel requestTypes = requestTypeRepository.GetById(RequestTypeInt);
      // Email is sent only when the request type's configuration enables notifications; recipients
      // come from the save response.
      if (requestTypes.SendEmailNotification)
      {
        EmailTemplateModel emailTemplate = await GetEmailTemplateForRequest(model, EmailTemplateCodes.NewPGSupervisionRequest, toMailingList);
        SendMailWithEmbeddedImageWFAcademic(RequestType.PGSupervision, model.TrackCode, toMailingList, null, null, emailTemplate.Subject, emailTemplate.Body);
      }
      message = Models.Base.Resources.ValidationMessageRes.SaveSuccess;
      // The status is always true here, since every failure path has already returned.
      return Json(new { status = response.IsSucceded, message });
    }
    /// <summary>
    /// Builds the email from the template for the given code, chosen by the requester's level. It
    /// loads the requester (model.EmployeeCode) and the current user as signatory, renders the body
    /// with Razor from the collected fields, and may append a name to the subject.
    /// </summary>
    private async Task<EmailTemplateModel> GetEmailTemplateForRequest(ApiMasterRequestsModel model,
      EmailTemplateCodes emailTemplateCodes, List<EmployeeModel> lstMailAddresses)
    {
      EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
      EmployeeModel employee = empRepository.GetEmpInfoForEmailTemplate(model.EmployeeCode.GetValueOrDefault());
      EmployeeModel currentEmployee = empRepository.GetEmployeeName(CurrentUser.EmployeeCode.GetValueOrDefault());
      var emailTemplate = new EmailTemplateRepository(ConnectionString, CurrentLanguage).
          GetEmailTemplate((int)emailTemplateCodes, levelCode: employee.LevelCode.GetValueOrDefault(), jobTypeCode: null);

      string receiverUserNameAr, receiverUserNameEn;
      // A name is used only when there is exactly one recipient; zero or several recipients get
      // the generic all-recipients wording in both languages.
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
      PgSupervisionRequestFields templateFields = new PgSupervisionRequestFields();
      // Institute names are looked up only when a code is set; otherwise both are empty strings so
      // the template renders blanks.
      if (model.AcademicPgsupervision.InstituteCode != null)
      {
        var response = await _apiWFAcademicService.GetAcademicInstitute(model.AcademicPgsupervision.InstituteCode);
        AcademicInstituteModel fundStatus = response.Response;
        templateFields.InstituteEn = fundStatus.Name;
        templateFields.InstituteAr = fundStatus.Arabic_Name;
      }
      else
      {
        templateFields.InstituteEn = string.Empty;
        templateFields.InstituteAr = string.Empty;
      }
      templateFields.StudentID = model.AcademicPgsupervision.StudentID;
      templateFields.StudentName = model.AcademicPgsupervision.StudentName;
      templateFields.SchoolTitleTypeCode = model.AcademicPgsupervision.SchoolTitleTypeCode;
      templateFields.ProgramTitleTypeCode = model.AcademicPgsupervision.ProgramTitleTypeCode;
      templateFields.EmployeeName = employee.English_Name;
      templateFields.EmployeeNameAr = employee.Arabic_Name;
      templateFields.DepartmentName = employee.DepartmentName;
      templateFields.DepartmentNameAr = employee.DepartmentNameAr;
      templateFields.SectionName = employee.SectionName;
      templateFields.SectionNameAr = employee.SectionNameAr;
      // A missing request date renders as 0001-01-01 because GetValueOrDefault yields
      // DateTime.MinValue.
      templateFields.RequestDate = model.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd");
      templateFields.PositionName = employee.PositionName;
      templateFields.PositionNameAr = employee.PositionNameAr;
      templateFields.EmployeeCode = employee.EmployeeCode.ToString();
      // Null-conditional access leaves the signatory blank when the current user has no employee
      // record.
      templateFields.SignatoryName = currentEmployee?.English_Name;
      templateFields.SignatoryNameAr = currentEmployee?.Arabic_Name;
      templateFields.ReceiverUserNameAr = receiverUserNameAr;
      templateFields.ReceiverUserNameEn = receiverUserNameEn;
      emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);
      // When SubjectAppendCode is EmployeeNameEn, a subject "New request" becomes "New request"
      // plus a space and the requester's English name. Any unlisted code appends an empty string,
      // which leaves only a trailing space.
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
          default:
            appendedText = string.Empty;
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
        // The request is reloaded so that ownership and approval state come from the server rather
        // than the client.
        var getrequestByIdresponse = await _apiWFAcademicService.GetPGSupervision(id);


        var request = getrequestByIdresponse.Response;

        // Deletion is refused once any approval exists or when the caller did not create the
        // request.
        if (request.HaveAnyApproval || request.CreatedBy != CurrentUser.UserCode)
          return Json(new { status = false, message = WFCommonRes.MsgCantDeleteRequestHaveAction });
        var response = await _apiWFAcademicService.RemovePGSupervisionRequest(id);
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
        // Any exception, including one caused by a request that could not be loaded, is logged as
        // a warning and reported as a general error.
        status = false;
        message = Models.Base.Resources.ValidationMessageRes.GeneralError;
        LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Warning, "Delete PGSupervision Request Error");
      }

      return Json(new { status, message });

    }

    [HttpPost, SSTAuthorizationActionFilterBefore]
    public async Task<ActionResult> Cancel(int id)
    {
      bool status = false;
      string message = string.Empty;
      DateTime clientTime = GetClientDateTime(DateTime.UtcNow);
      try
      {
        List<EmployeeModel> toMailingList = new List<EmployeeModel>();
        // Loaded without signatures; it is used only to fill the email fields and supply the track
        // code for sending.
        var getrequestByIdresponse = await _apiWFAcademicService.GetPGSupervisionWithOutSigById(id);
        var model = getrequestByIdresponse.Response;

        ApiMasterRequestsModel PGSupervisionRequest = new ApiMasterRequestsModel();
        // The cancel model carries only the id, the cancelling user and the client-local Gregorian
        // and Hijri dates; CancelRequest returns the recipients to notify.
        PGSupervisionRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, clientTime,
        DateUtilities.ConvertDateToHijri(clientTime));
        var toMailingListResponse = await _apiWFAcademicService.CancelRequest(PGSupervisionRequest);
        toMailingList = toMailingListResponse.Response;
        // The email and success message are sent only after a successful cancel; otherwise status
        // stays false with an empty message.
        if (toMailingListResponse.IsSucceded)
        {
          EmailTemplateModel emailTemplate = await GetEmailTemplateForRequest(model, EmailTemplateCodes.PgSupervisionRequesEdit, toMailingList);
          SendMailWithEmbeddedImageWFAcademic(RequestType.PGSupervision, model.TrackCode, toMailingList, null, null,
        emailTemplate.Subject, emailTemplate.Body);
          message = WFCommonRes.RequestCancelSaveSuccess;
          status = true;
        }
      }
      catch (Exception ex)
      {
        status = false;
        message = Models.Base.Resources.ValidationMessageRes.GeneralError;
        LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Warning, "Cancel PGSupervision Request Error");
      }
      return Json(new { status, message });
    }

    public async Task<ActionResult> RequestSignaturesStatus(int id)
    {
      var response = await _apiWFAcademicService.GetMasterRequestsSignatures(id);
      List<ApiMasterRequestsSignatureModel> requestSignatures = response.Response;
      return PartialView("_RequestSignaturesStatus", requestSignatures);
    }

    public async Task<ActionResult> Details(int id)
    {
      var response = await _apiWFAcademicService.GetPGSupervisionRequestDetails(id);
      var model = response.Response;

      if (model != null && model.MainType > 0)
      {
        // A child request shows its parent's supervision data; the parent navigation is cleared
        // after the copy, so the view only sees the flattened model.
        model.AcademicPgsupervision = model.ParentRequestNavigation.AcademicPgsupervision;
        model.ParentRequestNavigation = null;
      }
      if (model.AcademicPgsupervision.PgsupervisionPublications != null)
      {
        model.AcademicPgsupervision.PgsupervisionPublications.ForEach(p => p.MasterRequestCode = p.PublicationCode);
      }

      return PartialView(model);
    }


    public async Task<ActionResult> GetPublicationRequestByEmployee(int empCode)
    {
      // Both the signed-in user code and the requested employee code are passed, so the API can
      // scope the publications it returns.
      var response = await _apiWFAcademicService.GetPublicationRequestByEmployee(CurrentUser.UserCode, empCode);
      return Json(response.Response, JsonRequestBehavior.AllowGet);
    }



    #endregion Public Methods
  }
}
