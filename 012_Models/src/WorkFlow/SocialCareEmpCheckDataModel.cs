namespace Models.WorkFlow
{
    /// <summary>Social Care Emp Check Data Model, as the workflow web API takes and returns it.</summary>
    public partial class SocialCareEmpCheckDataModel
    {
    }
}
