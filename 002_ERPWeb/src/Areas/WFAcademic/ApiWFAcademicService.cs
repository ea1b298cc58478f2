/*
 * Forwards the academic workflow operations of the web layer to the remote PsyPortal API through
 * one IIntegrationManager, adding no logic of its own beyond shaping arguments. Every call
 * resolves the base address afresh from
 * CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), so a current user must exist
 * whenever a method runs. Lookup tables get list, keyed read, add, edit and delete calls. Request
 * kinds such as research profile, publication, committee and award also get paged searches, detail
 * reads, reads without signatures and searches filtered by one extra named parameter. Edit calls
 * send the model's own code property as the record key rather than their key argument. Responses
 * and exceptions from the manager reach the caller unchanged.
 */
using Models.ERP;
using Models.WorkFlow;
using SST.Integration;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using ERPWeb.Helper;
using SSTArchitectureBase.Paging;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.ApiDto;
using Models.Personal;
using Models.SSTWebClients;

namespace ERPWeb.Areas.WFAcademic
{
    /// <summary>
    /// Holds no state of its own apart from the injected manager, and no method keeps anything
    /// between calls. Every public member follows one shape. It picks the HTTP verb on the manager
    /// and passes the PsyPortal base address and an ApiEndPoints constant. It then passes a key, a
    /// body, a parameter dictionary, or a body plus dictionary, and ends with the same literal true
    /// argument. Return types must match the IApiWFAcademicService declarations exactly, since the
    /// class implements that interface. A signature change here therefore has to be made in the
    /// interface at the same time.
    /// </summary>
    public class ApiWFAcademicService : IApiWFAcademicService
    {
        /// <summary>
        /// Custom pattern used only by GetSubContractGroupForEmployee to turn its DateTime into
        /// text. It gives a two-digit month, a two-digit day, a four-digit year, then a 24-hour
        /// time with seconds, and no fraction of a second or offset. Single-digit parts are
        /// zero-padded, so month 3 renders as 03 and 2:07:09 in the afternoon renders as 14:07:09.
        /// Milliseconds and time-zone information are dropped, so two values that differ only in
        /// those parts produce the same string. Editing the pattern changes what the remote
        /// endpoint receives on every subcontract lookup.
        /// </summary>
        private const string _dateTimeFormat = "MM/dd/yyyy HH:mm:ss";

        /// <summary>
        /// The one collaborator that performs every remote call of this class; no method here
        /// builds HTTP requests or serialises data itself. It is a public property with a public
        /// setter, so code holding the concrete class can replace it after construction. Each
        /// method reads the property at the moment it runs, so every call started after a
        /// replacement uses the new manager. Calls already in flight keep the instance they read.
        /// </summary>
        public IIntegrationManager _integrationManager { get; set; }

        /// <summary>
        /// Takes the manager as the only dependency and does nothing else. It makes no null check,
        /// so a null argument is accepted here and only surfaces as a NullReferenceException when a
        /// method first uses the property. The current user is not read at construction. It is read
        /// inside each method instead, so creating the service does not depend on a user being
        /// present, but every later call does.
        /// </summary>
        public ApiWFAcademicService(IIntegrationManager integrationManager)
        {
            // Stores the reference exactly as given. That same instance is then shared by every
            // call on this service until the property is reassigned, so any per-instance state the
            // manager keeps is shared across all of these methods.
            _integrationManager = integrationManager;
        }

        /// <summary>
        /// Fetches the track types for one employee and one request type. It sends both integers as
        /// named parameters to the GetAcademicTrackType endpoint and returns the manager's wrapped
        /// list. Neither value is checked, so zero or negative numbers go to the remote side
        /// unchanged, and the endpoint alone decides how they are treated. The call is awaited
        /// directly without any try block. Any exception thrown by the manager, or by resolving the
        /// current user's client, therefore propagates to the caller.
        /// </summary>
        public async Task<WebApiResponse<List<AcademicTrackTypeModel>>> GetAcademicTrackType(int employeeCode, int requestTypeId)
        {
            // The dictionary keys are the parameter names handed to the manager, written in the
            // same lower-camel form as the C# arguments. Changing a key string changes what the
            // manager receives, and the compiler cannot detect the mismatch. The values are boxed
            // into object, so the two ints travel as Int32 values for the manager to format. The
            // collection initializer calls Add, so writing the same key twice would throw
            // ArgumentException at run time.
            var param = new Dictionary<string, object>
            {
                { "employeeCode", employeeCode},
                { "requestTypeId", requestTypeId}
            };
            // The base address is looked up from the current user's client on every call rather
            // than cached in a field. If CommonHelper.CurrentUser is null, reading its Client
            // throws before the manager is called, and no request is made. The endpoint constant
            // selects the route, the dictionary supplies the parameters, and the trailing true is
            // passed through unchanged, as in every other method of this class.
            return await _integrationManager.Get<List<AcademicTrackTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.GetAcademicTrackType, param, true);
        }

