/*
 * Implements the archive service by forwarding each call to the integration manager as an
 * HTTP-style Get, Post, Put or Delete against the ERP API. The ERP base is read from the current
 * user's client on every call, so a user must be in context before any method runs. Each method
 * pairs that base with an ApiEndPoints constant and a payload, key or dictionary of named values.
 * Methods share no state except the injected manager, and none depends on another being called
 * first.
 */
using ERPWeb.Helper;
using Models.Archive;
using Models.Base;
using Models.SSTWebClients;
using SST.Integration;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ERPWeb.Areas.Archive.IServices;

namespace ERPWeb.Areas.Archive.Services
{
    public class ApiArchiveService : IServices.IApiArchiveService
    {
        #region Fields

        /// <summary>
        /// Single dependency through which all remote calls pass; set once in the constructor and
        /// never replaced.
        /// </summary>
        private readonly IIntegrationManager _integrationManager;
        private const string _dateTimeFormat = "MM/dd/yyyy HH:mm:ss";

        #endregion

        #region Ctor
        public ApiArchiveService(IIntegrationManager integrationManager)
        {
            _integrationManager = integrationManager;
        }
        #endregion

        #region EmpDocumentType

        public async Task<WebApiResponse<IList<EmpDocumentTypeModel>>> GetArcEmpDocumentType()
        {
            // Every call in this class passes the same trailing arguments true, true, false, null,
            // so a change to them here should match the rest.
            return await _integrationManager.Get<IList<EmpDocumentTypeModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.ArcEmpDocumentType,
                true, true, false, null);
        }

