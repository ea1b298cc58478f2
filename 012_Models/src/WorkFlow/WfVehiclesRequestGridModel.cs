namespace Models.WorkFlow
{
    /// <summary>Wf Vehicles Request Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class WfVehiclesRequestGridModel
    {
    }
}
