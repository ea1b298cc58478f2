namespace Models.WorkFlow
{
    public partial class NewHireRequestCustDetailForSignModel
    {
        public int StepNumber { get; set; }
        public bool TrackIsOrdered { get; set; }
        public bool SignatureApprovedCommentMandatory { get; set; }
        public bool SignatureRefusedComentMandatory { get; set; }
    }
}
