namespace Models.WorkFlow
{
    /// <summary>A step of a workflow track (table WF_TrackDetail): who signs at this step, by user or by user type.</summary>
    public partial class TrackDetailModel
    {
        public int TrackDetailId { get; set; }
        public int TrackId { get; set; }
        public int StepNumber { get; set; }
        public int? UserId { get; set; }
        public int? UserTypeId { get; set; }
        public string UserTypeName { get; set; }
        public bool Skippable { get; set; }
    }
}
