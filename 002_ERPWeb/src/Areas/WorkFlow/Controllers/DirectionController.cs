/*
 * Maintains the list of directions through IApiWorkFlowService, with a Kendo grid read, a create
 * or edit form, save, delete and a plain list for other pages. Posted actions answer JSON with
 * success and errors fields. Any exception is logged and turned into the general error message.
 */
using BLL.Base;
using Models.Base;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using Models.WorkFlow;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Models.Base.Resources;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class DirectionController : BaseController
    {
        private readonly IApiWorkFlowService _apiWFService;
        public DirectionController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
        }
        #region Index
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }
        #endregion

        #region Direction_Read
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Direction_Read([DataSourceRequest] DataSourceRequest request,
            QuickSearchModel search)
        {
            var resposne = await _apiWFService.GetDirection_Read(search);
            // The API returns the whole filtered list; Kendo's ToDataSourceResult then pages,
            // sorts and filters it in memory according to the grid request.
            return Json(resposne.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region Save
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            DirectionModel direction;
            // With an id, the stored direction is loaded for editing; otherwise an empty model is
            // shown for a new one. Ajax callers get the partial view.
            if (id.HasValue)
            {

                var response = await _apiWFService.GetDirection(id.Value);
                direction = response.Response;
            }
            else
            {
                direction = new DirectionModel();
            }
            if (Request.IsAjaxRequest())
                return PartialView(direction);

            return View(direction);
        }
        #endregion

        #region Save
        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(DirectionModel direction)
        {
            if (!ModelState.IsValid)
                return Json(new { success = false, errors = GetModelError() });

            var Status = false;
            var message = string.Empty;

            try
            {
                // A DirectionCode means edit and none means add. Only the IsSucceded flag is used,
                // and the API's message is not shown.
                if (direction.DirectionCode.HasValue)
                {

                    var response = await _apiWFService.EditDirection(direction, direction.DirectionCode);
                 Status = response.IsSucceded;
                }
                else
                {


                    var response = await _apiWFService.AddDirection(direction);
                     Status = response.IsSucceded;
                }

                if (Status)
                    message = ValidationMessageRes.SaveSuccess;
                else
                    message = ValidationMessageRes.SaveFailed;

                return Json(new { success = Status, errors = message });
            }
            catch (Exception ex)
            {
                // After logging, control falls through to the general error reply below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Direction Error");
            }

            return Json(new { success = false, errors = ValidationMessageRes.GeneralError });
        }
        #endregion

        #region Delete
        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {

                // A failed reply gives DeleteFailed; an exception gives the general error after
                // logging.
                var response = await _apiWFService.RemoveDirection(id);
                var status = response.IsSucceded;
                var message = ValidationMessageRes.DeleteSuccess;


                if (status)
                {
                  
                    status = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    status = false;
                    message = ValidationMessageRes.DeleteFailed;
                }

                return Json(new { success = status, errors = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Direction Error");
            }

            return Json(new { success = false, errors = ValidationMessageRes.GeneralError });
        }
        #endregion

        #region GetDirections
        public async Task<JsonResult> GetDirections()
        {
            // Returns every direction as JSON, with GET allowed.
            var response = await _apiWFService.GetDirection();
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        #endregion
    }
}
