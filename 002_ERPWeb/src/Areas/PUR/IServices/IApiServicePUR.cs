// The service contract the controllers are given (Unity maps it to its one implementation).
using SSTArchitectureBase.Paging;
using Models.Base;
using Models.ERP.PUR;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ERPWeb.Areas.PUR.IServices
{
    public interface IApiServicePUR
    {
        #region constructor
        #endregion
        #region Purchases Setting
        Task<WebApiResponse<PurchasesSettingModel>> GetPurchasesSetting();
        Task<WebApiResponse<PurchasesSettingModel>> SavePurchasesSetting(PurchasesSettingModel model);
        #endregion
        #region PaymentTerm
        Task<WebApiResponse<PagingResult<PaymentTermModel>>> GetPaymentTerm_Read(QuickSearchModel search);
        Task<WebApiResponse<IList<PaymentTermModel>>> GetPaymentTerm();
        Task<WebApiResponse<PaymentTermModel>> GetPaymentTerm(object key);
        Task<WebApiResponse<PaymentTermModel>> AddPaymentTerm(PaymentTermModel model);
        Task<WebApiResponse<PaymentTermModel>> EditPaymentTerm(PaymentTermModel model, object key = null);
        Task<WebApiResponse<bool>> RemovePaymentTerm(object key);
        Task<WebApiResponse<IList<PaymentTermModel>>> GetPaymentTermList();
        Task<WebApiResponse<bool>> PaymentTermCheckIfThereIsOtherDefaultItem(int? paymentTermCode);
        #endregion
        #region PurchasesCost
        Task<WebApiResponse<PagingResult<PurchasesCostModel>>> GetPurchasesCost_Read(QuickSearchModel search);
        Task<WebApiResponse<IList<PurchasesCostModel>>> GetPurchasesCost();
        Task<WebApiResponse<PurchasesCostModel>> GetPurchasesCost(object key);
        Task<WebApiResponse<PurchasesCostModel>> AddPurchasesCost(PurchasesCostModel model);
        Task<WebApiResponse<PurchasesCostModel>> EditPurchasesCost(PurchasesCostModel model, object key = null);
        Task<WebApiResponse<bool>> RemovePurchasesCost(object key);
        Task<WebApiResponse<IList<PurchasesCostModel>>> GetPurchasesCostList();
        Task<WebApiResponse<bool>> PurchasesCostCheckIfThereIsOtherDefaultItem(int? purchasesCostCode);
        #endregion
        #region Purchases Quotation
        Task<WebApiResponse<PagingResult<PurchasesQuotationModel>>> GetPurchasesQuotation(SearchPurchasesQuotationModel search);
        Task<WebApiResponse<PurchasesQuotationModel>> GetPurchasesQuotation(object key);
        Task<WebApiResponse<PurchasesQuotationModel>> AddPurchasesQuotation(PurchasesQuotationModel model);
        Task<WebApiResponse<PurchasesQuotationModel>> EditPurchasesQuotation(PurchasesQuotationModel model, object key = null);
        Task<WebApiResponse<bool>> RemovePurchasesQuotation(object key);
        Task<WebApiResponse<List<PurchasesQuotationDetailModel>>> GetPurchasesQuotationDetails(int? purchasesQuotationCode);
        Task<WebApiResponse<List<ComparePurchasesQuotationDetailModel>>> GetByConslidatedCodeForCompare(int? id);
        Task<WebApiResponse<IList<PurchasesQuotationCompareTypeModel>>> GetPurchasesQuotationCompareTypes();
        #endregion
        #region Purchases Order
        Task<WebApiResponse<PagingResult<PurchasesOrderModel>>> GetPurchasesOrder_Read(SearchPurchasesOrderModel search);
        Task<WebApiResponse<IList<PurchasesOrderModel>>> GetPurchasesOrder();
        Task<WebApiResponse<PurchasesOrderModel>> GetPurchasesOrder(object key);
        Task<WebApiResponse<PurchasesOrderModel>> AddPurchasesOrder(PurchasesOrderModel model);
        Task<WebApiResponse<PurchasesOrderModel>> EditPurchasesOrder(PurchasesOrderModel model, object key = null);
        Task<WebApiResponse<bool>> RemovePurchasesOrder(object key);
        Task<WebApiResponse<List<PurchasesOrderDetailModel>>> GetPurchasesOrderDetails(int conslidatedPurchasesCode);
        Task<WebApiResponse<bool>> UpdateHasPurchasesOrder(int conslidatedPurchasesRequestCode, bool hasPurchasesOrder);
        Task<WebApiResponse<bool>> SavePurchasesOrderSignature(PurchaseOrderSignatureModel model);
        Task<WebApiResponse<ComparePurchasesQuotationModel>> SaveFromCompare(ComparePurchasesQuotationModel model);
        #endregion
    }
}
