/*
 * Serves the signature screens for client promotion requests. The index view gets the request-type
 * comment rules, a Kendo grid lists the current user's signatures, and a sign view loads one
 * request's employee, position and signature details. A posted batch of signatures is saved one
 * row at a time. Every action calls the one injected workflow service, whose integration manager
 * gets its header data from the client-promotion request type in the constructor before any action
 * runs. When at least one row saves, or no row fails, the workflow hub is started.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using AutoMapper;
using BLL.Base;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Microsoft.AspNet.SignalR;
using Models.Base;
using Models.Base.Resources;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration;
using SST.Integration.Dto;
using SSTWebClients;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class ClientPromotionsRequestSignatureController : WorkFlowBaseController
    {
        private readonly IApiWorkFlowService _apiWFService;
        private const RequestType RequestTypeEnum = RequestType.ClientPromotion;
        private const int RequestTypeInt = (int)RequestTypeEnum;

        public ClientPromotionsRequestSignatureController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // Header data is set once per controller instance on the service's integration
            // manager, so every later service call from these actions carries it.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { Models.Base.SecurityPrivilege.WorkflowClientPromotionsRequestsSignatures })]
        public async Task<ActionResult> Index(int? requestId)
        {
            var requestTypeResponse = await _apiWFService.GetRequestType(RequestTypeInt);
            // A null response ends with the failure view; a non-null one is used directly, so its
            // Response must be present.
            if (requestTypeResponse == null)
                return View(ApiResponseFailure);

            var requestType = requestTypeResponse.Response;

            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;

            if (requestId.HasValue)
                ViewBag.RequestId = requestId;

            return View();
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { Models.Base.SecurityPrivilege.WorkflowClientPromotionsRequestsSignatures })]
        public async Task<ActionResult> ClientPromotionRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // User and request type are overwritten on the server, so the grid lists only this
            // user's client-promotion signatures whatever the client posted. The search date is
            // copied from SrchFromDate into FromRequestDate.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.FromRequestDate = searchModel.SrchFromDate;

            var response = await _apiWFService.GetPromotionRequestSignatureByClientUser(searchModel);
            var vacationRequestSignatures = response.Response;
            // Kendo paging, sorting and filtering are applied to the whole list the service
            // returned.
            return Json(vacationRequestSignatures.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { Models.Base.SecurityPrivilege.WorkflowClientPromotionsRequestsSignaturesApproval })]
        public async Task<ActionResult> Save(string strId, string strRequestId, string strBranchId)
        {
            // The three ids arrive encrypted in the URL and are decrypted and parsed; a decrypted
            // value that is not numeric makes Convert.ToInt32 throw.
            int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            int requestId = Convert.ToInt32(EncryptionManager.DecryptUrl(strRequestId));
            int branchId = Convert.ToInt32(EncryptionManager.DecryptUrl(strBranchId));

            var model = new ApiPromotionRequestSignatureModel
            {
                PromotionRequestSignatureCode = id,
                PromotionRequestCode = requestId
            };

            var requestResponse = await _apiWFService.PrepareClientPromotionRequestSignature(requestId, branchId);
            var requestDetails = requestResponse.Response;

            var request = requestDetails.PromotionRequest;
            // Picks the signature row whose code matches the decrypted id; with no match,
            // StepNumber falls back to 0.
            var signature = request.PromotionRequestSignatureNavigation.FirstOrDefault(p => p.PromotionRequestSignatureCode == id);
            model.StepNumber = signature?.StepNumber ?? 0;

            ViewBag.TrackIsOrdered = request.TrackCodeNavgation.IsOrdered;

            var employee = requestDetails.EmployeeInfo;
            request.PositionName = employee.PositionName;
            request.HiringDate = employee.HiringDate;
            request.HiringDateHijri = employee.HiringDateHijri;

            // employeeInfo refers to the same object as employee, so the image is added to the
            // instance whose position and hiring fields were just copied onto the request.
            var employeeInfo = employee;
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);

            ViewBag.EmployeeModel = employeeInfo;

            ViewBag.RequestModel = request;

            var position = requestDetails.Position;
            ViewBag.MinimumSalary = position.MinimumSalary;
            ViewBag.MaximumSalary = position.MaximumSalary;

            var requestType = requestDetails.RequestType;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;

            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { Models.Base.SecurityPrivilege.WorkflowClientPromotionsRequestsSignaturesApprovalSave })]
        [HttpPost]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiPromotionRequestSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiPromotionRequestSignatureModel> lstRequestSignatureModel)
        {
            // anyException marks any row that failed or threw, and anySaved marks at least one
            // success. message holds only the text of the last row that reached the service.
            bool anyException = false;
            bool anySaved = false;
            string message = string.Empty;
            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    // Rows with Approved equal to 0 are skipped and count as neither saved nor
                    // failed.
                    if (model.Approved == 0)
                        continue;

                    // Date, time and Hijri date all come from one client-local value derived from
                    // UTC now, so the three fields agree.
                    var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                    model.SignatureDate = clientDateTime;
                    model.SignatureTime = clientDateTime.ToString("HH:mm:ss");

                    model.SignatureDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime, 0);
                    model.UserCode = CurrentUser.UserCode;
                    model.Turn = 1;
                    bool status = false;
                    var response = await _apiWFService.SaveClientPromotionRequestSignature(model);
                    status = response.IsSucceded;
                    anySaved |= status;
                    if (response.IsSucceded)
                        message = !string.IsNullOrEmpty(response.Message) ? response.Message : ValidationMessageRes.SaveSuccess;
                    else
                        message = !string.IsNullOrEmpty(response.Message) ? response.Message : ValidationMessageRes.SaveFailed;
                    if (!status)
                        anyException = true;
                }
                catch (Exception ex)
                {
                    // A throwing row is logged and the loop goes on with the next row.
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Promotion Request Signature Error", false);
                }
            }

            // For example, with three rows where one saves and two fail, the result is true with
            // the partial-success message; if all three fail, it is false with the last message.
            // An empty list, or one where every row was skipped, sets neither flag and returns
            // full success.
            if (anyException && !anySaved)
            {
                return Json(new { status = false, message = message });
            }

            // Reached only when at least one row saved or no row failed.
            StartWorkFlowHub(RequestType.ClientPromotion);
            if (anyException)
            {
                return Json(new { status = true, message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
            }

            return Json(new { status = true, message = ValidationMessageRes.SaveSuccessWithSendingEmail });
        }

        public async Task<ActionResult> ClientPromotionsRequestSignatures(int id, int branchId)
        {
            // Returns the signatures of one request within the given branch as a partial view.
            var response = await _apiWFService.GetPromotionRequestSignaturesByBranch(id, branchId);
            var promotionRequestSignatures = response.Response;
            return PartialView(promotionRequestSignatures);
        }
    }
}
