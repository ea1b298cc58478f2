/*
 * Serves the signing screen for employee delegation requests. Index loads the comment-mandatory
 * flags, the grid read action pages the current user's signatures, the GET Save builds one
 * signature form with delegation details, and the POST Save submits a batch of signatures and
 * reports partial success. Every workflow API call carries header data set once in the constructor
 * for this request type.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using BLL.Base;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Models.Base.Resources;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;

#endregion

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class EmployeeDelegationRequestSignatureController : WorkFlowBaseController
    {
        /// <summary>
        /// Both constants tie every API call, search filter and repository lookup here to the
        /// employee delegation request type; the int form is what the API and repositories take.
        /// </summary>
        private const Models.Base.RequestType RequestTypeEnum = Models.Base.RequestType.EmployeeDelegation;
        private const int RequestTypeInt = (int)RequestTypeEnum;
        private readonly IApiWorkFlowService _apiWorkFlowService;

        /// <summary>
        /// TempData keeps the flag across requests, and Peek reads it without marking it for
        /// removal; a missing entry reads as false.
        /// </summary>
        private bool EmployeeDelegationRequestTrackIsOrdered
        {
            get { return (bool?)TempData.Peek("EmployeeDelegationRequestTrackIsOrdered") ?? false; }
            set { TempData["EmployeeDelegationRequestTrackIsOrdered"] = value; }
        }

        public EmployeeDelegationRequestSignatureController(IApiWorkFlowService apiWFService)
        {
            _apiWorkFlowService = apiWFService;
            // The header data is set on the injected service's integration manager, so each later
            // API call from this controller is tagged with this request type.
            _apiWorkFlowService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);

            // A null envelope from the request-type lookup renders the failure view; a non-null
            // one is assumed to carry a Response.
            if (requestTypeResponse == null)
                return View(ApiResponseFailure);

            var result = requestTypeResponse.Response;

            ViewBag.SignatureRefusedComentMandatory = result.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = result.SignatureApprovedCommentMandatory;

            // Each opening of the page resets the ordered-track flag to false.
            EmployeeDelegationRequestTrackIsOrdered = false;

            if (requestId != null)
            {
                ViewBag.RequestId = requestId;
            }

            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> EmployeeDelegationRequestSignature_Read(
             [Kendo.Mvc.UI.DataSourceRequest] Kendo.Mvc.UI.DataSourceRequest request,
            RequestSearch searchModel)
        {
            // The user and request-type filters are overwritten on the server, so any client-sent
            // values for them are ignored; Kendo paging and sorting become the API's paging
            // request.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWorkFlowService.GetRequestSignaturesByUser(searchModel);

            var EmployeeDelegationSignaturesList = response.Response;

            // An empty paging result replaces a null response, so the grid receives an empty data
            // set.
            if (EmployeeDelegationSignaturesList == null)
                EmployeeDelegationSignaturesList = new PagingResult<ApiMasterRequestsSignatureModel>();
        

            return Json(ConvertPagingResultToDataSourceResult(EmployeeDelegationSignaturesList), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // Both ids arrive encrypted in the URL; a decrypted value that isn't an integer makes
            // Convert throw.
            var id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            var requestId = Convert.ToInt32(EncryptionManager.DecryptUrl(strRequestId));

            var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            var getEmployeeDelegationresponse = await _apiWorkFlowService.GetEmployeeDelegationRequest(model.MasterRequestCode);
            var request = getEmployeeDelegationresponse.Response;

            // The step number comes from the request's signature row matching the decrypted id;
            // with no match, step 0 is used.
            var signature = request.WfMasterRequestsSignatures.
                FirstOrDefault(p => p.MasterRequestSignatureCode == id);

            model.StepNumber = signature?.StepNumber ?? 0;

            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;
            ViewBag.RequestModel = request;

            var repository = new EmployeeDelegationRepositry(ConnectionString, CurrentLanguage);
            var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);

            var requestTypeList = requestTypeRepository.GetAll();

            try
            {
                // Details are looked up by the request's delegation id, with the full request-type
                // list passed in.
                var empDelegation = repository.GetDelegationDetalsForReqSignById(
                    request.EmployeeDelegationRequestNavigations.DelegationId, requestTypeList);

                ViewBag.DelegationDetails = empDelegation;
            }
            catch (Exception)
            {
                throw;
            }


            // These flags come from the local repository, whereas Index reads them from the
            // workflow API.
            var requestType = requestTypeRepository.GetById(RequestTypeInt);

            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;

            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;


            return PartialView(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            bool status = false;
            string message = string.Empty;
            bool anyException = false;
            bool anySaved = false;
            var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);

            var trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
            var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestTypes = requestTypeRepository.GetById(RequestTypeInt);

            // A row still holding Approved 0 rejects the whole batch before anything is saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
            {
                return Json(new { status=false,message= ValidationMessageRes.SelectAnotherOption });
            }

            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    int userId = 0;
                    // To Keep DateTime Value
                    var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                    model.SetFactorBeforeSaveSig(clientDateTime,
                    Helper.DateUtilities.ConvertDateToHijri(clientDateTime),
                    CurrentUser.UserCode, RequestTypeInt);

                    
                        var response = await _apiWorkFlowService.SaveSignature(model);
                        userId = response.Response;
                        status = response.IsSucceded;
                        // anySaved records whether any row succeeded, while status reflects only
                        // the last row; a failed save or a thrown exception both set anyException,
                        // and the loop carries on with the remaining rows.
                        anySaved |= status;

                        if (!status)
                        {
                            anyException = true;
                        }
                    
                }
                catch (Exception ex)
                {
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save  Employee Delegation Request Signature Error");
                }
            }

            // Example: three rows with one failing leave both flags true, so the hub starts and
            // the partial-success message is returned; all three failing returns SaveFailed; an
            // empty list skips the loop and reports full success.
            if (anyException && !anySaved)
            { 
                return Json(new { status = false, message = ValidationMessageRes.SaveFailed});
            }
            else
            {
                // The hub is started whenever at least one row saved or no row failed.
                StartWorkFlowHub((Models.Base.RequestType)RequestTypeInt);
                if (anyException)    //if there is more than one row selected and some of them were saved successfully and others faild 
                {
                    return Json(new { status = true, message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
                }
                return Json(new { status = true, message = ValidationMessageRes.SaveSuccessWithSendingEmail});
            }

        }


        /// <summary>
        /// Returns the signature trail for a delegation id through the same status partial that
        /// RequestSignaturesStatus uses.
        /// </summary>
        public async Task<ActionResult> GetMasterRequestsSigsByDelegationId(int delegationId)
        {
            var response = await _apiWorkFlowService.GetMasterRequestsSigsByDelegationId(delegationId);
            var requestSignatures = response.Response;
            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }

        /// <summary>
        /// Same partial, with signatures fetched by master request id.
        /// </summary>
        public async Task<ActionResult> RequestSignaturesStatus(int id)
        {
            var response = await _apiWorkFlowService.GetMasterRequestsSignatures(id);
            var requestSignatures = response.Response;
            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }
    }
}
