namespace Models.WorkFlow
{
    /// <summary>Wf Print Business Card Request Out Put Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class WfPrintBusinessCardRequestOutPutGridModel
    {
    }
}
