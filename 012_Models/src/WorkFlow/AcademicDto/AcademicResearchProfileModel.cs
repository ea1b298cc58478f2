namespace Models.WorkFlow.AcademicDto
{
    /// <summary>The research profile part of a request, with the employee's publication totals.</summary>
    public partial class AcademicResearchProfileModel
    {
        public int TotalNoOfPublishedJournals { get; set; }
        public int TotalNoOfPublishedConferences { get; set; }
        public decimal TotalImpactTactors { get; set; }
    }
}
