/*
 * Serves employee workflow tracks to the client as views and JSON, and passes all reads and writes
 * to the two injected API services. The grid read stamps the signed-in user's scope onto the
 * search and keeps the latest search-button criteria in TempData, so Index can render with them
 * later. Save and SaveBySection send batches of tracks and turn the service's per-row boolean
 * results into one status/message pair. The lookup actions reshape service responses into small
 * anonymous JSON objects that GET requests can fetch. The academic lookups return an empty list
 * when a required input is missing.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using BLL.Base;
using BLL.WorkFlow;
using ERPWeb.Areas.WFAcademic;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.ApiDto;
using SST.Integration.Dto;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class EmployeeTrackApiController : BaseController
    {

        /// <summary>
        /// Gives the academic lookups (track type, sub-contract group, assignment). Every other
        /// action uses _apiWfService.
        /// </summary>
        private readonly IApiWFAcademicService _apiWFAcademicService;
        private readonly IApiWorkFlowService _apiWfService;

        public EmployeeTrackApiController(IApiWFAcademicService apiWFAcademicService, IApiWorkFlowService apiWfService)
        {
            _apiWFAcademicService = apiWFAcademicService;
            _apiWfService = apiWfService;
        }

        /// <summary>
        /// Holds the last grid search in TempData under "SavedSearchCriteria". Peek reads the value
        /// without marking it for removal, so it lasts across later requests. When nothing is
        /// stored, the getter returns a new empty model rather than null.
        /// </summary>
        SerchEmpTrackModel SavedSearchCriteria
        {
            get { return (SerchEmpTrackModel)(TempData.Peek("SavedSearchCriteria") ?? new SerchEmpTrackModel()); }
            set { TempData["SavedSearchCriteria"] = value; }
        }

        #region Actions
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // Index passes the saved criteria as the view model so the search form can reopen with
            // the user's previous filters.
            ViewBag.CurrentCountry = CurrentCountry;
            ViewBag.IsSavedSearchCriteriaExisting = SavedSearchCriteria == null;
            return View(SavedSearchCriteria);
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> EmployeeTrack_Read([DataSourceRequest] DataSourceRequest request, SerchEmpTrackModel employeeSearch)
        {
            // These five lines overwrite whatever the client sent with the signed-in user's
            // sections, employee code, employee lists and location. As a result, the service
            // always filters by the caller's own scope.
            employeeSearch.CurrentEmpSectionCode = CurrentUser.UserSections;
            employeeSearch.CurrentEmployeeCode = CurrentUser.EmployeeCode;
            employeeSearch.CurrentEmpUserEmployees = CurrentUser.UserEmployees;
            employeeSearch.CurrentUserEmployeesFullOption = CurrentUser.UserEmployeesFullOption;
            employeeSearch.LocationCode = CurrentUser.LocationCode;

            // Turns the grid's paging/sorting request into the service's paging model. The paged
            // response is converted back into a DataSourceResult below, so the grid can bind to
            // it.
            employeeSearch.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            // Only searches fired by the search button replace the saved criteria, so paging or
            // sorting the grid never overwrites them.
            if (employeeSearch.IsFromSearchButton)
                SavedSearchCriteria = employeeSearch;

            var response = await _apiWfService.GetEmployeeTrack_Read(employeeSearch);
            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        public async Task<JsonResult> GetTrackByRequestType(int requestTypeId)
        {
            var response = await _apiWfService.GetTrackByRequestType(requestTypeId);
            var track = response.Response;
            return Json(track, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the employee's track for one request type. TrackName comes from TrackName when
        /// the interface language is Arabic, and from TrackNameEn otherwise.
        /// </summary>
        public async Task<JsonResult> GetEmployeeTrack(int employeeId, int requestTypeId)
        {
            var response = await _apiWfService.GetEmployeeTrack(employeeId, requestTypeId, false);
            var result = response.Response;
            return Json(new
            {
                TrackName = CurrentLanguage == Models.Base.Languages.Arabic ? result.TrackName : result.TrackNameEn,
                result.TrackId,
                result.PositionName,
                result.IsOverloadBudget,
                ContractEndDate = result.ContractEndDate.GetValueOrDefault().ToString("dd-MM-yyyy")
            }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Uses the two-argument service overload. On failure it returns an empty
        /// EmployeeTrackModel, so the client gets default values (TrackId 0, null name, false)
        /// instead of an error.
        /// </summary>
        public async Task<JsonResult> GetEmployeeTrackOverLoadBudget(int employeeCode, int requestType)
        {
            var response = await _apiWfService.GetEmpTrackOverLoadBudget(employeeCode, requestType);
            EmployeeTrackModel empTrackModel = response.IsSucceded ? response.Response : new EmployeeTrackModel();

            return Json(new
            {
                empTrackModel.TrackId,
                empTrackModel.TrackName,
                empTrackModel.IsOverloadBudget
            }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Same pattern as GetEmployeeTrackOverLoadBudget, but passes the caller's isOverloadBudget
        /// flag to the three-argument service overload.
        /// </summary>
        public async Task<JsonResult> GetEmpTrackOverLoadBudget(int employeeCode, int requestType, bool isOverloadBudget)
        {
            var response = await _apiWfService.GetEmpTrackOverLoadBudget(employeeCode, requestType, isOverloadBudget);
            EmployeeTrackModel empTrackModel = response.IsSucceded ? response.Response : new EmployeeTrackModel();

            return Json(new
            {
                empTrackModel.TrackId,
                empTrackModel.TrackName,
                empTrackModel.IsOverloadBudget
            }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Like GetEmployeeTrack, with the language-chosen track name, but adds the cost center
        /// name and drops the contract end date.
        /// </summary>
        public async Task<JsonResult> GetEmployeeTrackAndCostCenter(int employeeId, int requestTypeId)
        {
            var response = await _apiWfService.GetEmployeeTrackAndCostCenter(employeeId, requestTypeId);
            var result = response.Response;
            return Json(new
            {
                TrackName = CurrentLanguage == Models.Base.Languages.Arabic ? result.TrackName : result.TrackNameEn,
                result.TrackId,
                result.PositionName,
                result.IsOverloadBudget,
                result.CostCenterName
            }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the employee's full placement for a request type: location, organisation codes
        /// and names, level, position, cost center and hiring dates. All fields come straight from
        /// the service response.
        /// </summary>
        public async Task<JsonResult> GetEmployeeTrackWithCostCenterAndLevel(int employeeId, int requestTypeId)
        {
            var response = await _apiWfService.GetEmployeeTrackWithCostCenterAndLevel(employeeId, requestTypeId);
            var result = response.Response;
            return Json(new
            {
                result.LocationName,
                result.TrackName,
                result.TrackId,
                result.PositionName,
                result.IsOverloadBudget,
                result.CostCenterName,
                result.LevelName,
                result.DivisionName,
                result.DepartmentName,
                result.SectionName,
                SectionNameEn = result.SectionName,
                result.GeneralTypeName,
                result.GeneralTypeCode,
                result.LevelCode,
                result.DivisionCode,
                result.DepartmentCode,
                result.SectionCode,
                result.PositionCode,
                result.CostCenter,
                result.HiringDate,
                result.HiringDateHijri,
                result.LocationCode

            }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// A null monthlyEffectTypeCode is sent to the service as 0. The JSON combines track fields
        /// from EmployeeTrackDto with position and cost center from EmployeeInfo.
        /// </summary>
        public async Task<JsonResult> GetEmpTrackAndCostCenterForMonthlyEffectsReq(int employeeId, int requestTypeId
            , int? monthlyEffectTypeCode)
        {
            var response = await _apiWfService.GetOtherEmployeeTrackFromOtherEmp(employeeId, requestTypeId, monthlyEffectTypeCode ?? 0, false);
            var result = response.Response;
            var employeeTrack = result.EmployeeTrackDto;
            return Json(new
            {
                employeeTrack.TrackName,
                employeeTrack.TrackId,
                result.EmployeeInfo.PositionName,
                employeeTrack.IsOverloadBudget,
                result.EmployeeInfo.CostCenter
            }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Makes the same service call and returns the same JSON shape as
        /// GetEmpTrackAndCostCenterForMonthlyEffectsReq.
        /// </summary>
        public async Task<JsonResult> GetEmpTrackMonthlyEffectsReq(int employeeId, int requestTypeId
            , int? monthlyEffectTypeCode)
        {
            var response = await _apiWfService.GetOtherEmployeeTrackFromOtherEmp(employeeId, requestTypeId, monthlyEffectTypeCode ?? 0, false);
            var result = response.Response;
            var employeeTrack = result.EmployeeTrackDto;
            return Json(new
            {
                employeeTrack.TrackName,
                employeeTrack.TrackId,
                result.EmployeeInfo.PositionName,
                employeeTrack.IsOverloadBudget,
                result.EmployeeInfo.CostCenter
            }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Looks up the track for a permission request type, narrowed by an optional
        /// time-permission code. IsExist is passed through so the client can tell whether a track
        /// was found.
        /// </summary>
        public async Task<JsonResult> GetPermissionRequestTrackByType(int requestTypeId, byte? timePermissionCode)
        {
            var response = await _apiWfService.GetPermissionRequestTrackByType(requestTypeId, timePermissionCode);
            var result = response.Response;
            return Json(new
            {
                result.TrackName,
                result.TrackId,
                result.IsOverloadBudget,
                result.IsExist
            }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Loads the track being edited, or an empty one for a null id, together with its lookup
        /// data in one service call. The organisation codes, employee name, detail rows and
        /// request-type groups go into ViewBag for the form.
        /// </summary>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            var response = await _apiWfService.GetForSaveWfEmployeeTrack(id);
            var result = response.Response;
            ViewBag.SectionCode = result.SectionCode;
            ViewBag.DepartmentCode = result.DepartmentCode;
            ViewBag.DivisionCode = result.DivisionCode;
            ViewBag.EmployeeName = result.EmployeeName;
            ViewBag.employeeTrackDetails = result.EmployeeTrackDetails;
            ViewBag.RequestTypesGroups = result.RequestTypesGroups;

            var empTrack = result.EmployeeTrack;
            // Ajax callers get the partial view, for example when the form opens in a dialog.
            // Normal navigation gets the full page.
            return Request.IsAjaxRequest() ? PartialView(empTrack) : View(empTrack);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(List<ApiEmployeeTrackModel> employeeTracks, bool isAdd, int employeeCode)
        {
            // Model-binding errors are returned as a failed JSON status before the service is
            // called.
            if (!ModelState.IsValid) return Json(new { status = false, message = GetModelError() });
            try
            {
                var lstResults = new List<bool>();
                // Every row carries the same add/edit flag, taken from the single isAdd parameter.
                employeeTracks.ForEach(p => p.isAdd = isAdd);
                var response = await _apiWfService.AddWfEmployeeTrack(employeeTracks);
                lstResults = response.Response;
                var status = response.IsSucceded;
                var message = response.Message;

                // The per-row results decide the outcome, and the service's IsSucceded is
                // overwritten in every branch. For example, [true, true] gives success, [true,
                // false, true] gives partial success and [false] gives failure. A null list
                // compares as null, not true, so it counts as failure. An empty list makes All
                // true, so it counts as success.
                if (lstResults?.All(p => p) == true)
                {
                    status = true;
                    // A non-empty message from the service always takes priority over the default
                    // resource text.
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveSuccess : message;
                }
                else if (lstResults?.Any(p => p) == true)
                {
                    status = true;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveSuccessWithErrorinSomeRows : message;
                }
                else
                {
                    status = false;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message;
                }
                return Json(new
                {
                    status,
                    message
                });
            }
            catch (Exception ex)
            {
                // The exception is only logged. Control then falls through to the generic-error
                // response after the catch block.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Employee Tracks Error");
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Deletes one track by id. The service result becomes status, and an empty message is
        /// replaced with the default delete success or failure text.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _apiWfService.RemoveWfEmployeeTrack(id);
                var status = response.IsSucceded;
                var message = response.Message;

                if (status)
                {
                    status = true;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.DeleteSuccess : message;
                }
                else
                {
                    status = false;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.DeleteFailed : message;
                }
                return Json(new
                {
                    status,
                    message
                });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Employee Track Error");
            }

            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// checked if there are employees with desireed track or not
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> CheckEmployeesHaveTrack(string divisionCode, string departmentCode, string sectionCode, List<int> requestTypes)
        {
            // Builds the employee search from the chosen division, department and section, limited
            // to the signed-in user's sections and employee list. The requested types are then
            // attached so the service can report whether any matching employee already has one of
            // those tracks.
            var empSearch = new EmployeeSearch(extButtonsEnabled: true)
            {
                SrchDivisionCode = divisionCode,
                SrchDepartmentCode = departmentCode,
                SrchSectionCode = sectionCode,
                SectionCode = CurrentUser.UserSections,
                UserEmployees = CurrentUser.UserEmployees
            };
            var custom = new EmpSearchWithReqCodeLst { EmpSearch = empSearch, RequestTypes = requestTypes };

            var response = await _apiWfService.AreThereEmployeesAssignedToTracks(custom);
            var isFound = response.Response;
            return Json(new { isFound });
        }
        #endregion

        #region SaveBySection

        #region Actions
        /// <summary>
        /// Shows the by-section form. The request-type groups for its selectors come from the
        /// sub-contract groups returned by the service.
        /// </summary>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> SaveBySection()
        {
            var repository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var response = await _apiWfService.GetSubContractGroupsAll();
            ViewBag.RequestTypesGroups = response.Response;
            return Request.IsAjaxRequest() ? PartialView() : View();
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> SaveBySection(List<ApiEmployeeTrackModel> employeeTracks, int statusId, string divisionCode, string departmentCode, string sectionCode)
        {
            if (!ModelState.IsValid)
            {
                return Json(new { status = false, message = GetModelError() });
            }
            try
            {
                var lstResults = new List<bool>();
                var custom = new EmpSearchAndemployeeTracksLst();
                // Same scoping as CheckEmployeesHaveTrack, plus the user's location code. The
                // service uses this search to decide which employees receive the posted tracks.
                var empSearch = new EmployeeSearch(extButtonsEnabled: true)
                {
                    SrchDivisionCode = divisionCode,
                    SrchDepartmentCode = departmentCode,
                    SrchSectionCode = sectionCode,
                    SectionCode = CurrentUser.UserSections,
                    UserEmployees = CurrentUser.UserEmployees,
                    LocationCode = CurrentUser.LocationCode
                };
                custom.EmpSearch = empSearch;
                custom.employeeTracks = employeeTracks;
                // statusId is passed to the service unchanged, together with the search and the
                // tracks.
                custom.statusId = statusId;
                
                var response = await _apiWfService.SaveEmpTrackBySection(custom);
                lstResults = response.Response;
                var status = response.IsSucceded;
                var message = response.Message;

                // Turns per-row results into status and message exactly as the single-employee
                // Save does: all true means success, some true means partial success, and none or
                // null means failure.
                if (lstResults?.All(p => p) == true)
                {
                    status = true;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveSuccess : message;
                }
                else if (lstResults?.Any(p => p) == true)
                {
                    status = true;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveSuccessWithErrorinSomeRows : message;
                }
                else
                {
                    status = false;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message;
                }
                return Json(new
                {
                    status,
                    message
                });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Tracks By Section Error");
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }
        #endregion

        #endregion

        #region Academic API Calls

        public async Task<JsonResult> GetAcademicTrackType(int employeeId, int requestTypeId)
        {
            // An employeeId of 0 returns an empty list without calling the service, so a form with
            // no employee selected gets a valid empty array.
            if (employeeId == 0)
            {
                return Json(new List<AcademicTrackTypeModel>(), JsonRequestBehavior.AllowGet);
            }
            var contractTypes = await _apiWFAcademicService.GetAcademicTrackType(employeeId, requestTypeId);
            return Json(contractTypes.Response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the employee's sub-contract groups for the request type as of requestDate.
        /// </summary>
        public async Task<JsonResult> GetSubContractGroupForEmployee(int employeeId, int requestTypeId, DateTime requestDate)
        {
            var contractTypes = await _apiWFAcademicService.GetSubContractGroupForEmployee(employeeId, requestTypeId, requestDate);
            return Json(contractTypes.Response, JsonRequestBehavior.AllowGet);
        }

        public async Task<JsonResult> GetAssignmentForEmployee(int employeeId, int? subContractGroupCode)
        {
            // With no sub-contract group chosen there are no assignments to show, so an empty list
            // is returned. Past this check the code is known to be non-null, and GetValueOrDefault
            // simply unwraps it.
            if (subContractGroupCode == null)
            {
                return Json(new List<AssignmentModel>(), JsonRequestBehavior.AllowGet);
            }
            var contractTypes = await _apiWFAcademicService.GetAssignmentForEmployee(employeeId, subContractGroupCode.GetValueOrDefault());
            return Json(contractTypes.Response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        /// <summary>
        /// Renders the _RequestTypes partial for one request-type group. The partial gets the track
        /// detail rows only through ViewBag and receives no model. A null id is passed to the
        /// service unchanged.
        /// </summary>
        public async Task<ActionResult> RequestTypesDetails(int? id, int requestTypeGroupCode)
        {
            var response = await _apiWfService.RequestTypesDetails(id, requestTypeGroupCode);
            ViewBag.employeeTrackDetails = response.Response.EmployeeTrackDetails;

            return PartialView("_RequestTypes");
        }
        /// <summary>
        /// The by-section version of RequestTypesDetails. It has no track id, loads details for the
        /// group alone and renders _RequestTypesForSections.
        /// </summary>
        public async Task<ActionResult> RequestTypesForSectionsDetails(int requestTypeGroupCode)
        {
            var response = await _apiWfService.RequestTypesForSectionsDetails(requestTypeGroupCode);
            ViewBag.employeeTrackDetails = response.Response.EmployeeTrackDetails;

            return PartialView("_RequestTypesForSections");
        }
    }
}
