/*
 * Manages supplier groups through the remote inventory API; every action forwards to
 * IApiInventoryService and checks IsSucceded on the reply. Grid reads convert the Kendo request
 * into a paging request and the paged reply back into a Kendo result. The POST Save stamps row
 * type 1 on every group and then chooses edit or add by whether SupplierGroupCode is set. The
 * lookup action reads back only groups of that same row type. API failures go through
 * ResponseFailedMessage with InventoryCommonRes, and thrown exceptions are logged and answered
 * with a general error tuple.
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
using Models.ERP.Common;
using Models.ERP.Resources.INV;
using SST.Integration.Dto;
using ERPWeb.Areas.Inventory.IServices;
using ERPWeb.Controllers;
using SSTArchitectureBase.Paging;

namespace ERPWeb.Areas.Inventory.Controllers
{
    /// <summary>
    /// Access to each action is gated by the privilege ids in its SSTPermissionAction attribute; no
    /// checks are made inside the method bodies.
    /// </summary>
    public class SupplierGroupController : BaseController
    {
        #region --Initialization--
        
        private readonly IApiInventoryService _apiInventoryService;

        public SupplierGroupController(IApiInventoryService apiInventoryService)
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
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14019 })]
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
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14019 })]
        public async Task<ActionResult> SupplierGroup_Read([DataSourceRequest]DataSourceRequest request, QuickSearchModel search)
        {
            // Paging, sorting and filtering from the grid move into the search model, so the API
            // does this work rather than an in-memory ToDataSourceResult.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiInventoryService.GetSupplierGroup_Read(search);
            // A failed reply returns at once, so the conversion below only sees successful
            // responses.
            if (!response.IsSucceded)
                return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);

            var dataSource = ConvertPagingResultToDataSourceResult<SupplierGroupModel>(response.Response);

            return Json(dataSource, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region --Save--

        /// <summary>
        /// Save View
        /// </summary>
        /// <param name="id">SupplierGroupCode</param>
        /// <returns></returns>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14020, 14021 })]
        public async Task<ActionResult> Save(int? id)
        {
            SupplierGroupModel model;
            // A null id opens an empty form for a new group. Otherwise the stored group is
            // fetched, and a failed fetch ends the action early.
            if (id != null)
            {
                var response = await _apiInventoryService.GetSupplierGroup(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
            {
                model = new SupplierGroupModel();
            }

            // Ajax callers get the partial markup only; a normal navigation gets the full view.
            return Request.IsAjaxRequest() ? PartialView(model) : View(model);
        }

        /// <summary>
        /// Save
        /// </summary>
        /// <param name="model">View content</param>
        /// <returns></returns>
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14020, 14021, 14023 })]
        public async Task<ActionResult> Save(SupplierGroupModel model)
        {
            // Validation failures return false with the model error text before the API is called.
            if (!ModelState.IsValid)
            {
                return Json(new Tuple<bool, string>(false, GetModelError()));
            }

            try
            {
                // Every group saved here gets row type 1, overwriting any value the client posted.
                // This is the same value GetSupplierGroupByRowType passes below, so groups saved
                // here match that filter.
                model.RowType = 1;
                // A null SupplierGroupCode means a new group, which is added; a set code edits the
                // group with that code.
                if (model.SupplierGroupCode != null)
                {
                    var response = await _apiInventoryService.EditSupplierGroup(model, model.SupplierGroupCode);

                    return response.IsSucceded
                    ? Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccess))
                    : ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiInventoryService.AddSupplierGroup(model);

                    return response.IsSucceded
                    ? Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccess))
                    : ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                // Only thrown exceptions reach here; API failures have already been returned
                // above.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Web, "Save Supplier Group Error");
            }

            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
        }

        #endregion

        #region --Delete--

        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="id">SupplierGroupCode</param>
        /// <returns></returns>
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14022 })]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // The API decides whether the group can be removed; this action only turns its
                // reply into a JSON tuple or a failure message.
                var response = await _apiInventoryService.RemoveSupplierGroup(id);

                return response.IsSucceded ?
                    Json(new Tuple<bool, string>(true, ValidationMessageRes.DeleteSuccess))
                    : ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Web, "Delete Supplier Group Error");
            }

            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
        }
        #endregion

        #region --Other--

        /// <summary>
        /// Supplier groups of row type 1
        /// </summary>
        /// <returns></returns>
        public async Task<ActionResult> GetSupplierGroupByRowType()
        {
            // Asks only for row type 1, the value Save stamps on every group, and returns the list
            // as plain JSON without paging.
            var response = await _apiInventoryService.GetSupplierGroupByRowType(1);
            if (!response.IsSucceded)
                return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        #endregion

    }
}
