/*
 * Backs the screen that compares supplier quotations gathered under one consolidated purchase
 * request. It sends the quotation lines to a Kendo grid, lists the comparison layouts, and returns
 * the partial view for the chosen layout. It also saves the selected lines. Every call goes
 * through the injected IApiServicePUR. A successful save is followed by a second call that marks
 * the consolidated request as having a purchase order.
 */
using ERPWeb.Areas.PUR.IServices;
using ERPWeb.Controllers;
using Models.Base;
using Models.Base.Resources;
using Models.ERP.PUR;
using Models.ERP.Resources.PUR;
using System.Web.Mvc;
using System.Threading.Tasks;
using System.Collections.Generic;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using System;
using BLL.Base;

namespace ERPWeb.Areas.PUR.Controllers
{
	public class ComparePurchaseQuotationController : BaseController
	{
		#region private variable
		/// <summary>
		/// Injected service through which every action reaches the remote API; this controller
		/// keeps no other state.
		/// </summary>
		private readonly IApiServicePUR _apiServicePUR;
		#endregion

		#region constructor
		public ComparePurchaseQuotationController(IApiServicePUR apiServicePUR)
		{
			_apiServicePUR = apiServicePUR;
		}
		#endregion

		#region Views
		/// <summary>
		/// Description : Compare Quotations between Multi Suppliers to Select The Best
		/// </summary>
		/// <returns></returns>
		[Audit]
		[SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)PurchasePrivileges.ComparePurchaseQuotationView })]
		public ActionResult Index()
		{
			return View();

		}
		#endregion



		/// <summary>
		/// ComparePurchaseQuotation_Read
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		[SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)PurchasePrivileges.ComparePurchaseQuotationView })]
		public async Task<ActionResult> ComparePurchaseQuotation_Read([DataSourceRequest] DataSourceRequest request, int? id)
		{
			// With no id the grid still gets a valid, empty DataSourceResult instead of an error,
			// so the page can load before a consolidated request is chosen.
			if (id != null)
			{
				var response = await _apiServicePUR.GetByConslidatedCodeForCompare(id);
				if (!response.IsSucceded)
				{
					// A failed API call is turned into an error response by the base controller's
					// helper, passing through the API's own message and status code.
					return ResponseFailedMessage<PurchaseRes>(response.Message, response.StatusCode);
				}

				// Paging, sorting and filtering from the Kendo request are applied in memory to
				// the full list the API returned.
				return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);

			}
			else
			{
				// An empty list of the same row type keeps the grid's schema consistent with the
				// id branch.
				var listOfComparePurchasesQuotationDetailModel = new List<ComparePurchasesQuotationDetailModel>();
				return Json(listOfComparePurchasesQuotationDetailModel.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
			}



		}


		/// <summary>
		/// SaveFromCompare
		/// </summary>
		/// <param name="model"></param>
		/// <returns></returns>
		public async Task<ActionResult> SaveFromCompare(ComparePurchasesQuotationModel model)
		{
			try
			{
				// The save runs first; the request is flagged only if this call reports success.
				var response = await _apiServicePUR.SaveFromCompare(model);
				if (response.IsSucceded)
				{
					// The flag call's result is not examined, so a failure here still reports the
					// save as successful.
					await _apiServicePUR.UpdateHasPurchasesOrder(model.ConslidatedPurchasesRequestCode, true);
				}

				return response.IsSucceded ? Json(new { Success = true, Message = ValidationMessageRes.SaveSuccess }) : Json(new { Success = false, Message = response.Message });
			}
			catch (Exception ex)
			{
				// Exceptions from either call are logged and not rethrown, and control falls
				// through to the general error reply below.
				LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Purchases Order Signature Error", false);

			}
			// Reached only after an exception, since both outcomes of the try block return
			// earlier.
			return Json(new { Success = false, Message = ValidationMessageRes.GeneralError });

		}

		/// <summary>
		/// GetPurchasesQuotationCompareTypes
		/// </summary>
		/// <returns></returns>
		public async Task<ActionResult> GetPurchasesQuotationCompareTypes()
		{
			var response = await _apiServicePUR.GetPurchasesQuotationCompareTypes();
			if (!response.IsSucceded)
			{
				return ResponseFailedMessage<PurchaseRes>(response.Message, response.StatusCode);
			}

			return Json(response.Response, JsonRequestBehavior.AllowGet);
		}


		/// <summary>
		/// LoadComparePurchaseQuotationView
		/// </summary>
		/// <param name="purchasesQuotationCompareTypeCode"></param>
		/// <returns></returns>
		[HttpPost]
		public ActionResult LoadComparePurchaseQuotationView(int purchasesQuotationCompareTypeCode)
		{
			// The posted int is cast straight to the enum, so any value without a matching member,
			// such as a code the API adds later, goes to the default branch.
			switch ((PurchasesQuotationCompareTypes)purchasesQuotationCompareTypeCode)
			{
				case PurchasesQuotationCompareTypes.GroupedByItem:
					return PartialView("~/Areas/PUR/Views/ComparePurchaseQuotation/_GroupByItem.cshtml");
				case PurchasesQuotationCompareTypes.GroupedBySupplier:
					return PartialView("~/Areas/PUR/Views/ComparePurchaseQuotation/_GroupBySupplier.cshtml");
				default:
					// Unmatched codes render the "_n" view with a model of 0 rather than raising
					// an error.
					return PartialView("_n", 0);
			}
		}

	}
}
