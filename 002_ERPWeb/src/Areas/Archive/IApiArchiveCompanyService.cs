using System.Collections.Generic;
using System.Threading.Tasks;
using ERPWeb.Helper;
using Models.Archive;
using Models.Common;
using Models.SSTWebClients;
using SST.Integration;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;

namespace ERPWeb.Areas.Archive
{
    /// <summary>The calls of ApiArchiveCompanyService, for the controllers.</summary>
    public interface IApiArchiveCompanyService
    {
        Task<WebApiResponse<IList<SecurityGroupModel>>> GetAllSecurityGroup();
        Task<WebApiResponse<IList<SecurityUserModel>>> GetSecurityUserByGroupCode(int securityGroupCode);
        Task<WebApiResponse<IList<int>>> GetPrivilegeGroupUserDetail(int privilegeGroupCode);
        Task<WebApiResponse<PagingResult<CategoryGridModel>>> GetCategorys_Read(ArchiveCompanyCommonSearchModel search);
        Task<WebApiResponse<CategoryModel>> GetCategory(object key);
        Task<WebApiResponse<CategoryModel>> AddCategory(CategoryModel model);
        Task<WebApiResponse<CategoryModel>> EditCategory(CategoryModel model);
        Task<WebApiResponse<bool>> RemoveCategory(object key);
        Task<WebApiResponse<IList<CategoryListModel>>> GetCategoryList();
        Task<WebApiResponse<IList<CategoryCustomListModel>>> GetCategoryWithContryAndCityList();
        Task<WebApiResponse<string>> GetNextSerialCategory();
        Task<WebApiResponse<IList<CityModel>>> GetCityList(int countryCode);
        Task<WebApiResponse<CityModel>> GetCityById(int cityCode);
        Task<WebApiResponse<IList<CountryModel>>> GetCountryList();
        Task<WebApiResponse<IList<UserTypeModel>>> GetUserTypeAll();
        Task<WebApiResponse<PagingResult<ProjectGridModel>>> GetProjects_Read(ArchiveCompanyCommonSearchModel search);
        Task<WebApiResponse<ProjectModel>> GetProject(object key);
        Task<WebApiResponse<ProjectModel>> AddProject(ProjectModel model);
        Task<WebApiResponse<ProjectModel>> EditProject(ProjectModel model);
        Task<WebApiResponse<bool>> RemoveProject(object key);
        Task<WebApiResponse<IList<ProjectListModel>>> GetProjectList();
        Task<WebApiResponse<string>> GetProjectNextSerial();
        Task<WebApiResponse<List<PrivilegeGroupGridDto>>> GetProjectPrivilegeGroup_Read(int projectCode);
        Task<WebApiResponse<PrivilegeGroupAddModel>> SaveProjectPrivilegeGroup(PrivilegeGroupAddModel model);
        Task<WebApiResponse<bool>> RemoveProjectPrivilegeGroup(int id);
        Task<WebApiResponse<PagingResult<ArcCorpDocumentTypeGridModel>>> GetArcCorpDocumentType_Read(ArchiveCompanyCommonSearchModel search);
        Task<WebApiResponse<ArcCorpDocumentTypeModel>> GetArcCorpDocumentType(object key);
        Task<WebApiResponse<ArcCorpDocumentTypeModel>> AddArcCorpDocumentType(ArcCorpDocumentTypeModel model);
        Task<WebApiResponse<ArcCorpDocumentTypeModel>> EditArcCorpDocumentType(ArcCorpDocumentTypeModel model);
        Task<WebApiResponse<bool>> RemoveArcCorpDocumentType(object key);
        Task<WebApiResponse<IList<ArcCorpDocumentTypeListModel>>> GetArcCorpDocumentTypeList();
        Task<WebApiResponse<string>> GetNextSerialArcCorpDocumentType();
        Task<WebApiResponse<List<PrivilegeGroupGridDto>>> GetDocumentTypePrivilegeGroup_Read(int documentTypeCode);
        Task<WebApiResponse<PrivilegeGroupAddModel>> SaveDocumentTypePrivilegeGroup(PrivilegeGroupAddModel model);
        Task<WebApiResponse<bool>> RemoveDocumentTypePrivilegeGroup(int id);
        Task<WebApiResponse<PagingResult<ProjectDocumentGridModel>>> GetProjectDocuments_Read(ArchiveCompanyCommonSearchModel search);
        Task<WebApiResponse<ProjectDocumentModel>> GetProjectDocument(object key);
        Task<WebApiResponse<ProjectDocumentDetailModel>> GetProjectDocumentDetail(int id);
        Task<WebApiResponse<ProjectDocumentModel>> AddProjectDocument(ProjectDocumentModel model);
        Task<WebApiResponse<ProjectDocumentModel>> EditProjectDocument(ProjectDocumentModel model);
        Task<WebApiResponse<bool>> RemoveProjectDocument(object key);
        Task<WebApiResponse<string>> GetProjectDocumentNextSerial();
        Task<WebApiResponse<IList<ProjectListModel>>> GetProjectListByPrivileg();
        Task<WebApiResponse<IList<ArcCorpDocumentTypeListModel>>> GetDocomentTypeListByPrivileg();
        Task<WebApiResponse<IList<CityModel>>> GetCityListByCountryAndPrivileg(int countryCode);
        Task<WebApiResponse<IList<CategoryModel>>> GetCategoryListByCity(int cityCode);
        Task<WebApiResponse<IList<ProjectModel>>> GetProjectListByCategory(int categoryCode);
        Task<WebApiResponse<ProjectDocumentCustomDataModel>> GetProjectDocumentCustomData();
        Task<WebApiResponse<bool>> AddRequestProjectDocument(int projectDocumentCode);
        Task<WebApiResponse<PagingResult<RequestDocumentGridModel>>> GetRequestDocument_Read(ArchiveCompanyCommonSearchModel search);
        Task<WebApiResponse<RequestDocumentCustomDataModel>> GetRequestDocumentCustomData(int requestDocumentCode);
        Task<WebApiResponse<bool>> SaveRequestDocumentFiles(RequestDocumentSaveModel model);
        Task<WebApiResponse<PagingResult<ApproveDocumentGridModel>>> GetApproveDocument_Read(ArchiveCompanyCommonSearchModel search);
        Task<WebApiResponse<ApproveDocumentCustomDataModel>> GetApproveDocumentCustomData(int requestDocumentCode);
        Task<WebApiResponse<bool>> SaveApproveDocument(ApproveDocumentModel approveDocument);
    }
}
