/*
 * Holds the relative route strings that the WFAcademic area uses to reach a backend service,
 * grouped by request kind. Every member is a static get-only property that returns a fixed string,
 * so callers read values such as ApiEndPoints.AcademicAward and add any id or query themselves.
 * The strings have no host and no leading slash, so they become full addresses only once joined to
 * a base address. Most groups follow one shape: a bare controller segment, plus actions appended
 * after a slash, namely a Search action, GetDetails, GetWithOutSigById and a search ending in
 * ByType.
 */
namespace ERPWeb.Areas.WFAcademic
{
    /// <summary>
    /// The class is static, so it is never created, and its values are read through the type name.
    /// Renaming a property breaks every caller. Changing only a string quietly sends every call
    /// that uses it to a different route.
    /// </summary>
    public static class ApiEndPoints
    {
        #region WfCommon
        /// <summary>
        /// Only these first three lookup entries carry the WfCommon/ segment plus an action. The
        /// other entries in this region are bare segment names that stand alone as a route.
        /// </summary>
        public static string GetAcademicTrackType => "WfCommon/GetAcademicTrackType";
        public static string GetSubContractGroupForEmployee => "WfCommon/GetSubContractGroupForEmployee";
        public static string GetAssignmentForEmployee => "WfCommon/GetAssignmentForEmployee";

        /// <summary>
        /// For each bare lookup entry the string matches the property name, with one exception
        /// below, so the name usually shows the route.
        /// </summary>
        public static string AcademicResearchProfileType => "AcademicResearchProfileType";
        public static string AcademicAgencyNature => "AcademicAgencyNature";
        public static string AcademicAgencyType => "AcademicAgencyType";
        public static string AcademicAwardType => "AcademicAwardType";
        public static string AcademicBeneficiaryType => "AcademicBeneficiaryType";
        public static string AcademicScientificActivityType => "AcademicScientificActivityType";
        public static string AcademicSemester => "AcademicSemester";
        public static string AcademicSponserRole => "AcademicSponserRole";
        public static string AcademicSubmissionStatus => "AcademicSubmissionStatus";
        public static string AcademicThesisType => "AcademicThesisType";
        public static string AcademicRelevanceType => "AcademicRelevanceType";
        public static string AcademicPartener => "AcademicPartener";
        public static string AcademicCoExtraCurricularLocation => "AcademicCoExtraCurricularLocation";
        public static string AcademicCommitteeAuthorization => "AcademicCommitteeAuthorization";
        public static string AcademicCommitteeCategory => "AcademicCommitteeCategory";
        public static string AcademicCommitteeLevel => "AcademicCommitteeLevel";
        public static string AcademicCommitteeRole => "AcademicCommitteeRole";
        public static string AcademicCommitteeType => "AcademicCommitteeType";
        public static string AcademicCourseLevel => "AcademicCourseLevel";
        public static string AcademicCurricularActivityType => "AcademicCurricularActivityType";
        public static string AcademicCurricularActivityCategory => "AcademicCurricularActivityCategory";
        public static string AcademicFundStatus => "AcademicFundStatus";
        public static string AcademicInstitute => "AcademicInstitute";
        public static string AcademicLogistic => "AcademicLogistic";
        public static string AcademicSchoolTitleType => "AcademicSchoolTitleType";
        public static string AcademicProgramTitleType => "AcademicProgramTitleType";
        public static string AcademicNURole => "AcademicNURole";
        public static string AcademicOutcomeType => "AcademicOutcomeType";
        public static string AcademicPublicationStatus => "AcademicPublicationStatus";
        public static string AcademicPublicationType => "AcademicPublicationType";
        public static string AcademicRecurrenceType => "AcademicRecurrenceType";
        public static string AcademicPGSupervisionStatus => "AcademicPGSupervisionStatus";
        /// <summary>
        /// The property name shortens this to CommService, but the route spells out
        /// CommunityService. When matching this entry to the service side, search by the string,
        /// not by the property name. The entry that follows has the same difference.
        /// </summary>
        public static string AcademicProfDevCommServiceStatus => "AcademicProfDevCommunityServiceStatus";
        public static string AcademicProfDevCommServiceType => "AcademicProfDevCommunityServiceType";
        public static string AcademicProjectType => "AcademicProjectType";
        public static string AcademicOnCampusLocation => "AcademicOnCampusLocation";
        public static string AcademicScopusCategory => "AcademicScopusCategory";

        #endregion

        #region Academic Research Profile

        /// <summary>
        /// None of the $ strings in this and the following regions has a placeholder, so each value
        /// is exactly the literal text shown.
        /// </summary>
        public static string AcademicResearchProfile => $"AcademicResearchProfileRequest";
        /// <summary>
        /// The string holds no placeholder for an employee code or a type, so any such values must
        /// be supplied separately from this route.
        /// </summary>
        public static string GetResearchProfileByEmpCodeAndType => $"AcademicResearchProfileRequest/GetResearchProfileByEmpCodeAndType";
        public static string SearchResearchProfileRequestByType => $"AcademicResearchProfileRequest/SearchResearchProfileRequestByType";

