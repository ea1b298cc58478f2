namespace Models.WorkFlow
{
    /// <summary>A request to hire a recruitment candidate (ApiMasterRequestsModel.WF_HireCandidateRequest). Partial.</summary>
    public partial class HireCandidateRequestModel
    {
        /// <summary>The candidate (a foreigner user of the recruitment portal).</summary>
        public int ForeignerUserCode { get; set; }
        /// <summary>The candidate's name in the screen's language (set by the screen).</summary>
        public string ForeignerUserName { get; set; }
        public string SectionCode { get; set; }
        public string PositionCode { get; set; }
        /// <summary>The position's name in the screen's language (set by the screen).</summary>
        public string PositionName { get; set; }
        public int ApplyForJobCode { get; set; }
    }
}
