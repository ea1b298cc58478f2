/*
 * Serves the academic home profile of an employee, one section per academic area: research
 * profiles, publications, scientific activities, committees, professional development and
 * community service, awards, sponsoring, extracurricular activities, postgraduate supervision, and
 * institutional capacity building. Each section follows the same chain. A types action lists
 * categories from the injected workflow academic API service. A "Graid" action hands a chosen
 * category code and employee code to a grid partial view. A _Read action answers the Kendo grid's
 * paged reads with a RequestSearch for that employee's requests. A details action renders a single
 * request by id.
 */
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Kendo.Mvc.UI.Fluent;
using SSTArchitectureBase;
using System;
using System.Web.Mvc;
using ERPWeb.Helper;
using ERPWeb.Models;
using BLL.Common;
using System.Collections.Generic;
using System.Threading.Tasks;

using Models.Common;
using Models.Base;
using Models.ERP;
using Models.WorkFlow;
using ERPWeb.Areas.WFAcademic;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.ApiDto;
using SST.Integration.Dto;


namespace ERPWeb.Controllers
{
    /// <summary>
    /// The authorization check, current user, connection string, language and the Kendo paging
    /// converters used below are all taken unqualified from the base controller. Changing a section
    /// usually means changing its privilege id, request type, service call and view names together.
    /// </summary>
    public class AcademicHomeProfileController : BaseController
    {
        /// <summary>
        /// This is the only data source besides the two repositories. Every call returns a wrapper
        /// whose Response property holds the payload, and most actions pass that payload to the
        /// view without a null check.
        /// </summary>
        private readonly ERPWeb.Areas.WFAcademic.IApiWFAcademicService _apiWorkFlowAcademicService;

        /// <summary>
        /// Nothing else is set up here; the service instance is kept for the lifetime of the
        /// controller.
        /// </summary>
        public AcademicHomeProfileController(ERPWeb.Areas.WFAcademic.IApiWFAcademicService apiWorkFlowAcademicService)
        {
            _apiWorkFlowAcademicService = apiWorkFlowAcademicService;

        }

        #region ResearchProfile

