namespace Models.WorkFlow
{
    /// <summary>Finger Area Logs Model, as the workflow web API takes and returns it.</summary>
    public partial class FingerAreaLogsModel
    {
    }
}
