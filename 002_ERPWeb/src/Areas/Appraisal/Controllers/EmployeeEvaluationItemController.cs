/*
 * Serves the appraisal screens where the signed-in user fills in evaluation items for other
 * employees. The read actions take the target employee's department, position and section from the
 * employee record and use them to load that position's appraisal elements and groups. Those
 * elements are narrowed by evaluation type and category and, when the notification setting is on,
 * by the special elements a manager picked. GetEmployeeEvaluationList decides which employees the
 * user may evaluate, and EmployeeEvaluation_Read caches its result in TempData so that
 * GetEmployeeEvaluation can hand it back once. Save validates the request and stores each item
 * with audit stamps. It then writes the comment, courses and promotion status for each evaluation
 * category, and it may finalise the manager-picked elements and notify users.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using global::Models.Appraisal;
using global::Models.Appraisal.Resources;
using BLL.Appraisal;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using global::Models.Personal;
using BLL.Personal;
using global::Models.Common;
using Unity.Interception.Utilities;
using BLL.Common;
using global::Models.Base;
using global::Models.Base.Resources;
using System.Threading;
using System.Net.Mail;
using System.Linq.Dynamic;
using Newtonsoft.Json.Linq;
using System.Web.UI;
using System.Collections;
using System.Web.UI.WebControls;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    /// <summary>
    /// Relies on BaseController members such as CurrentUser, ConnectionString, CurrentLanguage,
    /// CurrentCountry and CheckAuthorization. Every action reads those per request, so the
    /// controller keeps no state of its own apart from the injected services and the TempData cache
    /// below.
    /// </summary>
    public class EmployeeEvaluationItemController : ERPWeb.Controllers.BaseController
    {
        #region Fields

        /// <summary>
        /// Application services injected through the constructor and only read afterwards. Several
        /// read actions combine more than one of them to build a single response, such as
        /// evaluation type settings together with position elements.
        /// </summary>
        private readonly IEmployeeEvaluationAppService _employeeEvaluationAppService;
        private readonly IEmployeeEvaluationItemAppService _employeeEvaluationItemAppService;
        private readonly IDepartmentRelationshipAppService _departmentRelationship;
        private readonly IDepartmentAppraisalElementAppService _departmentAppraisalElement;
        private readonly IEvaluationTypeAppService _evaluationTypeAppService;
        private readonly IEmployeePrivilegeAppService _employeePrivilegeAppService;
        private readonly IAppraisalElementGroupAppService _appraisalElementGroupAppService;
        private readonly IAppraisalElementAppService _appraisalElementAppService;
        private readonly IAppraisalCategoryAppService _appraisalCategoryAppService;
        private readonly IEvaluationTypeEmployeeElementAppService _evaluationTypeEmployeeElementAppService;
        private readonly IEvaluationTypeElementCategoryAppService _evaluationTypeElementCategoryAppService;

        
        /// <summary>
        /// Employee list cached in TempData between EmployeeEvaluation_Read, which fills it, and
        /// GetEmployeeEvaluation, which takes it once. The getter uses Peek, so reading does not
        /// mark the entry for removal at the end of the request. It returns a new empty list
        /// instead of null when nothing is stored or the stored object is not a
        /// List&lt;EmployeeModel&gt;. Assigning null stores null, which the getter then reports as
        /// an empty list.
        /// </summary>
        private List<EmployeeModel> EmployeeEvaluation
        {
            get
            {
                var employeeEvaluation = TempData.Peek("EmployeeEvaluation") as List<EmployeeModel>;
                if (employeeEvaluation == null)
                    return new List<EmployeeModel>();
                else
                    return employeeEvaluation;
            }

            set
            {
                TempData["EmployeeEvaluation"] = value;
            }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Services arrive through dependency injection. The repositories for employees,
        /// departments, security users, email templates and notifications are instead created
        /// inside each action with the current connection string and language.
        /// </summary>
        public EmployeeEvaluationItemController(IEmployeeEvaluationAppService employeeEvaluationAppService, IEmployeeEvaluationItemAppService employeeEvaluationItemAppService,
                                        IDepartmentRelationshipAppService departmentRelationship, IDepartmentAppraisalElementAppService departmentAppraisalElement,
                                        IEvaluationTypeAppService evaluationTypeAppService, IEmployeePrivilegeAppService employeePrivilegeAppService,
                                        IAppraisalElementGroupAppService appraisalElementGroupAppService, IAppraisalElementAppService appraisalElementAppService,
                                        IAppraisalCategoryAppService appraisalCategoryAppService, IEvaluationTypeEmployeeElementAppService evaluationTypeEmployeeElementAppService,
                                        IEvaluationTypeElementCategoryAppService evaluationTypeElementCategoryAppService)
        {
            _employeeEvaluationAppService = employeeEvaluationAppService;
            _employeeEvaluationItemAppService = employeeEvaluationItemAppService;
            _departmentRelationship = departmentRelationship;
            _departmentAppraisalElement = departmentAppraisalElement;
            _evaluationTypeAppService = evaluationTypeAppService;
            _employeePrivilegeAppService = employeePrivilegeAppService;
            _appraisalElementGroupAppService = appraisalElementGroupAppService;
            _appraisalElementAppService = appraisalElementAppService;
            _appraisalCategoryAppService = appraisalCategoryAppService;
            _evaluationTypeEmployeeElementAppService = evaluationTypeEmployeeElementAppService;
            _evaluationTypeElementCategoryAppService = evaluationTypeElementCategoryAppService;
        }
        #endregion

        #region Private Methods

        #endregion

        #region Public Methods

        [Audit]
        public ActionResult Index()
        {
            // Requires permission 10035. Without it the shared UnAuthorized view is returned and
            // none of the lookups below run.
            if (!CheckAuthorization(10035))
                return View(UnAuthorized);

            CommonHelper helper = new CommonHelper();

            // Competency types are loaded for the view on every request, whether or not the user
            // has an employee record.
            ViewBag.CompetencyTypes = helper.GetCompetencyTypes();

            // A user with no linked employee code gets empty department and employee codes, so the
            // page starts with nothing preselected.
            if (!CurrentUser.EmployeeCode.HasValue)
            {
                ViewBag.DepartmentCode = string.Empty;
                ViewBag.EmployeeCode = string.Empty;
            }

            else
            {

                // Loads the signed-in user's own employee row so the page can preselect their
                // department and employee code.
                EmployeeRepository _employeeRep = new EmployeeRepository(ConnectionString, CurrentLanguage);
                EmployeeModel employee = _employeeRep.GetById(CurrentUser.EmployeeCode.Value);
                ViewBag.DepartmentCode = employee.DepartmentCode;
                ViewBag.EmployeeCode = employee.EmployeeCode;

            }

            return View();
        }

        /// <summary>
        /// Builds the group rows that form the top level of the element grid. It fills the
        /// placement from the employee, fetches that position's elements and keeps only those
        /// linked to the evaluation type and chosen categories. The remaining group codes then
        /// become group rows. Group code 0 stands for elements with no group and gets a made-up row
        /// instead of a database group.
        /// </summary>
        public ActionResult gridElementGroup_Read([DataSourceRequest] DataSourceRequest request, PositionsAppraisalElementSrch srch)
        {
            // EmployeeId 0 means no employee is selected yet. In that case a plain empty array is
            // returned instead of a DataSourceResult.
            if (srch.EmployeeId == 0)
            {
                return Json(new List<AppraisalElementGroupModel>(), JsonRequestBehavior.AllowGet);
            }


            IList<AppraisalElementGroupModel> AppraisalElementGroups = new List<AppraisalElementGroupModel>();
            EmployeeRepository _employeeRep = new EmployeeRepository(ConnectionString, CurrentLanguage);
            EmployeeModel employee = _employeeRep.GetById(srch.EmployeeId);

            // The search is filled from the employee record, so the position lookup follows the
            // employee's stored placement and overrides whatever the client sent.
            srch.DepartmentCode = employee.DepartmentCode;
            srch.PositionCode = employee.PositionCode;
            srch.SectionCode = employee.SectionCode;

            IList<EmployeeEvaluationItemModel> departmentAppraisalElementGroups = _departmentAppraisalElement.GetPositionsAppraisalElements(CurrentLanguage, srch);

            List<int> appraisalElementCodeLst = _evaluationTypeAppService.GetEvaluationTypeCategoryElementCodes(srch.EvaluationTypeCode, srch.appraisalCategoryCodesList);

            // An empty code list means the type and categories impose no element restriction, so
            // every position element is kept. Otherwise only matching codes survive; for example,
            // position elements 5, 7 and 9 with type codes [7, 9] leave 7 and 9.
            if (appraisalElementCodeLst.Count > 0)
            {
                departmentAppraisalElementGroups = departmentAppraisalElementGroups.Where(p => appraisalElementCodeLst.Contains(p.AppraisalElementCode)).ToList();


            }

            // Group codes can repeat when several elements share a group, and the list is passed
            // with its repeats to GetElementGroupByCodes.
            List<int> elementGroupLst = departmentAppraisalElementGroups.Select(p => p.AppraisalElementGroupCode).ToList();

            EvaluationTypeModel evaluationType = _evaluationTypeAppService.GetById(srch.EvaluationTypeCode);

            // When the evaluation type hides groups, one row with code 0 is returned and no real
            // groups are loaded. DepartmentAppraisalElement_Read moves every element to group 0 in
            // that case, so all of them sit under this single row.
            if (!evaluationType.DisplayElementsInGroups)
            {
                AppraisalElementGroupModel appraisalElementGroupModelWithOutGroup = new AppraisalElementGroupModel
                {
                    AppraisalElementGroupCode = 0,
                    AppraisalElementGroupName = DepartmentAppraisalElementRes.MsgWithOutGroup
                };

                AppraisalElementGroups.Add(appraisalElementGroupModelWithOutGroup);
                // The single row is shown with an empty name, so no heading text appears above the
                // ungrouped elements.
                AppraisalElementGroups[0].AppraisalElementGroupName = string.Empty;
                return Json(AppraisalElementGroups.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }


            // Elements without a group carry code 0. A "without group" row is added first so those
            // elements still have a parent row, followed by the real groups.
            if (elementGroupLst.Contains(0))
            {
                AppraisalElementGroupModel appraisalElementGroupModelWithOutGroup = new AppraisalElementGroupModel
                {
                    AppraisalElementGroupCode = 0,
                    AppraisalElementGroupName = DepartmentAppraisalElementRes.MsgWithOutGroup
                };

                AppraisalElementGroups.Add(appraisalElementGroupModelWithOutGroup);
            }
            var appraisalElementGroup = _appraisalElementGroupAppService.GetElementGroupByCodes(CurrentLanguage, elementGroupLst);
            AppraisalElementGroups.AddRange(appraisalElementGroup);

            return Json(AppraisalElementGroups.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Returns the element rows for one employee, optionally limited to one group, each merged
        /// with what the current user already saved. It fills the placement, loads the position's
        /// elements and lets manager-picked special elements narrow and flag them. It then applies
        /// grouping and projects each element into a new EmployeeEvaluationItemModel, adding its
        /// evaluation category code, a level-specific description and the saved item code and
        /// actual value.
        /// </summary>
        public ActionResult DepartmentAppraisalElement_Read([DataSourceRequest] DataSourceRequest request, PositionsAppraisalElementSrch srch,
                                                           int? appraisalElementGroupCode)
        {
            if (srch.EmployeeId == 0)
            {
                return Json(new List<EmployeeEvaluationItemModel>(), JsonRequestBehavior.AllowGet);
            }


            EmployeeRepository _employeeRep = new EmployeeRepository(ConnectionString, CurrentLanguage);
            EmployeeModel employee = _employeeRep.GetById(srch.EmployeeId);
            srch.DepartmentCode = employee.DepartmentCode;
            srch.PositionCode = employee.PositionCode;
            srch.SectionCode = employee.SectionCode;

            // The employee's level picks the level-specific element description further down; a
            // missing level is passed as 0.
            var levelCode = employee.LevelCode;

            var positionsElementsExisting = _departmentAppraisalElement.GetPositionsAppraisalElements(CurrentLanguage, srch);

            // These are the evaluation category codes for the search. They are used to find the
            // items the current user already saved for this employee; a user with no employee code
            // searches as evaluator 0.
            List<int> evaluationCategoryCodes = _employeeEvaluationAppService.GetemployeeEvaluationCategory(srch);

            List<EmployeeEvaluationItemModel> employeeEvaluationItems = _employeeEvaluationItemAppService.GetEmployeeEvaluationItem(evaluationCategoryCodes, CurrentUser.EmployeeCode ?? 0);

            // Runs only for special elements and only when the
            // AppWorkingWithNotifEvaluationElements setting is true. In that case the elements a
            // manager assigned to this employee for the type and period take part in filtering.
            // The setting value must parse as a boolean, or Convert.ToBoolean throws.
            if (Convert.ToBoolean(CommonHelper.GetConfigParameter("AppWorkingWithNotifEvaluationElements").ConfigValue) && srch.ElementTypeCode == (int)AppraisalElementType.Special)
            {
                EvaluationTypeEmployeeSearch evaluationTypeEmployeeSearch = new EvaluationTypeEmployeeSearch();
                evaluationTypeEmployeeSearch.EmployeeId = srch.EmployeeId;
                evaluationTypeEmployeeSearch.EvaluationPeriodCode = srch.EvaluationPeriodCode;
                evaluationTypeEmployeeSearch.EvaluationTypeCode = srch.EvaluationTypeCode;
                var evaluationTypeEmployeeElement = _evaluationTypeEmployeeElementAppService.GetElementFinalDetailForEmployee(evaluationTypeEmployeeSearch);

                // Category codes are de-duplicated. Element codes are kept as they are, because
                // they are only used in Contains checks.
                List<int> appraisalCategoryCodes = evaluationTypeEmployeeElement.Select(x => x.AppraisalCategoryCode).Distinct().ToList();
                List<int> appraisalElements = evaluationTypeEmployeeElement.Select(x => x.AppraisalElementCode).ToList();

                // When the employee has no final element details recorded, the element-category
                // detail for the same type and period is used instead.
                if (evaluationTypeEmployeeElement.Count == 0)
                {
                    var evaluationTypeElementCategory = _evaluationTypeElementCategoryAppService.GetElementCategoryDetail(evaluationTypeEmployeeSearch);
                    appraisalCategoryCodes = evaluationTypeElementCategory.Select(x => x.AppraisalCategoryCode).Distinct().ToList();
                    appraisalElements = evaluationTypeElementCategory.Select(x => x.AppraisalElementCode).ToList();
                }



                // The manager's picks only apply when at least one of their categories is among
                // the categories the client asked for; otherwise the position elements pass
                // through unchanged.
                if (appraisalCategoryCodes.Any(x => srch.appraisalCategoryCodesList.Any(y => y == x)))
                {


                    // Within the manager's categories, any position element the manager did not
                    // pick is removed, and elements in other categories are kept. For example,
                    // manager categories {3} with picks {10, 11}, applied to position elements 10
                    // (category 3), 12 (category 3) and 20 (category 4), leave 10 and 20.
                    List<int> elementDetailExcludeList = positionsElementsExisting.Where(x => appraisalCategoryCodes.Contains(x.AppraisalCategoryCode) && !appraisalElements.Contains(x.AppraisalElementCode)).Select(x => x.AppraisalElementCode).ToList();

                    if (elementDetailExcludeList.Count > 0)
                        positionsElementsExisting = positionsElementsExisting.Where(x => !elementDetailExcludeList.Contains(x.AppraisalElementCode)).ToList();

                    // Picked elements are flagged IsFromManger. Save later uses that flag to
                    // decide which submitted items become final details of a new employee-element
                    // record.
                    positionsElementsExisting.Where(x => appraisalElements.Contains(x.AppraisalElementCode)).ToList().ForEach(x => x.IsFromManger = true);

                    // Once the employee-element record is marked evaluated, the manager's elements
                    // are also disabled, so the grid shows them read-only.
                    var sendElement = _evaluationTypeEmployeeElementAppService.GetEvaluationTypeEmployeeElement(evaluationTypeEmployeeSearch);

                    if(sendElement != null && sendElement.IsEvaluated)
                    positionsElementsExisting.Where(x => appraisalElements.Contains(x.AppraisalElementCode)).ToList().ForEach(x => x.IsDisable = true);

                }
            }

            EvaluationTypeModel evaluationType = _evaluationTypeAppService.GetById(srch.EvaluationTypeCode);

            // When groups are hidden but the grid asks for a specific group, every element is
            // moved to group 0. This matches the single row that gridElementGroup_Read returns for
            // that case.
            if (!evaluationType.DisplayElementsInGroups && appraisalElementGroupCode != null)
            {
                positionsElementsExisting.ForEach(p => p.AppraisalElementGroupCode = 0);


            }

            // A null group code returns the elements of all groups. Otherwise only elements whose
            // group code equals the requested one are kept.
            if (appraisalElementGroupCode != null)
            {
                positionsElementsExisting = positionsElementsExisting.Where(p => p.AppraisalElementGroupCode == appraisalElementGroupCode).ToList();

            }

            var positionsElements = new List<EmployeeEvaluationItemModel>();
            foreach (var positionsElement in positionsElementsExisting)
            {

                // The search's category list is replaced by this element's single category to look
                // up the matching evaluation category code, and the first result is taken. The
                // lookup must therefore return at least one code. After the loop, srch no longer
                // holds the caller's category list.
                srch.appraisalCategoryCodesList = new List<int>();
                srch.appraisalCategoryCodesList.Add(positionsElement.AppraisalCategoryCode);
                var employeeEvaluationCode = _employeeEvaluationAppService.GetemployeeEvaluationCategory(srch)[0];

                // A level-specific description, when one exists for the element and the employee's
                // level, replaces the generic one. It is shown in Arabic or English according to
                // the current language.
                AppraisalElementLevelModel appraisalElementLevelmodel = _appraisalElementAppService.GetAppraisalElementLevel(positionsElement.AppraisalElementCode, levelCode ?? 0);

                string appraisalElementDescName = positionsElement.AppraisalElementDescName;
                
                if (appraisalElementLevelmodel != null)
                    appraisalElementDescName = CurrentLanguage == Languages.Arabic ? appraisalElementLevelmodel.DescriptionAr : appraisalElementLevelmodel.DescriptionEn;

                // The item code and actual value come from the current user's saved item for the
                // same element code. An item code of 0 marks a row that Save will insert rather
                // than update; the actual value defaults when no saved item matches.
                positionsElements.Add(new EmployeeEvaluationItemModel()
                {
                    EmployeeEvaluationItemCode = employeeEvaluationItems?.Where(p => p.AppraisalElementCode == positionsElement.AppraisalElementCode).Select(p => p.EmployeeEvaluationItemCode).FirstOrDefault() ?? 0,
                    EmployeeEvaluationCategoryCode = employeeEvaluationCode,
                    AppraisalElementCode = positionsElement.AppraisalElementCode,
                    AppraisalElementName = positionsElement.AppraisalElementName,
                    AppraisalElementDescName = appraisalElementDescName,
                    AppraisalElementGroupCode = positionsElement.AppraisalElementGroupCode,
                    TargetValue = positionsElement.TargetValue,
                    ElementWeight = positionsElement.ElementWeight,
                    AppraisalCategoryCode = positionsElement.AppraisalCategoryCode,
                    AppraisalCategoryName = positionsElement.AppraisalCategoryName,
                    IsDisable = positionsElement.IsDisable,
                    IsFromManger = positionsElement.IsFromManger,
                    ActualValue = employeeEvaluationItems != null ? employeeEvaluationItems.Where(p => p.AppraisalElementCode == positionsElement.AppraisalElementCode).Select(p => p.ActualValue).FirstOrDefault() : 0
                });
            }



            return Json(positionsElements.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Validates and stores the evaluation items for one employee. The JsonFilter attribute
        /// binds the posted JSON list into lstEvaluationItem. The order of steps is: permission
        /// check, peer rules, the minimum element count for manager categories, the optional weight
        /// cap per category, saving each item, then the comment, courses and promotion status per
        /// category, and finally the optional finalisation of manager-picked elements with
        /// notifications.
        /// </summary>
        [HttpPost]
        [JsonFilter(Param ="lstEvaluationItem",JsonDataType = typeof(List<EmployeeEvaluationItemModel>))]
        public ActionResult Save(List<EmployeeEvaluationItemModel> lstEvaluationItem, List<int> appraisalCategoryCodes,
                                 int employeeId, int evaluationTypeCode, int evaluationPeriodCode, int categoryTypeCode,
                                 string comment, string trainingNote, List<int> courseLst, bool isSentToEmployee, int? promotionStatusCode)
        {


            // Requires permission 10036 before any validation or write takes place.
            if (!CheckAuthorization(10036))
                return View(UnAuthorized);

            // A single client-local timestamp is used for every creation and modification date set
            // during this call.
            var clientDate = GetClientDateTime(DateTime.UtcNow);

            try
            {
                string validEvaluateMessage;
                // NotValidToEvaluate returns true when the save must be refused. Its out message
                // names the rule that blocked it, and it is returned to the client before anything
                // is written.
                var validToEvaluate = NotValidToEvaluate(appraisalCategoryCodes, employeeId, evaluationTypeCode, evaluationPeriodCode, categoryTypeCode, out validEvaluateMessage);
                if (validToEvaluate)
                {
                    return Json(new { success = false, message = validEvaluateMessage });
                }

                // forMangers becomes true if any chosen category is for managers, and later gates
                // the finalisation step. A manager category with a minimum must reach that number
                // of elements, counted for the category and the current user, before anything is
                // saved. The first category that falls short ends the request with its minimum in
                // the message.
                bool forMangers = false;
                foreach (var item in appraisalCategoryCodes)
                {
                    var appraisalCategory = _appraisalCategoryAppService.GetById(item);
                    forMangers = forMangers || appraisalCategory.ForManagers;
                    if (appraisalCategory.ForManagers && appraisalCategory.MinElementsCount.HasValue)
                    {
                        var elementCount = _appraisalElementAppService.GetAppraisalElementCountByCategoryCode(item, CurrentUser.UserCode);
                        if (elementCount < appraisalCategory.MinElementsCount.GetValueOrDefault())
                            return Json(new { success = false, message = string.Format(AppraisalCategoryRes.MinElementsCountForAppraisalCategory, appraisalCategory.MinElementsCount.GetValueOrDefault()) });


                    }
                }

                // With APPrCalcEvaluationByWeightElements on, the element weights within each
                // evaluation category must not exceed 100 in total. For example, weights 40, 35
                // and 30 in one category sum to 105, so the whole save is rejected before any item
                // is written. Null weights are ignored by Sum.
                var AppWorkingWithAssessWeight = Convert.ToBoolean(CommonHelper.GetConfigParameter("APPrCalcEvaluationByWeightElements").ConfigValue);
                if (AppWorkingWithAssessWeight)
                {
                    var evluationCategoryCodeLst = lstEvaluationItem.Select(x => x.EmployeeEvaluationCategoryCode).Distinct().ToList();
                    foreach (var evaluationCategoryCode in evluationCategoryCodeLst)
                    {
                        double? elementWeightTotal = lstEvaluationItem.Where(x => x.EmployeeEvaluationCategoryCode == evaluationCategoryCode).Sum(x => x.ElementWeight);

                        if (elementWeightTotal > 100.0)
                            return Json(new { success = false, message = AppraisalElementRes.ElementWeightShouldBeLessThanHundredPercentageForCategory });
                    }
                }
                bool saveSucceeded = false;
                string saveMessage = "";
                foreach (EmployeeEvaluationItemModel model in lstEvaluationItem)
                {
                    // An item with a positive code is an update. A null or zero code means an
                    // insert.
                    bool isUpdate = model.EmployeeEvaluationItemCode > 0;

                    if (isUpdate)
                    {
                        // Updates take new modification stamps, with the Hijri date derived from
                        // the same client timestamp.
                        model.ModifiedBy = CurrentUser.UserCode;
                        model.ModificationDate = clientDate;
                        model.ModificationDateHijri = DateUtilities.ConvertDateToHijri(clientDate, (int)HijriDateDisplayFormats.HMDmY);

                        // On update, the original evaluator and creation stamps are read from the
                        // stored row and put back on the model, so whatever the client posted for
                        // these fields is replaced.
                        var existingEvaluationItem = _employeeEvaluationItemAppService.GetById(model.EmployeeEvaluationItemCode.GetValueOrDefault());
                        model.EvaluatedByEmpCode = existingEvaluationItem.EvaluatedByEmpCode;
                        model.CreatedBy = existingEvaluationItem.CreatedBy;
                        model.CreationDate = existingEvaluationItem.CreationDate;
                        model.CreationDateHijri = existingEvaluationItem.CreationDateHijri;

                    }
                    else
                    {
                        // Inserts record the current user's employee code as evaluator (0 if the
                        // user has none) and the current user and time as creator.
                        model.EvaluatedByEmpCode = CurrentUser.EmployeeCode ?? 0;
                        model.CreatedBy = CurrentUser.UserCode;
                        model.CreationDate = clientDate;
                        model.CreationDateHijri = DateUtilities.ConvertDateToHijri(clientDate, (int)HijriDateDisplayFormats.HMDmY);
                    }

                    // The earlier state is read only when auditing is enabled and the item carries
                    // a code. It stays null otherwise, which LogDataSave records as an insert.
                    EmployeeEvaluationItemModel oldEmployeeEvaluationItem = null;
                    if (model.EmployeeEvaluationItemCode != null && AppSettings.AuditingDataEnabled)
                        oldEmployeeEvaluationItem = _employeeEvaluationItemAppService.GetById(model.EmployeeEvaluationItemCode ?? 0);

                    int affectedRecords = _employeeEvaluationItemAppService.Save(model);
                    // Zero affected rows still counts as success for an update, for example when
                    // nothing changed. The flag and message are overwritten on every item, so the
                    // response and the steps below follow the result of the last item.
                    if (affectedRecords > 0 || (affectedRecords == 0 && isUpdate))
                    {
                        saveSucceeded = true;
                        saveMessage = ValidationMessageRes.SaveSuccess;
                    }
                    else
                    {
                        saveSucceeded = false;
                        saveMessage = ValidationMessageRes.SaveFailed;
                    }

                    // After a successful save with auditing on, the row is read again and passed
                    // with the earlier copy to LogDataSave, which writes the audit entry in the
                    // background.
                    if (saveSucceeded && AppSettings.AuditingDataEnabled)
                    {
                        var newEmployeeEvaluationItem = _employeeEvaluationItemAppService.GetById(model.EmployeeEvaluationItemCode ?? 0);
                        LogDataSave(oldEmployeeEvaluationItem, newEmployeeEvaluationItem);

                    }
                }

                // The comment, training note, courses and promotion status are written once for
                // each distinct evaluation category in the submitted items. Each is tied to the
                // evaluated employee and the current evaluator, and a missing promotion status is
                // stored as 0. The same comment and course list are used for every category.
                if (saveSucceeded)
                {
                    var employeeEvaluationCategory = lstEvaluationItem.Select(p => p.EmployeeEvaluationCategoryCode).Distinct().ToList();

                    foreach (var evaluationCategoryCode in employeeEvaluationCategory)
                    {
                        EvaluationItemCommentModel EvaluationItemCommentModel = new EvaluationItemCommentModel() { EmployeeEvaluationCategoryCode = evaluationCategoryCode };
                        EvaluationItemCommentModel.EmployeeCode = employeeId;
                        EvaluationItemCommentModel.Comment = comment;
                        EvaluationItemCommentModel.TrainingNote = trainingNote;
                        EvaluationItemCommentModel.EvaluatedByEmpCode = CurrentUser.EmployeeCode ?? 0;
                        _employeeEvaluationItemAppService.SaveComment(EvaluationItemCommentModel);



                        EvaluationItemCourseModel EvaluationItemTrainCourseModel = new EvaluationItemCourseModel() { EmployeeEvaluationCategoryCode = evaluationCategoryCode, EmployeeCode = employeeId, EvaluatedByEmpCode = CurrentUser.EmployeeCode ?? 0 };
                        _employeeEvaluationItemAppService.SaveCourse(EvaluationItemTrainCourseModel, courseLst);

                        EvaluationItemPromotionStatusModel EvaluationItemPromotionStatusModel = new EvaluationItemPromotionStatusModel() { EmployeeEvaluationCategoryCode = evaluationCategoryCode, EmployeeCode = employeeId,PromotionStatusCode = promotionStatusCode ?? 0 };
                        EvaluationItemPromotionStatusModel.EvaluatedByEmpCode = CurrentUser.EmployeeCode ?? 0;
                        
                        _employeeEvaluationItemAppService.SavePromotionStatus(EvaluationItemPromotionStatusModel);

                    }
                    // Finalisation runs only when a manager category was involved, the
                    // notification setting is on and the client asked to send the result to the
                    // employee. The setting must parse as a boolean.
                    var AppWorkingWithNotifEvaluationElements = Convert.ToBoolean(CommonHelper.GetConfigParameter("AppWorkingWithNotifEvaluationElements").ConfigValue);
                    if (forMangers && AppWorkingWithNotifEvaluationElements && isSentToEmployee)
                    {
                        EvaluationTypeEmployeeSearch evaluationTypeEmployeeSrch = new EvaluationTypeEmployeeSearch
                        {
                            EmployeeId = employeeId,
                            EvaluationPeriodCode = evaluationPeriodCode,
                            EvaluationTypeCode = evaluationTypeCode
                        };

                        var evaluationTypeEmployeeElement = _evaluationTypeEmployeeElementAppService.GetEvaluationTypeEmployeeElement(evaluationTypeEmployeeSrch);

                        // When no employee-element record exists, one is created and marked as
                        // sent to the manager, final-sent, evaluated and approved at the employee
                        // workflow level. Its final details are built from the submitted items
                        // flagged IsFromManger, with TargetValue cast to int. After saving it, the
                        // notifications are sent.
                        if (evaluationTypeEmployeeElement == null)
                        {
                            evaluationTypeEmployeeElement = new EvaluationTypeEmployeeElementModel
                            {
                                EvaluationTypeCode = evaluationTypeCode,
                                EvaluationPeriodCode = evaluationPeriodCode,
                                EmployeeCode = employeeId,
                                CreatedBy = CurrentUser.UserCode,
                                CreationDate = GetClientDateTime(DateTime.Now),
                                IsSentToManger = true,
                                IsFinalSentToEmployee = true,
                                FinalSentToEmployeeDate = GetClientDateTime(DateTime.Now),
                                ApprovedByTypeCode = (int)WorkFlowLevel.Employee,
                                IsEvaluated = true,
                                EvaluatedDate = GetClientDateTime(DateTime.Now),
                                EvaluatedByUserCode = CurrentUser.UserCode,
                                EvaluationTypeEmployeeElementFinalDetails = lstEvaluationItem.Where(x => x.IsFromManger).Select(p => new EvaluationTypeEmployeeElementFinalDetailModel()
                                {
                                    AppraisalCategoryCode = p.AppraisalCategoryCode,
                                    AppraisalElementCode = p.AppraisalElementCode,
                                    IsApproved = true,
                                    TargetValue = (int)p.TargetValue,
                                    ActualValue = p.ActualValue
                                }).ToList(),

                            };
                            _evaluationTypeEmployeeElementAppService.Save(evaluationTypeEmployeeElement);

                            SendEmailAndNotifications(evaluationTypeEmployeeElement); ;
                        }
                        else
                        {
                            // An existing record is finalised only when it has no
                            // EvaluateApprovedByTypeCode and is not yet evaluated. Otherwise
                            // nothing more is written and no notice goes out. Each final detail
                            // takes the actual and target values of the submitted item with the
                            // same element code, if there is one, and every detail is marked
                            // approved whether or not it matched.
                            if (!evaluationTypeEmployeeElement.EvaluateApprovedByTypeCode.HasValue && !evaluationTypeEmployeeElement.IsEvaluated)
                            {
                                evaluationTypeEmployeeElement.IsEvaluated = true;
                                evaluationTypeEmployeeElement.EvaluatedDate = GetClientDateTime(DateTime.Now);
                                evaluationTypeEmployeeElement.EvaluatedByUserCode = CurrentUser.UserCode;
                                evaluationTypeEmployeeElement.EvaluationTypeEmployeeElementFinalDetails.ForEach(x =>
                               {
                                   var evaluationElement = lstEvaluationItem.FirstOrDefault(w => w.AppraisalElementCode == x.AppraisalElementCode);
                                   var lstEvaluationElement = lstEvaluationItem.FirstOrDefault(w => w.AppraisalElementCode == x.AppraisalElementCode);
                                   if (evaluationElement != null)
                                   {
                                       x.ActualValue = evaluationElement.ActualValue;
                                       x.TargetValue = (int?)evaluationElement.TargetValue;
                                   }
                                   x.IsApproved = true;
                                   x.EvaluationTypeEmployeeElement = null;


                               });

                                // Only the element details and evaluated flags are saved here,
                                // after which the same notifications are sent as for a new record.
                                _evaluationTypeEmployeeElementAppService.SaveElementFinalDetail(evaluationTypeEmployeeElement);

                                SendEmailAndNotifications(evaluationTypeEmployeeElement);


                            }
                        }


                    }
                }



                return Json(new { success = saveSucceeded, message = saveMessage });



            }
            catch (Exception ex)
            {
                // Any exception is logged with its full text and control falls through to the
                // general-error response, so the client never sees the exception details.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Employee Evaluation  Error", false);
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });

        }

        /// <summary>
        /// Notifies the evaluated employee's users, and also HR users when the
        /// AfterEmployeeEvaluationElements stage is set to include HR. The message uses the
        /// EmployeeIsEvaluated template filled with the evaluation type names and period dates. Any
        /// exception is written to the console and turned into false; Save does not check the
        /// result.
        /// </summary>
        public bool SendEmailAndNotifications(EvaluationTypeEmployeeElementModel evaluationTypeEmployeeElement)

        {
            try
            {
                List<int?> empCodeLst = new List<int?>();
                empCodeLst.Add(evaluationTypeEmployeeElement.EmployeeCode);

                SecurityUserRepository securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);

                List<SecurityUserModel> users = securityUserRepository.GetEmployeesUsers(empCodeLst);

                NotifEvaluationStageModel notifEvaluationStage = _evaluationTypeEmployeeElementAppService.GetNotifEvaluationStageById((int)AppraisalNotifEvaluationStage.AfterEmployeeEvaluationElements);

                if (notifEvaluationStage.IsSendToHr)
                {
                    var hrUsers = new SecurityUserRepository(ConnectionString, CurrentLanguage).GetUsersIsHr();
                    users.AddRange(hrUsers);
                }

                EvaluationTypeModel evaluationType = _evaluationTypeAppService.GetById(evaluationTypeEmployeeElement.EvaluationTypeCode);
                EvaluationPeriodModel evaluationPeriod = _evaluationTypeAppService.GetEvaluationPeriodById(evaluationTypeEmployeeElement.EvaluationPeriodCode);

                EmailTemplateModel emailTemplate = GetEmailTemplate(evaluationType, evaluationPeriod);

                // The record's code is the entity the notification points to, and 0 is used when
                // the record has none.
                SendEmailAndNotification(evaluationTypeEmployeeElement.EvaluationTypeEmployeeElementCode.GetValueOrDefault(), users, emailTemplate);

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return false;
            }
        }


        /// <summary>
        /// Loads the EmployeeIsEvaluated template and renders its body with the Arabic and English
        /// type names and the period dates formatted as yyyy-MM-dd. A missing date is rendered as
        /// DateTime's default value, 0001-01-01.
        /// </summary>
        private EmailTemplateModel GetEmailTemplate(EvaluationTypeModel evaluationType,EvaluationPeriodModel evaluationPeriod)
        {
            const int templateCode = (int)NotificationTypes.EmployeeIsEvaluated;
            EmailTemplateRepository _emailTemplateRepository = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var emailTemplate = _emailTemplateRepository.GetEmailTemplate(templateCode);

            SendNotificationToMangerFields SendNotificationToMangerFields = new SendNotificationToMangerFields()
            {
                EvaluationTypeAr = evaluationType.Arabic_Name,
                EvaluationTypeEn = evaluationType.Name,
                PeriodFromDate = evaluationPeriod.PeriodFromDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                PeriodToDate = evaluationPeriod.PeriodToDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
            };

            // The template body is replaced in place by the rendered text, and the same object is
            // returned for both the notification and the email.
            emailTemplate.Body = ExtentionMethods.RazorParse(emailTemplate.Body, SendNotificationToMangerFields);


            return emailTemplate;


        }

        /// <summary>
        /// In-app notifications are written first, and the email is sent only if that write reports
        /// success and at least one recipient address is found. The email files folder is mapped
        /// from the selected branch, or from an empty path when none is configured.
        /// </summary>
        private void SendEmailAndNotification(int entityCode, List<SecurityUserModel> notifiedUsers, EmailTemplateModel emailTemplate)
        {
            string connectionString = ConnectionString;
            Languages currentLanguage = CurrentLanguage;
            string modelFolderPath = Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? "");

            bool sentSecondEmail = SendNotificationToUsers(connectionString, currentLanguage, entityCode, emailTemplate, notifiedUsers);

            if (sentSecondEmail)
            {
                List<MailAddress> toMailingList = GetToMailingList(notifiedUsers);
                if (toMailingList != null && toMailingList.Any())
                {
                    SendMailWithEmbeddedImagesAsync(connectionString, toMailingList, null, null, emailTemplate.Subject, emailTemplate.Body, modelFolderPath, "EmployeeIsEvaluated", entityCode, (int)NotificationServices.MobileApp);

                }
            }
        }

        /// <summary>
        /// Creates one notification with a row for each user, each marked unread, linking to the
        /// Index action of EvaluationEmployeeElement in the Appraisal area. A null or empty user
        /// list writes nothing and returns true, so the caller still goes on to the email step.
        /// </summary>
        private bool SendNotificationToUsers(string connectionString, Languages currentLanguage, int entityCode, EmailTemplateModel emailTemplate, List<SecurityUserModel> users)
        {
            if (users == null || users.Count == 0)
            {
                return true;
            }

            NotificationModel notificationModel = new NotificationModel
            {
                NotificationTypeCode = (int)NotificationTypes.EmployeeIsEvaluated,
                EntityCode = entityCode,
                Subject = emailTemplate.Subject,
                Body = emailTemplate.Body,
                CreatedBy = CurrentUser.UserCode,
                CreationDate = DateTime.Now,
                NotificationUrl = Url.Action("Index", "EvaluationEmployeeElement", new { Area = "Appraisal" })
            };

            foreach (SecurityUserModel user in users)
            {
                notificationModel.NotificationUsers.Add(new NotificationUserModel
                {
                    UserCode = user.SecurityUserCode.GetValueOrDefault(),
                    IsReaded = false
                });
            }

            NotificationRepository notificationRepository = new NotificationRepository(connectionString, currentLanguage);

            notificationRepository.Add(notificationModel);

            // Success is judged from the repository's OperationResult after Add; any positive
            // value counts as written.
            return notificationRepository.OperationResult > 0;
        }

        /// <summary>
        /// Applies the evaluation type's peer rules only for the OtherDepartment and
        /// SamedDepartment category types; any other type always passes. It returns true with a
        /// message when the current user already evaluated this employee and repeat evaluation is
        /// barred. It also returns true when this employee evaluated the current user and
        /// reciprocal evaluation is barred. The repeat check runs first, so its message wins when
        /// both apply.
        /// </summary>
        private bool NotValidToEvaluate(List<int> appraisalCategoryCodes, int employeeId, int evaluationTypeCode, int evaluationPeriodCode, int categoryTypeCode, out string validEvaluateMessage)
        {
            validEvaluateMessage = "";

            if (categoryTypeCode == (int)EvaluationEmployeeCategoryType.OtherDepartment || categoryTypeCode == (int)EvaluationEmployeeCategoryType.SamedDepartment)
            {
                EvaluationTypeModel evaluationType = _evaluationTypeAppService.GetById(evaluationTypeCode);

                bool notAllowedEvaluateSameEmployeesPreviouslyEvaluated = evaluationType.EvaluationTypeSetup.NotAllowedEvaluateSameEmployeesPreviouslyEvaluated;
                bool notAllowedEvaluateSameEmployeeWhoEvaluatedYou = evaluationType.EvaluationTypeSetup.NotAllowedEvaluateSameEmployeeWhoEvaluatedYou;

                if (notAllowedEvaluateSameEmployeesPreviouslyEvaluated)
                {
                    var isAlreadyEvaluated = _employeeEvaluationAppService.CheckIsEvaluatedBeforByCurrentEmployee(evaluationTypeCode, CurrentUser.EmployeeCode ?? 0,
                                                                      appraisalCategoryCodes, evaluationPeriodCode, employeeId);
                    if (isAlreadyEvaluated)
                    {
                        validEvaluateMessage = EvaluationTypeRes.MsgNotAllowedEvaluateSameEmployeesPreviouslyEvaluated;
                        return true;
                    }
                }


                if (notAllowedEvaluateSameEmployeeWhoEvaluatedYou)
                {

                    var isEvaluatedCurrentEmployee = _employeeEvaluationItemAppService.CheckEmployeeEvaluatedCurrentEmployee(evaluationTypeCode, CurrentUser.EmployeeCode ?? 0,
                                                              appraisalCategoryCodes, evaluationPeriodCode, employeeId);
                    if (isEvaluatedCurrentEmployee)
                    {
                        validEvaluateMessage = EvaluationTypeRes.MsgNotAllowedEvaluateSameEmployeeWhoEvaluatedYou;
                        return true;
                    }
                }


            }
            return false;
        }

        /// <summary>
        /// Builds one audit entry and writes it on a background thread, so the response does not
        /// wait for logging. The request, user code and connection strings are read on the request
        /// thread and captured by the lambda. A null old entity records an insert, and otherwise an
        /// update with both states. Because it is a background thread, it does not keep the process
        /// alive.
        /// </summary>
        private void LogDataSave(EmployeeEvaluationItemModel oldEntity, EmployeeEvaluationItemModel newEntity)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            Thread thread = new Thread((t) =>
            {
                List<LoggingModel> loggingModels = new List<LoggingModel>();

                if (oldEntity == null)
                {
                    loggingModels.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        Remarks = "Inserting Employee Evaluation",
                        RemarksAr = "إضافة تقيم الموظف",
                        AuditType = AuditTypes.Insert
                    });
                }
                else
                {
                    string remarks = "Updating Employee Evaluation";
                    string remarksAr = "تعديل تقيم الموظف";

                    loggingModels.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Update
                    });
                }

                // The menu identifier 191 and both remark texts go with the entry to LogAsync
                // together with the captured request data.
                LogAsync(request, userCode, (SystemMenus)191,
                         loggingModels, connectionString, loggingConnectionString);


            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Returns the departments that have employees in the given type and period. Either missing
        /// code, or no matching departments, gives an empty array. The names use the Arabic text
        /// kind whatever the current language is.
        /// </summary>
        public JsonResult GetDepartmentEvaluated(int? evaluationTypeCode, int? evaluationPeriodCode)
        {

            if (!evaluationTypeCode.HasValue || !evaluationPeriodCode.HasValue)
            {
                var positionModelsEmpty = new List<DepartmentModel>();
                return Json(positionModelsEmpty, JsonRequestBehavior.AllowGet);
            }

            var departmentIdz = _employeeEvaluationAppService.GetDepartmentIdzByEvaluationType(evaluationTypeCode.GetValueOrDefault(), evaluationPeriodCode.GetValueOrDefault());

            if (departmentIdz.Count > 0)
            {
                DepartmentRepository departmentRepository = new DepartmentRepository(ConnectionString, CurrentLanguage);
                List<DepartmentModel> departmentModels = departmentRepository.GetDepartmentsByCodes(departmentIdz, DropDownTextKinds.ArabicName);

                return Json(departmentModels, JsonRequestBehavior.AllowGet);
            }
            var positionModels = new List<DepartmentModel>();
            return Json(positionModels, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the employees in the type and period whose evaluation the current user is
        /// allowed to see, optionally narrowed to one department by exact code match. Missing type
        /// or period codes return an empty array.
        /// </summary>
        public JsonResult GetEmployeeEvaluated(int? evaluationTypeCode, int? evaluationPeriodCode, string departmentCode)
        {

            if (!evaluationTypeCode.HasValue || !evaluationPeriodCode.HasValue)
            {
                List<EmployeeModel> emptyEmployeeModels = new List<EmployeeModel>();
                return Json(emptyEmployeeModels, JsonRequestBehavior.AllowGet);
            }

            var employeeIdz = _employeeEvaluationAppService.GetEmployeeIdzByEvaluationType(evaluationTypeCode.GetValueOrDefault(), evaluationPeriodCode.GetValueOrDefault());
            

            if (employeeIdz.Count > 0)
            {
                EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                
                var employeeModelLst = employeeRepository.GetAllowedEvaluateForEvaluation(employeeIdz, CurrentCountry, CurrentUser.EmployeeCode??0);

                if(!string.IsNullOrEmpty(departmentCode))
                {
                    employeeModelLst=employeeModelLst.Where(p=>p.DepartmentCode==departmentCode).ToList();
                }
                return Json(employeeModelLst, JsonRequestBehavior.AllowGet);
            }
            List<EmployeeModel> employeeModels = new List<EmployeeModel>();
            return Json(employeeModels, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Returns the list cached by EmployeeEvaluation_Read once and then clears the cache, so
        /// the next call rebuilds the list from the filters. While a non-empty cached list exists,
        /// the filter arguments are ignored.
        /// </summary>
        public JsonResult GetEmployeeEvaluation(List<int> appraisalCategoryCodesList, int? evaluationTypeCode,
                                                int? categoryTypeCode, int? evaluationPeriodCode, string departmentCode,  int? employeeStatus)
        {

            List<EmployeeModel> employeeModels = new List<EmployeeModel>();


            if (EmployeeEvaluation != null && EmployeeEvaluation?.Count > 0)
            {
                employeeModels = EmployeeEvaluation;
                EmployeeEvaluation = null;
                return Json(employeeModels, JsonRequestBehavior.AllowGet);
            }

            employeeModels = GetEmployeeEvaluationList(appraisalCategoryCodesList, evaluationTypeCode,
                                                categoryTypeCode, evaluationPeriodCode, departmentCode, employeeStatus);


            return Json(employeeModels, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Works out the status code sent to the client. The stored status becomes ReadOnly when
        /// employees can add an opinion for the type and period, or when it is Evaluate and the
        /// stored evaluation is blocked. blockEvaluate comes separately from the employee-element
        /// record's IsEvaluated flag, and is false when no record exists.
        /// </summary>
        public JsonResult GetemployeeEvaluationStatus(PositionsAppraisalElementSrch srch)
        {
            var model = _employeeEvaluationAppService.GetEmployeeEvaluation(srch);

            int statusCode = model.Status;

            bool canAddOpinion = _evaluationTypeEmployeeElementAppService.CheckEmpCanAddOpinionEvaluationElement(srch.EvaluationTypeCode, srch.EvaluationPeriodCode);

            if (canAddOpinion)
                statusCode = (int)EvaluationStatus.ReadOnly;

            EvaluationTypeEmployeeSearch evaluationTypeEmployeeSearch = new EvaluationTypeEmployeeSearch();
            evaluationTypeEmployeeSearch.EmployeeId = srch.EmployeeId;
            evaluationTypeEmployeeSearch.EvaluationPeriodCode = srch.EvaluationPeriodCode;
            evaluationTypeEmployeeSearch.EvaluationTypeCode = srch.EvaluationTypeCode;
            var evaluationTypeEmployeeElement = _evaluationTypeEmployeeElementAppService.GetEvaluationTypeEmployeeElement(evaluationTypeEmployeeSearch);
            bool blockEvaluate = false;

            if (evaluationTypeEmployeeElement != null)
                blockEvaluate = evaluationTypeEmployeeElement.IsEvaluated;

            if (statusCode == (int)EvaluationStatus.Evaluate && model.BlockEvaluate)
            {

                statusCode = (int)EvaluationStatus.ReadOnly;
            }

            return Json(new { statusCode, blockEvaluate }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the comment and training note the current user left for this employee across the
        /// search's evaluation categories. Only these two fields are sent to the client.
        /// </summary>
        public JsonResult GetEmployeeEvaluationComment(PositionsAppraisalElementSrch srch)
        {
            List<int> evaluationCategoryCodes = _employeeEvaluationAppService.GetemployeeEvaluationCategory(srch);

            EvaluationItemCommentModel evaluationItemComment = _employeeEvaluationItemAppService.GetEmployeeEvaluationComment(evaluationCategoryCodes, srch.EmployeeId, CurrentUser.EmployeeCode ?? 0);


            return Json(new { evaluationItemComment.Comment, evaluationItemComment.TrainingNote }, JsonRequestBehavior.AllowGet);
        }




        /// <summary>
        /// Returns the courses and promotion status the current user stored for this employee, used
        /// to refill the form. promotionStatusCode may be null when none was saved.
        /// </summary>
        public JsonResult GetEmployeeEvaluationData(PositionsAppraisalElementSrch srch)
        {
            List<int> evaluationCategoryCodes = _employeeEvaluationAppService.GetemployeeEvaluationCategory(srch);


            List<int> courseLst = _employeeEvaluationItemAppService.GetEmployeeEvaluationCourses(evaluationCategoryCodes, srch.EmployeeId, CurrentUser.EmployeeCode ?? 0);

            int? promotionStatusCode = _employeeEvaluationItemAppService.GetEmployeeEvaluationPromotionStatus(evaluationCategoryCodes, srch.EmployeeId, CurrentUser.EmployeeCode ?? 0);

            return Json(new { courseLst, promotionStatusCode }, JsonRequestBehavior.AllowGet);
        }





        /// <summary>
        /// Reports how many staff the current user must and may evaluate, and how many they already
        /// have. For SamedDepartment, when the setup type equals Staff, the stored value is applied
        /// as a percentage of the department's evaluation count, rounded up and increased by one;
        /// otherwise the stored value is used as it is. For example, 20 percent of 12 gives
        /// ceiling(2.4) = 3, plus 1 = 4.
        /// </summary>
        public JsonResult GetMinimumStaffEvaluated(int evaluationTypeCode, int categoryTypeCode, int evaluationPeriodCode,List<int> appraisalCategoryCodesList)
        {
            double minimumStaffEvaluated = 0d;
            double maximumStaffEvaluated = 0d;
            EvaluationTypeModel evaluationType = _evaluationTypeAppService.GetById(evaluationTypeCode);

            EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // The current user's department comes from their employee record; a user without an
            // employee code is looked up as 0.
            string currentEmpDepartment = employeeRepository.GetDepartmentCodeEmpCode(CurrentUser.EmployeeCode ?? 0);

            if (categoryTypeCode == (int)EvaluationEmployeeCategoryType.SamedDepartment)
            {
                List<string> departmentCodes = new List<string>();
                departmentCodes.Add(currentEmpDepartment);
                int employeeEvaluationCount = _employeeEvaluationAppService.GetEmployeeEvaluationCountForSameDepartment(evaluationTypeCode, evaluationPeriodCode, departmentCodes);
                minimumStaffEvaluated = evaluationType.EvaluationTypeSetup.MinStaffEvalBySameDepartmentType == (int)StaffEvalBySameDepartmentType.Staff ? System.Math.Ceiling(evaluationType.EvaluationTypeSetup.MinPercentageStaffEvalBySameDepartment * employeeEvaluationCount / 100.0) + 1 : evaluationType.EvaluationTypeSetup.MinPercentageStaffEvalBySameDepartment;
            }

            else if (categoryTypeCode == (int)EvaluationEmployeeCategoryType.OtherDepartment)
            {

                // For OtherDepartment the count covers every department related to the user's own.
                // The minimum and the maximum are each either the stored value or, for the Staff
                // setup type, that value as a rounded-up percentage of the count, without the
                // extra one. For example, 25 percent of 10 gives 3.
                List<string> relatedDepartments = _departmentRelationship.GetRelatedDepartmentLst(currentEmpDepartment);
                int employeeEvaluationCount = _employeeEvaluationAppService.GetEmployeeEvaluationCountForSameDepartment(evaluationTypeCode, evaluationPeriodCode, relatedDepartments);
                minimumStaffEvaluated = evaluationType.EvaluationTypeSetup.MinStaffEvalByOtherDepartmentType == (int)StaffEvalByOtherDepartmentType.Staff ? System.Math.Ceiling(evaluationType.EvaluationTypeSetup.MinPercentageStaffEvalByOtherDepartment * employeeEvaluationCount / 100.0) : evaluationType.EvaluationTypeSetup.MinPercentageStaffEvalByOtherDepartment;
                maximumStaffEvaluated = evaluationType.EvaluationTypeSetup.MaxEvalFromOtherDepartmentType == (int)MaxEvalFromOtherDepartmentType.Staff ? System.Math.Ceiling(evaluationType.EvaluationTypeSetup.MaxEvalFromOtherDepartment * employeeEvaluationCount / 100.0) : evaluationType.EvaluationTypeSetup.MaxEvalFromOtherDepartment;

            }

            // evaluatedCount is the number of employees the current user has evaluated in these
            // categories, whatever the category type. Category types other than the two above
            // leave both limits at 0.
            List<int> employeeIdz = _employeeEvaluationAppService.GetEmployeeIdzEvaluatedByCurrentEmployee(evaluationTypeCode, CurrentUser.EmployeeCode ?? 0, appraisalCategoryCodesList, evaluationPeriodCode);

            return Json(new { minimumStaffEvaluated, maximumStaffEvaluated, evaluatedCount = employeeIdz.Count }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Lists the people who evaluated an employee. The result is empty unless the type, period
        /// and employee codes are all given.
        /// </summary>
        public JsonResult GetWhoEvaluatedEmployee(int? evaluationTypeCode, int? evaluationPeriodCode, int? employeeCode)
        {

            List<EmployeeModel> employeeModelLst = new List<EmployeeModel>();

            if (!evaluationTypeCode.HasValue || !evaluationPeriodCode.HasValue || !employeeCode.HasValue)
                return Json(employeeModelLst, JsonRequestBehavior.AllowGet);

            employeeModelLst = GetEmployeeEvaluated(evaluationTypeCode, evaluationPeriodCode, employeeCode, employeeModelLst);

            return Json(employeeModelLst, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Evaluator ids become employee rows, filtered by the current user's level. A user without
        /// an employee code passes a null level. When nobody evaluated the employee, the list
        /// passed in is returned unchanged.
        /// </summary>
        private List<EmployeeModel> GetEmployeeEvaluated(int? evaluationTypeCode, int? evaluationPeriodCode, int? employeeCode, List<EmployeeModel> employeeModelLst)
        {
            var whoEvaluateList = _employeeEvaluationAppService.GetWhoEvaluateEmployee(evaluationTypeCode.GetValueOrDefault(), evaluationPeriodCode.GetValueOrDefault(), employeeCode.GetValueOrDefault());

            if (whoEvaluateList.Count > 0)
            {
                EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);

                byte? currentLevelCode = null;
                if ((CurrentUser.EmployeeCode ?? 0) > 0)
                    currentLevelCode = (byte?)employeeRepository.GetById((CurrentUser.EmployeeCode ?? 0)).LevelCode;

                employeeModelLst = employeeRepository.GetAllowedEvaluateByLevelCode(whoEvaluateList, CurrentCountry, currentLevelCode);
            }

            return employeeModelLst;
        }

        /// <summary>
        /// Grid read for the employees the user can evaluate. The list built from the filters is
        /// stored in the EmployeeEvaluation cache for GetEmployeeEvaluation. Each employee then
        /// gets a display name in the current language and an image, loaded one at a time with
        /// await.
        /// </summary>
        public async Task<ActionResult> EmployeeEvaluation_Read([DataSourceRequest] DataSourceRequest request, List<int> appraisalCategoryCodesList, int? evaluationTypeCode,
                                                int? categoryTypeCode, int? evaluationPeriodCode, string departmentCode,int? employeeStatus)
        {
            bool isAzure = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFWorkedAzure").ConfigValue);

            List<EmployeeModel> empList = GetEmployeeEvaluationList(appraisalCategoryCodesList, evaluationTypeCode, categoryTypeCode, evaluationPeriodCode, departmentCode, employeeStatus);

            EmployeeEvaluation = empList;

            foreach (var emp in empList)
            {
                emp.UserFullName = CurrentLanguage == Languages.Arabic ? emp.Arabic_Name : emp.Name;
                emp.UserImage = await GetEmployeeImage(emp.EmployeeCode);
            }
            return Json(empList.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The central eligibility query, shared by the grid, the cached list and the notification
        /// counts; missing filters give an empty list. It collects ids excluded by the type's peer
        /// rules and resolves the user's department and section for the period. It defaults the
        /// department filter, requires related sections for OtherDepartment and loads candidate ids
        /// by employeeStatus. Finally it drops the excluded ids and picks the repository query from
        /// the user's evaluation rights and the category type.
        /// </summary>
        public List<EmployeeModel> GetEmployeeEvaluationList(List<int> appraisalCategoryCodesList, int? evaluationTypeCode,
                                               int? categoryTypeCode, int? evaluationPeriodCode, string departmentCode, int? employeeStatus)
        {

            if (appraisalCategoryCodesList == null ||!evaluationTypeCode.HasValue || !categoryTypeCode.HasValue || !evaluationPeriodCode.HasValue)
                return new List<EmployeeModel>();

            
            EvaluationTypeModel evaluationType = _evaluationTypeAppService.GetById(evaluationTypeCode.GetValueOrDefault());

            List<int> excludeEmployeeIdz = new List<int>();


            if (categoryTypeCode.GetValueOrDefault() == (int)EvaluationEmployeeCategoryType.OtherDepartment || categoryTypeCode.GetValueOrDefault() == (int)EvaluationEmployeeCategoryType.SamedDepartment)
            {
                bool notAllowedEvaluateSameEmployeesPreviouslyEvaluated = evaluationType.EvaluationTypeSetup.NotAllowedEvaluateSameEmployeesPreviouslyEvaluated;
                bool notAllowedEvaluateSameEmployeeWhoEvaluatedYou = evaluationType.EvaluationTypeSetup.NotAllowedEvaluateSameEmployeeWhoEvaluatedYou;

                if (notAllowedEvaluateSameEmployeesPreviouslyEvaluated)
                {
                    // The repeat rule sets the exclusion list and the reciprocal rule extends it,
                    // so both sets are excluded. Duplicates do no harm, because the list is only
                    // used with Contains.
                    excludeEmployeeIdz = _employeeEvaluationAppService.GetEmployeeIdzEvaluated(evaluationTypeCode.GetValueOrDefault(), CurrentUser.EmployeeCode ?? 0,
                                                                  appraisalCategoryCodesList, evaluationPeriodCode.GetValueOrDefault());
                }

                if (notAllowedEvaluateSameEmployeeWhoEvaluatedYou)
                {
                    var excludeEvaluatedEmployeIdz = _employeeEvaluationItemAppService.GetEmployeeIdzWhoEvaluatedYou(evaluationTypeCode.GetValueOrDefault(), CurrentUser.EmployeeCode ?? 0,
                                                              appraisalCategoryCodesList, evaluationPeriodCode.GetValueOrDefault());
                    excludeEmployeeIdz.AddRange(excludeEvaluatedEmployeIdz);
                }

            }

            int? currentEmployeeCode = CurrentUser.EmployeeCode;
            // The current user's department and section as recorded for this evaluation type and
            // period. The employee code defaults to 0 when missing.
            string currentDepartmentCode = _employeeEvaluationAppService.GetDepartmentByEvaluationType(evaluationTypeCode.GetValueOrDefault(), evaluationPeriodCode.GetValueOrDefault(), currentEmployeeCode.GetValueOrDefault());
            string currentSectionCode = _employeeEvaluationAppService.GetSectionByEvaluationType(evaluationTypeCode.GetValueOrDefault(), evaluationPeriodCode.GetValueOrDefault(), currentEmployeeCode.GetValueOrDefault());

            // Department and SamedDepartment types default to the user's department for the type
            // and period when no department was chosen. This runs before the fallback below, so
            // the filter stays empty if that lookup returned nothing.
            if (string.IsNullOrEmpty(departmentCode) && (categoryTypeCode.GetValueOrDefault() == (int)EvaluationEmployeeCategoryType.Department || categoryTypeCode.GetValueOrDefault() == (int)EvaluationEmployeeCategoryType.SamedDepartment))
            {
                departmentCode = currentDepartmentCode;
            }

            EmployeeRepository employeeRep = new EmployeeRepository(ConnectionString, CurrentLanguage);

            // When no department is recorded for the period, both the department and the section
            // are taken from the user's employee record instead.
            if (string.IsNullOrEmpty(currentDepartmentCode))
            {
                currentDepartmentCode = employeeRep.GetDepartmentCodeEmpCode(currentEmployeeCode.GetValueOrDefault());
                currentSectionCode = employeeRep.GetSectionCodeEmpCode(currentEmployeeCode.GetValueOrDefault());
            }


            List<string> relatedSections = new List<string>();
            // For OtherDepartment the user must have sections related to their own placement and
            // the chosen department. With none, there is nobody to evaluate and an empty list is
            // returned.
            if (categoryTypeCode.GetValueOrDefault() == (int)EvaluationEmployeeCategoryType.OtherDepartment)
            {
                relatedSections = _departmentRelationship.GetRelatedSectionByDepartment(currentDepartmentCode, departmentCode, currentSectionCode);

                if (relatedSections.Count == 0)
                    return new List<EmployeeModel>();
            }
            List<int> employeeIdz;

            // employeeStatus picks the candidate pool. Null means everyone in the type, period and
            // categories; Evaluated means those the current user already evaluated; any other
            // value means those not yet evaluated by the current user.
            if(!employeeStatus.HasValue)
            {
                employeeIdz = _employeeEvaluationAppService.GetEmployeeIdzByEvaluationType(evaluationTypeCode.GetValueOrDefault(), evaluationPeriodCode.GetValueOrDefault(), appraisalCategoryCodesList);

            }
            else if (employeeStatus.GetValueOrDefault() == (int)EmployeeStatus.Evaluated)
            {
                employeeIdz = _employeeEvaluationAppService.GetEmployeeIdzEvaluatedByCurrentEmployee(evaluationTypeCode.GetValueOrDefault(),
                 CurrentUser.EmployeeCode ?? 0, appraisalCategoryCodesList, evaluationPeriodCode.GetValueOrDefault());
            }
            else 
            {
                employeeIdz = _employeeEvaluationAppService.GetEmployeeIdzNotEvaluatedByCurrentEmployee(evaluationTypeCode.GetValueOrDefault(),
                 CurrentUser.EmployeeCode ?? 0, appraisalCategoryCodesList, evaluationPeriodCode.GetValueOrDefault());
            }

            if (employeeIdz.Count > 0)
            {
                if (excludeEmployeeIdz.Count > 0)
                {
                    // Excluded ids are removed before any employee rows are loaded. For example,
                    // candidates [4, 8, 9] with exclusions [8] leave [4, 9].
                    employeeIdz = employeeIdz.Where(s => !excludeEmployeeIdz.Contains(s)).ToList();
                }

                EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);

                // The two checks, with the last argument false and then true, give the user's
                // allowed and not-allowed evaluation rights for the type and categories. The
                // branches below try, in order: the department-manager listing, the general
                // allowed listing, and a section listing restricted to employees the user
                // supervises by privilege.
                var allowedEvaluateByCurrentEmployee = _evaluationTypeAppService.EmployeeIsAllowedEvaluate(evaluationTypeCode.GetValueOrDefault(), appraisalCategoryCodesList, CurrentUser.EmployeeCode ?? 0, false);
                var notAllowedEvaluateByCurrentEmployee = _evaluationTypeAppService.EmployeeIsAllowedEvaluate(evaluationTypeCode.GetValueOrDefault(), appraisalCategoryCodesList, CurrentUser.EmployeeCode ?? 0, true);



                if (allowedEvaluateByCurrentEmployee && categoryTypeCode.GetValueOrDefault() == (int)EvaluationEmployeeCategoryType.DepartmentManager)
                {
                    return employeeRepository.GetDepartmentMangerForEvaluation(employeeIdz, currentEmployeeCode ?? 0, CurrentCountry);
                }
                else if (allowedEvaluateByCurrentEmployee)
                {
                    return employeeRepository.GetAllowedEvaluateForEvaluation(employeeIdz, CurrentCountry, currentEmployeeCode ?? 0);
                }
                else if (notAllowedEvaluateByCurrentEmployee && categoryTypeCode.GetValueOrDefault() == (int)EvaluationEmployeeCategoryType.Section)
                {
                    var privilegeEmployeeLst = _employeePrivilegeAppService.GetSupervisorPrivilegEmployeeLst(currentEmployeeCode ?? 0);
                    employeeIdz = employeeIdz.Where(s => privilegeEmployeeLst.Contains(s)).ToList();

                    return employeeRepository.GetAllowedEvaluateForEvaluation(employeeIdz, CurrentCountry, currentEmployeeCode ?? 0);
                }

                // When none of the branches above returns, the target-employee query selects by
                // category type, related sections and the user's department and section.
                List<EmployeeModel> employeeModels = employeeRepository.GetTargetEmployeeForEvaluation(employeeIdz, categoryTypeCode.GetValueOrDefault(), currentEmployeeCode ?? 0,
                                                                relatedSections, CurrentCountry, currentDepartmentCode, currentSectionCode);

                // The final department filter applies to every category type except Department.
                if (!string.IsNullOrEmpty(departmentCode))
                {
                    if (categoryTypeCode.GetValueOrDefault() != (int)EvaluationEmployeeCategoryType.Department)
                        employeeModels = employeeModels.Where(p => p.DepartmentCode == departmentCode).ToList();
                }

                return employeeModels;

            }

            return new List<EmployeeModel>();

        }

        /// <summary>
        /// Returns all employees in the type and period, optionally in one department. No level
        /// restriction and no employee filter are applied; missing codes give an empty array.
        /// </summary>
        public JsonResult GetEmployeeInEvaluation(int? evaluationTypeCode, int? evaluationPeriodCode, string departmentCode)
        {
            List<EmployeeModel> employeeModels = new List<EmployeeModel>();

            if (!evaluationPeriodCode.HasValue || !evaluationTypeCode.HasValue)
                return Json(employeeModels, JsonRequestBehavior.AllowGet);

            employeeModels = GetEmployeeForEvaluation(evaluationTypeCode, evaluationPeriodCode, departmentCode, null);

            return Json(employeeModels, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Turns the ids for the type and period into employee rows with a null level, the given
        /// department and the given employee code. When no ids are found, the empty list is
        /// returned without querying employees.
        /// </summary>
        private List<EmployeeModel> GetEmployeeForEvaluation(int? evaluationTypeCode, int? evaluationPeriodCode, string departmentCode, int? employeeCode)
        {
            List<EmployeeModel> employeeModels = new List<EmployeeModel>();

            List<int> employeeIdz = _employeeEvaluationAppService.GetEmployeeIdzByEvaluationType(evaluationTypeCode.GetValueOrDefault(), evaluationPeriodCode.GetValueOrDefault());

            if (employeeIdz.Count == 0) return employeeModels;

            EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);

            employeeModels = employeeRepository.GetAllowedEvaluateByLevelCode(employeeIdz, CurrentCountry, employeeCode, default(byte?), departmentCode);


            return employeeModels;
        }

        /// <summary>
        /// For each open evaluation period, counts the employees the current user still has to
        /// evaluate at Section level, in the categories returned for that type.
        /// EmployeeStatus.Evaluate is not Evaluated, so the not-yet-evaluated pool is used. Only
        /// types with a positive count are listed, and each period runs the full
        /// GetEmployeeEvaluationList query.
        /// </summary>
        public JsonResult GetEvaluationNotifications()
        {
            var evaluationPeriods = _evaluationTypeAppService.GetOpenEvaluationPeriod(CurrentLanguage);
            
                int currentEmpCode = CurrentUser.EmployeeCode ?? 0;
                EvaluationNotificationModel model = new EvaluationNotificationModel();
                foreach (var item in evaluationPeriods)
                {
                    var appraisalCategoryCodes = _evaluationTypeAppService.GetCategoryByEvaluationType(item.EvaluationTypeCode.GetValueOrDefault(), CurrentLanguage,(int)EmployeeStatus.Evaluated,currentEmpCode);
                    List<int> appraisalCategoryCodesList = appraisalCategoryCodes.Select(x => x.AppraisalCategoryCode).ToList();

                    var empLst = GetEmployeeEvaluationList(appraisalCategoryCodesList, item.EvaluationTypeCode, 
                        (int)EvaluationEmployeeCategoryType.Section, item.EvaluationPeriodCode,null,(int)EmployeeStatus.Evaluate);
                    if (empLst.Count > 0)
                        model.EvaluationTypesList.Add(new EvaluationTypeNotificationModel {
                            EvaluationTypeCode = item.EvaluationTypeCode.GetValueOrDefault(),
                            EvaluationTypeName= item.EvaluationTypeName,
                            EmployeeEvaluationCount = empLst.Count


                        });

                }

            var results = Json(model, JsonRequestBehavior.AllowGet);
            return results;

        }

        /// <summary>
        /// Same as GetEmployeeInEvaluation, then keeps only employees listed in
        /// CurrentUser.UserEmployees, plus the user themself.
        /// </summary>
        public JsonResult GetEmployeeInEvaluationByPrivilage(int? evaluationTypeCode, int? evaluationPeriodCode, string departmentCode)
        {
            List<EmployeeModel> employeeModels = new List<EmployeeModel>();

            if (!evaluationPeriodCode.HasValue || !evaluationTypeCode.HasValue)
                return Json(employeeModels, JsonRequestBehavior.AllowGet);

            employeeModels = GetEmployeeForEvaluation(evaluationTypeCode, evaluationPeriodCode, departmentCode, null);

            employeeModels = employeeModels.Where(x => CurrentUser.UserEmployees.Contains(x.EmployeeCode) || CurrentUser.EmployeeCode == x.EmployeeCode).ToList();

            return Json(employeeModels, JsonRequestBehavior.AllowGet);
        }
        #endregion


    }
}