        public async Task<WebApiResponse<PagingResult<EmpDocumentTypeModel>>> GetArcEmpDocumentType_Read(QuickSearchModel search)
        {
            // Paged search uses POST so the QuickSearchModel travels as a body rather than as a
            // key.
            return await _integrationManager.Post<QuickSearchModel, PagingResult<EmpDocumentTypeModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetArcEmpDocumentTypeSearch, search,
                true, true, false, null);
        }

        public async Task<WebApiResponse<EmpDocumentTypeModel>> GetArcEmpDocumentType(object key)
        {
            // Same endpoint as the list call; adding the key selects one document type.
            return await _integrationManager.Get<EmpDocumentTypeModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.ArcEmpDocumentType, key,
                true, true, false, null);
        }

        public async Task<WebApiResponse<EmpDocumentTypeModel>> AddArcEmpDocumentType(EmpDocumentTypeModel model)
        {
            return await _integrationManager.Post<EmpDocumentTypeModel, EmpDocumentTypeModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.ArcEmpDocumentType, model,
                true, true, false, null);
        }

        public async Task<WebApiResponse<EmpDocumentTypeModel>> EditArcEmpDocumentType(EmpDocumentTypeModel model, object key)
        {
            // The id sent with the PUT is model.DocumentTypeCode, so the model must carry its code
            // before this is called.
            return await _integrationManager.Put<EmpDocumentTypeModel, EmpDocumentTypeModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.ArcEmpDocumentType, model, model.DocumentTypeCode,
                true, true, false, null);
        }

        public async Task<WebApiResponse<bool>> RemoveArcEmpDocumentType(object key)
        {
            // Deletes by the key alone; the result payload is a bool.
            return await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.ArcEmpDocumentType,
                key,
                true, true, false, null);
        }
        #endregion

        #region EmpDocument

        public async Task<WebApiResponse<PagingResult<EmpDocumentModel>>> GetEmpDocument(ArcEmpDocumentSearch searchModel)
        {
            // Search model, paging included, is posted to the dedicated search endpoint and a
            // PagingResult comes back.
            return await _integrationManager.Post<ArcEmpDocumentSearch, PagingResult<EmpDocumentModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.ArcEmpDocumentSearch,
                searchModel,
                true, true, false, null);
        }

        public async Task<WebApiResponse<List<EmpDocumentModel>>> GetArcEmpDocument(int? srchEmployeeId, int? srchDocumentTypeCode, bool showDocumentNotAvailable)
        {
            // Null filters are sent as 0: with srchEmployeeId null and srchDocumentTypeCode 7 the
            // values are employeeCode 0 and documentTypeCode 7. The parameter srchEmployeeId goes
            // out under the name "employeeCode", and nameof yields the literal
            // "showDocumentNotAvailable".
            return await _integrationManager.Get<List<EmpDocumentModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.ArcEmpDocument, new Dictionary<string, object>
                {
                    { "employeeCode", srchEmployeeId ?? 0 },
                    { "documentTypeCode", srchDocumentTypeCode ?? 0 },
                    { nameof(showDocumentNotAvailable), showDocumentNotAvailable }
                },
                true, true, false, null);
        }

        public async Task<WebApiResponse<List<EmpDocumentModel>>> GetForEmployeeProfile(int? srchEmployeeId, int? srchDocumentTypeCode, int clientCode, int branchId, string branchName, bool showDocumentNotAvailable)
        {
            // Same null-to-0 mapping as GetArcEmpDocument, plus client and branch values whose
            // names come from nameof, so renaming a parameter here renames the value the API
            // receives.
            return await _integrationManager.Get<List<EmpDocumentModel>>(
               CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
               ApiEndPoints.GetForEmployeeProfile, new Dictionary<string, object>
               {
                    { "employeeCode", srchEmployeeId ?? 0 },
                    { "documentTypeCode", srchDocumentTypeCode ?? 0 },
                    { nameof(clientCode), clientCode},
                    { nameof(branchId), branchId},
                    { nameof(branchName), branchName},
                    { nameof(showDocumentNotAvailable), showDocumentNotAvailable}
               },
               true, true, false, null);
        }

        public async Task<WebApiResponse<EmpDocumentModel>> GetArcEmpDocument(object key, int clientCode, int branchId, string branchName)
        {
            // Key travels as "id" with the client and branch values, against a separate get-by-id
            // endpoint rather than ArcEmpDocument.
            return await _integrationManager.Get<EmpDocumentModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.ArcEmpDocumentGetById, new Dictionary<string, object>
                {
                    { "id", key },
                    { nameof(clientCode), clientCode},
                    { nameof(branchId), branchId},
                    { nameof(branchName), branchName}
                },
                true, true, false, null);
        }

        public async Task<WebApiResponse<EmpDocumentModel>> AddArcEmpDocument(EmpDocumentModel model)
        {
            return await _integrationManager.Post<EmpDocumentModel, EmpDocumentModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.ArcEmpDocument, model,
                true, true, false, null);
        }

        // Add list of data
        public async Task<WebApiResponse<EmpDocumentModel>> AddArcEmpDocumentList(List<EmpDocumentModel> empDocumentList)
        {
            // Posts the list in one request to ArcEmpDocumentAddList; the reply is typed as a
            // single EmpDocumentModel, not a list.
            return await _integrationManager.Post<List<EmpDocumentModel>, EmpDocumentModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.ArcEmpDocumentAddList, empDocumentList,
                true, true, false, null);
        }

        public async Task<WebApiResponse<EmpDocumentModel>> EditArcEmpDocument(EmpDocumentModel model, object key)
        {
            // As with document types, the PUT id is taken from model.DocumentCode.
            return await _integrationManager.Put<EmpDocumentModel, EmpDocumentModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.ArcEmpDocument, model, model.DocumentCode,
                true, true, false, null);
        }

        public async Task<WebApiResponse<bool>> RemoveArcEmpDocument(object key, int clientCode, int branchId, string branchName)
        {
            // Delete hits the same ArcEmpDocument endpoint as add and edit, with id, client code,
            // branch id and branch name in one dictionary.
            return await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.ArcEmpDocument,
                new Dictionary<string, object>
                {
                    { "id",key },
                    { nameof(clientCode),clientCode },
                    { nameof(branchId),branchId },
                    { nameof(branchName),branchName }
                },
                true, true, false, null);
        }

        #endregion
    }
}
