/*
 * Maintains the lookup list of circular and decision types through the workflow API service: a
 * grid read, an add/edit form, save, delete and a cached JSON list for drop-downs. Every action
 * forwards to the API and converts its reply. Failures go through ResponseFailedMessage, and
 * exceptions are logged and answered with a general error.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BLL.Base;
using ERPWeb.Areas.WorkFlow;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;

using ERPWeb.Helper;
using Models.Base.Resources;
using Models.Common;
using System.Web.Mvc;

namespace ERPWeb.Controllers
{
    public class CircularsDecisionTypeController : BaseController
    {
        private readonly IApiWorkFlowService _apiWorkFlowService;
        public CircularsDecisionTypeController(IApiWorkFlowService apiWorkFlowService)
        {
            _apiWorkFlowService = apiWorkFlowService;
        }

         [Audit]
        
        
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)CommonPrivileges.SearchCircularsDecisionType })]
        public ActionResult Index()
        {
            return View();
        }




        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)CommonPrivileges.SearchCircularsDecisionType })]
        public async Task<ActionResult> CircularsDecisionType_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            var response = await _apiWorkFlowService.CircularsDecisionType_Read(search);
            // A null Response becomes an empty list for the grid.
            var result = response.Response ?? new List<CircularsDecisionTypeModel>();
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }




        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)CommonPrivileges.AddEditCircularsDecisionType })]
        public async Task<ActionResult> Save(int? id)
        {
            var now = GetClientDateTime(DateTime.UtcNow);
            CircularsDecisionTypeModel model;
            // An id loads the existing type from the API and passes its Response to the view as
            // is; without an id, the form opens on an empty model.
            if (id.HasValue)
            {
                var response =  await _apiWorkFlowService.GetCircularsDecisionType(id);
                model =  response.Response;
            }
            else
            {
                model = new CircularsDecisionTypeModel();
            }
            if (Request.IsAjaxRequest()) return PartialView(model);
            return View(model);
        }

        /// <summary>
        /// The post is guarded by a fixed privilege number rather than the AddEdit privilege used
        /// by the GET form.
        /// </summary>
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 1430 })]
        public async Task<ActionResult> Save(CircularsDecisionTypeModel model)
        {
            try
            {
                if (!ModelState.IsValid) return Json(new { success = false, message = GetModelError() });
                var now = GetClientDateTime(DateTime.UtcNow);
                // A CircularsDecisionTypeCode value means an edit with that code; otherwise the
                // type is added.
                var response = model.CircularsDecisionTypeCode.HasValue ? await _apiWorkFlowService.EditCircularsDecisionType(model, model.CircularsDecisionTypeCode) : await _apiWorkFlowService.AddCircularsDecisionType(model);                
                if (response.IsSucceded) return Json(new { success = true, message = ValidationMessageRes.SaveSuccess});
                // API failures here are resolved against CommonRes resources, while Delete uses
                // ValidationMessageRes.
                return ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);

            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Circulars Decision Type  Error", false);
            }
            return Json(new
            {
                success = false,
                message = ValidationMessageRes.GeneralError
            });
        }

        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)CommonPrivileges.DeleteCircularsDecisionType })]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _apiWorkFlowService.RemoveCircularsDecisionType(id);
                if (response.IsSucceded) return Json(new { success = true, message = ValidationMessageRes.DeleteSuccess });
                return ResponseFailedMessage<ValidationMessageRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete Circulars Decision Type   Error", false);
            }
            return Json(new
            {
                success = false,
                message = ValidationMessageRes.GeneralError
            });
        }

        /// <summary>
        /// OutputCache keeps the rendered JSON for 60 seconds, so a type that was just added or
        /// deleted may not show in this list until the cache expires. Response is returned as is,
        /// even when it is null.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetCircularsDecisionTypes()
        {
            var response = await _apiWorkFlowService.GetCircularsDecisionTypeList();
            var result = response.Response;
            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
    
}
