namespace Models.WorkFlow.ApiDto
{
    /// <summary>The request parts of the manpower budget, residence and renew-contract screens.</summary>
    public partial class ApiMasterRequestsModel
    {
        public ManpowerBudgetRequestModel WF_ManpowerBudgetRequestNavigations { get; set; }
        public ApiResidenceRequestViewModel ResidenceRequestNavigations { get; set; }
        public RenewContractRequestModel RenewContractRequestNavigations { get; set; }
        public string Notes { get; set; }
    }
}
