namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An academic expansion item (a lookup of the academic requests) as the academic workflow web API returns it.</summary>
    public partial class AcademicExpansionItemModel
    {
    }
}
