using Models.BasicData;
using Models.Common;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Models.Base;
using SSTArchitectureBase.Paging;

namespace ERPWeb.Areas.BasicData
{
    /// <summary>The calls of ApiBasicDataService (the basic-data API), for the controllers.</summary>
    public interface IApiBasicDataService
    {
        Task<SST.Integration.Dto.WebApiResponse<IList<OrganizationStructureModel>>> GetOrganizationStructure();
        Task<SST.Integration.Dto.WebApiResponse<OrganizationStructureModel>> GetOrganizationStructure(object key);
        Task<SST.Integration.Dto.WebApiResponse<OrganizationStructureModel>> AddOrganizationStructure(OrganizationStructureModel model);
        Task<SST.Integration.Dto.WebApiResponse<OrganizationStructureModel>> EditOrganizationStructure(OrganizationStructureModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveOrganizationStructure(object key);
        Task<SST.Integration.Dto.WebApiResponse<int>> GetNextCodeByParent(int parentId);
        Task<SST.Integration.Dto.WebApiResponse<int>> ChangeParentOrganizationStructure(object organizationStructureId, object newParentCode);
        Task<SST.Integration.Dto.WebApiResponse<IList<OrganizationStructureModel>>> GetOrganizationStructureChart(int organizationStructureId, int? groupId);
        Task<SST.Integration.Dto.WebApiResponse<int>> GetCategoryToNextStructure(int organizationStructureId);
        Task<SST.Integration.Dto.WebApiResponse<IList<OrganizationStructureModel>>> GetOrganizationStructureWithGroups(int groupId);
        Task<SST.Integration.Dto.WebApiResponse<IList<CountryModel>>> GetCountry();
        Task<SST.Integration.Dto.WebApiResponse<CountryModel>> GetCountry(object key);
        Task<SST.Integration.Dto.WebApiResponse<CountryModel>> AddCountry(CountryModel model);
        Task<SST.Integration.Dto.WebApiResponse<CountryModel>> EditCountry(CountryModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveCountry(object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<CityModel>>> GetCity();
        Task<SST.Integration.Dto.WebApiResponse<CityModel>> GetCity(object key);
        Task<SST.Integration.Dto.WebApiResponse<CityModel>> AddCity(CityModel model);
        Task<SST.Integration.Dto.WebApiResponse<CityModel>> EditCity(CityModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveCity(object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<CityModel>>> GetCitiesByCountry(int countryCode);
        Task<SST.Integration.Dto.WebApiResponse<IList<CityModel>>> GetAllCitiesByCountryCode(int countryCode);
        Task<SST.Integration.Dto.WebApiResponse<IList<ConditionCategoryModel>>> GetConditionCategory();
        Task<SST.Integration.Dto.WebApiResponse<ConditionCategoryModel>> GetConditionCategory(object key);
        Task<SST.Integration.Dto.WebApiResponse<ConditionCategoryModel>> AddConditionCategory(ConditionCategoryModel model);
        Task<SST.Integration.Dto.WebApiResponse<ConditionCategoryModel>> EditConditionCategory(ConditionCategoryModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveConditionCategory(object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<ConditionModel>>> GetCondition();
        Task<SST.Integration.Dto.WebApiResponse<ConditionModel>> GetCondition(object key);
        Task<SST.Integration.Dto.WebApiResponse<ConditionModel>> AddCondition(ConditionModel model);
        Task<SST.Integration.Dto.WebApiResponse<ConditionModel>> EditCondition(ConditionModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveCondition(object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<ConditionModel>>> GetAllConditionsByCategoryCode(int categoryCode);
        Task<SST.Integration.Dto.WebApiResponse<IList<LocationModel>>> GetLocation();
        Task<SST.Integration.Dto.WebApiResponse<LocationModel>> GetLocation(object key);
        Task<SST.Integration.Dto.WebApiResponse<LocationModel>> EditLocation(LocationModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<LocationModel>>> GetLocationsAccess(string locationCodes);
        Task<SST.Integration.Dto.WebApiResponse<IList<PositionModel>>> GetPosition();
        Task<SST.Integration.Dto.WebApiResponse<PositionModel>> GetPosition(object key);
        Task<SST.Integration.Dto.WebApiResponse<PositionModel>> EditPosition(PositionModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<PositionModel>>> GetJobsByCategory(int jobCategoryCode);
        Task<SST.Integration.Dto.WebApiResponse<IList<PositionConditionModel>>> GetPositionCondition(string positionCode, string conditionCategoryIdz);
        Task<SST.Integration.Dto.WebApiResponse<IList<ConditionCategoryModel>>> GetAllConditionCategoryByPositionCode(string positionCode);
        Task<SST.Integration.Dto.WebApiResponse<string>> SavePositionCondition(List<PositionConditionModel> lstPositionCondition, string strConditionCategoryIdz);
        Task<SST.Integration.Dto.WebApiResponse<PagingResult<OrganizationCategoryModel>>> SearchOrganizationCategory(QuickSearchModel search);
        Task<SST.Integration.Dto.WebApiResponse<IList<OrganizationCategoryModel>>> GetOrganizationCategory();
        Task<SST.Integration.Dto.WebApiResponse<OrganizationCategoryModel>> GetOrganizationCategory(object key);
        Task<SST.Integration.Dto.WebApiResponse<OrganizationCategoryModel>> AddOrganizationCategory(OrganizationCategoryModel model);
        Task<SST.Integration.Dto.WebApiResponse<OrganizationCategoryModel>> EditOrganizationCategory(OrganizationCategoryModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveOrganizationCategory(object key);
        Task<SST.Integration.Dto.WebApiResponse<PagingResult<OrganizationGroupModel>>> SearchOrganizationGroup(QuickSearchModel search);
        Task<SST.Integration.Dto.WebApiResponse<IList<OrganizationGroupModel>>> GetOrganizationGroup();
        Task<SST.Integration.Dto.WebApiResponse<OrganizationGroupModel>> GetOrganizationGroup(object key);
        Task<SST.Integration.Dto.WebApiResponse<OrganizationGroupModel>> AddOrganizationGroup(OrganizationGroupModel model);
        Task<SST.Integration.Dto.WebApiResponse<OrganizationGroupModel>> EditOrganizationGroup(OrganizationGroupModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveOrganizationGroup(object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<OrgStructureUserEmployeeModel>>> GetOrganizationStructureUserEmployees(int userId, string organizationStructureIdz, string country);
        Task<SST.Integration.Dto.WebApiResponse<IList<int>>> GetOrganizationStructureIdz(int userId);
        Task<SST.Integration.Dto.WebApiResponse<OrgStructureUserEmployeeModel>> SaveOrganizationStructureUserPrivilege(OrgStructureUserEmployeeModel model);
        Task<SST.Integration.Dto.WebApiResponse<bool>> SaveAddOrgStructure(int userCode, string dateHij, DateTime date, bool isLocationManadatory, TimeSpan waitTime);
        Task<SST.Integration.Dto.WebApiResponse<IList<ReligionModel>>> GetReligion();
        Task<SST.Integration.Dto.WebApiResponse<ReligionModel>> GetReligion(object key);
        Task<SST.Integration.Dto.WebApiResponse<ReligionModel>> AddReligion(ReligionModel model);
        Task<SST.Integration.Dto.WebApiResponse<ReligionModel>> EditReligion(ReligionModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveReligion(object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<GuestModel>>> GetGuest();
        Task<SST.Integration.Dto.WebApiResponse<GuestModel>> GetGuest(object key);
        Task<SST.Integration.Dto.WebApiResponse<GuestModel>> AddGuest(GuestModel model);
        Task<SST.Integration.Dto.WebApiResponse<GuestModel>> EditGuest(GuestModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveGuest(object key);
    }
}
