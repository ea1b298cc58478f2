namespace Models.WorkFlow
{
    /// <summary>Casual Request Model, as the workflow web API takes and returns it.</summary>
    public partial class CasualRequestModel
    {
    }
}
