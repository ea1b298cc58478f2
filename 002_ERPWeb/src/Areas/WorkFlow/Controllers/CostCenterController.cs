/*
 * Manages cost center records for the web UI through the injected workflow API service. The grid
 * read is paged by the service: the Kendo request becomes a paging request, and the paging result
 * that comes back becomes a Kendo result. The GET Save stamps the current user and the client time
 * onto the model before it is shown. For an existing record these go into the modified fields, and
 * for a new one into the created fields. The POST Save sends the model to edit or add according to
 * its code, and three cached endpoints return plain lists as JSON.
 */
using ERPWeb.Controllers;
using Models.WorkFlow;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using BLL.Base;
using SST.Integration.Dto;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using Models.Base;
using Models.Base.Resources;
using Models.BasicData.Resources;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class CostCenterController : BaseController
    {
        private readonly IApiWorkFlowService _apiWorkFlowService;

        public CostCenterController(IApiWorkFlowService apiWorkFlowService)
        {
            _apiWorkFlowService = apiWorkFlowService;
        }
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> CostCenter_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // The Kendo page, sort and filter settings travel inside the search model, so only the
            // requested page comes back, unlike the in-memory bonus type read.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            WebApiResponse<SSTArchitectureBase.Paging.PagingResult<WFCostCenterModel>> response = await _apiWorkFlowService.CostCenter_Read(search);
            var result = response.Response;
            if (result == null)
            {
                // A null response becomes an empty paging result, so the grid shows no rows and
                // still gets a well-formed result.
                result = new SSTArchitectureBase.Paging.PagingResult<WFCostCenterModel>();
            }
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {

            // The client's local time is worked out from UTC here and used for the audit stamps
            // below.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            WFCostCenterModel model;
            if (id.HasValue)
            {
                var response = await _apiWorkFlowService.GetCostCenter(id);
                model = response.Response;
                // Edits record who is changing the record and when, before the form is rendered;
                // the creation fields stay as loaded.
                model.ModifiedBy = CurrentUser.UserCode;
                model.ModificationDate = clientDateTime;
            }
            else
            {
                model = new WFCostCenterModel();
                // New records get their creator and creation time set here, so the form carries
                // them when it is posted back.
                model.CreatedBy = CurrentUser.UserCode;
                model.CreationDate = clientDateTime;
            }

            if (Request.IsAjaxRequest())
                return PartialView(model);

            return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(WFCostCenterModel model)
        {
            try
            {
                
                // An invalid model is rejected with its model errors before any API call.
                if (!ModelState.IsValid)
                    return Json(new Tuple<bool, string>(false, GetModelError()));

                WebApiResponse<WFCostCenterModel> response;
                // CostCenterCode decides the path: with a value the record is edited under that
                // code, and without one it is added.
                if (model.CostCenterCode.HasValue)
                {                                 
                    response = await _apiWorkFlowService.EditCostCenter(model, model.CostCenterCode);
                }
                else
                {
                        response = await _apiWorkFlowService.AddCostCenter(model);
                    
                }

                // Only the "priorityExist" failure is turned into a CommonRes resource message;
                // other failures go to ResponseFailedMessage below.
                if (response.IsSucceded == false && response.Message == "priorityExist")
                {
                    return Json(new Tuple<bool, string>(false, ResourceMessage<CommonRes>(response.Message)), JsonRequestBehavior.AllowGet);
                }

                return response.IsSucceded ?
                    Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccess)) :
                    ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so control reaches the general error
                // reply.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save CostCenter Type  Error", false);
            }

            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {                
                var response = await _apiWorkFlowService.RemoveCostCenter(id);
                // Delete failures take their message from OrganizationCategoryRes, while Save uses
                // CommonRes.
                return response.IsSucceded ?
                    Json(new Tuple<bool, string>(true, ValidationMessageRes.DeleteSuccess)) :
                    ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete CostCenter Type   Error", false);
            }

            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
        }

        /// <summary>
        /// Output caching keeps each of these lists for 60 seconds, so a just-saved cost center may
        /// not show until the cache expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetCostCenters()
        {          
            WebApiResponse<IList<WFCostCenterModel>> response = await _apiWorkFlowService.GetCostCenterList();
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetCostCenterEmployee()
        {
            // Same caching and pass-through as GetCostCenters, but the list comes from the
            // service's employee-specific call.
            WebApiResponse<IList<WFCostCenterModel>> response = await _apiWorkFlowService.GetCostCenterEmployee();
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetCostCenterHr()
        {
            // Same pattern again, for the service's HR-specific cost center list.
            WebApiResponse<IList<WFCostCenterModel>> response = await _apiWorkFlowService.GetCostCenterHr();
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
