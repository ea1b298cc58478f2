namespace Models.ERP.INV
{
    // The codes (keys) of the inventory API's records: the API's edit and delete calls send them as the key.
    public partial class ItemCardModel
    {
        public int? ItemCardCode { get; set; }
    }

    public partial class ItemUnitModel
    {
        public int? ItemUnitCode { get; set; }
    }

    public partial class StoreModel
    {
        public int? StoreCode { get; set; }
    }

    public partial class TransactionTypeModel
    {
        public int? TransactionTypeCode { get; set; }
    }
}
