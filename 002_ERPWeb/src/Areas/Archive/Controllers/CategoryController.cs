/*
 * Manages archive categories by forwarding every grid, form, save, delete and list request to
 * IApiArchiveCompanyService, an asynchronous API client whose responses carry IsSucceded, Message,
 * StatusCode and a Response payload. Access is enforced by SSTPermissionAction attributes rather
 * than by checks inside the actions. Read endpoints substitute an empty result when Response is
 * null. Form loads and writes turn an unsuccessful response into ResponseFailedMessage with the
 * API's message and status code. Thrown exceptions are logged and answered with a generic error
 * JSON.
 */
using BLL.Base;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.Archive;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using System.Web.UI;
using System.Threading.Tasks;
using SST.Integration;
namespace ERPWeb.Areas.Archive.Controllers
{
    public class CategoryController : BaseController
    {
        private readonly IApiArchiveCompanyService _apiService;

        public CategoryController(IApiArchiveCompanyService apiPMSService)
        {
            _apiService = apiPMSService;
        }
        #region Index
        /// <summary>
        /// The privilege gate is declared on the action, and the body itself does no authorization.
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)ArchivePrivileges.CategoriesView })]
        public ActionResult Index()
        {
            return View();
        }
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)ArchivePrivileges.CategoriesView })]
        public async Task<ActionResult> Category_Read([DataSourceRequest] DataSourceRequest request, ArchiveCompanyCommonSearchModel search)
        {
            // Kendo paging and sorting are copied onto the search model before the API call.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiService.GetCategorys_Read(search);

            // A null payload becomes an empty PagingResult, so the grid receives an empty page
            // rather than null.
            var result = response.Response ?? new SSTArchitectureBase.Paging.PagingResult<CategoryGridModel>();

            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);

        }
        #endregion

        #region Save
        /// <summary>
        /// Either the add or the edit privilege is listed, since this one action serves both forms.
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)ArchivePrivileges.CategoriesAdd, (int)ArchivePrivileges.CategoriesEdit })]
        public async Task<ActionResult> Save(int? id)
        {
            var model = new CategoryModel();
            // Edit: loads the category and returns the API failure directly if the lookup does not
            // succeed.
            if (id != null)
            {
                var response = await _apiService.GetCategory(id);
                if (!response.IsSucceded)
                {
                    return ResponseFailedMessage(response.Message, response.StatusCode);
                }
                model = response.Response;
            }
            else
            {
                // Add: pre-fills SerialNo with the next serial number from the API.
                var responseSerialNo = await _apiService.GetNextSerialCategory();
                model.SerialNo = responseSerialNo.Response;

            }

            // Cities are loaded only after the model is settled, so an edited category gets its
            // own country's cities; a null payload becomes an empty list for the view.
            var responseCities = await _apiService.GetCityList(model.CountryCode);
            ViewBag.Cities = responseCities.Response ?? new List<CityModel>();

            if (Request.IsAjaxRequest())
            {

                return PartialView(model);
            }
            return View(model);

        }
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)ArchivePrivileges.CategoriesSave, (int)ArchivePrivileges.CategoriesEdit })]
        public async Task<ActionResult> Save(CategoryModel model)
        {

            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() });


            try
            {
                // A non-null CategoryCode marks an existing category to edit, and null means add.
                if (model.CategoryCode != null)
                {
                    var response = await _apiService.EditCategory(model);
                    return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiService.AddCategory(model);
                    return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage(response.Message, response.StatusCode);
                }



            }
            catch (Exception ex)
            {
                // After logging, control falls through to the generic error JSON.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.General, "Save Category Error");
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });


        }

        #endregion
        #region Delete
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)ArchivePrivileges.CategoriesDelete })]
        public async Task<ActionResult> Delete(int id)
        {

            try
            {
                // The API's failure message and status code are passed back through
                // ResponseFailedMessage.
                var response = await _apiService.RemoveCategory(id);
                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage(response.Message, response.StatusCode);

            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.General, "Delete  Category Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });

        }
        #endregion

        #region HelperMethods
        /// <summary>
        /// The response is cached for 60 seconds, so added or edited categories may not appear in
        /// this list until the cache expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetCategoryList()
        {
            var response = await _apiService.GetCategoryList();
            var result = response.Response ?? new List<CategoryListModel>();
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Uses the same 60-second caching, returning categories with their country and city data
        /// as the API supplies them, or an empty list when the payload is null.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetCategoryWithContryAndCityList()
        {
            var response = await _apiService.GetCategoryWithContryAndCityList();
            var result = response.Response ?? new List<CategoryCustomListModel>();
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        #endregion






    }
}
