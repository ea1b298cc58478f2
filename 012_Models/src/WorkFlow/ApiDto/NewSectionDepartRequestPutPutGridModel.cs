namespace Models.WorkFlow.ApiDto
{
    /// <summary>A row of the new section/department requests' search, as the workflow web API returns it.</summary>
    public class NewSectionDepartRequestPutPutGridModel
    {
    }
}
