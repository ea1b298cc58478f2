/*
 * Forwards workflow settings calls to the ERP API of the current user's client and hands back its
 * typed WebApiResponse as the method result. The calls cover request types, document types,
 * contract and project-contract configuration, employee approval tracks, keeping types and a
 * new-hire request search. Every method resolves the target with
 * CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP) when it runs, then calls the shared
 * _integrationManager's Get, Post, Put or Delete with an ApiEndPoints constant plus a body, a key
 * or a parameter dictionary. No state is kept between calls, so no call order is required.
 */
using BLL.WorkFlow;
using Kendo.Mvc.Extensions;
using Models.Dashboard;
using Models.Attendance;
using Models.Base;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using BLL.Common;
using Models.Common;
using Models.Personal;
using Models.SSTWebClients;
using Models.WorkFlow;
using SST.Integration;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using Models.WorkFlow.ApiDto;
using ERPWeb.Helper;

namespace ERPWeb.Areas.WorkFlow
{
    public partial class ApiWorkFlowService : IApiWorkFlowService
    {
        #region Settings
        #region RequestType
        /// <summary>
        /// The id given to Put is read from model.RequestTypeId, so the model must carry the id of
        /// the request type being edited; the reply is typed as a single ApiRequestTypeModel.
        /// </summary>
        public async Task<WebApiResponse<ApiRequestTypeModel>> EditRequestType(ApiRequestTypeModel model, object key)
        {
            return await _integrationManager.Put<ApiRequestTypeModel, ApiRequestTypeModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.RequestType, model, model.RequestTypeId
            );
        }

