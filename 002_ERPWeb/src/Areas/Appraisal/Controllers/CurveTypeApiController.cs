/*
 * Manages curve types through the remote appraisal API service: a paged grid search, a list of all
 * curves, the levels of one curve, an add/edit form with save, and delete. Every action awaits the
 * service and turns its response into JSON through base-controller helpers. Failed responses
 * degrade to null, an empty list or a blank model rather than throwing. Add, update, save and
 * delete are each guarded by their own privilege.
 */
using ERPWeb.Areas.Appraisal.IServices;
using Models.Appraisal;
using Models.Base;
using Models.Base.Resources;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using Kendo.Mvc.UI;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;
using System.Web.UI;
using BLL.Base;
using Models.Logging;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    public class CurveTypeApiController : ERPWeb.Controllers.BaseController
    {
        private readonly IApiAppraisalService _apiAppraisalService;
        public CurveTypeApiController(IApiAppraisalService apiAppraisalService)
        {
            _apiAppraisalService = apiAppraisalService;
        }

        
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.Curve))
                return View(UnAuthorized);
            return View();
        }

        /// <summary>
        /// The Kendo grid's paging, sorting and filtering request is converted into the service's
        /// paging form and attached to the quick-search model before the search.
        /// </summary>
        public async Task<ActionResult> CurveType_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiAppraisalService.GetCurvesSearch(search);
            return GetJsonResultFromResponsePagingResult(response);
        }

        public async Task<JsonResult> GetAllCurve()
        {
            var response = await _apiAppraisalService.GetAllCurve();
            // When the service reports failure, the client receives a JSON null instead of an
            // error.
            return Json(response.IsSucceded ? response.Response : null, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> Curvedlevel_Read([DataSourceRequest] DataSourceRequest request, int? curveCode)
        {
            // A null curveCode is sent as 0.
            var response = await _apiAppraisalService.GetCurvedlevels(curveCode.GetValueOrDefault());
            return GetJsonResultFromResponseList(response);
        }

        public async Task<ActionResult> Save(int? id)
        {
            // The privilege checked depends on whether an id is given: an id means editing, no id
            // means adding.
            AppraisalPrivileges privilegeCode = id.HasValue ? AppraisalPrivileges.UpdateCurve : AppraisalPrivileges.AddCurve;
            if (!CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);
            var responseAppraisallevels = await _apiAppraisalService.GetCurveLeveles();
            // The level list for the form falls back to an empty list if the service call fails,
            // so the view always gets a list.
            ViewBag.Appraisallevels = responseAppraisallevels.IsSucceded ? responseAppraisallevels.Response : new List<AppraisallevelModel>();

            CurveModel model;
            if (id.HasValue)
            {
                var response = await _apiAppraisalService.GetCurve(id.GetValueOrDefault());
                // If loading the curve fails the form opens blank; that model has no CurveCode, so
                // posting it back goes down the add path.
                model = response.IsSucceded ? response.Response : new CurveModel();
            }
            else
            {
                model = new CurveModel();
            }
            // Ajax requests get the form as a partial view for embedding, while normal requests
            // get the full page.
            if(Request.IsAjaxRequest()) return PartialView(model);
            return View(model);
        }

        [HttpPost]
        public async Task<ActionResult> Save(CurveModel model)
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.SaveCurve))
                return View(UnAuthorized);

            if (!ModelState.IsValid)
                return Json(new { success = false, msg = GetModelError() });
            try
            {
                
                // A CurveCode on the posted model selects edit; its absence selects add.
                if (model.CurveCode.HasValue)
                {
                    var response = await _apiAppraisalService.EditCurve(model, model.CurveCode);
                    return GetJsonResultFromResponse(response);
                }
                else
                {
                    var response = await _apiAppraisalService.AddCurve(model);
                    return GetJsonResultFromResponse(response);
                }

            }
            catch (Exception ex)
            {
                // Exceptions from the service call are logged and answered with the general error
                // message.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Application, "Save Curve Type Error");
            }
            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        public async Task<ActionResult> Delete(int id)
        {
            // Deletion needs its own privilege; the id is passed straight to the service and its
            // response is turned into JSON by the helper.
            if (!CheckAuthorization((int)AppraisalPrivileges.DeleteCurve))
                return View(UnAuthorized);

            try
            {
                var response = await _apiAppraisalService.RemoveCurve(id);
                return GetJsonResultFromResponse(response, true);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Application, "Delete Curve Type Error");
            }
            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }
    }
}
