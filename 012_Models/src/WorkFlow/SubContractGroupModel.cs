namespace Models.WorkFlow
{
    /// <summary>A sub-contract group an employee belongs to as the workflow web APIs return it (lists for the request screens).</summary>
    public partial class SubContractGroupModel
    {
    }
}
