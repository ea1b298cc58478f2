using Models.WorkFlow.AcademicDto;

namespace Models.WorkFlow.ApiDto
{
    /// <summary>The academic parts of a request (the one that applies to its request type is filled).</summary>
    public partial class ApiMasterRequestsModel
    {
        public AcademicResearchProfileModel AcademicResearchProfile { get; set; }
        public AcademicPgsupervisionModel AcademicPgsupervision { get; set; }
    }
}
