/*
 * Serves the pages and JSON endpoints through which the current user signs transfer requests of
 * the from-department type. Index prepares the listing page, TransferRequestSignature_Read fills
 * its grid with the user's signatures, the GET Save builds the signing form for one signature, and
 * the POST Save submits one or more signature decisions. The workflow calls go through the
 * injected API service, whose header data the constructor fixes to this request type. Between
 * requests the controller shares only a TempData flag for the ordered track, which Index resets.
 */
using BLL.Base;
using BLL.Personal;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration.Dto;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class TransferRequestFromDepartmentSignatureController : WorkFlowBaseController
    {
        #region Properties

        /// <summary>
        /// The enum form is passed to the workflow hub, and the int form is used in service calls,
        /// header data and searches.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.TransferRequestFromDepartment;
        private const int RequestTypeInt = (int)RequestTypeEnum;

       

        private readonly IApiWorkFlowService _apiWorkFlowService;

        private bool TransferRequestTrackIsOrdered
        {
            // Peek reads the entry without marking it for removal, so it outlives the next
            // request. A missing entry reads as false.
            get { return (bool)(TempData.Peek("TransferRequestTrackIsOrdered") ?? false); }
            set { TempData["TransferRequestTrackIsOrdered"] = value; }
        }

        #endregion

        #region Constructors

        public TransferRequestFromDepartmentSignatureController(IApiWorkFlowService apiWFService)
        {
            _apiWorkFlowService = apiWFService;
            // Header data is set once for each controller instance, so later service calls from
            // this controller carry this request type.
            _apiWorkFlowService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        #endregion

        #region Actions

        //
        // GET: /Transfer Request/
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
          
            // The request type's settings say whether a comment is required when a signature is
            // refused or approved, and the view reads both flags from ViewBag.
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);

            if (requestTypeResponse == null)
                return View(ApiResponseFailure);

            var requestType = requestTypeResponse.Response;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;
           

                    #region Tab Track Setup

                    // Each visit to Index resets the ordered-track flag stored in TempData to
                    // false.
                    TransferRequestTrackIsOrdered = false;


           

            // ViewBag.RequestId is set only when a request id was passed, and otherwise it stays
            // unset.
            if (requestId.HasValue)
                ViewBag.RequestId = requestId;

            #endregion

            // The request type is fetched before the authorization check, so a null service
            // response yields the failure view even for an unauthorized user.
            return CheckAuthorization(3445) ? (ActionResult)View() : View(UnAuthorized);
        }




        #endregion Actions

        #region Read Methods

        //
        // /TransferRequestFromDepartmentSignature/TransferRequestSignature_Read
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> TransferRequestSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {

            // The user and the request type are overwritten on the server whatever the client
            // sent, so the grid lists only the current user's signatures of this type.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            // The Kendo grid request is converted into the paging request the API takes.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);


            var response = await _apiWorkFlowService.GetRequestSignaturesByUser(searchModel);
            var TransferRequestSignaturesList = response.Response;

            // A null result is replaced by an empty paging result, so the grid gets an empty data
            // set and not null.
            if (TransferRequestSignaturesList == null)
                TransferRequestSignaturesList = new SSTArchitectureBase.Paging.PagingResult<ApiMasterRequestsSignatureModel>();

            return Json(ConvertPagingResultToDataSourceResult(TransferRequestSignaturesList), JsonRequestBehavior.AllowGet);
        }

        #endregion Read Methods

        #region Save Methods

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
      

            // Both ids arrive encrypted in the URL and are decrypted, then parsed. Text that is
            // not an integer makes Convert.ToInt32 throw a FormatException.
            int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            int requestId = Convert.ToInt32(EncryptionManager.DecryptUrl(strRequestId));

            // The details lookup below uses the MasterRequestCode that the factory sets from these
            // ids.
            var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            var getTransferRequestFromDepartmentresponse = await _apiWorkFlowService.GetTransferRequestFromDepartmentDetails(model.MasterRequestCode);
         
            var request = getTransferRequestFromDepartmentresponse.Response;
            // The signature whose code equals the decrypted id gives the step number. For example,
            // id 57 with no matching signature gives StepNumber 0.
            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p=>p.MasterRequestSignatureCode == id);
            model.StepNumber = signature?.StepNumber ?? 0;
            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;

            var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);

            // GetValueOrDefault turns a missing employee code into 0 before the lookup.
            var GetDetailsEmployee = await _apiWorkFlowService.GetEmployeeInfo(request.EmployeeCode.GetValueOrDefault());
            var employeeModel = GetDetailsEmployee.Response;

            // The image is fetched by a separate call and attached to the employee model shown on
            // the form.
            employeeModel.UserImage = await GetEmployeeImage(employeeModel.EmployeeCode);


            
            ViewBag.EmployeeModel = employeeModel;
                ViewBag.RequestModel = request;
            #region Show Comment Mandatory

                // The same comment-required flags are fetched again, because the signing form
                // needs them as well.
                var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
                var requestType = requestTypeResponse.Response;
                ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
                ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            

            #endregion

           

            return View(model);
        }

        



        /// <summary>
        /// JsonFilter binds the list parameter from the posted JSON as a list of signature models.
        /// </summary>
        [HttpPost]
        
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel, string costCenter)
        {
            var status = false;
            string message = string.Empty;
            var anyException = false;
            var anySaved = false;
            var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var trackRepo = new BLL.WorkFlow.TrackRepository(ConnectionString, CurrentLanguage);
            var requestTypeRepository = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestTypes = requestTypeRepository.GetById(RequestTypeInt);
            
             // If any row has Approved equal to 0, the whole batch is rejected before any row is
             // saved.
             if (lstRequestSignatureModel.Any(p=>p.Approved == 0))
                    return Json(new {status = false, message = ValidationMessageRes.SelectAnotherOption});

                // The client time is computed once, so every row in the batch gets the same time
                // and the same Hijri date.
                var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                foreach (var model in lstRequestSignatureModel)
                {
                    try
                    {
                        var userId = 0;

                        // Stamps the row with the time, its Hijri form, the signing user and the
                        // request type before it is sent.
                        model.SetFactorBeforeSaveSig(clientDateTime,
                            ERPWeb.Helper.DateUtilities.ConvertDateToHijri(clientDateTime, 0), CurrentUser.UserCode,
                            RequestTypeInt);

                        // Each row gets a new extra-property object holding the same cost center,
                        // so one cost center applies to the whole batch.
                        model.UpdateRequestExtraProperty = new ApiUpdateRequestExtraPropertyModel();
                        model.UpdateRequestExtraProperty.TransferRequestCostCenter = costCenter;


                        var response = await _apiWorkFlowService.SaveSignature(model);
                        userId = response.Response;
                            status = response.IsSucceded;
                            // OR-ing keeps anySaved true once any row succeeds. A failed row
                            // overwrites message, so the reply carries the last service failure
                            // text.
                            anySaved |= status;

                            if (!status)
                            {
                                anyException = true;
                                message = response.Message;
                            }

                    }
                    catch (Exception ex)
                    {
                        // A thrown exception is logged and counted as a failure, and the loop
                        // moves on to the next row. The message is not changed here, so only
                        // service failures reach the reply text.
                        anyException = true;
                        LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Database, "Save Transfer Request From Department Signature Error");
                    }
                }

                // A failure in a single-row save, or in every row of a batch, is reported as a
                // failure with the service message, or a generic one when that is empty. With
                // several rows, any partial failure still returns status true with a mixed-result
                // message, and the loop keeps saving the other rows.
                if (anyException && (lstRequestSignatureModel.Count == 1 || !anySaved))
                {
                    return Json(new
                    {
                        status = false,
                        message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message
                        
                    });
                }
                #region Start WorkFlow

                // Notifications start only when the batch did not fail as a whole.
                base.StartWorkFlowHub(RequestTypeEnum);

                #endregion
                // Three rows with one failure return status true and the mixed-result message.
                // With no failures, the reply reports success with email sending.
                return Json(anyException
                 ? new
                 {
                     status = true,
                     message = ValidationMessageRes.
                        SaveSuccessWithEmailAndErrorinSomeRows
                 }
                 : new
                 {
                     status = true,
                     message = ValidationMessageRes.SaveSuccessWithSendingEmail
                 });

            }

        

        #endregion Save Methods
    }
}
