namespace Models.WorkFlow
{
    /// <summary>Social Care Request Out Put Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class SocialCareRequestOutPutGridModel
    {
    }
}
