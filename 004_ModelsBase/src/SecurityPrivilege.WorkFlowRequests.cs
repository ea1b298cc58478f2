namespace Models.Base
{
    /// <summary>Privilege codes of the WorkFlow request screens business cards, scholarships, vehicles, salary advances and purchases (tabs and actions).</summary>
    public static partial class SecurityPrivilege
    {
        public const int ViewRequests_PrintBusinessCardRequest_TabCurrentRequests = 27601;
        public const int ScholarshipRequestSignaturesMenu = 27602;
        public const int WFVehicleRequestSignature = 27603;
        public const int WFVehicleRequestSignatureSave = 27604;
        public const int SalaryAdvanceRequest_Read = 27605;
        public const int PurchasesRequestsSignature = 27606;
    }
}
