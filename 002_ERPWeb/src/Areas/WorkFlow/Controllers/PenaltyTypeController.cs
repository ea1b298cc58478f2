/*
 * Serves the penalty type screen through the workflow API service. The read action converts the
 * Kendo grid request into a paging request, forces the page size to 5000 and returns the API's
 * page as grid data. Save posts the whole edited list in one call and maps the result to a status
 * and message. Two lookup actions return a single penalty type and the penalty requests as JSON,
 * with output caching.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using ERPWeb.Helper;
using BLL.WorkFlow;
using Models.Base;
using Models.Base.Resources;
using BLL.Personal;
using Models.WorkFlow;
using Models.Personal;
using SST.Integration.Dto;
using BLL.Base;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class PenaltyTypeController : BaseController
    {
        #region Controllers

        private readonly IApiWorkFlowService _apiWorkFlowService;


        public PenaltyTypeController(IApiWorkFlowService apiWorkFlowService)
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
        public async Task<ActionResult> PenaltyType_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {

            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            // The page size is fixed at 5000 whatever the grid asks for, so one page normally
            // holds all rows.
            search.PagingRequest.PageSize = 5000;

            var response = await _apiWorkFlowService.PenaltyType_Read(search);
            var result = response.Response;

            // A null result becomes an empty paging result, so the grid shows no rows.
            if (result == null) result = new SSTArchitectureBase.Paging.PagingResult<Models.WorkFlow.PenaltiesListModel>();
            return Json(ConvertPagingResultToDataSourceResult<Models.WorkFlow.PenaltiesListModel>(result), JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "PenaltiesList", JsonDataType = typeof(List<Models.WorkFlow.PenaltiesListModel>))]
        public async Task<ActionResult> Save(List<Models.WorkFlow.PenaltiesListModel> PenaltiesList)
        {
            try
            {
                // The list goes to the API in a single call; success or failure applies to the
                // whole list.
                var response = await _apiWorkFlowService.EditPenaltyType(PenaltiesList);
                bool status;
                string message;
                if (response.IsSucceded)
                {
                    status = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    status = false;
                    message = ValidationMessageRes.SaveFailed;
                }

                // A failed API result returns SaveFailed, while an exception is logged and falls
                // through to GeneralError below.
                return Json(new { status, message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Penalty Type  Error");
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Output is cached for 60 seconds, so a read soon after Save may return the earlier data.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetPenaltiesListInfo(short PenaltiesListId)
        {

            var response = await _apiWorkFlowService.GetPenaltyType(PenaltiesListId);
            var result = response.Response;
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Also cached for 60 seconds; it takes no parameters and returns the API response body as
        /// is.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetPenalitiesRequest()
        {
            var response = await _apiWorkFlowService.GetPenalitiesRequest();
            var result = response.Response;
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }

}
