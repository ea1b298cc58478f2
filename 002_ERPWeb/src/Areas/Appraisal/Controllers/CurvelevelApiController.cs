/*
 * Manages appraisal curve levels through the remote appraisal API service, using the same pattern
 * as the curve-type screen: paged grid search, an add/edit form, save and delete. Responses are
 * turned into JSON by base-controller helpers. Failures fall back to a blank model or the general
 * error message, and each action checks its own privilege.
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

namespace ERPWeb.Areas.Appraisal.Controllers
{
    public class CurvelevelApiController : ERPWeb.Controllers.BaseController
    {
        private readonly IApiAppraisalService _apiAppraisalService;
        public CurvelevelApiController(IApiAppraisalService apiAppraisalService)
        {
            _apiAppraisalService = apiAppraisalService;
        }
        
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.CurveLevel))
                return View(UnAuthorized);
            return View();
        }

        public async Task<ActionResult> Curvelevel_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // The Kendo grid request is converted to the service's paging request and attached to
            // the search model before searching.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiAppraisalService.GetCurveLevelesSearch(search);
            return GetJsonResultFromResponsePagingResult(response);
        }

        public async Task<ActionResult> Save(int? id)
        {
            // An id means an edit and needs the update privilege; no id means an add and needs the
            // add privilege.
            AppraisalPrivileges privilegeCode = id.HasValue ? AppraisalPrivileges.UpdateCurveLevel : AppraisalPrivileges.AddCurveLevel;
            if (!CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);
            AppraisallevelModel model;
            if (id.HasValue)
            {
                var response = await _apiAppraisalService.GetCurveLevel(id.GetValueOrDefault());
                // A failed load opens a blank model with no AppraisallevelCode, so saving that
                // form takes the add path.
                model = response.IsSucceded ? response.Response : new AppraisallevelModel() ;
            }
            else
            {
                model = new AppraisallevelModel();
            }
            // CanUpdate is set to true on every model passed to the form, whether loaded or new.
            model.CanUpdate = true;
            if(Request.IsAjaxRequest()) return PartialView(model);
            return View(model);
        }

        [HttpPost]
        public async Task<ActionResult> Save(AppraisallevelModel model)
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.SaveCurveLevel))
                return View(UnAuthorized);

            if (!ModelState.IsValid)
                return Json(new { success = false, msg = GetModelError() });
            try
            {
                // A present AppraisallevelCode selects edit; otherwise the level is added.
                if (model.AppraisallevelCode.HasValue)
                {
                    var response = await _apiAppraisalService.EditCurveLevel(model, model.AppraisallevelCode);
                    return GetJsonResultFromResponse(response);
                }
                else
                {
                    var response = await _apiAppraisalService.AddCurveLevel(model);
                    return GetJsonResultFromResponse(response);
                }

            }
            catch (Exception ex)
            {
                // Exceptions from the service are logged, and the client receives only the general
                // error message.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Application, "Save Curve level Error");
            }
            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.DeleteCurveLevel))
                return View(UnAuthorized);

            try
            {
                var response = await _apiAppraisalService.RemoveCurveLevel(id);
                // Service-reported failures come back through the response helper; only thrown
                // exceptions fall through to the general error below.
                return GetJsonResultFromResponse(response, true);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Application, "Delete Curve level Error");
            }
            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }
    }
}
