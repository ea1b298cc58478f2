namespace Models.WorkFlow.ApiDto
{
    /// <summary>The costs the signers of the social care and vehicle requests set.</summary>
    public partial class ApiUpdateRequestExtraPropertyModel
    {
        public float? SocialCareRequestCost { get; set; }
        public double? VehicleRequestVehicleCost { get; set; }
    }
}
