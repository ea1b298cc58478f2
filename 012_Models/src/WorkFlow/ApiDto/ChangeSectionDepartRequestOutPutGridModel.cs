namespace Models.WorkFlow.ApiDto
{
    /// <summary>A row of the change-of-section/department requests' search, as the workflow web API returns it.</summary>
    public class ChangeSectionDepartRequestOutPutGridModel
    {
    }
}
