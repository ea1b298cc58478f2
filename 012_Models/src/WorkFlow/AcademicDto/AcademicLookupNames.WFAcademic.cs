namespace Models.WorkFlow.AcademicDto
{
    // The name of each academic lookup, in English (Name) and Arabic (Arabic_Name), as the request screens and mails show it.
    public partial class AcademicActivityTypeModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicAgencyNatureModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicAgencyTypeModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicAuthorOrderModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicAwardTypeModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicBeneficiaryTypeModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicCoExtraCurricularLocationModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicCommitteeAuthorizationModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicCommitteeCategoryModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicCommitteeLevelModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicCommitteeRoleModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicCommitteeTypeModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicCourseLevelModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicCurricularActivityCategoryModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicCurricularActivityTypeModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicExpansionItemModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicFundStatusModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicInstituteModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicLogisticModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicNURoleModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicOnCampusLocationModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicOutcomeTypeModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicPGSupervisionStatusModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicPartenerModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicProfDevCommServiceStatusModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicProfDevCommServiceTypeModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicProgramTitleTypeModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicProjectTypeModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicPublicationStatusModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicPublicationTypeModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicRecurrenceTypeModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicRelevanceTypeModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicResearchProfileTypeModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicSchoolTitleTypeModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicScientificActivityTypeModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicScopusCategoryModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicSemesterModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicSponserRoleModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicSubmissionStatusModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class AcademicThesisTypeModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

}
