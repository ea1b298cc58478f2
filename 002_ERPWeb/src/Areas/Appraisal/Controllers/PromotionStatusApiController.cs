/*
 * Serves the promotion status screens by handing each grid read, form load, add, edit, delete and
 * list lookup to the injected appraisal service and awaiting its response. Every action except the
 * grid read and the list lookup first checks a privilege through CheckAuthorization and returns
 * the unauthorized view when the check fails. Reads unwrap the response's IsSucceded flag and
 * Response value. Writes turn the response into JSON through GetJsonResultFromResponse. A thrown
 * exception is logged and answered with a generic failure pair.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using System.Threading.Tasks;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.Appraisal;
using ERPWeb.Areas.Appraisal.IServices;
using ERPWeb.Controllers;
using BLL.Base;
using BLL.Appraisal;
using Models.Base.Resources;
using SST.Integration.Dto;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    public class PromotionStatusApiController : BaseController
    {
        private readonly IApiAppraisalService _apiAppraisalService;
        public PromotionStatusApiController(IApiAppraisalService apiAppraisalService)
        {
            _apiAppraisalService = apiAppraisalService;
        }

        [Audit]
        public ActionResult Index()
        {
            return CheckAuthorization((int)AppraisalPrivileges.UPS_View) ? View() : View(UnAuthorized);
        }

        public async Task<ActionResult> PromotionStatus_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // The Kendo grid's paging request is converted and attached to the search model, so
            // the service receives filter and paging in one object.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiAppraisalService.GetPromotionStatusesSearch(search);
            return GetJsonResultFromResponsePagingResult(response);
        }

        public async Task<ActionResult> Save(int? id)
        {
            // A null id means a new record and needs the add privilege, while a given id means
            // editing and needs the update privilege.
            AppraisalPrivileges privilegeCode = id == null ? AppraisalPrivileges.UPS_Add : AppraisalPrivileges.UPS_Update;
            if (!CheckAuthorization((int)privilegeCode)) return View(UnAuthorized);
            PromotionStatusModel model;
            if (id != null)
            {
                var response = await _apiAppraisalService.GetPromotionStatus(id.GetValueOrDefault());
                // A failed fetch falls back to an empty model, so the form opens blank instead of
                // failing.
                model = response.IsSucceded ? response.Response : new PromotionStatusModel();
            }
            else
                model = new PromotionStatusModel();

            // Ajax callers such as a popup get only the partial form, and other callers get the
            // full page.
            return Request.IsAjaxRequest() ? PartialView(model) : View(model);
        }

        [HttpPost]
        public async Task<ActionResult> Save(PromotionStatusModel model)
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.UPS_Save)) return View(UnAuthorized);
            if (!ModelState.IsValid)
                return Json(new Tuple<bool, string>(false, GetModelError()));

            try
            {
                // A present code marks an existing record, which is edited with the code passed as
                // its key, while a null code falls through to adding the model.
                if (model.PromotionStatusCode != null)
                {
                    var response = await _apiAppraisalService.EditPromotionStatus(model, model.PromotionStatusCode);
                    return GetJsonResultFromResponse(response, false);
                }

                var responseSave = await _apiAppraisalService.AddPromotionStatus(model);
                return GetJsonResultFromResponse(responseSave, false);
            }
            catch (Exception ex)
            {
                // The exception is swallowed after logging, so control reaches the generic error
                // reply below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Database, "Save Promotion Status Error", false);
            }

            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
        }

        [HttpPost]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.UPS_Remove)) return View(UnAuthorized);
            try
            {
                var response = await _apiAppraisalService.RemovePromotionStatus(id);
                return GetJsonResultFromResponse(response, true);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Database, "Delete Promotion Status Error", false);
            }

            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
        }

        public async Task<JsonResult> GetPromotionStatus()
        {
            var response = await _apiAppraisalService.GetAllPromotionStatus();
            // On failure a JSON null is returned instead of a list.
            var model = response.IsSucceded ? response.Response : null;
            // AllowGet is required because MVC refuses to return JSON to GET requests without it.
            return Json(model, JsonRequestBehavior.AllowGet);
        }
    }
}
