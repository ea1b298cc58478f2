namespace Models.WorkFlow
{
    /// <summary>Casual Request Grid Dto, as the workflow web API takes and returns it.</summary>
    public partial class CasualRequestGridDto
    {
    }
}
