namespace Models.WorkFlow.AcademicDto
{
    /// <summary>A structural / institutional capacity building activity type as the academic workflow web API returns it.</summary>
    public partial class AcademicActivityTypeModel
    {
        public int? ActivityTypeCode { get; set; }
    }
}
