/*
 * Gives the web layer typed async access to the archive service's company features by forwarding
 * each call to a remote API. These features cover security and privilege groups, categories and
 * their lookups, projects, document types, project documents, document requests and approvals.
 * Every method looks up the archive API address from the current user's client when it is called.
 * It pairs that address with an endpoint constant and hands both to the one injected integration
 * manager, using the verb that fits the operation. Paged searches go out as POST bodies, and
 * scalar filters travel in a named-parameter dictionary. Results come back unchanged, wrapped in
 * WebApiResponse.
 */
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
    /// <summary>
    /// Holds no logic of its own: each method is a single pass-through call. Request building,
    /// serialization and error handling therefore all live in the integration manager and the
    /// endpoint constants. Changing an endpoint constant or a dictionary key here changes what the
    /// server receives, even though the C# signature stays the same.
    /// </summary>
    public class ApiArchiveCompanyService : IApiArchiveCompanyService
    {
        // *********************************************************************
        #region Declaration
        private readonly IIntegrationManager _integrationManager;
        private const string _dateTimeFormat = "MM/dd/yyyy HH:mm:ss";
        #endregion

        // *********************************************************************
        #region "Ctor(s)"
        public ApiArchiveCompanyService(IIntegrationManager integrationManager)
        {
            // The manager is the only collaborator, and every method below routes through it. A
            // substitute IIntegrationManager is therefore enough to exercise the whole class
            // without a live API.
            _integrationManager = integrationManager;
        }
        #endregion

        // *********************************************************************
        #region SecurityGroup


        public async Task<WebApiResponse<IList<SecurityGroupModel>>> GetAllSecurityGroup()
        {
            // The base address comes from CommonHelper.CurrentUser on each call and is never
            // cached in a field. Results therefore follow whichever user and client are current
            // when the call is made. This read sends no arguments and returns the full group list.
            return await _integrationManager.Get<IList<SecurityGroupModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
             ApiArchiveCompanyEndPoints.GetAllSecurityGroup);
        }

        public async Task<WebApiResponse<IList<SecurityUserModel>>> GetSecurityUserByGroupCode(int securityGroupCode)
        {
            // The dictionary key is the argument name the endpoint sees, not the C# parameter
            // name. Renaming the key would send an argument under a different name. For example,
            // group code 5 is sent as the pair securityGroupCode and 5.
            Dictionary<string, object> param = new() { { "securityGroupCode", securityGroupCode } };

            return await _integrationManager.Get<IList<SecurityUserModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                 ApiArchiveCompanyEndPoints.GetSecurityUserByGroupCode,
                param
           );
        }

        #endregion
        // *********************************************************************
        #region PrivilegeGroup

        public async Task<WebApiResponse<IList<int>>> GetPrivilegeGroupUserDetail(int privilegeGroupCode)
        {
            // Returns bare integer identifiers rather than user models, so callers get only the
            // ids linked to the privilege group, with no user details.
            Dictionary<string, object> param = new() { { "privilegeGroupCode", privilegeGroupCode } };

            return await _integrationManager.Get<IList<int>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                 ApiArchiveCompanyEndPoints.GetPrivilegeGroupUserDetail,
                param
           );
        }

        #endregion
        // *********************************************************************
        #region Category

        public async Task<WebApiResponse<PagingResult<CategoryGridModel>>> GetCategorys_Read(ArchiveCompanyCommonSearchModel search)
        {
            // Search reads use POST with the search model as the body and get back a PagingResult.
            // Paging and filter criteria therefore travel inside ArchiveCompanyCommonSearchModel,
            // not as separate arguments. The same model type is sent by every *_Read search method
            // in this class.
            return await _integrationManager.Post<ArchiveCompanyCommonSearchModel, PagingResult<CategoryGridModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.GetAllCategorySearch,
                search);
        }

        public async Task<WebApiResponse<CategoryModel>> GetCategory(object key)
        {
            // The key is typed object and passed to the manager untouched, so the caller decides
            // its runtime type. The Category endpoint constant is shared by get, add, edit and
            // remove; only the manager method, and so the verb, tells them apart.
            return await _integrationManager.Get<CategoryModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.Category,
                key);
        }

        public async Task<WebApiResponse<CategoryModel>> AddCategory(CategoryModel model)
        {
            // Add posts the model and returns the category as the response carries it, not the
            // instance passed in. Callers should read back the returned model.
            return await _integrationManager.Post<CategoryModel, CategoryModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.Category,
                model);
        }

        public async Task<WebApiResponse<CategoryModel>> EditCategory(CategoryModel model)
        {
            // Edit uses PUT on the same endpoint as Add. No separate key is sent, so the model
            // itself must carry whatever identifies the record.
            return await _integrationManager.Put<CategoryModel, CategoryModel>(
              CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
              ApiArchiveCompanyEndPoints.Category,
              model);
        }

        public async Task<WebApiResponse<bool>> RemoveCategory(object key)
        {
            // The bool inside the response is the server's answer for the removal. It is separate
            // from the WebApiResponse wrapper around it, and callers need to check both.
            return await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.Category,
                key);
        }

        public async Task<WebApiResponse<IList<CategoryListModel>>> GetCategoryList()
        {
            // Parameterless list read: no body and no dictionary are sent, so the server returns
            // the whole list for this client's archive API.
            return await _integrationManager.Get<IList<CategoryListModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.GetCategoryList
            );
        }
        public async Task<WebApiResponse<IList<CategoryCustomListModel>>> GetCategoryWithContryAndCityList()
        {
            // Same shape as GetCategoryList but with its own endpoint and CategoryCustomListModel
            // items. The method name's spelling is kept as it stands, since callers bind to it.
            return await _integrationManager.Get<IList<CategoryCustomListModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.GetCategoryWithContryAndCityList
            );
        }

        public async Task<WebApiResponse<string>> GetNextSerialCategory()
        {
            // The next serial arrives as a string and is passed through as is; no parsing or
            // formatting happens in this class. Categories, projects, document types and project
            // documents each use their own next-serial endpoint.
            return await _integrationManager.Get<string>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.GetNextSerialCategory
                );
        }

        public async Task<WebApiResponse<IList<CityModel>>> GetCityList(int countryCode)
        {
            // The country code is sent under the key countryCode. GetCityListByCountryAndPrivileg
            // uses the same key with a different endpoint, so both return CityModel lists but from
            // different server routes.
            Dictionary<string, object> param = new() { { "countryCode", countryCode } };

            return await _integrationManager.Get<IList<CityModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.GetCityList,
                param
           );
        }
        public async Task<WebApiResponse<CityModel>> GetCityById(int cityCode)
        {
            // Looks up one city by code under the key cityCode and returns a single CityModel, not
            // a list.
            Dictionary<string, object> param = new() { { "cityCode", cityCode } };

            return await _integrationManager.Get<CityModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.GetCityById,
                param
           );
        }

        public async Task<WebApiResponse<IList<CountryModel>>> GetCountryList()
        {
            // Parameterless read of all countries; the countryCode that GetCityList takes is an
            // integer code.
            return await _integrationManager.Get<IList<CountryModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.GetCountryList
            );
        }

        public async Task<WebApiResponse<IList<UserTypeModel>>> GetUserTypeAll()
        {
            // Parameterless read of user types, returned as a plain list with no paging.
            return await _integrationManager.Get<IList<UserTypeModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.GetUserTypeAll
            );
        }
        #endregion
        // *********************************************************************
        #region Project

        public async Task<WebApiResponse<PagingResult<ProjectGridModel>>> GetProjects_Read(ArchiveCompanyCommonSearchModel search)
        {
            // Same POST search pattern as categories, aimed at the project search endpoint with
            // ProjectGridModel rows in the paged result.
            return await _integrationManager.Post<ArchiveCompanyCommonSearchModel, PagingResult<ProjectGridModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.GetAllProjectSearch,
                search);
        }

        public async Task<WebApiResponse<ProjectModel>> GetProject(object key)
        {
            // Project get, add, edit and remove share the Project endpoint constant, just as the
            // category methods share Category. The verb chosen by the manager call is what
            // separates them.
            return await _integrationManager.Get<ProjectModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.Project,
                key);
        }

        public async Task<WebApiResponse<ProjectModel>> AddProject(ProjectModel model)
        {
            // Returns the project model from the response rather than the one posted.
            return await _integrationManager.Post<ProjectModel, ProjectModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.Project,
                model);
        }

        public async Task<WebApiResponse<ProjectModel>> EditProject(ProjectModel model)
        {
            // PUT with the full model; the record's identity must be inside the model because no
            // key argument is sent.
            return await _integrationManager.Put<ProjectModel, ProjectModel>(
              CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
              ApiArchiveCompanyEndPoints.Project,
              model);
        }

        public async Task<WebApiResponse<bool>> RemoveProject(object key)
        {
            // Removal by an untyped key. The result's bool is the server's answer, not a local
            // check.
            return await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.Project,
                key);
        }

        public async Task<WebApiResponse<IList<ProjectListModel>>> GetProjectList()
        {
            // Unfiltered project list; compare GetProjectListByPrivileg, which has the same return
            // type but a separate endpoint.
            return await _integrationManager.Get<IList<ProjectListModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.GetProjectList
            );
        }

        public async Task<WebApiResponse<string>> GetProjectNextSerial()
        {
            // Next project serial as a string, from its own endpoint.
            return await _integrationManager.Get<string>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.GetProjectNextSerial
                );
        }
        public async Task<WebApiResponse<List<PrivilegeGroupGridDto>>> GetProjectPrivilegeGroup_Read(int projectCode)
        {
            // The project code is sent under the key entityCode, not projectCode. The
            // document-type privilege read uses the same key, so the server tells the two apart
            // only by endpoint. This method returns List, not IList.
            Dictionary<string, object> param = new() { { "entityCode", projectCode} };


            return await _integrationManager.Get<List<PrivilegeGroupGridDto>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.GetProjectPrivilegeGroup,
                param
                );
        }

        public async Task<WebApiResponse<PrivilegeGroupAddModel>> SaveProjectPrivilegeGroup(PrivilegeGroupAddModel model)
        {
            // Saving a privilege-group entry posts the add model and gets the same type back. The
            // endpoint, not the model type, decides that it belongs to projects; the document-type
            // save posts the same model type to another endpoint.
            return await _integrationManager.Post<PrivilegeGroupAddModel, PrivilegeGroupAddModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.SaveProjectPrivilegeGroup,
                model);
        }
        public async Task<WebApiResponse<bool>> RemoveProjectPrivilegeGroup(int id)
        {
            // Removes a privilege-group row by its integer id, sent as a named parameter. The
            // record removals above pass an untyped key instead.
            Dictionary<string, object> param = new() { { "id", id } };
            return await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.RemoveProjectPrivilegeGroup,
                param);
        }
        #endregion
        // *********************************************************************
        #region ArcCorpDocumentType

        public async Task<WebApiResponse<PagingResult<ArcCorpDocumentTypeGridModel>>> GetArcCorpDocumentType_Read(ArchiveCompanyCommonSearchModel search)
        {
            // POST search for document types, returning ArcCorpDocumentTypeGridModel rows in a
            // PagingResult.
            return await _integrationManager.Post<ArchiveCompanyCommonSearchModel, PagingResult<ArcCorpDocumentTypeGridModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.GetAllArcCorpDocumentTypeSearch,
                search);
        }

        public async Task<WebApiResponse<ArcCorpDocumentTypeModel>> GetArcCorpDocumentType(object key)
        {
            // Get, add, edit and remove for document types share the ArcCorpDocumentType endpoint
            // constant, with the verb separating them.
            return await _integrationManager.Get<ArcCorpDocumentTypeModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.ArcCorpDocumentType,
                key);
        }

        public async Task<WebApiResponse<ArcCorpDocumentTypeModel>> AddArcCorpDocumentType(ArcCorpDocumentTypeModel model)
        {
            // Returns the stored document type as the response carries it.
            return await _integrationManager.Post<ArcCorpDocumentTypeModel, ArcCorpDocumentTypeModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.ArcCorpDocumentType,
                model);
        }

        public async Task<WebApiResponse<ArcCorpDocumentTypeModel>> EditArcCorpDocumentType(ArcCorpDocumentTypeModel model)
        {
            // PUT with the whole model and no separate key.
            return await _integrationManager.Put<ArcCorpDocumentTypeModel, ArcCorpDocumentTypeModel>(
              CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
              ApiArchiveCompanyEndPoints.ArcCorpDocumentType,
              model);
        }

        public async Task<WebApiResponse<bool>> RemoveArcCorpDocumentType(object key)
        {
            // Removal returns the server's bool inside the wrapper.
            return await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.ArcCorpDocumentType,
                key);
        }

        public async Task<WebApiResponse<IList<ArcCorpDocumentTypeListModel>>> GetArcCorpDocumentTypeList()
        {
            // Unfiltered document-type list; GetDocomentTypeListByPrivileg returns the same item
            // type from another endpoint.
            return await _integrationManager.Get<IList<ArcCorpDocumentTypeListModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.GetArcCorpDocumentTypeList
            );
        }

        public async Task<WebApiResponse<string>> GetNextSerialArcCorpDocumentType()
        {
            // Next document-type serial, returned as a string.
            return await _integrationManager.Get<string>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.GetArcCorpDocumentTypeNextSerial
                );
        }
        public async Task<WebApiResponse<List<PrivilegeGroupGridDto>>> GetDocumentTypePrivilegeGroup_Read(int documentTypeCode)
        {
            // The document-type code also goes out as entityCode, matching the project privilege
            // read, so only the endpoint differs between the two.
            Dictionary<string, object> param = new() { { "entityCode", documentTypeCode } };


            return await _integrationManager.Get<List<PrivilegeGroupGridDto>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.GetDocumentTypePrivilegeGroup,
                param
                );
        }

        public async Task<WebApiResponse<PrivilegeGroupAddModel>> SaveDocumentTypePrivilegeGroup(PrivilegeGroupAddModel model)
        {
            // Same model type and verb as SaveProjectPrivilegeGroup; only the endpoint constant
            // differs.
            return await _integrationManager.Post<PrivilegeGroupAddModel, PrivilegeGroupAddModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.SaveDocumentTypePrivilegeGroup,
                model);
        }
        public async Task<WebApiResponse<bool>> RemoveDocumentTypePrivilegeGroup(int id)
        {
            Dictionary<string, object> param = new() { { "id", id } };
            // Removes a document-type privilege row by integer id under the key id.
            return await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.RemoveDocumentTypePrivilegeGroup,
                param);
        }
        #endregion
        // *********************************************************************

        #region ProjectDocument
        public async Task<WebApiResponse<PagingResult<ProjectDocumentGridModel>>> GetProjectDocuments_Read(ArchiveCompanyCommonSearchModel search)
        {
            // POST search for project documents with ProjectDocumentGridModel rows.
            return await _integrationManager.Post<ArchiveCompanyCommonSearchModel, PagingResult<ProjectDocumentGridModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.GetAllProjectDocumentSearch,
                search);
        }

        public async Task<WebApiResponse<ProjectDocumentModel>> GetProjectDocument(object key)
        {
            // Fetches a project document by untyped key from the shared ProjectDocument endpoint.
            return await _integrationManager.Get<ProjectDocumentModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.ProjectDocument,
                key);
        }
        public async Task<WebApiResponse<ProjectDocumentDetailModel>> GetProjectDocumentDetail(int id)
        {
            // Unlike GetProjectDocument, this sends an integer id under the key id to a separate
            // detail endpoint, whose constant name stands as written. It returns
            // ProjectDocumentDetailModel rather than ProjectDocumentModel.
            Dictionary<string, object> param = new() { { "id", id } };
            return await _integrationManager.Get<ProjectDocumentDetailModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.GetProjectDocumenGetDetail,
                param);
        }
        public async Task<WebApiResponse<ProjectDocumentModel>> AddProjectDocument(ProjectDocumentModel model)
        {
            // Posts a new project document and returns the response's copy.
            return await _integrationManager.Post<ProjectDocumentModel, ProjectDocumentModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.ProjectDocument,
                model);
        }

        public async Task<WebApiResponse<ProjectDocumentModel>> EditProjectDocument(ProjectDocumentModel model)
        {
            // PUT on the shared ProjectDocument endpoint; the model must identify the record.
            return await _integrationManager.Put<ProjectDocumentModel, ProjectDocumentModel>(
              CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
              ApiArchiveCompanyEndPoints.ProjectDocument,
              model);
        }

        public async Task<WebApiResponse<bool>> RemoveProjectDocument(object key)
        {
            // Removal by untyped key; the bool comes from the server.
            return await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.ProjectDocument,
                key);
        }

        public async Task<WebApiResponse<string>> GetProjectDocumentNextSerial()
        {
            // Next project-document serial as a string.
            return await _integrationManager.Get<string>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.GetProjectDocumentNextSerial
                );
        }

        public async Task<WebApiResponse<IList<ProjectListModel>>> GetProjectListByPrivileg()
        {
            // No user or filter argument is passed. The only per-user input is the API address
            // resolved from the current user.
            return await _integrationManager.Get<IList<ProjectListModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.GetProjectListByPrivileg
            );
        }

        public async Task<WebApiResponse<IList<ArcCorpDocumentTypeListModel>>> GetDocomentTypeListByPrivileg()
        {
            // Same approach as GetProjectListByPrivileg, returning document types; the name's
            // spelling is kept as it stands.
            return await _integrationManager.Get<IList<ArcCorpDocumentTypeListModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.GetDocomentTypeListByPrivileg
            );
        }
        public async Task<WebApiResponse<IList<CityModel>>> GetCityListByCountryAndPrivileg(int countryCode)
        {
            // The first step of a lookup chain: a country code gives cities, then
            // GetCategoryListByCity turns a city code into categories, and
            // GetProjectListByCategory turns a category code into projects.
            Dictionary<string, object> param = new() { { "countryCode", countryCode } };

            return await _integrationManager.Get<IList<CityModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.GetCityListByCountryAndPrivileg,
                param
           );
        }

        public async Task<WebApiResponse<IList<CategoryModel>>> GetCategoryListByCity(int cityCode)
        {
            // Sends cityCode and returns full CategoryModel items, not the lighter
            // CategoryListModel used by GetCategoryList.
            Dictionary<string, object> param = new() { { "cityCode", cityCode } };
            return await _integrationManager.Get<IList<CategoryModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.GetCategoryListByCity,
                param
              );
        }

        public async Task<WebApiResponse<IList<ProjectModel>>> GetProjectListByCategory(int categoryCode)
        {
            // Sends categoryCode and returns full ProjectModel items, unlike GetProjectList's
            // ProjectListModel items.
            Dictionary<string, object> param = new() { { "categoryCode", categoryCode } };
            return await _integrationManager.Get<IList<ProjectModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.GetProjectListByCategory,
                param
              );
        }
        public async Task<WebApiResponse<ProjectDocumentCustomDataModel>> GetProjectDocumentCustomData()
        {
            // Parameterless read of one ProjectDocumentCustomDataModel object, not a list.
            return await _integrationManager.Get<ProjectDocumentCustomDataModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.GetProjectDocumentCustomData
              );
        }

        public async Task<WebApiResponse<bool>> AddRequestProjectDocument(int projectDocumentCode)
        {
            // Only the project document code is sent; there is no body model.
            Dictionary<string, object> param = new() { { "projectDocumentCode", projectDocumentCode } };
            // Uses the single-type Post overload with the parameter dictionary, so the server
            // receives projectDocumentCode as a named argument and answers with a bool.
            return await _integrationManager.Post<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.AddRequestProjectDocument,
                param
              );
        }

        #endregion
        // *********************************************************************

        #region RequestDocument        
        public async Task<WebApiResponse<PagingResult<RequestDocumentGridModel>>> GetRequestDocument_Read(ArchiveCompanyCommonSearchModel search)
        {
            // POST search for request documents, with RequestDocumentGridModel rows in the paged
            // result.
            return await _integrationManager.Post<ArchiveCompanyCommonSearchModel, PagingResult<RequestDocumentGridModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.GetAllRequestDocumentSearch,
                search);
        }

        public async Task<WebApiResponse<RequestDocumentCustomDataModel>> GetRequestDocumentCustomData(int requestDocumentCode)
        {
            // Sends requestDocumentCode; the approval custom-data read below uses the same key
            // with a different endpoint.
            Dictionary<string, object> param = new() { { "requestDocumentCode", requestDocumentCode } };
            return await _integrationManager.Get<RequestDocumentCustomDataModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.GetRequestDocumentCustomData,
                param
              );
        }

        public async Task<WebApiResponse<bool>> SaveRequestDocumentFiles(RequestDocumentSaveModel model)
        {
            // Posts the save model and gets back only a bool. No saved record is returned to the
            // caller.
            return await _integrationManager.Post<RequestDocumentSaveModel, bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.SaveRequestDocumentFiles,
                model
              );
        }
        #endregion
        // *********************************************************************
        #region ApproveDocument  

        public async Task<WebApiResponse<PagingResult<ApproveDocumentGridModel>>> GetApproveDocument_Read(ArchiveCompanyCommonSearchModel search)
        {
            // POST search for documents awaiting approval, with ApproveDocumentGridModel rows.
            return await _integrationManager.Post<ArchiveCompanyCommonSearchModel, PagingResult<ApproveDocumentGridModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.GetAllApproveDocumentSearch,
                search);
        }

        public async Task<WebApiResponse<ApproveDocumentCustomDataModel>> GetApproveDocumentCustomData(int requestDocumentCode)
        {
            // Takes a request document code under the key requestDocumentCode, so approval data is
            // looked up by the request's code.
            Dictionary<string, object> param = new() { { "requestDocumentCode", requestDocumentCode } };
            return await _integrationManager.Get<ApproveDocumentCustomDataModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.GetApproveDocumentCustomData,
                param
              );
        }

        public async Task<WebApiResponse<bool>> SaveApproveDocument(ApproveDocumentModel approveDocument)
        {
            // Posts the approval model to the approve-request endpoint and returns the server's
            // bool. The caller gets no updated record back.
            return await _integrationManager.Post<ApproveDocumentModel, bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ArchiveApi),
                ApiArchiveCompanyEndPoints.SaveApproveDocumentRequest,
                approveDocument
              );
        }
        #endregion
    }
}
