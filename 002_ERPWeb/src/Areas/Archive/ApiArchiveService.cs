/*
 * Wraps the archive web API for employee document types, employee requests and employee documents.
 * Each method resolves the archive API address from the current user's client through GetApiByKey.
 * It then passes an ApiEndPoints route, plus any key, search model or parameter dictionary, to the
 * injected integration manager's Get, Post, Put or Delete, and returns that WebApiResponse
 * unchanged. The service holds no state besides the manager, so its calls need no order. The
 * static ApiArchiveCompanyEndPoints class beside it holds relative route strings for the company
 * archive, each either a bare controller name or Controller/Action.
 */
using Models.Archive;
using Models.Base;
using Models.Common;
using ERPWeb.Helper;
using SST.Integration;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ERPWeb.Areas.Archive
{
    using Models = global::Models;
    /// <summary>
    /// Thin pass-through: no method here checks its input or inspects the response, so validation
    /// and error reporting are left to the remote API and to WebApiResponse.
    /// </summary>
    public class ApiArchiveService : IApiArchiveService
    {
        /// <summary>
        /// Set once in the constructor and used by every method; it is the only instance field the
        /// calls read.
        /// </summary>
        private readonly IIntegrationManager _integrationManager;
        /// <summary>
        /// Formats of date time 
        /// </summary>
        private const string _dateTimeFormat = "MM/dd/yyyy HH:mm:ss";

        /// <summary>
        /// Stores the manager without a null check, so a null argument only surfaces as an
        /// exception on the first call.
        /// </summary>
        public ApiArchiveService(IIntegrationManager integrationManager)
        {
            _integrationManager = integrationManager;
        }
        #region Document Type
        /// <summary>
        /// Get Emp Document Type
        /// </summary>
        /// <returns></returns>
        public async Task<WebApiResponse<IList<EmpDocumentTypeModel>>> GetArcEmpDocumentType()
        {
            // Reads CommonHelper.CurrentUser at call time, so the archive API address follows the
            // user of the current request; this parameterless overload fetches the whole type
            // list, while the keyed overload fetches one type.
            return await _integrationManager.Get<IList<EmpDocumentTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.ArchiveApi), ApiEndPoints.ArcEmpDocumentType);
        }
        /// <summary>
        /// Get Emp Document Type Read
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>

        public async Task<WebApiResponse<PagingResult<EmpDocumentTypeModel>>> GetArcEmpDocumentType_Read(QuickSearchModel search)
        {
            // Posts the quick search model so the server can filter and page, giving a
            // PagingResult for a grid rather than the full list from GetArcEmpDocumentType().
            return await _integrationManager.Post<QuickSearchModel, PagingResult<EmpDocumentTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.ArchiveApi), ApiEndPoints.GetArcEmpDocumentTypeSearch, search);
        }
        /// <summary>
        /// Get Arc Emp Document Type Details
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<EmpDocumentTypeModel>> GetArcEmpDocumentType(object key)
        {
            // Same endpoint as the list call, told apart only by the key passed on to the
            // manager's Get.
            return await _integrationManager.Get<EmpDocumentTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.ArchiveApi), ApiEndPoints.ArcEmpDocumentType, key);
        }
        /// <summary>
        /// Add Arc Emp Document Type
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>

        public async Task<WebApiResponse<EmpDocumentTypeModel>> AddArcEmpDocumentType(EmpDocumentTypeModel model)
        {
            // Posts the new type to the same ArcEmpDocumentType endpoint and returns the model as
            // the API sends it back.
            return await _integrationManager.Post<EmpDocumentTypeModel, EmpDocumentTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.ArchiveApi), ApiEndPoints.ArcEmpDocumentType, model);
        }
        /// <summary>
        /// Edit Arc Emp Document Type
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<EmpDocumentTypeModel>> EditArcEmpDocumentType(EmpDocumentTypeModel model, object key)
        {
            // The record key handed to Put is model.DocumentTypeCode, so the model must already
            // carry the code of the type being edited.
            return await _integrationManager.Put<EmpDocumentTypeModel, EmpDocumentTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.ArchiveApi), ApiEndPoints.ArcEmpDocumentType, model, model.DocumentTypeCode);
        }
        /// <summary>
        /// Remove ArcEmpDocumentType
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<bool>> RemoveArcEmpDocumentType(object key)
        {
            // Deletes by key on the document type endpoint; the bool in the response is whatever
            // the API reports.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.ArchiveApi), ApiEndPoints.ArcEmpDocumentType, key);
        }
        #endregion

        #region Arc Emp Request
        /// <summary>
        /// Get Arc Emp Request
        /// </summary>
        /// <param name="searchModel"></param>
        /// <returns></returns>

        public async Task<WebApiResponse<PagingResult<ArcEmpRequestModel>>> GetArcEmpRequest(ArcEmpRequestSearch searchModel)
        {
            // All paging and filter values travel inside searchModel, posted to the request search
            // endpoint.
            return await _integrationManager.Post<ArcEmpRequestSearch, PagingResult<ArcEmpRequestModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.ArchiveApi), ApiEndPoints.ArcEmpRequestSearch, searchModel);
        }
        /// <summary>
        /// Grid search over employee documents: unlike GetArcEmpDocument it posts a search model
        /// and returns a paged ArcEmpDocumentGridModel result instead of a plain list.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ArcEmpDocumentGridModel>>> GetEmpDocument(ArcEmpDocumentSearch searchModel)
        {
            return await _integrationManager.Post<ArcEmpDocumentSearch, PagingResult<ArcEmpDocumentGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.ArchiveApi), ApiEndPoints.ArcEmpDocumentSearch, searchModel);
        }
        #endregion

        #region Arc Emp Document

        /// <summary>
        /// Get Arc Emp Document
        /// </summary>
        /// <returns></returns>
        public async Task<WebApiResponse<List<EmpDocumentModel>>> GetArcEmpDocument(int? srchEmployeeId, int? srchDocumentTypeCode, bool showDocumentNotAvailable)
        {
            // Null filters are sent as 0 rather than left out, so the API always receives all
            // three keys; for example srchEmployeeId null and srchDocumentTypeCode 5 give
            // employeeCode 0 and documentTypeCode 5. The employee id travels under the name
            // employeeCode.
            var param = new Dictionary<string, object>
            {
                {"employeeCode", srchEmployeeId ?? 0 },
                {"documentTypeCode", srchDocumentTypeCode ?? 0 },
                {"showDocumentNotAvailable", showDocumentNotAvailable }
            };

            // The dictionary goes to the manager's Get with the ArcEmpDocument endpoint; how it is
            // placed in the request is decided by the manager.
            return await _integrationManager.Get<List<EmpDocumentModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.ArchiveApi), ApiEndPoints.ArcEmpDocument, param);
        }
        /// <summary>
        /// Same filters as GetArcEmpDocument plus the caller's clientCode, branchId and branchName,
        /// sent to the GetForEmployeeProfile endpoint instead.
        /// </summary>
        public async Task<WebApiResponse<List<EmpDocumentModel>>> GetForEmployeeProfile(int? srchEmployeeId, int? srchDocumentTypeCode, int clientCode,
            int branchId, string branchName, bool showDocumentNotAvailable)
        {
            // Only the two nullable ids fall back to 0; branchName is passed as given, null
            // included.
            var param = new Dictionary<string, object>
            {
                {"employeeCode", srchEmployeeId ?? 0 },
                {"documentTypeCode", srchDocumentTypeCode ?? 0 },
                { "clientCode", clientCode },
                { "branchId", branchId },
                { "branchName", branchName },
                {"showDocumentNotAvailable", showDocumentNotAvailable}
            };

            return await _integrationManager.Get<List<EmpDocumentModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.ArchiveApi), ApiEndPoints.GetForEmployeeProfile, param);
        }
        /// <summary>
        /// Get Arc Emp Document
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<EmpDocumentModel>> GetArcEmpDocument(object key, int clientCode, int branchId, string branchName)
        {
            // Sends the key under the name id together with the caller's client and branch values;
            // RemoveArcEmpDocument builds the same four keys.
            var param = new Dictionary<string, object>
            {
                {"id", key },
                { "clientCode", clientCode },
                { "branchId", branchId },
                { "branchName", branchName }
            };
            // Uses ArcEmpDocumentGetById, a separate endpoint from the ArcEmpDocument route used
            // for add, edit and remove.
            return await _integrationManager.Get<EmpDocumentModel>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.ArchiveApi), ApiEndPoints.ArcEmpDocumentGetById, param);
        }
        /// <summary>
        /// Add Arc Emp Document
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>

        public async Task<WebApiResponse<EmpDocumentModel>> AddArcEmpDocument(EmpDocumentModel model)
        {
            // Posts a single document; AddArcEmpDocumentList is the batch form.
            return await _integrationManager.Post<EmpDocumentModel, EmpDocumentModel>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.ArchiveApi), ApiEndPoints.ArcEmpDocument, model);
        }
        public async Task<WebApiResponse<EmpDocumentModel>> AddArcEmpDocumentList(List<EmpDocumentModel> empDocumentList)
        {
            // Posts the whole list in one request to ArcEmpDocumentAddList, and the response is
            // read as one EmpDocumentModel, not a list; an empty list is sent as it is.
            return await _integrationManager.Post<List<EmpDocumentModel>, EmpDocumentModel>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.ArchiveApi), ApiEndPoints.ArcEmpDocumentAddList, empDocumentList);
        }
        /// <summary>
        /// Edit Arc Emp Document
        /// </summary>
        /// <param name="model"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<EmpDocumentModel>> EditArcEmpDocument(EmpDocumentModel model, object key)
        {
            // As with document types, the key given to Put comes from model.DocumentCode, so the
            // model must carry the code of the document being changed.
            return await _integrationManager.Put<EmpDocumentModel, EmpDocumentModel>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.ArchiveApi), ApiEndPoints.ArcEmpDocument, model, model.DocumentCode);
        }
        /// <summary>
        /// Remove ArcEmpDocument
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<WebApiResponse<bool>> RemoveArcEmpDocument(object key, int clientCode, int branchId, string branchName)
        {
            // Delete receives this dictionary in place of a bare key, so the client and branch
            // values go along with the id.
            var param = new Dictionary<string, object>
            {
                {"id", key },
                { "clientCode", clientCode },
                { "branchId", branchId },
                { "branchName", branchName }
            };
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.ArchiveApi), ApiEndPoints.ArcEmpDocument, param);
        }
        #endregion
    }


    /// <summary>
    /// Route paths relative to the archive API for the company archive; each property returns a
    /// constant string, either a bare controller name or Controller/Action.
    /// </summary>
    public static class ApiArchiveCompanyEndPoints
    {
        #region Category
        /// <summary>
        /// Bare controller name with no action, unlike the named actions listed after it in this
        /// region.
        /// </summary>
        public static string Category { get { return "Category"; } }
        public static string GetAllCategorySearch { get { return "Category/GetAllCategorySearch"; } }
        public static string GetCategoryList { get { return "Category/GetCategoryList"; } }
        public static string GetNextSerialCategory { get { return "Category/GetNextSerialCategory"; } }
        public static string GetCategoryWithContryAndCityList { get { return "Category/GetCategoryWithContryAndCityList"; } }
        #endregion

        #region Project
        public static string Project { get { return "Project"; } }
        public static string GetAllProjectSearch { get { return "Project/GetAllProjectSearch"; } }
        public static string GetProjectList { get { return "Project/GetProjectList"; } }
        public static string GetProjectNextSerial { get { return "Project/GetProjectNextSerial"; } }
        public static string GetProjectPrivilegeGroup { get { return "Project/GetProjectPrivilegeGroup"; } }
        public static string SaveProjectPrivilegeGroup { get { return "Project/SaveProjectPrivilegeGroup"; } }
        public static string RemoveProjectPrivilegeGroup { get { return "Project/RemoveProjectPrivilegeGroup"; } }

        #endregion

        #region ArcCorpDocumentType
        /// <summary>
        /// Corporate document types follow the same layout as projects: base route, search, list,
        /// next serial and three privilege group actions.
        /// </summary>
        public static string ArcCorpDocumentType { get { return "ArcCorpDocumentType"; } }
        public static string GetAllArcCorpDocumentTypeSearch { get { return "ArcCorpDocumentType/GetAllArcCorpDocumentTypeSearch"; } }
        public static string GetArcCorpDocumentTypeList { get { return "ArcCorpDocumentType/GetArcCorpDocumentTypeList"; } }
        public static string GetArcCorpDocumentTypeNextSerial { get { return "ArcCorpDocumentType/GetArcCorpDocumentTypeNextSerial"; } }

        public static string GetDocumentTypePrivilegeGroup { get { return "ArcCorpDocumentType/GetDocumentTypePrivilegeGroup"; } }
        public static string SaveDocumentTypePrivilegeGroup { get { return "ArcCorpDocumentType/SaveDocumentTypePrivilegeGroup"; } }
        public static string RemoveDocumentTypePrivilegeGroup { get { return "ArcCorpDocumentType/RemoveDocumentTypePrivilegeGroup"; } }

        #endregion

        #region ArchiveCommon
        /// <summary>
        /// ArchiveCommon has no bare controller entry; each property names a lookup action
        /// directly.
        /// </summary>
        public static string GetCountryList { get { return "ArchiveCommon/GetCountryList"; } }
        public static string GetCityList { get { return "ArchiveCommon/GetCityList"; } }
        public static string GetCityById { get { return "ArchiveCommon/GetCityById"; } }

        public static string GetUserTypeAll { get { return "ArchiveCommon/GetUserTypeAll"; } }
        public static string GetAllSecurityGroup { get { return "ArchiveCommon/GetAllSecurityGroup"; } }
        public static string GetSecurityUserByGroupCode { get { return "ArchiveCommon/GetSecurityUserByGroupCode"; } }
        public static string GetPrivilegeGroupUserDetail { get { return "ArchiveCommon/GetPrivilegeGroupUserDetail"; } }

        #endregion

        #region ProjectDocument
        public static string ProjectDocument { get { return "ProjectDocument"; } }
        public static string GetAllProjectDocumentSearch { get { return "ProjectDocument/GetAllProjectDocumentSearch"; } }
        public static string GetProjectDocumentList { get { return "ProjectDocument/GetProjectDocumentList"; } }
        public static string GetProjectDocumentNextSerial { get { return "ProjectDocument/GetProjectDocumentNextSerial"; } }
        /// <summary>
        /// The property name differs from its path, which ends in GetDetail; callers use the name,
        /// while the server receives the path.
        /// </summary>
        public static string GetProjectDocumenGetDetail { get { return "ProjectDocument/GetDetail"; } }

        /// <summary>
        /// These lookups narrow step by step, from country to city to category to project, and are
        /// all served by the ProjectDocument controller.
        /// </summary>
        public static string GetProjectListByPrivileg { get { return "ProjectDocument/GetProjectListByPrivileg"; } }
        public static string GetDocomentTypeListByPrivileg { get { return "ProjectDocument/GetDocomentTypeListByPrivileg"; } }
        public static string GetCityListByCountryAndPrivileg { get { return "ProjectDocument/GetCityListByCountryAndPrivileg"; } }
        public static string GetCategoryListByCity { get { return "ProjectDocument/GetCategoryListByCity"; } }
        public static string GetProjectListByCategory { get { return "ProjectDocument/GetProjectListByCategory"; } }
        public static string GetProjectDocumentCustomData { get { return "ProjectDocument/GetProjectDocumentCustomData"; } }
        public static string AddRequestProjectDocument { get { return "ProjectDocument/AddRequestProjectDocument"; } }

        #endregion

        #region Request Document

        /// <summary>
        /// Request Document likewise has no bare controller entry; search, save and custom data
        /// each have their own action.
        /// </summary>
        public static string GetAllRequestDocumentSearch { get { return "RequestDocument/GetAllRequestDocumentSearch"; } }
        public static string SaveRequestDocumentFiles { get { return "RequestDocument/SaveRequestDocumentFiles"; } }

        public static string GetRequestDocumentCustomData { get { return "RequestDocument/GetRequestDocumentCustomData"; } }

        #endregion

        #region Approve Document
        public static string GetAllApproveDocumentSearch { get { return "ApproveDocument/GetAllApproveDocumentSearch"; } }
        /// <summary>
        /// Here too the name and the path differ: the path ends in SaveApproveRequest, not
        /// SaveApproveDocumentRequest.
        /// </summary>
        public static string SaveApproveDocumentRequest { get { return "ApproveDocument/SaveApproveRequest"; } }
        public static string GetApproveDocumentCustomData { get { return "ApproveDocument/GetApproveDocumentCustomData"; } }

        #endregion

    }
}
