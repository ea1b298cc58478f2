namespace Models.WorkFlow
{
    /// <summary>Finger Print In Project Model, as the workflow web API takes and returns it.</summary>
    public partial class FingerPrintInProjectModel
    {
    }
}
