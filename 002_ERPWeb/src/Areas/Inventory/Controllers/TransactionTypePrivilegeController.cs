/*
 * Edits which transaction types a user holds privileges for. The index page lists security groups,
 * the grid reads one user's privilege rows from the inventory API, and Save posts the edited rows
 * back for that user. Unlike the paged grids elsewhere, the full list is fetched, and Kendo's
 * ToDataSourceResult applies the grid request in memory. API failures return a result built with
 * the inventory resource type, and exceptions during Save are logged and answered with a general
 * error.
 */
using ERPWeb.Areas.Inventory.IServices;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.ERP.INV;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.Inventory.Controllers
{
    using Models = global::Models;
    public class TransactionTypePrivilegeController : ERPWeb.Controllers.BaseController
    {
        private readonly IApiInventoryService _apiInventoryService;
        public TransactionTypePrivilegeController(IApiInventoryService apiInventoryService)
        {
            _apiInventoryService = apiInventoryService;
        }

        #region Actions   

        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14178 })]
        public async Task<ActionResult> Index()
        {

            // Groups are read synchronously through the repository, scoped by the current user's
            // code, rather than through the API service.
            var groupRepository = new BLL.Common.SecurityGroupRepository(ConnectionString, CurrentLanguage);
            ViewBag.Groups = groupRepository.GetAll(CurrentUser.UserCode);
            return View();
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14178 })]
        public async Task<ActionResult> TransactionTypePrivilege_Read([DataSourceRequest] DataSourceRequest request, int? userId)
        {
            // A missing userId becomes 0 through GetValueOrDefault before the call.
            var response = await _apiInventoryService.TransactionTypePrivilege(userId.GetValueOrDefault());


            if (!response.IsSucceded)
                return ResponseFailedMessage<Models.ERP.Resources.INV.InventoryCommonRes>(response.Message, response.StatusCode);

            // ToDataSourceResult pages, sorts and filters the returned list here, on the web side.
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The JsonFilter attribute names the list parameter and its type, so the edited rows
        /// arrive as posted JSON. A missing userCode is sent to the API as 0.
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14179 })]
        [AcceptVerbs(HttpVerbs.Post)]
        [JsonFilter(Param = "transactionTypePrivilegeList", JsonDataType = typeof(List<TransactionTypeUserPrivilegeModel>))]
        public async Task<ActionResult> Save(List<TransactionTypeUserPrivilegeModel> transactionTypePrivilegeList, int? userCode)
        {
            try
            {
                var response = await _apiInventoryService.SaveTransactionTypePrivilege(transactionTypePrivilegeList, userCode.GetValueOrDefault());

                if (response.IsSucceded)
                    return Json(new { success = true, responseText = Models.Base.Resources.ValidationMessageRes.SaveSuccess }, JsonRequestBehavior.AllowGet);

                return ResponseFailedMessage<Models.ERP.Resources.INV.InventoryCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // Logged under its own category, and then answered with the general error below.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save transaction Type Privilege Error");
            }
            return Json(new { success = false, responseText = Models.Base.Resources.ValidationMessageRes.GeneralError }, JsonRequestBehavior.AllowGet);
        }


        #endregion
    }
}
