namespace Models.WorkFlow
{
    /// <summary>The track an employee's requests of one request type go through (table WF_EmployeeTrack).</summary>
    public partial class EmployeeTrackModel
    {
        public int? EmployeeTrackId { get; set; }
        public int EmployeeCode { get; set; }
        public int RequestTypeId { get; set; }
        public string RequestTypeName { get; set; }
        public int? TrackId { get; set; }
        /// <summary>The track's name in the repository's language.</summary>
        public string TrackName { get; set; }
    }
}
