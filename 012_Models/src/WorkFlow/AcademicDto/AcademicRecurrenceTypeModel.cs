namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An academic recurrence type (a lookup of the academic requests) as the academic workflow web API returns it.</summary>
    public partial class AcademicRecurrenceTypeModel
    {
        public int? RecurrenceTypeCode { get; set; }
    }
}