        /// <summary>
        /// Looks up the subcontract groups that apply to an employee for a request type as of a
        /// given moment. The DateTime is converted to text before the dictionary is built, so the
        /// manager receives a string and never applies its own date formatting. A value of any
        /// DateTimeKind is written as its clock reading, with no conversion to UTC or local time.
        /// DateTime.MinValue, or an unset date, is not rejected. It goes out as 01/01/0001
        /// 00:00:00.
        /// </summary>
        public async Task<WebApiResponse<List<SubContractGroupModel>>> GetSubContractGroupForEmployee(int employeeCode, int requestTypeId, DateTime requestDate)
        {
            // InvariantCulture matters because, in a custom pattern, the slash and colon stand for
            // the culture's date and time separators. Without it, a server running under a culture
            // with dots or dashes as separators would send a differently shaped string. A culture
            // whose default calendar is not Gregorian could also change the year digits. Together,
            // the constant and this culture make the output independent of the thread's current
            // culture.
            string requestDateStr = requestDate.ToString(_dateTimeFormat, CultureInfo.InvariantCulture);
            // The formatted string is stored under requestDate, next to the two integer
            // identifiers, so this dictionary mixes int and string values. Keys must stay unique,
            // because the initializer uses Add and a repeated key throws. The date key is the only
            // value here that was transformed before sending. The other two pass through exactly
            // as the caller supplied them.
            var param = new Dictionary<string, object>
            {
                { "employeeCode", employeeCode},
                { "requestTypeId", requestTypeId},
                { "requestDate", requestDateStr}
            };
            // Uses the same dictionary form of Get as GetAcademicTrackType, but deserialises into
            // a List of SubContractGroupModel. Whatever the manager places in the WebApiResponse
            // is returned untouched. This method adds no check for an empty or missing list, so
            // callers that go on to request assignments must handle those cases themselves.
            return await _integrationManager.Get<List<SubContractGroupModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.GetSubContractGroupForEmployee, param, true);
        }

        /// <summary>
        /// Retrieves the assignments of one employee within one subcontract group. Unlike
        /// GetSubContractGroupForEmployee, it sends no date and no request type, only the two
        /// integer codes. Nothing here checks that the group code belongs to the employee or that
        /// the groups were fetched first. The three lookups at the top of this class can therefore
        /// be called in any order, and matching the codes is left to the caller and the remote
        /// endpoint.
        /// </summary>
        public async Task<WebApiResponse<List<AssignmentModel>>> GetAssignmentForEmployee(int employeeCode, int subContractGroupCode)
        {
            // The keys employeeCode and subContractGroupCode mirror the argument names exactly. A
            // zero or unknown code is not filtered out here and is passed along like any other
            // integer.
            var param = new Dictionary<string, object>
            {
                { "employeeCode", employeeCode},
                { "subContractGroupCode", subContractGroupCode}
            };
            // Returns the manager's response typed as a concrete List of AssignmentModel. This
            // matches the other two employee lookups but differs from the IList returned by the
            // lookup-table getters further down. Changing the collection type therefore means
            // changing the interface declaration as well.
            return await _integrationManager.Get<List<AssignmentModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.GetAssignmentForEmployee, param, true);
        }

        #region Profile Configurations

        #region AcademicResearchProfileType

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicResearchProfileTypeModel>>> GetAcademicResearchProfileType()
            => await _integrationManager.Get<IList<AcademicResearchProfileTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicResearchProfileType, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicResearchProfileTypeModel>> GetAcademicResearchProfileType(object key)
            => await _integrationManager.Get<AcademicResearchProfileTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicResearchProfileType, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicResearchProfileTypeModel>> AddAcademicResearchProfileType(AcademicResearchProfileTypeModel model)
            => await _integrationManager.Post<AcademicResearchProfileTypeModel, AcademicResearchProfileTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicResearchProfileType, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicResearchProfileTypeModel>> EditAcademicResearchProfileType(AcademicResearchProfileTypeModel model, object key)
            => await _integrationManager.Put<AcademicResearchProfileTypeModel, AcademicResearchProfileTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicResearchProfileType, model, model.ResearchProfileTypeCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicResearchProfileType(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicResearchProfileType, key, true);
        #endregion

        #region AcademicAgencyNature

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicAgencyNatureModel>>> GetAcademicAgencyNature()
            => await _integrationManager.Get<IList<AcademicAgencyNatureModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicAgencyNature, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicAgencyNatureModel>> GetAcademicAgencyNature(object key)
            => await _integrationManager.Get<AcademicAgencyNatureModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicAgencyNature, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicAgencyNatureModel>> AddAcademicAgencyNature(AcademicAgencyNatureModel model)
            => await _integrationManager.Post<AcademicAgencyNatureModel, AcademicAgencyNatureModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicAgencyNature, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicAgencyNatureModel>> EditAcademicAgencyNature(AcademicAgencyNatureModel model, object key)
            => await _integrationManager.Put<AcademicAgencyNatureModel, AcademicAgencyNatureModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicAgencyNature, model, model.AgencyNatureCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicAgencyNature(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicAgencyNature, key, true);
        #endregion

        #region AcademicAgencyType

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicAgencyTypeModel>>> GetAcademicAgencyType()
            => await _integrationManager.Get<IList<AcademicAgencyTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicAgencyType, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicAgencyTypeModel>> GetAcademicAgencyType(object key)
            => await _integrationManager.Get<AcademicAgencyTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicAgencyType, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicAgencyTypeModel>> AddAcademicAgencyType(AcademicAgencyTypeModel model)
            => await _integrationManager.Post<AcademicAgencyTypeModel, AcademicAgencyTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicAgencyType, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicAgencyTypeModel>> EditAcademicAgencyType(AcademicAgencyTypeModel model, object key)
            => await _integrationManager.Put<AcademicAgencyTypeModel, AcademicAgencyTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicAgencyType, model, model.AgencyTypeCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicAgencyType(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicAgencyType, key, true);
        #endregion

        #region AcademicAwardType

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicAwardTypeModel>>> GetAcademicAwardType()
            => await _integrationManager.Get<IList<AcademicAwardTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicAwardType, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicAwardTypeModel>> GetAcademicAwardType(object key)
            => await _integrationManager.Get<AcademicAwardTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicAwardType, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicAwardTypeModel>> AddAcademicAwardType(AcademicAwardTypeModel model)
            => await _integrationManager.Post<AcademicAwardTypeModel, AcademicAwardTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicAwardType, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicAwardTypeModel>> EditAcademicAwardType(AcademicAwardTypeModel model, object key)
            => await _integrationManager.Put<AcademicAwardTypeModel, AcademicAwardTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicAwardType, model, model.AwardTypeCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicAwardType(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicAwardType, key, true);
        #endregion

        #region AcademicBeneficiaryType

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicBeneficiaryTypeModel>>> GetAcademicBeneficiaryType()
            => await _integrationManager.Get<IList<AcademicBeneficiaryTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicBeneficiaryType, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicBeneficiaryTypeModel>> GetAcademicBeneficiaryType(object key)
            => await _integrationManager.Get<AcademicBeneficiaryTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicBeneficiaryType, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicBeneficiaryTypeModel>> AddAcademicBeneficiaryType(AcademicBeneficiaryTypeModel model)
            => await _integrationManager.Post<AcademicBeneficiaryTypeModel, AcademicBeneficiaryTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicBeneficiaryType, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicBeneficiaryTypeModel>> EditAcademicBeneficiaryType(AcademicBeneficiaryTypeModel model, object key)
            => await _integrationManager.Put<AcademicBeneficiaryTypeModel, AcademicBeneficiaryTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicBeneficiaryType, model, model.BeneficiaryTypeCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicBeneficiaryType(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicBeneficiaryType, key, true);
        #endregion

        #region AcademicScientificActivityType

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicScientificActivityTypeModel>>> GetAcademicScientificActivityType()
            => await _integrationManager.Get<IList<AcademicScientificActivityTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicScientificActivityType, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicScientificActivityTypeModel>> GetAcademicScientificActivityType(object key)
            => await _integrationManager.Get<AcademicScientificActivityTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicScientificActivityType, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicScientificActivityTypeModel>> AddAcademicScientificActivityType(AcademicScientificActivityTypeModel model)
            => await _integrationManager.Post<AcademicScientificActivityTypeModel, AcademicScientificActivityTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicScientificActivityType, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicScientificActivityTypeModel>> EditAcademicScientificActivityType(AcademicScientificActivityTypeModel model, object key)
            => await _integrationManager.Put<AcademicScientificActivityTypeModel, AcademicScientificActivityTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicScientificActivityType, model, model.ScientificActivityTypeCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicScientificActivityType(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicScientificActivityType, key, true);
        #endregion

        #region AcademicSemester

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicSemesterModel>>> GetAcademicSemester()
            => await _integrationManager.Get<IList<AcademicSemesterModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicSemester, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicSemesterModel>> GetAcademicSemester(object key)
            => await _integrationManager.Get<AcademicSemesterModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicSemester, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicSemesterModel>> AddAcademicSemester(AcademicSemesterModel model)
            => await _integrationManager.Post<AcademicSemesterModel, AcademicSemesterModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicSemester, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicSemesterModel>> EditAcademicSemester(AcademicSemesterModel model, object key)
            => await _integrationManager.Put<AcademicSemesterModel, AcademicSemesterModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicSemester, model, model.SemesterCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicSemester(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicSemester, key, true);
        #endregion

        #region AcademicSponserRole

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicSponserRoleModel>>> GetAcademicSponserRole()
            => await _integrationManager.Get<IList<AcademicSponserRoleModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicSponserRole, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicSponserRoleModel>> GetAcademicSponserRole(object key)
            => await _integrationManager.Get<AcademicSponserRoleModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicSponserRole, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicSponserRoleModel>> AddAcademicSponserRole(AcademicSponserRoleModel model)
            => await _integrationManager.Post<AcademicSponserRoleModel, AcademicSponserRoleModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicSponserRole, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicSponserRoleModel>> EditAcademicSponserRole(AcademicSponserRoleModel model, object key)
            => await _integrationManager.Put<AcademicSponserRoleModel, AcademicSponserRoleModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicSponserRole, model, model.SponserRoleCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicSponserRole(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicSponserRole, key, true);
        #endregion

        #region AcademicSubmissionStatus

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicSubmissionStatusModel>>> GetAcademicSubmissionStatus()
            => await _integrationManager.Get<IList<AcademicSubmissionStatusModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicSubmissionStatus, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicSubmissionStatusModel>> GetAcademicSubmissionStatus(object key)
            => await _integrationManager.Get<AcademicSubmissionStatusModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicSubmissionStatus, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicSubmissionStatusModel>> AddAcademicSubmissionStatus(AcademicSubmissionStatusModel model)
            => await _integrationManager.Post<AcademicSubmissionStatusModel, AcademicSubmissionStatusModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicSubmissionStatus, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicSubmissionStatusModel>> EditAcademicSubmissionStatus(AcademicSubmissionStatusModel model, object key)
            => await _integrationManager.Put<AcademicSubmissionStatusModel, AcademicSubmissionStatusModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicSubmissionStatus, model, model.SubmissionStatusCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicSubmissionStatus(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicSubmissionStatus, key, true);
        #endregion

        #region AcademicThesisType

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicThesisTypeModel>>> GetAcademicThesisType()
            => await _integrationManager.Get<IList<AcademicThesisTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicThesisType, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicThesisTypeModel>> GetAcademicThesisType(object key)
            => await _integrationManager.Get<AcademicThesisTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicThesisType, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicThesisTypeModel>> AddAcademicThesisType(AcademicThesisTypeModel model)
            => await _integrationManager.Post<AcademicThesisTypeModel, AcademicThesisTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicThesisType, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicThesisTypeModel>> EditAcademicThesisType(AcademicThesisTypeModel model, object key)
            => await _integrationManager.Put<AcademicThesisTypeModel, AcademicThesisTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicThesisType, model, model.ThesisTypeCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicThesisType(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicThesisType, key, true);
        #endregion

        #region AcademicRelevanceType

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicRelevanceTypeModel>>> GetAcademicRelevanceType()
            => await _integrationManager.Get<IList<AcademicRelevanceTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicRelevanceType, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicRelevanceTypeModel>> GetAcademicRelevanceType(object key)
            => await _integrationManager.Get<AcademicRelevanceTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicRelevanceType, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicRelevanceTypeModel>> AddAcademicRelevanceType(AcademicRelevanceTypeModel model)
            => await _integrationManager.Post<AcademicRelevanceTypeModel, AcademicRelevanceTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicRelevanceType, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicRelevanceTypeModel>> EditAcademicRelevanceType(AcademicRelevanceTypeModel model, object key)
            => await _integrationManager.Put<AcademicRelevanceTypeModel, AcademicRelevanceTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicRelevanceType, model, model.RelevanceTypeCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicRelevanceType(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicRelevanceType, key, true);
        #endregion

        #region AcademicCoExtraCurricularLocation

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicCoExtraCurricularLocationModel>>> GetAcademicCoExtraCL()
            => await _integrationManager.Get<IList<AcademicCoExtraCurricularLocationModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCoExtraCurricularLocation, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicCoExtraCurricularLocationModel>> GetAcademicCoExtraCL(object key)
            => await _integrationManager.Get<AcademicCoExtraCurricularLocationModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCoExtraCurricularLocation, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicCoExtraCurricularLocationModel>> AddAcademicCoExtraCL(AcademicCoExtraCurricularLocationModel model)
            => await _integrationManager.Post<AcademicCoExtraCurricularLocationModel, AcademicCoExtraCurricularLocationModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCoExtraCurricularLocation, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicCoExtraCurricularLocationModel>> EditAcademicCoExtraCL(AcademicCoExtraCurricularLocationModel model, object key)
            => await _integrationManager.Put<AcademicCoExtraCurricularLocationModel, AcademicCoExtraCurricularLocationModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCoExtraCurricularLocation, model, model.CoExtraCurricularLocationCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicCoExtraCL(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCoExtraCurricularLocation, key, true);
        #endregion

        #region AcademicCommitteeAuthorization

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicCommitteeAuthorizationModel>>> GetAcademicCommitteeAuthorization()
            => await _integrationManager.Get<IList<AcademicCommitteeAuthorizationModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCommitteeAuthorization, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicCommitteeAuthorizationModel>> GetAcademicCommitteeAuthorization(object key)
            => await _integrationManager.Get<AcademicCommitteeAuthorizationModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCommitteeAuthorization, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicCommitteeAuthorizationModel>> AddAcademicCommitteeAuthorization(AcademicCommitteeAuthorizationModel model)
            => await _integrationManager.Post<AcademicCommitteeAuthorizationModel, AcademicCommitteeAuthorizationModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCommitteeAuthorization, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicCommitteeAuthorizationModel>> EditAcademicCommitteeAuthorization(AcademicCommitteeAuthorizationModel model, object key)
            => await _integrationManager.Put<AcademicCommitteeAuthorizationModel, AcademicCommitteeAuthorizationModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCommitteeAuthorization, model, model.CommitteeAuthorizationCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicCommitteeAuthorization(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCommitteeAuthorization, key, true);
        #endregion

        #region AcademicCommitteeCategory

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicCommitteeCategoryModel>>> GetAcademicCommitteeCategory()
            => await _integrationManager.Get<IList<AcademicCommitteeCategoryModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCommitteeCategory, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicCommitteeCategoryModel>> GetAcademicCommitteeCategory(object key)
            => await _integrationManager.Get<AcademicCommitteeCategoryModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCommitteeCategory, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicCommitteeCategoryModel>> AddAcademicCommitteeCategory(AcademicCommitteeCategoryModel model)
            => await _integrationManager.Post<AcademicCommitteeCategoryModel, AcademicCommitteeCategoryModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCommitteeCategory, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicCommitteeCategoryModel>> EditAcademicCommitteeCategory(AcademicCommitteeCategoryModel model, object key)
            => await _integrationManager.Put<AcademicCommitteeCategoryModel, AcademicCommitteeCategoryModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCommitteeCategory, model, model.CommitteeCategoryCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicCommitteeCategory(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCommitteeCategory, key, true);
        #endregion

        #region AcademicCommitteeLevel

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicCommitteeLevelModel>>> GetAcademicCommitteeLevel()
            => await _integrationManager.Get<IList<AcademicCommitteeLevelModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCommitteeLevel, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicCommitteeLevelModel>> GetAcademicCommitteeLevel(object key)
            => await _integrationManager.Get<AcademicCommitteeLevelModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCommitteeLevel, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicCommitteeLevelModel>> AddAcademicCommitteeLevel(AcademicCommitteeLevelModel model)
            => await _integrationManager.Post<AcademicCommitteeLevelModel, AcademicCommitteeLevelModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCommitteeLevel, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicCommitteeLevelModel>> EditAcademicCommitteeLevel(AcademicCommitteeLevelModel model, object key)
            => await _integrationManager.Put<AcademicCommitteeLevelModel, AcademicCommitteeLevelModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCommitteeLevel, model, model.CommitteeLevelCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicCommitteeLevel(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCommitteeLevel, key, true);
        #endregion

        #region AcademicCommitteeRole

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicCommitteeRoleModel>>> GetAcademicCommitteeRole()
            => await _integrationManager.Get<IList<AcademicCommitteeRoleModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCommitteeRole, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicCommitteeRoleModel>> GetAcademicCommitteeRole(object key)
            => await _integrationManager.Get<AcademicCommitteeRoleModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCommitteeRole, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicCommitteeRoleModel>> AddAcademicCommitteeRole(AcademicCommitteeRoleModel model)
            => await _integrationManager.Post<AcademicCommitteeRoleModel, AcademicCommitteeRoleModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCommitteeRole, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicCommitteeRoleModel>> EditAcademicCommitteeRole(AcademicCommitteeRoleModel model, object key)
            => await _integrationManager.Put<AcademicCommitteeRoleModel, AcademicCommitteeRoleModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCommitteeRole, model, model.CommitteeRoleCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicCommitteeRole(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCommitteeRole, key, true);
        #endregion

        #region AcademicCommitteeType

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicCommitteeTypeModel>>> GetAcademicCommitteeType()
            => await _integrationManager.Get<IList<AcademicCommitteeTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCommitteeType, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicCommitteeTypeModel>> GetAcademicCommitteeType(object key)
            => await _integrationManager.Get<AcademicCommitteeTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCommitteeType, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicCommitteeTypeModel>> AddAcademicCommitteeType(AcademicCommitteeTypeModel model)
            => await _integrationManager.Post<AcademicCommitteeTypeModel, AcademicCommitteeTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCommitteeType, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicCommitteeTypeModel>> EditAcademicCommitteeType(AcademicCommitteeTypeModel model, object key)
            => await _integrationManager.Put<AcademicCommitteeTypeModel, AcademicCommitteeTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCommitteeType, model, model.CommitteeTypeCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicCommitteeType(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCommitteeType, key, true);
        #endregion

        #region AcademicCourseLevel

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicCourseLevelModel>>> GetAcademicCourseLevel()
            => await _integrationManager.Get<IList<AcademicCourseLevelModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCourseLevel, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicCourseLevelModel>> GetAcademicCourseLevel(object key)
            => await _integrationManager.Get<AcademicCourseLevelModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCourseLevel, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicCourseLevelModel>> AddAcademicCourseLevel(AcademicCourseLevelModel model)
            => await _integrationManager.Post<AcademicCourseLevelModel, AcademicCourseLevelModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCourseLevel, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicCourseLevelModel>> EditAcademicCourseLevel(AcademicCourseLevelModel model, object key)
            => await _integrationManager.Put<AcademicCourseLevelModel, AcademicCourseLevelModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCourseLevel, model, model.LevelCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicCourseLevel(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCourseLevel, key, true);
        #endregion

        #region AcademicCurricularActivityType

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicCurricularActivityTypeModel>>> GetAcademicCurricularActivityType()
            => await _integrationManager.Get<IList<AcademicCurricularActivityTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCurricularActivityType, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicCurricularActivityTypeModel>> GetAcademicCurricularActivityType(object key)
            => await _integrationManager.Get<AcademicCurricularActivityTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCurricularActivityType, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicCurricularActivityTypeModel>> AddAcademicCurricularActivityType(AcademicCurricularActivityTypeModel model)
            => await _integrationManager.Post<AcademicCurricularActivityTypeModel, AcademicCurricularActivityTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCurricularActivityType, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicCurricularActivityTypeModel>> EditAcademicCurricularActivityType(AcademicCurricularActivityTypeModel model, object key)
            => await _integrationManager.Put<AcademicCurricularActivityTypeModel, AcademicCurricularActivityTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCurricularActivityType, model, model.CurricularActivityTypeCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicCurricularActivityType(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCurricularActivityType, key, true);
        #endregion

        #region AcademicCurricularActivityCategory

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicCurricularActivityCategoryModel>>> GetAcademicCurricularActivityCategory()
            => await _integrationManager.Get<IList<AcademicCurricularActivityCategoryModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCurricularActivityCategory, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicCurricularActivityCategoryModel>> GetAcademicCurricularActivityCategory(object key)
            => await _integrationManager.Get<AcademicCurricularActivityCategoryModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCurricularActivityCategory, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicCurricularActivityCategoryModel>> AddAcademicCurricularActivityCategory(AcademicCurricularActivityCategoryModel model)
            => await _integrationManager.Post<AcademicCurricularActivityCategoryModel, AcademicCurricularActivityCategoryModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCurricularActivityCategory, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicCurricularActivityCategoryModel>> EditAcademicCurricularActivityCategory(AcademicCurricularActivityCategoryModel model, object key)
            => await _integrationManager.Put<AcademicCurricularActivityCategoryModel, AcademicCurricularActivityCategoryModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCurricularActivityCategory, model, model.CurricularActivityCategoryCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicCurricularActivityCategory(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCurricularActivityCategory, key, true);
        #endregion

        #region AcademicFundStatus

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicFundStatusModel>>> GetAcademicFundStatus()
            => await _integrationManager.Get<IList<AcademicFundStatusModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicFundStatus, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicFundStatusModel>> GetAcademicFundStatus(object key)
            => await _integrationManager.Get<AcademicFundStatusModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicFundStatus, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicFundStatusModel>> AddAcademicFundStatus(AcademicFundStatusModel model)
            => await _integrationManager.Post<AcademicFundStatusModel, AcademicFundStatusModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicFundStatus, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicFundStatusModel>> EditAcademicFundStatus(AcademicFundStatusModel model, object key)
            => await _integrationManager.Put<AcademicFundStatusModel, AcademicFundStatusModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicFundStatus, model, model.FundStatusCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicFundStatus(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicFundStatus, key, true);
        #endregion

        #region AcademicInstitute

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicInstituteModel>>> GetAcademicInstitute()
            => await _integrationManager.Get<IList<AcademicInstituteModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicInstitute, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicInstituteModel>> GetAcademicInstitute(object key)
            => await _integrationManager.Get<AcademicInstituteModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicInstitute, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicInstituteModel>> AddAcademicInstitute(AcademicInstituteModel model)
            => await _integrationManager.Post<AcademicInstituteModel, AcademicInstituteModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicInstitute, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicInstituteModel>> EditAcademicInstitute(AcademicInstituteModel model, object key)
            => await _integrationManager.Put<AcademicInstituteModel, AcademicInstituteModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicInstitute, model, model.InstituteCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicInstitute(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicInstitute, key, true);
        #endregion

        #region AcademicLogistic

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicLogisticModel>>> GetAcademicLogistic()
            => await _integrationManager.Get<IList<AcademicLogisticModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicLogistic, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicLogisticModel>> GetAcademicLogistic(object key)
            => await _integrationManager.Get<AcademicLogisticModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicLogistic, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicLogisticModel>> AddAcademicLogistic(AcademicLogisticModel model)
            => await _integrationManager.Post<AcademicLogisticModel, AcademicLogisticModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicLogistic, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicLogisticModel>> EditAcademicLogistic(AcademicLogisticModel model, object key)
            => await _integrationManager.Put<AcademicLogisticModel, AcademicLogisticModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicLogistic, model, model.LogisticCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicLogistic(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicLogistic, key, true);
        #endregion

        #region AcademicSchoolTitleType

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicSchoolTitleTypeModel>>> GetAcademicSchoolTitleType()
            => await _integrationManager.Get<IList<AcademicSchoolTitleTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicSchoolTitleType, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicSchoolTitleTypeModel>> GetAcademicSchoolTitleType(object key)
            => await _integrationManager.Get<AcademicSchoolTitleTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicSchoolTitleType, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicSchoolTitleTypeModel>> AddAcademicSchoolTitleType(AcademicSchoolTitleTypeModel model)
            => await _integrationManager.Post<AcademicSchoolTitleTypeModel, AcademicSchoolTitleTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicSchoolTitleType, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicSchoolTitleTypeModel>> EditAcademicSchoolTitleType(AcademicSchoolTitleTypeModel model, object key)
            => await _integrationManager.Put<AcademicSchoolTitleTypeModel, AcademicSchoolTitleTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicSchoolTitleType, model, model.SchoolTitleTypeCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicSchoolTitleType(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicSchoolTitleType, key, true);
        #endregion

        #region AcademicProgramTitleType

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicProgramTitleTypeModel>>> GetAcademicProgramTitleType()
            => await _integrationManager.Get<IList<AcademicProgramTitleTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicProgramTitleType, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicProgramTitleTypeModel>> GetAcademicProgramTitleType(object key)
            => await _integrationManager.Get<AcademicProgramTitleTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicProgramTitleType, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicProgramTitleTypeModel>> AddAcademicProgramTitleType(AcademicProgramTitleTypeModel model)
            => await _integrationManager.Post<AcademicProgramTitleTypeModel, AcademicProgramTitleTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicProgramTitleType, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicProgramTitleTypeModel>> EditAcademicProgramTitleType(AcademicProgramTitleTypeModel model, object key)
            => await _integrationManager.Put<AcademicProgramTitleTypeModel, AcademicProgramTitleTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicProgramTitleType, model, model.ProgramTitleTypeCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicProgramTitleType(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicProgramTitleType, key, true);
        #endregion

        #region AcademicNURole

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicNURoleModel>>> GetAcademicNURole()
            => await _integrationManager.Get<IList<AcademicNURoleModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicNURole, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicNURoleModel>> GetAcademicNURole(object key)
            => await _integrationManager.Get<AcademicNURoleModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicNURole, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicNURoleModel>> AddAcademicNURole(AcademicNURoleModel model)
            => await _integrationManager.Post<AcademicNURoleModel, AcademicNURoleModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicNURole, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicNURoleModel>> EditAcademicNURole(AcademicNURoleModel model, object key)
            => await _integrationManager.Put<AcademicNURoleModel, AcademicNURoleModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicNURole, model, model.NURoleCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicNURole(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicNURole, key, true);
        #endregion

        #region AcademicOutcomeType

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicOutcomeTypeModel>>> GetAcademicOutcomeType()
            => await _integrationManager.Get<IList<AcademicOutcomeTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicOutcomeType, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicOutcomeTypeModel>> GetAcademicOutcomeType(object key)
            => await _integrationManager.Get<AcademicOutcomeTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicOutcomeType, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicOutcomeTypeModel>> AddAcademicOutcomeType(AcademicOutcomeTypeModel model)
            => await _integrationManager.Post<AcademicOutcomeTypeModel, AcademicOutcomeTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicOutcomeType, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicOutcomeTypeModel>> EditAcademicOutcomeType(AcademicOutcomeTypeModel model, object key)
            => await _integrationManager.Put<AcademicOutcomeTypeModel, AcademicOutcomeTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicOutcomeType, model, model.OutcomeTypeCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicOutcomeType(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicOutcomeType, key, true);
        #endregion

        #region AcademicPublicationStatus

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicPublicationStatusModel>>> GetAcademicPublicationStatus()
            => await _integrationManager.Get<IList<AcademicPublicationStatusModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicPublicationStatus, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicPublicationStatusModel>> GetAcademicPublicationStatus(object key)
            => await _integrationManager.Get<AcademicPublicationStatusModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicPublicationStatus, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicPublicationStatusModel>> AddAcademicPublicationStatus(AcademicPublicationStatusModel model)
            => await _integrationManager.Post<AcademicPublicationStatusModel, AcademicPublicationStatusModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicPublicationStatus, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicPublicationStatusModel>> EditAcademicPublicationStatus(AcademicPublicationStatusModel model, object key)
            => await _integrationManager.Put<AcademicPublicationStatusModel, AcademicPublicationStatusModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicPublicationStatus, model, model.PublicationStatusCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicPublicationStatus(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicPublicationStatus, key, true);
        #endregion

        #region AcademicPublicationType

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicPublicationTypeModel>>> GetAcademicPublicationType()
            => await _integrationManager.Get<IList<AcademicPublicationTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicPublicationType, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicPublicationTypeModel>> GetAcademicPublicationType(object key)
            => await _integrationManager.Get<AcademicPublicationTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicPublicationType, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicPublicationTypeModel>> AddAcademicPublicationType(AcademicPublicationTypeModel model)
            => await _integrationManager.Post<AcademicPublicationTypeModel, AcademicPublicationTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicPublicationType, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicPublicationTypeModel>> EditAcademicPublicationType(AcademicPublicationTypeModel model, object key)
            => await _integrationManager.Put<AcademicPublicationTypeModel, AcademicPublicationTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicPublicationType, model, model.PublicationTypeCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicPublicationType(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicPublicationType, key, true);
        #endregion

        #region AcademicRecurrenceType

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicRecurrenceTypeModel>>> GetAcademicRecurrenceType()
            => await _integrationManager.Get<IList<AcademicRecurrenceTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicRecurrenceType, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicRecurrenceTypeModel>> GetAcademicRecurrenceType(object key)
            => await _integrationManager.Get<AcademicRecurrenceTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicRecurrenceType, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicRecurrenceTypeModel>> AddAcademicRecurrenceType(AcademicRecurrenceTypeModel model)
            => await _integrationManager.Post<AcademicRecurrenceTypeModel, AcademicRecurrenceTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicRecurrenceType, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicRecurrenceTypeModel>> EditAcademicRecurrenceType(AcademicRecurrenceTypeModel model, object key)
            => await _integrationManager.Put<AcademicRecurrenceTypeModel, AcademicRecurrenceTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicRecurrenceType, model, model.RecurrenceTypeCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicRecurrenceType(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicRecurrenceType, key, true);
        #endregion

        #region AcademicPGSupervisionStatus

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicPGSupervisionStatusModel>>> GetAcademicPGSupervisionStatus()
            => await _integrationManager.Get<IList<AcademicPGSupervisionStatusModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicPGSupervisionStatus, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicPGSupervisionStatusModel>> GetAcademicPGSupervisionStatus(object key)
            => await _integrationManager.Get<AcademicPGSupervisionStatusModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicPGSupervisionStatus, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicPGSupervisionStatusModel>> AddAcademicPGSupervisionStatus(AcademicPGSupervisionStatusModel model)
            => await _integrationManager.Post<AcademicPGSupervisionStatusModel, AcademicPGSupervisionStatusModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicPGSupervisionStatus, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicPGSupervisionStatusModel>> EditAcademicPGSupervisionStatus(AcademicPGSupervisionStatusModel model, object key)
            => await _integrationManager.Put<AcademicPGSupervisionStatusModel, AcademicPGSupervisionStatusModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicPGSupervisionStatus, model, model.PGSupervisionStatusCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicPGSupervisionStatus(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicPGSupervisionStatus, key, true);
        #endregion

        #region AcademicProfDevCommServiceStatus

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicProfDevCommServiceStatusModel>>> GetAcademicProfDevCommServiceStatus()
            => await _integrationManager.Get<IList<AcademicProfDevCommServiceStatusModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicProfDevCommServiceStatus, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicProfDevCommServiceStatusModel>> GetAcademicProfDevCommServiceStatus(object key)
            => await _integrationManager.Get<AcademicProfDevCommServiceStatusModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicProfDevCommServiceStatus, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicProfDevCommServiceStatusModel>> AddAcademicProfDevCommServiceStatus(AcademicProfDevCommServiceStatusModel model)
            => await _integrationManager.Post<AcademicProfDevCommServiceStatusModel, AcademicProfDevCommServiceStatusModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicProfDevCommServiceStatus, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicProfDevCommServiceStatusModel>> EditAcademicProfDevCommServiceStatus(AcademicProfDevCommServiceStatusModel model, object key)
            => await _integrationManager.Put<AcademicProfDevCommServiceStatusModel, AcademicProfDevCommServiceStatusModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicProfDevCommServiceStatus, model, model.ProfessionalDevelopmentCommunityServiceStatusCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicProfDevCommServiceStatus(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicProfDevCommServiceStatus, key, true);
        #endregion

        #region AcademicProfDevCommServiceType

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicProfDevCommServiceTypeModel>>> GetAcademicProfDevCommServiceType()
            => await _integrationManager.Get<IList<AcademicProfDevCommServiceTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicProfDevCommServiceType, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicProfDevCommServiceTypeModel>> GetAcademicProfDevCommServiceType(object key)
            => await _integrationManager.Get<AcademicProfDevCommServiceTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicProfDevCommServiceType, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicProfDevCommServiceTypeModel>> AddAcademicProfDevCommServiceType(AcademicProfDevCommServiceTypeModel model)
            => await _integrationManager.Post<AcademicProfDevCommServiceTypeModel, AcademicProfDevCommServiceTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicProfDevCommServiceType, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicProfDevCommServiceTypeModel>> EditAcademicProfDevCommServiceType(AcademicProfDevCommServiceTypeModel model, object key)
            => await _integrationManager.Put<AcademicProfDevCommServiceTypeModel, AcademicProfDevCommServiceTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicProfDevCommServiceType, model, model.ProfessionalDevelopmentCommunityServiceTypeCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicProfDevCommServiceType(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicProfDevCommServiceType, key, true);
        #endregion

        #region AcademicProjectType

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicProjectTypeModel>>> GetAcademicProjectType()
            => await _integrationManager.Get<IList<AcademicProjectTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicProjectType, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicProjectTypeModel>> GetAcademicProjectType(object key)
            => await _integrationManager.Get<AcademicProjectTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicProjectType, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicProjectTypeModel>> AddAcademicProjectType(AcademicProjectTypeModel model)
            => await _integrationManager.Post<AcademicProjectTypeModel, AcademicProjectTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicProjectType, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicProjectTypeModel>> EditAcademicProjectType(AcademicProjectTypeModel model, object key)
            => await _integrationManager.Put<AcademicProjectTypeModel, AcademicProjectTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicProjectType, model, model.ProjectTypeCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicProjectType(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicProjectType, key, true);
        #endregion

        #region AcademicOnCampusLocation

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicOnCampusLocationModel>>> GetAcademicOnCampusLocation()
            => await _integrationManager.Get<IList<AcademicOnCampusLocationModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicOnCampusLocation, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicOnCampusLocationModel>> GetAcademicOnCampusLocation(object key)
            => await _integrationManager.Get<AcademicOnCampusLocationModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicOnCampusLocation, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicOnCampusLocationModel>> AddAcademicOnCampusLocation(AcademicOnCampusLocationModel model)
            => await _integrationManager.Post<AcademicOnCampusLocationModel, AcademicOnCampusLocationModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicOnCampusLocation, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicOnCampusLocationModel>> EditAcademicOnCampusLocation(AcademicOnCampusLocationModel model, object key)
            => await _integrationManager.Put<AcademicOnCampusLocationModel, AcademicOnCampusLocationModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicOnCampusLocation, model, model.OnCampusLocationCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicOnCampusLocation(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicOnCampusLocation, key, true);
        #endregion

        #region AcademicScopusCategory

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicScopusCategoryModel>>> GetAcademicScopusCategory()
            => await _integrationManager.Get<IList<AcademicScopusCategoryModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicScopusCategory, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicScopusCategoryModel>> GetAcademicScopusCategory(object key)
            => await _integrationManager.Get<AcademicScopusCategoryModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicScopusCategory, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicScopusCategoryModel>> AddAcademicScopusCategory(AcademicScopusCategoryModel model)
            => await _integrationManager.Post<AcademicScopusCategoryModel, AcademicScopusCategoryModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicScopusCategory, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicScopusCategoryModel>> EditAcademicScopusCategory(AcademicScopusCategoryModel model, object key)
            => await _integrationManager.Put<AcademicScopusCategoryModel, AcademicScopusCategoryModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicScopusCategory, model, model.ScopusCategoryCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicScopusCategory(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicScopusCategory, key, true);
        #endregion
        #endregion

        #region Research Profile
        #region AcademicResearchProfile
        /// <summary>
        /// Search Research Profile
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchResearchProfileRequest(RequestSearch searchModel)
            => await _integrationManager.Post<RequestSearch, PagingResult<ApiMasterRequestsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.SearchAcademicResearchProfile, searchModel, true);

        /// <summary>
        /// Get Record Research Profile
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetResearchProfile(object key)
            => await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicResearchProfile, key, true);

        /// <summary>
        /// Add New Research Profile
        /// </summary>
        public async Task<WebApiResponse<List<EmployeeModel>>> SaveResearchProfile(ApiMasterRequestsModel model)
            => await _integrationManager.Post<ApiMasterRequestsModel, List<EmployeeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicResearchProfile, model, true);
        /// <summary>
        /// Edit Research Profile
        /// </summary>
        public async Task<WebApiResponse<List<EmployeeModel>>> EditResearchProfile(ApiMasterRequestsModel model, object key)
            => await _integrationManager.Put<ApiMasterRequestsModel, List<EmployeeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicResearchProfile, model, model.MasterRequestCode, true);

        /// <summary>
        /// Delete Research Profile
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveResearchProfileRequest(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicResearchProfile, key, true);

        /// <summary>
        /// Get details by Code.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetResearchProfileRequestDetails(int id)
            => await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicResearchProfileGetDetails, id, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<List<ApiMasterRequestsSignatureModel>>> GetMasterRequestsSignatures(int id)
            => await _integrationManager.Get<List<ApiMasterRequestsSignatureModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.GetMasterRequestsSignatures, id, true);

        /// <summary>
        ///GetResearchProfileRequestById
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetWithOutSigById(object key)
            => await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.GetWithOutSigById, key, true);

        /// <summary>
        /// Cancels a workflow request by posting the entire ApiMasterRequestsModel to the shared
        /// CancelRequest endpoint, rather than sending only a key to a per-type address as the
        /// Remove methods do. One endpoint serves every request kind, and no other argument is
        /// passed. Whatever identifies the request to cancel must therefore already be set inside
        /// the model by the caller. The reply is typed as a List of EmployeeModel, the same shape
        /// returned by SaveResearchProfile, AddPublication and SaveAwardRequest, and it is passed
        /// back unchanged.
        /// </summary>
        public async Task<WebApiResponse<List<EmployeeModel>>> CancelRequest(ApiMasterRequestsModel model)
            => await _integrationManager.Post<ApiMasterRequestsModel, List<EmployeeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.CancelRequest, model, true);

        /// <summary>
        /// Requests publication statistics for one integer key from the GetPublicationsStatistics
        /// endpoint. The reply is deserialised as AcademicResearchProfileModel, not as the
        /// ApiMasterRequestsModel used by the neighbouring research profile reads, so the
        /// statistics arrive inside that model's properties. The int goes in the key position that
        /// single-record reads use elsewhere in this class. It is not validated, so zero or
        /// negative keys are sent as given.
        /// </summary>
        public async Task<WebApiResponse<AcademicResearchProfileModel>> GetPublicationsStatistics(int key)
           => await _integrationManager.Get<AcademicResearchProfileModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.GetPublicationsStatistics, key, true);

        /// <summary>
        /// Finds the single research profile request of an employee for one research profile type,
        /// on behalf of a given user. All three integers are sent as named parameters rather than
        /// as one record key, so this uses the dictionary form of Get. The method adds no handling
        /// for the case where no matching request exists. Callers must inspect the returned
        /// response before relying on the model inside it.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetResearchProfileByEmpCodeAndType(int researchProfileType, int empCode, int userId)
        {
            // The keys researchProfileType, empCode and userId repeat the argument names exactly.
            // Because these strings are the only link to the remote parameter names, renaming a C#
            // argument is harmless, but editing a key string changes what is sent. Each value is
            // an unchecked int, so zero codes pass straight through.
            var param = new Dictionary<string, object>
            {
                { "researchProfileType", researchProfileType},
                { "empCode", empCode},
                { "userId", userId}
            };
            // userId comes from the caller rather than from CommonHelper.CurrentUser. The user
            // identity sent can therefore differ from the user whose client supplies the base
            // address in the same call. A single-record ApiMasterRequestsModel is expected back,
            // not a list.
            return await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.GetResearchProfileByEmpCodeAndType, param, true);
        }

        /// <summary>
        /// Search Research Profile
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchResearchProfileRequestForProfile(RequestSearch searchModel, int researchProfileTypeCode)
        {
            // The type code travels outside the search body, under the key researchProfileType,
            // while paging and the other criteria stay inside searchModel. The key drops the Code
            // suffix of the argument name researchProfileTypeCode. Renaming one side therefore
            // does not rename the other, and only the string decides what the endpoint receives.
            var param = new Dictionary<string, object>
            {
                { "researchProfileType", researchProfileTypeCode}
            };
            // Uses the Post overload that takes both a body and a parameter dictionary. It posts
            // to SearchResearchProfileRequestByType rather than the SearchAcademicResearchProfile
            // endpoint used by the unfiltered GetSearchResearchProfileRequest. A null searchModel
            // is not guarded here and reaches the manager as is. The paged result type matches the
            // unfiltered search, so callers can treat both results the same way.
            return await _integrationManager.Post<RequestSearch, PagingResult<ApiMasterRequestsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.SearchResearchProfileRequestByType, searchModel, param, true);
        }

        /// <summary>
        /// Posts a search model to GetRequestSignaturesByUser and receives a paged list of
        /// signature records. This method adds no user identifier. Selecting whose signatures come
        /// back therefore relies on values already inside searchModel, or on what the endpoint
        /// derives from the call itself. The PagingResult is returned unchanged, and an empty page
        /// gets no special treatment here.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ApiMasterRequestsSignatureModel>>> GetRequestSignaturesByUser(RequestSearch searchModel)
            => await _integrationManager.Post<RequestSearch, PagingResult<ApiMasterRequestsSignatureModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.GetRequestSignaturesByUser, searchModel, true);

        /// <summary>
        /// Posts one signature model to the SaveSignature endpoint and returns the integer the
        /// endpoint sends back, wrapped by the manager. Unlike the request save methods, the reply
        /// is a plain int rather than a list of employees or a MasterRequestPostResponseModel. The
        /// parameter is named Model with a capital letter. It is passed through without validation,
        /// so a null model reaches the manager unchanged.
        /// </summary>
        public async Task<WebApiResponse<int>> SaveSignature(ApiMasterRequestsSignatureModel Model)
            => await _integrationManager.Post<ApiMasterRequestsSignatureModel, int>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.SaveSignature, Model, true);
        #endregion
        #endregion

        #region Publication
        /// <summary>
        /// Search Publication
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchPublicationRequest(RequestSearch searchModel)
           => await _integrationManager.Post<RequestSearch, PagingResult<ApiMasterRequestsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.SearchAcademicPublication, searchModel, true);

        /// <summary>
        /// Get Record Publication
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetPublication(object key)
            => await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicPublication, key, true);

        /// <summary>
        /// Add New Publication
        /// </summary>
        public async Task<WebApiResponse<List<EmployeeModel>>> AddPublication(ApiMasterRequestsModel model)
            => await _integrationManager.Post<ApiMasterRequestsModel, List<EmployeeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicPublication, model, true);
        /// <summary>
        /// Edit Publication
        /// </summary>
        public async Task<WebApiResponse<List<EmployeeModel>>> EditPublication(ApiMasterRequestsModel model, object key)
            => await _integrationManager.Put<ApiMasterRequestsModel, List<EmployeeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicPublication, model, model.MasterRequestCode, true);

        /// <summary>
        ///GetPublicationRequestById
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetPublicationWithOutSigById(object key)
            => await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.GetPublicationWithOutSigById, key, true);

        /// <summary>
        /// Delete Publication
        /// </summary>
        public async Task<WebApiResponse<bool>> RemovePublicationRequest(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicPublication, key, true);

        /// <summary>
        /// Get details by Code.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetPublicationRequestDetails(int id)
            => await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicPublicationGetDetails, id, true);


        /// <summary>
        /// Search Publication
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchPublicationRequestForProfile(RequestSearch searchModel, int publicationTypeCode)
        {
            // The publication type code goes under the key publicationType, dropping the Code
            // suffix of the argument publicationTypeCode. Paging and the other filters stay in
            // searchModel, which is posted as the request body. This method never alters
            // searchModel itself.
            var param = new Dictionary<string, object>
            {
                { "publicationType", publicationTypeCode}
            };
            // Targets SearchAcademicPublicationRequestByType, the per-type counterpart of the
            // SearchAcademicPublication endpoint used by GetSearchPublicationRequest. Both return
            // a PagingResult of ApiMasterRequestsModel, so one list view can render either result.
            // As with the other searches, the response is passed back without inspection.
            return await _integrationManager.Post<RequestSearch, PagingResult<ApiMasterRequestsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.SearchAcademicPublicationRequestByType, searchModel, param, true);
        }
        #endregion

        #region Scientific Activity
        /// <summary>
        /// Search ScientificActivity
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchScientificActivityRequest(RequestSearch searchModel)
            => await _integrationManager.Post<RequestSearch, PagingResult<ApiMasterRequestsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.SearchAcademicScientificActivity, searchModel, true);

        /// <summary>
        /// Get Record ScientificActivity
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetScientificActivity(object key)
            => await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicScientificActivity, key, true);

        /// <summary>
        /// Add New ScientificActivity
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> SaveScientificActivity(ApiMasterRequestsModel model)
            => await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicScientificActivity, model, true);
        /// <summary>
        /// Edit ScientificActivity
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditScientificActivity(ApiMasterRequestsModel model, object key)
            => await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicScientificActivity, model, model.MasterRequestCode, true);

        /// <summary>
        /// Delete ScientificActivity
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveScientificActivityRequest(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicScientificActivity, key, true);

        /// <summary>
        /// Get details by Code.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetScientificActivityRequestDetails(int id)
            => await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicScientificActivityGetDetails, id, true);


        /// <summary>
        /// Search ScientificActivity
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchScientificActivityRequestForProfile(RequestSearch searchModel, int scientificActivityType)
        {
            // The key scientificActivityType matches the argument name exactly, unlike the
            // research profile and publication variants that drop a Code suffix. The value is an
            // unchecked int, so zero or an unknown type is sent like any other number.
            var param = new Dictionary<string, object>
            {
                { "scientificActivityType", scientificActivityType}
            };
            // Posts searchModel as the body, with the type as a separate named parameter, to
            // SearchScientificActivityRequestForProfile. The reply is the same paged
            // ApiMasterRequestsModel shape as GetSearchScientificActivityRequest, so both searches
            // can feed the same list handling.
            return await _integrationManager.Post<RequestSearch, PagingResult<ApiMasterRequestsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.SearchScientificActivityRequestForProfile, searchModel, param, true);
        }

        /// <summary>
        ///GetScientificActivityRequestById
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetScientificActivityWithOutSigById(object key)
            => await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.GetScientificActivityWithOutSigById, key, true);
        #endregion

        #region Committee
        /// <summary>
        /// Search Committee
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchCommitteeRequest(RequestSearch searchModel)
            => await _integrationManager.Post<RequestSearch, PagingResult<ApiMasterRequestsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.SearchAcademicCommittee, searchModel, true);

        /// <summary>
        /// Get Record Committee
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetCommitteeRequest(object key)
            => await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCommittee, key, true);

        /// <summary>
        /// Add New Committee
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddCommitteeRequest(ApiMasterRequestsModel model)
            => await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCommittee, model, true);
        /// <summary>
        /// Edit Committee
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditCommitteeRequest(ApiMasterRequestsModel model, object key)
            => await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCommittee, model, model.MasterRequestCode, true);

        /// <summary>
        /// Delete Committee
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveCommitteeRequest(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCommittee, key, true);

        /// <summary>
        /// Get details by Code.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetCommitteeRequestDetails(int id)
            => await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCommitteeGetDetails, id, true);

        /// <summary>
        ///GetCommitteeRequestById
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetCommitteeWithOutSigById(object key)
            => await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.GetCommitteeWithOutSigById, key, true);

        /// <summary>
        /// Search Committee
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchCommitteeRequestForProfile(RequestSearch searchModel, int committeeType)
        {
            // committeeType is sent under an identical key. No range check is made, so zero or an
            // unknown committee type reaches the endpoint like any other value. The search
            // criteria themselves stay inside searchModel.
            var param = new Dictionary<string, object>
            {
                { "committeeType", committeeType}
            };
            // The endpoint constant is named GetSearchCommitteeRequestForProfile even though the
            // call is a Post with a body and a parameter dictionary. Only the constant's value
            // ties this call to its remote route, so its name says nothing about the HTTP verb
            // used.
            return await _integrationManager.Post<RequestSearch, PagingResult<ApiMasterRequestsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.GetSearchCommitteeRequestForProfile, searchModel, param, true);
        }
        #endregion

        #region Partener
        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicPartenerModel>>> GetAcademicPartener()
            => await _integrationManager.Get<IList<AcademicPartenerModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicPartener, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicPartenerModel>> GetAcademicPartener(object key)
            => await _integrationManager.Get<AcademicPartenerModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicPartener, key, true);

        /// <summary>
        /// Add New Partener
        /// </summary>
        public async Task<WebApiResponse<AcademicPartenerModel>> AddAcademicPartener(AcademicPartenerModel model)
            => await _integrationManager.Post<AcademicPartenerModel, AcademicPartenerModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicPartener, model, true);
        /// <summary>
        /// Edit Partener
        /// </summary>
        public async Task<WebApiResponse<AcademicPartenerModel>> EditAcademicPartener(AcademicPartenerModel model, object key)
            => await _integrationManager.Put<AcademicPartenerModel, AcademicPartenerModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicPartener, model, model.PartnerCode, true);

        /// <summary>
        /// Delete Partener
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicPartener(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicPartener, key, true);
        #endregion

        #region ProfDevCommunityService
        /// <summary>
        /// Search ProfDevCommunityService
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchProfDevCommunityServiceRequest(RequestSearch searchModel)
            => await _integrationManager.Post<RequestSearch, PagingResult<ApiMasterRequestsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.SearchAcademicProfDevCommunityService, searchModel, true);

        /// <summary>
        /// Get Record ProfDevCommunityService
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetProfDevCommunityService(object key)
            => await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicProfDevCommunityService, key, true);

        /// <summary>
        /// Add New ProfDevCommunityService
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> SaveProfDevCommunityService(ApiMasterRequestsModel model)
            => await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicProfDevCommunityService, model, true);
        /// <summary>
        /// Edit ProfDevCommunityService
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditProfDevCommunityService(ApiMasterRequestsModel model, object key)
            => await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicProfDevCommunityService, model, model.MasterRequestCode, true);

        /// <summary>
        /// Delete ProfDevCommunityService
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveProfDevCommunityServiceRequest(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicProfDevCommunityService, key, true);

        /// <summary>
        /// Get details by Code.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetProfDevCommunityServiceRequestDetails(int id)
            => await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicProfDevCommunityServiceGetDetails, id, true);


        /// <summary>
        /// Search ProfDevCommunityService
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchProfDevCommunityServiceRequestForProfile(RequestSearch searchModel, int serviceType)
        {
            // The key serviceType matches the argument name. This method does not modify
            // searchModel, and the service type is carried only in the separate dictionary. The
            // same RequestSearch object therefore reaches the endpoint unchanged, exactly as it
            // would through GetSearchProfDevCommunityServiceRequest.
            var param = new Dictionary<string, object>
            {
                { "serviceType", serviceType}
            };
            // Posts to SearchProfDevCommunityServiceRequestForProfile using the
            // body-plus-dictionary overload. The paged result comes back in the same shape as the
            // unfiltered service search and is returned without any check.
            return await _integrationManager.Post<RequestSearch, PagingResult<ApiMasterRequestsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.SearchProfDevCommunityServiceRequestForProfile, searchModel, param, true);
        }

        /// <summary>
        ///GetProfDevCommunityServiceRequestById
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetProfDevCommunityServiceWithOutSigById(object key)
            => await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.GethProfDevCommunityServiceWithOutSigById, key, true);
        #endregion

        #region Award
        /// <summary>
        /// Search Award
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchAwardRequest(RequestSearch searchModel)
            => await _integrationManager.Post<RequestSearch, PagingResult<ApiMasterRequestsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.SearchAcademicAward, searchModel, true);

        /// <summary>
        /// Get Record Award
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetAwardRequest(object key)
            => await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicAward, key, true);

        /// <summary>
        /// Add New Award
        /// </summary>
        public async Task<WebApiResponse<List<EmployeeModel>>> SaveAwardRequest(ApiMasterRequestsModel model)
            => await _integrationManager.Post<ApiMasterRequestsModel, List<EmployeeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicAward, model, true);
        /// <summary>
        /// Edit Award
        /// </summary>
        public async Task<WebApiResponse<List<EmployeeModel>>> EditAwardRequest(ApiMasterRequestsModel model, object key)
            => await _integrationManager.Put<ApiMasterRequestsModel, List<EmployeeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicAward, model, model.MasterRequestCode, true);

        /// <summary>
        /// Delete Award
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAwardRequest(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicAward, key, true);

        /// <summary>
        /// Get details by Code.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetAwardRequestDetails(int id)
            => await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicAwardGetDetails, id, true);


        /// <summary>
        /// Search AwardRequest
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchAwardRequestForProfile(RequestSearch searchModel, int awardType)
        {
            // awardType is sent under an identical key, and the value is not validated. Paging and
            // the other filters stay in searchModel.
            var param = new Dictionary<string, object>
            {
                { "awardType", awardType}
            };
            // Posts to SearchAwardRequestForProfile with the award type as a separate parameter.
            // The result type matches GetSearchAwardRequest, so both can be handled by the same
            // code.
            return await _integrationManager.Post<RequestSearch, PagingResult<ApiMasterRequestsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.SearchAwardRequestForProfile, searchModel, param, true);
        }

        /// <summary>
        ///GetAwardRequestById
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetAwardWithOutSigById(object key)
            => await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.GetAwardWithOutSigById, key, true);
        #endregion

        #region Sponser
        /// <summary>
        /// Search Sponser
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchSponserRequest(RequestSearch searchModel)
            => await _integrationManager.Post<RequestSearch, PagingResult<ApiMasterRequestsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.SearchAcademicSponser, searchModel, true);

        /// <summary>
        /// Get Record Sponser
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetSponser(object key)
            => await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicSponser, key, true);

        /// <summary>
        /// Add New Sponser
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddSponser(ApiMasterRequestsModel model)
            => await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicSponser, model, true);
        /// <summary>
        /// Edit Sponser
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditSponser(ApiMasterRequestsModel model, object key)
            => await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicSponser, model, model.MasterRequestCode, true);

        /// <summary>
        ///GetSponserRequestById
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetSponserWithOutSigById(object key)
            => await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.GetSponserWithOutSigById, key, true);

        /// <summary>
        /// Delete Sponser
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveSponserRequest(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicSponser, key, true);

        /// <summary>
        /// Get details by Code.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetSponserRequestDetails(int id)
            => await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicSponserGetDetails, id, true);


        /// <summary>
        /// Search SponserRequest
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchSponserRequestForProfile(RequestSearch searchModel, int fundStatus)
        {
            // The argument is named fundStatus, but the key sent is fundStatusCode. Sponsor
            // requests are therefore filtered by a fund status value rather than by a type code as
            // in most of the other profile searches. Renaming the argument alone does not affect
            // the key.
            var param = new Dictionary<string, object>
            {
                { "fundStatusCode", fundStatus}
            };
            // Posts to SearchSponserRequestForProfile with the body-plus-dictionary overload. The
            // paged reply is passed back unchanged, matching the shape returned by
            // GetSearchSponserRequest.
            return await _integrationManager.Post<RequestSearch, PagingResult<ApiMasterRequestsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.SearchSponserRequestForProfile, searchModel, param, true);
        }
        #endregion

        #region CoExtraCurricularActivity
        /// <summary>
        /// Search CoExtraCurricularActivity
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchCoExtraCurricularActivityRequest(RequestSearch searchModel)
            => await _integrationManager.Post<RequestSearch, PagingResult<ApiMasterRequestsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.SearchAcademicCoExtraCurricularActivity, searchModel, true);

        /// <summary>
        /// Get Record CoExtraCurricularActivity
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetCoExtraCurricularActivityRequest(object key)
            => await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCoExtraCurricularActivity, key, true);

        /// <summary>
        /// Add New CoExtraCurricularActivity
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddCoExtraCurricularActivityRequest(ApiMasterRequestsModel model)
            => await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCoExtraCurricularActivity, model, true);
        /// <summary>
        /// Edit CoExtraCurricularActivity
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditCoExtraCurricularActivityRequest(ApiMasterRequestsModel model, object key)
            => await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCoExtraCurricularActivity, model, model.MasterRequestCode, true);

        /// <summary>
        /// Delete CoExtraCurricularActivity
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveCoExtraCurricularActivityRequest(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCoExtraCurricularActivity, key, true);

        /// <summary>
        /// Get details by Code.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetCoExtraCurricularActivityRequestDetails(int id)
        => await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicCoExtraCurricularActivityGetDetails, id, true);


        /// <summary>
        /// Search CoExtraCurricularActivity
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchCoExtraCurricularActivityRequestForProfile(RequestSearch searchModel, int curricularActivityTypeCode)
        {
            // curricularActivityTypeCode is sent under the shorter key activityType. That key
            // differs from the activityTypeCode key used by the StructInstCapBuildExpansion
            // profile search. The two dictionaries are therefore not interchangeable, even though
            // both carry an activity type.
            var param = new Dictionary<string, object>
            {
                { "activityType", curricularActivityTypeCode}
            };
            // Posts to SearchCoExtraCurricularActivityRequestForProfile with searchModel as the
            // body and the activity type as a separate parameter. The result has the same paged
            // shape as the unfiltered co-extra-curricular search.
            return await _integrationManager.Post<RequestSearch, PagingResult<ApiMasterRequestsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.SearchCoExtraCurricularActivityRequestForProfile, searchModel, param, true);
        }

        /// <summary>
        ///GetCoExtraCurricularActivityRequestById
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetCoExtraCurricularActivityWithOutSigById(object key)
            => await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.GetCoExtraCurricularActivityWithOutSigById, key, true);
        #endregion

        #region PGSupervision
        /// <summary>
        /// Search PGSupervision
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchPGSupervisionRequest(RequestSearch searchModel)
            => await _integrationManager.Post<RequestSearch, PagingResult<ApiMasterRequestsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.SearchAcademicPGSupervision, searchModel, true);

        /// <summary>
        /// Get Record PGSupervision
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetPGSupervision(object key)
            => await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicPGSupervision, key, true);

        /// <summary>
        /// Add New PGSupervision
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddPGSupervision(ApiMasterRequestsModel model)
            => await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicPGSupervision, model, true);
        /// <summary>
        /// Edit PGSupervision
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditPGSupervision(ApiMasterRequestsModel model, object key)
            => await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicPGSupervision, model, model.MasterRequestCode, true);

        /// <summary>
        ///GetPGSupervisionById
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetPGSupervisionWithOutSigById(object key)
            => await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.GetPGSupervisionWithOutSigById, key, true);

        /// <summary>
        /// Delete PGSupervision
        /// </summary>
        public async Task<WebApiResponse<bool>> RemovePGSupervisionRequest(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicPGSupervision, key, true);

        /// <summary>
        /// Get details by Code.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetPGSupervisionRequestDetails(int id)
            => await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicPGSupervisionGetDetails, id, true);

        /// <summary>
        /// Fetches a list of publication requests for one employee on behalf of a user. It calls
        /// the endpoint constant GetApprovedPublicationRequestByEmpCode through the dictionary form
        /// of Get. Although it sits among the PGSupervision members, it reads publication data. Any
        /// filtering by approval state happens remotely, not in this method. The reply is a List
        /// rather than a PagingResult, so every match arrives in one response without paging.
        /// </summary>
        public async Task<WebApiResponse<List<ApiMasterRequestsModel>>> GetPublicationRequestByEmployee(int userId, int employyCode)
        {
            // The second key is spelled employyCode, exactly as the argument is. Editing the
            // string alone would change the parameter name the manager receives, while renaming
            // only the argument would not. Both values are unchecked ints.
            var param = new Dictionary<string, object>
            {
                { "userId", userId},
                { "employyCode", employyCode}
            };
            // The base address and the manager call follow the same pattern as every other method
            // here. The list inside the response is not checked for null or emptiness before it is
            // returned.
            return await _integrationManager.Get<List<ApiMasterRequestsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.GetApprovedPublicationRequestByEmpCode, param, true);
        }

        /// <summary>
        /// Search PGSupervisionRequest
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchPGSupervisionRequestForProfile(RequestSearch searchModel, int instituteCode)
        {
            // PG supervision requests are filtered by institute code under the key instituteCode,
            // not by a type code as most other profile searches are. The value is sent as given,
            // so zero or an unknown institute is not rejected.
            var param = new Dictionary<string, object>
            {
                { "instituteCode", instituteCode}
            };
            // Posts to SearchPGSupervisionRequestForProfile using the body-plus-dictionary
            // overload. The paged result matches GetSearchPGSupervisionRequest and is returned
            // unchanged.
            return await _integrationManager.Post<RequestSearch, PagingResult<ApiMasterRequestsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.SearchPGSupervisionRequestForProfile, searchModel, param, true);
        }
        #endregion

        #region StructInstCapBuildExpansion
        /// <summary>
        /// Search StructInstCapBuildExpansion
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchStructInstCapBuildExpansionRequest(RequestSearch searchModel)
            => await _integrationManager.Post<RequestSearch, PagingResult<ApiMasterRequestsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.SearchAcademicStructInstCapBuildExpansion, searchModel, true);

        /// <summary>
        /// Get Record StructInstCapBuildExpansion
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetStructInstCapBuildExpansionRequest(object key)
            => await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicStructInstCapBuildExpansion, key, true);

        /// <summary>
        /// Add New StructInstCapBuildExpansion
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> AddStructInstCapBuildExpansionRequest(ApiMasterRequestsModel model)
            => await _integrationManager.Post<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicStructInstCapBuildExpansion, model, true);
        /// <summary>
        /// Edit StructInstCapBuildExpansion
        /// </summary>
        public async Task<WebApiResponse<MasterRequestPostResponseModel>> EditStructInstCapBuildExpansionRequest(ApiMasterRequestsModel model, object key)
            => await _integrationManager.Put<ApiMasterRequestsModel, MasterRequestPostResponseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicStructInstCapBuildExpansion, model, model.MasterRequestCode, true);

        /// <summary>
        ///GetStructInstCapBuildExpansionRequestById
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetStructInstCapBuildExpansionWithOutSigById(object key)
            => await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.GetStructInstCapBuildExpansionWithOutSigById, key, true);

        /// <summary>
        /// Delete StructInstCapBuildExpansion
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveStructInstCapBuildExpansionRequest(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicStructInstCapBuildExpansion, key, true);

        /// <summary>
        /// Get details by Code.
        /// </summary>
        public async Task<WebApiResponse<ApiMasterRequestsModel>> GetStructInstCapBuildExpansionRequestDetails(int id)
            => await _integrationManager.Get<ApiMasterRequestsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicStructInstCapBuildExpansionGetDetails, id, true);

        #region Activity Type
        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicActivityTypeModel>>> GetAcademicActivityType()
            => await _integrationManager.Get<IList<AcademicActivityTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicActivityType, true);
        #endregion

        #region Expansion Item
        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicExpansionItemModel>>> GetAcademicExpansionItem()
            => await _integrationManager.Get<IList<AcademicExpansionItemModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicExpansionItem, true);
        #endregion

        /// <summary>
        /// Search StructInstCapBuildExpansionRequest
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ApiMasterRequestsModel>>> GetSearchStructInstCapBuildExpansionRequestForProfile(RequestSearch searchModel, int activityTypeCode)
        {
            // activityTypeCode is sent under the same name, keeping the Code suffix, as the
            // fundStatusCode and instituteCode keys do. The other profile searches drop that
            // suffix. The value is not validated.
            var param = new Dictionary<string, object>
            {
                { "activityTypeCode", activityTypeCode}
            };
            // Posts to SearchStructInstCapBuildExpansionRequestForProfile with searchModel as the
            // body and the activity type as a separate parameter. The paged ApiMasterRequestsModel
            // reply matches the unfiltered StructInstCapBuildExpansion search and is passed back
            // untouched.
            return await _integrationManager.Post<RequestSearch, PagingResult<ApiMasterRequestsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.SearchStructInstCapBuildExpansionRequestForProfile, searchModel, param, true);
        }
        #endregion

        #region Master Configuration
        #region AcademicAuthorOrder

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<IList<AcademicAuthorOrderModel>>> GetAcademicAuthorOrder()
            => await _integrationManager.Get<IList<AcademicAuthorOrderModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicAuthorOrder, true);

        /// <summary>
        /// Get Record
        /// </summary>
        public async Task<WebApiResponse<AcademicAuthorOrderModel>> GetAcademicAuthorOrder(object key)
            => await _integrationManager.Get<AcademicAuthorOrderModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicAuthorOrder, key, true);

        /// <summary>
        /// Add New
        /// </summary>
        public async Task<WebApiResponse<AcademicAuthorOrderModel>> AddAcademicAuthorOrder(AcademicAuthorOrderModel model)
            => await _integrationManager.Post<AcademicAuthorOrderModel, AcademicAuthorOrderModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicAuthorOrder, model, true);

        /// <summary>
        /// Edit
        /// </summary>
        public async Task<WebApiResponse<AcademicAuthorOrderModel>> EditAcademicAuthorOrder(AcademicAuthorOrderModel model, object key)
            => await _integrationManager.Put<AcademicAuthorOrderModel, AcademicAuthorOrderModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicAuthorOrder, model, model.AuthorOrderCode, true);

        /// <summary>
        /// Delete
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAcademicAuthorOrder(object key)
            => await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PsyPortal), ApiEndPoints.AcademicAuthorOrder, key, true);
        #endregion
        #endregion
    }
}
