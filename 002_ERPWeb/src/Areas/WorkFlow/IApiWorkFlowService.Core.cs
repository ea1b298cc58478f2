using Models.Base;
using Models.Common;
using Models.ERP.INV;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ERPWeb.Areas.WorkFlow
{
    using Models = global::Models;
    /// <summary>The remaining calls of ApiWorkFlowService.cs and ApiWorkFlowService.CircularsLettersMissionPlaces.cs (inventory, lookups, mission places, monthly effect types, ...).</summary>
    public partial interface IApiWorkFlowService
    {
        // ApiWorkFlowService.cs
        Task<WebApiResponse<bool>> GetTrueFromApi();
        Task<WebApiResponse<IList<ItemCardModel>>> GetItemCard();
        Task<WebApiResponse<IList<ItemCardModel>>> GetItemCarForRequest(int? srchNatureItemCode, int? srchItemCategoryCode, int? srchItemGroupCode, int? srchItemTypeCode);
        Task<WebApiResponse<IList<ItemUnitModel>>> GetItemUnit();
        Task<WebApiResponse<ItemUnitModel>> GetItemUnit(object key);
        Task<WebApiResponse<ItemCardModel>> GetItemCard(object key);
        Task<WebApiResponse<IList<ItemUnitModel>>> GetItemUnitByCard(int itemCardCode);
        Task<WebApiResponse<IList<StoreModel>>> GetStore();
        Task<WebApiResponse<StoreModel>> GetStore(object key);
        Task<WebApiResponse<List<int>>> GetStoreIdz(int userCode);
        Task<WebApiResponse<List<int>>> GetStoreUserIdz(int storeCode);
        Task<WebApiResponse<TransactionTypeModel>> GetTransactionType(object key);
        Task<WebApiResponse<TransactionTypeUserPrivilegeModel>> GetTransactionTypeUserPrivilege(int transactionTypeCode, int userCode);
        Task<WebApiResponse<int>> GetTransactionSerialNo(int storeCode, int transactionTypeCode);
        Task<WebApiResponse<StoreTransactionMasterModel>> AddStoreTransaction(StoreTransactionMasterModel model);
        Task<WebApiResponse<StoreTransactionMasterModel>> EditStoreTransaction(StoreTransactionMasterModel model, object key);
        Task<WebApiResponse<StoreTransactionMasterModel>> GetStoreTransaction(object key);
        Task<WebApiResponse<PagingResult<StoreTransactionMasterModel>>> GetStoreTransactionPaged(SearchStoreTransactionModel searchModel);
        Task<WebApiResponse<IList<StoreTransactionMasterModel>>> GetStoreTransaction(SearchStoreTransactionModel searchModel);
        Task<WebApiResponse<StoreTransactionMasterModel>> SaveStoreTransactionSignature(StoreTransactionSignatureModel model);
        Task<WebApiResponse<PagingResult<NewSectionDepartRequestPutPutGridModel>>> GetSearchNewSectionDepartRequest(RequestSearch searchModel);
        Task<WebApiResponse<ApiMasterRequestsModel>> GetNewSectionDepartRequest(object key);
        Task<WebApiResponse<MasterRequestPostResponseModel>> AddNewSectionDepartRequest(ApiMasterRequestsModel model);
        Task<WebApiResponse<MasterRequestPostResponseModel>> EditNewSectionDepartRequest(ApiMasterRequestsModel model, object key);
        Task<WebApiResponse<bool>> RemoveNewSectionDepartRequest(object key);
        Task<WebApiResponse<ApiMasterRequestsModel>> GetNewSectionDepartRequestDetails(int id);
        Task<WebApiResponse<ApiMasterRequestsModel>> GetNewSectionDepartWithOutSigById(object key);
        Task<WebApiResponse<PagingResult<ChangeSectionDepartRequestOutPutGridModel>>> GetSearchChangeSectionDepartRequest(RequestSearch searchModel);
        Task<WebApiResponse<ApiMasterRequestsModel>> GetChangeSectionDepartRequest(object key);
        Task<WebApiResponse<MasterRequestPostResponseModel>> AddChangeSectionDepartRequest(ApiMasterRequestsModel model);
        Task<WebApiResponse<MasterRequestPostResponseModel>> EditChangeSectionDepartRequest(ApiMasterRequestsModel model, object key);
        Task<WebApiResponse<bool>> RemoveChangeSectionDepartRequest(object key);
        Task<WebApiResponse<ApiMasterRequestsModel>> GetChangeSectionDepartRequestDetails(int id);
        Task<WebApiResponse<ApiMasterRequestsModel>> GetChangeSectionDepartWithOutSigById(object key);
        Task<WebApiResponse<List<ApiMasterRequestsSignatureModel>>> GetBranchRequestSignaturesByUser(RequestSearch searchModel);
        Task<WebApiResponse<ApiMasterRequestsModel>> GetRequestWithBusinessDetails(int requestId, int branchId);
        Task<WebApiResponse<List<Models.Personal.EmployeeModel>>> CancelRequest(ApiMasterRequestsModel model);
        Task<WebApiResponse<PagingResult<ApiMasterRequestsSignatureModel>>> GetRequestSignaturesByUser(RequestSearch searchModel);
        Task<WebApiResponse<int>> SaveSignature(ApiMasterRequestsSignatureModel Model);
        Task<WebApiResponse<List<ApiMasterRequestsSignatureModel>>> GetMasterRequestsSignatures(int id);
        Task<WebApiResponse<bool>> CheckHaveAnySignatureDone(int masterRequestCode);
        Task<WebApiResponse<ApiMasterRequestsSignatureModel>> GetPreviousSignatureDone(int masterRequestCode);
        Task<WebApiResponse<bool>> RemoveAndAddSignature(int masterRequestCode);
        Task<WebApiResponse<IList<ScholarshipTypeModel>>> GetScholarshipType();
        Task<WebApiResponse<ScholarshipTypeModel>> GetScholarshipType(object key);
        Task<WebApiResponse<ScholarshipTypeModel>> AddScholarshipType(ScholarshipTypeModel model);
        // ApiWorkFlowService.CircularsLettersMissionPlaces.cs
        Task<WebApiResponse<BonusTypeModel>> AddBonusType(BonusTypeModel model);
        Task<WebApiResponse<BonusTypeModel>> EditBonusType(BonusTypeModel model, object key);
        Task<WebApiResponse<bool>> RemoveBonusType(object key);
        Task<WebApiResponse<List<BonusTypePenaltyModel>>> GetBonusTypePenalty(int? bonusTypeCode);
        Task<WebApiResponse<IList<MonthlyEffectTypeApiModel>>> GetMonthlyEffectType();
        Task<WebApiResponse<IList<MonthlyEffectTypeApiModel>>> GetMonthlyEffectTypeRequest();
        Task<WebApiResponse<IList<MonthlyEffectTypeApiModel>>> GetMonthlyEffectTypeRequestWithOutClosing();
        Task<WebApiResponse<IList<MonthlyEffectTypeApiModel>>> GetMonthlyEffectTypeByRequestType(int requestType);
        Task<WebApiResponse<MonthlyEffectTypeApiModel>> GetMonthlyEffectType(object key);
        Task<WebApiResponse<FactorTypeAndBandSalaryModel>> GetFactorTypeAndBandSalary();
        Task<WebApiResponse<List<MonthlyEffectTypeApiModel>>> GetMonthlyEffectType_Read(QuickSearchModel search);
        Task<WebApiResponse<MonthlyEffectTypeApiModel>> AddMonthlyEffectType(MonthlyEffectTypeApiModel model);
        Task<WebApiResponse<MonthlyEffectTypeApiModel>> EditMonthlyEffectType(MonthlyEffectTypeApiModel model, object key);
        Task<WebApiResponse<bool>> RemoveMonthlyEffectType(object key);
        Task<WebApiResponse<IList<letterTypeModel>>> GetLetterType();
        Task<WebApiResponse<letterTypeModel>> GetLetterType(object key);
        Task<WebApiResponse<List<letterTypeModel>>> GetLetterType_Read(QuickSearchModel search);
        Task<WebApiResponse<letterTypeModel>> AddLetterType(letterTypeModel model);
        Task<WebApiResponse<letterTypeModel>> EditLetterType(letterTypeModel model, object key);
        Task<WebApiResponse<bool>> RemoveLetterType(object key);
        Task<WebApiResponse<IList<LetterAuthorityModel>>> GetLetterAuthority();
        Task<WebApiResponse<LetterAuthorityModel>> GetLetterAuthority(object key);
        Task<WebApiResponse<List<LetterAuthorityModel>>> GetLetterAuthority_Read(QuickSearchModel search);
        Task<WebApiResponse<LetterAuthorityModel>> AddLetterAuthority(LetterAuthorityModel model);
        Task<WebApiResponse<LetterAuthorityModel>> EditLetterAuthority(LetterAuthorityModel model, object key);
        Task<WebApiResponse<bool>> RemoveLetterAuthority(object key);
        Task<WebApiResponse<IList<MissionPlaceModel>>> GetMissionPlace();
        Task<WebApiResponse<MissionPlaceModel>> GetMissionPlace(object key);
        Task<WebApiResponse<List<MissionPlaceModel>>> GetMissionPlace_Read(QuickSearchModel search);
        Task<WebApiResponse<MissionPlaceModel>> AddMissionPlace(MissionPlaceModel model);
        Task<WebApiResponse<MissionPlaceModel>> EditMissionPlace(MissionPlaceModel model, object key);
        Task<WebApiResponse<bool>> RemoveMissionPlace(object key);
        Task<WebApiResponse<IList<MissionPlaceModel>>> GetMissionPlaceByLevel(int employeeCode);
        Task<WebApiResponse<MissionPlaceLevelModel>> GetMissionPlaceLevelByLevel(int missionPlaceCode, int employeeCode);
        Task<WebApiResponse<MissionPlaceLookUpDto>> GetMissionPlaceLookUp();
    }
}
