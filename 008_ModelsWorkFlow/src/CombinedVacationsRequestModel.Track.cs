namespace Models.WorkFlow
{
    public partial class CombinedVacationsRequestModel
    {
        /// <summary>True for the vacation a ticket request is for (WF_VacationRequest.IsCombined).</summary>
        public bool IsCombined { get; set; }
    }
}
