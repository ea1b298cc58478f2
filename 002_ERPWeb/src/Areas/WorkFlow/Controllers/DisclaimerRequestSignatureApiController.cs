/*
 * Serves the screens through which a user signs disclaimer requests in the workflow, working only
 * through the injected workflow API service. Index loads the request type's comment rules for the
 * view, and DisclaimerRequest_Read returns the user's pending signatures as a paged grid result.
 * The GET Save decrypts the ids from the URL, loads one signature with its linked resignation or
 * vacation request and builds the signing form. The POST Save stamps each submitted signature with
 * the client's date and user, attaches any uploaded files as base64, saves it and reports one
 * combined status for the batch.
 */
using BLL.Base;
using BLL.WorkFlow;

using ERPWeb.Helper;

using Kendo.Mvc.UI;

using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;

using SST.Integration.Dto;

using SSTArchitectureBase.Paging;

using ERPWeb.Helper;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers;
using Models = global::Models;

public class DisclaimerRequestSignatureApiController : WorkFlowBaseController
{
    #region Fields
    private const RequestType RequestTypeEnum = RequestType.DisclaimerRequest;
    private readonly IApiWorkFlowService _apiWfService;  
    private const int RequestTypeInt = (int)RequestType.DisclaimerRequest;
    #endregion Fields

    #region Constructors
    public DisclaimerRequestSignatureApiController(IApiWorkFlowService apiWfService)
    {
        _apiWfService = apiWfService;
        // Header data for the disclaimer request type is set once here, so every later call
        // through this service instance carries it.
        _apiWfService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
    }
    #endregion Constructors

    #region Methods

    #region Saudi

    [Audit]
    [SSTAuthorizationActionFilterBefore]
    public async Task<ActionResult> Index(int? requestId)
    {
        var requestTypeResponse = await _apiWfService.GetRequestType(RequestTypeInt);
        // Only a null response ends the action early, showing the failure view; the two
        // mandatory-comment flags then come from the returned request type.
        if (requestTypeResponse == null) return View(ApiResponseFailure);
        ApiRequestTypeModel requestType = requestTypeResponse.Response;
        ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
        ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
        if (requestId != null)
        {
            ViewBag.RequestId = requestId;
        }
        return View();
    }

    [SSTAuthorizationActionFilterBefore]
    public async Task<ActionResult> DisclaimerRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
    {
        // The user filter is overwritten with the signed-in user, so the grid lists only that
        // user's signatures whatever the client sends.
        searchModel.SrchUserId = CurrentUser.UserCode;
        searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
        var response = await _apiWfService.GetDisclaimerRequestSignaturesByUser(searchModel);
        PagingResult<ApiDisclaimerRequestSignatureModel> result = response.Response;
        PagingResult<ApiDisclaimerRequestSignatureModel> requestSignatures = result;
        return Json(ConvertPagingResultToDataSourceResult(requestSignatures), JsonRequestBehavior.AllowGet);
    }

    [SSTAuthorizationActionFilterBefore]
    public async Task<ActionResult> Save(string strId
        , string strRequestId
        , string strequestTypeId
    )
    {
        // The three arguments arrive encrypted in the URL; each is decrypted and then parsed, and
        // a value that does not parse as a number throws from Convert.
        int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
        long requestId = Convert.ToInt64(EncryptionManager.DecryptUrl(strRequestId));
        long requestTypeId = Convert.ToInt64(EncryptionManager.DecryptUrl(strequestTypeId));

        var result = await _apiWfService.GetDisclaimerRequestSignaturesById(id);
        ApiDisclaimerRequestSignatureModel disclaimerSignatureModel = result.Response;
        ViewBag.StepNumber = disclaimerSignatureModel.StepNumber;
        ViewBag.TrackIsOrdered = disclaimerSignatureModel.TrackIsOrdered;

        Models.Personal.EmployeeModel employeeInfo = disclaimerSignatureModel.EmployeeInfo;
        employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
        ViewBag.EmployeeModel = employeeInfo;
        // Any request type other than resignation is handled as a combined vacation request, whose
        // navigation model is then read.
        if (requestTypeId == (long)RequestType.ResignationRequest)
        {
            ViewBag.ResignationRequestModel = disclaimerSignatureModel.ResignationRequestNavigation;
        }
        else
        {
            CombinedVacationsRequestModel vacationsRequestModel = disclaimerSignatureModel.VacationRequestNavigation;
            // The total days is the sum of the detail rows cast to byte, e.g. details of 3 and 5
            // days give 8; in the default unchecked context a sum above 255 wraps around.
            vacationsRequestModel.DaysCount = (byte)vacationsRequestModel.CombinedVacationsRequestDetails.Sum(p => p.DaysCount);
            ViewBag.VacationsRequestModel = vacationsRequestModel;
            BLL.WorkFlow.LookupRepository vacTypesRepository = new(ConnectionString, CurrentLanguage);
            ViewBag.VacationTypes = vacTypesRepository.GetVacationTypeSearch(false, true, false);
        }
        RequestTypeModel requestType = disclaimerSignatureModel.RequestType;
        ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
        ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;

        // When the disclaimer date is null, GetValueOrDefault gives DateTime.MinValue, so the
        // message shows 01/01/0001.
        ViewBag.MsgNotVaildSaveDisclaimerSignature = string.Format(ResignationRequestRes.MsgNotVaildSaveDisclaimerSignature,
            disclaimerSignatureModel.DisclaimerDate.GetValueOrDefault().ToString("dd/MM/yyyy"));

        // The form model carries only the ids, files and date-validity flag; everything else the
        // view needs travels in ViewBag.
        var model = new ApiDisclaimerRequestSignatureModel
        {
            DisclaimerRequestSignatureCode = id,
            RequestCode = (int?)requestId,
            RequestTypeId = (int)requestTypeId,
            RequestSignaturesFiles = disclaimerSignatureModel.RequestSignaturesFiles,
            IsVaildDisclaimerDate = disclaimerSignatureModel.IsVaildDisclaimerDate,
        };

        if (Request.IsAjaxRequest())
        {
            return View(model);
        }

        return View(model);
    }

