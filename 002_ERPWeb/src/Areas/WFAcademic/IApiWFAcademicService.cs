using System.Collections.Generic;
using System.Threading.Tasks;
using Models.WorkFlow;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.ApiDto;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;

namespace ERPWeb.Areas.WFAcademic
{
    /// <summary>
    /// The academic workflow web API as the controllers see it (ApiWFAcademicService implements it).
    /// Partial: each group of screens declares the calls it makes in its own file; this one holds the
    /// employee's academic profile (AcademicHomeProfileController).
    /// </summary>
    public partial interface IApiWFAcademicService
    {
        Task<WebApiResponse<IList<AcademicResearchProfileTypeModel>>> GetAcademicResearchProfileType();
        Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchResearchProfileRequestForProfile(RequestSearch searchModel, int researchProfileTypeCode);
        Task<WebApiResponse<ApiMasterRequestsModel>> GetResearchProfileRequestDetails(int id);
        Task<WebApiResponse<AcademicResearchProfileModel>> GetPublicationsStatistics(int key);

        Task<WebApiResponse<IList<AcademicPublicationTypeModel>>> GetAcademicPublicationType();
        Task<WebApiResponse<IList<AcademicAuthorOrderModel>>> GetAcademicAuthorOrder();
        Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchPublicationRequestForProfile(RequestSearch searchModel, int publicationTypeCode);
        Task<WebApiResponse<ApiMasterRequestsModel>> GetPublicationRequestDetails(int id);

        Task<WebApiResponse<IList<AcademicScientificActivityTypeModel>>> GetAcademicScientificActivityType();
        Task<WebApiResponse<IList<AcademicBeneficiaryTypeModel>>> GetAcademicBeneficiaryType();
        Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchScientificActivityRequestForProfile(RequestSearch searchModel, int scientificActivityType);
        Task<WebApiResponse<ApiMasterRequestsModel>> GetScientificActivityRequestDetails(int id);

        Task<WebApiResponse<IList<AcademicCommitteeTypeModel>>> GetAcademicCommitteeType();
        Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchCommitteeRequestForProfile(RequestSearch searchModel, int committeeType);
        Task<WebApiResponse<ApiMasterRequestsModel>> GetCommitteeRequestDetails(int id);

        Task<WebApiResponse<IList<AcademicProfDevCommServiceTypeModel>>> GetAcademicProfDevCommServiceType();
        Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchProfDevCommunityServiceRequestForProfile(RequestSearch searchModel, int serviceType);
        Task<WebApiResponse<ApiMasterRequestsModel>> GetProfDevCommunityServiceRequestDetails(int id);

        Task<WebApiResponse<IList<AcademicAwardTypeModel>>> GetAcademicAwardType();
        Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchAwardRequestForProfile(RequestSearch searchModel, int awardType);
        Task<WebApiResponse<ApiMasterRequestsModel>> GetAwardRequestDetails(int id);

        Task<WebApiResponse<IList<AcademicFundStatusModel>>> GetAcademicFundStatus();
        Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchSponserRequestForProfile(RequestSearch searchModel, int fundStatus);
        Task<WebApiResponse<ApiMasterRequestsModel>> GetSponserRequestDetails(int id);

        Task<WebApiResponse<IList<AcademicCurricularActivityTypeModel>>> GetAcademicCurricularActivityType();
        Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchCoExtraCurricularActivityRequestForProfile(RequestSearch searchModel, int curricularActivityTypeCode);
        Task<WebApiResponse<ApiMasterRequestsModel>> GetCoExtraCurricularActivityRequestDetails(int id);

        Task<WebApiResponse<IList<AcademicInstituteModel>>> GetAcademicInstitute();
        Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchPGSupervisionRequestForProfile(RequestSearch searchModel, int instituteCode);
        Task<WebApiResponse<ApiMasterRequestsModel>> GetPGSupervisionRequestDetails(int id);

        Task<WebApiResponse<IList<AcademicActivityTypeModel>>> GetAcademicActivityType();
        Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchStructInstCapBuildExpansionRequestForProfile(RequestSearch searchModel, int activityTypeCode);
        Task<WebApiResponse<ApiMasterRequestsModel>> GetStructInstCapBuildExpansionRequestDetails(int id);
    }
}
