namespace Models.WorkFlow
{
    /// <summary>A kind of scholarship, kept by the employee web API.</summary>
    public partial class ScholarshipTypeModel
    {
    }
}
