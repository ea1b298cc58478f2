namespace Models.WorkFlow
{
    /// <summary>Hire Candidate Request Out Put Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class HireCandidateRequestOutPutGridModel
    {
    }
}
