namespace Models.WorkFlow
{
    public partial class EmployeeTrackModel
    {
        /// <summary>The track itself (the monthly effects request form keeps it with the request).</summary>
        public TrackModel WF_Track { get; set; }
    }
}
