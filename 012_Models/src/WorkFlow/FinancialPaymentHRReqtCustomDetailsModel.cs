namespace Models.WorkFlow
{
    /// <summary>Financial Payment HRReqt Custom Details Model, as the workflow web API takes and returns it.</summary>
    public partial class FinancialPaymentHRReqtCustomDetailsModel
    {
    }
}
