namespace Models.WorkFlow
{
    /// <summary>A mission place for a drop-down list, as the ERP web API returns it.</summary>
    public partial class MissionPlaceLookUpDto
    {
    }
}
