namespace Models.WorkFlow
{
    /// <summary>Section Position And Budget Custom, as the workflow web API takes and returns it.</summary>
    public partial class SectionPositionAndBudgetCustom
    {
    }
}
