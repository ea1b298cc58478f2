using System.Collections.Generic;

namespace Models.WorkFlow.AcademicDto
{
    /// <summary>The post-graduate supervision part of a request, with the publications it lists.</summary>
    public partial class AcademicPgsupervisionModel
    {
        public List<AcademicPgsupervisionPublicationModel> PgsupervisionPublications { get; set; }
    }
}
