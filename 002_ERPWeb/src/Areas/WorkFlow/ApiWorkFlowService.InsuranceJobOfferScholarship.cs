/*
 * Wraps the workflow web API for scholarship types, test types, medical insurance, back-to-work,
 * job offer, introduction letter and scholarship requests, plus a few lookup lists. It is one part
 * of the ApiWorkFlowService partial class. Each method makes one awaited call on
 * _integrationManager and returns the WebApiResponse it receives. That call carries the current
 * user's workflow base address, an ApiEndPoints route, and one of these: a key, an int id, a model
 * body, a RequestSearch or a dictionary of named values. Nothing here keeps state between calls;
 * the current-user lookup runs again on every call and only _integrationManager is shared.
 */
using AutoMapper;
using ERPWeb.Helper;
using Microsoft.AspNet.SignalR.Hubs;
using Models.Base;
using Models.SSTWebClients;
using SSTArchitectureBase.Paging;
using SST.Integration;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;

namespace ERPWeb.Areas.WorkFlow
{
    using Models = global::Models;
    public partial class ApiWorkFlowService: IApiWorkFlowService
    {
        /// <summary>
        /// Sends model as the PUT body to the scholarship-type route and takes the record key from
        /// model.ScholarshipTypeCode rather than from key, so callers must fill that code in the
        /// model; a model with ScholarshipTypeCode 5 targets record 5 whatever key holds.
        /// </summary>
        public async Task<WebApiResponse<ScholarshipTypeModel>> EditScholarshipType
        (ScholarshipTypeModel model, object key)
        {
            // checksUser: true is passed here and on the back-to-work search; every other call in
            // this file leaves that argument out.
            return await _integrationManager.Put<ScholarshipTypeModel, ScholarshipTypeModel>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
            ApiEndPoints.ScholarshipType, model, model.ScholarshipTypeCode , checksUser: true);
        }

