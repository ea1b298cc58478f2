namespace Models.Attendance.Shifts
{
    /// <summary>A shift type as the main API sends and takes it.</summary>
    public partial class ShiftTypeModel
    {
        public int? ShiftTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
