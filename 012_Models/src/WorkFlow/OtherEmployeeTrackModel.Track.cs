namespace Models.WorkFlow
{
    /// <summary>An employee's track of a request type for one "other" code - a vacation type, a general request type, a residence
    /// or financial payment type, a time permission type, a monthly effect type - (table WF_OtherEmployeeTrack); without a code,
    /// the employee's track of the request type.</summary>
    public partial class OtherEmployeeTrackModel
    {
        public int? OtherEmployeeTrackId { get; set; }
        public int? EmployeeId { get; set; }
        public string EmployeeName { get; set; }
        public int RequestTypeId { get; set; }
        public int? OtherCode { get; set; }
        public int? TrackId { get; set; }
        public string TrackName { get; set; }
        public string VacationName { get; set; }
        public string GeneralRequestName { get; set; }
        public string PermissionName { get; set; }
        public string MonthlyEffectTypeName { get; set; }
    }

    public partial class MonthlyEffectTypeApiModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The request the effect type belongs to (3 monthly effects, 2 time sheets).</summary>
        public int? RelatedRequestId { get; set; }
    }
}
