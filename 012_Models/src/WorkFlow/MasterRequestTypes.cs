using Models.Base;

namespace Models.WorkFlow
{
    /// <summary>The academic request types searched for the employee's academic profile, by their RequestTypeId (Models.Base.RequestType).</summary>
    public enum MasterRequestTypes
    {
        AcademicAward = RequestType.AcademicAward,
        AcademicCurricularActivity = RequestType.AcademicCoExtraCurricularActivity,
        AcademicSponsering = RequestType.AcademicOrResearchSponsership,
        AcademicProfDevCommService = RequestType.AcademicProfessionalDevCommunityService,
        AcademicPublication = RequestType.AcademicPublication,
        AcademicResearchProfile = RequestType.AcademicResearchProfileApproval,
        AcademicInstitutionalCapacityBuilding = RequestType.AcStructInstCapBuildExpansionRequest,
        AcademicCommittee = RequestType.CommitteeRequest,
        AcademicPGSupervision = RequestType.PGSupervision,
        AcademicScientificActivity = RequestType.ScientificActivity
    }
}
