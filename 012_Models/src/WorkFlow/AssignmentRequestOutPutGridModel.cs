namespace Models.WorkFlow
{
    /// <summary>Assignment Request Out Put Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class AssignmentRequestOutPutGridModel
    {
    }
}
