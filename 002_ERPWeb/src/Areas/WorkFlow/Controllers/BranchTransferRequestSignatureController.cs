/*
 * Serves the signing screen for branch transfer workflow requests, with every service call made
 * for the fixed branch-transfer request type. Index reads that type's settings for whether approve
 * and refuse comments are mandatory, and resets a TempData flag. The grid read action limits the
 * search to the current user and this type. GET Save decrypts the signature, request and branch
 * ids and loads the request, employee and type settings for the form. POST Save stamps and sends
 * each submitted signature, counts failures, notifies the workflow hub and returns a (success,
 * message) tuple.
 */
using BLL.Base;
using BLL.AdminComm;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Microsoft.AspNet.SignalR;
using Models.AdminComm;
using Models.Base;
using Models.Base.Resources;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using static ERPWeb.Helper.DateUtilities;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class BranchTransferRequestSignatureController : WorkFlowBaseController
    {
        /// <summary>
        /// Every service call and search in this controller uses this type, through its integer
        /// form below.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.BranchTransfer;
        private const int RequestTypeInt = (int)RequestTypeEnum;
        private readonly IApiWorkFlowService _apiWorkFlowService;

        private bool TransferRequestTrackIsOrdered
        {
            // Peek reads the value without marking it for removal, so it survives into the next
            // request; a missing key reads as false.
            get => (bool?)TempData.Peek("TransferRequestTrackIsOrdered") ?? false;
            set => TempData["TransferRequestTrackIsOrdered"] = value;
        }


        public BranchTransferRequestSignatureController(IApiWorkFlowService apiWFService)
        {
            _apiWorkFlowService = apiWFService;
            // Header data is set when the controller is built, so service calls made later carry
            // the branch-transfer request type.
            _apiWorkFlowService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { SecurityPrivilege.Request_BranchTransferRequestSignature })]
        public async Task<ActionResult> Index(int? requestId)
        {

            // Get Request Type
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            // Only a null response is caught here; the Response property is used without a check.
            if (requestTypeResponse == null) return View(ApiResponseFailure);

            ApiRequestTypeModel requestType = requestTypeResponse.Response;

            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;
            // Each visit to Index sets the flag back to false in TempData.
            TransferRequestTrackIsOrdered = false;


            if (requestId != null)
            {
                ViewBag.RequestId = requestId;
            }

            // The privilege check runs after the request type has been fetched and the ViewBag
            // values set.
            if (!CheckAuthorization(SecurityPrivilege.Request_BranchTransferRequestSignature))
            {
                return View(UnAuthorized);
            }
            return View();
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { SecurityPrivilege.Request_BranchTransferRequestSignature })]
        public async Task<ActionResult> TransferRequestSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {

            // Any user or request type sent by the client is replaced, so the grid lists only the
            // current user's signatures of this type.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;


            var response = await _apiWorkFlowService.GetBranchRequestSignaturesByUser(searchModel);
            List<ApiMasterRequestsSignatureModel> transferRequestSignaturesList = response.Response;

            // ToDataSourceResult applies the grid's paging, sorting and filtering to the list in
            // memory; AllowGet lets the grid read over GET.
            return Json(transferRequestSignaturesList.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { SecurityPrivilege.Request_BranchTransferRequestFromDepartmentsSignature })]
        public async Task<ActionResult> Save(string strId, string strRequestId, string strBranchId)
        {
            // Ids come encrypted in the URL; a null decrypted string becomes 0, and non-numeric
            // text makes Convert.ToInt32 throw FormatException.
            int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            int requestId = Convert.ToInt32(EncryptionManager.DecryptUrl(strRequestId));
            int branchId = Convert.ToInt32(EncryptionManager.DecryptUrl(strBranchId));

            ApiMasterRequestsSignatureModel model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            // Get Transfer Request signature
            var getTransferRequestFromDepartmentresponse = await _apiWorkFlowService.GetRequestWithBusinessDetails(model.MasterRequestCode, branchId: branchId);
            ApiMasterRequestsModel request = getTransferRequestFromDepartmentresponse.Response;

            // Track information
            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            // If no signature on the request matches the id, the step number falls back to 0.
            model.StepNumber = signature?.StepNumber ?? 0;
            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;
            // Employee information
            EmployeeModel employeeModel = request.EmployeeInfo;
            // The photo is fetched with a separate call and stored on the employee model before it
            // goes to the view.
            employeeModel.UserImage = await GetEmployeeImage(employeeModel.EmployeeCode);
            ViewBag.EmployeeModel = employeeModel;

            // Request information
            ViewBag.RequestModel = request;

            // Get Request Type
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            ApiRequestTypeModel requestType = requestTypeResponse.Response;

            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;

            return View(model);
        }

        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { SecurityPrivilege.Request_BranchTransferRequestFromDepartmentsSignature_Save })]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel, string costCenter)

        {
            bool status = false;
            string message = string.Empty;
            bool anyException = false;

            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestTypes = requestTypeRepository.GetById(RequestTypeInt);


            // A single item with Approved equal to 0 rejects the whole batch before anything is
            // saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new Tuple<bool, string>(false, ValidationMessageRes.SelectAnotherOption));

            // One client time is taken for the whole batch, so every signature gets the same
            // Gregorian and Hijri stamp.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    int userId = 0;

                    model.SetFactorBeforeSaveSig(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, RequestTypeInt);
                    // Each item gets a new extra-property object carrying the same cost center.
                    model.UpdateRequestExtraProperty = new ApiUpdateRequestExtraPropertyModel();
                    model.UpdateRequestExtraProperty.TransferRequestCostCenter = costCenter;
                    var response = await _apiWorkFlowService.SaveSignature(model);
                    userId = response.Response;
                    // Status is overwritten on each pass, and the message keeps the text of the
                    // last failed save only.
                    status = response.IsSucceded;

                    if (!status)
                    {
                        anyException = true;
                        message = response.Message;

                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and the loop moves on, so one failing item does not
                    // stop the rest.
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Transfer Request From Department Signature Error");
                }
            }



            // A failure fails the call only when exactly one item was sent; the service message is
            // shown if there is one, otherwise the generic save-failed text.
            if (anyException && (lstRequestSignatureModel.Count == 1))
            {
                return Json(new Tuple<bool, string>(false, string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message));
            }
            // The hub is notified after any batch of two or more items and after a successful
            // single item, whether or not some rows failed.
            StartWorkFlowHub((Models.Base.RequestType)RequestTypeInt);

            // With three items and one failed, the reply is still success true, with the message
            // that some rows had errors.
            if (anyException)
            {
                return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows));
            }
            else
            {
                return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccessWithSendingEmail));
            }
        }
    }
}
