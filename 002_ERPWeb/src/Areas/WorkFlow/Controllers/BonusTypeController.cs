/*
 * Serves bonus type records to the web UI by passing every operation to the injected workflow API
 * service and turning its responses into views or JSON. The grid read fetches the whole list and
 * lets Kendo page, sort and filter it in memory. The GET Save loads a record or makes a blank one
 * for the form, and the POST Save sends it to edit or add depending on whether it carries a code.
 * Save and Delete answer with a pair of success flag and message.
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
    public class BonusTypeController : BaseController
    {
        /// <summary>
        /// The only state in the controller; every action reaches data through this service.
        /// </summary>
        private readonly IApiWorkFlowService _apiWorkFlowService;

        public BonusTypeController(IApiWorkFlowService apiWorkFlowService)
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
        public async Task<ActionResult> BonusType_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // The whole list matching the quick search comes back from the service, and the Kendo
            // request is applied to it afterwards by ToDataSourceResult.
            WebApiResponse<List<BonusTypeModel>> response = await _apiWorkFlowService.BonusType_Read(search);
            var result = response.Response;
            // A missing response becomes an empty list, so the grid gets a result with no rows.
            if (result == null)
            {
                result = new List<BonusTypeModel>();
            }
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {

            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            BonusTypeModel model;
            // An id means an existing record is opened; without one a new, empty model is shown.
            if (id.HasValue)
            {
                var response = await _apiWorkFlowService.GetBonusType(id);
                model = response.Response;
            }
            else
            {
                model = new BonusTypeModel();
            }

            // AJAX requests get the view without its layout, and normal navigation gets the full
            // page.
            if (Request.IsAjaxRequest())
                return PartialView(model);

            return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(BonusTypeModel model)
        {
            try
            {              
                // Validation errors are returned before the service is called, so an invalid model
                // never reaches the API.
                if (!ModelState.IsValid)
                    return Json(new Tuple<bool, string>(false, GetModelError()));

                DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);                

                WebApiResponse<BonusTypeModel> response;
                // A code present on the posted model means the record already exists and is edited
                // under that code; with no code it is added.
                if (model.BonusTypeCode.HasValue)
                {
                  
                    response = await _apiWorkFlowService.EditBonusType(model, model.BonusTypeCode);
                }
                else
                {
                        response = await _apiWorkFlowService.AddBonusType(model);
                   
                }

                // The "priorityExist" failure is the one case whose message is looked up as a
                // CommonRes resource key.
                if (response.IsSucceded == false && response.Message == "priorityExist")
                {
                    return Json(new Tuple<bool, string>(false, ResourceMessage<CommonRes>(response.Message)), JsonRequestBehavior.AllowGet);
                }

                // Any other outcome gives SaveSuccess, or hands the service message and status
                // code to ResponseFailedMessage.
                return response.IsSucceded ?
                    Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccess)) :
                    ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so the client falls through to the
                // general error reply below.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Bonus Type  Error", false);
            }
            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {                
                var response = await _apiWorkFlowService.RemoveBonusType(id);
                // Delete failures are resolved through OrganizationCategoryRes, not the CommonRes
                // used by Save.
                return response.IsSucceded ?
                    Json(new Tuple<bool, string>(true, ValidationMessageRes.DeleteSuccess)) :
                    ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete Bonus Type   Error", false);
            }

            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
        }

        /// <summary>
        /// The list is cached for 60 seconds, so saves or deletes can take up to a minute to appear
        /// here.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetBonusTypes()
        {          
            WebApiResponse<IList<BonusTypeModel>> response = await _apiWorkFlowService.GetBonusTypeList();
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The bonus type code is passed to the service as it arrives, even when it is null.
        /// </summary>
        public async Task<ActionResult> gridPenaltyCategory_Read([DataSourceRequest] DataSourceRequest request, int? bonusTypeCode)
        {
            var response = await _apiWorkFlowService.GetBonusTypePenalty(bonusTypeCode);
            var result = response.Response;
            // As in BonusType_Read, a null Response is replaced with an empty list, so a
            // missing result reaches ToDataSourceResult as an empty list.
            return Json(((IEnumerable<BonusTypePenaltyModel>)result ?? new List<BonusTypePenaltyModel>()).ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
    }
}
