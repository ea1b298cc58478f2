namespace Models.WorkFlow
{
    /// <summary>Get New Amount Total, as the workflow web API takes and returns it.</summary>
    public partial class GetNewAmountTotal
    {
    }
}