        /// <summary>
        /// The key goes straight to Delete on the RequestType endpoint, the same endpoint that
        /// GetRequestType and EditRequestType use; the bool payload is the value the call returns.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveRequestType(object key)
        {
            return await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.RequestType, key
            );
        }


        /// <summary>
        /// Reads every request type with no argument from GetRequestTypeList;
        /// GetRequestTypesWithoutAcademic uses the same endpoint but adds a key.
        /// </summary>
        public async Task<WebApiResponse<IList<ApiRequestTypeModel>>> GetRequestTypeList()
        {
            return await _integrationManager.Get<IList<ApiRequestTypeModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetRequestTypeList
            );
        }

        /// <summary>
        /// Uses the same GetRequestTypeList endpoint as GetRequestTypeList and only adds key as the
        /// argument, so any narrowing of the list happens on the ERP side, not in this method.
        /// </summary>
        public async Task<WebApiResponse<IList<ApiRequestTypeModel>>> GetRequestTypesWithoutAcademic(object key)
        {
            return await _integrationManager.Get<IList<ApiRequestTypeModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetRequestTypeList, key
            );
        }

        /// <summary>
        /// Reads from a separate GetRequestTypesAcademic endpoint with no argument and returns the
        /// same ApiRequestTypeModel list shape as the other request-type reads.
        /// </summary>
        public async Task<WebApiResponse<IList<ApiRequestTypeModel>>> GetRequestTypesAcademic()
        {
            return await _integrationManager.Get<IList<ApiRequestTypeModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetRequestTypesAcademic
            );
        }

        /// <summary>
        /// Returns the settings as a list of ApiRequestTypeModel, the same element type that
        /// SaveRequestsSettings posts, so a caller can load, change and send back one list.
        /// </summary>
        public async Task<WebApiResponse<IList<ApiRequestTypeModel>>> GetRequestsSettings()
        {
            return await _integrationManager.Get<IList<ApiRequestTypeModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetRequestsSettings
            );
        }

        /// <summary>
        /// Reads one request type by key from the RequestType endpoint, which also serves
        /// EditRequestType and RemoveRequestType.
        /// </summary>
        public async Task<WebApiResponse<ApiRequestTypeModel>> GetRequestType(object key)
        {
            return await _integrationManager.Get<ApiRequestTypeModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.RequestType, key
            );
        }

        /// <summary>
        /// Sends the whole list in one Post. The generic arguments are IList, which the List
        /// parameter satisfies, so the reply comes back typed as IList rather than List.
        /// </summary>
        public async Task<WebApiResponse<IList<ApiRequestTypeModel>>> SaveRequestsSettings(List<ApiRequestTypeModel> model)
        {
            return await _integrationManager.Post<IList<ApiRequestTypeModel>, IList<ApiRequestTypeModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.SaveRequestsSettings, model
            );
        }

        /// <summary>
        /// Reads the notification e-mail setup for key. SaveSendNotificationEmailSetup posts the
        /// same SendEmailSetupModel shape to its own endpoint.
        /// </summary>
        public async Task<WebApiResponse<SendEmailSetupModel>> SendNotificationEmailSetup(object key)
        {
            return await _integrationManager.Get<SendEmailSetupModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.SendNotificationEmailSetup, key
            );
        }
        /// <summary>
        /// Posts the whole SendEmailSetupModel and types the reply as the same model.
        /// </summary>
        public async Task<WebApiResponse<SendEmailSetupModel>> SaveSendNotificationEmailSetup(SendEmailSetupModel model)
        {
            return await _integrationManager.Post<SendEmailSetupModel, SendEmailSetupModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.SaveSendNotificationEmailSetup, model
            );
        }

        /// <summary>
        /// Returns SubContractGroupModel items. GetSubContractGroupsAll reads a separate endpoint
        /// and returns RequestTypeGroupModel items, so the two lists are not interchangeable.
        /// </summary>
        public async Task<WebApiResponse<IList<SubContractGroupModel>>> GetSubContractGroups()
        {
            return await _integrationManager.Get<IList<SubContractGroupModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetSubContractGroups
            );
        }

        /// <summary>
        /// The element type here is RequestTypeGroupModel, unlike GetSubContractGroups, even though
        /// the method name suggests the same data.
        /// </summary>
        public async Task<WebApiResponse<IList<RequestTypeGroupModel>>> GetSubContractGroupsAll()
        {
            return await _integrationManager.Get<IList<RequestTypeGroupModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetSubContractGroupsAll
            );
        }

        /// <summary>
        /// Posts a full request-type model to the TestSendEmailTo endpoint and types the reply as
        /// ApiRequestTypeModel.
        /// </summary>
        public async Task<WebApiResponse<ApiRequestTypeModel>> TestSendEmailTo(ApiRequestTypeModel model)
        {
            return await _integrationManager.Post<ApiRequestTypeModel, ApiRequestTypeModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.TestSendEmailTo, model
            );
        }

        /// <summary>
        /// When called with no argument, isAffectOnHR defaults to true, so the flag is sent as true
        /// unless a caller passes false explicitly.
        /// </summary>
        public async Task<WebApiResponse<IList<ApiRequestTypeModel>>> GetRequestTypesByIsAffectOnHR(bool isAffectOnHR = true)
        {
            // The dictionary key is passed to Get exactly as written, so renaming the string
            // changes what the endpoint receives; every parameter dictionary below follows the
            // same pattern.
            var dictObj = new Dictionary<string, object>
                {
                    { "isAffectOnHR", isAffectOnHR }
                };
            return await _integrationManager.Get<IList<ApiRequestTypeModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetRequestTypesByIsAffectOnHR, dictObj
            );
        }

        /// <summary>
        /// Posts the list and types the reply as a list; unlike SaveRequestsSettings, both generic
        /// arguments are List rather than IList.
        /// </summary>
        public async Task<WebApiResponse<List<ApiRequestTypeModel>>> SaveRequestTypesClosingDate(List<ApiRequestTypeModel> models)
        {
            return await _integrationManager.Post<List<ApiRequestTypeModel>, List<ApiRequestTypeModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.SaveRequestTypesClosingDate, models
            );
        }

        #endregion

        #region  DocumentType
        /// <summary>
        /// Reads the document type list from the DocumentType endpoint as an IList.
        /// GetDocumentType_Read reads a separate grid endpoint and returns a List.
        /// </summary>
        public async Task<WebApiResponse<IList<DocumentsTypeModel>>> GetDocumentType()
        {
            return await _integrationManager.Get<IList<DocumentsTypeModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.DocumentType
            );
        }

        /// <summary>
        /// Reads from GetGridDocumentTypes with no arguments.
        /// </summary>
        public async Task<WebApiResponse<List<DocumentsTypeModel>>> GetDocumentType_Read()
        {
            return await _integrationManager.Get<List<DocumentsTypeModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetGridDocumentTypes
            );
        }

        /// <summary>
        /// Sends the whole list of document types in one Post to DocumentType, but the reply is
        /// typed as a single DocumentsTypeModel, not a list.
        /// </summary>
        public async Task<WebApiResponse<DocumentsTypeModel>> EditDocumentType(List<DocumentsTypeModel> DocumentsTypes)
        {
            return await _integrationManager.Post<List<DocumentsTypeModel>, DocumentsTypeModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.DocumentType, DocumentsTypes
            );
        }
        #endregion

        #region ContractType


        /// <summary>
        /// Reads from the ContractConfiguration endpoint, the same endpoint that
        /// EditContractConfiguration posts to.
        /// </summary>
        public async Task<WebApiResponse<IList<ContractModel>>> GetContractConfiguration()
        {
            return await _integrationManager.Get<IList<ContractModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.ContractConfiguration
            );
        }

        /// <summary>
        /// Reads contract configurations as a List from the separate GetContractConfigurations
        /// endpoint. This mirrors how GetDocumentType_Read relates to GetDocumentType.
        /// </summary>
        public async Task<WebApiResponse<List<ContractModel>>> GetContractConfiguration_Read()
        {
            return await _integrationManager.Get<List<ContractModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetContractConfigurations
            );
        }

        /// <summary>
        /// As in EditDocumentType, a list of ContractModel goes out in one Post and the reply is
        /// typed as a single ContractModel.
        /// </summary>
        public async Task<WebApiResponse<ContractModel>> EditContractConfiguration(List<ContractModel> documentsTypes)
        {
            return await _integrationManager.Post<List<ContractModel>, ContractModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.ContractConfiguration, documentsTypes
            );
        }


        #region ProjectContractType

        /// <summary>
        /// The int contractCode is boxed into the dictionary under "contractCode", and the reply is
        /// a List of ProjectContractModel.
        /// </summary>
        public async Task<WebApiResponse<List<ProjectContractModel>>> GetProjectContractByContractCode(int contractCode)
        {
            var dictObj = new Dictionary<string, object>
                {
                    { "contractCode", contractCode }
                };
            return await _integrationManager.Get<List<ProjectContractModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetProjectContractByContractCode, dictObj
            );
        }

        /// <summary>
        /// Posts the whole project-contract list in one call; the reply is typed as one
        /// ProjectContractModel rather than a list.
        /// </summary>
        public async Task<WebApiResponse<ProjectContractModel>> SaveProjectContracts(List<ProjectContractModel> projectContractList)
        {
            return await _integrationManager.Post<List<ProjectContractModel>, ProjectContractModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.SaveProjectContracts, projectContractList
            );
        }
        #endregion

        #endregion

        #region  WfEmpTrack

        /// <summary>
        /// The search criteria travel as the Post body, not as a key, and the reply is a
        /// PagingResult of ApiEmployeeTrackModel rather than a plain list.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ApiEmployeeTrackModel>>> GetEmployeeTrack_Read(SerchEmpTrackModel search)
        {
            return await _integrationManager.Post<SerchEmpTrackModel, PagingResult<ApiEmployeeTrackModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetSearchWfEmployeeTrack, search
            );
        }
        /// <summary>
        /// requestTypeId is typed object and passed as the single key argument, the same way the
        /// key-based reads above pass theirs.
        /// </summary>
        public async Task<WebApiResponse<List<ApiEmployeeTrackModel>>> GetTrackByRequestType(object requestTypeId)
        {
            return await _integrationManager.Get<List<ApiEmployeeTrackModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetTrackByRequestType, requestTypeId
            );
        }

        /// <summary>
        /// isOverLoadBudget defaults to false, so the dictionary always holds all three entries,
        /// with false when a caller leaves the flag out. GetEmpTrackOverLoadBudget sends the same
        /// three keys to a different endpoint.
        /// </summary>
        public async Task<WebApiResponse<ApiTrackModel>> GetEmployeeTrack(int employeeId, int requestTypeId , bool isOverLoadBudget = false)
        {
            var dictObj = new Dictionary<string, object>
            {
                { "employeeId", employeeId },
                { "requestTypeId", requestTypeId },
                { "isOverLoadBudget", isOverLoadBudget }
            };
            return await _integrationManager.Get<ApiTrackModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetEmployeeTrackFromWfEmpTrack, dictObj
            );
        }

        /// <summary>
        /// Sends the same two keys as GetEmployeeTrackWithCostCenterAndLevel but calls a different
        /// endpoint and types the reply as ApiTrackModel.
        /// </summary>
        public async Task<WebApiResponse<ApiTrackModel>> GetEmployeeTrackAndCostCenter(int employeeId, int requestTypeId)
        {
            var dictObj = new Dictionary<string, object>
                {
                    { "employeeId", employeeId },
                    { "requestTypeId", requestTypeId }
                };
            return await _integrationManager.Get<ApiTrackModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetEmpTrackAndCostCenterFromWfEmpTrack, dictObj
            );
        }

        /// <summary>
        /// Uses the same employeeId and requestTypeId pair as GetEmployeeTrackAndCostCenter, but
        /// the reply is typed as WfEmpTrackGetCustomModel.
        /// </summary>
        public async Task<WebApiResponse<WfEmpTrackGetCustomModel>> GetEmployeeTrackWithCostCenterAndLevel(int employeeId, int requestTypeId)
        {
            var dictObj = new Dictionary<string, object>
                {
                    { "employeeId", employeeId },
                    { "requestTypeId", requestTypeId }
                };
            return await _integrationManager.Get<WfEmpTrackGetCustomModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetEmployeeTrackWithCostCenterAndLevel, dictObj
            );
        }


        /// <summary>
        /// monthlyEffectTypeCode is nullable. When it is null, the dictionary still holds the key
        /// with a null value, and how that value is sent depends on _integrationManager.Get.
        /// </summary>
        public async Task<WebApiResponse<WfEmpTrackGetCustomModel>> GetEmpTrackAndCostCenterForMonthlyEffectsReq(int employeeId, int requestTypeId, int? monthlyEffectTypeCode)
        {
            var dictObj = new Dictionary<string, object>
                {
                    { "employeeId", employeeId },
                    { "requestTypeId", requestTypeId },
                    { "monthlyEffectTypeCode", monthlyEffectTypeCode }
                };
            return await _integrationManager.Get<WfEmpTrackGetCustomModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetEmpTrackAndCostCenterForMonthlyEffectsReq, dictObj
            );
        }


        /// <summary>
        /// Takes no employee id, so the lookup uses only the request type and the nullable effect
        /// code, which enters the dictionary even when null.
        /// </summary>
        public async Task<WebApiResponse<WfEmpTrackGetCustomModel>> GetMonthlyEffectsRequestTrackByType(int requestTypeId, int? monthlyEffectTypeCode)
        {
            var dictObj = new Dictionary<string, object>
                {
                    { "requestTypeId", requestTypeId },
                    { "monthlyEffectTypeCode", monthlyEffectTypeCode }
                };
            return await _integrationManager.Get<WfEmpTrackGetCustomModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetMonthlyEffectsRequestTrackByType, dictObj
            );
        }


        /// <summary>
        /// timePermissionCode is a nullable byte and is boxed into the dictionary as a byte or as
        /// null.
        /// </summary>
        public async Task<WebApiResponse<WfEmpTrackGetCustomModel>> GetPermissionRequestTrackByType(int requestTypeId, byte? timePermissionCode)
        {
            var dictObj = new Dictionary<string, object>
                {
                    { "requestTypeId", requestTypeId },
                    { "timePermissionCode", timePermissionCode }

                };
            return await _integrationManager.Get<WfEmpTrackGetCustomModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetPermissionRequestTrackByType, dictObj
            );
        }

        /// <summary>
        /// The nullable id is always added under "id", including when it is null.
        /// </summary>
        public async Task<WebApiResponse<CustomWfTrackEmpWithEmpDataModel>> GetForSaveWfEmployeeTrack(int? id)
        {
            var dictObj = new Dictionary<string, object>
            {
                { "id", id }
            };
            return await _integrationManager.Get<CustomWfTrackEmpWithEmpDataModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetForSaveWfEmpTrack,dictObj
            );
        }

        /// <summary>
        /// One Post carries the whole list of tracks, and the reply is typed as a List of bool.
        /// </summary>
        public async Task<WebApiResponse<List<bool>>> AddWfEmployeeTrack(List<ApiEmployeeTrackModel> model)
        {
            return await _integrationManager.Post<List<ApiEmployeeTrackModel>, List<bool>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.SaveWfEmployeeTrack, model
            );
        }

        /// <summary>
        /// Deletes through the DeleteEmployeeTrack endpoint, passing key unchanged.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveWfEmployeeTrack(object key)
        {
            return await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.DeleteEmployeeTrack,key
            );
        }

        /// <summary>
        /// The check is made with Post, so the EmpSearchWithReqCodeLst criteria travel as the body;
        /// the answer is a single bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> AreThereEmployeesAssignedToTracks(EmpSearchWithReqCodeLst search)
        {
            return await _integrationManager.Post<EmpSearchWithReqCodeLst, bool>(
                 CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.CheckEmployeesHaveTrack, search
             );
        }

        /// <summary>
        /// A single EmpSearchAndemployeeTracksLst body goes out in one Post, and the reply is a
        /// List of bool, the same shape AddWfEmployeeTrack returns.
        /// </summary>
        public async Task<WebApiResponse<List<bool>>> SaveEmpTrackBySection(EmpSearchAndemployeeTracksLst model)
        {
            return await _integrationManager.Post<EmpSearchAndemployeeTracksLst, List<bool>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.SaveWfEmpTrackBySection, model
            );
        }

        /// <summary>
        /// Both keys always go into the dictionary, and id is sent as null when it has no value.
        /// </summary>
        public async Task<WebApiResponse<CustomWfTrackEmpWithEmpDataModel>> RequestTypesDetails(int? id, int requestTypeGroupCode)
        {
            var dictObj = new Dictionary<string, object>
                {
                    { "id", id },
                    { "requestTypeGroupCode", requestTypeGroupCode }

                };
            return await _integrationManager.Get<CustomWfTrackEmpWithEmpDataModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.RequestTypesDetails, dictObj
            );
        }

        /// <summary>
        /// Sends only requestTypeGroupCode to its own endpoint and returns the same
        /// CustomWfTrackEmpWithEmpDataModel shape as RequestTypesDetails.
        /// </summary>
        public async Task<WebApiResponse<CustomWfTrackEmpWithEmpDataModel>> RequestTypesForSectionsDetails(int requestTypeGroupCode)
        {
            var dictObj = new Dictionary<string, object>
                {
                    {"requestTypeGroupCode", requestTypeGroupCode }

                };
            return await _integrationManager.Get<CustomWfTrackEmpWithEmpDataModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.RequestTypesForSectionsDetails, dictObj
            );
        }

        /// <summary>
        /// Sends the same three keys as GetEmployeeTrack, but here the flag has no default, and the
        /// reply is typed as EmployeeTrackModel instead of ApiTrackModel.
        /// </summary>
        public async Task<WebApiResponse<EmployeeTrackModel>> GetEmpTrackOverLoadBudget(int employeeId, int requestTypeId, bool isOverLoadBudget)
        {
            var dictObj = new Dictionary<string, object>
                {
                    { "employeeId", employeeId },
                    { "requestTypeId", requestTypeId },
                    { "isOverLoadBudget", isOverLoadBudget },
                };
            return await _integrationManager.Get<EmployeeTrackModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetEmpTrackOverLoadBudget, dictObj
            );
        }
        #endregion
        #region  KeepingType

        /// <summary>
        /// Reads the full keeping type list from the KeepingType endpoint with no key.
        /// </summary>
        public async Task<WebApiResponse<IList<KeepingTypesModel>>> GetKeepingTypeList()
        {
            return await _integrationManager.Get<IList<KeepingTypesModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.KeepingType
            );
        }

        /// <summary>
        /// The QuickSearchModel goes as the Post body, and the reply is a plain List rather than a
        /// PagingResult.
        /// </summary>
        public async Task<WebApiResponse<List<KeepingTypesModel>>> KeepingType_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, List<KeepingTypesModel>>(
                 CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetKeepingTypeSearch, search
            );
        }

        /// <summary>
        /// Reads one keeping type by key from the same KeepingType endpoint that the add, edit and
        /// remove methods use.
        /// </summary>
        public async Task<WebApiResponse<KeepingTypesModel>> GetKeepingType(object key)
        {
            return await _integrationManager.Get<KeepingTypesModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.KeepingType, key
            );
        }

        /// <summary>
        /// Add, read, edit and remove all share the KeepingType endpoint, so only the kind of
        /// _integrationManager call tells the operations apart.
        /// </summary>
        public async Task<WebApiResponse<KeepingTypesModel>> AddKeepingType(KeepingTypesModel model)
        {
            return await _integrationManager.Post<KeepingTypesModel, KeepingTypesModel>(
                 CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.KeepingType, model
            );
        }

        /// <summary>
        /// As in EditRequestType, the id given to Put is read from model.KeepingTypeCode, so the
        /// model must hold the code of the keeping type being edited.
        /// </summary>
        public async Task<WebApiResponse<KeepingTypesModel>> EditKeepingType(KeepingTypesModel model, object key)
        {
            return await _integrationManager.Put<KeepingTypesModel, KeepingTypesModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.KeepingType, model, model.KeepingTypeCode
            );
        }

        /// <summary>
        /// Passes key unchanged to Delete on KeepingType; the bool payload is the value the call
        /// returns.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveKeepingType(object key)
        {
            return await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.KeepingType, key
            );
        }
        #endregion
        #endregion

        #region Request Search By Section 

        // New Hires
        public async Task<WebApiResponse<PagingResult<ApiNewHireRequestModel>>> GetSearchNewHireRequest(RequestSearch searchModel)
        {
            // The RequestSearch criteria go as the Post body, and the reply is a PagingResult of
            // ApiNewHireRequestModel from the SearchNewHireRequest endpoint.
            return await _integrationManager.Post<RequestSearch, PagingResult<ApiNewHireRequestModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.SearchNewHireRequest, searchModel
            );
        }
        #endregion
    }
}
