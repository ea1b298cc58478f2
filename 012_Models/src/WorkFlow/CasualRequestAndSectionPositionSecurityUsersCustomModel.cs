namespace Models.WorkFlow
{
    /// <summary>Casual Request And Section Position Security Users Custom Model, as the workflow web API takes and returns it.</summary>
    public partial class CasualRequestAndSectionPositionSecurityUsersCustomModel
    {
    }
}
