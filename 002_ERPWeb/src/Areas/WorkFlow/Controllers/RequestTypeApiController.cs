/*
 * Serves the request-type administration screens by passing each data action to an injected
 * workflow API service and turning its wrapped response into a view or JSON. Grid reads turn the
 * Kendo grid request into a paging request, then turn the paged result back into a grid result.
 * Save, delete and test-email actions turn the service's success flag into a MessageModel with a
 * resource message. They treat a "priorityExist" failure on its own, and they log any exception
 * before returning a general error. Lookup lists are output-cached for sixty seconds, so edits may
 * show up there only after the cache expires.
 */
using BLL.Base;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.BasicData.Resources;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;


namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class RequestTypeApiController : BaseController
    {
        /// <summary>
        /// Set once in the constructor and used by every action that reads or writes data; the
        /// controller holds no other state.
        /// </summary>
        private readonly IApiWorkFlowService _apiWorkFlowService;
        public RequestTypeApiController(IApiWorkFlowService apiWorkFlowService)
        {
            this._apiWorkFlowService = apiWorkFlowService;
        }
      

        #region RequestType

        [Audit, SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> RequestType_Read([DataSourceRequest] DataSourceRequest request, RequestSearch search)
        {
            // Kendo's paging, sorting and filtering are copied into the search object, which
            // already holds the bound search fields, so the service gets both in one call.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWorkFlowService.RequestType_Read(search);
            var result = response.Response;
            // A missing response becomes an empty paged result, so the grid always gets a valid,
            // empty data set instead of null.
            if (result == null)
                result = new SSTArchitectureBase.Paging.PagingResult<ApiRequestTypeModel>();
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }


        [HttpGet, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {

            ApiRequestTypeModel requestType;
            // A given id means edit mode: the request type is loaded with its groups. A
            // DisplayUserName above zero sets FromUsers; zero or a negative value sets
            // FromEmployees. For example, 5 sets FromUsers and 0 sets FromEmployees, so exactly
            // one flag is set.
            if (id != null)
            {
                var response = await _apiWorkFlowService.GetByIdWithGroups(id ?? 0);
                requestType = response.Response;
                if (requestType.DisplayUserName > 0)
                    requestType.FromUsers = true;
                else
                    requestType.FromEmployees = true;
            }
            else
            {
                // A new request type starts out editable.
                requestType = new ApiRequestTypeModel();
                requestType.IsEditable = true;
            }
            // Ajax callers get the form rendered without the layout, and normal navigation gets
            // the full page, from the same model.
            if (IsAjaxRequest())
                return PartialView(requestType);
            else
                return View(requestType);
        }


        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiRequestTypeModel requestType)
        {
            if (!ModelState.IsValid)
                return Json(new MessageModel(false, GetModelError()));

            try
            {
                SST.Integration.Dto.WebApiResponse<ApiRequestTypeModel> response;
                // A non-null RequestTypeId picks edit over add. Inside that branch the second
                // argument is always true.
                if (requestType.RequestTypeId != null)
                    response = await _apiWorkFlowService.EditRequestType(requestType, requestType.RequestTypeId != null);
                else
                    response = await _apiWorkFlowService.AddRequestType(requestType);

                // The "priorityExist" key is shown through its CommonRes resource text, and the
                // status code is not passed. Any other failure goes through ResponseFailedMessage
                // together with the status code.
                if (!response.IsSucceded && response.Message == "priorityExist")
                {
                    return Json(new MessageModel(false, ResourceMessage<CommonRes>(response.Message)), JsonRequestBehavior.AllowGet);
                }

                return response.IsSucceded ? Json(new MessageModel(true, ValidationMessageRes.SaveSuccess))
                    : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);

            }
            catch (Exception ex)
            {
                // After logging, control falls through to the general-error reply below, so the
                // client always gets a MessageModel and never an exception page.
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Request Type Error");
            }

            return Json(new MessageModel(false, ValidationMessageRes.GeneralError));
        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {

            try
            {
                // Delete failures are resolved against OrganizationCategoryRes rather than
                // CommonRes, so the failure message keys are looked up in that resource set.
                var response = await _apiWorkFlowService.RemoveRequestType(id);
                return response.IsSucceded ? Json(new MessageModel(true, ValidationMessageRes.DeleteSuccess))
                    : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Request Type Error");
            }

            return Json(new MessageModel(false, ValidationMessageRes.GeneralError));
        }

        /// <summary>
        /// For sixty seconds the cached JSON is returned without calling the service again.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetRequestTypes()
        {
            var response = await _apiWorkFlowService.GetRequestTypeList();
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// The flag is passed straight to the service, which decides how it narrows the
        /// non-academic request types.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetRequestTypesWithoutAcademic(bool requestHaveEmployee)
        {
            var response = await _apiWorkFlowService.GetRequestTypesWithoutAcademic(requestHaveEmployee);
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetRequestTypesAcademic()
        {
            var response = await _apiWorkFlowService.GetRequestTypesAcademic();
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore, HttpGet]
        public ActionResult RequestsSettings()
        {
            return View();
        }


        public async Task<JsonResult> RequestsSettings_Read([DataSourceRequest] DataSourceRequest request, RequestSearch search)
        {
            // Every setting is fetched at once. Filtering, sorting and paging then happen in
            // memory on the web server, not in the service.
            var response = await _apiWorkFlowService.GetRequestsSettings();
            var result = response.Response.ToList();
            if (result == null)
                result = new List<ApiRequestTypeModel>();
            // Contains is case-sensitive and ordinal. For example, a search for "Leave" matches
            // "Annual Leave" but not "annual leave".
            if (!string.IsNullOrEmpty(search.SrchQuickSearch))
                result = result.Where(p => p.RequestTypeName.Contains(search.SrchQuickSearch)).ToList();

            // ToDataSourceResult applies the grid's page, sort and filter settings to the list
            // already narrowed by the quick search.
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The whole edited list is saved in one service call, and the reply is mapped the same way
        /// as in the single Save action.
        /// </summary>
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "requestsSettings", JsonDataType = typeof(List<ApiRequestTypeModel>))]
        [HttpPost]
        public async Task<ActionResult> SaveRequestsSettings(List<ApiRequestTypeModel> requestsSettings)
        {
            try
            {
                var response = await _apiWorkFlowService.SaveRequestsSettings(requestsSettings);
                if (!response.IsSucceded && response.Message == "priorityExist")
                    return Json(new MessageModel(false, ResourceMessage<CommonRes>(response.Message)), JsonRequestBehavior.AllowGet);

                return response.IsSucceded ? Json(new MessageModel(true, ValidationMessageRes.SaveSuccess))
                    : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Requests Settings Error");
            }

            return Json(new MessageModel(false, ValidationMessageRes.GeneralError));
        }
        #endregion RequestType

        #region SendEmailSetup
        [HttpGet, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> SendNotificationEmailSetup(int requestTypeId)
        {
            // Whatever model the service returns, including null, is passed straight to the view
            // without being checked.
            var response = await _apiWorkFlowService.SendNotificationEmailSetup(requestTypeId);
            var model = response.Response;

            if (IsAjaxRequest())
                return PartialView(model);
            else
                return View(model);
        }
        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> SendNotificationEmailSetup(SendEmailSetupModel sendEmailSetupModel)
        {
            // Validation errors are returned before the service is called, so an invalid setup is
            // never sent on.
            if (!ModelState.IsValid)

                return Json(new MessageModel(false, GetModelError()));

            try
            {
                // Replies are mapped the same way as in Save: "priorityExist" gets its own
                // message, and other failures carry their status code.
                var response = await _apiWorkFlowService.SaveSendNotificationEmailSetup(sendEmailSetupModel);
                if (!response.IsSucceded && response.Message == "priorityExist")
                    return Json(new MessageModel(false, ResourceMessage<CommonRes>(response.Message)), JsonRequestBehavior.AllowGet);

                return response.IsSucceded ? Json(new MessageModel(true, ValidationMessageRes.SaveSuccess))
                    : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);

            }
            catch (Exception ex)
            {
                // After logging, control falls through to the general-error reply.
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Send Email Setup  Error");
            }

            return Json(new MessageModel(false, ValidationMessageRes.GeneralError));
        }

        #endregion SendEmailSetup

        /// <summary>
        /// Because of the output cache, repeated calls within a minute return the same request-type
        /// data.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetRequestTypeData(int id)
        {
            var response = await _apiWorkFlowService.GetRequestType(id);
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetSubContractGroups()
        {
            // Unlike GetSubContractGroupsAll below, this calls the service's plain
            // GetSubContractGroups; how the two lists differ is decided by the service.
            var response = await _apiWorkFlowService.GetSubContractGroups();
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }


        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetSubContractGroupsAll()
        {
            var response = await _apiWorkFlowService.GetSubContractGroupsAll();
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Asks the service to send a test email using the posted request type, without saving it.
        /// Only the success message differs from the save actions.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> TestSendEmailTo(ApiRequestTypeModel model)
        {
            try
            {
                // Failures are mapped exactly as in the save actions, including the
                // "priorityExist" case.
                var response = await _apiWorkFlowService.TestSendEmailTo(model);
                if (!response.IsSucceded && response.Message == "priorityExist")
                    return Json(new MessageModel(false, ResourceMessage<CommonRes>(response.Message)), JsonRequestBehavior.AllowGet);

                return response.IsSucceded ? Json(new MessageModel(true, ValidationMessageRes.MsgSendEmailSuccess))
                    : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // Exceptions are logged, and the general-error reply below is returned.
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Send Email Setup  Error");
            }

            return Json(new MessageModel(false, ValidationMessageRes.GeneralError));
        }
    }
}