        /// <summary>
        /// Deletes by the caller's key with no check in this method, and the bool result comes
        /// straight from the integration layer.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveScholarshipType(object key)
        {
            return await _integrationManager.Delete<bool>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
            ApiEndPoints.ScholarshipType, key);
        }

        /// <summary>
        /// Every call in this class resolves the base address per request from the current user's
        /// client through ClientApi.Workflow. A user without that API configured cannot reach
        /// any of these endpoints.
        /// </summary>
        public async Task<WebApiResponse<IList<TestTypeModel>>> GetAllTestType()
        {
            // Takes no key, so the whole TestType list is requested from the same route that
            // GEtTestType reads with a key.
            return await _integrationManager.Get<IList<TestTypeModel>>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
            ApiEndPoints.TestType);
        }

        /// <summary>
        /// Reads one test type from the TestType route, passing key through as given.
        /// </summary>
        public async Task<WebApiResponse<TestTypeModel>> GEtTestType(object key)
        {
            return await _integrationManager.Get<TestTypeModel>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
            ApiEndPoints.TestType, key);
        }

        /// <summary>
        /// POSTs a new test type and reads the reply back as a TestTypeModel, since request and
        /// response types are the same here.
        /// </summary>
        public async Task<WebApiResponse<TestTypeModel>> AddTestType
        (TestTypeModel model)
        {
            return await _integrationManager.Post<TestTypeModel, TestTypeModel>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), 
            ApiEndPoints.TestType, model);
        }
        /// <summary>
        /// As with scholarship types, the PUT key is model.TestTypeCode rather than key; unlike
        /// EditScholarshipType, checksUser is not passed.
        /// </summary>
        public async Task<WebApiResponse<TestTypeModel>> EditTestType
        (TestTypeModel model, object key)
        {
            return await _integrationManager.Put<TestTypeModel, TestTypeModel>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
            ApiEndPoints.TestType, model, model.TestTypeCode);
        }

        /// <summary>
        /// Deletes a test type by key on the same TestType route used for reads and writes.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveTestType(object key)
        {
            return await _integrationManager.Delete<bool>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
            ApiEndPoints.TestType, key);
        }

        /// <summary>
        /// Search is a POST with RequestSearch as the body, and the reply is one page of
        /// MedicalInsuranceRequestOutPutGridModel rows wrapped in PagingResult.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<MedicalInsuranceRequestOutPutGridModel>>> GetSearchMedicalInsuranceRequest
            (RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<MedicalInsuranceRequestOutPutGridModel>>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                    ApiEndPoints.SearchMedicalInsuranceRegisterRequest, searchModel);
        }

        /// <summary>
        /// Get, Add, Edit and Remove for medical insurance all use the
        /// MedicalInsuranceRegisterRequest route and differ only in the _integrationManager verb.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetMedicalInsuranceRequest(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
            ApiEndPoints.MedicalInsuranceRegisterRequest, key);
        }

        /// <summary>
        /// Add reads its reply as MasterRequestPostResponseModel rather than the posted
        /// ApiMasterRequestsModel, so the caller takes the outcome from that response type.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddMedicalInsuranceRequest
        (ApiMasterRequestsModel model)
        {
            return await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), 
            ApiEndPoints.MedicalInsuranceRegisterRequest, model);
        }
        /// <summary>
        /// The parameter key is not used. model.MasterRequestCode is the key sent in the PUT, so
        /// callers must populate it before editing.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditMedicalInsuranceRequest
        (ApiMasterRequestsModel model,object key)
        {
            return await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), 
            ApiEndPoints.MedicalInsuranceRegisterRequest, model,model.MasterRequestCode);
        }

        /// <summary>
        /// Removes by key on the shared medical insurance route; the bool is relayed unchanged.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveMedicalInsuranceRequest(object key)
        {
            return await _integrationManager.Delete<bool>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
            ApiEndPoints.MedicalInsuranceRegisterRequest, key);
        }
        /// <summary>
        /// Details come from a separate GetDetails route addressed by an int id, while
        /// GetMedicalInsuranceRequest takes an object key on the main route; both return
        /// ApiMasterRequestsModel.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetMedicalInsuranceRequestDetails
            (int id)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                    ApiEndPoints.MedicalInsuranceRegisterRequestGetDetails, id);
        }

        /// <summary>
        /// Reads the same ApiMasterRequestsModel shape by key from its own WithOutSig route; what
        /// differs in the payload is decided by that endpoint, not here.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetMedicalInsuranceWithOutSigById(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
            ApiEndPoints.GetMedicalInsuranceRegisterWithOutSigById, key);
        }

        /// <summary>
        /// Parameterless lookup that returns the list of medical insurance request statuses.
        /// </summary>
        public async Task<WebApiResponse<IList<MedicalInsuranceRequestStatusModel>>> 
            GetMedicalInsuranceRequestStatus()
        {
            return await _integrationManager.Get<IList<MedicalInsuranceRequestStatusModel>>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                    ApiEndPoints.GetMedicalInsuranceRequestStatus);
        }


        /// <summary>
        /// Searches back-to-work requests with checksUser: true; the medical insurance,
        /// introduction letter and scholarship searches do not pass it.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<BackToWorkRequestGridModel>>> 
            GetSearchBackToWorkRequest
            (RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<BackToWorkRequestGridModel>>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                    ApiEndPoints.SearchBackToWorkRequest, searchModel, checksUser: true);
        }

        /// <summary>
        /// Back-to-work methods mirror the medical insurance set: one main route for get, add, edit
        /// and remove, a GetDetails route by int id and a WithOutSig route by key.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetBackToWorkRequest(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
            ApiEndPoints.BackToWorkRequest, key);
        }

        /// <summary>
        /// POSTs a new back-to-work request and reads the reply as MasterRequestPostResponseModel.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddBackToWorkRequest
        (ApiMasterRequestsModel model)
        {
            return await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), 
            ApiEndPoints.BackToWorkRequest, model);
        }
        /// <summary>
        /// The key argument is unused. The PUT key comes from model.MasterRequestCode.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditBackToWorkRequest
        (ApiMasterRequestsModel model,object key)
        {
            return await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), 
            ApiEndPoints.BackToWorkRequest, model, model.MasterRequestCode);
        }

        /// <summary>
        /// Removes a back-to-work request by key on the BackToWorkRequest route.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveBackToWorkRequest(object key)
        {
            return await _integrationManager.Delete<bool>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
            ApiEndPoints.BackToWorkRequest, key);
        }
        /// <summary>
        /// Fetches back-to-work details by int id from the BackToWorkRequestGetDetails route.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetBackToWorkRequestDetails
            (int id)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                    ApiEndPoints.BackToWorkRequestGetDetails, id);
        }
        /// <summary>
        /// Reads a back-to-work request by key from the GetBackToWorkWithOutSigById route.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetBackToWorkWithOutSigById(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
            ApiEndPoints.GetBackToWorkWithOutSigById, key);
        }


        /// <summary>
        /// Job offer methods here have no search or remove; most of them send JobOfferCode or other
        /// named values in a dictionary instead of a single key.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetJobOfferRequest(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
            ApiEndPoints.JobOfferRequest, key);
        }

        /// <summary>
        /// Builds a one-entry dictionary and hands it to Get; the string JobOfferCode is the
        /// parameter name paired with the value, and the int returned is whatever the
        /// GetJobOfferRequestId endpoint sends back.
        /// </summary>
        public async Task<WebApiResponse<int>> GetJobOfferRequestId(int JobOfferCode)
        {
            var data = new Dictionary<string, object>()
            {
                {"JobOfferCode", JobOfferCode}
            };
            return await _integrationManager.Get<int>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                ApiEndPoints.GetJobOfferRequestId, data);
        }

        /// <summary>
        /// Takes a master request code as id and uses the GetJobOfferByMasterCode route, reaching
        /// the same record type as GetJobOfferRequest through a different code.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetJobOfferRequestByMasterCode(int id)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                ApiEndPoints.GetJobOfferByMasterCode, id);
        }

        /// <summary>
        /// Unlike the other job offer reads, this one returns a JobOfferRequestModel rather than
        /// ApiMasterRequestsModel.
        /// </summary>
        public async Task<WebApiResponse<JobOfferRequestModel>> GetRequestByJobOfferCode(int JobOfferCode)
        {
            var data = new Dictionary<string, object>()
            {
                {"JobOfferCode", JobOfferCode }
            };
            return await _integrationManager.Get<JobOfferRequestModel>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                ApiEndPoints.GetRequestByJobOfferCode, data);
        }

        /// <summary>
        /// Unlike the other Add methods, which read MasterRequestPostResponseModel, this POST reads
        /// the reply back as ApiMasterRequestsModel.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> AddJobOfferRequest(ApiMasterRequestsModel model)
        {
            return await _integrationManager.Post<ApiMasterRequestsModel, ApiMasterRequestsModel>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
            ApiEndPoints.JobOfferRequest, model);
        }

        /// <summary>
        /// Although named as an update, this goes through _integrationManager.Get with the
        /// JobOfferCode dictionary and returns an int from the UpdateDepartmentApproval route.
        /// </summary>
        public async Task<WebApiResponse<int>> UpdateDepartmentApproval(int JobOfferCode)
        {
            var data = new Dictionary<string, object>()
            {
                {"JobOfferCode", JobOfferCode }
            };
            return await _integrationManager.Get<int>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                ApiEndPoints.UpdateDepartmentApproval, data);
        }
        /// <summary>
        /// Returns the bool from the CheckValidToCancel route; the method name and route name
        /// differ, so search for CheckValidToCancel when tracing the endpoint.
        /// </summary>
        public async Task<WebApiResponse<bool>> CheckAvailableToCancel(int JobOfferCode)
        {
            var data = new Dictionary<string, object>()
            {
                {"JobOfferCode", JobOfferCode }
            };
            return await _integrationManager.Get<bool>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                ApiEndPoints.CheckValidToCancel, data);
        }

        /// <summary>
        /// Returns the bool from the CheckDepartmentApproval route for the given JobOfferCode.
        /// </summary>
        public async Task<WebApiResponse<bool>> CheckDepartmentApproval(int JobOfferCode)
        {
            var data = new Dictionary<string, object>()
            {
                {"JobOfferCode", JobOfferCode }
            };
            return await _integrationManager.Get<bool>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                ApiEndPoints.CheckDepartmentApproval, data);
        }

        /// <summary>
        /// Takes three separate values instead of a model and sends them in a dictionary through
        /// Get. The parameter names masterRequestCode, trackCode and sectionCode start lowercase,
        /// unlike JobOfferCode elsewhere, and sectionCode is passed as is, including null.
        /// </summary>
        public async Task<WebApiResponse<int>> EditJobOfferRequest(int masterRequestCode, int trackCode, string sectionCode)
        {
            var data = new Dictionary<string, object>()
            {
                {"masterRequestCode", masterRequestCode },
                {"trackCode", trackCode },
                {"sectionCode", sectionCode }
            };
            return await _integrationManager.Get<int>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                ApiEndPoints.EditJobOfferRequest, data);
        }

        /// <summary>
        /// Follows the same POST-with-RequestSearch pattern for introduction letters, returning a
        /// page of IntroductionletterRequestOutPutGridModel rows.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<IntroductionletterRequestOutPutGridModel>>> 
            GetSearchIntroductionLetterRequest
            (RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<IntroductionletterRequestOutPutGridModel>>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                    ApiEndPoints.SearchIntroductionLetterRequest, searchModel);
        }

        /// <summary>
        /// Introduction letter get, add, edit and remove share the IntroductionLetterRequest route,
        /// mirroring the other master request types.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetIntroductionLetterRequest(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
            ApiEndPoints.IntroductionLetterRequest, key);
        }

        /// <summary>
        /// POSTs a new introduction letter request and reads the reply as
        /// MasterRequestPostResponseModel.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddIntroductionLetterRequest
        (ApiMasterRequestsModel model)
        {
            return await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), 
            ApiEndPoints.IntroductionLetterRequest, model);
        }
        /// <summary>
        /// The key argument is unused. model.MasterRequestCode selects the record.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditIntroductionLetterRequest
        (ApiMasterRequestsModel model, object key)
        {
            return await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), 
            ApiEndPoints.IntroductionLetterRequest, model, model.MasterRequestCode);
        }

        /// <summary>
        /// Removes an introduction letter request by key.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveIntroductionLetterRequest(object key)
        {
            return await _integrationManager.Delete<bool>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
            ApiEndPoints.IntroductionLetterRequest, key);
        }
        /// <summary>
        /// Fetches introduction letter details by int id from the
        /// IntroductionLetterRequestGetDetails route.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetIntroductionLetterRequestDetails
            (int id)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                    ApiEndPoints.IntroductionLetterRequestGetDetails, id);
        }

        /// <summary>
        /// Reads an introduction letter by key from the GetIntroductionLetterWithOutSigById route.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetIntroductionLetterWithOutSigById(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
            ApiEndPoints.GetIntroductionLetterWithOutSigById, key);
        }
        /// <summary>
        /// Parameterless lookup of letter types, returned as an IList.
        /// </summary>
        public async Task<WebApiResponse<IList<letterTypeModel>>> GetLetterTypes()
        {
            return await _integrationManager.Get<IList<letterTypeModel>>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                    ApiEndPoints.GetLetterTypes);
        }
        /// <summary>
        /// Parameterless lookup of letter authorities, returned as an IList.
        /// </summary>
        public async Task<WebApiResponse<IList<LetterAuthorityModel>>> GetLetterAuthorities()
        {
            return await _integrationManager.Get<IList<LetterAuthorityModel>>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                    ApiEndPoints.GetLetterAuthorities);
        }
        /// <summary>
        /// Parameterless lookup of letter authentications, returned as an IList.
        /// </summary>
        public async Task<WebApiResponse<IList<LetterAuthenticationModel>>> GetLetterAuthentications()
        {
            return await _integrationManager.Get<IList<LetterAuthenticationModel>>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                    ApiEndPoints.GetLetterAuthentications);
        }
        /// <summary>
        /// Relays the request id under the parameter name id and returns the bool reply; any email
        /// sending happens behind the SendEmailAfterApprovingRequest endpoint, not in this method.
        /// </summary>
        public async Task<WebApiResponse<bool>> SendEmailAfterApprovingRequest(int id)
        {
            var param = new Dictionary<string, object>()
            {
                {"id",id }
            };
            return await _integrationManager.Get<bool>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                ApiEndPoints.SendEmailAfterApprovingRequest, param);
        }


        /// <summary>
        /// Unlike the other searches, the page rows here are full ApiMasterRequestsModel objects
        /// rather than a grid model.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchScholarshipRequest
            (RequestSearch searchModel)
        {
            return await _integrationManager.Post<RequestSearch, PagingResult<ApiMasterRequestsModel>>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                    ApiEndPoints.SearchScholarshipRequest, searchModel);
        }

        /// <summary>
        /// Scholarship request get, add, edit and remove share the ScholarshipRequest route,
        /// separate from the ScholarshipType route used for type records.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetScholarshipRequest(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
            ApiEndPoints.ScholarshipRequest, key);
        }

        /// <summary>
        /// POSTs a new scholarship request and reads the reply as MasterRequestPostResponseModel.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddScholarshipRequest
        (ApiMasterRequestsModel model)
        {
            return await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), 
            ApiEndPoints.ScholarshipRequest, model);
        }
        /// <summary>
        /// The key argument is unused. model.MasterRequestCode selects the record.
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditScholarshipRequest
        (ApiMasterRequestsModel model, object key)
        {
            return await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow), 
            ApiEndPoints.ScholarshipRequest, model, model.MasterRequestCode);
        }

        /// <summary>
        /// Removes a scholarship request by key.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveScholarshipRequest(object key)
        {
            return await _integrationManager.Delete<bool>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
            ApiEndPoints.ScholarshipRequest, key);
        }
        /// <summary>
        /// Fetches scholarship request details by int id from the ScholarshipRequestGetDetails
        /// route.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetScholarshipRequestDetails
            (int id)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                    ApiEndPoints.ScholarshipRequestGetDetails, id);
        }

        /// <summary>
        /// Reads a scholarship request by key from the GetScholarshipWithOutSigById route.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetScholarshipWithOutSigById(object key)
        {
            return await _integrationManager.Get<ApiMasterRequestsModel>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
            ApiEndPoints.GetScholarshipWithOutSigById, key);
        }

        /// <summary>
        /// Returns a List rather than the IList used by the other lookups, so callers receive the
        /// concrete type.
        /// </summary>
        public async Task<WebApiResponse<List<TargetAchievementStatusModel>>> GetAchievementStatus()
        {
            return await _integrationManager.Get<List<TargetAchievementStatusModel>>
                (CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Workflow),
                    ApiEndPoints.GetAchievementStatus);
        }
    }
}
