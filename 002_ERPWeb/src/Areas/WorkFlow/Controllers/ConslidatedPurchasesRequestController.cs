/*
 * Serves the workflow pages for consolidated purchase requests. It lists the current user's
 * requests in a paged grid, builds the create/edit form, saves, deletes and cancels through the
 * workflow API, and shows signatures, details and lookup lists of purchase requests. Between calls
 * it keeps the item lines of the open form in TempData. Save(int?), Details and
 * GetSummaryDetailsOfPurchasesRequests fill those lines through
 * FillConslidatedPurchasesRequestItemList, and GridConslidatedPurchasesRequestDetail_Read returns
 * them to the detail grid. The grid read therefore has to come after one of those calls, or it
 * returns an empty list.
 */
using ERPWeb.Areas.Inventory.IServices;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using SST.Integration.Dto;
using BLL.WorkFlow;
using Models.WorkFlow;
using Models.Base;
using Models.Base.Resources;
using Models.Personal;
using Models.WorkFlow.ApiDto;
using System;
using SSTArchitectureBase.Classes;
using Models.ERP.INV;
using ERPWeb.Helper;
using Models.ERP.Resources.INV;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class ConslidatedPurchasesRequestController : WorkFlowBaseController
    {
        #region Variables
        /// <summary>
        /// The request type this controller handles. The int copy is used for the search filter,
        /// the API header data, the employee track lookup and hub notifications.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.ConslidatedPurchasesRequest;
        private const int RequestTypeInt = (int)RequestTypeEnum;
        private readonly IApiWorkFlowService _apiWFService;
        private readonly IApiInventoryService _apiInventoryService;
        #endregion
        #region Properties

        /// <summary>
        /// Detail lines of the open form, keyed by item card code. Peek reads the entry without
        /// marking it for removal, so it survives many grid reads. A missing or null entry yields a
        /// fresh empty dictionary, and changes to that dictionary are kept only if they are
        /// assigned back through the setter.
        /// </summary>
        private Dictionary<int, PurchasesRequestDetailsModel> PurchasesRequestsDetailsList
        {
            get => (Dictionary<int, PurchasesRequestDetailsModel>)TempData.Peek("PurchasesRequestsDetailsList") ?? new Dictionary<int, PurchasesRequestDetailsModel>();
            set
            {
                TempData["PurchasesRequestsDetailsList"] = value;
            }
        }
        /// <summary>
        /// Codes of the purchase requests last chosen for consolidation, written by
        /// GetSummaryDetailsOfPurchasesRequests. A null list is stored as null and read back as an
        /// empty list.
        /// </summary>
        private List<int> PurchasesRequestsCodes
        {
            get => (List<int>)TempData.Peek("PurchasesRequestsCodes") ?? new List<int>();
            set
            {
                TempData["PurchasesRequestsCodes"] = value;
            }
        }
        #endregion

        #region Constructors
        public ConslidatedPurchasesRequestController(IApiWorkFlowService apiWFService, IApiInventoryService apiInventoryService)
        {
            _apiWFService = apiWFService;
            _apiInventoryService = apiInventoryService;
            // Builds the integration header from the request type when the controller is
            // constructed, so it is in place before any action calls the workflow service.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
            // Runs on every construction, so each request to this controller marks the workflow
            // main menu as current in the session.
            System.Web.HttpContext.Current.Session["CurrentMenuCode"] = ((int)Menu.MainMenu.WorkFlow).ToString();
        }

        #endregion
        #region Actions

        #region Index
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // Users without the consolidated purchases menu right get the unauthorized view
            // instead of the page.
            if (!CommonHelper.CheckAuthorization((int)Menu.WorkFlow.ConslidatedPurchases))
                return View(UnAuthorized);
            return View();
        }

        public async Task<ActionResult> ConslidatedPurchasesRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // User and request type are overwritten on the server, so values sent by the client
            // for these fields never reach the search.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            WebApiResponse<SSTArchitectureBase.Paging.PagingResult<ConslidatedPurchasesRequestOutPutGridModel>> response = await _apiWFService.GetSearchConslidatedPurchasesRequest(searchModel);
            SSTArchitectureBase.Paging.PagingResult<ConslidatedPurchasesRequestOutPutGridModel> result = response.Response;
            // A null paging result is replaced by an empty one, so the grid receives an empty page
            // rather than null.
            if (result == null)
            {
                result = new SSTArchitectureBase.Paging.PagingResult<ConslidatedPurchasesRequestOutPutGridModel>();
            }
            return Json(this.ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }
        #endregion
        #region Save
        /// <summary>
        /// Builds the create/edit form. The stored item lines are cleared first so lines from an
        /// earlier form cannot show up in this one.
        /// </summary>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            //reset list of items
            PurchasesRequestsDetailsList = null;

            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            ApiMasterRequestsModel model;
            if (id != null)
            {
                WebApiResponse<ApiMasterRequestsModel> response = await _apiWFService.GetConslidatedPurchasesRequest(id.GetValueOrDefault());
                model = response.Response;
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime, clientDateTime.ConvertDateToHijri(), CurrentLanguage);
                // Stored detail rows are reduced to item, unit and quantity so they can go through
                // the same unit normalization as freshly summarized purchase requests.
                var convertedToPurDetails = model.ConslidatedPurchasesRequest.ConslidatedPurchasesRequestDetailNavigations
                    .Select(x => new PurchasesRequestDetailsModel
                    {
                        ItemCardCode = x.ItemCardCode,
                        ItemUnitCode = x.ItemUnitCode,
                        Quantity = x.Quantity
                    })
                    .ToList();
                // Each item card is fetched once, even when several lines share it, and the cards
                // supply the unit factors and names used by the fill step.
                var itemCardCodesList = convertedToPurDetails
                .Select(x => x.ItemCardCode)
                .Distinct()
                .ToList();
                WebApiResponse<IList<ItemCardModel>> itemCardsResponse = await _apiInventoryService.GetItemCardsByCodesList(itemCardCodesList);
                List<ItemCardModel> itemCardsList = itemCardsResponse.Response.ToList();
                FillConslidatedPurchasesRequestItemList(convertedToPurDetails, itemCardsList);

                model.ModifiedBy = CurrentUser.UserCode;
                model.ModificationDate = clientDateTime;
                model.ModificationDateHijri = clientDateTime.ConvertDateToHijri();
                // Editing is locked when the request has any approval, has a nonzero MainType, or
                // was created by someone else. The POST Save repeats this check against the stored
                // request.
                if (model.HaveAnyApproval || model.MainType != 0 || model.CreatedBy != CurrentUser.UserCode)
                    model.CantEdit = true;
            }
            else
            {
                // A new request gets a factory-built master with the current user, employee and
                // both calendar dates, plus an empty consolidated body whose shipment date
                // defaults to now.
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode, clientDateTime, clientDateTime.ConvertDateToHijri());
                model.ConslidatedPurchasesRequest = new ConslidatedPurchasesRequestModel();
                model.ConslidatedPurchasesRequest.ShipmentDate = clientDateTime;
            }


            // The default workflow track is looked up only for users linked to an employee, and
            // only for the form's track name and code.
            if (CurrentUser.EmployeeCode.HasValue)
            {
                #region Get Default Employee track
                EmployeeTrackRepository _employeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
                EmployeeTrackModel employeeTrack = _employeeTrackRepository.GetEmployeeTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), RequestTypeInt);

                model.TrackName = employeeTrack.TrackName;
                model.TrackCode = employeeTrack.TrackId.GetValueOrDefault();
                #endregion
            }

            return PartialView(model);
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {

            // The stored request is read again, and the save is refused if it is missing,
            // approved, has a nonzero MainType or belongs to another creator. The flag from the
            // form is therefore not the only guard.
            if (model.MasterRequestCode.HasValue)
            {
                WebApiResponse<ApiMasterRequestsModel> storedResponse = await _apiWFService.GetConslidatedPurchasesRequest(model.MasterRequestCode.Value);
                ApiMasterRequestsModel storedModel = storedResponse?.Response;
                if (storedModel == null || storedModel.HaveAnyApproval || storedModel.MainType != 0 || storedModel.CreatedBy != CurrentUser.UserCode)
                    return Json(new Tuple<bool, string>(false, Models.WorkFlow.Resources.WFCommonRes.MsgCantEditRequestHaveAction));
            }

            string message = string.Empty;
            List<EmployeeModel> toMailingList = new List<EmployeeModel>();

            var isAdd = model.MasterRequestCode == null;
            model.RequestTypeCode = RequestTypeInt;
            // On edit, every detail row is stamped with the master code so the rows stay linked to
            // the request being updated. On add, no code exists yet.
            if (!isAdd)
                model.ConslidatedPurchasesRequest.ConslidatedPurchasesRequestDetailNavigations.ForEach(p => p.ConslidatedPurchasesRequestCode = model.MasterRequestCode.Value);

            WebApiResponse<MasterRequestPostResponseModel> response;
            if (model.MasterRequestCode != null)
            {
                response = await _apiWFService.EditConslidatedPurchasesRequest(model, model.MasterRequestCode);
            }
            else
            {
                response = await _apiWFService.AddConslidatedPurchasesRequest(model);
            }
            // A failed API call returns the API's own message with false. Otherwise the fixed
            // save-success resource text is returned.
            if (!response.IsSucceded)
            {
                return Json(new Tuple<bool, string>(false, response.Message));
            }
            message = ValidationMessageRes.SaveSuccessWithSendingEmail;

            return Json(new Tuple<bool, string>(response.IsSucceded,message));
        }

        /// <summary>
        /// Called when the user picks purchase requests to consolidate. A null selection clears the
        /// stored lines. Otherwise their summarized lines are fetched, normalized and stored. It
        /// always answers true, and the detail grid then reads the result.
        /// </summary>
        public async Task<ActionResult> GetSummaryDetailsOfPurchasesRequests(List<int> purchasesRequestCodes)
        {
            PurchasesRequestsCodes = purchasesRequestCodes;
            if (purchasesRequestCodes == null)
            {
                PurchasesRequestsDetailsList = null;
            }
            else
            {
                WebApiResponse<IList<PurchasesRequestDetailsModel>> purchasesRequestsDetailsResponse = await _apiWFService.GetSummaryDetailsOfPurchasesRequests(purchasesRequestCodes);
                List<PurchasesRequestDetailsModel> purchasesRequestsDetailsList = purchasesRequestsDetailsResponse.Response.ToList();
                var itemCardCodesList = purchasesRequestsDetailsList
                .Select(x => x.ItemCardCode)
                .Distinct()
                .ToList();
                WebApiResponse<IList<ItemCardModel>> itemCardsResponse = await _apiInventoryService.GetItemCardsByCodesList(itemCardCodesList);
                List<ItemCardModel> itemCardsList = itemCardsResponse.Response.ToList();
                FillConslidatedPurchasesRequestItemList(purchasesRequestsDetailsList, itemCardsList);
            }
            return Json(true, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Rewrites each line into the item's default unit and stores the result as the form's
        /// lines. Example: a line of 2 in a unit with factor 12 becomes 2 × 12 = 24 in the default
        /// unit, with the default unit's code and name. Item and unit names come in Arabic when
        /// ViewBag.IsRTL is true. Lines whose item card is not in the list keep their unit and
        /// quantity.
        /// </summary>
        private void FillConslidatedPurchasesRequestItemList(List<PurchasesRequestDetailsModel> purchasesRequestsDetailsList, List<ItemCardModel> itemCardsList)
        {
            // Cleared first, so the stored set is replaced by this call's lines rather than merged
            // with them.
            PurchasesRequestsDetailsList = null;
            foreach (ItemCardModel item in itemCardsList)
            {
                var defaultItemCardUnit = item.ItemCardUnit.FirstOrDefault(p => p.IsDefault == true);
                purchasesRequestsDetailsList.Where(p => p.ItemCardCode == item.ItemCardCode).ToList().ForEach(purchasesRequestsDetail =>
                {
                    // The factor is taken from the line's current unit before the unit code is
                    // switched on the next line. Swapping the two steps would multiply by the
                    // default unit's factor.
                    purchasesRequestsDetail.Quantity *= (decimal)item.ItemCardUnit.FirstOrDefault(p => p.ItemUnitCode == purchasesRequestsDetail.ItemUnitCode).Factor;
                    purchasesRequestsDetail.ItemUnitCode = defaultItemCardUnit.ItemUnitCode;
                    purchasesRequestsDetail.ItemCardCode = item.ItemCardCode.GetValueOrDefault();
                    purchasesRequestsDetail.ItemName = ViewBag.IsRTL ? item.Arabic_Name : item.Name;
                    purchasesRequestsDetail.UnitName = ViewBag.IsRTL ? item.ItemCardUnit.FirstOrDefault(x => x.IsDefault).ItemUnit.Arabic_Name :
                                                                            item.ItemCardUnit.FirstOrDefault(x => x.IsDefault).ItemUnit.Name;
                });
            }
            // Groups by item card code and keeps the first line of each group. The dictionary keys
            // are therefore unique, and a null code becomes key 0.
            purchasesRequestsDetailsList = purchasesRequestsDetailsList.GroupBy(p => p.ItemCardCode).Select(p => p.FirstOrDefault()).ToList();
            PurchasesRequestsDetailsList = purchasesRequestsDetailsList.ToDictionary(p => p.ItemCardCode.GetValueOrDefault(), p => p);
        }

        /// <summary>
        /// Returns the stored lines and lets Kendo apply paging, sorting and filtering in memory.
        /// Nothing stored yields an empty result.
        /// </summary>
        public ActionResult GridConslidatedPurchasesRequestDetail_Read([DataSourceRequest] DataSourceRequest request)
        {
            return Json(PurchasesRequestsDetailsList.Select(p => p.Value).ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        #endregion
        #region Delete
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            bool status;
            string message;

            try
            {
                // A response with IsSucceded false gives the delete-failed message. An exception
                // is logged and gives the general error message.
                WebApiResponse<bool> response = await _apiWFService.RemoveConslidatedPurchasesRequest(id);
                if (response.IsSucceded)
                {
                    status = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    status = false;
                    message = ValidationMessageRes.DeleteFailed;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Conslidated Purchases Request Error");
            }
            // The workflow hub is started for this request type only after a successful delete.
            if (status) StartWorkFlowHub((RequestType)RequestTypeInt);
            return Json(new Tuple<bool, string>(status, message));
        }
        #endregion
        #region Cancel
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            // Cancelling needs its own menu right, separate from the page right.
            if (!CheckAuthorization((int)Menu.WorkFlow.ConslidatedPurchasesRequestCancel))
                return View(UnAuthorized);
            bool status = false;
            string message = string.Empty;
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            try
            {
                List<EmployeeModel> toMailingList = new List<EmployeeModel>();

                WebApiResponse<ApiMasterRequestsModel> getrequestByIdresponse = await _apiWFService.GetConslidatedPurchasesRequestWithOutSigById(id);
                var model = getrequestByIdresponse.Response;
                ApiMasterRequestsModel ConslidatedPurchasesRequest = new ApiMasterRequestsModel();
                // The cancel request is a new model built by the factory from the id, the current
                // user and both calendar dates, and the API returns the employees to be notified.
                ConslidatedPurchasesRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, clientDateTime, clientDateTime.ConvertDateToHijri());

                  WebApiResponse<List<EmployeeModel>> cancelResponse = await _apiWFService.CancelRequest(ConslidatedPurchasesRequest);
                  toMailingList = cancelResponse.Response;

                  // When the API reports failure without throwing, status stays false and the
                  // message stays empty.
                  if (cancelResponse.IsSucceded)
                  {
                    message = Models.WorkFlow.Resources.WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                    status = true;
                  }

            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Cancel Conslidated Purchases Request Error");
            }
            // As with Delete, the hub is started only when the cancellation succeeded.
            if (status) StartWorkFlowHub((RequestType)RequestTypeInt);
            return Json(new Tuple<bool, string>(status, message));
        }
        #endregion
        #region Request Signatures Status
        /// <summary>
        /// Returns the signature list of the master request for the shared status partial view.
        /// </summary>
        public async Task<ActionResult> RequestSignaturesStatus(int id)
        {
            WebApiResponse<List<ApiMasterRequestsSignatureModel>> response = await _apiWFService.GetMasterRequestsSignatures(id);
            var requestSignatures = response.Response;
            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }

        #endregion

        #region Details
        public async Task<ActionResult> Details(int id)
        {
            WebApiResponse<ApiMasterRequestsModel> response = await _apiWFService.GetConslidatedPurchasesRequestDetails(id);
            var model = response.Response;

            // Same line conversion and normalization as the edit form, so the detail grid of this
            // view reads the freshly stored lines.
            var convertedToPurDetails = model.ConslidatedPurchasesRequest.ConslidatedPurchasesRequestDetailNavigations
                .Select(x => new PurchasesRequestDetailsModel
                {
                    ItemCardCode = x.ItemCardCode,
                    ItemUnitCode = x.ItemUnitCode,
                    Quantity = x.Quantity
                })
                .ToList();
            var itemCardCodesList = convertedToPurDetails
            .Select(x => x.ItemCardCode)
            .Distinct()
            .ToList();
            WebApiResponse<IList<ItemCardModel>> itemCardsResponse = await _apiInventoryService.GetItemCardsByCodesList(itemCardCodesList);
            List<ItemCardModel> itemCardsList = itemCardsResponse.Response.ToList();
            FillConslidatedPurchasesRequestItemList(convertedToPurDetails, itemCardsList);

            // For requests with a positive MainType, the scholarship request is lifted from the
            // parent navigation and the parent is then dropped from the model.
            if (model != null && model.MainType > 0)
            {
                model.ScholarshipRequest = model.ParentRequestNavigation.ScholarshipRequest;
                model.ParentRequestNavigation = null;
            }

            #region Get Default Employee track
            EmployeeTrackRepository _employeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
            // Unlike Save, the lookup runs even without an employee code, using 0 in that case.
            EmployeeTrackModel employeeTrack = _employeeTrackRepository.GetEmployeeTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), RequestTypeInt);

            model.TrackName = employeeTrack.TrackName;
            model.TrackCode = employeeTrack.TrackId.GetValueOrDefault();
            #endregion


            return PartialView(model);
        }
        #endregion

        #region Get Not Conslidated Puchases Requests
        public async Task<ActionResult> GetNotConslidatedPurchasesRequests(int? conslidatedPurchasesRequestCode)
        {
            WebApiResponse<IList<PurchasesRequestModel>> response = await _apiWFService.GetNotConslidatedPurchasesRequests(conslidatedPurchasesRequestCode);
            // A failed API call is turned into the inventory resource failure response with the
            // API's message and status code.
            if (!response.IsSucceded) return this.ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);

            var result = response.Response.ToList();
            // Each entry gets the master request number as its display text for the selection
            // list.
            result.ForEach(x => x.DisplayForList = x.MasterRequestCodeNavigation.MasterRequestNo.ToString());
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        #endregion
        #region Get Conslidated Puchases Requests
        /// <summary>
        /// A code of 0, including the default, is treated as no code, so the API receives null.
        /// </summary>
        public async Task<ActionResult> GetConslidatedPurchasesRequests(int? constConslidatedPurchasesRequestCode = 0)
        {
            if (constConslidatedPurchasesRequestCode == 0)
                constConslidatedPurchasesRequestCode = null;

            WebApiResponse<List<MasterRequestsModel>> response = await _apiWFService.GetConslidatedPurchasesRequests(constConslidatedPurchasesRequestCode);
            if (!response.IsSucceded) return this.ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
        #endregion
        #endregion
    }
}
