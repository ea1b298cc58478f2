/*
 * Serves reimbursement workflow requests to the browser: a grid list, details, signatures, a
 * create/edit form, save, delete and cancel. Every action forwards to ApiWorkFlowService, whose
 * integration manager header is tagged with the reimbursement request type in the constructor.
 * Grid reads convert Kendo data-source requests to paging requests and back. The POST Save reads
 * staged attachment files into base64 before calling add or edit, and deletes those files only
 * after success. A successful add, delete or cancel calls StartWorkFlowHub. Mutating actions check
 * authorization first and return the UnAuthorized view on refusal.
 */
using Kendo.Mvc.UI;
using Models.Base;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using AutoMapper;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using ERPWeb.Helper;
using Resources = Models.Base.Resources;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class ReimbursementRequestApiController : WorkFlowBaseController
    {
        #region Declaration
        const RequestType RequestTypeEnum = RequestType.ReimbursementRequest;
        /// <summary>
        /// The integer form of the request type is passed to the header data, the search filter,
        /// the employee-track lookup and the hub notification, so all of them refer to the same
        /// request type.
        /// </summary>
        const int RequestTypeInt = (int)RequestTypeEnum;
        readonly ApiWorkFlowService _apiWFService;
        #endregion

        public ReimbursementRequestApiController(ApiWorkFlowService apiWorkFlowService)
        {
            _apiWFService = apiWorkFlowService;
            // Sets the header before any action runs, so every later service call from this
            // controller is made after the request type is attached.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        #region Home

        public ActionResult Index()
        {
            if (!CheckAuthorization(ReimbursementRequestAuthorization.List))
                return View(UnAuthorized);
            return View();
        }

        public async Task<ActionResult> ReimbursementRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The user id and request type are overwritten on the server, so any values the client
            // sends for these two search fields are ignored.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            Kendo.Mvc.UI.DataSourceRequest dataSourceRequest = request;
            // The grid's paging, sorting and filtering are mapped to the service's paging request,
            // and the result is mapped back for Kendo below.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(dataSourceRequest);
            var response = await _apiWFService.GetSearchReimbursementRequest(searchModel);
            var result = response.Response;
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> Details(int id)
        {
            var response = await _apiWFService.GetReimbursementRequestDetails(id);
            var model = response.Response;
            return PartialView(model);
        }

        public async Task<ActionResult> ReimbursementRequestSignatures(int id)
        {
            var response = await _apiWFService.GetMasterRequestsSignatures(id);
            var signatures = response.Response;
            return PartialView(signatures);
        }

        #endregion

        #region Save & Delete

        public async Task<ActionResult> Save(int? id)
        {
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            ApiMasterRequestsModel model;
            if (id != null)
            {
                var response = await _apiWFService.GetReimbursementRequestDetails(id.GetValueOrDefault());
                model = response.Response;
                // A missing employee code is normalised to 0 so the form always has a value.
                model.EmployeeCode = model.EmployeeCode != null ? model.EmployeeCode : 0;

                model.ModifiedBy = CurrentUser.UserCode;
                model.ModificationDate = clientDateTime;
                model.ModificationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                // Picks the Arabic or English track name. TrackCodeNavigation must be loaded, or
                // this line throws.
                model.TrackName = CurrentLanguage == Models.Base.Languages.Arabic ? model.TrackCodeNavigation.TrackName : model.TrackCodeNavigation.TrackNameEn;

                // The request stays editable only when it has no approvals, MainType is 0 and the
                // current user created it. If, for example, HaveAnyApproval is true, or another
                // user created it, CantEdit is set.
                if (!((!model.HaveAnyApproval && model.MainType == 0) && model.CreatedBy == CurrentUser.UserCode))
                {
                    model.CantEdit = true;
                }
            }
            else
            {
                model = new ApiMasterRequestsModel
                {
                    MainType = 0,
                    DepartmentApproval = 0,
                    CreatedBy = CurrentUser.UserCode,
                    CreatedDate = clientDateTime,
                    CreatedDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime),
                    RequestDate = clientDateTime,
                    RequestDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime),
                };
                
                // A user without an employee code gets 0. The track lookup below is then skipped,
                // so TrackName and TrackCode keep their defaults.
                model.EmployeeCode = CurrentUser.EmployeeCode.GetValueOrDefault();
                if (CurrentUser.EmployeeCode != null)
                {
                    var employeeTrackResponse = await _apiWFService.GetEmployeeTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), RequestTypeInt);
                    var employeetrack = employeeTrackResponse.Response;
                    model.TrackName = CurrentLanguage == Languages.Arabic ? employeetrack.TrackName : employeetrack.TrackNameEn;
                    // A null TrackId becomes track code 0.
                    model.TrackCode = employeetrack.TrackId.GetValueOrDefault();
                }

                return PartialView(model);
            }

            return PartialView(model);
        }

        [HttpPost]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            if (!CheckAuthorization(ReimbursementRequestAuthorization.Create))
                return View(UnAuthorized);
            // The privilege flag is recomputed from the current user instead of being taken from
            // the posted model.
            model.ProvideWorkflowAtAnyTime = CheckAuthorization((int)MainAdminPrivileges.ProvideWorkflowAtAnyTime);
            string message =string.Empty;
            List<int> userIdz = new List<int>(); ;
            // A null MasterRequestCode means a new request. It is captured before the save so the
            // add-only handling below can use it.
            bool isAdd = (model.MasterRequestCode == null);
            
            #region Primir Files
            bool success = false;
            // Stamps every document with the master code, which is still null on an add.
            // ReimbursementRequest itself must be non-null here.
            if(model.ReimbursementRequest.Documents != null) model.ReimbursementRequest.Documents.ForEach(p => p.MasterRequestCode = model.MasterRequestCode);
            var stagedFiles = new List<string>();
            if (model.WfMasterRequestsFiles?.Any() == true)
            {
                var _localStorageManagement = new LocalStorageManagement();
                model.WfMasterRequestsFiles.ForEach(p =>
                {
                    // Only bare file names are accepted. A name such as "x/b.pdf" gives
                    // GetFileName "b.pdf", which differs, so that entry is skipped.
                    if (System.IO.Path.GetFileName(p.FileName) != p.FileName)
                        return;
                    string pathAttachment = GetWorkFlowSourceFileAttachment(p.FileName);
                    // Files that are not on disk are skipped silently, leaving their Filebase64
                    // unset.
                    if (System.IO.File.Exists(pathAttachment))
                    {
                        var fileBytes = _localStorageManagement.ReadFile(pathAttachment);
                        p.Filebase64 = Convert.ToBase64String(fileBytes, 0, fileBytes.Length);
                        // Remembers the path so the staged copy can be removed once the save
                        // succeeds.
                        stagedFiles.Add(pathAttachment);
                    }
                });
            }
            #endregion

            if (model.MasterRequestCode == null)
            {
                var saveResponse = await _apiWFService.AddReimbursementRequest(model);

                success = saveResponse.IsSucceded;
                message = saveResponse.Message;
            }
            else
            {
                var saveResponse = await _apiWFService.EditReimbursementRequest(model, model.MasterRequestCode.GetValueOrDefault());

                success = saveResponse.IsSucceded;
                message = saveResponse.Message;
            }
            // The non-short-circuit & evaluates both booleans and gives the same result as &&. On
            // a successful add, the service message is replaced by the email-sending success text.
            if (success & isAdd)
            {
                message = Resources.ValidationMessageRes.SaveSuccessWithSendingEmail;
                StartWorkFlowHub((RequestType)RequestTypeInt);
            }
            // A failed save returns before the cleanup below, so the staged files stay on disk.
            if (!success)
                return Json(new
                {
                    success,
                    message = string.IsNullOrEmpty(message) ? Resources.ValidationMessageRes.SaveFailed : message
                });
            // Staged attachments are removed only after a successful add or edit.
            stagedFiles.ForEach(System.IO.File.Delete);
            return Json(new
            {
                success,
                message = string.IsNullOrEmpty(message) ? Resources.ValidationMessageRes.SaveSuccessWithSendingEmail : message
            });
        }

        [HttpPost]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CheckAuthorization(ReimbursementRequestAuthorization.Delete))
                return View(UnAuthorized);
            // Whatever message the service returns, it is always replaced by a resource message:
            // DeleteSuccess, DeleteFailed or GeneralError.
            bool status; string message;
            try
            {
                var response = await _apiWFService.RemoveReimbursementRequest(id);
                bool success = response.IsSucceded;
                message = response.Message;
                if (success)
                {
                    status = true;
                    message = Resources.ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    status = false;
                    message = Resources.ValidationMessageRes.DeleteFailed;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = Resources.ValidationMessageRes.GeneralError;
                // Any exception from the service is logged under the Database category, and the
                // client receives only the generic error text.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Database, "Delete Reimbursement Request Error");
            }

            // The hub is notified only when the delete succeeded.
            if (status)
                StartWorkFlowHub((RequestType)RequestTypeInt);
            return Json(new
            {
                status = status,
                message = message
            });
        }

        [HttpPost]
        public async Task<ActionResult> Cancel(int id)
        {
            if (!CheckAuthorization(ReimbursementRequestAuthorization.Create))
                return View(UnAuthorized);
            string message = string.Empty;
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            bool status;
            try
            {
                var getrequestByIdresponse = await _apiWFService.GetReimbursementRequest(id);
                var model = getrequestByIdresponse.Response;
                // Only the creator may cancel. A missing request or a different creator returns
                // the UnAuthorized view instead of JSON.
                if (model == null || model.CreatedBy != CurrentUser.UserCode)
                    return View(UnAuthorized);
                var ReimbursementRequest = new ApiMasterRequestsModel();
                // Builds the cancel payload from the request id, the current user and the client
                // time in both Gregorian and Hijri form.
                ReimbursementRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));
                var response = await _apiWFService.CancelRequest(ReimbursementRequest);
                status = response.IsSucceded;

            }
            catch (Exception ex)
            {
                status = false;
                message = Resources.ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Database, "Cancel Reimbursement Request Error");
            }
            // A plain service failure leaves the message empty, so SaveFailed is shown. After an
            // exception, GeneralError is shown.
            if (!status)
                return Json(new
                {
                    status,
                    message = string.IsNullOrEmpty(message) ? Resources.ValidationMessageRes.SaveFailed : message
                });
            // Reaching this line means status is true, so the hub is always notified here.
            if (status)
                StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new
            {
                status,
                message = string.IsNullOrEmpty(message) ? Resources.ValidationMessageRes.SaveSuccessWithSendingEmail : message
            });
        }

        #endregion

    }
}
