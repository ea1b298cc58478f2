/*
 * Serves the band salary configuration screen: it renders the page, feeds its Kendo grid with
 * BasisModel rows, and saves an edited list of them. Both data actions go through the injected
 * workflow API service. The read action filters on the quick-search model and then applies the
 * grid's paging and sorting. Save always answers with a Status and Message JSON object, including
 * when the service call throws.
 */
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class BandSalaryConfigurationController : WorkFlowBaseController
    {
        private readonly IApiWorkFlowService _apiWorkFlowService;
        
        public BandSalaryConfigurationController(IApiWorkFlowService apiWorkFlowService)
        {
            _apiWorkFlowService = apiWorkFlowService;
        }
        
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> BandSalaryConfiguration_Read([DataSourceRequest] DataSourceRequest request, BasisQuickSearchModel search)
        {
            var response = await _apiWorkFlowService.BasisConfiguration_Read(search);
            var result = response.Response;

            // A null payload from the service becomes an empty list, so ToDataSourceResult runs on
            // a collection and the grid shows no rows instead of failing.
            if (result == null)
                result = new List<BasisModel>();

            // ToDataSourceResult applies the grid request's paging, sorting and filtering to the
            // in-memory list. AllowGet lets the grid read this action with a GET request.
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [System.Web.Mvc.HttpPost]
        [JsonFilter(Param = "bandCodeList", JsonDataType = typeof(List<BasisModel>))]
        [SSTAuthorizationActionFilterBefore]
        [Audit]
        public async Task<ActionResult> Save(List<BasisModel> bandCodeList)
        {
            try
            {
                var response = await _apiWorkFlowService.EditListBandSalaryConfiguration(bandCodeList);
                // Only the "priorityExist" failure is handled here: its message is looked up as a
                // CommonRes resource key and returned directly. Every other failure goes through
                // ResponseFailedMessage with the service's status code.
                if (!response.IsSucceded && response.Message == "priorityExist")
                {
                    var msg = this.ResourceMessage<CommonRes>(response.Message);
                    return Json(new
                    {
                        Status = false,
                        Message = msg
                    }, JsonRequestBehavior.AllowGet);
                }

                return response.IsSucceded
                    ? Json(new
                    {
                        Status = true,
                        Message = ValidationMessageRes.SaveSuccess
                    })
                    : this.ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (System.Exception ex)
            {
                // The error is logged and then falls through to the generic error below, so the
                // client still gets a Status/Message object.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Basis  Error", false);
            }

            return Json(new
            {
                Status = false,
                Message = ValidationMessageRes.GeneralError
            });
        }
    }
}