    [HttpPost]
    [SSTAuthorizationActionFilterBefore]
    [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiDisclaimerRequestSignatureModel>))]
    public async Task<ActionResult> Save(List<ApiDisclaimerRequestSignatureModel> lstRequestSignatureModel)
    {
        bool anyException = false;
        bool anySaved = false;
        string message = string.Empty;
        bool status = false;
        // One undecided row (Approved equal to 0) rejects the whole batch before anything is
        // saved.
        if (lstRequestSignatureModel.Any(p => p.Approved == 0)) return Json(new { status = false, message = ValidationMessageRes.SelectAnotherOption });

        WebApiResponse<int> response = new();
        foreach (var model in lstRequestSignatureModel)
        {
            try
            {
                // Each file name is loaded only if it has no directory part. It is read from the
                // workflow attachment folder into base64 and then deleted from that folder, so the
                // upload is consumed even if the save below fails.
                if (model.RequestSignaturesFiles?.Any() == true)
                {
                    LocalStorageManagement _localStorageManagement = new();
                    model.RequestSignaturesFiles.ForEach(p =>
                    {
                        if (p.FileName != System.IO.Path.GetFileName(p.FileName)) return;
                        string sourceAttachmentPath = GetWorkFlowSourceFileAttachment(p.FileName);
                        if (System.IO.File.Exists(sourceAttachmentPath))
                        {
                            byte[] fileData = _localStorageManagement.ReadFile(sourceAttachmentPath);
                            p.Filebase64 = Convert.ToBase64String(fileData, 0, fileData.Length);
                            System.IO.File.Delete(sourceAttachmentPath);
                        }
                    });
                }

                // Since undecided rows were rejected above, this branch runs for every row; the
                // signature time comes from the client's clock, with the Hijri date derived from
                // it.
                if (model.Approved != 0)
                {
                    DateTime ClientDateTime = GetClientDateTime(DateTime.UtcNow);
                    model.SignatureDate = ClientDateTime;
                    model.SignatureTime = ClientDateTime.ToString("HH:mm:ss");
                    model.SignatureDateHijri = DateUtilities.ConvertDateToHijri(ClientDateTime);
                    model.UserCode = CurrentUser.UserCode;
                    model.Turn = 1;
                    response = await _apiWfService.SaveDisclaimerRequestSignature(model);
                    int result = response.Response;
                }
                // The response object is reused across rows, so the message kept after the loop is
                // that of the last row processed.
                if (response.IsSucceded)
                {
                    message = !string.IsNullOrEmpty(response.Message) ? response.Message : ValidationMessageRes.SaveSuccess;
                    status = response.IsSucceded;
                }
                else
                {
                    message = !string.IsNullOrEmpty(response.Message) ? response.Message : ValidationMessageRes.SaveFailed;
                    status = response.IsSucceded;
                }

                // anySaved records whether any row succeeded, and anyException whether any row
                // failed or threw. Together they pick the outcome below, e.g. 2 of 3 rows saved
                // gives the partial-success message.
                anySaved |= status;
                if (!status)
                    anyException = true;
            }
            catch (Exception ex)
            {
                anyException = true;
                // The exception is logged and the loop goes on with the next row instead of
                // aborting the batch.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Disclaimer Request Signature Error");
            }
        }

        if (anyException && !anySaved)
        {
            // Failure is reported only when no row saved at all, using the last row's message or
            // the generic save-failed text.
            return Json(new { status = false, message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message });
        }

        // The workflow hub is started once at least one row saved, and also for an empty list,
        // which reaches this point with both flags false and returns the full-success message.
        StartWorkFlowHub(RequestType.DisclaimerRequest);
        if (anyException)
            return Json(new { status = true, message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
        else
            return Json(new { status = true, message = ValidationMessageRes.SaveSuccessWithSendingEmail });
    }

    #endregion Saudi
    #endregion Methods
}
