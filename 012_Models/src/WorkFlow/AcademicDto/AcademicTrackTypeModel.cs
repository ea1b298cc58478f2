namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An academic track type (a lookup of the academic requests) as the academic workflow web API returns it.</summary>
    public class AcademicTrackTypeModel
    {
    }
}
