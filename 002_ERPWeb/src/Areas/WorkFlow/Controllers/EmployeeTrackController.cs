/*
 * Serves the screens that assign workflow tracks to employees, one track per request type, either
 * for a single employee or for every employee in a division, department or section. Search
 * results, track lookups and academic lookups go out as JSON. Saves go through
 * EmployeeTrackRepository one request type at a time, and each row's outcome is collected into a
 * success, partial-success or failure reply. When data auditing is enabled, each successful write
 * or delete is logged on a background thread; the values it needs from the current request are
 * captured before that thread starts. The last search is kept in TempData so the track list can
 * show it again later.
 */
namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web;
    using System.Web.Mvc;
    using BLL.Base;
    using BLL.Personal;
    using BLL.WorkFlow;
    using ERPWeb.Areas.WFAcademic;
    using ERPWeb.Controllers;
    using Kendo.Mvc.Extensions;
    using Kendo.Mvc.UI;
    using global::Models.Base;
    using global::Models.Base.Resources;
    using global::Models.Common;
    using global::Models.Personal;
    using global::Models.Personal.Resources;
    using global::Models.WorkFlow;
    using global::Models.WorkFlow.AcademicDto;
    using global::Models.WorkFlow.Resources;
    using SST.Integration.Dto;

    /// <summary>
    /// Handles creation, editing, deletion and bulk assignment of employee workflow tracks, plus
    /// lookups other screens call to find the track for an employee and request type.
    /// </summary>
    public class EmployeeTrackController : BaseController
    {
        /// <summary>
        /// Academic web API client supplied through the constructor; only the async academic lookup
        /// actions near the end use it.
        /// </summary>
        private readonly IApiWFAcademicService _apiWFAcademicService;

        /// <summary>
        /// Reads with TempData.Peek, which does not mark the entry for removal, so the saved
        /// criteria survive any number of reads until they are overwritten. When nothing is stored,
        /// the getter returns a new empty SerchEmpTrackModel instead of null.
        /// </summary>
        private SerchEmpTrackModel SavedSearchCriteria
        {
            get { return (SerchEmpTrackModel)(TempData.Peek("SavedSearchCriteria") ?? new SerchEmpTrackModel()); }
            set { TempData["SavedSearchCriteria"] = value; }
        }

        public EmployeeTrackController(IApiWFAcademicService apiWFAcademicService)
        {
            _apiWFAcademicService = apiWFAcademicService;
        }




        [Audit]
        public ActionResult Index()
        {
            // Needs the View privilege; without it the shared unauthorized view is shown instead
            // of the list.
            if (!CheckAuthorization((int)WorkFlowPrivileges.View))
                return View(UnAuthorized);

            ViewBag.CurrentCountry = CurrentCountry;
            ViewBag.IsSavedSearchCriteriaExisting = SavedSearchCriteria == null;
            // The last saved search criteria become the view model, so the search form opens with
            // the values used before.
            return View(SavedSearchCriteria);

        }

        public ActionResult EmployeeTrack_Read([DataSourceRequest] DataSourceRequest request,
            SerchEmpTrackModel employeeSearch)
        {
            // Every user-scoping field is overwritten with the signed-in user's sections, employee
            // code, employee lists and location, replacing whatever the request bound to them
            // before the repository query runs.
            employeeSearch.CurrentEmpSectionCode = CurrentUser.UserSections;
            employeeSearch.CurrentEmployeeCode = CurrentUser.EmployeeCode;
            employeeSearch.CurrentEmpUserEmployees = CurrentUser.UserEmployees;
            employeeSearch.CurrentUserEmployeesFullOption = CurrentUser.UserEmployeesFullOption;
            employeeSearch.LocationCode = CurrentUser.LocationCode;

            //Save Search criteria in TempData to return in the same searched criteria after comming from visa and return to employeeTrack agian
            if (employeeSearch.IsFromSearchButton) SavedSearchCriteria = employeeSearch;
            EmployeeTrackRepository employeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
            // GetAll returns the full filtered list. Kendo's ToDataSourceResult then applies the
            // grid's paging, sorting and filtering to it in memory.
            var employeeTrackList = employeeTrackRepository.GetAll(employeeSearch, CurrentCountry);
            return Json(employeeTrackList.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetTrackByRequestType(int requestTypeId)
        {
            // Returns every track that can be chosen for the given request type, for dropdowns
            // that depend on the selected request type.
            EmployeeTrackRepository employeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
            var trackList = employeeTrackRepository.GetLstTrackByRequestType(requestTypeId);
            return Json(trackList, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetEmployeeTrack(int employeeId, int requestTypeId)
        {
            EmployeeTrackRepository employeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
            EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // Two independent lookups: employee details from EmployeeRepository and the employee's
            // track for the request type from EmployeeTrackRepository. They are combined into one
            // anonymous JSON object.
            var employeeData = employeeRepository.GetById(employeeId);
            var trackModel = employeeTrackRepository.GetEmployeeTrack(employeeId, requestTypeId);
            // The contract expiry date is formatted as day-month-year with dashes. A null expiry
            // goes through GetValueOrDefault, so the client receives DateTime's default value
            // formatted as text, never null.
            return Json(new { trackModel.TrackName, trackModel.TrackId, employeeData.PositionName, trackModel.IsOverloadBudget, ExpiryDate = employeeData.ContractExpireDate.GetValueOrDefault().ToString("dd-MM-yyyy") }, JsonRequestBehavior.AllowGet);
        }



        /// <summary>
        /// Same as GetEmployeeTrack, but returns the employee's cost center from
        /// GetEmployeeCostCenter in place of the contract expiry date.
        /// </summary>
        public JsonResult GetEmployeeTrackAndCostCenter(int employeeId, int requestTypeId)
        {
            EmployeeTrackRepository employeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
            EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var employeeData = employeeRepository.GetById(employeeId);
            var employeeCostCenter = employeeRepository.GetEmployeeCostCenter(employeeId);
            var trackModel = employeeTrackRepository.GetEmployeeTrack(employeeId, requestTypeId);

            return Json(new { trackModel.TrackName, trackModel.TrackId, employeeData.PositionName, trackModel.IsOverloadBudget, employeeCostCenter }, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetEmployeeTrackWithCostCenterAndLevel(int employeeId, int requestTypeId)
        {
            EmployeeTrackRepository employeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
            EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var employeeData = employeeRepository.GetById(employeeId);
            // The cost center name is looked up from the cost center code stored on the employee
            // record, not from the employee id as in GetEmployeeTrackAndCostCenter.
            var employeeCostCenter = employeeRepository.GetEmployeeCostCenterName(employeeData.CostCenter);
            var trackModel = employeeTrackRepository.GetEmployeeTrack(employeeId, requestTypeId);

            // Bundles the employee's location, organisation hierarchy names and codes, level, cost
            // center and both hiring dates with the track, so the client can fill its request
            // header in one call.
            return Json(new
            {
                employeeData.LocationName,
                trackModel.TrackName,
                trackModel.TrackId,
                employeeData.PositionName,
                trackModel.IsOverloadBudget,
                employeeCostCenter,
                employeeData.LevelName,
                employeeData.DivisionName,
                employeeData.DepartmentName,
                employeeData.SectionName,
                SubSectionName = employeeData.SectionName,
                employeeData.LevelCode,
                employeeData.DivisionCode,
                employeeData.DepartmentCode,
                employeeData.SectionCode,
                employeeCode = employeeData.PositionCode,
                employeeData.CostCenter,
                employeeData.HiringDate,
                employeeData.HiringDateHijri
            }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Works like GetEmployeeTrackAndCostCenter, but the track is resolved by a repository
        /// method that also takes the optional monthly effect type, which can change which track
        /// applies.
        /// </summary>
        public JsonResult GetEmpTrackAndCostCenterForMonthlyEffectsReq(int employeeId, int requestTypeId, int? monthlyEffectTypeCode)
        {
            EmployeeTrackRepository employeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
            EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var employeeData = employeeRepository.GetById(employeeId);
            var employeeCostCenter = employeeRepository.GetEmployeeCostCenter(employeeId);
            var trackModel = employeeTrackRepository.GetEmployeeTrackForMonthlyEffectsReq(employeeId, requestTypeId, monthlyEffectTypeCode);

            return Json(new { trackModel.TrackName, trackModel.TrackId, employeeData.PositionName, trackModel.IsOverloadBudget, employeeCostCenter }, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetMonthlyEffectsRequestTrackByType(int requestTypeId, int? monthlyEffectTypeCode)
        {
            EmployeeTrackRepository employeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
            EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // Resolves the track from the request type and monthly effect type alone, without an
            // employee.
            var trackModel = employeeTrackRepository.GetMonthlyEffectsRequestTrackByType(requestTypeId, monthlyEffectTypeCode);
            bool isRequestPermited = false;
            //If Default Type Selected
            if (trackModel.TrackId != null) isRequestPermited = true;
            return Json(new { trackModel.TrackName, trackModel.TrackId, trackModel.IsOverloadBudget, isRequestPermited }, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetPermissionRequestTrackByType(int requestTypeId, byte? timePermissionCode)
        {
            EmployeeTrackRepository employeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
            EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // Same pattern as the monthly-effects lookup, keyed by the optional time permission
            // code. A request counts as permitted only when a TrackId comes back.
            var trackModel = employeeTrackRepository.GetPermissionRequestTrackByType(requestTypeId, timePermissionCode);
            bool isRequestPermited = false;
            //If Default Type Selected
            if (trackModel.TrackId != null) isRequestPermited = true;
            return Json(new { trackModel.TrackName, trackModel.TrackId, trackModel.IsOverloadBudget, isRequestPermited }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The id is an employee id. With a value, the form edits that employee's tracks and needs
        /// the Modify privilege; without one, it creates new tracks and needs Add.
        /// </summary>
        public ActionResult Save(int? id)
        {
            var privilege = id.HasValue ? WorkFlowPrivileges.Modify : WorkFlowPrivileges.Add;
            if (!CheckAuthorization((int)privilege)) return View(UnAuthorized);
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            // The grid always lists every active request type, whether or not the employee has a
            // stored track for it.
            var requestTypes = requestTypeRepository.GetAllActiveTypes();
            EmployeeTrackRepository employeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);

            var objEmployeeTracks = new List<EmployeeTrackModel>();
            EmployeeTrackModel employeeTrackVM;

            if (id != null)
            {
                // First requires at least one stored track row for this employee; with none, it
                // throws an InvalidOperationException. That first row supplies the employee id for
                // the hierarchy lookup below.
                var employeeTrackModels = employeeTrackRepository.GetByEmployeeId(id.GetValueOrDefault());
                employeeTrackVM = employeeTrackModels.First();

                foreach (var item in requestTypes)
                {
                    // For each active request type, the track is taken from the first stored row
                    // with the same RequestTypeId. When there is no match, FirstOrDefault on the
                    // nullable TrackId gives null, so that type shows no track. A null
                    // RequestTypeId becomes 0, and the display name follows the current language.
                    objEmployeeTracks.Add(new EmployeeTrackModel
                    {
                        TrackId = employeeTrackModels.Where(p => p.RequestTypeId == item.RequestTypeId)
                            .Select(p => p.TrackId).FirstOrDefault(),
                        RequestTypeId = item.RequestTypeId ?? 0,
                        RequestTypeName = CurrentLanguage == Languages.Arabic ? item.RequestTypeName : item.RequestTypeNameEn,
                    });
                }
                var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                // Loads the employee's division, department and section codes and a
                // language-specific name, so the edit form can preselect the employee's place in
                // the hierarchy.
                var employeeInfo = employeeRepository.GetHirarchyEmployeeInfo(employeeTrackVM.EmployeeId.GetValueOrDefault());
                ViewBag.SectionCode = employeeInfo.SectionCode;
                ViewBag.DepartmentCode = employeeInfo.DepartmentCode;
                ViewBag.DivisionCode = employeeInfo.DivisionCode;
                ViewBag.EmployeeName = CurrentLanguage == Languages.Arabic ? employeeInfo.Arabic_Name : employeeInfo.Name;
            }
            else
            {
                // In add mode the view model is empty and every request type starts with no track
                // selected.
                employeeTrackVM = new EmployeeTrackModel();
                foreach (var item in requestTypes)
                {
                    objEmployeeTracks.Add(new EmployeeTrackModel
                    {
                        TrackId = null,
                        RequestTypeId = item.RequestTypeId ?? 0,
                        RequestTypeName = CurrentLanguage == Languages.Arabic ? item.RequestTypeName : item.RequestTypeNameEn,
                    });
                }
            }

            ViewBag.employeeTrackDetails = objEmployeeTracks;
            var requestTypesRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            // Request type groups let the view load request type rows per group, through
            // RequestTypesDetails.
            ViewBag.RequestTypesGroups = requestTypesRepository.GetRequestTypesGroups();

            // Ajax callers get only the partial view, for use in a popup; a normal navigation gets
            // the full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView(employeeTrackVM);
            }
            else
            {
                return View(employeeTrackVM);
            }
        }


        [HttpPost]
        public ActionResult Save(List<EmployeeTrackModel> employeeTracks, bool isAdd, int employeeCode)
        {
            // The privilege checked depends on the isAdd flag posted with the form: Add when
            // creating, Modify when editing.
            if (!CheckAuthorization((int)(isAdd ? WorkFlowPrivileges.Add : WorkFlowPrivileges.Modify))) return View(UnAuthorized);
            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() });
            EmployeeTrackRepository employeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
            // On add, the single employee code is wrapped in a list for the list-based check. If
            // it reports that a track is already assigned, the request stops before anything is
            // written.
            var employeeCodes = new List<int?> { employeeCode };
            if (isAdd && employeeTrackRepository.AreSectionEmployeesAssignedToTrack(employeeCodes))
            {
                return Json(new { success = false, message = EmployeeTrackRes.EmployeeHasTrack });
            }
            // A TrackId of -1 means no track was picked for that request type. When every row is
            // -1, or the list is empty (All returns true for an empty list), the save is refused
            // with EnterTrack.
            if (employeeTracks.All(c => c.TrackId.GetValueOrDefault() == -1))
            {
                return Json(new { success = false, message = EmployeeTrackRes.EnterTrack });
            }
            try
            {
                var isSavedSuccessfully = new List<bool>();
                foreach (var employeeTrack in employeeTracks)
                {
                    // A fresh model is built from each posted row. Only the employee, the request
                    // type and the track are carried over, and -1 becomes null so a blank
                    // selection is stored as "no track" for that request type.
                    var employeeTrackModel = new EmployeeTrackModel
                    {
                        EmployeeId = employeeCode,
                        RequestTypeId = employeeTrack.RequestTypeId,
                        TrackId = employeeTrack.TrackId == -1 ? null : employeeTrack.TrackId,
                    };
                    EmployeeTrackModel oldEntity = null;
                    if (isAdd)
                    {
                        employeeTrackRepository.Add(employeeTrackModel);
                    }
                    else
                    {
                        // In edit mode each row checks for an existing record first. A request
                        // type with no stored row is inserted, and one that already exists is
                        // updated; the old record is kept for the audit log.
                        oldEntity = employeeTrackRepository.GetTrackByEmployeeAndRequest(employeeCode, employeeTrack.RequestTypeId);
                        if (oldEntity == null)
                        {
                            employeeTrackRepository.Add(employeeTrackModel);
                        }
                        else
                        {
                            employeeTrackRepository.Edit(employeeTrackModel);
                        }
                    }
                    // The repository is reused for every row, so OperationResult always reflects
                    // the last Add or Edit call. A value of zero or less counts that row as
                    // failed.
                    if (employeeTrackRepository.OperationResult > 0)
                    {
                        isSavedSuccessfully.Add(true);
                        if (AppSettings.AuditingDataEnabled)
                        {
                            // Auditing runs only for rows that saved. The old record is null for
                            // inserts, which makes the log entry an insert rather than an update.
                            LogDataSave(employeeCode, employeeTrack.RequestTypeId, oldEntity);
                        }
                    }
                    else
                    {
                        isSavedSuccessfully.Add(false);
                    }
                }
                // Combines the per-row outcomes. For example, with three request types where two
                // save and one fails, All is false and Any is true, so the reply has success true
                // with the partial-save message. Only when no row saves is success false.
                if (isSavedSuccessfully.All(p => p))
                {
                    return Json(new { success = true, message = ValidationMessageRes.SaveSuccess });
                }
                else if (isSavedSuccessfully.Any(p => p))
                {
                    return Json(new { success = true, message = ValidationMessageRes.SaveSuccessWithErrorinSomeRows });
                }
                else
                {
                    return Json(new { success = false, message = ValidationMessageRes.SaveFailed });
                }
            }
            catch (Exception ex)
            {
                // Any exception is written to the error log, and control falls through to the
                // general-error JSON reply.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Employee Tracks Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Writes one audit entry for one employee and request type on a background thread, without
        /// blocking the request.
        /// </summary>
        private void LogDataSave(int employeeCode, int requestTypeId, EmployeeTrackModel oldEntity)
        {
            // The request, user code and both connection strings are copied into locals before the
            // thread starts, so the thread uses those captured values rather than reading them
            // from the controller later.
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var thread = new Thread(t =>
            {
                var employeeTrackRepository = new EmployeeTrackRepository(connectionString, CurrentLanguage);
                // The record is read back after the save, so the audit entry holds its stored
                // state as the new entity.
                var updatedRecord = employeeTrackRepository.GetTrackByEmployeeAndRequest(employeeCode, requestTypeId);
                // A null oldEntity marks an insert, giving insert remarks in English and Arabic
                // and the Inserting audit type. Otherwise the entry is logged as an update, with
                // the old record for comparison.
                var log = new LoggingModel
                {
                    NewEntity = updatedRecord,
                    OldEntity = oldEntity,
                    Remarks = oldEntity == null ? string.Format("Inserting new Track for Employee {0}", employeeCode) : string.Format("Updating Track for Employee {0}", employeeCode),
                    RemarksAr = oldEntity == null ? string.Format("إضافة مسار جديد للموظف {0}", employeeCode) : string.Format("تعديل مسار للموظف {0}", employeeCode),
                    AuditType = oldEntity == null ? AuditTypes.Inserting : AuditTypes.Updating
                };
                LogAsync(request, userCode, SystemMenus.EmployeeTrack, new List<LoggingModel> { log }, connectionString, loggingConnectionString);
            });
            // A background thread does not keep the process alive if the application shuts down
            // before the log is written.
            thread.IsBackground = true;
            thread.Start();
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            // Deleting needs the Delete privilege; the id is passed straight to the repository.
            if (!CheckAuthorization((int)WorkFlowPrivileges.Delete)) return View(UnAuthorized);
            try
            {
                EmployeeTrackRepository employeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
                EmployeeTrackModel response = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    // The record is read before deletion, and only when auditing is on, because
                    // afterwards it can no longer be read.
                    response = employeeTrackRepository.GetById(id);
                }

                EmployeeTrackModel updatedRecord = null;
                List<EmployeeTrackModel> deletedRecords = new List<EmployeeTrackModel>();
                // The repository fills both ref arguments. It may return a record it updated as
                // part of the delete, and a list of every record it removed. Both go into the
                // audit log.
                employeeTrackRepository.Delete(id, ref updatedRecord, ref deletedRecords);

                bool result;
                string message;
                if (employeeTrackRepository.OperationResult > 0)
                {
                    result = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    result = false;
                    message = ValidationMessageRes.DeleteFailed;
                }
                // Audit entries are written only for a successful delete with auditing enabled.
                if (result && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(response, updatedRecord, deletedRecords);
                }
                return Json(new { success = result, message = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Employee Track Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Builds the delete audit batch: at most one update entry, for the record the repository
        /// changed, followed by one delete entry for each removed record. All entries share the
        /// same remarks, built from the pre-delete record's EmployeeId.
        /// </summary>
        private void LogDataDelete(EmployeeTrackModel oldEntity, EmployeeTrackModel updatedRecord, List<EmployeeTrackModel> deletedRecords)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var thread = new Thread(t =>
            {
                var remarks = string.Format("Removing Track for Employee {0}", oldEntity.EmployeeId);
                var remarksAr = string.Format("حذف مسار للموظف {0}", oldEntity.EmployeeId);

                List<LoggingModel> logs = new List<LoggingModel>();

                // The update entry pairs the repository's updated record with the record read
                // before deletion.
                if (updatedRecord != null)
                {
                    logs.Add(new LoggingModel
                    {
                        NewEntity = updatedRecord,
                        OldEntity = oldEntity,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Updating
                    });
                }

                // Delete entries carry only the old entity, because nothing replaces them.
                foreach (var deletedRecord in deletedRecords)
                {
                    logs.Add(new LoggingModel
                    {
                        OldEntity = deletedRecord,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Deleting
                    });
                }

                // All entries go to LogAsync as one list, under the same request, user and
                // connection strings captured before the thread started.
                LogAsync(request, userCode, SystemMenus.EmployeeTrack, logs, connectionString, loggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        [HttpPost]
        public ActionResult CheckEmployeesHaveTrack(string divisionCode, string departmentCode, string sectionCode, List<int> requestTypes)
        {
            // Uses the same hierarchy filter as SaveBySection, limited to the signed-in user's
            // sections and employees. The client can then warn before a bulk save would overwrite
            // tracks that already exist.
            var searchModel = new EmployeeSearch(true)
            {
                SrchDivisionCode = divisionCode,
                SrchDepartmentCode = departmentCode,
                SrchSectionCode = sectionCode,
                SectionCode = CurrentUser.UserSections,
                UserEmployees = CurrentUser.UserEmployees
            };
            var employeeTrackRepo = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
            // Returns one boolean for all matching employees and the given request types, not a
            // per-employee answer.
            var doEmployeesHaveTrack = employeeTrackRepo.AreThereEmployeesAssignedToTracks(searchModel, requestTypes);
            return Json(new { doEmployeesHaveTrack });
        }

        public ActionResult SaveBySection()
        {
            // The bulk form is guarded by its own privilege, SaveTracksBySections, while the
            // matching POST checks the Add privilege.
            var privilege = WorkFlowPrivileges.SaveTracksBySections;
            if (!CheckAuthorization((int)privilege)) return View(UnAuthorized);

            var requestTypesRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            // The form starts with only the request type groups. Rows for each group come from
            // RequestTypesForSectionsDetails.
            ViewBag.RequestTypesGroups = requestTypesRepository.GetRequestTypesGroups();

            if (Request.IsAjaxRequest())
            {
                return PartialView();
            }
            else
            {
                return View();
            }
        }

        [HttpPost]
        public ActionResult SaveBySection(List<EmployeeTrackModel> employeeTracks, int statusId, string divisionCode, string departmentCode, string sectionCode)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.Add)) return View(UnAuthorized);
            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() });
            try
            {
                // As in the single-employee save, the request is refused when no row has a real
                // track, including when the list is empty.
                if (employeeTracks.All(c => c.TrackId.GetValueOrDefault() == -1))
                {
                    return Json(new { success = false, message = EmployeeTrackRes.EnterTrack });
                }
                // The using block disposes the repository when the action leaves it, including on
                // the early returns inside it.
                using (EmployeeTrackRepository employeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage))
                {
                    // The hierarchy codes chosen in the form are combined with the signed-in
                    // user's sections, employees and location. The bulk save therefore reaches
                    // only employees that this user's scope returns.
                    var employeeSearchModel = new EmployeeSearch(true)
                    {
                        SrchDivisionCode = divisionCode,
                        SrchDepartmentCode = departmentCode,
                        SrchSectionCode = sectionCode,
                        SectionCode = CurrentUser.UserSections,
                        UserEmployees = CurrentUser.UserEmployees,
                        LocationCode = CurrentUser.LocationCode,
                    };

                    EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                    var employeeModels = employeeRepository.GetEmployeesByHierarchy(employeeSearchModel);
                    // With no matching employees there is nothing to write, and the request stops
                    // with NoEmployeesInSection.
                    if (employeeModels.Count == 0)
                    {
                        return Json(new { success = false, message = EmployeeTrackRes.NoEmployeesInSection });
                    }
                    var isSavedSuccessfully = new List<bool>();
                    // Every matching employee is paired with every posted request type row. For
                    // example, 10 employees and 4 request types give 40 write attempts and 40
                    // entries in isSavedSuccessfully.
                    foreach (var employeeModel in employeeModels)
                    {
                        foreach (var employeeTrack in employeeTracks)
                        {
                            var employeeTrackModel = new EmployeeTrackModel
                            {
                                EmployeeId = employeeModel.EmployeeCode,
                                RequestTypeId = employeeTrack.RequestTypeId,
                                TrackId = employeeTrack.TrackId == -1 ? null : employeeTrack.TrackId
                            };
                            // operationResult starts true, so a row that causes no write counts as
                            // saved. That happens in mode 2 when a track is already set, and for
                            // any statusId other than 0, 1 or 2.
                            bool operationResult = true;
                            EmployeeTrackModel oldEntityTrackByEmployeeAndRequestType = null;
                            // Mode 0 inserts without checking for an existing row. The outcome
                            // depends on the repository's result for a duplicate.
                            if (statusId == 0) // Insert new ones only
                            {
                                employeeTrackRepository.Add(employeeTrackModel);
                                operationResult = employeeTrackRepository.OperationResult > 0;
                            }
                            else if (statusId == 1) // Edit and insert
                            {
                                // Mode 1 is an upsert: a missing record is inserted and an
                                // existing one is overwritten with the posted track.
                                oldEntityTrackByEmployeeAndRequestType = employeeTrackRepository.GetTrackByEmployeeAndRequest(employeeModel.EmployeeCode, employeeTrack.RequestTypeId);
                                if (oldEntityTrackByEmployeeAndRequestType == null)
                                {
                                    employeeTrackRepository.Add(employeeTrackModel); // Insert new employee track if it doesn't previously exist
                                    operationResult = employeeTrackRepository.OperationResult > 0;

                                }
                                else
                                {
                                    employeeTrackRepository.Edit(employeeTrackModel);
                                    operationResult = employeeTrackRepository.OperationResult > 0;
                                }
                            }
                            else if (statusId == 2) // Edit only if has not been entered
                            {
                                // Mode 2 inserts missing records and edits existing records only
                                // when their TrackId is null. A track that is already set is left
                                // as it is.
                                oldEntityTrackByEmployeeAndRequestType = employeeTrackRepository.GetTrackByEmployeeAndRequest(employeeModel.EmployeeCode, employeeTrack.RequestTypeId);
                                if (oldEntityTrackByEmployeeAndRequestType == null)
                                {
                                    employeeTrackRepository.Add(employeeTrackModel);
                                    operationResult = employeeTrackRepository.OperationResult > 0;
                                }
                                else if (oldEntityTrackByEmployeeAndRequestType.TrackId == null)
                                {
                                    employeeTrackRepository.Edit(employeeTrackModel);
                                    operationResult = employeeTrackRepository.OperationResult > 0;
                                }
                            }
                            if (operationResult)
                            {
                                isSavedSuccessfully.Add(true);
                                if (AppSettings.AuditingDataEnabled)
                                {
                                    // The audit runs for every row counted as saved, including
                                    // rows that mode 2 left unchanged. In mode 0 the old entity is
                                    // always null, so those rows are logged as inserts.
                                    LogDataSave(employeeModel.EmployeeCode, employeeTrack.RequestTypeId, oldEntityTrackByEmployeeAndRequestType);
                                }
                            }
                            else
                            {
                                isSavedSuccessfully.Add(false);
                            }
                        }
                    }
                    // Same combining rule as the single-employee save, applied over every employee
                    // and request type pair.
                    if (isSavedSuccessfully.All(p => p))
                    {
                        return Json(new { success = true, message = ValidationMessageRes.SaveSuccess });
                    }
                    else if (isSavedSuccessfully.Any(p => p))
                    {
                        return Json(new { success = true, message = ValidationMessageRes.SaveSuccessWithErrorinSomeRows });
                    }
                    else
                    {
                        return Json(new { success = false, message = ValidationMessageRes.SaveFailed });
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any employee or row end the whole bulk loop; they are logged and
                // the general-error reply is returned.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Tracks By Section Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }



        public async Task<JsonResult> GetAcademicTrackType(int employeeId, int requestTypeId)
        {
            // Employee id 0 means no employee is selected, so an empty list is returned without
            // calling the academic API.
            if (employeeId == 0)
                return Json(new List<global::Models.WorkFlow.AcademicDto.AcademicTrackTypeModel>(), JsonRequestBehavior.AllowGet);

            WebApiResponse<List<AcademicTrackTypeModel>> academicDataList = await _apiWFAcademicService.GetAcademicTrackType(employeeId, requestTypeId);

            // Only the Response payload of the API reply is serialized to the client.
            return Json(academicDataList.Response, JsonRequestBehavior.AllowGet);
        }
        public async Task<JsonResult> GetSubContractGroupForEmployee(int employeeId, int requestTypeId, DateTime requestDate)
        {
            // Passes the employee, request type and request date straight to the academic API and
            // returns its list payload.
            WebApiResponse<List<SubContractGroupModel>> contractTypes = await _apiWFAcademicService.GetSubContractGroupForEmployee(employeeId, requestTypeId, requestDate);
            return Json(contractTypes.Response, JsonRequestBehavior.AllowGet);
        }
        public async Task<JsonResult> GetAssignmentForEmployee(int employeeId, int? subContractGroupCode)
        {
            // With no sub-contract group chosen there is nothing to look up, so an empty
            // assignment list is returned without an API call.
            if (subContractGroupCode == null) return Json(new List<global::Models.WorkFlow.AssignmentModel>(), JsonRequestBehavior.AllowGet);

            WebApiResponse<List<global::Models.WorkFlow.AssignmentModel>> contractTypes = await _apiWFAcademicService.GetAssignmentForEmployee(employeeId, subContractGroupCode.Value);
            return Json(contractTypes.Response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Rebuilds the per-request-type track rows for a single request type group, using the same
        /// matching rules as the Save GET action. This lets the form reload one group at a time.
        /// </summary>
        public ActionResult RequestTypesDetails(int? id, int requestTypeGroupCode)
        {
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestTypes = requestTypeRepository.GetAllActiveTypesByGroups(requestTypeGroupCode);
            EmployeeTrackRepository employeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);

            var objEmployeeTracks = new List<EmployeeTrackModel>();

            if (id != null)
            {
                // As in Save, an id that has no stored track rows makes First throw.
                var employeeTrackModels = employeeTrackRepository.GetByEmployeeId(id.GetValueOrDefault());
                var employeeTrackVM = employeeTrackModels.First();

                foreach (var item in requestTypes)
                {
                    objEmployeeTracks.Add(new EmployeeTrackModel
                    {
                        TrackId = employeeTrackModels.Where(p => p.RequestTypeId == item.RequestTypeId)
                            .Select(p => p.TrackId).FirstOrDefault(),
                        RequestTypeId = item.RequestTypeId ?? 0,
                        RequestTypeName = CurrentLanguage == Languages.Arabic ? item.RequestTypeName : item.RequestTypeNameEn,
                    });
                }


            }
            else
            {
                var employeeTrackVM = new EmployeeTrackModel();
                foreach (var item in requestTypes)
                {
                    objEmployeeTracks.Add(new EmployeeTrackModel
                    {
                        TrackId = null,
                        RequestTypeId = item.RequestTypeId ?? 0,
                        RequestTypeName = CurrentLanguage == Languages.Arabic ? item.RequestTypeName : item.RequestTypeNameEn,
                    });
                }
            }

            // The rows are passed through ViewBag, and the _RequestTypes partial renders them.
            ViewBag.employeeTrackDetails = objEmployeeTracks;

            return PartialView("_RequestTypes");
        }

        /// <summary>
        /// Builds one blank row for each active request type in the group for the bulk section
        /// form. Tracks always start unset because no single employee's records apply.
        /// </summary>
        public ActionResult RequestTypesForSectionsDetails(int requestTypeGroupCode)
        {
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestTypes = requestTypeRepository.GetAllActiveTypesByGroups(requestTypeGroupCode);

            var objEmployeeTracks = new List<EmployeeTrackModel>();

            foreach (var item in requestTypes)
            {
                objEmployeeTracks.Add(new EmployeeTrackModel
                {
                    TrackId = null,
                    RequestTypeId = item.RequestTypeId ?? 0,
                    RequestTypeName = CurrentLanguage == Languages.Arabic ? item.RequestTypeName : item.RequestTypeNameEn,
                });
            }

            ViewBag.employeeTrackDetails = objEmployeeTracks;

            // Rendered by the section-specific partial, which the SaveBySection form fills per
            // group.
            return PartialView("_RequestTypesForSections");
        }
    }
}
