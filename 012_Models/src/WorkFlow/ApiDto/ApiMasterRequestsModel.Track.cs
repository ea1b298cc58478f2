namespace Models.WorkFlow.ApiDto
{
    /// <summary>The request parts of the monthly effects screens.</summary>
    public partial class ApiMasterRequestsModel
    {
        public MonthlyEffectsRequestModel MonthlyEffectsRequestNavigations { get; set; }
    }
}