        /// <summary>
        /// Get Main Page
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)EnumSecPriv.SecurityPrivilegeIDs.AcademicResearchProfileType })]
        public async Task<ActionResult> ResearchProfileType()
        {
            // The attribute above and this explicit check name the same privilege. When the check
            // fails, the action returns a full view named by UnAuthorized rather than a partial.
            if (!CheckAuthorization((int)EnumSecPriv.SecurityPrivilegeIDs.AcademicResearchProfileType)) return View(UnAuthorized);
            // The list of research profile types is passed to the view as-is, including when
            // Response is null.
            var response = await _apiWorkFlowAcademicService.GetAcademicResearchProfileType();
            return PartialView("_ResearchProfileType", response.Response);
        }

        /// <summary>
        /// Display Requests of specific Profile
        /// </summary>

        public ActionResult ResearchProfileRequestGraid(int id, int? employeeCode)
        {

            if (!CheckAuthorization((int)EnumSecPriv.SecurityPrivilegeIDs.AcademicResearchProfileType)) return View(UnAuthorized);
            // A missing employeeCode means the signed-in user's own profile. If that user has no
            // employee code either, 0 is used; for example, a user whose EmployeeCode is null ends
            // up with employeeCode 0.
            if (employeeCode == null) employeeCode = CurrentUser.EmployeeCode ?? 0;
            // The type code and employee code reach the grid view only through ViewBag.
            // ResearchProfileRequest_Read takes the same two values back as
            // researchProfileTypeCode and employeeCode.
            ViewBag.ResearchProfileTypeCode = id;
            ViewBag.EmployeeCode = employeeCode;
            return PartialView("_ResearchProfileRequestGraid");
        }

        public async Task<ActionResult> ResearchProfileRequest_Read([DataSourceRequest]DataSourceRequest request, int researchProfileTypeCode, int employeeCode)
        {

            // A new repository is built per call with the current connection string and language.
            // Here it only translates the employee code into that employee's security user code
            // for the search.
            SecurityUserRepository securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);

            // The search covers department-accepted requests of main type Requests and request
            // type AcademicResearchProfile, matched on both the user code and the employee code.
            // Paging, sorting and filtering come from the Kendo grid request.
            RequestSearch searchModel = new RequestSearch()
            {
                DeptAccepted = true,
                SrchUserId = securityUserRepository.GetSecurityUsersCode(employeeCode),
                SrchEmployeeId = employeeCode,
                SrchMainType = (byte)SystemOperationTypes.Requests,
                SrchRequestType = (int)MasterRequestTypes.AcademicResearchProfile,
                PagingRequest = ConvertDataSourceRequestToPagingRequest(request),
            };
            // The profile type code is passed to the service beside the search model, not inside
            // it.
            var response = await _apiWorkFlowAcademicService.GetSearchResearchProfileRequestForProfile(searchModel, researchProfileTypeCode);
            // The paged result is turned back into a Kendo DataSourceResult. AllowGet is required
            // because MVC rejects JSON responses to GET requests by default.
            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Get Details of (Research Profile) request
        /// </summary>

        public async Task<ActionResult> ResearchProfileRequestDetails(int id, int? employeeCode)
        {
            // This uses the same privilege as the research profile types page.
            if (!CheckAuthorization((int)EnumSecPriv.SecurityPrivilegeIDs.AcademicResearchProfileType)) return View(UnAuthorized);

            // The default matters here because employeeCode is cast to int further down, and that
            // cast needs a value.
            if (employeeCode == null) employeeCode = CurrentUser.EmployeeCode ?? 0;

            // The request is loaded by id; its payload may be null.
            var response = await _apiWorkFlowAcademicService.GetResearchProfileRequestDetails(id);
            var researchProfileResponse = response.Response;
            // Statistics are merged only when the request exists. Otherwise the partial receives a
            // null model.
            if(response.Response!=null)
            {
                // The totals come from the employee's publication statistics, a separate service
                // call keyed by employeeCode, not by the request id.
                var academicResearchProfileResponse = await _apiWorkFlowAcademicService.GetPublicationsStatistics((int)employeeCode);
                var academicResearchProfileModel = academicResearchProfileResponse.Response;

                // An empty profile is created when the request carries none, so that the three
                // totals below always have somewhere to go.
                researchProfileResponse.AcademicResearchProfile = researchProfileResponse.AcademicResearchProfile == null ? new AcademicResearchProfileModel() : researchProfileResponse.AcademicResearchProfile;
                // Each total falls back to 0 when the statistics payload is null. For example, a
                // null Response sets journals, conferences and impact factors all to 0,
                // overwriting whatever the request held.
                researchProfileResponse.AcademicResearchProfile.TotalNoOfPublishedJournals = academicResearchProfileModel?.TotalNoOfPublishedJournals ?? 0;
                researchProfileResponse.AcademicResearchProfile.TotalNoOfPublishedConferences = academicResearchProfileModel?.TotalNoOfPublishedConferences ?? 0;
                researchProfileResponse.AcademicResearchProfile.TotalImpactTactors = academicResearchProfileModel?.TotalImpactTactors ?? 0;
            }
           

            // The view receives either the merged request or null.
            return PartialView("_ResearchProfileRequestDetails", researchProfileResponse);
        }

        #endregion

        #region Publication

        /// <summary>
        /// Get Main Page
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)EnumSecPriv.SecurityPrivilegeIDs.AcademicPublicationTypes })]
        public async Task<ActionResult> PublicationTypes()
        {
            // This uses the same pattern and failure view as the research profile section, with
            // the publication types privilege.
            if (!CheckAuthorization((int)EnumSecPriv.SecurityPrivilegeIDs.AcademicPublicationTypes)) return View(UnAuthorized);

            // Publication types are passed to the view unchanged.
            var response = await _apiWorkFlowAcademicService.GetAcademicPublicationType();
            return PartialView("_PublicationTypes", response.Response);
        }

        /// <summary>
        /// Display Requests of specific Publication Type
        /// </summary>

        public async Task<ActionResult> PublicationGraid(int id, int? employeeCode)
        {
            // The grid page checks the same privilege as the publication types page.
            if (!CheckAuthorization((int)EnumSecPriv.SecurityPrivilegeIDs.AcademicPublicationTypes)) return View(UnAuthorized);

            // Falls back to the current user's employee code, or 0 when there is none.
            if (employeeCode == null) employeeCode = CurrentUser.EmployeeCode ?? 0;
            // PublicationRequest_Read expects these two ViewBag values back as publicationTypeCode
            // and employeeCode.
            ViewBag.PublicationTypeCode = id;
            ViewBag.EmployeeCode = employeeCode;

            // Countries are read from the database through a repository in the current language,
            // not through the API service.
            CountryRepository countryRepository = new CountryRepository(ConnectionString, CurrentLanguage);
            ViewBag.Countries = countryRepository.GetCountries();

            // The author order options come from the API, and the view receives Response as-is,
            // possibly null.
            var authorOrderResponse = await _apiWorkFlowAcademicService.GetAcademicAuthorOrder();
            ViewBag.AuthorOrders = authorOrderResponse.Response;

            // No model is passed; the grid view gets everything it needs from ViewBag.
            return PartialView("_PublicationGraid");
        }

        public async Task<ActionResult> PublicationRequest_Read([DataSourceRequest]DataSourceRequest request, int publicationTypeCode, int employeeCode)
        {

            // Maps the employee code to its security user code, as in the research profile read.
            SecurityUserRepository securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);

            // This is the same search shape as the research profile grid, except that the request
            // type is AcademicPublication.
            RequestSearch searchModel = new RequestSearch()
            {
                DeptAccepted = true,
                SrchUserId = securityUserRepository.GetSecurityUsersCode(employeeCode),
                SrchEmployeeId = employeeCode,
                SrchMainType = (byte)SystemOperationTypes.Requests,
                SrchRequestType = (int)MasterRequestTypes.AcademicPublication,
                PagingRequest = ConvertDataSourceRequestToPagingRequest(request),
            };
            // The publication type code goes to the service as a separate argument.
            var response = await _apiWorkFlowAcademicService.GetSearchPublicationRequestForProfile(searchModel, publicationTypeCode);
            // Returned as a Kendo DataSourceResult, with GET allowed for the grid's reads.
            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Get Details of (Publication/Conference) request
        /// </summary>
        [Audit]
        public async Task<ActionResult> PublicationRequestDetails(int id)
        {
            // The request is looked up by id alone. Its payload goes to the view unchanged, so a
            // null Response gives the view a null model.
            var response = await _apiWorkFlowAcademicService.GetPublicationRequestDetails(id);
            var model = response.Response;
            return PartialView("_PublicationRequestDetails", model);
        }
        #endregion

        #region ScientificActivity

        /// <summary>
        /// Get Main Page
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)EnumSecPriv.SecurityPrivilegeIDs.AcademicScientificActivityTypes })]
        public async Task<ActionResult> ScientificActivityTypes()
        {
            // Checks the scientific activity privilege before loading the types.
            if (!CheckAuthorization((int)EnumSecPriv.SecurityPrivilegeIDs.AcademicScientificActivityTypes)) return View(UnAuthorized);

            // Scientific activity types are passed to the view unchanged.
            var response = await _apiWorkFlowAcademicService.GetAcademicScientificActivityType();
            return PartialView("_ScientificActivityTypes", response.Response);
        }



        public async Task<ActionResult> ScientificActivityRequestGraid(int id, int? employeeCode)
        {
            // Falls back to the current user's employee code, or 0 when there is none.
            if (employeeCode == null) employeeCode = CurrentUser.EmployeeCode ?? 0;
            // The ViewBag key ScientificActivityType matches the scientificActivityType parameter
            // of the read action.
            ViewBag.ScientificActivityType = id;
            ViewBag.EmployeeCode = employeeCode;
            var responseBeneficiaryType = await _apiWorkFlowAcademicService.GetAcademicBeneficiaryType();
            // Beneficiary types fall back to an empty list, so the view can enumerate them without
            // checking for null.
            ViewBag.BeneficiaryTypeList = responseBeneficiaryType.Response ?? new List<AcademicBeneficiaryTypeModel>();

            return PartialView("_ScientificActivityRequestGraid");
        }

        public async Task<ActionResult> ScientificActivityRequest_Read([DataSourceRequest] DataSourceRequest request, int scientificActivityType, int employeeCode)
        {
            SecurityUserRepository securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            // The user code is looked up first because the factory below takes it as its first
            // argument.
            int SrchUserId = securityUserRepository.GetSecurityUsersCode(employeeCode);
            // From this section on, the search is built by
            // RequestSearch.CreateSerchToGetApprovedRequestForEmp from the user code, employee
            // code, request type and paging, instead of an inline initializer. Which flags it sets
            // is decided inside that factory.
            var serachModel = RequestSearch.CreateSerchToGetApprovedRequestForEmp(SrchUserId, employeeCode, (int)MasterRequestTypes.AcademicScientificActivity, ConvertDataSourceRequestToPagingRequest(request));
            // The activity type code is passed separately from the search model.
            var response = await _apiWorkFlowAcademicService.GetSearchScientificActivityRequestForProfile(serachModel, scientificActivityType);
            // Returned as a Kendo DataSourceResult, with GET allowed.
            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Get Details of ScientificActivity request
        /// </summary>
        [Audit]
        public async Task<ActionResult> ScientificActivityRequestDetails(int id)
        {
            // Looks up the scientific activity request by id and passes the payload unchanged.
            var response = await _apiWorkFlowAcademicService.GetScientificActivityRequestDetails(id);
            var model = response.Response;
            return PartialView("_ScientificActivityRequestDetails", model);
        }
        #endregion

        #region Committee

        /// <summary>
        /// Get Main Page
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)EnumSecPriv.SecurityPrivilegeIDs.AcademicCommitteeTypes })]
        public async Task<ActionResult> CommitteeTypes()
        {
            // Checks the committee types privilege before loading the types.
            if (!CheckAuthorization((int)EnumSecPriv.SecurityPrivilegeIDs.AcademicCommitteeTypes)) return View(UnAuthorized);

            // Committee types are passed to the view unchanged.
            var response = await _apiWorkFlowAcademicService.GetAcademicCommitteeType();
            return PartialView("_CommitteeTypes", response.Response);
        }



        public ActionResult CommitteeRequestGraid(int id, int? employeeCode)
        {
            if (employeeCode == null)
            {
                // Without an explicit employee, the grid shows the current user's requests, or
                // employee 0 when that user has none.
                employeeCode = CurrentUser.EmployeeCode ?? 0;
            }
            // The ViewBag key CommitteeType pairs with the committeeType parameter of
            // CommitteeRequest_Read.
            ViewBag.CommitteeType = id;
            ViewBag.EmployeeCode = employeeCode;
            return PartialView("_CommitteeRequestGraid");
        }

        public async Task<ActionResult> CommitteeRequest_Read([DataSourceRequest] DataSourceRequest request, int committeeType, int employeeCode)
        {
            SecurityUserRepository securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            int SrchUserId = securityUserRepository.GetSecurityUsersCode(employeeCode);
            // Builds the factory search for request type AcademicCommittee.
            var searchModel = RequestSearch.CreateSerchToGetApprovedRequestForEmp(SrchUserId, employeeCode, (int)MasterRequestTypes.AcademicCommittee, ConvertDataSourceRequestToPagingRequest(request));

            // The committee type code narrows the service call separately from the search model.
            var response = await _apiWorkFlowAcademicService.GetSearchCommitteeRequestForProfile(searchModel, committeeType);
            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Get Details of Committee request
        /// </summary>
        [Audit]
        public async Task<ActionResult> CommitteeRequestDetails(int id)
        {
            // Looks up the committee request by id; a null Response reaches the view as a null
            // model.
            var response = await _apiWorkFlowAcademicService.GetCommitteeRequestDetails(id);
            var model = response.Response;
            return PartialView("_CommitteeRequestDetails", model);
        }
        #endregion

        #region ProfDevCommunityService

        /// <summary>
        /// Get Main Page
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)EnumSecPriv.SecurityPrivilegeIDs.AcademicProfDevCommServiceTypes })]
        public async Task<ActionResult> ProfDevCommunityServiceTypes()
        {
            // Checks the professional development and community service privilege.
            if (!CheckAuthorization((int)EnumSecPriv.SecurityPrivilegeIDs.AcademicProfDevCommServiceTypes)) return View(UnAuthorized);

            // Service types are passed to the view unchanged.
            var response = await _apiWorkFlowAcademicService.GetAcademicProfDevCommServiceType();
            return PartialView("_ProfDevCommunityServiceTypes", response.Response);
        }



        public ActionResult ProfDevCommunityServiceRequestGraid(int id, int? employeeCode)
        {
            if (employeeCode == null)
            {
                // Falls back to the current user's employee code, or 0.
                employeeCode = CurrentUser.EmployeeCode ?? 0;
            }
            // ServiceType in ViewBag corresponds to the serviceType parameter of the read action.
            ViewBag.ServiceType = id;
            ViewBag.EmployeeCode = employeeCode;

            return PartialView("_ProfDevCommunityServiceRequestGraid");
        }

        public async Task<ActionResult> ProfDevCommunityServiceRequest_Read([DataSourceRequest] DataSourceRequest request, int serviceType,int employeeCode)
        {
            SecurityUserRepository securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            int SrchUserId = securityUserRepository.GetSecurityUsersCode(employeeCode);
            // Builds the factory search for request type AcademicProfDevCommService.
            var searchModel = RequestSearch.CreateSerchToGetApprovedRequestForEmp(SrchUserId, employeeCode, (int)MasterRequestTypes.AcademicProfDevCommService, ConvertDataSourceRequestToPagingRequest(request));

            // The service type code is passed separately from the search model.
            var response = await _apiWorkFlowAcademicService.GetSearchProfDevCommunityServiceRequestForProfile(searchModel, serviceType);
            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Get Details of ProfDevCommunityService request
        /// </summary>
        [Audit]
        public async Task<ActionResult> ProfDevCommunityServiceRequestDetails(int id)
        {
            // Looks up the request by id and hands the payload straight to the details partial.
            var response = await _apiWorkFlowAcademicService.GetProfDevCommunityServiceRequestDetails(id);
            var model = response.Response;
            return PartialView("_ProfDevCommunityServiceRequestDetails", model);
        }
        #endregion

        #region Award

        /// <summary>
        /// Get Main Page
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)EnumSecPriv.SecurityPrivilegeIDs.AcademicAwardTypes })]
        public async Task<ActionResult> AwardTypes()
        {
            // Checks the award types privilege.
            if (!CheckAuthorization((int)EnumSecPriv.SecurityPrivilegeIDs.AcademicAwardTypes)) return View(UnAuthorized);

            // Award types are passed to the view unchanged.
            var response = await _apiWorkFlowAcademicService.GetAcademicAwardType();
            return PartialView("_AwardTypes", response.Response);
        }



        public ActionResult AwardRequestGraid(int id, int? employeeCode)
        {
            if (employeeCode == null)
            {
                // Falls back to the current user's employee code, or 0.
                employeeCode = CurrentUser.EmployeeCode ?? 0;
            }
            // AwardType in ViewBag corresponds to the awardType parameter of AwardRequest_Read.
            ViewBag.AwardType = id;
            ViewBag.EmployeeCode = employeeCode;
            return PartialView("_AwardRequestGraid");
        }

        public async Task<ActionResult> AwardRequest_Read([DataSourceRequest] DataSourceRequest request, int awardType,int employeeCode)
        {
            SecurityUserRepository securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            int SrchUserId = securityUserRepository.GetSecurityUsersCode(employeeCode);

            // Builds the factory search for request type AcademicAward.
            var serachModel = RequestSearch.CreateSerchToGetApprovedRequestForEmp(SrchUserId, employeeCode, (int)MasterRequestTypes.AcademicAward, ConvertDataSourceRequestToPagingRequest(request));
            // The award type code is passed separately from the search model.
            var response = await _apiWorkFlowAcademicService.GetSearchAwardRequestForProfile(serachModel, awardType);
            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Get Details of Award request
        /// </summary>
        [Audit]
        public async Task<ActionResult> AwardRequestDetails(int id)
        {
            // Looks up the award request by id; the payload goes unchanged to the details view.
            var response = await _apiWorkFlowAcademicService.GetAwardRequestDetails(id);
            var model = response.Response;
            return PartialView("_AwardRequestDetails", model);
        }

        #endregion

        #region Sponser

        /// <summary>
        /// Get Main Page
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)EnumSecPriv.SecurityPrivilegeIDs.AcademicSponserFundStatus })]
        public async Task<ActionResult> SponserFundStatus()
        {
            // Checks the sponsoring privilege. In this section the categories are fund statuses,
            // not types.
            if (!CheckAuthorization((int)EnumSecPriv.SecurityPrivilegeIDs.AcademicSponserFundStatus)) return View(UnAuthorized);
            // Fund statuses are passed to the view unchanged.
            var response = await _apiWorkFlowAcademicService.GetAcademicFundStatus();
            return PartialView("_SponserFundStatus", response.Response);
        }



        public ActionResult SponserRequestGraid(int id, int? employeeCode)
        {
            if (employeeCode == null)
            {
                // Falls back to the current user's employee code, or 0.
                employeeCode = CurrentUser.EmployeeCode ?? 0;
            }
            // FundStatus in ViewBag corresponds to the fundStatus parameter of
            // SponserRequest_Read.
            ViewBag.FundStatus = id;
            ViewBag.EmployeeCode = employeeCode;
            return PartialView("_SponserRequestGraid");
        }

        public async Task<ActionResult> SponserRequest_Read([DataSourceRequest] DataSourceRequest request, int fundStatus, int employeeCode)
        {
            SecurityUserRepository securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            int SrchUserId = securityUserRepository.GetSecurityUsersCode(employeeCode);
            // Builds the factory search for request type AcademicSponsering.
            var serachModel = RequestSearch.CreateSerchToGetApprovedRequestForEmp(SrchUserId, employeeCode, (int)MasterRequestTypes.AcademicSponsering, ConvertDataSourceRequestToPagingRequest(request));

            // The fund status code is passed separately from the search model.
            var response = await _apiWorkFlowAcademicService.GetSearchSponserRequestForProfile(serachModel, fundStatus);
            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);

        }
        /// <summary>
        /// Loads one sponsoring request by id for its details partial. Like the other detail
        /// actions it carries the Audit attribute and returns Response unchanged.
        /// </summary>
        [Audit]
        public async Task<ActionResult> SponserRequestDetails(int id)
        {
            var response = await _apiWorkFlowAcademicService.GetSponserRequestDetails(id);
            var model = response.Response;
            return PartialView("_SponserRequestDetails", model);
        }

        #endregion

        #region Co-Extra Curricular Activity

        /// <summary>
        /// Get Main Page
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)EnumSecPriv.SecurityPrivilegeIDs.AcademicCurricularActivityTypes })]
        public async Task<ActionResult> CoExtraCurricularActivityTypes()
        {
            // Checks the extracurricular activity privilege.
            if (!CheckAuthorization((int)EnumSecPriv.SecurityPrivilegeIDs.AcademicCurricularActivityTypes)) return View(UnAuthorized);
            // Activity types are passed to the view unchanged.
            var response = await _apiWorkFlowAcademicService.GetAcademicCurricularActivityType();
            return PartialView("_CoExtraCurricularActivityTypes", response.Response);
        }



        public ActionResult CoExtraCurricularActivityRequestGraid(int id, int? employeeCode)
        {
            if (employeeCode == null)
            {
                // Falls back to the current user's employee code, or 0.
                employeeCode = CurrentUser.EmployeeCode ?? 0;
            }
            // CurricularActivityTypeCode in ViewBag corresponds to the curricularActivityTypeCode
            // parameter of the read action.
            ViewBag.CurricularActivityTypeCode = id;
            ViewBag.EmployeeCode = employeeCode;
            return PartialView("_CoExtraCurricularActivityRequestGraid");
        }

        public async Task<ActionResult> CoExtraCurricularActivityRequest_Read([DataSourceRequest] DataSourceRequest request, int curricularActivityTypeCode, int employeeCode)
        {
            SecurityUserRepository securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            int SrchUserId = securityUserRepository.GetSecurityUsersCode(employeeCode);
            // Builds the factory search for request type AcademicCurricularActivity.
            var serachModel = RequestSearch.CreateSerchToGetApprovedRequestForEmp(SrchUserId, employeeCode, (int)MasterRequestTypes.AcademicCurricularActivity, ConvertDataSourceRequestToPagingRequest(request));

            // The activity type code is passed separately from the search model.
            var response = await _apiWorkFlowAcademicService.GetSearchCoExtraCurricularActivityRequestForProfile(serachModel, curricularActivityTypeCode);
            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Get Details of CoExtraCurricularActivity request
        /// </summary>
        [Audit]
        public async Task<ActionResult> CoExtraCurricularActivityRequestDetails(int id)
        {
            var response = await _apiWorkFlowAcademicService.GetCoExtraCurricularActivityRequestDetails(id);
            var model = response.Response;
            // This view name ends in the singular "Detail", unlike the "Details" views of the
            // other sections, so renaming the partial means changing this string too.
            return PartialView("_CoExtraCurricularActivityRequestDetail", model);
        }

        #endregion

        #region PGSupervision

        /// <summary>
        /// Get Main Page
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)EnumSecPriv.SecurityPrivilegeIDs.AcademicPGSupervisionInstitutes })]
        public async Task<ActionResult> PGSupervisionInstitutes()
        {
            // Checks the postgraduate supervision privilege.
            if (!CheckAuthorization((int)EnumSecPriv.SecurityPrivilegeIDs.AcademicPGSupervisionInstitutes)) return View(UnAuthorized);

            // Institutes act as this section's categories, so the code carried into the grid is an
            // institute code.
            var response = await _apiWorkFlowAcademicService.GetAcademicInstitute();
            return PartialView("_PGSupervisionInstitutes", response.Response);
        }



        public ActionResult PGSupervisionRequestGraid(int id, int? employeeCode)
        {
            if (employeeCode == null)
            {
                // Falls back to the current user's employee code, or 0.
                employeeCode = CurrentUser.EmployeeCode ?? 0;
            }
            // InstituteCode in ViewBag corresponds to the instituteCode parameter of
            // PGSupervisionRequest_Read.
            ViewBag.InstituteCode = id;
            ViewBag.EmployeeCode = employeeCode;
            return PartialView("_PGSupervisionRequestGraid");
        }

        public async Task<ActionResult> PGSupervisionRequest_Read([DataSourceRequest] DataSourceRequest request, int instituteCode, int employeeCode)
        {
            SecurityUserRepository securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            int SrchUserId = securityUserRepository.GetSecurityUsersCode(employeeCode);
            // Builds the factory search for request type AcademicPGSupervision.
            var serachModel = RequestSearch.CreateSerchToGetApprovedRequestForEmp(SrchUserId, employeeCode, (int)MasterRequestTypes.AcademicPGSupervision, ConvertDataSourceRequestToPagingRequest(request));

            // The institute code is passed separately from the search model.
            var response = await _apiWorkFlowAcademicService.GetSearchPGSupervisionRequestForProfile(serachModel, instituteCode);
            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Get Details of PGSupervision request
        /// </summary>
        [Audit]
        public async Task<ActionResult> PGSupervisionRequestDetails(int id)
        {
            var response = await _apiWorkFlowAcademicService.GetPGSupervisionRequestDetails(id);
            var model = response.Response;
            // When the supervision has linked publications, each one gets its PublicationCode
            // copied into MasterRequestCode, overwriting the old value. For example, a publication
            // with PublicationCode 57 ends up with MasterRequestCode 57. A null list is left
            // untouched.
            if (model.AcademicPgsupervision.PgsupervisionPublications != null)
            {
                model.AcademicPgsupervision.PgsupervisionPublications.ForEach(p => p.MasterRequestCode = p.PublicationCode);
            }
            return PartialView("_PGSupervisionRequestDetails", model);
        }

        #endregion

        #region Structural InstitutionalCapacityBuildingExpansion

        /// <summary>
        /// Get Main Page
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)EnumSecPriv.SecurityPrivilegeIDs.AcademicStructInstCapBuildExpansionActivityTypes })]
        public async Task<ActionResult> StructInstCapBuildExpansionActivityTypes()
        {
            // Checks the institutional capacity building privilege.
            if (!CheckAuthorization((int)EnumSecPriv.SecurityPrivilegeIDs.AcademicStructInstCapBuildExpansionActivityTypes)) return View(UnAuthorized);

            // The activity types for this section come from GetAcademicActivityType and are passed
            // to the view unchanged.
            var response = await _apiWorkFlowAcademicService.GetAcademicActivityType();
            return PartialView("_StructInstCapBuildExpansionActivityTypes", response.Response);
        }



        public ActionResult StructInstCapBuildExpansionRequestGraid(int id, int? employeeCode)
        {
            if (employeeCode == null)
            {
                // Falls back to the current user's employee code, or 0.
                employeeCode = CurrentUser.EmployeeCode ?? 0;
            }
            // ActivityTypeCode in ViewBag corresponds to the activityTypeCode parameter of the
            // read action.
            ViewBag.ActivityTypeCode = id;
            ViewBag.EmployeeCode = employeeCode;
            return PartialView("_StructInstCapBuildExpansionRequestGraid");
        }

        public async Task<ActionResult> StructInstCapBuildExpansionRequest_Read([DataSourceRequest] DataSourceRequest request, int activityTypeCode, int employeeCode)
        {
            SecurityUserRepository securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            int SrchUserId = securityUserRepository.GetSecurityUsersCode(employeeCode);
            // Builds the factory search for request type AcademicInstitutionalCapacityBuilding.
            var serachModel = RequestSearch.CreateSerchToGetApprovedRequestForEmp(SrchUserId, employeeCode, (int)MasterRequestTypes.AcademicInstitutionalCapacityBuilding, ConvertDataSourceRequestToPagingRequest(request));
            // The activity type code is passed separately from the search model.
            var response = await _apiWorkFlowAcademicService.GetSearchStructInstCapBuildExpansionRequestForProfile(serachModel, activityTypeCode);
            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Get Details of StructInstCapBuildExpansion request
        /// </summary>
        [Audit]
        public async Task<ActionResult> StructInstCapBuildExpansionRequestDetails(int id)
        {
            // Looks up the capacity building request by id and hands the payload unchanged to its
            // details partial.
            var response = await _apiWorkFlowAcademicService.GetStructInstCapBuildExpansionRequestDetails(id);
            var model = response.Response;
            return PartialView("_StructInstCapBuildExpansionRequestDetails", model);
        }

        #endregion
    }
}
