using Models.WorkFlow.AcademicDto;

namespace Models.WorkFlow.ApiDto
{
    /// <summary>The academic parts of a request of the WFAcademic screens (the one of its request type is filled).</summary>
    public partial class ApiMasterRequestsModel
    {
        public AcademicAwardModel AcademicAward { get; set; }
        public AcademicCoExtraCurricularActivityModel AcademicCoExtraCurricularActivity { get; set; }
        public AcademicCommitteeModel AcademicCommittee { get; set; }
        public AcademicProfessionalDevelopmentCommunityServiceModel AcademicProfessionalDevelopmentCommunityService { get; set; }
        public AcademicPublicationModel AcademicPublication { get; set; }
        public AcademicScientificActivityModel AcademicScientificActivity { get; set; }
        public AcademicSponserModel AcademicSponser { get; set; }
        public AcademicStructInstCapBuildExpansionModel AcademicStructInstCapBuildExpansion { get; set; }
    }
}