        /// <summary>
        /// The property name drops the Request suffix that the action name keeps. Every Search
        /// entry in the groups below follows the same pattern.
        /// </summary>
        public static string SearchAcademicResearchProfile => $"AcademicResearchProfileRequest/SearchAcademicResearchProfileRequest";
        public static string AcademicResearchProfileGetDetails => $"AcademicResearchProfileRequest/GetDetails";
        /// <summary>
        /// These signature entries sit in the research profile region but point at the separate
        /// MasterRequestsSignatures segment. Their route is therefore not tied to research
        /// profiles.
        /// </summary>
        public static string GetMasterRequestsSignatures => $"MasterRequestsSignatures/GetMasterRequestsSignatures";
        public static string GetRequestSignaturesByUser => $"MasterRequestsSignatures/GetRequestSignaturesByUser";
        public static string GetWithOutSigById => $"AcademicResearchProfileRequest/GetWithOutSigById";
        /// <summary>
        /// Although it is listed here, this entry points at the AcademicPublicationRequest segment,
        /// not the research profile segment.
        /// </summary>
        public static string GetPublicationsStatistics => $"AcademicPublicationRequest/GetPublicationsStatistics";

        /// <summary>
        /// CancelRequest and SaveSignature also go to MasterRequestsSignatures. Their route names
        /// no particular request kind.
        /// </summary>
        public static string CancelRequest => $"MasterRequestsSignatures/CancelRequest";
        public static string SaveSignature => $"MasterRequestsSignatures/SaveSignature";

        #endregion

        #region Academic Publication

        /// <summary>
        /// This bare segment is the base that every publication entry below extends.
        /// </summary>
        public static string AcademicPublication => $"AcademicPublicationRequest";

        public static string SearchAcademicPublication => $"AcademicPublicationRequest/SearchAcademicPublicationRequest";
        /// <summary>
        /// Publications have two search routes, a general one and a ByType one. Most groups below
        /// expose their ByType action only under a property name ending in ForProfile.
        /// </summary>
        public static string SearchAcademicPublicationRequestByType => $"AcademicPublicationRequest/SearchAcademicPublicationRequestByType";

        public static string AcademicPublicationGetDetails => $"AcademicPublicationRequest/GetDetails";
        /// <summary>
        /// The property name carries a Publication prefix, which separates it from the unprefixed
        /// GetWithOutSigById above, whose route uses the research profile segment.
        /// </summary>
        public static string GetPublicationWithOutSigById => $"AcademicPublicationRequest/GetWithOutSigById";
        #endregion

        #region Scientific Activity
        public static string AcademicScientificActivity => $"AcademicScientificActivityRequest";


        public static string SearchAcademicScientificActivity => $"AcademicScientificActivityRequest/SearchAcademicScientificActivityRequest";

        public static string AcademicScientificActivityGetDetails => $"AcademicScientificActivityRequest/GetDetails";

        /// <summary>
        /// The property name ends in ForProfile, but the route ends in
        /// SearchScientificActivityRequestByType. Look up the route by its string, because the
        /// action name differs from the property name.
        /// </summary>
        public static string SearchScientificActivityRequestForProfile => $"AcademicScientificActivityRequest/SearchScientificActivityRequestByType";
        public static string GetScientificActivityWithOutSigById => $"AcademicScientificActivityRequest/GetWithOutSigById";
        #endregion

        #region Committee
        public static string AcademicCommittee => $"AcademicCommitteeRequest";

        public static string SearchAcademicCommittee => $"AcademicCommitteeRequest/SearchAcademicCommitteeRequest";
        public static string AcademicCommitteeGetDetails => $"AcademicCommitteeRequest/GetDetails";
        public static string GetCommitteeWithOutSigById => $"AcademicCommitteeRequest/GetWithOutSigById";

        /// <summary>
        /// The property name here starts with Get, unlike the ForProfile entries in the sibling
        /// groups. The route still ends in the ByType search action.
        /// </summary>
        public static string GetSearchCommitteeRequestForProfile => $"AcademicCommitteeRequest/SearchCommitteeRequestByType";
        #endregion

        #region Prof Dev CommunityService
        public static string AcademicProfDevCommunityService => $"AcademicProfDevCommunityServiceRequest";


        public static string SearchAcademicProfDevCommunityService => $"AcademicProfDevCommunityServiceRequest/SearchAcademicProfDevCommunityServiceRequest";

