/*
 * Handles restaurant records in the Personal area by passing each request to IApiPersonalService
 * and returning its answer as a view, partial view or JSON. Index renders the page, and
 * Restaurant_Read fills the paged grid. The GET Save returns a blank or stored record for the
 * editor, the POST Save adds or edits, Delete removes by id, and GetRestaurants returns the list
 * with a 60 second output cache. Only the injected service is shared between the actions, and
 * every privilege check comes before the service call.
 */
using BLL.Base;
using ERPWeb.Areas.Personal.IServices;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Kendo.Mvc.UI.Extensions;
using System;
using Models.Base;
using SSTArchitectureBase.Paging;
using Models.Base.Resources;
using Models.BasicData.Resources;
using Models.Personal;
using Models.Personal.Resources;
using Models.Recruitment;
using System.Web.Mvc;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace ERPWeb.Areas.Personal.Controllers
{
    public class RestaurantController : BaseController
    {
        /// <summary>
        /// Injected API client; the controller holds no other state.
        /// </summary>
        private readonly IApiPersonalService _apiPersonlaService;

        public RestaurantController(IApiPersonalService apiPersonlaService)
        {
            _apiPersonlaService = apiPersonlaService;
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // Read permission is checked with the inherited CheckAuthorization.
            if (!CheckAuthorization((int)PersonalPrivileges.RestaurantReadPrivilegeCode)) return View(UnAuthorized);
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Restaurant_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel searchModel)
        {
            // The grid's Kendo request becomes the search model's paging request before the
            // service is called.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiPersonlaService.Restaurant_Read(searchModel);
            // Substitutes an empty page for a null payload so the grid still receives a result.
            var result = response.Response ?? new PagingResult<RestaurantModel>();
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // The privilege depends on the mode: a present id means edit, an absent id means add.
            var privilegeCode = id.HasValue ? PersonalPrivileges.RestaurantEditPrivilegeCode : PersonalPrivileges.RestaurantAddPrivilegeCode;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode)) return View(UnAuthorized);
            // A new restaurant starts from a blank model and needs no service call.
            if (!id.HasValue) return PartialView(new RestaurantModel());

            var response = await _apiPersonlaService.GetRestaurant(id);
            // If loading fails, the service's message and status code are returned instead of the
            // form.
            return !response.IsSucceded ? ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode) : PartialView(response.Response);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(RestaurantModel model)
        {
            // Posting requires the save privilege, checked independently of the add or edit
            // privilege.
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.RestaurantSavePrivilegeCode)) return View(UnAuthorized);
            try
            {
                // Invalid input returns the model errors as JSON with valid set to false.
                if (!ModelState.IsValid) return Json(new { valid = false, messages = GetModelError() });

                var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                // A null RestaurantCode means a new record and calls AddRestaurant; otherwise
                // EditRestaurant receives the model and that code.
                var response = model.RestaurantCode != null ? await _apiPersonlaService.EditRestaurant(model, model.RestaurantCode) : await _apiPersonlaService.AddRestaurant(model);

                // The "priorityExist" failure is shown as a CommonRes validation message instead
                // of going through ResponseFailedMessage.
                if (!response.IsSucceded && response.Message == "priorityExist")
                {
                    return Json(new
                    {
                        valid = false,
                        messages = ResourceMessage<CommonRes>(response.Message)
                    }, JsonRequestBehavior.AllowGet);
                }

                // On success the save message is returned with valid set to true.
                return response.IsSucceded ? Json(new { valid = true, messages = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                // A thrown exception is logged, and the general error below is returned.
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Save Restaurant  Error", false);
            }
            return Json(new { valid = false, messages = ValidationMessageRes.GeneralError });
        }

        [HttpPost]//Delete 
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.RestaurantDeletePrivilegeCode)) return View(UnAuthorized);
            try
            {
                var response = await _apiPersonlaService.RemoveRestaurant(id);
                // The delete failure message is looked up through OrganizationCategoryRes.
                return response.IsSucceded ? Json(new { valid = true, messages = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Delete Restaurant   Error", false);
            }
            return Json(new { valid = false, messages = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Cached for 60 seconds, so the returned list may lag behind recent saves or deletes.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetRestaurants()
        {
            var response = await _apiPersonlaService.GetRestaurantList();
            // Returned as received, even when the payload is null.
            IList<RestaurantModel> result = response.Response;
            return Json(result, JsonRequestBehavior.AllowGet);
        }

    }
}
