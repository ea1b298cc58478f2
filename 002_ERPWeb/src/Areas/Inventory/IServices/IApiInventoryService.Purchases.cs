using Models.ERP.PUR;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ERPWeb.Areas.Inventory.IServices
{
    /// <summary>The purchase quotations and orders of the inventory API (the inventory area's purchase screens).</summary>
    public partial interface IApiInventoryService
    {
        Task<WebApiResponse<PagingResult<PurchasesQuotationModel>>> GetPurchasesQuotation(SearchPurchasesQuotationModel search);
        Task<WebApiResponse<PurchasesQuotationModel>> GetPurchasesQuotation(object key);
        Task<WebApiResponse<PurchasesQuotationModel>> AddPurchasesQuotation(PurchasesQuotationModel model);
        Task<WebApiResponse<PurchasesQuotationModel>> EditPurchasesQuotation(PurchasesQuotationModel model, object key = null);
        Task<WebApiResponse<bool>> RemovePurchasesQuotation(object key);
        Task<WebApiResponse<List<PurchasesQuotationDetailModel>>> GetPurchasesQuotationDetails(int? purchasesQuotationCode);
        Task<WebApiResponse<List<ComparePurchasesQuotationDetailModel>>> GetByConslidatedCodeForCompare(int? id);
        Task<WebApiResponse<PagingResult<PurchasesOrderModel>>> GetPurchasesOrder_Read(SearchPurchasesOrderModel search);
        Task<WebApiResponse<IList<PurchasesOrderModel>>> GetPurchasesOrder();
        Task<WebApiResponse<PurchasesOrderModel>> GetPurchasesOrder(object key);
        Task<WebApiResponse<PurchasesOrderModel>> AddPurchasesOrder(PurchasesOrderModel model);
        Task<WebApiResponse<PurchasesOrderModel>> EditPurchasesOrder(PurchasesOrderModel model, object key = null);
        Task<WebApiResponse<bool>> RemovePurchasesOrder(object key);
        Task<WebApiResponse<List<PurchasesOrderDetailModel>>> GetPurchasesOrderDetails(int purchasesOrderCode);
        Task<WebApiResponse<bool>> UpdateHasPurchasesOrder(int conslidatedPurchasesRequestCode, bool hasPurchasesOrder);
        Task<WebApiResponse<bool>> SavePurchasesOrderSignature(PurchaseOrderSignatureModel model);
        Task<WebApiResponse<ComparePurchasesQuotationModel>> SaveFromCompare(ComparePurchasesQuotationModel model);
    }
}
