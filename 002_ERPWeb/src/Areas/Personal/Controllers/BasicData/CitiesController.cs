/*
 * Serves the city screens of the Personal area, handing city reads and writes to an injected
 * IApiPersonalService and turning its response wrappers (IsSucceded, Response, Message,
 * StatusCode) into views or JSON. Index renders the page, Cities_Read feeds a Kendo grid, and the
 * GET Save builds the add or edit form that the POST Save submits back. The GET Save, the POST
 * Save and Delete each check a privilege through CommonHelper.CheckAuthorization before doing any
 * work. The level drop-down is the one piece read through a local LookupRepository using the
 * connection string and current language.
 */
using BLL.Common;
using ERPWeb.Areas.Personal.IServices;
using ERPWeb.Controllers;
using global::Models.Base;
using global::Models.Base.Resources;
using global::Models.Common;
using global::Models.Personal;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.Personal.Controllers.BasicData
{
    public class CitiesController : BaseController
    {
        /// <summary>
        /// Set once through the constructor and shared by every action.
        /// </summary>
        private readonly IApiPersonalService _apiPersonlaService;
        public CitiesController(IApiPersonalService apiPersonlaService)
        {
            _apiPersonlaService = apiPersonlaService;
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cities_Read([Kendo.Mvc.UI.DataSourceRequest] Kendo.Mvc.UI.DataSourceRequest request, QuickSearchModel searchModel)
        {
            // Replaces any PagingRequest that model binding put on searchModel with one converted
            // from the grid's request.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiPersonlaService.Cities_Read(searchModel);
            var result = response.Response;
            // A null payload becomes an empty paging result, so the conversion receives an object
            // and the grid gets an empty data set.
            result ??= new();
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // The presence of id picks the privilege: Save(5) checks cityEditRequest, while Save()
            // with no id checks cityAddRequest.
            PersonalPrivileges privilegeCode = id.HasValue ? PersonalPrivileges.cityEditRequest : PersonalPrivileges.cityAddRequest;
            if (!ERPWeb.Helper.CommonHelper.CheckAuthorization((int)privilegeCode)) return View(UnAuthorized);

            LookupRepository rep = new LookupRepository(ConnectionString, CurrentLanguage);
            // Levels are loaded before the add/edit branch, so both form variants find
            // ViewBag.levels.
            List<LevelModel> levels = rep.GetLevels(CurrentLanguage, DropDownTextKinds.A);
            ViewBag.levels = levels;

            if (!id.HasValue)
            {

                // A new city form is prefilled only with the next serial taken from the service's
                // Response.
                var Serial = await _apiPersonlaService.GetNextSerial();
                CitiesModel citiesModel = new();
                citiesModel.Serial = Serial.Response;
                return PartialView(citiesModel);
            }

            var response = await _apiPersonlaService.GetCities(id);
            // Failed lookups return a message resolved against the CommonRes resources, with the
            // service's status code.
            return !response.IsSucceded ?
                ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode)
                : PartialView(response.Response);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(CitiesModel model)
        {
            // Adding and editing both check the single citySaveRequest privilege here, whereas the
            // GET form uses separate add and edit privileges.
            if (!ERPWeb.Helper.CommonHelper.CheckAuthorization((int)PersonalPrivileges.citySaveRequest)) return View(UnAuthorized);

            try
            {
                // Invalid input is rejected as JSON before the service is called.
                if (!ModelState.IsValid) return Json(new { success = false, errorMessage = GetModelError() });


                WebApiResponse<CitiesModel> response;
                // A present CityCode marks an existing city, so it is edited and the code is
                // passed both inside the model and as the key; otherwise a new city is added.
                if (model.CityCode.HasValue)
                {
                    response = await _apiPersonlaService.EditCities(model, model.CityCode);
                }
                else
                {

                    response = await _apiPersonlaService.AddCities(model);
                }

                // The "priorityExist" failure is shown as its localized CommonRes text in JSON,
                // while any other failure goes through ResponseFailedMessage.
                if (!response.IsSucceded && response.Message == "priorityExist")
                {
                    return Json(new { success = false, errorMessage = ResourceMessage<CommonRes>(response.Message) }, JsonRequestBehavior.AllowGet);
                }
                return response.IsSucceded ?
                    Json(new { success = true, errorMessage = ValidationMessageRes.SaveSuccess })
                    : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);

            }
            catch (Exception ex)
            {
                // Exceptions are logged and fall through to the general-error JSON below.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Cities  Error", false);
            }
            return Json(new { success = false, errorMessage = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            if (!ERPWeb.Helper.CommonHelper.CheckAuthorization((int)PersonalPrivileges.cityDeleteRequest)) return View(UnAuthorized);

            try
            {

                var response = await _apiPersonlaService.RemoveCities(id);
                return response.IsSucceded ?
                      Json(new { success = true, errorMessage = ValidationMessageRes.DeleteSuccess })
                      : ResponseFailedMessage<global::Models.BasicData.Resources.OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Cities   Error", false);
            }
            return Json(new { success = false, errorMessage = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Output is cached for 60 seconds, so changes made through Save or Delete can take up to a
        /// minute to show in this list.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetCitiesList()
        {
            var response = await _apiPersonlaService.GetCitiesList();
            var result = response.Response;
            // Only the payload is serialized; the wrapper's Message and StatusCode are not passed
            // on.
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetListGroupBusDirection()
        {
            var response = await _apiPersonlaService.GetListGroupBusDirection();
            var result = response.Response;
            return Json(result, JsonRequestBehavior.AllowGet);
        }

    }
}