        public static string AcademicProfDevCommunityServiceGetDetails => $"AcademicProfDevCommunityServiceRequest/GetDetails";
        public static string SearchProfDevCommunityServiceRequestForProfile => $"AcademicProfDevCommunityServiceRequest/SearchProfDevCommunityServiceRequestByType";

        public static string GethProfDevCommunityServiceWithOutSigById => $"AcademicProfDevCommunityServiceRequest/GetWithOutSigById";
        #endregion

        #region Award
        public static string AcademicAward => $"AcademicAwardRequest";

        public static string SearchAcademicAward => $"AcademicAwardRequest/SearchAcademicAwardRequest";

        public static string AcademicAwardGetDetails => $"AcademicAwardRequest/GetDetails";
        public static string SearchAwardRequestForProfile => $"AcademicAwardRequest/SearchAwardRequestByType";
        public static string GetAwardWithOutSigById => $"AcademicAwardRequest/GetWithOutSigById";
        #endregion

        #region Sponser
        public static string AcademicSponser => $"AcademicSponserRequest";
        public static string SearchAcademicSponser => $"AcademicSponserRequest/SearchAcademicSponserRequest";

        public static string AcademicSponserGetDetails => $"AcademicSponserRequest/GetDetails";
        public static string GetSponserWithOutSigById => $"AcademicSponserRequest/GetWithOutSigById";

        public static string SearchSponserRequestForProfile => $"AcademicSponserRequest/SearchSponserRequestByType";
        #endregion

        #region Extra Curricular Activity
        public static string AcademicCoExtraCurricularActivity => $"AcademicCoExtraCurricularActivityRequest";

        public static string SearchAcademicCoExtraCurricularActivity => $"AcademicCoExtraCurricularActivityRequest/SearchAcademicCoExtraCurricularActivityRequest";

        public static string AcademicCoExtraCurricularActivityGetDetails => $"AcademicCoExtraCurricularActivityRequest/GetDetails";
        public static string SearchCoExtraCurricularActivityRequestForProfile => $"AcademicCoExtraCurricularActivityRequest/SearchCoExtraCurricularActivityRequestByType";
        public static string GetCoExtraCurricularActivityWithOutSigById => $"AcademicCoExtraCurricularActivityRequest/GetWithOutSigById";
        #endregion

        #region PG Supervision
        /// <summary>
        /// The PG supervision group uses the same segment-plus-action layout as the groups above.
        /// </summary>
        public static string AcademicPGSupervision => $"AcademicPGSupervisionRequest";


        public static string SearchAcademicPGSupervision => $"AcademicPGSupervisionRequest/SearchAcademicPGSupervisionRequest";

        public static string AcademicPGSupervisionGetDetails => $"AcademicPGSupervisionRequest/GetDetails";
        public static string GetPGSupervisionWithOutSigById => $"AcademicPGSupervisionRequest/GetWithOutSigById";
        /// <summary>
        /// Although it is listed under PG Supervision, this entry points at the
        /// AcademicPublicationRequest segment.
        /// </summary>
        public static string GetApprovedPublicationRequestByEmpCode => $"AcademicPublicationRequest/GetApprovedPublicationRequestByEmpCode";
        public static string SearchPGSupervisionRequestForProfile => $"AcademicPGSupervisionRequest/SearchPGSupervisionRequestByType";
        #endregion

        #region Struct Inst Cap Build Expansion
        /// <summary>
        /// The segment and its actions use the abbreviated StructInstCapBuildExpansion form exactly
        /// as written. Any change to it has to match on both the property and the string.
        /// </summary>
        public static string AcademicStructInstCapBuildExpansion => $"AcademicStructInstCapBuildExpansionRequest";

        public static string SearchAcademicStructInstCapBuildExpansion => $"AcademicStructInstCapBuildExpansionRequest/SearchAcademicStructInstCapBuildExpansionRequest";

        public static string AcademicStructInstCapBuildExpansionGetDetails => $"AcademicStructInstCapBuildExpansionRequest/GetDetails";
        public static string GetStructInstCapBuildExpansionWithOutSigById => $"AcademicStructInstCapBuildExpansionRequest/GetWithOutSigById";

        public static string SearchStructInstCapBuildExpansionRequestForProfile => $"AcademicStructInstCapBuildExpansionRequest/SearchStructInstCapBuildExpansionRequestByType";
        #endregion

        #region Activity Type
        /// <summary>
        /// These last three lookup entries sit outside the WfCommon region but share its shape:
        /// each is a bare segment name equal to its property name.
        /// </summary>
        public static string AcademicActivityType => "AcademicActivityType";
        #endregion

        #region Expansion Item
        public static string AcademicExpansionItem => "AcademicExpansionItem";
        #endregion
        #region Author Order
        public static string AcademicAuthorOrder => "AcademicAuthorOrder";
        #endregion
    }
}
