/*
 * Serves the purchases-request screens of the workflow area: the search grid, the create and edit
 * form, details, signature status, cancel and delete, with all data going through
 * IApiWorkFlowService. The item lines being edited live between requests in a TempData dictionary
 * keyed by item card code. Save(int?) and Details clear that dictionary and fill it again from the
 * loaded request. AddPurchasesRequestDetails and RemovePurchasesRequestDetails change it, and
 * PurchasesRequestDetails_Read returns it to the Kendo grid, so a form has to be opened before its
 * lines are edited. A successful add, delete or cancel calls StartWorkFlowHub for this request
 * type; a successful edit does not.
 */
using BLL.Base;
using BLL.Common;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;
using System.Linq;
using Models.Personal;
using Models.ERP;
using Models.ERP.INV;
using Models.ERP.Resources.INV;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class PurchasesRequestController : WorkFlowBaseController
    {
        #region Fields
        private const RequestType RequestTypeEnum = RequestType.PurchasesRequest; //23 Purchases Request
        /// <summary>
        /// Integer form of the request type, used for the search model, the posted model, the
        /// header data and the employee track lookup.
        /// </summary>
        private const int RequestTypeInt = (int)RequestType.PurchasesRequest;

        private readonly IApiWorkFlowService _apiWFService;

        #endregion

        #region Properties
        /// <summary>
        /// Peek reads the value without marking it for removal, so the lines survive from one
        /// request to the next. When nothing is stored, the getter returns a new empty dictionary
        /// that is not saved. Changes to it are kept only if it is assigned back through the
        /// setter.
        /// </summary>
        private Dictionary<int, PurchasesRequestDetailsModel> PurchasesRequestsDetailsList
        {
            get { return TempData.Peek("PurchasesRequestsDetailsList") as Dictionary<int, PurchasesRequestDetailsModel> ?? new Dictionary<int, PurchasesRequestDetailsModel>(); }
            set { TempData["PurchasesRequestsDetailsList"] = value; }
        }
        #endregion

        #region Constructors
        public PurchasesRequestController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // Sets header data for this request type on the service's integration manager once per
            // controller instance, before any action makes an API call.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }
        #endregion

        #region Actions
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // When CheckAuthorization fails, the UnAuthorized view is rendered instead of the grid
            // page.
            return CommonHelper.CheckAuthorization(3410) ? View() : View(UnAuthorized);
        }

        #region PurchasesRequests
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> PurchasesRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // User and request type are overwritten on the server, so any values the client posted
            // for these fields are ignored.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            // Kendo page and sort settings are turned into the API's paging request; the result is
            // turned back into a DataSourceResult below.
            searchModel.PagingRequest= ConvertDataSourceRequestToPagingRequest(request);

            WebApiResponse<SSTArchitectureBase.Paging.PagingResult<PurchasesRequestOutPutGridModel>> response = await _apiWFService.GetSearchPurchasesRequest(searchModel);

            // A null API payload becomes an empty paging result, so the grid receives an empty
            // page instead of null.
            var result = response.Response ?? new SSTArchitectureBase.Paging.PagingResult<PurchasesRequestOutPutGridModel>();

            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

    

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // Clears lines left over from a form opened earlier; for an edit they are filled again
            // from the loaded request.
            PurchasesRequestsDetailsList = null;

            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            ApiMasterRequestsModel model;

            if (id != null)
            {
                WebApiResponse<ApiMasterRequestsModel> response = await _apiWFService.GetPurchasesRequest(id.GetValueOrDefault() );
                model = response.Response;
             
                // Has Any Approval?
                // Is Employee has created this request?
                // IS Employee has creaded this request and its only save state (never sent to work flow)? can edit otherwise cannot edit

                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentLanguage);

                // Resolves item and unit names for each stored line and seeds the TempData
                // dictionary that the detail grid actions use.
                await FillPurchasesRequestDetailsItemList(model.PurchasesRequest.PurchasesRequestDetailNavigations);

                //To determine view mode (details or edit)
                model.ModifiedBy = CurrentUser.UserCode;
                model.ModificationDate = clientDateTime;
                model.ModificationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);

                // The form becomes read-only if any one condition holds. For example, a request
                // created by user A and opened by user B sets CantEdit even when it has no
                // approvals and MainType is 0.
                if (model.HaveAnyApproval || model.MainType != 0 || model.CreatedBy != CurrentUser.UserCode)
                    model.CantEdit = true;
            }
            else
            {
                // A new request starts from the factory with the current user, employee and client
                // time in both calendars.
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode,
                    clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));
                model.PurchasesRequest = new PurchasesRequestModel();
                // The shipment date defaults to the client's current date and time.
                model.PurchasesRequest.ShipmentDate = clientDateTime;
            }
            // The track lookup runs only when the user has an employee code; otherwise TrackName
            // and TrackCode keep their defaults.
            if (CurrentUser.EmployeeCode != null)
            {
                var employeeTrack = new EmployeeTrackRepository(ConnectionString, CurrentLanguage).GetEmployeeTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), RequestTypeInt);
                model.TrackName = employeeTrack.TrackName;
                model.TrackCode = employeeTrack.TrackId.GetValueOrDefault();
            }

            return PartialView(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            // Repeats the CantEdit rule on the server for existing requests. It uses the
            // HaveAnyApproval, MainType and CreatedBy values carried in the posted model.
            if (model.MasterRequestCode != null && (model.HaveAnyApproval || model.MainType != 0 || model.CreatedBy != CurrentUser.UserCode))
                return Json(new { IsSuccess = false, Message = WFCommonRes.MsgCantEditRequestHaveAction });

            string message = string.Empty;
            List<EmployeeModel> toMailingList = new List<EmployeeModel>();
            bool isAdd = model.MasterRequestCode== null;
            model.RequestTypeCode = RequestTypeInt;

          
            // On edit, every detail line is stamped with the master request code, so the lines
            // sent to EditPurchasesRequest point to the request being changed.
            if (!isAdd)
                model.PurchasesRequest.PurchasesRequestDetailNavigations.ForEach(p => p.PurchasesRequestCode = model.MasterRequestCode.Value);

            WebApiResponse<MasterRequestPostResponseModel> response;
            if (model.MasterRequestCode != null)
            {
                response = await _apiWFService.EditPurchasesRequest(model , model.MasterRequestCode);
            }
            else
            {
                response = await _apiWFService.AddPurchasesRequest(model);
            }
            // An API failure returns the API's own message and stops before any success message or
            // hub call.
            if (!response.IsSucceded) return Json(new { IsSuccess = false, Message = response.Message });
            message = ValidationMessageRes.SaveSuccessWithSendingEmail;

            // Only a new request starts the workflow hub; edits skip it.
            if (isAdd)
                StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new { IsSuccess = response.IsSucceded, Message = message });
        }

        /// <summary>
        /// Makes two API calls per line (item card, then unit), so 5 lines cost 10 calls. The
        /// dictionary is keyed by item card code. Two lines with the same code make ToDictionary
        /// throw ArgumentException before anything is stored.
        /// </summary>
        private async Task FillPurchasesRequestDetailsItemList(List<PurchasesRequestDetailsModel> list)
        {
            PurchasesRequestsDetailsList = null;

            foreach (var item in list)
            {
                // Removes the back-reference from each line to its parent request before the line
                // is stored.
                item.PurchasesRequestCodeNavigation = null;
                
                WebApiResponse<ItemCardModel> responseItemCard =    await _apiWFService.GetItemCard(item.ItemCardCode);
                ItemCardModel itemCard = responseItemCard.Response;

                WebApiResponse<ItemUnitModel> responseUnit = await _apiWFService.GetItemUnit(item.ItemUnitCode.GetValueOrDefault());
                ItemUnitModel itemUnit =  responseUnit.Response;

                // Names are chosen by CurrentLanguage: Arabic_Name for Arabic, Name for any other
                // language.
                item.ItemName =(CurrentLanguage == Languages.Arabic ? itemCard.Arabic_Name : itemCard.Name);
                item.UnitName = (CurrentLanguage == Languages.Arabic ? itemUnit.Arabic_Name : itemUnit.Name);
                item.ItemCardCode = itemCard.ItemCardCode;
            }

            // Assigning through the setter stores the filled dictionary in TempData.
            PurchasesRequestsDetailsList = list.ToDictionary(p => (int)p.ItemCardCode, p => p);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            bool status;
            string message;
            // Exceptions from the API call are caught and logged, and the client gets the general
            // error message instead of the exception.
            try
            {
                WebApiResponse<bool> response = await _apiWFService.RemovePurchasesRequest(id);
               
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
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.WorkFlow, "Delete Purchases Request Error");
            }

            // The hub starts only after a successful removal.
            if (status)
                StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new { IsSuccess = status, Message = message });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            // When CheckAuthorization fails, this action returns a view rather than the JSON
            // result the other paths return.
            if (!CheckAuthorization(3415)) return View(UnAuthorized);

            bool status = false;
            string message = string.Empty;
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            try
            {
                List<EmployeeModel> toMailingList = new List<EmployeeModel>();
                
              
                WebApiResponse<ApiMasterRequestsModel> getrequestByIdresponse = await _apiWFService.GetPurchasesRequestWithOutSigById(id);
                var model = getrequestByIdresponse.Response;

                ApiMasterRequestsModel PurchasesRequest = new ApiMasterRequestsModel();
                // Cancellation sends a new model built by the factory from the id, current user
                // and client time, not the request fetched above.
                PurchasesRequest.CreateFactoryForCancelRequest(
                    id, CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));

                WebApiResponse<List<EmployeeModel>> cancelResponse = await _apiWFService.CancelRequest(PurchasesRequest);
                 
                // The list of employees returned by CancelRequest is kept in toMailingList.
                toMailingList = cancelResponse.Response;

                // On failure the message stays empty, so the client gets IsSuccess false with no
                // text.
                if (cancelResponse.IsSucceded)
                {
                    message = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                    status = cancelResponse.IsSucceded;
                }
                else
                {
                    status = false;
                }

              
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.WorkFlow, "Cancel Purchases Request Error");
            }

            if (status)
                StartWorkFlowHub((RequestType)RequestTypeInt);
           
            return Json(new { IsSuccess = status, Message = message });
        }
        #endregion

        /// <summary>
        /// Loads the request, fills the TempData line dictionary from its lines, then builds the
        /// read-only view model.
        /// </summary>
        public async Task<ActionResult> Details(int id)
        {
            WebApiResponse<ApiMasterRequestsModel> response = await _apiWFService.GetPurchasesRequestDetails(id);
          
            var model = response.Response;
            await FillPurchasesRequestDetailsItemList(model.PurchasesRequest.PurchasesRequestDetailNavigations);


            // When MainType is above 0, for example 1, the shown purchases request data is taken
            // from the parent request. The parent navigation is then cleared, so the view only
            // sees the copied data.
            if (model != null && model.MainType > 0)
            {
                model.PurchasesRequest = model.ParentRequestNavigation.PurchasesRequest;
                model.ParentRequestNavigation = null;
            }

            // Unlike Save, there is no employee code check here; a missing code reaches the lookup
            // as 0 through GetValueOrDefault.
            var employeeTrack = new EmployeeTrackRepository(ConnectionString, CurrentLanguage).GetEmployeeTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), RequestTypeInt);
            model.TrackName = employeeTrack.TrackName;
            model.TrackCode = employeeTrack.TrackId.GetValueOrDefault();

            return PartialView(model);
        }
        public async Task<ActionResult> RequestSignaturesStatus(int id)
        {
            // Returns the signature list for the request as the _RequestSignaturesStatus partial.
            WebApiResponse<List<ApiMasterRequestsSignatureModel>> response = await _apiWFService.GetMasterRequestsSignatures(id);
           
            var requestSignatures = response.Response;
            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }
        /// <summary>
        /// If the item is already listed, only the quantity grows and unitCode is ignored. For
        /// example, item 7 holding 2 units, then added with qty 3 and unit 9, ends with quantity 5
        /// and its old unit. New lines take names by ViewBag.IsRTL rather than CurrentLanguage.
        /// </summary>
        public async Task<JsonResult> AddPurchasesRequestDetails(int itemCode, decimal qty, int unitCode)
        {
            CommonRepository repository = new CommonRepository(ConnectionString, CurrentLanguage);
            if (PurchasesRequestsDetailsList.ContainsKey(itemCode))
            {
                PurchasesRequestsDetailsList[itemCode].Quantity += qty;
                return Json(true, JsonRequestBehavior.AllowGet);
            }

            WebApiResponse<ItemCardModel> response = await _apiWFService.GetItemCard(itemCode);
            ItemCardModel item = response.Response;

            WebApiResponse<IList<ItemUnitModel>> responseUnits = await _apiWFService.GetItemUnitByCard(itemCode);
            // The unit is matched by code among the units belonging to this item card.
            ItemUnitModel itemUnit = responseUnits.Response.FirstOrDefault(p => p.ItemUnitCode == unitCode);

            var list = PurchasesRequestsDetailsList;
            list.Add(itemCode,
                new PurchasesRequestDetailsModel()
                {
                    ItemCardCode = item.ItemCardCode,
                    ItemName = ViewBag.IsRTL ? item.Arabic_Name : item.Name,
                    UnitName = ViewBag.IsRTL ? itemUnit.Arabic_Name : itemUnit.Name,
                    Quantity = qty,
                    ItemUnitCode = unitCode
                });
            // Writing back stores the dictionary even when the getter returned a new, unsaved one.
            PurchasesRequestsDetailsList = list;
            return Json(true, JsonRequestBehavior.AllowGet);
        }

        public JsonResult RemovePurchasesRequestDetails(int itemCode)
        {
            // Removal works on the dictionary returned by the getter; a code that is not listed is
            // ignored and the action still returns true.
            if (PurchasesRequestsDetailsList.ContainsKey(itemCode))
                PurchasesRequestsDetailsList.Remove(itemCode);

            return Json(true, JsonRequestBehavior.AllowGet);
        }
        public ActionResult PurchasesRequestDetails_Read([DataSourceRequest] DataSourceRequest request)
        {
            // Only the stored lines are sent, and Kendo applies the grid's paging, sorting and
            // filtering in memory.
            return Json(PurchasesRequestsDetailsList.Select(p => p.Value).ToDataSourceResult(request),
                                     JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Output is cached for 60 seconds, so cost center changes show up in this list only after
        /// the cache expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetChartOfCostCenters()
        {
            LookupRepository lookups = new LookupRepository(ConnectionString, CurrentLanguage);

            var list = lookups.GetChartOfCostCenters();

            return Json(list, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetUnits(int? itemCode = null)
        {
            // A null item code is sent to the API as 0.
            WebApiResponse<IList<ItemUnitModel>> response =
                await _apiWFService.GetItemUnitByCard(itemCode ?? (int)0);

            // An API failure is returned through ResponseFailedMessage with the API's message and
            // status code.
            if (!response.IsSucceded)
                return ResponseFailedMessage<InventoryCommonRes>(response.Message,
                    response.StatusCode);

            List<ItemUnitModel> itemUnitModel = new List<ItemUnitModel>();

            // A successful call returns the API's units when there are any, and an empty list
            // otherwise.
            if (response.Response.Count > 0)
            {
                var itemUnit = response.Response;
                return Json(itemUnit, JsonRequestBehavior.AllowGet);
            }

            return Json(itemUnitModel, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)] //Cache for 60 seconds
        public async Task<ActionResult> GetItems()
        {

            WebApiResponse<IList<ItemCardModel>> response =
                await _apiWFService.GetItemCard(); 
            
          
            
            if (!response.IsSucceded)
                return ResponseFailedMessage<InventoryCommonRes>(response.Message,
                    response.StatusCode);

            // Each display name is prefixed with the item serial. For example, serial "A12" and
            // name "Pen" give "A12 - Pen"; Arabic_Name gets the same prefix. DefaultItemUnitCode
            // comes from the card's unit marked IsDefault.
            var result = response.Response.Select(s =>
             new ItemCardModel()
             {
                 ItemCardCode = s.ItemCardCode,
                 Name = s.ItemCardSerial + " - " + s.Name,
                 Arabic_Name = s.ItemCardSerial + " - " + s.Arabic_Name,
                 DefaultItemUnitCode = s.ItemCardUnit.FirstOrDefault(p => p.IsDefault).ItemUnitCode
             }).ToList();

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The code passed in is forwarded to GetNotConslidatedPurchasesRequests as is, including
        /// null.
        /// </summary>
        public async Task<ActionResult> GetNotConslidatedPurchasesRequests(int? conslidatedPurchasesRequestCode)
        {
            WebApiResponse<IList<PurchasesRequestModel>> response =
                await _apiWFService.GetNotConslidatedPurchasesRequests(conslidatedPurchasesRequestCode);

            if (!response.IsSucceded)
                return ResponseFailedMessage<InventoryCommonRes>(response.Message,
                    response.StatusCode);

            List<PurchasesRequestModel> result = response.Response.ToList();
            // Each entry is labelled with its master request number as text, for display in the
            // list.
            result.ForEach(x => x.DisplayForList = x.MasterRequestCodeNavigation.MasterRequestNo.ToString());

            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
