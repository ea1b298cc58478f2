using System;
using System.Collections.Generic;

namespace Models.WorkFlow.AcademicDto
{
    // The academic parts of a master request (one per academic request type) as the academic workflow web API returns them.

    public partial class AcademicAwardModel
    {
        public int? AwardTypeCode { get; set; }
        public string AwardTitle { get; set; }
        public string AgencyTitle { get; set; }
    }

    public partial class AcademicCoExtraCurricularActivityModel
    {
        public int? CoExtraCurricularLocationCode { get; set; }
        public int? LogisticCode { get; set; }
        public AcademicLogisticModel LogisticCodeNavigation { get; set; }
        public int? SemesterCode { get; set; }
        public AcademicSemesterModel SemesterCodeNavigation { get; set; }
        public int? Year { get; set; }
        public int? StudentsCount { get; set; }
        public decimal? TotalContactHours { get; set; }
        public decimal? DirectBudget { get; set; }
        public List<AcademicCoExtraCurricularActivitiesOutComeTypeModel> CoExtraCurricularActivitiesOutComeTypes { get; set; } = new List<AcademicCoExtraCurricularActivitiesOutComeTypeModel>();
    }

    /// <summary>An outcome type chosen for a co/extra-curricular activity, with its evidence file.</summary>
    public partial class AcademicCoExtraCurricularActivitiesOutComeTypeModel
    {
        public int? CoExtraCurricularActivityCode { get; set; }
        public int? OutComeTypeCode { get; set; }
        /// <summary>The evidence file's name.</summary>
        public string OutComeEvidence { get; set; }
        /// <summary>The evidence file the request had before this edit.</summary>
        public string LastFileName { get; set; }
    }

    public partial class AcademicOutcomeTypeModel
    {
        /// <summary>On the request form: the type is chosen for the activity, with this evidence file.</summary>
        public bool IsSelected { get; set; }
        public string FileName { get; set; }
        public int? CoExtraCurricularActivityCode { get; set; }
    }

    public partial class AcademicCommitteeModel
    {
        public int? CommitteeTypeCode { get; set; }
        public AcademicCommitteeTypeModel CommitteeTypeCodeNavigation { get; set; }
        public string Title { get; set; }
        public string CouncilTitle { get; set; }
        public decimal? BudgetAmount { get; set; }
        public decimal? TotalWorkHoursDuration { get; set; }
    }

    public partial class AcademicPgsupervisionModel
    {
        public int? InstituteCode { get; set; }
        public string ProgramTitleTypeCode { get; set; }
        public string SchoolTitleTypeCode { get; set; }
        public string StudentID { get; set; }
        public string StudentName { get; set; }
    }

    public partial class AcademicProfessionalDevelopmentCommunityServiceModel
    {
        public int? ServiceTypeCode { get; set; }
        public AcademicProfDevCommServiceTypeModel ServiceTypeCodeNavigation { get; set; }
        public int? PartnerCode { get; set; }
        public string TotalBudget { get; set; }
    }

    public partial class AcademicPublicationModel
    {
        public int? PublicationTypeCode { get; set; }
        public int? PublicationStatusCode { get; set; }
        public string PublicationTitle { get; set; }
    }

    public partial class AcademicResearchProfileModel
    {
        public int? ResearchProfileTypeCode { get; set; }
    }

    public partial class AcademicScientificActivityModel
    {
        public int? ScientificActivityTypeCode { get; set; }
        public AcademicScientificActivityTypeModel ScientificActivityTypeCodeNavigation { get; set; }
        /// <summary>1 when the beneficiary is the university itself, else another body named in BeneficiaryTitle.</summary>
        public byte? BeneficiaryNUOrOther { get; set; }
        public string BeneficiaryTitle { get; set; }
        public int? BeneficiaryTypeCode { get; set; }
        public AcademicBeneficiaryTypeModel BeneficiaryTypeCodeNavigation { get; set; }
        public int? EventLocationType { get; set; }
        public AcademicOnCampusLocationModel EventLocationTypeNavigation { get; set; }
    }

    public partial class AcademicSponserModel
    {
        public int? FundStatusCode { get; set; }
        public string ProjectTitle { get; set; }
        public string AgencyTitle { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }

    public partial class AcademicStructInstCapBuildExpansionModel
    {
        public string Title { get; set; }
        public int? ActivityTypeCode { get; set; }
        public AcademicActivityTypeModel ActivityTypeCodeNavigation { get; set; }
        public int? AuthorizationCode { get; set; }
        public AcademicCommitteeAuthorizationModel AuthorizationCodeNavigation { get; set; }
        public int? ExpansionItemCode { get; set; }
        public AcademicExpansionItemModel ExpansionItemCodeNavigation { get; set; }
        public string UploadInternalAprovalDecree { get; set; }
        public string UploadExternalApprovalDecree { get; set; }
    }
}
