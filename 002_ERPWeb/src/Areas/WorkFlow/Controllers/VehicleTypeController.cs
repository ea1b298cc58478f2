/*
 * Serves vehicle type maintenance: a Kendo grid reads the list, a form adds or edits one entry,
 * and further endpoints delete an entry or return the plain list. Each action calls the injected
 * workflow service. For writes, it turns the service's IsSucceded flag into a JSON success flag
 * with a resource message. Add and edit are told apart by whether a key is present: an id on the
 * GET form, and VehicleTypeCode on the POST.
 */
using BLL.Base;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class VehicleTypeController : BaseController
    {
        private readonly IApiWorkFlowService _apiWFService;

        public VehicleTypeController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
        }

        /// <summary>
        /// Index searching view
        /// </summary>
        /// <returns>view of the search and result</returns>
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Read VehicleType List
        /// </summary>
        /// <param name="request"></param>
        /// <param name="search"></param>
        /// <returns></returns>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> VehicleType_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // The service result for the quick search is then paged, sorted and filtered in memory
            // by ToDataSourceResult, using the grid's request.
            var response = await _apiWFService.GetVehicleType_Read(search);
            var result = response.Response;
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// View model to handle add or edit request
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            VehicleTypeModel VehicleType;
            //if there is value then this will be that this is an editing request
            if (id != null)
            {
                var response = await _apiWFService.GetVehicleType(id.Value);
                VehicleType = response.Response;
            }
            else
            {
                // An empty model backs the form when adding.
                VehicleType = new VehicleTypeModel();
            }

            // An AJAX call gets the form as a partial view; otherwise the full page is rendered.
            if (Request.IsAjaxRequest())
            {
                return PartialView(VehicleType);
            }
            else
            {
                return View(VehicleType);
            }

        }
        /// <summary>
        /// Save model
        /// </summary>
        /// <param name="vehicleType">model to save its data</param>
        /// <returns>success or fail messages</returns>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(VehicleTypeModel vehicleType)
        {
            var success = false;

            // Validation errors are returned before any service call, with the messages gathered
            // by GetModelError.
            if (!ModelState.IsValid)
            {
                return Json(new { success = false, responseText = GetModelError() });
            }
            try
            {
                //if there is value then this will be that this is an editing request
                if (vehicleType.VehicleTypeCode != null)
                {
                    // Editing passes the code twice, inside the model and as the separate key
                    // argument.
                    var response = await _apiWFService.EditVehicleType(vehicleType, vehicleType.VehicleTypeCode);
                    success = response.IsSucceded;
                    
                }
                // else we create new VehicleType
                else
                {
                    var response = await _apiWFService.AddVehicleType(vehicleType);
                    success = response.IsSucceded;
                }
                // Any response with IsSucceded false gives the SaveFailed message; only an
                // exception reaches the GeneralError reply below.
                var status = success ? true : false;
                var message = success ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed;
                return Json(new { success = status, responseText = message });
            }
            catch (Exception ex)
            {
                // The exception is logged, and control falls through to the general-error reply
                // after the catch.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Vehicle Type Error");
            }
            return Json(new { success = false, responseText = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Delete VehicleType from database
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // The service's IsSucceded result is reported with delete-specific messages; an
                // exception is logged and answered with the general error.
                var response = await  _apiWFService.RemoveVehicleType(id);
                var status = response.IsSucceded? true : false;

                var message = status ? ValidationMessageRes.DeleteSuccess : ValidationMessageRes.DeleteFailed;
                return Json(new { success = status, responseText = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Vehicle Type Error");
            }
            return Json(new { success = false, responseText = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Returns the service's vehicle type list as JSON, allowed over GET, with no search or
        /// paging applied here.
        /// </summary>
        public async Task<JsonResult> GetVehicleTypes()
        {
            var response =await _apiWFService.GetVehicleType();
            var result = response.Response;
            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
