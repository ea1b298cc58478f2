namespace Models.WorkFlow
{
    /// <summary>Api Promotion Request Model, as the workflow web API takes and returns it.</summary>
    public partial class ApiPromotionRequestModel
    {
        public int? PromotionRequestCode { get; set; }
    }
}
