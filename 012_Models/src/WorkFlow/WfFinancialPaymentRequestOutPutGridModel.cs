namespace Models.WorkFlow
{
    /// <summary>Wf Financial Payment Request Out Put Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class WfFinancialPaymentRequestOutPutGridModel
    {
    }
}
