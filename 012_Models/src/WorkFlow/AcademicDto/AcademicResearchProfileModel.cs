using System.ComponentModel.DataAnnotations;
using Models.Common.Resources;

namespace Models.WorkFlow.AcademicDto
{
    /// <summary>The research profile part of a request, with the employee's publication totals.</summary>
    public partial class AcademicResearchProfileModel
    {
        [Display(Name = "TotalNoOfPublishedJournals", ResourceType = typeof(TransRepResources))]
        public int TotalNoOfPublishedJournals { get; set; }
        [Display(Name = "TotalNoOfPublishedConferences", ResourceType = typeof(TransRepResources))]
        public int TotalNoOfPublishedConferences { get; set; }
        [Display(Name = "TotalImpactTactors", ResourceType = typeof(TransRepResources))]
        public decimal TotalImpactTactors { get; set; }
    }
}
