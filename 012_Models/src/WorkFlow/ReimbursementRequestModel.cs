namespace Models.WorkFlow
{
    /// <summary>The reimbursement part of a master request (ApiMasterRequestsModel.ReimbursementRequest), kept by the workflow web API.</summary>
    public partial class ReimbursementRequestModel
    {
        public int MasterRequestCode { get; set; }
    }
}
