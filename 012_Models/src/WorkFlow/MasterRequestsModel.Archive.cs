namespace Models.WorkFlow
{
    public partial class MasterRequestsModel
    {
        /// <summary>The request's number as the users see it (the purchase order list shows its consolidated request's).</summary>
        public int? MasterRequestNo { get; set; }
    }
}
