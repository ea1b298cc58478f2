/*
 * MVC controller for renew-contract workflow requests, relaying every action to
 * IApiWorkFlowService and translating its WebApiResponse results into views, partial views or JSON
 * objects carrying success and message. The constructor stamps the service's integration manager
 * with this request type so later calls in the same controller instance carry it. Single-request
 * actions cover listing, add or edit with file attachments, delete, cancel, details, report and
 * documenting the contract. A batch path lists employees and creates one new request per selected
 * employee. Add, edit, delete, cancel and the batch save follow up with StartWorkFlowHub for this
 * request type; the batch save does so only on full success.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using SSTArchitectureBase.Paging;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using Models.Base;
using Models.WorkFlow;
using ERPWeb.Helper;
using Models.WorkFlow.ApiDto;
using SST.Integration.Dto;
using Models.WorkFlow.Resources;
using BLL.Base;
using BLL.Common;
using BLL.WorkFlow;
using Kendo.Mvc.Extensions;
using Models.Base.Resources;
using Models.Personal.Resources;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class RenewContractRequestController : WorkFlowBaseController
    {
        /// <summary>
        /// Both the enum and its int form are constants so that every service call, search model
        /// and hub notification in this controller uses the same request type.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.RenewContractRequest;
        private const int RequestTypeInt = (int)RequestTypeEnum;
        private readonly IApiWorkFlowService _apiWFService;

        public RenewContractRequestController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // The header data is set once per controller instance, before any action runs, because
            // the service's integration manager is shared by all the calls below.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            // The print setting for this request type is handed to the view through ViewBag; a
            // null response renders the view with ApiResponseFailure instead.
            var response = await _apiWFService.GetRequestTypePrint(RequestTypeInt);

            if (response == null)
                return View(ApiResponseFailure);

            int RequestTypeRepoPrint = response.Response;

            ViewBag.RequestTypeRepoPrint = RequestTypeRepoPrint;

            return View();
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> RenewContractRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // User and request type are overwritten on the server, so whatever the grid posted for
            // these fields is replaced and the search is limited to the current user's requests of
            // this type.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWFService.GetSearchRenewContractRequest(searchModel);

            PagingResult<RenewContractRequestOutPutGridModel> result = response.Response;
            // A null result from the service becomes an empty paging result, so the grid receives
            // zero rows rather than a null.
            result = result ?? new PagingResult<RenewContractRequestOutPutGridModel>();

            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // The client's local time drives both the Gregorian and the Hijri dates given to the
            // model factories.
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);

            ApiMasterRequestsModel model;

            // With an id the existing request is loaded and prepared for editing; without one a
            // fresh model is built for the current user.
            if (id != null)
            {
                var response = await _apiWFService.GetRenewContractRequest(id.Value);
                // A failed lookup that leaves model null is answered with an error message.
                model = response?.Response;
                if (model == null)
                    return Json(new { success = false, message = response?.Message ?? ValidationMessageRes.GeneralError }, JsonRequestBehavior.AllowGet);
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentLanguage);
            }
            else
            {
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, null, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));

            }

            return PartialView(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {

            var clientDateTime = GetClientDateTime(DateTime.UtcNow);

            // An existing request is locked against editing if it has any approval, a non-zero
            // MainType, or was created by another user; this check runs before model validation so
            // a locked request always gets the same message.
            if (model.MasterRequestCode != null
                && (model.HaveAnyApproval == true || model.MainType != 0 || model.CreatedBy != CurrentUser.UserCode))
                return Json(new
                {
                    success = false,
                    message = WFCommonRes.MsgCantEditRequestHaveAction
                });


            if (!ModelState.IsValid)
            {
                return Json(new
                {
                    success = false,
                    message = GetModelError()
                });
            }

            string message = string.Empty;
            bool isAdd = model.MasterRequestCode == null;
            // The request type is forced here, so a value posted by the form never decides which
            // type is saved.
            model.RequestTypeCode = RequestTypeInt;
            var stagedFiles = new List<string>();

            if (model.WfMasterRequestsFiles?.Any() == true)
            {
                LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
                model.WfMasterRequestsFiles.ForEach(p =>
                {
                    // Only bare file names are looked up: for a name like sub/a.pdf, GetFileName
                    // returns a.pdf, the two differ, and that entry is sent without any file
                    // content.
                    if (p.FileName != Path.GetFileName(p.FileName))
                        return;

                    // Each staged upload is read from the workflow attachment folder and embedded
                    // as Base64 in the model, so the backend receives the bytes within the same
                    // request.
                    var sourceFileName = GetWorkFlowSourceFileAttachment(p.FileName);
                    if (System.IO.File.Exists(sourceFileName))
                    {
                        var file = _localStorageManagement.ReadFile(sourceFileName);
                        p.Filebase64 = Convert.ToBase64String(file, 0, file.Length);
                        // The staged upload is kept until the backend accepts the request, so a
                        // retried save after a backend failure still finds the file.
                        stagedFiles.Add(sourceFileName);
                    }
                });
            }

            WebApiResponse<MasterRequestPostResponseModel> response;
            // The presence of MasterRequestCode decides between edit and add, the same test used
            // for the edit lock above.
            if (model.MasterRequestCode != null)
            {
                response = await _apiWFService.EditRenewContractRequest(model, model.MasterRequestCode);
            }
            else
            {
                response = await _apiWFService.AddRenewContractRequest(model);
            }

            if (!response.IsSucceded)
                return Json(new { success = false, message = response.Message });

            // Staged files are deleted only after the backend reports success, matching the retry
            // note above.
            stagedFiles.ForEach(System.IO.File.Delete);

            // The code returned by the backend is copied back onto the model, whether it was an
            // add or an edit.
            model.MasterRequestCode = response.Response.MasterRequestCode;

            message = ValidationMessageRes.SaveSuccessWithSendingEmail;

            // The workflow hub is notified only on a successful save; failures return earlier
            // without it.
            StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new { success = response.IsSucceded, message = message });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            bool status;
            string message;

            // Service failures and thrown exceptions both end in a JSON reply; exceptions are
            // logged with their full text and replaced by the general error message.
            try
            {
                var response = await _apiWFService.RemoveRenewContractRequest(id);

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
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete RenewContract Request Request Error");
            }

            StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new
            {
                success = status,
                message
            });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            bool status = false;
            var message = string.Empty;
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            try
            {
                ApiMasterRequestsModel RenewContractRequest = new ApiMasterRequestsModel();
                // The cancel model carries only the request id, the acting user and the client
                // time in both calendars, built by the factory method.
                RenewContractRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));

                var response = await _apiWFService.CancelRequest(RenewContractRequest);

                // A response that did not succeed leaves status false and the message empty, since
                // no else branch sets one.
                if (response.IsSucceded)
                {
                    message = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                    status = true;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Cancel RenewContract Request Request Error");
            }

            StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new
            {
                success = status,
                message
            }, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> Details(int id)
        {
            var response = await _apiWFService.GetRenewContractRequestDetails(id);
            ApiMasterRequestsModel model = response.Response;

            return PartialView(model);
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> DocumentContract(int id, bool isDocumented)
        {
            // The failure message is preset, so a response that did not succeed, without an
            // exception, returns SaveFailed.
            bool status = false; var message = ValidationMessageRes.SaveFailed;

            try
            {

                var response = await _apiWFService.DocumentContract(id);

                if (response.IsSucceded)
                {
                    // isDocumented only chooses which success text is shown; the same
                    // DocumentContract call is made either way.
                    message = isDocumented ? RenewContractRequestRes.CancelDocumentContractSaveSuccess : RenewContractRequestRes.DocumentContractSaveSuccess;
                    status = true;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Contract Request Request Error");
            }

            return Json(new
            {
                success = status,
                message
            }, JsonRequestBehavior.AllowGet);
        }

        public ActionResult Report(int id)
        {
            // The report view receives the request id through ViewBag and builds its own report
            // from it.
            ViewBag.RequestCode = id;
            return PartialView();
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 15364 })]
        public ActionResult SaveEmployees()
        {
            return PartialView();
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 15364 })]
        public async Task<ActionResult> EmployeeRenewContract_Read([DataSourceRequest] DataSourceRequest request, GetEmployeesRenewContractModel search)
        {
            // A null employee list becomes an empty list, and ToDataSourceResult then applies the
            // grid's paging, sorting and filtering to the returned list in memory.
            var result = await _apiWFService.SearchEmployeeRenewContract(search);

            var response = result.Response;
            if (response == null)
            {
                response = new List<ApiRenewContractRequestViewModel>();
            }

            return Json(response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [Audit]
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 15367 })]
        public async Task<ActionResult> SaveEmployees(RenewContractRequestViewModel viewModel)
        {
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            string message = string.Empty;
            bool success = true;
            var anyException = false;
            int savedRequestCount = 0;
            WebApiResponse<MasterRequestPostResponseModel> response = new WebApiResponse<MasterRequestPostResponseModel>();

            // One new request is built and sent for each selected employee; failures are counted
            // per row, so one bad employee does not stop the others.
            foreach (var item in viewModel.EmployeesRenewContract)
            {
                // The employee's track for this request type is needed because a request cannot be
                // created without a TrackCode.
                var responseTrack = await _apiWFService.GetEmployeeTrack(item.EmployeeCode, RequestTypeInt);

                var empTrackModel = responseTrack.Response;
                // A missing track model is replaced by an empty one, so TrackId falls back to 0
                // and the row is treated as having no track below.
                empTrackModel = empTrackModel ?? new ApiTrackModel();

                var model = new ApiMasterRequestsModel
                {
                    MasterRequestCode = null,
                    MainType = 0,
                    DepartmentApproval = 0,

                    CreatedBy = CurrentUser.UserCode,
                    CreatedDate = clientDateTime,
                    CreatedDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime),
                    RequestDate = clientDateTime,
                    RequestDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime),

                    EmployeeCode = item.EmployeeCode,
                    Notes = item.Notes,
                    WfMasterRequestsFiles = item.RequestsFiles,
                    TrackCode = empTrackModel.TrackId.GetValueOrDefault(),

                    RenewContractRequestNavigations = new RenewContractRequestModel()
                    {
                        ContractCode = viewModel.ContractCode,
                        ContractFromDate = item.ContractFromDate,
                        ContractToDate = item.ContractToDate,
                    }
                };

                // ModelState is checked inside the loop, so an invalid state returns at the first
                // employee before any request of the batch is sent.
                if (!ModelState.IsValid)
                    return Json(new
                    {
                        success = false,
                        message = GetModelError()
                    });

                // A TrackCode of 0 marks the row as failed and keeps the track service's message
                // for the final reply.
                if (model.TrackCode == 0)
                {
                    message = responseTrack.Message;
                    anyException = true;
                }

                else
                {
                    if (model.WfMasterRequestsFiles?.Any() == true)
                    {
                        LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
                        model.WfMasterRequestsFiles.ForEach(p =>
                        {
                            // The employee code is appended to the file name, so report.pdf for
                            // employee 77 is looked up as report_77.pdf; this also renames the
                            // entry in the item's own RequestsFiles list.
                            p.FileName = Path.GetFileNameWithoutExtension(p.FileName) + "_" + model.EmployeeCode + Path.GetExtension(p.FileName);
                            var sourceFileName = GetWorkFlowSourceFileAttachment(p.FileName);
                            if (System.IO.File.Exists(sourceFileName))
                            {
                                var file = _localStorageManagement.ReadFile(sourceFileName);
                                p.Filebase64 = Convert.ToBase64String(file, 0, file.Length);
                            }
                        });

                    }

                    // response always holds the latest add result, so the messages chosen after
                    // the loop come from the last employee that reached this call.
                    response = await _apiWFService.AddRenewContractRequest(model);

                    if (response.IsSucceded)
                        savedRequestCount++;

                    if (!response.IsSucceded)
                    {
                        anyException = true;
                        success = false;
                        continue;
                    }

                }
            }

            // Partial success: for three employees with two saved and one without a track,
            // savedRequestCount is 2 and anyException is true, so success is reported with the
            // mixed-result text unless the last add response carried a message.
            if ((savedRequestCount > 0) & anyException)
                return Json(new
                {
                    success = true,
                    message = string.IsNullOrEmpty(response.Message) ? ValidationMessageRes.SaveSuccessWithErrorinSomeRows : response.Message
                });

            // No row saved and at least one failed: the track message, if one was kept, takes
            // priority over the last add response's message.
            if ((savedRequestCount == 0) & anyException)
                return Json(new
                {
                    success = false,
                    message = string.IsNullOrEmpty(message) ? response.Message : message
                });

            // Reached with no saves and no recorded failure, as when the employee list is empty;
            // the reply falls back to GeneralError when there is no response message.
            if (savedRequestCount == 0)
                return Json(new
                {
                    success = false,
                    message = string.IsNullOrEmpty(response.Message) ? ValidationMessageRes.GeneralError : response.Message
                });


            if (success & anyException)
            {

                message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows;
            }

            // The hub is notified once for the whole batch, not per saved employee.
            if (success)
                StartWorkFlowHub((RequestType)RequestTypeInt);

            // Reaching this point means at least one request was saved and no row failed, so
            // message is still empty and the generic SaveSuccess text is returned.
            return Json(new
            {
                success = success,
                message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveSuccess : response.Message
            });



        }


    }
}
