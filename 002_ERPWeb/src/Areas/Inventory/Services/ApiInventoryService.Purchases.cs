using Models.ERP.PUR;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ERPWeb.Areas.Inventory.Services
{
    /// <summary>
    /// The purchase quotations and orders: the same inventory API calls (same end points, ClientApi.Inventory) as the
    /// purchases area's service, so they go through it.
    /// </summary>
    public partial class ApiInventoryService
    {
        private PUR.Services.ApiServicePUR Purchases => new PUR.Services.ApiServicePUR(_integrationManager);

        public Task<WebApiResponse<PagingResult<PurchasesQuotationModel>>> GetPurchasesQuotation(SearchPurchasesQuotationModel search) => Purchases.GetPurchasesQuotation(search);
        public Task<WebApiResponse<PurchasesQuotationModel>> GetPurchasesQuotation(object key) => Purchases.GetPurchasesQuotation(key);
        public Task<WebApiResponse<PurchasesQuotationModel>> AddPurchasesQuotation(PurchasesQuotationModel model) => Purchases.AddPurchasesQuotation(model);
        public Task<WebApiResponse<PurchasesQuotationModel>> EditPurchasesQuotation(PurchasesQuotationModel model, object key = null) => Purchases.EditPurchasesQuotation(model, key);
        public Task<WebApiResponse<bool>> RemovePurchasesQuotation(object key) => Purchases.RemovePurchasesQuotation(key);
        public Task<WebApiResponse<List<PurchasesQuotationDetailModel>>> GetPurchasesQuotationDetails(int? purchasesQuotationCode) => Purchases.GetPurchasesQuotationDetails(purchasesQuotationCode);
        public Task<WebApiResponse<List<ComparePurchasesQuotationDetailModel>>> GetByConslidatedCodeForCompare(int? id) => Purchases.GetByConslidatedCodeForCompare(id);
        public Task<WebApiResponse<PagingResult<PurchasesOrderModel>>> GetPurchasesOrder_Read(SearchPurchasesOrderModel search) => Purchases.GetPurchasesOrder_Read(search);
        public Task<WebApiResponse<IList<PurchasesOrderModel>>> GetPurchasesOrder() => Purchases.GetPurchasesOrder();
        public Task<WebApiResponse<PurchasesOrderModel>> GetPurchasesOrder(object key) => Purchases.GetPurchasesOrder(key);
        public Task<WebApiResponse<PurchasesOrderModel>> AddPurchasesOrder(PurchasesOrderModel model) => Purchases.AddPurchasesOrder(model);
        public Task<WebApiResponse<PurchasesOrderModel>> EditPurchasesOrder(PurchasesOrderModel model, object key = null) => Purchases.EditPurchasesOrder(model, key);
        public Task<WebApiResponse<bool>> RemovePurchasesOrder(object key) => Purchases.RemovePurchasesOrder(key);
        public Task<WebApiResponse<List<PurchasesOrderDetailModel>>> GetPurchasesOrderDetails(int purchasesOrderCode) => Purchases.GetPurchasesOrderDetails(purchasesOrderCode);
        public Task<WebApiResponse<bool>> UpdateHasPurchasesOrder(int conslidatedPurchasesRequestCode, bool hasPurchasesOrder) => Purchases.UpdateHasPurchasesOrder(conslidatedPurchasesRequestCode, hasPurchasesOrder);
        public Task<WebApiResponse<bool>> SavePurchasesOrderSignature(PurchaseOrderSignatureModel model) => Purchases.SavePurchasesOrderSignature(model);
        public Task<WebApiResponse<ComparePurchasesQuotationModel>> SaveFromCompare(ComparePurchasesQuotationModel model) => Purchases.SaveFromCompare(model);
    }
}
