namespace Models.WorkFlow
{
    /// <summary>Financial Payment Hr Request Out Put Gridmodel, as the workflow web API takes and returns it.</summary>
    public partial class FinancialPaymentHrRequestOutPutGridmodel
    {
    }
}
