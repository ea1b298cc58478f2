/*
 * Runs the admin screens and JSON endpoints for evaluation types in the appraisal area: the list
 * grid, the add/edit form with its category, employee, supervisor and allowed-evaluator tabs,
 * copying a type to a later year, and lookups used by other pages. A new type has no code yet, so
 * picks made in its tabs are staged in TempData under lstSpecificEmployee,
 * lstDeletedSpecificEmployee, lstSupervisorsEvaluation and lstEmployeeAllowedEvaluate. Every read
 * merges those staged lists with stored data through TempData.Peek, and the POST Save writes the
 * staged evaluator lists after the type itself is saved. Index and the GET Save reset these keys,
 * so editing must start from one of them. When auditing is on, handlers take a before snapshot and
 * hand it with an after snapshot to private Log helpers, which write the audit entries on
 * background threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using BLL.Appraisal;
using BLL.Base;
using BLL.Common;
using BLL.Personal;
using ERPWeb.Helper;
using Models.Appraisal;
using Models.Appraisal.Resources;
using Models.Base;
using Models.Base.Resources;
using Models.Personal;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    using Models = global::Models;
    public class EvaluationTypeController : ERPWeb.Controllers.BaseController
    {
        /// <summary>
        /// Application services are injected through the constructor and kept for the controller's
        /// lifetime; employee lookups instead build a new EmployeeRepository in each action from
        /// ConnectionString and CurrentLanguage.
        /// </summary>
        private readonly IEvaluationTypeAppService _evaluationTypeAppService;
        private readonly IAppraisalCategoryAppService _appraisalCategoryAppService;
        private readonly IDepartmentEvaluationAppService _departmentEvaluationAppService;
        private readonly IEmployeeEvaluationAppService _employeeEvaluationAppService;
        private readonly IEmployeePrivilegeAppService _employeePrivilegeAppService;
        private readonly IAttendancePointSetupAppService _attendancePointSetupAppService;

        /// <summary>
        /// Only stores the injected services; no call is made until an action runs.
        /// </summary>
        public EvaluationTypeController(IEvaluationTypeAppService evaluationTypeAppService,
            IAppraisalCategoryAppService appraisalCategoryAppService,
            IDepartmentEvaluationAppService departmentEvaluationAppService,
            IEmployeeEvaluationAppService employeeEvaluationAppService,
            IEmployeePrivilegeAppService employeePrivilegeAppService,
            IAttendancePointSetupAppService attendancePointSetupAppService)
        {
            _evaluationTypeAppService = evaluationTypeAppService;
            _appraisalCategoryAppService = appraisalCategoryAppService;
            _departmentEvaluationAppService = departmentEvaluationAppService;
            _employeeEvaluationAppService = employeeEvaluationAppService;
            _employeePrivilegeAppService = employeePrivilegeAppService;
            _attendancePointSetupAppService = attendancePointSetupAppService;
        }

        #region Evaluation Type

        [Audit]
        public ActionResult Index()
        {
            // Without the view privilege the UnAuthorized view is returned and the staged lists
            // are left as they are.
            if (!CheckAuthorization((int)AppraisalPrivileges.ViewEvaluationType))
                return View(UnAuthorized);


            // Clearing both staged employee lists here means additions or removals staged in an
            // earlier editing session do not show up in the next form.
            TempData["lstSpecificEmployee"] = null;
            TempData["lstDeletedSpecificEmployee"] = null;

            return View();
        }

        public ActionResult EvaluationType_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search, int? evaluationTypeYear)
        {
            // The Kendo grid request is turned into the service's paging request and the paged
            // result is turned back, so paging and sorting are done by the service, not in memory;
            // a null year is passed on unchanged.
            var result = _evaluationTypeAppService.GetAll(search, evaluationTypeYear, ConvertDataSourceRequestToPagingRequest(request));
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        public ActionResult EvaluationTypeCategories_Read([DataSourceRequest] DataSourceRequest request, int? evaluationTypeCode)
        {
            // Builds one row for every appraisal category and overlays what is stored for this
            // type. For example, with categories 1 and 2 and only category 2 stored with
            // Percentage 40, row 1 has IsSelected false and default values, and row 2 has
            // IsSelected true and Percentage 40. A null evaluationTypeCode becomes 0 on each row.
            var appraisalCategories = _appraisalCategoryAppService.GetAppraisalCategories(null);
            var categories = _evaluationTypeAppService.GetEvaluationTypeCategories(evaluationTypeCode);
            List<EvaluationTypeCategoryModel> evaluationTypeCategories = new List<EvaluationTypeCategoryModel>();
            foreach (var appraisalCategoryModel in appraisalCategories)
            {
                evaluationTypeCategories.Add(new EvaluationTypeCategoryModel()
                {
                    AppraisalCategoryCode = appraisalCategoryModel.AppraisalCategoryCode.GetValueOrDefault(),
                    EvaluationTypeCode = evaluationTypeCode.GetValueOrDefault(),
                    AppraisalCategoryName = CurrentLanguage == Languages.Arabic ? appraisalCategoryModel.Arabic_Name : appraisalCategoryModel.Name,
                    IsSelected = categories.Any(p => p.AppraisalCategoryCode == appraisalCategoryModel.AppraisalCategoryCode),
                    IsMandatory = categories.Where(p => p.AppraisalCategoryCode == appraisalCategoryModel.AppraisalCategoryCode)
                       .Select(p => p.IsMandatory).FirstOrDefault(),
                    Percentage = categories.Where(p => p.AppraisalCategoryCode == appraisalCategoryModel.AppraisalCategoryCode)
                       .Select(p => p.Percentage).FirstOrDefault(),
                    WeightKPI = categories.Where(p => p.AppraisalCategoryCode == appraisalCategoryModel.AppraisalCategoryCode)
                       .Select(p => p.WeightKPI).FirstOrDefault(),
                    WeightCompetency = categories.Where(p => p.AppraisalCategoryCode == appraisalCategoryModel.AppraisalCategoryCode)
                       .Select(p => p.WeightCompetency).FirstOrDefault(),
                    CalculationMethodCode = appraisalCategoryModel.CalculationMethodCode,
                    IsCalculated = appraisalCategoryModel.IsCalculated,
                    CategoryTypeCode = appraisalCategoryModel.AppraisalCategoryTypes.Select(p => p.CategoryTypeCode).FirstOrDefault(),
                    AttendancePointSetupCode = categories.Where(p => p.AppraisalCategoryCode == appraisalCategoryModel.AppraisalCategoryCode)
                       .Select(p => p.AttendancePointSetupCode).FirstOrDefault(),
                    IgnoreHierarchyEvaluation = categories.Where(p => p.AppraisalCategoryCode == appraisalCategoryModel.AppraisalCategoryCode)
                       .Select(p => p.IgnoreHierarchyEvaluation).FirstOrDefault(),
                });
            }
            // ToDataSourceResult pages and sorts the complete in-memory list here, unlike
            // EvaluationType_Read.
            return Json(evaluationTypeCategories.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public ActionResult EvaluationTypeEmployee_Read([DataSourceRequest] DataSourceRequest request, int? evaluationTypeCode,
            List<byte?> locationCodeList, List<string> divisionCodeList, List<string> departmentCodeList, List<string> sectionCodeList, List<string> positionCodeList, List<byte?> levelCodeList)
        {
            // When all six filter lists are null the method returns an empty grid without querying
            // employees, so nothing is listed until the user chooses at least one filter.
            if (locationCodeList == null && divisionCodeList == null && departmentCodeList == null && sectionCodeList == null && positionCodeList == null && levelCodeList == null)
                return Json(new List<EvaluationTypeEmployeeModel>().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);

            EmployeeRepository employee = new EmployeeRepository(ConnectionString, CurrentLanguage);

            // The candidate query also gets the current user's location and country, on top of the
            // chosen filter lists.
            var listEmployees = employee.GetEmployeesList(CurrentUser.LocationCode, locationCodeList, divisionCodeList, departmentCodeList, sectionCodeList, positionCodeList, levelCodeList, CurrentCountry);
            // Makes the set of employees to exclude from the candidates: codes stored for the
            // type, then codes staged as added, then codes staged as removed are taken out.
            var evaluationTypeEmployeesLst = _evaluationTypeAppService.GetEvaluationTypeEmployees(evaluationTypeCode).ToList();


            // Peek reads the staged list and keeps it in TempData for later requests, so grid
            // refreshes can read it again.
            var specificEmployee = TempData.Peek("lstSpecificEmployee") as List<EvaluationTypeEmployeeModel>;
            if (specificEmployee != null)
                evaluationTypeEmployeesLst.AddRange(specificEmployee.Select(x => x.EmployeeCode).ToList());

            var specificDeltedLst = TempData.Peek("lstDeletedSpecificEmployee") as List<EvaluationTypeEmployeeModel>;
            if (specificDeltedLst != null)
            {
                List<int> specificDeltedEmployees = specificDeltedLst.Select(x => x.EmployeeCode).ToList();
                // Example: stored {10, 11}, staged added {12}, staged removed {11} gives the
                // exclusion set {10, 12}, so employee 11 is offered again as a candidate.
                evaluationTypeEmployeesLst = evaluationTypeEmployeesLst.Where(x => !specificDeltedEmployees.Contains(x)).ToList();
            }


            // Contains on a List is a linear scan per employee, so the cost grows with candidates
            // times excluded codes.
            listEmployees = listEmployees.Where(x => !evaluationTypeEmployeesLst.Contains(x.EmployeeCode)).ToList();

            var result = new List<EvaluationTypeEmployeeModel>();

            // Fetches the general types for all distinct codes in one call; a null code becomes 0
            // before the lookup.
            var generalTypes = employee.GetGeneralTypeByCode(listEmployees.Select(p => p.GeneralTypeCode.GetValueOrDefault()).Distinct().ToList());

            foreach (var item in listEmployees)
            {
                // Without a matching general type the null-conditional gives a null
                // GeneralTypeName rather than throwing.
                var generalType = generalTypes.Where(p => p.GeneralTypeCode == item.GeneralTypeCode).FirstOrDefault();

                result.Add(new EvaluationTypeEmployeeModel()
                {
                    EmployeeCode = item.EmployeeCode,
                    EmployeeName = CurrentLanguage == Languages.Arabic ? item.Arabic_Name : item.Name,
                    GeneralTypeName = CurrentLanguage == Languages.Arabic ? generalType?.Arabic_Name : generalType?.Name,
                    DepartmentCode = item.DepartmentCode,
                    SectionCode = item.SectionCode,
                    DivisionCode = item.DivisionCode,
                    EvaluationTypeCode = evaluationTypeCode.GetValueOrDefault()
                });
            }
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public ActionResult gridEvaluationSpecificEmployee_Read([DataSourceRequest] DataSourceRequest request, int? evaluationTypeCode)
        {
            // Builds the list of employees currently assigned to the type: stored codes, minus
            // staged removals, plus staged additions. The order differs from
            // EvaluationTypeEmployee_Read, where additions come before removals, so the two give
            // different results only for a code found in both staged lists.
            var employeeEvaluationTypelst = _evaluationTypeAppService.GetEvaluationTypeEmployees(evaluationTypeCode).ToList();

            var specificDeltedLst = TempData.Peek("lstDeletedSpecificEmployee") as List<EvaluationTypeEmployeeModel>;
            if (specificDeltedLst != null)
            {
                List<int> specificDeltedEmployees = specificDeltedLst.Select(x => x.EmployeeCode).ToList();
                employeeEvaluationTypelst = employeeEvaluationTypelst.Where(x => !specificDeltedEmployees.Contains(x)).ToList();
            }

            var specificEmployees = TempData.Peek("lstSpecificEmployee") as List<EvaluationTypeEmployeeModel>;
            // The additions are appended only when the staged list exists and is not empty.
            if (specificEmployees != null && specificEmployees.Count > 0)
            {
                var specificEmployeeCodes = specificEmployees.Select(x => x.EmployeeCode).ToList();
                employeeEvaluationTypelst.AddRange(specificEmployeeCodes);
            }

            EmployeeRepository employee = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // Employee details are loaded in one call for the combined code list, and general type
            // names are then resolved the same way as in the candidate read.
            var employees = employee.GetByIdz(employeeEvaluationTypelst);
            var result = new List<EvaluationTypeEmployeeModel>();

            var generalTypes = employee.GetGeneralTypeByCode(employees.Select(p => p.GeneralTypeCode.GetValueOrDefault()).Distinct().ToList());
            foreach (var employeeModel in employees)
            {
                var generalType = generalTypes.Where(p => p.GeneralTypeCode == employeeModel.GeneralTypeCode).FirstOrDefault();

                // IsSelected is set by checking each returned employee against the same code list
                // that was used to fetch the employees.
                result.Add(new EvaluationTypeEmployeeModel()
                {
                    EmployeeCode = employeeModel.EmployeeCode,
                    EmployeeName = CurrentLanguage == Languages.Arabic ? employeeModel.Arabic_Name : employeeModel.Name,
                    GeneralTypeName = CurrentLanguage == Languages.Arabic ? generalType?.Arabic_Name : generalType?.Name,
                    DepartmentCode = employeeModel.DepartmentCode,
                    SectionCode = employeeModel.SectionCode,
                    DivisionCode = employeeModel.DivisionCode,
                    EvaluationTypeCode = evaluationTypeCode.GetValueOrDefault(),
                    IsSelected = employeeEvaluationTypelst.Any(p => p == employeeModel.EmployeeCode)
                });
            }
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Stages employees as added to the type; nothing is written to the database here. The
        /// JsonFilter attribute fills the parameter from the posted JSON under the same name.
        /// </summary>
        [HttpPost]
        [JsonFilter(Param = "lstSpecificEmployee", JsonDataType = typeof(List<EvaluationTypeEmployeeModel>))]
        public ActionResult SaveToSpecificEmployee(List<EvaluationTypeEmployeeModel> lstSpecificEmployee)
        {
            try
            {
                // Earlier staged additions are appended to the posted list, and that combined list
                // is stored back, so repeated posts build up one list; a code posted twice appears
                // twice.
                var specificEmployee = TempData.Peek("lstSpecificEmployee") as List<EvaluationTypeEmployeeModel>;
                if (specificEmployee != null)
                    lstSpecificEmployee.AddRange(specificEmployee);
                TempData["lstSpecificEmployee"] = lstSpecificEmployee;

                // Each newly staged employee is removed from the staged removals, keeping the two
                // lists apart so a later read does not both add and remove that code. Only the
                // first matching entry is removed.
                foreach (var item in lstSpecificEmployee)
                {
                    // The removal list is a reference held in TempData, so Remove changes the
                    // stored list without assigning it again.
                    var specificDeltedLst = TempData.Peek("lstDeletedSpecificEmployee") as List<EvaluationTypeEmployeeModel>;
                    if (specificDeltedLst != null)
                        if (specificDeltedLst.Select(x => x.EmployeeCode).Contains(item.EmployeeCode))
                            specificDeltedLst.Remove(specificDeltedLst.FirstOrDefault(x => x.EmployeeCode == item.EmployeeCode));
                }

                return Json(new { success = true, message = ValidationMessageRes.SaveSuccess });
            }
            catch (Exception e)
            {
                // On any exception the error is logged and the general error response below is
                // returned.
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Save To Specific Employee Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Stages the removal of one employee from the type; the stored assignment stays until the
        /// type is saved.
        /// </summary>
        [HttpPost]
        public ActionResult DeleteSpecificEmployee(int employeeCode, int evaluationTypeCode)
        {
            try
            {
                // If the employee was only staged as an addition, that entry is dropped, so the
                // addition and the removal do not both remain for the same code.
                var specificLst = TempData.Peek("lstSpecificEmployee") as List<EvaluationTypeEmployeeModel>;
                if (specificLst != null)
                    if(specificLst.Select(x => x.EmployeeCode).Contains(employeeCode))
                    {
                        specificLst.Remove(specificLst.FirstOrDefault(x => x.EmployeeCode == employeeCode));
                        TempData["lstSpecificEmployee"] = specificLst;
                    }

                // A removal entry is recorded even for an employee who was only staged, so the
                // reads also hide that code if it is stored.
                var deletedSpecificEmployee = new EvaluationTypeEmployeeModel()
                {
                    EmployeeCode = employeeCode,
                    EvaluationTypeCode = evaluationTypeCode
                };
                // Appends to an existing removal list or starts a new one with this entry.
                var specificDeltedLst = TempData.Peek("lstDeletedSpecificEmployee") as List<EvaluationTypeEmployeeModel>;
                if (specificDeltedLst != null)
                {
                    specificDeltedLst.Add(deletedSpecificEmployee);
                    TempData["lstDeletedSpecificEmployee"] = specificDeltedLst;
                }
                else
                    TempData["lstDeletedSpecificEmployee"] = new List<EvaluationTypeEmployeeModel>() { deletedSpecificEmployee };

                return Json(new { success = true, message = ValidationMessageRes.DeleteSuccess });
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Delete Specific Employee");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Opens the add form when id is null and the edit form otherwise, each behind its own
        /// privilege.
        /// </summary>
        public ActionResult Save(int? id)
        {
            AppraisalPrivileges privileges = id.HasValue ? AppraisalPrivileges.EditEvaluationType : AppraisalPrivileges.AddEvaluationType;
            if (!CheckAuthorization((int)privileges))
            {
                return View(UnAuthorized);
            }
            // Resets all four staged lists, so only selections made in this form are saved by the
            // POST Save.
            TempData["lstSpecificEmployee"] = null;
            TempData["lstDeletedSpecificEmployee"] = null;
            TempData["lstEmployeeAllowedEvaluate"] = null;
            TempData["lstSupervisorsEvaluation"] = null;


            // Attendance point setups are passed to the view through ViewBag.
            ViewBag.AttendancePointSetup = _attendancePointSetupAppService.GetAttendancePoint();

            // Both month lists default to an empty string, which the view gets when the type has
            // no period months.
            ViewBag.PeriodMonthYear = "";
            ViewBag.PeriodMonthNextYear = "";
            // Converts the UTC time to the client's time before it is stored in the audit fields,
            // both Gregorian and Hijri.
            var currentDate = GetClientDateTime(DateTime.UtcNow);
            if (id.HasValue)
            {
                // The modification fields are filled in on load, so the form posts them back with
                // the edit.
                EvaluationTypeModel model = _evaluationTypeAppService.GetById(id.GetValueOrDefault());

                model.ModifiedBy = CurrentUser.UserCode;
                model.ModificationDate = currentDate;
                model.ModificationDateHijri = DateUtilities.ConvertDateToHijri(currentDate);

                // Scope codes are kept as comma-separated strings and split into lists for the
                // form's multi-selects, e.g. "3,5" gives [3, 5]. Locations and levels must be
                // numeric entries because int.Parse throws otherwise; the other codes stay
                // strings.
                if (!string.IsNullOrEmpty(model.LocationCodes))
                {
                    model.EvaluationLocations = model.LocationCodes.Split(',').Select(int.Parse).ToList();
                }
                if (!string.IsNullOrEmpty(model.DivisionCodes))
                {
                    model.EvaluationDivisions = model.DivisionCodes.Split(',').ToList();
                }
                if (!string.IsNullOrEmpty(model.DepartmentCodes))
                {
                    model.EvaluationDepartments = model.DepartmentCodes.Split(',').ToList();
                }
                if (!string.IsNullOrEmpty(model.SectionCodes))
                {
                    model.EvaluationSections = model.SectionCodes.Split(',').ToList();
                }
                if (!string.IsNullOrEmpty(model.PositionCodes))
                {
                    model.EvaluationPositions = model.PositionCodes.Split(',').ToList();
                }
                if (!string.IsNullOrEmpty(model.LevelCodes))
                {
                    model.EvaluationLevels = model.LevelCodes.Split(',').Select(int.Parse).ToList();
                }

                // A type may have no period; then IsEvaluationPeriodUsed is asked about period
                // code 0.
                var evaluationPeriod = _evaluationTypeAppService.GetEvaluationPeriodByTypeCode(model.EvaluationTypeCode.GetValueOrDefault());
                model.EvaluationPeriodUsedInEmpEvaluation = _employeeEvaluationAppService.IsEvaluationPeriodUsed((evaluationPeriod?.EvaluationPeriodCode).GetValueOrDefault());

                // A missing period is replaced by an empty model linked to this type, so the view
                // always has a period object.
                var evaluationPeriodModel = evaluationPeriod ?? new EvaluationPeriodModel();
                evaluationPeriodModel.EvaluationTypeCode = id.GetValueOrDefault();
                model.EvaluationPeriod = evaluationPeriodModel;

                // Without a period both dates default to DateTime.MinValue, so both years are 1
                // and no next-year months are set.
                int yearFrom = evaluationPeriodModel.PeriodFromDate.GetValueOrDefault().Year;
                int yearTo = evaluationPeriodModel.PeriodToDate.GetValueOrDefault().Year;

                // An unset calendar setting counts as "G", and ToUpper lets a lowercase "g" match
                // too.
                var calendarType = (CommonHelper.SelectedBranch.GetAppSettingByKey(Models.SSTWebClients.ClientKeySetting.Calendars) ?? "G").ToUpper();
                // For a non-Gregorian calendar the years come from the first four characters of
                // the Hijri date strings, which must therefore start with the year; a string
                // beginning 1445 gives 1445.
                if (calendarType != "G" && evaluationPeriod != null)
                {
                    yearFrom = Convert.ToInt16(evaluationPeriodModel.PeriodFromDateHijri.Substring(0, 4));
                    yearTo = Convert.ToInt16(evaluationPeriodModel.PeriodToDateHijri.Substring(0, 4));
                }
                // Months of the first year go to PeriodMonthYear, or an empty string if there are
                // no month records.
                ViewBag.PeriodMonthYear = evaluationPeriodModel.EvaluationPeriodMonths?.Where(p => p.Year == yearFrom).Select(p => p.Month).ToList() ?? (object)"";
                // Only a period that crosses a year boundary fills the second list, e.g. July to
                // June gives months 7 to 12 in the first list and 1 to 6 in the second.
                if (yearFrom != yearTo)
                {
                    ViewBag.PeriodMonthNextYear = evaluationPeriodModel.EvaluationPeriodMonths.Where(p => p.Year == yearTo).Select(p => p.Month).ToList();
                }

                // EvaluationTypeUsed tells the view that employee evaluations already use this
                // type.
                model.EvaluationTypeUsed = _employeeEvaluationAppService.IsEvaluationTypeUsed(id.GetValueOrDefault());

                // Ajax calls get the partial view so the form can load into an existing page;
                // other calls get the full view.
                if (Request.IsAjaxRequest())
                    return PartialView(model);
                else
                    return View(model);
            }
            else
            {
                // The add form starts with creator fields set and the setup defaults read from the
                // config parameters below.
                EvaluationTypeModel model = new EvaluationTypeModel();
                model.CreatedBy = CurrentUser.UserCode;
                model.CreationDate = currentDate;
                model.CreationDateHijri = DateUtilities.ConvertDateToHijri(currentDate);

                #region Evaluation Setup

                model.EvaluationTypeSetup.SubordinatesPercentage = Convert.ToDouble(CommonHelper
                        .GetConfigParameter("APPrSubordinatesPercentage").ConfigValue);
                model.EvaluationTypeSetup.ColleaguesOfSameDepartmentPercentage = Convert.ToDouble(CommonHelper
                        .GetConfigParameter("APPColleaguesOfSameDepartmentPercentage").ConfigValue);
                model.EvaluationTypeSetup.ColleaguesOfOtherDepartmentPercentage = Convert.ToDouble(CommonHelper
                        .GetConfigParameter("APPColleaguesOfOtherDepartmentPercentage").ConfigValue);
                model.EvaluationTypeSetup.MinPercentageStaffEvalByOtherDepartment = Convert.ToInt32(CommonHelper
                        .GetConfigParameter("APPrMinStaffEvalByOtherDepartment").ConfigValue);
                model.EvaluationTypeSetup.MinPercentageStaffEvalBySameDepartment = Convert.ToInt32(CommonHelper
                        .GetConfigParameter("APPrMinStaffEvalBySameDepartment").ConfigValue);
                model.EvaluationTypeSetup.PlacementGradesMinStaffEvalByOtherDepartment = Convert
                        .ToBoolean(CommonHelper.GetConfigParameter("APPrPlacementGradesMinStaffEvalByOtherDepartment").ConfigValue);
                model.EvaluationTypeSetup.PlacementGradesMinStaffEvalInSameDepartment = Convert
                        .ToBoolean(CommonHelper.GetConfigParameter("APPrPlacementGradesMinStaffEvalInSameDepartment").ConfigValue);
                model.EvaluationTypeSetup.NotAllowedEvaluateSameEmployeesPreviouslyEvaluated = Convert
                        .ToBoolean(CommonHelper.GetConfigParameter("APPrNotAllowedEvaluateSameEmployeesPreviouslyEvaluated").ConfigValue);
                model.EvaluationTypeSetup.NotAllowedEvaluateSameEmployeeWhoEvaluatedYou = Convert
                        .ToBoolean(CommonHelper.GetConfigParameter("APPrNotAllowedEvaluateSameEmployeeWhoEvaluatedYou").ConfigValue);

                #endregion
                if (Request.IsAjaxRequest())
                    return PartialView(model);
                else
                    return View(model);
            }
        }

        /// <summary>
        /// Saves the type and then the staged evaluator lists. Returns JSON with success and a
        /// message, except when the privilege check fails.
        /// </summary>
        [HttpPost]
        public ActionResult Save(EvaluationTypeModel model)
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.SaveEvaluationType))
            {
                return View(UnAuthorized);
            }

            // Model validation errors are returned as a JSON failure before any service call.
            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() });

            try
            {
                // For an existing type, every category marked IgnoreHierarchyEvaluation must
                // already have at least one stored evaluator; the first category with none stops
                // the save with a message. A new type skips this check because its evaluators are
                // only staged.
                if (model.EvaluationTypeCode.HasValue)
                {
                    List<int> optionalCategoryCodeLst = model.EvaluationTypeCategories.Where(x => x.IgnoreHierarchyEvaluation == true).Select(x => x.AppraisalCategoryCode).ToList();
                    foreach (int optionalCategoryCode in optionalCategoryCodeLst)
                    {
                        var categoryLst = _evaluationTypeAppService.GetEmployeeAllowedEvaluateAndSupervisor(model.EvaluationTypeCode.GetValueOrDefault(), optionalCategoryCode);
                        if (categoryLst == null || categoryLst.Count == 0)
                        {
                            return Json(new { success = false, message = EvaluationTypeRes.MsgIgnoreHierarchyShoudbeAddEmployeeToEvaluate });
                        }
                    }
                }

                // The before snapshot is read only for an existing type with auditing on; for a
                // new type it stays null, and LogDataSave records an insert.
                EvaluationTypeModel oldModel = null;
                if (model.EvaluationTypeCode.HasValue && AppSettings.AuditingDataEnabled)
                {
                    oldModel = _evaluationTypeAppService.GetEntityLog(model.EvaluationTypeCode.GetValueOrDefault());
                }

                // Links the setup record to the type being edited; for a new type this link is
                // left to the service.
                if (model.EvaluationTypeCode.HasValue)
                {
                    model.EvaluationTypeSetup.EvaluationTypeCode = model.EvaluationTypeCode.GetValueOrDefault();
                }

                // The service result codes are: positive for saved, -1 for a name that already
                // exists, anything else for failure.
                int result = _evaluationTypeAppService.Save(model);

                bool success;
                string msg;

                if (result > 0)
                {
                    success = true;
                    msg = ValidationMessageRes.SaveSuccess;
                }
                else if (result == -1)
                {
                    success = false;
                    msg = EvaluationTypeRes.EvaluationTypeNameExist;
                }
                else
                {
                    success = false;
                    msg = ValidationMessageRes.SaveFailed;
                }

                // Staged evaluator lists are written only after the type saved successfully. Each
                // entry gets the model's type code before it is written.
                if (success)
                {
                    //Save Evalaute Employees [Evaluation By Supervisor]
                    var lstSupervisorsEvaluate = TempData.Peek("lstSupervisorsEvaluation") as List<EvaluationTypeAllowedEvaluateModel>;
                    if (lstSupervisorsEvaluate != null)
                    {
                        // Entries staged while the type had no code hold 0, so the code is set on
                        // every entry before saving.
                        lstSupervisorsEvaluate.ForEach(x => x.EvaluationTypeCode = model.EvaluationTypeCode.GetValueOrDefault());
                        _evaluationTypeAppService.SaveEmployeeAllowedEvaluate(lstSupervisorsEvaluate);
                    }

                    //Save Evalaute Employees [Evaluation By Optional Categories]
                    var lstEmployeeAllowedEvaluate = TempData.Peek("lstEmployeeAllowedEvaluate") as List<EvaluationTypeAllowedEvaluateModel>;
                    if (lstEmployeeAllowedEvaluate != null)
                    {
                        // The same stamping applies to evaluators staged for optional categories.
                        lstEmployeeAllowedEvaluate.ForEach(x => x.EvaluationTypeCode = model.EvaluationTypeCode.GetValueOrDefault());
                        _evaluationTypeAppService.SaveEmployeeAllowedEvaluate(lstEmployeeAllowedEvaluate);
                    }
                }

                // The after snapshot is read after the evaluator lists are saved.
                if (success && AppSettings.AuditingDataEnabled)
                {
                    EvaluationTypeModel newModel = _evaluationTypeAppService.GetEntityLog(model.EvaluationTypeCode.GetValueOrDefault());
                    LogDataSave(oldModel, newModel);
                }

                return Json(new { success, message = msg });
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Save Evaluation Type Error");
            }
            // Reached only after an exception; the exception is logged and a general error is
            // returned.
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Writes audit entries for a type save on a background thread, so the response does not
        /// wait for the logging connection.
        /// </summary>
        private void LogDataSave(EvaluationTypeModel oldEntity, EvaluationTypeModel newEntity)
        {
            // The request, user code and both connection strings are read on the request thread
            // before the thread starts, so the delegate uses values fixed at call time instead of
            // reading controller state later.
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;

            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;
            // The parameter t is never given a value, because Start is called without an argument.
            Thread thread = new Thread(delegate (object t)
            {
                var list = new List<LoggingModel>();

                // A null before snapshot means an insert, logged as one entry with only the new
                // entity.
                if (oldEntity == null)
                {
                    list.Add(new LoggingModel()
                    {
                        NewEntity = newEntity,
                        Remarks = "Inserting Evaluation Type",
                        RemarksAr = "إضافة نوع التقييم",
                        AuditType = AuditTypes.Insert
                    });
                }
                else
                {
                    string remarksEn = "Updating Evaluation Type";
                    string remarksAr = "تعديل نوع التقييم";
                    // bind category list
                    var oldEntityCategories = new List<EvaluationTypeCategoryModel>(oldEntity.EvaluationTypeCategories);
                    // The child lists are copied and then cleared on both snapshots, so the update
                    // entry holds only the type's own fields and each child is logged as its own
                    // entry.
                    var newEntityCategories = new List<EvaluationTypeCategoryModel>(newEntity.EvaluationTypeCategories);
                    // These assignments change the snapshot objects themselves, so they must come
                    // after the copies above.
                    oldEntity.EvaluationTypeCategories = null;
                    newEntity.EvaluationTypeCategories = null;

                    // bind Employee list
                    var oldEntityEmployees = new List<EvaluationTypeEmployeeModel>(oldEntity.EvaluationTypeEmployees);
                    var newEntityEmployees = new List<EvaluationTypeEmployeeModel>(newEntity.EvaluationTypeEmployees);
                    oldEntity.EvaluationTypeEmployees = null;
                    newEntity.EvaluationTypeEmployees = null;

                    // An update is logged as one type-level entry, then a delete for every old
                    // child and an insert for every new child, not a field-by-field diff of the
                    // lists.
                    list.Add(new LoggingModel()
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = remarksEn,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Update
                    });

                    // Every old category is logged as deleted, even if it is still present after
                    // the save.
                    foreach (var categoryModel in oldEntityCategories)
                    {
                        list.Add(new LoggingModel()
                        {
                            OldEntity = categoryModel,
                            Remarks = remarksEn,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.Delete
                        });
                    }

                    // Every current category is logged as inserted, paired with the deletes above.
                    foreach (var categoryModel in newEntityCategories)
                    {
                        list.Add(new LoggingModel()
                        {
                            NewEntity = categoryModel,
                            Remarks = remarksEn,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.Insert
                        });
                    }

                    // Assigned employees follow the same delete-all, insert-all pattern as
                    // categories.
                    foreach (var categoryModel in oldEntityEmployees)
                    {
                        list.Add(new LoggingModel()
                        {
                            OldEntity = categoryModel,
                            Remarks = remarksEn,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.Delete
                        });
                    }

                    foreach (var categoryModel in newEntityEmployees)
                    {
                        list.Add(new LoggingModel()
                        {
                            NewEntity =  categoryModel,
                            Remarks = remarksEn,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.Insert
                        });
                    }
                }

                // All entries are handed to LogAsync in one call, under the EvaluationType menu.
                LogAsync(request, userCode, SystemMenus.EvaluationType, list, connectionString, loggingConnectionString);
            });
            // A background thread does not keep the process alive at shutdown, so unfinished audit
            // writes can be lost when the app stops.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Deletes a type behind the delete privilege and returns JSON with success and a message.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.DeleteEvaluationType))
            {
                return View(UnAuthorized);
            }

            try
            {
                bool success = false;
                string msg;

                EvaluationTypeModel oldModel = null;
                // The snapshot is read before Remove, because the record may not exist afterwards.
                if (AppSettings.AuditingDataEnabled)
                {
                    oldModel = _evaluationTypeAppService.GetEntityLog(id);
                }

                // The service result codes are: positive for deleted, -1 for a type already used
                // in evaluations, anything else for failure.
                var result = _evaluationTypeAppService.Remove(id);
                if (result > 0)
                {
                    success = true;
                    msg = ValidationMessageRes.DeleteSuccess;
                }
                else if (result == -1)
                {
                    msg = EvaluationTypeRes.EvaluationTypeIsUsedInEvaluation;
                }
                else
                {
                    msg = ValidationMessageRes.DeleteFailed;
                }

                // The delete is logged only on success, using the snapshot read earlier.
                if (success && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldModel);
                }

                return Json(new { success, message = msg });
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Delete Evaluation Type Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Logs a type removal on a background thread, with the same capture-before-start pattern
        /// as LogDataSave.
        /// </summary>
        private void LogDataDelete(EvaluationTypeModel oldEntity)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;

            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;
            Thread thread = new Thread(delegate (object t)
            {
                string remarksEn = "Removing Evaluation Type";
                string remarksAr = "حذف نوع التقييم";
                var list = new List<LoggingModel>();

                list.Add(new LoggingModel()
                {
                    OldEntity = oldEntity,
                    Remarks = remarksEn,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Delete
                });

                LogAsync(request, userCode, SystemMenus.EvaluationType, list, connectionString, loggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Evaluation Type Category Elements Display
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ActionResult EvaluationTypeCategoryElements(int id)
        {
            // Either the add privilege or the edit privilege is enough here. The check goes
            // through CommonHelper instead of the controller's own CheckAuthorization.
            if (!CommonHelper.CheckAuthorization((int)AppraisalPrivileges.AddEvaluationType) && !CommonHelper.CheckAuthorization((int)AppraisalPrivileges.EditEvaluationType))
                return View(UnAuthorized);

            // The partial view gets the whole type model.
            EvaluationTypeModel result = _evaluationTypeAppService.GetById(id);
            return PartialView(result);
        }

        /// <summary>
        /// Evaluation Type Category Elements Save
        /// </summary>
        /// <param name="evaluationTypeCategoryElementLst"></param>
        /// <returns></returns>
        [HttpPost]
        [JsonFilter(Param = "evaluationTypeCategoryElementLst", JsonDataType = typeof(List<EvaluationTypeCategoryElementModel>))]
        public ActionResult EvaluationTypeCategoryElements(List<EvaluationTypeCategoryElementModel> evaluationTypeCategoryElementLst)
        {
            // Saves the posted category elements behind the same either-privilege rule; the list
            // is filled from JSON by JsonFilter.
            if (!CommonHelper.CheckAuthorization((int)AppraisalPrivileges.AddEvaluationType) && !CommonHelper.CheckAuthorization((int)AppraisalPrivileges.EditEvaluationType))
                return View(UnAuthorized);

            // result starts at 0, so the catch branch reports a general error unless a positive
            // count had been assigned before the exception.
            int result = 0;

            try
            {
                // A positive return counts as success; zero or a negative value counts as failure.
                result = _evaluationTypeAppService.SaveEvaluationTypeCategoryElement(evaluationTypeCategoryElementLst);

                return Json(new { success = result > 0, message = result > 0 ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed });
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Save EvaluationTypeCategoryElements Error");
                return Json(new { success = false, message = result > 0 ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.GeneralError });
            }
        }

        /// <summary>
        /// Evaluation Type Category Elements Read
        /// </summary>
        /// <param name="request"></param>
        /// <param name="evaluationTypeCode"></param>
        /// <param name="appraisalCategoryCode"></param>
        /// <returns></returns>
        public ActionResult EvaluationTypeCategoryElements_Read([DataSourceRequest] DataSourceRequest request, int? evaluationTypeCode, int? appraisalCategoryCode)
        {
            // Null type or category codes are sent to the service as 0.
            IList<EvaluationTypeCategoryElementModel> result = _evaluationTypeAppService.GetEvaluationTypeCategoryElements(evaluationTypeCode.GetValueOrDefault(), appraisalCategoryCode.GetValueOrDefault());
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Supervisors tab

        /// <summary>
        /// Lists candidate supervisors for a category. A candidate must match the search filter,
        /// appear as a SupervisorEmployeeCode in the employee privilege records, and not already be
        /// chosen.
        /// </summary>
        public ActionResult EmployeeSupervisor_Read([DataSourceRequest] DataSourceRequest request, byte? locationCode, string srchDepartmentCode,
            string srchDivisionCode, string srchSectionCode, int evaluationTypeCode, int appraisalCategoryCode)
        {
            var listEmployeeIdz = new List<int>();
            // A type code of 0 is a type not yet saved, so existing choices come from the staged
            // supervisors list for this category instead of the database.
            if (evaluationTypeCode != 0)
            {
                listEmployeeIdz = _evaluationTypeAppService.GetEmployeeAllowedEvaluate(evaluationTypeCode, appraisalCategoryCode, true).Select(p => p.EmployeeCode).ToList();
            }
            else
            {
                var lstSupervisorsEvaluation = TempData.Peek("lstSupervisorsEvaluation") as List<EvaluationTypeAllowedEvaluateModel>;
                if (lstSupervisorsEvaluation != null)
                {
                    listEmployeeIdz = lstSupervisorsEvaluation.Where(x => x.AppraisalCategoryCode == appraisalCategoryCode).Select(x => x.EmployeeCode).ToList();
                }
            }

            // The search passes true to the EmployeeSearch constructor and uses the current
            // country; an empty location falls back to the user's own location.
            EmployeeSearch filter = new EmployeeSearch(true)
            {
                LocationCode = locationCode,
                SrchDepartmentCode = srchDepartmentCode,
                SrchDivisionCode = srchDivisionCode,
                SrchSectionCode = srchSectionCode,
                SrcCountry = CurrentCountry
            };

            if (!filter.LocationCode.HasValue)
            {
                filter.LocationCode = CurrentUser.LocationCode;
            }

            // Every privilege record is loaded to get the supervisor codes, and filtering happens
            // in memory on the employee list returned by GetAll.
            var employeePrivilegeCodes = _employeePrivilegeAppService.GetAll().Select(p => p.SupervisorEmployeeCode).ToList();
            EmployeeRepository employee = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var result = employee.GetAll(filter).Where(p => employeePrivilegeCodes.Contains(p.EmployeeCode) && !listEmployeeIdz.Contains(p.EmployeeCode));
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Lists the supervisors already chosen for a category, stored or staged, by the same rule
        /// as EmployeeSupervisor_Read.
        /// </summary>
        public ActionResult SupervisorEvaluationType_Read([DataSourceRequest] DataSourceRequest request, int evaluationTypeCode, int appraisalCategoryCode)
        {
            var listEmployeeIdz = new List<int>();
            if (evaluationTypeCode != 0)
            {
                listEmployeeIdz = _evaluationTypeAppService.GetEmployeeAllowedEvaluate(evaluationTypeCode, appraisalCategoryCode, true).Select(p => p.EmployeeCode).ToList();
            }
            else
            {
                var lstSupervisorsEvaluation = TempData.Peek("lstSupervisorsEvaluation") as List<EvaluationTypeAllowedEvaluateModel>;
                if (lstSupervisorsEvaluation != null)
                {
                    listEmployeeIdz = lstSupervisorsEvaluation.Where(x => x.AppraisalCategoryCode == appraisalCategoryCode).Select(x => x.EmployeeCode).ToList();
                }
            }

            // With no stored or staged choices, an empty code list is passed to GetByIdz.
            EmployeeRepository employee = new EmployeeRepository(ConnectionString, CurrentLanguage);
            return Json(employee.GetByIdz(listEmployeeIdz).ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        public ActionResult RepeatDates(int evaluationTypeCode, int dateType)
        {
            // The dateType value is passed unchanged to the service.
            List<EvaluationRepeatDatesModel> result = _evaluationTypeAppService.GetEvaluationRepeatDates(evaluationTypeCode, dateType);
            if (Request.IsAjaxRequest())
                return PartialView(result);
            else
                return View(result);
        }

        /// <summary>
        /// Opens the supervisor picker; the values set in ViewBag tell the view which type and
        /// category it is editing and whether the type is already used.
        /// </summary>
        [HttpGet]
        public ActionResult SupervisorsEvaluation(int evaluationTypeCode, int appraisalCategoryCode, bool evaluationTypeUsed)
        {
            ViewBag.EvaluationTypeCode = evaluationTypeCode;
            ViewBag.AppraisalCategoryCode = appraisalCategoryCode;
            ViewBag.LocationCode = CurrentUser.LocationCode;
            ViewBag.evaluationTypeUsed = evaluationTypeUsed;
            if (Request.IsAjaxRequest())
                return PartialView();
            else
                return View();
        }

        /// <summary>
        /// Saves chosen supervisors, or stages them when the type has no code yet.
        /// </summary>
        [HttpPost]
        [JsonFilter(Param = "lstSupervisorsEvaluation", JsonDataType = typeof(List<EvaluationTypeAllowedEvaluateModel>))]
        public ActionResult SupervisorsEvaluation(List<EvaluationTypeAllowedEvaluateModel> lstSupervisorsEvaluation)
        {
            try
            {
                // Type and category are taken from the first entry, so the list must not be empty;
                // an empty list throws, which the catch turns into a general error response.
                var evaluationTypeCode = lstSupervisorsEvaluation[0].EvaluationTypeCode;
                var appraisalCategoryCode = lstSupervisorsEvaluation[0].AppraisalCategoryCode;

                // The before snapshot is read when auditing is on, even for a type code of 0.
                IList<EvaluationTypeAllowedEvaluateModel> oldEntities = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    oldEntities = _evaluationTypeAppService.GetEmployeeAllowedEvaluate(evaluationTypeCode, appraisalCategoryCode, false);
                }

                // For an unsaved type the posted entries are merged with earlier staged ones and
                // stored in TempData; the POST Save writes them later.
                if (evaluationTypeCode == 0)
                {
                    var lstSupervisorsEvaluation1 = TempData.Peek("lstSupervisorsEvaluation") as List<EvaluationTypeAllowedEvaluateModel>;
                    if (lstSupervisorsEvaluation1 != null)
                    {
                        lstSupervisorsEvaluation.AddRange(lstSupervisorsEvaluation1);
                    }
                    TempData["lstSupervisorsEvaluation"] = lstSupervisorsEvaluation;
                    return Json(new { success = true, message = ValidationMessageRes.SaveSuccess });
                }

                // A positive count counts as success.
                var result = _evaluationTypeAppService.SaveEmployeeAllowedEvaluate(lstSupervisorsEvaluation);

                bool success;
                string msg;

                if (result > 0)
                {
                    success = true;
                    msg = ValidationMessageRes.SaveSuccess;

                    if (AppSettings.AuditingDataEnabled)
                    {
                        IList<EvaluationTypeAllowedEvaluateModel> newEntities = _evaluationTypeAppService.GetEmployeeAllowedEvaluate(evaluationTypeCode, appraisalCategoryCode, false);
                        // The after snapshot is read only on success, then logged against the
                        // before snapshot.
                        LogDataSave(oldEntities, newEntities);
                    }
                }
                else
                {
                    success = false;
                    msg = ValidationMessageRes.SaveFailed;
                }

                return Json(new { success, message = msg });
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Save Employee Allowed Evaluate Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }
        #endregion

        #region Employees tab

        [HttpGet]
        public ActionResult AllowSpecifiedEvaluate(int evaluationTypeCode, int appraisalCategoryCode)
        {
            ViewBag.EvaluationTypeCode = evaluationTypeCode;
            ViewBag.AppraisalCategoryCode = appraisalCategoryCode;
            ViewBag.LocationCode = CurrentUser.LocationCode;
            if (Request.IsAjaxRequest())
                return PartialView();
            else
                return View();
        }

        /// <summary>
        /// Same flow as the POST SupervisorsEvaluation, using the lstEmployeeAllowedEvaluate key
        /// for evaluators of optional categories.
        /// </summary>
        [HttpPost]
        [JsonFilter(Param = "lstEmployeeAllowedEvaluate", JsonDataType = typeof(List<EvaluationTypeAllowedEvaluateModel>))]
        public ActionResult AllowSpecifiedEvaluate(List<EvaluationTypeAllowedEvaluateModel> lstEmployeeAllowedEvaluate)
        {
            try
            {
                // The first entry fixes type and category for the whole list, so an empty post
                // ends in the catch.
                var evaluationTypeCode = lstEmployeeAllowedEvaluate[0].EvaluationTypeCode;
                var appraisalCategoryCode = lstEmployeeAllowedEvaluate[0].AppraisalCategoryCode;

                IList<EvaluationTypeAllowedEvaluateModel> oldEntities = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    oldEntities = _evaluationTypeAppService.GetEmployeeAllowedEvaluate(evaluationTypeCode, appraisalCategoryCode, false);
                }

                // For a type code of 0 the picks are only staged; the POST Save stamps them with
                // the new code and writes them.
                if (evaluationTypeCode == 0)
                {
                    var lstEmployeeAllowedEvaluate1 = TempData.Peek("lstEmployeeAllowedEvaluate") as List<EvaluationTypeAllowedEvaluateModel>;
                    if (lstEmployeeAllowedEvaluate1 != null)
                    {
                        lstEmployeeAllowedEvaluate.AddRange(lstEmployeeAllowedEvaluate1);
                    }
                    TempData["lstEmployeeAllowedEvaluate"] = lstEmployeeAllowedEvaluate;
                    return Json(new { success = true, message = ValidationMessageRes.SaveSuccess });
                }

                // A positive count counts as success.
                var result = _evaluationTypeAppService.SaveEmployeeAllowedEvaluate(lstEmployeeAllowedEvaluate);

                bool success;
                string msg;

                if (result > 0)
                {
                    success = true;
                    msg = ValidationMessageRes.SaveSuccess;

                    // The after snapshot is read only on success when auditing is on.
                    if (AppSettings.AuditingDataEnabled)
                    {
                        IList<EvaluationTypeAllowedEvaluateModel> newEntities = _evaluationTypeAppService.GetEmployeeAllowedEvaluate(evaluationTypeCode, appraisalCategoryCode, false);
                        LogDataSave(oldEntities, newEntities);
                    }
                }
                else
                {
                    success = false;
                    msg = ValidationMessageRes.SaveFailed;
                }

                return Json(new { success, message = msg });
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Save Employee Allowed Evaluate Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Logs the evaluator list as a full replacement: an insert for every current entry and a
        /// delete for every previous entry. For example, old {5, 6} and new {6, 7} give inserts for
        /// 6 and 7 and deletes for 5 and 6.
        /// </summary>
        private void LogDataSave(IList<EvaluationTypeAllowedEvaluateModel> oldEntities, IList<EvaluationTypeAllowedEvaluateModel> newEntities)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;

            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;
            // Inputs are captured on the request thread before the background thread starts, as in
            // the type-level LogDataSave.
            Thread thread = new Thread(delegate (object t)
            {
                var list = new List<LoggingModel>();

                string remarksEn = "Save Employee Allowed Evaluate";
                string remarksAr = "حفظ السماح للموظفين بالتقيم";

                foreach (var newEntity in newEntities)
                {
                    list.Add(new LoggingModel()
                    {
                        NewEntity = newEntity,
                        Remarks = remarksEn,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Insert
                    });
                }
                // The before list must be non-null here; the callers read it whenever they read
                // the after list, since both depend on the same auditing flag.
                foreach (var oldEntity in oldEntities)
                {
                    list.Add(new LoggingModel()
                    {
                        OldEntity = oldEntity,
                        Remarks = remarksEn,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Delete
                    });
                }

                LogAsync(request, userCode, SystemMenus.EvaluationType, list, connectionString, loggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Lists candidate evaluators for an optional category: employees matching the filter who
        /// are not already allowed. No supervisor privilege filter is applied.
        /// </summary>
        public ActionResult Employee_Read([DataSourceRequest] DataSourceRequest request, byte? locationCode, string srchDepartmentCode, string srchDivisionCode,
            string srchSectionCode, int evaluationTypeCode, int appraisalCategoryCode)
        {
            var listEmployeeIdz = new List<int>();
            // A type code of 0 uses the staged list for this category; otherwise the stored list
            // is read with false as the third argument.
            if (evaluationTypeCode != 0)
            {
                listEmployeeIdz = _evaluationTypeAppService.GetEmployeeAllowedEvaluate(evaluationTypeCode, appraisalCategoryCode, false).Select(p => p.EmployeeCode).ToList();
            }
            else
            {
                var lstEmployeeAllowedEvaluate = TempData.Peek("lstEmployeeAllowedEvaluate") as List<EvaluationTypeAllowedEvaluateModel>;
                if (lstEmployeeAllowedEvaluate != null)
                {
                    listEmployeeIdz = lstEmployeeAllowedEvaluate.Where(x => x.AppraisalCategoryCode == appraisalCategoryCode).Select(x => x.EmployeeCode).ToList();
                }
            }

            EmployeeSearch filter = new EmployeeSearch(true)
            {
                LocationCode = locationCode,
                SrchDepartmentCode = srchDepartmentCode,
                SrchDivisionCode = srchDivisionCode,
                SrchSectionCode = srchSectionCode,
                SrcCountry = CurrentCountry
            };

            if (!filter.LocationCode.HasValue)
            {
                filter.LocationCode = CurrentUser.LocationCode;
            }

            EmployeeRepository employee = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // Contains on the code list is checked once for each employee returned by the search.
            var result = employee.GetAll(filter).Where(p => !listEmployeeIdz.Contains(p.EmployeeCode));
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Lists the evaluators already allowed for a category, stored or staged.
        /// </summary>
        public ActionResult gridEmployeeEvaluationType_Read([DataSourceRequest] DataSourceRequest request, int evaluationTypeCode, int appraisalCategoryCode)
        {
            var listEmployeeIdz = new List<int>();
            if (evaluationTypeCode != 0)
            {
                listEmployeeIdz = _evaluationTypeAppService.GetEmployeeAllowedEvaluate(evaluationTypeCode, appraisalCategoryCode, false).Select(p => p.EmployeeCode).ToList();
            }
            else
            {
                var lstEmployeeAllowedEvaluate = TempData.Peek("lstEmployeeAllowedEvaluate") as List<EvaluationTypeAllowedEvaluateModel>;
                if (lstEmployeeAllowedEvaluate != null)
                {
                    listEmployeeIdz = lstEmployeeAllowedEvaluate.Where(x => x.AppraisalCategoryCode == appraisalCategoryCode).Select(x => x.EmployeeCode).ToList();
                }
            }

            EmployeeRepository employee = new EmployeeRepository(ConnectionString, CurrentLanguage);
            return Json(employee.GetByIdz(listEmployeeIdz).ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Removes one stored evaluator, either a supervisor or an optional-category evaluator
        /// depending on isSupervisor. Staged TempData lists are not changed here.
        /// </summary>
        [HttpPost]
        public ActionResult DeleteEmployeeEvaluation(int employeeCode, int evaluationTypeCode, int appraisalCategoryCode, bool isSupervisor)
        {
            // Either the add privilege or the edit privilege is enough, as for the category
            // element actions.
            if (!CommonHelper.CheckAuthorization((int)AppraisalPrivileges.AddEvaluationType) && !CommonHelper.CheckAuthorization((int)AppraisalPrivileges.EditEvaluationType))
                return View(UnAuthorized);
            try
            {
                bool success = false;
                string msg;

                EvaluationTypeAllowedEvaluateModel oldModel = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    // The record is read before removal, so the audit entry can describe what was
                    // removed.
                    oldModel = _evaluationTypeAppService.GetEvaluationTypeAllowedEvaluate(employeeCode, evaluationTypeCode, appraisalCategoryCode, isSupervisor);
                }

                // A positive count counts as success.
                int result = _evaluationTypeAppService.RemoveAllowedEmployeeEvaluation(employeeCode, evaluationTypeCode, appraisalCategoryCode, isSupervisor);
                if (result > 0)
                {
                    success = true;
                    msg = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    msg = ValidationMessageRes.DeleteFailed;
                }

                if (success && AppSettings.AuditingDataEnabled)
                {
                    // The overload is chosen by the argument type, so this call logs an evaluator
                    // removal, not a type removal.
                    LogDataDelete(oldModel);
                }

                return Json(new { success, message = msg });
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Delete Employee From Evaluation Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Logs one evaluator removal on a background thread; oldEntity is whatever the lookup
        /// returned.
        /// </summary>
        private void LogDataDelete(EvaluationTypeAllowedEvaluateModel oldEntity)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;

            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;
            Thread thread = new Thread(delegate (object t)
            {
                string remarksEn = "Removing Allowed Evaluate Employee";
                string remarksAr = "حذف الموظفين المسموح لهم بالتقيم";
                var list = new List<LoggingModel>();

                list.Add(new LoggingModel()
                {
                    OldEntity = oldEntity,
                    Remarks = remarksEn,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Delete
                });

                LogAsync(request, userCode, SystemMenus.EvaluationType, list, connectionString, loggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        #endregion

        #region Copy Evaluation Type

        /// <summary>
        /// Opens the copy dialog; the target year must come after the source year.
        /// </summary>
        public ActionResult CopyEvaluationType(int? id, int evaluationYear)
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.CopyEvaluationType))
            {
                return View(UnAuthorized);
            }

            // For example, a source year of 2024 sets the minimum to 2025.
            ViewBag.minYear = (evaluationYear + 1);
            ViewBag.EvaluationTypeCode = id;
            return PartialView();
        }

        /// <summary>
        /// Copies the type into the given year through the service and records the current user as
        /// the creator.
        /// </summary>
        [HttpPost]
        public ActionResult CopyEvaluationType(int evaluationTypeCode, int year)
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.CopyEvaluationType))
            {
                return View(UnAuthorized);
            }

            try
            {
                int userCode = CurrentUser.UserCode;
                int copyResult = _evaluationTypeAppService.CopyEvaluationType(evaluationTypeCode, year, userCode);

                bool success;
                string msg;

                // A positive result counts as success; zero or less counts as a failed save.
                if (copyResult > 0)
                {
                    success = true;
                    msg = EvaluationTypeRes.SaveCopySuccess;
                }
                else
                {
                    success = false;
                    msg = ValidationMessageRes.SaveFailed;
                }
                return Json(new { success, message = msg });
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Copy Evaluation Type Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        #endregion

        #region Other

        /// <summary>
        /// These lookups are output-cached for 60 seconds, so a change made within that window may
        /// not show until the cache entry expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetEvaluationCurve()
        {
            var result = _evaluationTypeAppService.GetEvaluationPeriodFinished();
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetEvaluationTypeWithYear()
        {
            var result = _evaluationTypeAppService.GetEvaluationTypeWithYear();
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetEvaluationType()
        {
            var result = _evaluationTypeAppService.GetEvaluationTypes();
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetOpenedEvaluationType()
        {
            var result = _evaluationTypeAppService.GetOpenedEvaluationType();
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Client-only caching is used here because the result depends on the signed-in employee,
        /// so a shared cache would serve one user's list to another.
        /// </summary>
        [OutputCache(Duration = 60, Location = System.Web.UI.OutputCacheLocation.Client)]
        public JsonResult GetEvaluationTypesForEvaluatedEmployee()
        {
            // A user without a linked employee is queried with code 0.
            var result = _evaluationTypeAppService.GetEvaluationTypesForEvaluatedEmployee(CurrentUser.EmployeeCode.GetValueOrDefault());
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetEvaluationTypeHaveAttendance()
        {
            var result = _evaluationTypeAppService.GetEvaluationTypeHaveAttendance();
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Results are cached for 60 seconds per request.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetEvaluationTypesByEmployeeCode(int employeeCode)
        {
            var result = _evaluationTypeAppService.GetEvaluationTypesByEmployeeCode(employeeCode);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetEvaluationTypeByDepartment(string departmentCode, int year)
        {
            // Joins two lists of type codes, types assigned specifically to the department and
            // types without specific employees, and loads the types for the combined list. A code
            // in both lists is passed twice.
            List<int> listSpeicifcEvaluationTypeIdz = _evaluationTypeAppService.GetSepecificEvaluationTypeIdz(departmentCode, year);
            List<int> listNotSpeicifcEvaluationTypeIdz = _evaluationTypeAppService.GetEvaluationTypNotSpecificEmployees(departmentCode, year, ConnectionString);

            List<int> listEvaluationTypeIdz = new List<int>();
            listEvaluationTypeIdz.AddRange(listSpeicifcEvaluationTypeIdz);
            listEvaluationTypeIdz.AddRange(listNotSpeicifcEvaluationTypeIdz);

            // The combined list is sent to GetEvaluationTypeByIdz in a single call.
            var result = _evaluationTypeAppService.GetEvaluationTypeByIdz(listEvaluationTypeIdz);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Not cached, so each call goes to the service.
        /// </summary>
        public JsonResult GetMinOptional(int evaluationTypeCode)
        {
            var result = _evaluationTypeAppService.GetMinOptional(evaluationTypeCode);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Department categories take priority; if the user has no linked employee, or the
        /// department returns none, the type's own categories are returned.
        /// </summary>
        public JsonResult GetAppraisalCategoriesByEvaluation(int evaluationTypeCode, int? categoryTypeCode)
        {
            var employeeCode = CurrentUser.EmployeeCode;
            if (employeeCode.HasValue)
            {
                // if connected employee has department evaluation type category, we should return department evaluation 
                EmployeeRepository employee = new EmployeeRepository(ConnectionString, CurrentLanguage);
                // The department is looked up from the signed-in employee's code.
                var departmentCode = employee.GetDepartmentCodeEmpCode(employeeCode.GetValueOrDefault());
                IList<EvaluationTypeCategoryModel> result = _departmentEvaluationAppService.GetDepartmentEvaluationTypeCategories
                        (departmentCode, evaluationTypeCode, CurrentLanguage, false, categoryTypeCode);
                // An empty department result falls through to the type-level lookup.
                if (result.Count > 0)
                {
                    return Json(result, JsonRequestBehavior.AllowGet);
                }
            }

            // The false argument and categoryTypeCode are passed the same way as in the department
            // call, so both sources are filtered alike.
            IList<EvaluationTypeCategoryModel> categoriesResult = _evaluationTypeAppService.GetEvaluationTypeCategories
                  (evaluationTypeCode, CurrentLanguage, false, categoryTypeCode);
            return Json(categoriesResult, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Finds categories the same way as GetAppraisalCategoriesByEvaluation without a category
        /// type filter, then returns the category types for those categories. Cached on the client
        /// for 60 seconds.
        /// </summary>
        [OutputCache(Duration = 60, Location = System.Web.UI.OutputCacheLocation.Client)]
        public JsonResult GetCategoryTypeByEvaluationType(int evaluationTypeCode)
        {
            var employeeCode = CurrentUser.EmployeeCode;
            IList<EvaluationTypeCategoryModel> categories = new List<EvaluationTypeCategoryModel>();
            if (employeeCode.HasValue)
            {
                // if connected employee has department evaluation type category, we should return department evaluation 
                EmployeeRepository employee = new EmployeeRepository(ConnectionString, CurrentLanguage);
                var departmentCode = employee.GetDepartmentCodeEmpCode(employeeCode.GetValueOrDefault());
                categories = _departmentEvaluationAppService.GetDepartmentEvaluationTypeCategories
                        (departmentCode, evaluationTypeCode, CurrentLanguage, false, null);
            }
            // Falls back to the type's categories when there is no linked employee or no
            // department categories.
            if (categories.Count == 0)
            {
                categories = _evaluationTypeAppService.GetEvaluationTypeCategories
                      (evaluationTypeCode, CurrentLanguage, false, null);
            }

            // An empty category list still reaches GetCategoryType, as an empty code list.
            var evaluationCategoryCodeLst = categories.Select(p => p.AppraisalCategoryCode).ToList();
            var result = _appraisalCategoryAppService.GetCategoryType(evaluationCategoryCodeLst);

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Same department-first fallback, using the president category lookups.
        /// </summary>
        public JsonResult GetPresidentAppraisalCategoriesByEvaluation(int evaluationTypeCode)
        {
            var employeeCode = CurrentUser.EmployeeCode;
            if (employeeCode.HasValue)
            {
                // if connected employee has department evaluation type category, we should return department evaluation 
                EmployeeRepository employee = new EmployeeRepository(ConnectionString, CurrentLanguage);
                var departmentCode = employee.GetDepartmentCodeEmpCode(employeeCode.GetValueOrDefault());
                var departmentEvalutionCategories = _departmentEvaluationAppService.GetDepartmentEvaluationTypePresidentsCategories
                       (departmentCode, evaluationTypeCode, CurrentLanguage);

                // Only a non-empty department result is returned; otherwise the type-level
                // president categories are used.
                if (departmentEvalutionCategories.Count > 0)
                {
                    return Json(departmentEvalutionCategories, JsonRequestBehavior.AllowGet);
                }
            }

            // CurrentLanguage is passed to the service with the type code.
            var categories = _evaluationTypeAppService.GetEvaluationTypePresidentCategories(evaluationTypeCode, CurrentLanguage);
            return Json(categories, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns CommonHelper's value, cached for 60 seconds.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetMinStaffEvalType()
        {
            var result = CommonHelper.GetMinStaffEvalType();
            return Json(result, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Returns the categories for the signed-in employee, plus a flag saying whether that
        /// employee may evaluate in any of them. A user without a linked employee is checked as
        /// code 0.
        /// </summary>
        [OutputCache(Duration = 60, Location = System.Web.UI.OutputCacheLocation.Client)]
        public JsonResult GetCategoryByEvaluationType(int evaluationTypeCode, int? categoryTypeCode)
        {
            var employeeCode = CurrentUser.EmployeeCode.GetValueOrDefault();

            var result = _evaluationTypeAppService.GetCategoryByEvaluationType
                (evaluationTypeCode, CurrentLanguage, categoryTypeCode, employeeCode);
            List<int> appraisalCategoryCodeLst = result.Select(x => x.AppraisalCategoryCode).ToList();
            // The check runs twice over the same category codes, with false and then true as the
            // last argument.
            var isAllowedEvaluate = _evaluationTypeAppService.EmployeeIsAllowedEvaluate(evaluationTypeCode, appraisalCategoryCodeLst, employeeCode, false);
            var isAllowedEvaluateOptionalType = _evaluationTypeAppService.EmployeeIsAllowedEvaluate(evaluationTypeCode, appraisalCategoryCodeLst, employeeCode, true);
            // The employee is allowed if either check passes.
            var isAllowed = isAllowedEvaluateOptionalType || isAllowedEvaluate;

            // The anonymous object gives the JSON two properties, result and isAllowed.
            return Json(new
            {
                result,
                isAllowed
            }, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
