/*
 * Manages item categories through a remote inventory API, with every action forwarding to
 * IApiInventoryService and checking IsSucceded on the reply. Grid reads turn the Kendo request
 * into a paging request, then turn the paged reply back into a Kendo result. The GET Save loads or
 * blanks the form, and the POST Save chooses edit or add by whether ItemCategoryCode is set.
 * Failed API replies go through ResponseFailedMessage with InventoryCommonRes. Thrown exceptions
 * are logged and answered with a general error tuple.
 */
using System;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using BLL.Logging;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using Models.Base;
using BLL.Base;
using Models.Base.Resources;
using Models.ERP.INV;
using Models.ERP.Resources.INV;
using SST.Integration.Dto;
using ERPWeb.Areas.Inventory.IServices;
using ERPWeb.Controllers;
using SSTArchitectureBase.Paging;

namespace ERPWeb.Areas.Inventory.Controllers
{
    /// <summary>
    /// Access to each action is gated by the privilege ids in its SSTPermissionAction attribute;
    /// the method bodies make no checks of their own.
    /// </summary>
    public class ItemCategoryController : BaseController
    {
        #region --Initialization--
        
        private readonly IApiInventoryService _apiInventoryService;

        public ItemCategoryController(IApiInventoryService apiInventoryService)
        {
            _apiInventoryService = apiInventoryService;
        }

        #endregion

        #region --Index--

        /// <summary>
        /// Main View
        /// </summary>
        /// <returns></returns>
        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14013 })]
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Gets grid data
        /// </summary>
        /// <param name="request">Grid Request</param>
        /// <param name="search">Search model</param>
        /// <returns></returns>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14013 })]
        public async Task<ActionResult> ItemCategory_Read([DataSourceRequest]DataSourceRequest request, QuickSearchModel search)
        {
            // Paging, sorting and filtering from the grid are copied into the search model, so the
            // API applies them rather than an in-memory ToDataSourceResult.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiInventoryService.GetItemCategory_Read(search);
            // A failed reply returns at once with its message and status code, so the conversion
            // below only ever sees a successful response.
            if (!response.IsSucceded)
                return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);

            var dataSource = ConvertPagingResultToDataSourceResult<ItemCategoryModel>(response.Response);

            return Json(dataSource, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region --Save--

        /// <summary>
        /// Save View
        /// </summary>
        /// <param name="id">ItemCategoryCode</param>
        /// <returns></returns>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14014, 14015 })]
        public async Task<ActionResult> Save(int? id)
        {
            ItemCategoryModel model;
            // A null id opens an empty form for a new category. Otherwise the stored category is
            // fetched, and an API failure ends the action early.
            if (id != null)
            {
                var response = await _apiInventoryService.GetItemCategory(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
            {
                model = new ItemCategoryModel();
            }

            // Ajax callers get only the partial markup, while a normal navigation gets the full
            // view.
            return Request.IsAjaxRequest() ? PartialView(model) : View(model);
        }

        /// <summary>
        /// Save
        /// </summary>
        /// <param name="model">View content</param>
        /// <returns></returns>
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14014, 14015, 14017 })]
        public async Task<ActionResult> Save(ItemCategoryModel model)
        {
            // Validation failures return false with the model error text before any API call is
            // made.
            if (!ModelState.IsValid)
            {
                return Json(new Tuple<bool, string>(false, GetModelError()));
            }

            try
            {
                // A null ItemCategoryCode means the category is not stored yet, so it is added. A
                // set code means an edit of the category with that code.
                if (model.ItemCategoryCode != null)
                {
                    var response = await _apiInventoryService.EditItemCategory(model, model.ItemCategoryCode);

                    return response.IsSucceded
                    ? Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccess))
                    : ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiInventoryService.AddItemCategory(model);

                    return response.IsSucceded
                    ? Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccess))
                    : ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                // Only thrown exceptions reach here; an API reply that reports failure has already
                // been returned above.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Web, "Save Item Category Error");
            }

            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
        }

        #endregion

        #region --Delete--

        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="id">ItemCategoryCode</param>
        /// <returns></returns>
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14016 })]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Whether the removal succeeds is decided by the API; this action only turns its
                // reply into a JSON tuple or a failure message.
                var response = await _apiInventoryService.RemoveItemCategory(id);

                return response.IsSucceded ?
                    Json(new Tuple<bool, string>(true, ValidationMessageRes.DeleteSuccess))
                    : ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Web, "Delete ItemCategory Error");
            }

            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
        }
        #endregion

        #region --Other--

        /// <summary>
        /// All item categories
        /// </summary>
        /// <returns></returns>
        public async Task<ActionResult> GetItemCategory()
        {
            // Returns the full category list as plain JSON, without Kendo paging.
            var response = await _apiInventoryService.GetItemCategory();
            if (!response.IsSucceded)
                return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        #endregion

    }
}
