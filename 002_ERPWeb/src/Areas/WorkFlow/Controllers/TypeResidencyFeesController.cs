/*
 * Serves the residency fee types page and moves its data between the page and the workflow API
 * service. The read actions fetch the full list from the service, either shaped by a Kendo grid
 * request or returned as plain JSON. Save stamps each edited row with the current user and
 * client-local time, sends the list back to the service, and answers with a status and message.
 */
using BLL.Base;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base.Resources;
using Models.WorkFlow;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class TypeResidencyFeesController : BaseController
    {
        /// <summary>
        /// Injected workflow API service; every action reads or writes through it.
        /// </summary>
        private readonly IApiWorkFlowService _apiWfService;
        public TypeResidencyFeesController(IApiWorkFlowService apiWfService)
        {
            _apiWfService = apiWfService;
        }

        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> TypeResidencyFees_Read([DataSourceRequest]DataSourceRequest request)
        {
            WebApiResponse<IList<TypeResidencyFeesModel>> response = await _apiWfService.GetTypeResidencyFees();
            IList<TypeResidencyFeesModel> result = response.Response;
            // Paging, sorting and filtering from the grid request run in memory over the full list
            // the service returned.
            var data = result.ToDataSourceResult(request);
            return Json(data, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// The JsonFilter attribute is set to bind the posted TypeResidencyFeesList value as a
        /// List&lt;TypeResidencyFeesModel&gt;.
        /// </summary>
        [HttpPost]
        [JsonFilter(Param = "TypeResidencyFeesList", JsonDataType = typeof(List<TypeResidencyFeesModel>))]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(List<TypeResidencyFeesModel> typeResidencyFeesList)
        {
            try
            {

                // Computed once, so every row in one save gets the same modification time.
                var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                typeResidencyFeesList.ForEach(p => p.ModifiedBy = CurrentUser.UserCode);

                typeResidencyFeesList.ForEach(p => p.ModificationDate = clientDateTime);

                WebApiResponse<List<TypeResidencyFeesModel>> response = await _apiWfService.EditTypeResidencyFees(typeResidencyFeesList);
                bool status = response.IsSucceded;
                string message = response.Message;
                // Either way, the service's own message is replaced by a resource text.
                if (status)
                {
                    status = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    status = false;
                    message = ValidationMessageRes.SaveFailed;
                }

                return Json(new { status, message });
            }
            catch (Exception ex)
            {
                // After logging, control falls through to the general error response below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Type Residency Fees Error");
            }

            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }

      
        /// <summary>
        /// Returns the unshaped list and, unlike the grid read, has no authorization filter
        /// attribute.
        /// </summary>
        public async Task<JsonResult> GetTypeResidencyFeess()
        {
            WebApiResponse<IList<TypeResidencyFeesModel>> response = await _apiWfService.GetTypeResidencyFees();
            var result = response.Response;
            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
