namespace Models.Base
{
    /// <summary>The privileges (SecurityPrivilege.ID) of the academic request screens that name theirs; the codes are chosen here.</summary>
    public enum AcademicPrivileges
    {
        CommitteeRequestCancel = 3850,
        ProfDevCommunityServiceRequestCancel = 3851,
        ScientificActivityRequestCancel = 3852,
        CommitteeRequestSignature = 3853,
        CoExtraCurricularActivitySignature = 3854,
        StructInstCapBuildExpansionRequestSignature = 3855
    }
}
