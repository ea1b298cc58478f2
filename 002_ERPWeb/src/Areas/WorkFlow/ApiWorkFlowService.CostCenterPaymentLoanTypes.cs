/*
 * Part of ApiWorkFlowService that turns calls for workflow lookup tables (residence types, cost
 * centers, fingerprint types, residency fees, financial payment types, compensation allowance
 * types, factor types and loan types) into HTTP requests. Every method reads the workflow API
 * address from the current user's client on each call, picks one ApiEndPoints constant and hands
 * both to the shared _integrationManager. The methods return its WebApiResponse unchanged and add
 * no checks or handling of their own. Apart from the injected manager and the _dateTimeFormat
 * field, these methods keep no state, so the calls are independent and need no set order.
 */
using ERPWeb.Helper;
using Models.Base;
using Models.SSTWebClients;
using Models.WorkFlow;
using SST.Integration;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ERPWeb.Areas.WorkFlow
{
    public partial class ApiWorkFlowService : IApiWorkFlowService
    {
        /// <summary>
        /// Gets the ResidenceType.
        /// </summary>
        public async Task<WebApiResponse<ResidenceTypeModel>> GetResidenceType(int id)
        {
            // The address is looked up per call through CommonHelper.CurrentUser, so this and
            // every other method here needs a current user whose client has a Workflow API entry.
            // The integer id goes to a dedicated by-id endpoint rather than the plain
            // ResidenceType resource.
            return await _integrationManager.Get<ResidenceTypeModel>(
                                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                ApiEndPoints.GetResidenceTypeById, id);
        }

        /// <summary>
        /// Searches are sent as POST with the QuickSearchModel as the body. For residence types the
        /// result is a plain List with no paging wrapper, unlike the cost center, fingerprint type
        /// and loan type searches, which return PagingResult.
        /// </summary>
        public async Task<WebApiResponse<List<ResidenceTypeModel>>> GetResidenceType_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, List<ResidenceTypeModel>>(
                                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                     ApiEndPoints.GetResidenceTypeSearch,
                                     search);
        }
        /// <summary>
        /// Creation posts the model to the same ResidenceType resource that edit and remove use,
        /// and the response carries the model the service sends back.
        /// </summary>
        public async Task<WebApiResponse<ResidenceTypeModel>> AddResidenceType(ResidenceTypeModel model)
        {
            return await _integrationManager.Post<ResidenceTypeModel, ResidenceTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.ResidenceType, model);

        }
        /// <summary>
        /// The key handed to Put is model.ResidenceTypeCode, taken from the model itself. A caller
        /// that wants to change a different record must set that code on the model.
        /// </summary>
        public async Task<WebApiResponse<ResidenceTypeModel>> EditResidenceType(ResidenceTypeModel model, object key)
        {
            return await _integrationManager.Put<ResidenceTypeModel, ResidenceTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.ResidenceType, model, model.ResidenceTypeCode);

        }
        /// <summary>
        /// Deletion sends only the key to the ResidenceType resource, and the response wraps a
        /// bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveResidenceType(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.ResidenceType, key);
        }
        /// <summary>
        /// The filter goes in as a named value "isEditable" in a dictionary, not as a positional
        /// key. For example, isEditable = true gives { "isEditable": true }.
        /// </summary>
        public async Task<WebApiResponse<IList<ResidenceTypeModel>>> GetResidenceTypeIsEditable(bool isEditable)
        {
            // The dictionary key must match the parameter name the endpoint expects. Renaming it
            // would detach the filter from the request.
            Dictionary<string, object> dictionary = new Dictionary<string, object>
            {
                { "isEditable", isEditable }
            };
            return await _integrationManager.Get<IList<ResidenceTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetResidenceTypesbyEditable, dictionary);
        }

        /// <summary>
        /// get all residence types in case to getting the different types that has different track by its key
        /// </summary>
        public async Task<WebApiResponse<IList<ResidenceTypeModel>>> GetResidenceTypesThatHaveDifferentTrack(bool haveDifferentTrack)
        {
            // Same named-value pattern as the editable filter. false is still sent as {
            // "haveDifferentTrack": false }, not left out.
            Dictionary<string, object> dictionary = new Dictionary<string, object>
            {
                { "haveDifferentTrack", haveDifferentTrack }
            };
            return await _integrationManager.Get<IList<ResidenceTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetResidenceTypesThatHaveDifferentTrack, dictionary);
        }

        /// <summary>
        /// Gets the CostCenter.
        /// </summary>
        /// <returns>List</returns>
        public async Task<WebApiResponse<IList<WFCostCenterModel>>> GetCostCenterList()
        {
            // No argument is passed, so this fetches the whole cost center list in one call, with
            // no search or paging.
            return await _integrationManager.Get<IList<WFCostCenterModel>>(
                                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                ApiEndPoints.GetCostCenter);

        }
        public async Task<WebApiResponse<PagingResult<WFCostCenterModel>>> CostCenter_Read(QuickSearchModel search)
        {
            // Unlike the residence type search, the result comes back as a PagingResult of cost
            // centers, so callers read the page wrapper rather than a bare list.
            return await _integrationManager.Post<QuickSearchModel, PagingResult<WFCostCenterModel>>(
                                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                     ApiEndPoints.GetCostCenterSearch,
                                     search);
        }
        public async Task<WebApiResponse<WFCostCenterModel>> GetCostCenter(object key)
        {
            // Lookup by key against the CostCenters resource, which add, edit and remove also use.
            return await _integrationManager.Get<WFCostCenterModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.CostCenters, key);
        }

        public async Task<WebApiResponse<WFCostCenterModel>> AddCostCenter(WFCostCenterModel model)
        {
            // Posts the new cost center to the shared CostCenters resource and returns the model
            // from the response.
            return await _integrationManager.Post<WFCostCenterModel, WFCostCenterModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.CostCenters, model);

        }
        public async Task<WebApiResponse<WFCostCenterModel>> EditCostCenter(WFCostCenterModel model, object key)
        {
            // As with the other edits, the Put target comes from model.CostCenterCode on the
            // model.
            return await _integrationManager.Put<WFCostCenterModel, WFCostCenterModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.CostCenters, model, model.CostCenterCode);

        }
        public async Task<WebApiResponse<bool>> RemoveCostCenter(object key)
        {
            // Deletes by the given key on CostCenters and wraps the service's bool result.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.CostCenters, key);
        }

        public async Task<WebApiResponse<IList<WFCostCenterModel>>> GetCostCenterHr()
        {
            // A separate parameterless endpoint from GetCostCenterList, so the two lists can
            // differ in content, though both come back as WFCostCenterModel items.
            return await _integrationManager.Get<IList<WFCostCenterModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetCostCenterHr);
        }

        public async Task<WebApiResponse<IList<WFCostCenterModel>>> GetCostCenterEmployee()
        {
            // A third parameterless cost center list with its own endpoint. It is read the same
            // way as the HR list.
            return await _integrationManager.Get<IList<WFCostCenterModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetCostCenterEmployee);
        }

        public async Task<WebApiResponse<IList<FingerPrintTypeModel>>> GetFingerPrintTypeList()
        {
            // Full fingerprint type list with no filter. Single records are fetched through the
            // FingerPrintType resource below.
            return await _integrationManager.Get<IList<FingerPrintTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetFingerPrintType);
        }
        public async Task<WebApiResponse<PagingResult<FingerPrintTypeModel>>> FingerPrintType_Read(QuickSearchModel search)
        {
            // Fingerprint type search returns a PagingResult, like the cost center and loan type
            // searches.
            return await _integrationManager.Post<QuickSearchModel, PagingResult<FingerPrintTypeModel>>(
                                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                     ApiEndPoints.GetFingerPrintTypeSearch,
                                     search);
        }
        public async Task<WebApiResponse<FingerPrintTypeModel>> GetFingerPrintType(object key)
        {
            // Reads one fingerprint type by key from the same resource used for add, edit and
            // remove.
            return await _integrationManager.Get<FingerPrintTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.FingerPrintType, key);
        }

        public async Task<WebApiResponse<FingerPrintTypeModel>> AddFingerPrintType(FingerPrintTypeModel model)
        {
            // Creates a fingerprint type by POST to the shared resource.
            return await _integrationManager.Post<FingerPrintTypeModel, FingerPrintTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.FingerPrintType, model);

        }
        public async Task<WebApiResponse<FingerPrintTypeModel>> EditFingerPrintType(FingerPrintTypeModel model, object key)
        {
            // The Put key is model.FingerPrintTypeCode, so that code on the model decides which
            // record is updated.
            return await _integrationManager.Put<FingerPrintTypeModel, FingerPrintTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.FingerPrintType, model, model.FingerPrintTypeCode);

        }
        public async Task<WebApiResponse<bool>> RemoveFingerPrintType(object key)
        {
            // Deletes one fingerprint type by key. The service's bool result comes back inside the
            // response wrapper.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.FingerPrintType, key);
        }

        public async Task<WebApiResponse<IList<TypeResidencyFeesModel>>> GetTypeResidencyFees()
        {
            // The parameterless overload uses a list endpoint, while the int overload below uses a
            // by-id endpoint. The two do not share a base resource the way the other entity groups
            // do.
            return await _integrationManager.Get<IList<TypeResidencyFeesModel>>(
                                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                ApiEndPoints.TypeResidencyFeesList);

        }

        public async Task<WebApiResponse<TypeResidencyFeesModel>> GetTypeResidencyFees(int id)
        {
            // The id is passed as the key to the by-id endpoint and yields a single record.
            return await _integrationManager.Get<TypeResidencyFeesModel>(
                                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                ApiEndPoints.GetTypeResidencyFeesById, id);
        }

        public async Task<WebApiResponse<List<TypeResidencyFeesModel>>> GetTypeResidencyFees_Read(QuickSearchModel search)
        {
            // Residency fee search returns a plain List, with no PagingResult wrapper.
            return await _integrationManager.Post<QuickSearchModel, List<TypeResidencyFeesModel>>(
                                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                     ApiEndPoints.GetTypeResidencyFeesSearch,
                                     search);
        }
        public async Task<WebApiResponse<TypeResidencyFeesModel>> AddTypeResidencyFees(TypeResidencyFeesModel model)
        {
            // Single-record create goes to the TypeResidencyFees resource, the same one remove
            // uses.
            return await _integrationManager.Post<TypeResidencyFeesModel, TypeResidencyFeesModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.TypeResidencyFees, model);

        }
        public async Task<WebApiResponse<List<TypeResidencyFeesModel>>> EditTypeResidencyFees(List<TypeResidencyFeesModel> model)
        {
            // Editing sends the whole list in one POST to the save-list endpoint, not a per-record
            // Put. Every fee row to be saved must be in the list, and the service returns the
            // saved list.
            return await _integrationManager.Post<List<TypeResidencyFeesModel>, List<TypeResidencyFeesModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.TypeResidencyFeesSaveList, model);

        }
        public async Task<WebApiResponse<bool>> RemoveTypeResidencyFees(object key)
        {
            // Single-record delete by key on TypeResidencyFees, which is separate from the
            // save-list endpoint used for edits.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.TypeResidencyFees, key);
        }

        public async Task<WebApiResponse<IList<FinancialPaymentTypeModel>>> GetFinancialPaymentTypeLst()
        {
            // With no key, the FinancialPaymentType resource yields the full list. The keyed
            // overload below uses the same endpoint for one record.
            return await _integrationManager.Get<IList<FinancialPaymentTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.FinancialPaymentType);
        }
        public async Task<WebApiResponse<FinancialPaymentTypeModel>> GetFinancialPaymentType(object key)
        {
            // Same endpoint as the list call, told apart only by the key argument.
            return await _integrationManager.Get<FinancialPaymentTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.FinancialPaymentType, key);
        }
        public async Task<WebApiResponse<List<FinancialPaymentTypeModel>>> GetFinancialPaymentType_Read(QuickSearchModel search)
        {
            // Financial payment type search returns a plain List, not a paged result.
            return await _integrationManager.Post<QuickSearchModel, List<FinancialPaymentTypeModel>>(
                                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                     ApiEndPoints.GetFinancialPaymentTypeSearch,
                                     search);
        }
        public async Task<WebApiResponse<FinancialPaymentTypeModel>> AddFinancialPaymentType(FinancialPaymentTypeModel model)
        {
            // Creation posts to the same FinancialPaymentType resource used for listing and single
            // lookups.
            return await _integrationManager.Post<FinancialPaymentTypeModel, FinancialPaymentTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.FinancialPaymentType, model);

        }
        public async Task<WebApiResponse<FinancialPaymentTypeModel>> EditFinancialPaymentType(FinancialPaymentTypeModel model, object key)
        {
            // The Put key comes from model.FinancialPaymentTypeCode on the model.
            return await _integrationManager.Put<FinancialPaymentTypeModel, FinancialPaymentTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.FinancialPaymentType, model, model.FinancialPaymentTypeCode);

        }
        public async Task<WebApiResponse<bool>> RemoveFinancialPaymentType(object key)
        {
            // Deletes by key and wraps the bool the service returns.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.FinancialPaymentType, key);
        }
        public async Task<WebApiResponse<List<FinancialPaymentTypeModel>>> GetFinancialPaymentTypeRelated(int relatedto)
        {
            // relatedto is passed as the key argument to its own endpoint, with no named
            // dictionary around it.
            return await _integrationManager.Get<List<FinancialPaymentTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetFinancialPaymentTypeRelated, relatedto);
        }

        public async Task<WebApiResponse<List<FinancialPaymentTypeModel>>> GetFinancialPaymentTypeThatHaveDifferentTrack(bool haveDifferentTrack)
        {
            // The bool is cast to object and sent as a single value, the way keys are sent, not
            // inside a named dictionary as the residence type counterpart does it.
            return await _integrationManager.Get<List<FinancialPaymentTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetFinancialPaymentTypeThatHaveDifferentTrack, (object)haveDifferentTrack);
        }
        public async Task<WebApiResponse<IList<CompensationAllowanceTypesModel>>> GetCompensationAllowanceType()
        {
            // Without a key, CompensationAllowanceTypes returns the whole list. Note that the
            // method named CompensationAllowanceTypes further down calls a different endpoint.
            return await _integrationManager.Get<IList<CompensationAllowanceTypesModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.CompensationAllowanceTypes);
        }
        public async Task<WebApiResponse<CompensationAllowanceTypesModel>> GetCompensationAllowanceType(object key)
        {
            // Keyed overload on the same resource, returning one compensation allowance type.
            return await _integrationManager.Get<CompensationAllowanceTypesModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.CompensationAllowanceTypes, key);
        }
        public async Task<WebApiResponse<List<CompensationAllowanceTypesModel>>> GetCompensationAllowanceType_Read(QuickSearchModel search)
        {
            // Search returns a plain List of compensation allowance types.
            return await _integrationManager.Post<QuickSearchModel, List<CompensationAllowanceTypesModel>>(
                                     CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                                     ApiEndPoints.GetCompensationAllowanceTypesSearch,
                                     search);
        }
        public async Task<WebApiResponse<CompensationAllowanceTypesModel>> AddCompensationAllowanceType(CompensationAllowanceTypesModel model)
        {
            // Creates a record by POST to CompensationAllowanceTypes.
            return await _integrationManager.Post<CompensationAllowanceTypesModel, CompensationAllowanceTypesModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.CompensationAllowanceTypes, model);

        }
        public async Task<WebApiResponse<CompensationAllowanceTypesModel>> EditCompensationAllowanceType(CompensationAllowanceTypesModel model, object key)
        {
            // The record updated is the one matching model.CompensationAllowanceTypeCode.
            return await _integrationManager.Put<CompensationAllowanceTypesModel, CompensationAllowanceTypesModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.CompensationAllowanceTypes, model, model.CompensationAllowanceTypeCode);

        }
        public async Task<WebApiResponse<bool>> RemoveCompensationAllowanceType(object key)
        {
            // Deletes by key on the shared resource and returns the service's bool result.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.CompensationAllowanceTypes, key);
        }

        /// <summary>
        /// get all factor types.
        /// </summary>
        /// <returns>List</returns>
        public async Task<WebApiResponse<IList<FactorTypeModel>>> GetFactorTypes()
        {
            // Full factor type list. A single factor type is fetched through GetFactorTypeById
            // instead.
            return await _integrationManager.Get<IList<FactorTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetFactorTypeList);
        }

        /// <summary>
        /// gets the compensation allowance types for the level and DayOfWeek
        /// </summary>
        public async Task<WebApiResponse<IList<CompensationAllowanceTypeCustomModel>>> CompensationAllowanceTypes(byte levelCode, DateTime? dayOfWeek)
        {
            // Stays null when no date is given. The dictionary then still carries a "dayOfWeek"
            // entry with a null value.
            string DayOfWeek = null;
            // Although the name suggests a weekday, the argument is a full date and time, and it
            // is formatted with the class's _dateTimeFormat. For example, levelCode 3 with a null
            // date gives { "levelCode": 3, "dayOfWeek": null }.
            if (dayOfWeek != null)
                DayOfWeek = dayOfWeek?.ToString(_dateTimeFormat);

            // Both filters are sent as named values. Any change to these names must match what the
            // GetCompensationAllowanceTypes endpoint expects.
            Dictionary<string, object> dictionary = new Dictionary<string, object>
            {
                { "levelCode", levelCode },
                { "dayOfWeek", DayOfWeek }
            };
            // This returns CompensationAllowanceTypeCustomModel items from a separate endpoint, a
            // different shape from the CompensationAllowanceTypesModel records the CRUD methods
            // above handle.
            return await _integrationManager.Get<IList<CompensationAllowanceTypeCustomModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetCompensationAllowanceTypes, dictionary);
        }

        public async Task<WebApiResponse<FactorTypeModel>> GetFactorTypeById(int factorTypeCode)
        {
            // The int code is passed as the key to the by-id endpoint.
            return await _integrationManager.Get<FactorTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetFactorTypeById, factorTypeCode);
        }

        public async Task<WebApiResponse<IList<LoanTypeModel>>> GetLoanTypeList()
        {
            // Full loan type list with no paging.
            return await _integrationManager.Get<IList<LoanTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),ApiEndPoints.GetLoanType);
        }

        public async Task<WebApiResponse<PagingResult<LoanTypeModel>>> LoanType_Read(QuickSearchModel search)
        {
            // Loan type search is paged like the cost center and fingerprint type searches.
            return await _integrationManager.Post<QuickSearchModel, PagingResult<LoanTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetLoanTypeSearch, search);
        }
        public async Task<WebApiResponse<LoanTypeModel>> GetLoanType(object key)
        {
            // Keyed lookup on the LoanType resource. GetByLoanTypeById does the same job through a
            // separate by-id endpoint with an int argument.
            return await _integrationManager.Get<LoanTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.LoanType, key);
        }

        public async Task<WebApiResponse<LoanTypeModel>> AddLoanType(LoanTypeModel model)
        {
            // Creates a loan type on the shared LoanType resource.
            return await _integrationManager.Post<LoanTypeModel, LoanTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.LoanType, model);
        }
        public async Task<WebApiResponse<LoanTypeModel>> EditLoanType(LoanTypeModel model, object key)
        {
            // The Put key comes from model.LoanTypeCode on the model.
            return await _integrationManager.Put<LoanTypeModel, LoanTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.LoanType, model, model.LoanTypeCode);
        }
        public async Task<WebApiResponse<bool>> RemoveLoanType(object key)
        {
            // Deletes by key and returns the wrapped bool.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.LoanType, key);
        }
        public async Task<WebApiResponse<LoanTypeModel>> GetByLoanTypeById(int loanTypeCode)
        {
            // Fetches one loan type through the dedicated by-id endpoint, using a typed int code
            // instead of an object key.
            return await _integrationManager.Get<LoanTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), ApiEndPoints.GetByLoanTypeById, loanTypeCode);
        }
    }
}
