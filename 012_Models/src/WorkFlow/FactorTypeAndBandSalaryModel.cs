namespace Models.WorkFlow
{
    /// <summary>A factor type with its band salary, as the ERP web API returns it.</summary>
    public partial class FactorTypeAndBandSalaryModel
    {
    }
}
