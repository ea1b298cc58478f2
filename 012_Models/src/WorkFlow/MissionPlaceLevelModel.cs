namespace Models.WorkFlow
{
    /// <summary>The allowance of one level for a mission place, as the ERP web API returns it.</summary>
    public partial class MissionPlaceLevelModel
    {
    }
}
