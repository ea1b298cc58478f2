namespace Models.WorkFlow
{
    /// <summary>Maintenances Request Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class MaintenancesRequestGridModel
    {
    }
}
