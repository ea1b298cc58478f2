/*
 * Lists workflow request types, filtered by whether they affect HR, and saves their monthly
 * closing dates through IApiWorkFlowService. The read endpoints fetch the same service data:
 * CloseRequestTypes_Read pages it for a Kendo grid, while GetRequestTypesByIsAffectOnHR returns
 * the plain list. Save passes each non-null MonthlyCloseDate through GetClientDateTime before
 * sending the whole batch, and answers with a status/message JSON object. Any exception during
 * saving is logged and reported as a general error.
 */
using Kendo.Mvc.Extensions;
using Models.Base;
using Kendo.Mvc.UI;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;
using Models.WorkFlow.ApiDto;
using System;
using ERPWeb.Controllers;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class CloseRequestTypesController : BaseController
    {
        private readonly IApiWorkFlowService _apiWorkFlowService;

        public CloseRequestTypesController(IApiWorkFlowService apiWorkFlowService)
        {
            _apiWorkFlowService = apiWorkFlowService;
        }

        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPrivilegeIDs.CloseRequestTypes_View })]
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// isAffectOnHR falls back to true when the grid request does not send it.
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPrivilegeIDs.CloseRequestTypes_View })]
        public async Task<ActionResult> CloseRequestTypes_Read([DataSourceRequest] DataSourceRequest request, bool isAffectOnHR = true)
        {
            var response = await _apiWorkFlowService.GetRequestTypesByIsAffectOnHR(isAffectOnHR);
            // A null Response becomes an empty list so ToDataSourceResult always gets a list to
            // page.
            IList<ApiRequestTypeModel> result = response.Response ?? new List<ApiRequestTypeModel>();
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }


        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPrivilegeIDs.CloseRequestTypes_Action })]
        [JsonFilter(Param = "models", JsonDataType = typeof(List<ApiRequestTypeModel>))]
        public async Task<ActionResult> Save(List<ApiRequestTypeModel> models)
        {

            try
            {
                // The posted models are changed in place, so the batch sent on the next line
                // carries the adjusted dates, and a null MonthlyCloseDate stays null; a null
                // models list throws here and ends in the general error below.
                models.ForEach(p => p.MonthlyCloseDate = p.MonthlyCloseDate.HasValue ? GetClientDateTime(p.MonthlyCloseDate.Value) : p.MonthlyCloseDate);
                var response = await _apiWorkFlowService.SaveRequestTypesClosingDate(models);
                // On failure, the service's message and status code are handed to
                // ResponseFailedMessage instead of the fixed success text.
                return response.IsSucceded ? Json(new { status = true, message = Models.Base.Resources.ValidationMessageRes.SaveSuccess }) : this.ResponseFailedMessage<Models.Base.Resources.CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                BLL.Base.LogInterface.WriteLog(e.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Bonus Type  Error");
            }
            // Reached only after an exception has been caught and logged.
            return Json(new { status = false, message = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        public async Task<ActionResult> GetRequestTypesByIsAffectOnHR(bool isAffectOnHR = true)
        {
            var response = await _apiWorkFlowService.GetRequestTypesByIsAffectOnHR(isAffectOnHR);
            // This checks IsSucceded rather than null, so a failed call yields an empty array
            // whatever Response holds.
            var model = response.IsSucceded ? response.Response : new List<ApiRequestTypeModel>();
            return Json(model, JsonRequestBehavior.AllowGet);
        }


    }
}
