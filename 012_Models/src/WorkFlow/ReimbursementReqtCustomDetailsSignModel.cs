namespace Models.WorkFlow
{
    /// <summary>Reimbursement Reqt Custom Details Sign Model, as the workflow web API takes and returns it.</summary>
    public partial class ReimbursementReqtCustomDetailsSignModel
    {
    }
}
