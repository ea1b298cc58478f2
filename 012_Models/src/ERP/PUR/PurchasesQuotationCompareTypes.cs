namespace Models.ERP.PUR
{
    /// <summary>How the quotations of a purchases request are compared (PurchasesQuotationCompareTypeModel codes).</summary>
    public enum PurchasesQuotationCompareTypes
    {
        GroupedByItem = 1,
        GroupedBySupplier = 2
    }
}
