/*
 * Serves the fingerprint-type screens by passing each request to the injected workflow API service
 * and shaping its replies for the browser. The grid read turns the Kendo request into a paging
 * request before the call, then turns the paged result back into grid data. The GET Save loads a
 * record or creates a blank model for the form, and the POST Save sends it back, choosing edit or
 * add by whether a code is present. Save and Delete catch and log exceptions and answer with a
 * JSON Status/Message pair. Two cached lookup actions split the same list on the
 * FingerPrintByProject flag.
 */
using Kendo.Mvc;
using Kendo.Mvc.UI;
using ERPWeb.Controllers;
using Models.Base;
using Models.BasicData.Resources;
using Models.WorkFlow;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using System.Linq;
using Models.Base.Resources;
using BLL.Base;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class FingerPrintTypeController : BaseController
    {
        #region fields

        /// <summary>
        /// Workflow API client, set once by the constructor; every action reaches fingerprint-type
        /// data only through it.
        /// </summary>
        private readonly IApiWorkFlowService _apiWorkFlowService;

        #endregion

        #region Constractor

        public FingerPrintTypeController(IApiWorkFlowService apiWorkFlowService)
        {
            _apiWorkFlowService = apiWorkFlowService;
        }
        #endregion



        #region Methods

        [Audit, SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> FingerPrintType_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // The paging request is attached to search before the call, so the service receives
            // both the quick-search filter and the grid's page, sort and filter state.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWorkFlowService.FingerPrintType_Read(search);
            // A null Response becomes an empty paging result, so the grid receives an empty data
            // set.
            var result = response.Response ?? new SSTArchitectureBase.Paging.PagingResult<FingerPrintTypeModel>();
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            FingerPrintTypeModel model;
            // With an id the form is filled from the stored record; without one a blank model is
            // shown for creating a new type.
            if (id != null)
            {
                var response = await _apiWorkFlowService.GetFingerPrintType(id);
                model = response.Response;
            }
            else
            {
                model = new FingerPrintTypeModel();
            }

            // Ajax calls get only the partial view, so the form can load into a popup; direct
            // navigation gets the full page.
            return Request.IsAjaxRequest() ?
                    PartialView(model) :
                    View(model);
        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(FingerPrintTypeModel model)
        {
            try
            {
                // Invalid input returns early with the model errors and never reaches the service.
                if (!ModelState.IsValid) return Json(new { Status = false, Message = GetModelError() });

                SST.Integration.Dto.WebApiResponse<FingerPrintTypeModel> response;
                // A non-null FingerPrintTypeCode marks an existing record, so it is edited; null
                // means a new record is added.
                if (model.FingerPrintTypeCode != null)
                {
                    response = await _apiWorkFlowService.EditFingerPrintType(model, model.FingerPrintTypeCode);
                }
                else
                {
                    response = await _apiWorkFlowService.AddFingerPrintType(model);
                }

                // The "priorityExist" failure is handled before the general failure path so that
                // its text is looked up in the CommonRes resources.
                if (response.IsSucceded == false && response.Message == "priorityExist")
                {
                    return Json(new { Status = false, Message = ResourceMessage<CommonRes>(response.Message) }, JsonRequestBehavior.AllowGet);
                }

                // Other failures build the reply from the service message and status code through
                // ResponseFailedMessage.
                return response.IsSucceded ? Json(new { Status = true, Message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Finger Print Type   Error", false);
            }

            // Reached only after an exception was caught and logged above.
            return Json(new { Status = false, Message = ValidationMessageRes.GeneralError });
        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _apiWorkFlowService.RemoveFingerPrintType(id);

                // Failed deletes look up their message in OrganizationCategoryRes, not CommonRes.
                return response.IsSucceded ? Json(new { Status = true, Message = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Finger Print Type    Error", false);
            }
            return Json(new { Status = false, Message = ValidationMessageRes.GeneralError });
        }


        /// <summary>
        /// OutputCache keeps the result for 60 seconds, so changes made through Save or Delete may
        /// not show in this list until the cache expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetFingerPrintType()
        {
            var response = await _apiWorkFlowService.GetFingerPrintTypeList();
            // Keeps only types whose FingerPrintByProject is false.
            var result = response.Response.Where(x => x.FingerPrintByProject == false).ToList();

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetFingerPrintTypeForTrack()
        {
            var response = await _apiWorkFlowService.GetFingerPrintTypeList();
            // The opposite filter to GetFingerPrintType: only types whose FingerPrintByProject is
            // true, reshaped into LookUpModel entries keyed by FingerPrintTypeCode, whose .Value
            // requires each such entry to carry a code.
            var result = response.Response.Where(x => x.FingerPrintByProject == true)
                                  .Select(x => new LookUpModel()
                                  {
                                      Arabic_Name = x.Arabic_Name,
                                      Name = x.Name,
                                      LookupCode = x.FingerPrintTypeCode.Value
                                  }).ToList();

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        #endregion

    }
}
