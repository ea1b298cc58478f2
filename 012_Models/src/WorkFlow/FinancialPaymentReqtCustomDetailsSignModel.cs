namespace Models.WorkFlow
{
    /// <summary>Financial Payment Reqt Custom Details Sign Model, as the workflow web API takes and returns it.</summary>
    public partial class FinancialPaymentReqtCustomDetailsSignModel
    {
    }
}
