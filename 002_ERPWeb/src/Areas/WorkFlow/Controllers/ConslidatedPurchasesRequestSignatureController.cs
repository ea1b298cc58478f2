/*
 * Serves the signature screen for consolidated purchases requests. It lists the signatures waiting
 * on the current user, shows one request with its item lines summed per item, and saves approve or
 * refuse decisions in batches. Request data comes from the workflow API service and item cards
 * from the inventory API service. Employee and request-type data come from repositories opened on
 * the connection string. The GET Save action builds the summed detail lines and keeps them in
 * TempData. GridConslidatedPurchasesRequestDetail_Read only returns what that action last stored,
 * so the grid must be read after it.
 */
using ERPWeb.Areas.Inventory.IServices;
using BLL.Base;
using BLL.Common;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Helper;
using ERPWeb.Models;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.ERP.INV;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class ConslidatedPurchasesRequestSignatureController : WorkFlowBaseController
    {
        private const RequestType RequestTypeEnum = RequestType.ConslidatedPurchasesRequest;
        /// <summary>
        /// Numeric request type id used by every workflow API call, repository lookup and the
        /// integration header in this controller.
        /// </summary>
        private const int RequestTypeInt = 56;

        private readonly IApiInventoryService _apiInventoryService;
        readonly IApiWorkFlowService _apiWorkFlowService;

        /// <summary>
        /// Detail rows keyed by item card code, kept in TempData. Peek reads them without marking
        /// them for removal, so the grid can be read again. If nothing has been stored yet, a new
        /// empty dictionary is returned, so the grid shows no rows.
        /// </summary>
        private Dictionary<int, PurchasesRequestDetailsModel> PurchasesRequestsDetailsList
        {
            get
            {
                return (Dictionary<int, PurchasesRequestDetailsModel>)(TempData.Peek("PurchasesRequestsDetailsList") ?? new Dictionary<int, PurchasesRequestDetailsModel>());
            }
            set
            {
                TempData["PurchasesRequestsDetailsList"] = value;
            }
        }
        public ConslidatedPurchasesRequestSignatureController(IApiWorkFlowService apiWFService, IApiInventoryService apiInventoryService) 
        {
            _apiWorkFlowService = apiWFService;
            // Sets the integration header on the service's manager, so calls made through this
            // service carry request type 56.
            _apiWorkFlowService._integrationManager.HeaderData = SST.Integration.Dto.HeaderData.CreateHeaderData(RequestTypeInt);
            _apiInventoryService = apiInventoryService;
        }
        
        #region Views

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            // A null response means the request type could not be fetched, so the failure view is
            // shown instead of the page.
            if (requestTypeResponse == null)
                return View(ApiResponseFailure);

            var result = requestTypeResponse.Response;
            ViewBag.SignatureRefusedComentMandatory = result.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = result.SignatureApprovedCommentMandatory;

            if (requestId.HasValue)
            {
                ViewBag.RequestId = requestId;
            }

            // The permission check runs only after the request type has been fetched. Without the
            // permission, the unauthorized view replaces the page, even though the ViewBag values
            // were already set.
            return !CommonHelper.CheckAuthorization(15290) ? View(UnAuthorized) : View();
        }  

        #endregion

        #region Methods

        public async Task<ActionResult> ConslidatedPurchasesRequestSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // These fields are overwritten whatever the client sent, so the grid only ever lists
            // this request type's signatures for the signed-in user.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWorkFlowService.GetRequestSignaturesByUser(searchModel);

            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);

            // A null API result becomes an empty paging result, so the grid receives an empty list
            // instead of failing.
            var ConslidatedPurchasesRequestSignaturesList = response.Response ?? new PagingResult<ApiMasterRequestsSignatureModel>();

            return Json(ConvertPagingResultToDataSourceResult(ConslidatedPurchasesRequestSignaturesList), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int id, int requestId)
        {
            // The model is built from the signature id and request id, and its MasterRequestCode
            // selects the request fetched below.
            var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);
            LookupRepository chartOfAccountRepository = new LookupRepository(ConnectionString, CurrentLanguage);
            
            var getPurchasesRequest = await _apiWorkFlowService.GetConslidatedPurchasesRequest(model.MasterRequestCode);
            var request = getPurchasesRequest.Response;

            #region Fill Details

            // For requests with a MainType above zero, BackToWorkRequest is copied from the parent
            // request and the parent navigation is then cleared.
            if (request != null && request.MainType > 0)
            {
                request.BackToWorkRequest = request.ParentRequestNavigation.BackToWorkRequest;
                request.ParentRequestNavigation = null;
            }

            // Each consolidated detail line is reduced to item card, unit and quantity before unit
            // conversion.
            var convertedToPurDetails = request.ConslidatedPurchasesRequest.ConslidatedPurchasesRequestDetailNavigations
                .Select(x => new PurchasesRequestDetailsModel
                {
                    ItemCardCode = x.ItemCardCode,
                    ItemUnitCode = x.ItemUnitCode,
                    Quantity = x.Quantity
                })
                .ToList();

            // Distinct codes mean each item card is requested only once, even when several lines
            // share an item.
            var itemCardCodesList = convertedToPurDetails.Select(x => x.ItemCardCode).Distinct().ToList();

            var itemCardsResponse = await _apiInventoryService.GetItemCardsByCodesList(itemCardCodesList);
            var itemCardsList = itemCardsResponse.Response.ToList();

            // Replaces the TempData rows that the detail grid later reads.
            FillConslidatedPurchasesRequestItemList(convertedToPurDetails, itemCardsList);

            #endregion

            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            // If no signature on the request matches the id, the step number falls back to 0.
            model.StepNumber = signature?.StepNumber ?? 0;

            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;
            ViewBag.RequestModel = request;
            
            //------------------------
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // The creator's user id is mapped to an employee code, then to the name model, and the
            // photo is attached afterwards.
            var employeeInfo = empRepository.GetEmployeeName(empRepository.GetEmployeeCodeByUserId(request.CreatedBy));
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo; 
            //------------------------
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            // The comment-mandatory flags are read from the repository here, not from the workflow
            // API used in Index.
            var requestType = requestTypeRepository.GetById(RequestTypeInt);
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;

            return PartialView(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            bool anyException = false;
            bool anySaved = false;

            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestTypes = requestTypeRepository.GetById(RequestTypeInt);

            bool status = false;
            string message = string.Empty;

            // If any row has no decision (Approved is 0), the whole batch is rejected before
            // anything is saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new { status = false, message = ValidationMessageRes.SelectAnotherOption });

            // Each signature is saved on its own. A failed or throwing row is recorded and the
            // loop carries on with the rest.
            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    int userId = 0;

                    // The client time is taken per row and stored with its Hijri form, the user
                    // code and the request type.
                    var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                    model.SetFactorBeforeSaveSig(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, RequestTypeInt);

                    var response = await _apiWorkFlowService.SaveSignature(model);
                    userId = response.Response;
                    status = response.IsSucceded;
                    // Records whether at least one row was saved, which decides between a full
                    // failure and a partial success below.
                    anySaved |= status;

                    if (status)
                        message = ValidationMessageRes.SaveSuccessWithSendingEmail;
                    else
                        anyException = true;
                }
                catch (Exception ex)
                {
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save  Conslidated Purchases RequestSignature Error", false);
                }
            }
            
            // A full failure is reported only when rows failed and none were saved.
            if (anyException && !anySaved)
            {
                return Json(new { status = false, message = ValidationMessageRes.SaveFailed });
            }
            
            // With an empty list nothing fails, so this point is reached and the final result has
            // status false and an empty message.
            StartWorkFlowHub(RequestType.ConslidatedPurchasesRequest);

            // Some rows were saved and some failed, so success is reported with a warning about
            // the failed rows.
            if (anyException)
            {
                return Json(new { status = true, message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
            }

            // Every row succeeded, so status and message are the ones set by the last row.
            return Json(new { status, message });
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Builds one row per returned item card: the total quantity of its request lines,
        /// converted through each unit's Factor and reported under the default unit. For example,
        /// with a box unit of factor 12 and a piece unit of factor 1, lines of 2 boxes and 5 pieces
        /// give 2*12 + 5*1 = 29. The names come from ViewBag.IsRTL.
        /// </summary>
        void FillConslidatedPurchasesRequestItemList(List<PurchasesRequestDetailsModel> purchasesRequestsDetailsList, List<ItemCardModel> itemCardsList)
        {
            // Clears the stored rows first, so rows from an earlier request are not left in place.
            PurchasesRequestsDetailsList = null;
            var purchasesRequestsDetailsFinalList = new List<PurchasesRequestDetailsModel>();

            // Detail lines whose item card was not returned, or whose unit is not among that
            // card's units, match nothing and are left out of the totals.
            itemCardsList.ForEach(item =>
            {
                var newRows = new List<PurchasesRequestDetailsModel>();

                // Each unit contributes its matching lines, with the quantity multiplied by that
                // unit's Factor.
                item.ItemCardUnit.ForEach(u =>
                {
                    // Convert item units using factors
                    newRows.AddRange(purchasesRequestsDetailsList.Where(d => d.ItemCardCode == item.ItemCardCode && d.ItemUnitCode == u.ItemUnitCode)
                                                          .Select(d => new PurchasesRequestDetailsModel
                                                          {
                                                              ItemCardCode = item.ItemCardCode ?? 0,
                                                              ItemUnitCode = d.ItemUnitCode ?? 0,
                                                              Quantity = d.Quantity * (decimal)u.Factor
                                                          })
                                                          .ToList());
                });

                // Add the consolidated item data with the default unit
                purchasesRequestsDetailsFinalList.Add(new PurchasesRequestDetailsModel()
                {
                    ItemCardCode = item.ItemCardCode ?? 0,
                    ItemUnitCode = item.ItemCardUnit.FirstOrDefault(u => u.IsDefault).ItemUnitCode,
                    ItemName = (bool)ViewBag.IsRTL ? item.Arabic_Name : item.Name,
                    UnitName = (bool)ViewBag.IsRTL ? item.ItemCardUnit.FirstOrDefault(x => x.IsDefault).ItemUnit.Arabic_Name : item.ItemCardUnit.FirstOrDefault(x => x.IsDefault).ItemUnit.Name,
                    Quantity = newRows.Sum(r => r.Quantity)
                });
            });

            // Create a dictionary for faster lookup or update
            PurchasesRequestsDetailsList = purchasesRequestsDetailsFinalList.ToDictionary(p => p.ItemCardCode ?? 0, p => p);
        }
        #endregion
        #region Grid

        /// <summary>
        /// Returns the rows stored by the last GET Save. Kendo applies the grid's paging, sorting
        /// and filtering to them in memory.
        /// </summary>
        public ActionResult GridConslidatedPurchasesRequestDetail_Read([DataSourceRequest] DataSourceRequest request)
        {
            return Json(PurchasesRequestsDetailsList.Select(p => p.Value).ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
