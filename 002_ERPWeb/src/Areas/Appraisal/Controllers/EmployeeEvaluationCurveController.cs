/*
 * Serves the appraisal screen that spreads evaluated employees across the levels of a curve at
 * section, department, division or HR scope. GetValidateCurveLevelEvaluation checks that the
 * narrower scopes are already stored in the curve before a wider scope is opened.
 * GetCurveLevelEvaluation then builds the per-level employee lists, either from stored curve
 * details or from live evaluation percentages, and returns them as a partial view or as chart
 * JSON. Save appends the posted details to the curve record for the type, period and curve, or
 * creates that record, and stamps each detail's Status with the scope it was saved at. The
 * validation and read-only checks later compare that Status with the requested scope.
 */
using BLL.Appraisal;
using BLL.Base;
using BLL.Personal;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Models.Appraisal;
using Models.Appraisal.Resources;
using Models.Base;
using Models.Base.Resources;
using Models.Personal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Web;
using System.Web.Mvc;
using Telerik.Reporting;
using Telerik.Reporting.Processing;
using System.Data;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    /// <summary>
    /// Uses four application services injected through the constructor, and BaseController members
    /// such as ConnectionString, CurrentUser, CurrentLanguage and CheckAuthorization.
    /// </summary>
    public class EmployeeEvaluationCurveController : BaseController
    {
        #region Variables

        /// <summary>
        /// Curve definitions: GetCurvedlevels gives the level codes linked to a curve, and GetById
        /// gives the curve record whose EmployeeDepartmentCount drives the read-only flag.
        /// </summary>
        private readonly ICurveAppService _curveTypeAppService;
        /// <summary>
        /// Resolves level codes into full level records carrying names, color, symbol, percentage
        /// bounds, MaxEmployeePercentage and HandleDifferenceRound.
        /// </summary>
        private readonly ICurvelevelAppService _curvelevelAppService;
        /// <summary>
        /// Employee evaluation results for a type and period, filtered by the string and list
        /// arguments passed to GetEmployeeEvaluationList.
        /// </summary>
        private readonly IEmployeeEvaluationAppService _employeeEvaluationAppService;
        /// <summary>
        /// Stored curve header keyed by evaluation type, period and curve code, together with its
        /// detail rows and its persistence.
        /// </summary>
        private readonly IEmployeeEvaluationCurveAppService _employeeEvaluationCurveAppService;

        #endregion

        /// <summary>
        /// All four services are stored as given, and every action relies on them. The constructor
        /// does no null checks.
        /// </summary>
        public EmployeeEvaluationCurveController(ICurveAppService CurveTypeAppService,
            ICurvelevelAppService curvelevelAppService,
            IEmployeeEvaluationAppService employeeEvaluationAppService,
            IEmployeeEvaluationCurveAppService employeeEvaluationCurveAppService
            )
        {

            _curveTypeAppService = CurveTypeAppService;
            _curvelevelAppService = curvelevelAppService;
            _employeeEvaluationAppService = employeeEvaluationAppService;
            _employeeEvaluationCurveAppService = employeeEvaluationCurveAppService;

        }


        [Audit]
        public ActionResult Index()
        {

            // Both branches render a view: the unauthorized view when the menu check fails, or the
            // index view otherwise.
            if (!CheckAuthorization((int)MenuItems.EmployeeEvaluationCurve))
                return View(UnAuthorized);

            else
            {
                // The repository is built per request from the base controller's connection string
                // and language rather than injected.
                EmployeeRepository _employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);

                // A user with no employee code is checked as employee code 0 because of
                // GetValueOrDefault.
                ViewBag.IsHRManager = _employeeRepository.IsHrManger(CurrentUser.EmployeeCode.GetValueOrDefault());
                return View();
            }

        }

        /// <summary>
        /// Returns JSON with Success and Message. The checks run in order and the first failure
        /// returns its message. Success is true when no check fails, including an HR or division
        /// request when no curve is stored yet, or a first request at the scope the start rule
        /// requires.
        /// </summary>
        public ActionResult GetValidateCurveLevelEvaluation(int evaluationTypeCode, int evaluationPeriod, int curveCode, int searchType, string searchTypeCode)
        {
            // Convert.ToInt32 throws if the configured value is not numeric, and the exception is
            // not caught here. The value decides which scope must open a new curve and whether the
            // department completeness check applies.
            int ApprEvaluationCurveStartWith = Convert.ToInt32(CommonHelper.GetConfigParameter("ApprEvaluationCurveStartWith").ConfigValue);
            bool allowByDepartment = ApprEvaluationCurveStartWith == (int)CurveStartWith.Department;

            // Null when no curve has been saved yet for this evaluation type, period and curve
            // code.
            EmployeeEvaluationCurveModel employeeEvaluationCurve = _employeeEvaluationCurveAppService.GetEmployeeEvaluationCurve(evaluationTypeCode, evaluationPeriod, curveCode);

            // Department scope applies only under the department start rule. The curve must
            // already hold this department, and every section with evaluated employees in it must
            // already appear among the stored details.
            if (allowByDepartment && employeeEvaluationCurve != null && searchType == ((int)EvaluationCureveSearchType.ByDepartment))
            {
                var curveDepartments = _employeeEvaluationCurveAppService.GetEmployeeEvaluationCurveDetails(employeeEvaluationCurve.EmployeeEvaluationCurveCode.GetValueOrDefault())
                    .Where(x => x.DepartmentCode == searchTypeCode).ToList();
                if (curveDepartments.Count == 0)
                    return Json(new { Success = false, Message = CurveRes.DepartmentNotInCurve });

                var departments = curveDepartments.Select(x => x.SectionCode).Distinct().ToList();
                // searchTypeCode is passed in the argument position used here for the department
                // filter, while the division branch below passes it in the last position.
                var evaluatedEmployees = _employeeEvaluationAppService.GetEmployeeEvaluationList(evaluationTypeCode, evaluationPeriod, searchTypeCode, "", new List<int>(), "").ToList();
                var evaluationDepartments = evaluatedEmployees.Select(x => x.SectionCode).Distinct().ToList();

                // Except lists evaluated sections that are absent from the curve. For example,
                // evaluated {S1, S2} against curve {S1} gives {S2}: the count is 1 and the request
                // fails.
                var differenceDepartments = evaluationDepartments.Except(departments).ToList().Count == 0;
                if (!differenceDepartments)
                {
                    return Json(new { Success = false, Message = CurveRes.MsgAllSectionsShouldBeAddedBeforDepartment });
                }
            }

            // With no stored curve under the department start rule, only a BySection request may
            // open it. The next check mirrors this for the other configuration, where only
            // ByDepartment may open it.
            if ((allowByDepartment && employeeEvaluationCurve == null && searchType != ((int)EvaluationCureveSearchType.BySection)))
            {
                return Json(new { Success = false, Message = CurveRes.EmployeeCurveShouldBeBySection });
            }

            if ((!allowByDepartment && employeeEvaluationCurve == null && searchType != ((int)EvaluationCureveSearchType.ByDepartment)))
            {
                return Json(new { Success = false, Message = CurveRes.EmployeeCurveShouldBeByDepartment });
            }

            // Division scope: the curve must hold this division, and every department with
            // evaluated employees in the division must be stored and must not still carry a
            // section-level Status.
            if ((employeeEvaluationCurve != null && searchType == ((int)EvaluationCureveSearchType.ByDivision)))
            {
                var curveDivisionCodes = _employeeEvaluationCurveAppService.GetEmployeeEvaluationCurveDetails(employeeEvaluationCurve.EmployeeEvaluationCurveCode.GetValueOrDefault())
                    .Where(x => x.DivisionCode == searchTypeCode).ToList();
                if (curveDivisionCodes.Count == 0)
                    return Json(new { Success = false, Message = CurveRes.DivisionNotInCurve });

                // searchTypeCode goes in the last argument, which this branch uses as the division
                // filter, and every other filter is left empty.
                var evaluatedEmployees = _employeeEvaluationAppService.GetEmployeeEvaluationList(evaluationTypeCode, evaluationPeriod, "", "", new List<int>(), searchTypeCode).ToList();
                var evaluationDepartments = evaluatedEmployees.Select(x => x.DepartmentCode).Distinct().ToList();
                var curveDepartments = curveDivisionCodes.Select(x => x.DepartmentCode).Distinct().ToList();
                foreach (var departmentCode in evaluationDepartments)
                {
                    // Only the first stored detail of each department is inspected, so its Status
                    // stands for the whole department.
                    if (curveDivisionCodes.Where(x => x.DepartmentCode == departmentCode).ToList().Count > 0
                        && curveDivisionCodes.Where(x => x.DepartmentCode == departmentCode).FirstOrDefault().Status == (int)EvaluationCureveSearchType.BySection)
                    {
                        return Json(new { Success = false, Message = CurveRes.EmployeeCurveShouldBeByDepartment + " : " + departmentCode });
                    }
                }

                // Only the first missing department code is appended to the message. For example,
                // evaluated {D1, D2, D3} against curve {D1} reports D2.
                var missingDepartments = evaluationDepartments.Except(curveDepartments).ToList();
                var differenceDepartmentDivision = missingDepartments.Count == 0;
                if (!differenceDepartmentDivision)
                {
                    return Json(new { Success = false, Message = CurveRes.MsgAllDepartmentsShouldBeAddedBeforDivision + " : " + missingDepartments[0] });
                }
            }


            // HR scope covers every stored detail and every evaluation of the type and period. A
            // division whose first detail still has a department-level Status fails, and so does
            // any evaluated division that is absent from the curve.
            if ((employeeEvaluationCurve != null && searchType == ((int)EvaluationCureveSearchType.ByHr)))
            {
                var curveDivisionCodes = _employeeEvaluationCurveAppService.GetEmployeeEvaluationCurveDetails(employeeEvaluationCurve.EmployeeEvaluationCurveCode.GetValueOrDefault())
                     .ToList();

                // Empty filters and an empty employee list are used here to fetch all evaluations
                // for the type and period.
                var evaluatedEmployees = _employeeEvaluationAppService.GetEmployeeEvaluationList(evaluationTypeCode, evaluationPeriod, "", "", new List<int>(), "").ToList();
                var evaluationDepartments = evaluatedEmployees.Select(x => x.DivisionCode).Distinct().ToList();
                var curveDepartments = curveDivisionCodes.Select(x => x.DivisionCode).Distinct().ToList();
                foreach (var divisionCode in evaluationDepartments)
                {
                    if (curveDivisionCodes.Where(x => x.DivisionCode == divisionCode).ToList().Count > 0
                        && curveDivisionCodes.Where(x => x.DivisionCode == divisionCode).FirstOrDefault().Status == (int)EvaluationCureveSearchType.ByDepartment)
                    {
                        return Json(new { Success = false, Message = CurveRes.EmployeeCurveShouldBeByDivisionCode + " : " + divisionCode });
                    }
                }

                // Except yields the evaluated divisions with no stored detail, and the message
                // reports the first of them.
                var missingDivisions = evaluationDepartments.Except(curveDepartments).ToList();
                var differenceDepartmentDivision = missingDivisions.Count == 0;
                if (!differenceDepartmentDivision)
                {
                    return Json(new { Success = false, Message = CurveRes.MsgAllDivisionsShouldBeAddedBeforHrEvaluate + " : " + missingDivisions[0] });
                }


            }

            // Reached when no scope rule rejected the request.
            return Json(new { Success = true, Message = string.Empty });
        }


        /// <summary>
        /// Builds one AppraisallevelEmployeeModel per curve level with its employee list and
        /// headcount limit. It sets ViewBag.CanSave and ViewBag.ReadCurveOnly, and returns JSON
        /// when isChart is true or the CurveLevelEvaluation partial otherwise.
        /// </summary>
        public ActionResult GetCurveLevelEvaluation(int evaluationTypeCode, int evaluationPeriod, int curveCode, int searchType, string searchTypeCode, bool isChart = false)
        {
            if (!CheckAuthorization((int)MenuItems.EmployeeEvaluationCurve))
                return View(UnAuthorized);

            // Starts as true; only the stored-curve branch below can turn it off.
            ViewBag.CanSave = true;

            EmployeeRepository Repo = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<AppraisallevelEmployeeModel> lst = new List<AppraisallevelEmployeeModel>();

            EmployeeEvaluationCurveModel employeeEvaluationCurve = _employeeEvaluationCurveAppService.GetEmployeeEvaluationCurve(evaluationTypeCode, evaluationPeriod, curveCode);


            // Each of the three flags becomes true only when the stored curve already contains
            // details whose section, department or division code equals searchTypeCode, and only
            // for the matching scope.
            bool canAddCurve = false;
            if (searchType == ((int)EvaluationCureveSearchType.BySection)
                && employeeEvaluationCurve != null)
            {
                var curveDepartmentCodes = _employeeEvaluationCurveAppService.GetEmployeeEvaluationCurveDetails(employeeEvaluationCurve.EmployeeEvaluationCurveCode.GetValueOrDefault()).Select(x => x.SectionCode).ToList();
                if (curveDepartmentCodes.Contains(searchTypeCode))
                {
                    canAddCurve = true;
                }
            }

            bool canAddCurveDepart = false;
            if (searchType == ((int)EvaluationCureveSearchType.ByDepartment)
                 && employeeEvaluationCurve != null)
            {
                var curveDepartmentCodes = _employeeEvaluationCurveAppService.GetEmployeeEvaluationCurveDetails(employeeEvaluationCurve.EmployeeEvaluationCurveCode.GetValueOrDefault()).Select(x => x.DepartmentCode).ToList();
                if (curveDepartmentCodes.Contains(searchTypeCode))
                {
                    canAddCurveDepart = true;
                }
            }

            bool canAddCurveDivision = false;
            if (searchType == ((int)EvaluationCureveSearchType.ByDivision)
                 && employeeEvaluationCurve != null)
            {
                var curveDepartmentCodes = _employeeEvaluationCurveAppService.GetEmployeeEvaluationCurveDetails(employeeEvaluationCurve.EmployeeEvaluationCurveCode.GetValueOrDefault()).Select(x => x.DivisionCode).ToList();
                if (curveDepartmentCodes.Contains(searchTypeCode))
                {
                    canAddCurveDivision = true;
                }
            }


            // Stored details are shown when the requested code is already in the curve, and always
            // for HR once a curve exists. Otherwise, including a stored curve that lacks this
            // code, the lists are built from current evaluations.
            if (employeeEvaluationCurve != null && (canAddCurve || canAddCurveDepart || canAddCurveDivision || searchType == ((int)EvaluationCureveSearchType.ByHr)))
            {
                var evaluationCurveDetails = _employeeEvaluationCurveAppService.GetEmployeeEvaluationCurveDetails(employeeEvaluationCurve.EmployeeEvaluationCurveCode.GetValueOrDefault());
                // Levels come from the stored record's CurveCode and are resolved in full by code.
                var evaluationCurveLevel = _curvelevelAppService.GetAllByCodes(_curveTypeAppService.GetCurvedlevels(employeeEvaluationCurve.CurveCode).Select(x => x.AppraisallevelCode).ToList());

                // Narrows the details to the requested scope. ByHr matches none of these branches,
                // so it keeps every detail of the curve.
                if (searchType == ((int)EvaluationCureveSearchType.BySection))
                {
                    evaluationCurveDetails = evaluationCurveDetails.Where(x => x.SectionCode == searchTypeCode).ToList();
                }
                else if (searchType == ((int)EvaluationCureveSearchType.ByDepartment))
                {
                    evaluationCurveDetails = evaluationCurveDetails.Where(x => x.DepartmentCode == searchTypeCode).ToList();
                }
                else if (searchType == ((int)EvaluationCureveSearchType.ByDivision))
                {
                    evaluationCurveDetails = evaluationCurveDetails.Where(x => x.DivisionCode == searchTypeCode).ToList();
                }

                var employeeCodes = evaluationCurveDetails.Select(x => x.EmployeeCode).ToList();
                // Loads the employee records needed for names, sex and image URLs of the employees
                // in the filtered details.
                var employeeEvaluated = Repo.GetByIdz(employeeCodes);

                // Sets UserImage on each loaded employee; the Text built below reads it.
                FillEmployeesImage(employeeEvaluated);


                // Each level takes the stored details whose AppraisallevelCode matches it. Values
                // packs six comma-separated fields ending with the detail code, for example
                // "12,S1,D1,V1,85,40". Text packs the localized name, the percentage and the image
                // URL.
                lst = evaluationCurveLevel.Select(x => new AppraisallevelEmployeeModel
                {

                    AppraisallevelCode = x.AppraisallevelCode,
                    Arabic_Name = x.Arabic_Name,
                    Name = x.Name,
                    Color = x.Color,
                    Symbol = x.Symbol,
                    MinValuePercentage = x.MinValuePercentage,
                    MaxValuePercentage = x.MaxValuePercentage,
                    HandleDifferenceRound = x.HandleDifferenceRound,
                    MaxEmployeePercentage = x.MaxEmployeePercentage,
                    MaxEmployeeCount = (int)((x.MaxEmployeePercentage * employeeEvaluated.Count) / 100),
                    Employee = evaluationCurveDetails.Where(h => h.AppraisallevelCode == x.AppraisallevelCode)
                            .Select(p => new EmployeeCurveModel
                            {
                                Values = p.EmployeeCode.ToString() + "," +
                                p.SectionCode + "," +
                                p.DepartmentCode + "," +
                                p.DivisionCode + "," +
                                p.EvaluationPercentage.ToString()+","+
                                p.EmployeeEvaluationCurveDetailCode.ToString(),

                                Text = ((CurrentLanguage == Languages.English) ? employeeEvaluated.FirstOrDefault(w => w.EmployeeCode == p.EmployeeCode).Name :
                                                    employeeEvaluated.FirstOrDefault(w => w.EmployeeCode == p.EmployeeCode).Arabic_Name)
                                                    + " (" + p.EvaluationPercentage.ToString() + "% ),"
                                                    + employeeEvaluated.FirstOrDefault(w => w.EmployeeCode == p.EmployeeCode).UserImage
                            }).ToList()
                }).ToList();


                // The level flagged HandleDifferenceRound absorbs the truncation remainder. With
                // 22 employees and other levels at 15%, 30% and 40%, the counts are 3, 6 and 8, so
                // that level gets 22 - 17 = 5. Only the first flagged level is set, and its own
                // percentage count is overwritten.
                var differenceCount = employeeEvaluated.Count - lst.Where(x => !x.HandleDifferenceRound).Sum(x => x.MaxEmployeeCount);
                var differenceRoundLevel = lst.Where(x => x.HandleDifferenceRound).FirstOrDefault();
                if (differenceRoundLevel != null)
                    differenceRoundLevel.MaxEmployeeCount = differenceCount;


                var currentCurveType = _curveTypeAppService.GetById(employeeEvaluationCurve.CurveCode);
                // The curve is read-only while the scope holds fewer stored details than the curve
                // type's EmployeeDepartmentCount. For example, a count of 10 with 7 details gives
                // true.
                ViewBag.ReadCurveOnly = (currentCurveType.EmployeeDepartmentCount > evaluationCurveDetails.Count);

                // Saving is locked when the scope was already saved at a wider level: a section
                // whose first detail Status is not BySection, a department whose Status is
                // ByDivision, or any non-HR view whose first detail has Status ByHr.
                if (searchType == ((int)EvaluationCureveSearchType.BySection)
                   && evaluationCurveDetails.FirstOrDefault(x => x.SectionCode == searchTypeCode) != null
               && evaluationCurveDetails.FirstOrDefault(x => x.SectionCode == searchTypeCode).Status != (int)((EvaluationCureveSearchType.BySection)))
                {
                    ViewBag.ReadCurveOnly = true;
                    ViewBag.CanSave = false;
                }
                else if (searchType == ((int)EvaluationCureveSearchType.ByDepartment)
                    && evaluationCurveDetails.FirstOrDefault(x => x.DepartmentCode == searchTypeCode) != null
                && evaluationCurveDetails.FirstOrDefault(x => x.DepartmentCode == searchTypeCode).Status == (int)((EvaluationCureveSearchType.ByDivision)))
                {
                    ViewBag.ReadCurveOnly = true;
                    ViewBag.CanSave = false;
                }
                else if (searchType != ((int)EvaluationCureveSearchType.ByHr)
                            && evaluationCurveDetails.FirstOrDefault() != null && evaluationCurveDetails.FirstOrDefault().Status == (int)((EvaluationCureveSearchType.ByHr)))
                {
                    ViewBag.ReadCurveOnly = true;
                    ViewBag.CanSave = false;
                }

            }

            else
            {

                // The live path starts from the employees of the requested division, department or
                // section at the current user's location. Any other search type leaves the list
                // empty.
                var employees = new List<EmployeeModel>();
                if (searchType == ((int)EvaluationCureveSearchType.ByDivision))
                {
                    var divisionCode = searchTypeCode;
                    employees = Repo.GetEmployeesByDivisionCode(CurrentUser.LocationCode, divisionCode);
                }
                else if (searchType == ((int)EvaluationCureveSearchType.ByDepartment))
                {
                    var departmentCode = searchTypeCode;
                    employees = Repo.GetEmployeesByDepartmentCode(CurrentUser.LocationCode, departmentCode);
                }
                else if (searchType == ((int)EvaluationCureveSearchType.BySection))
                {
                    var sectionCode = searchTypeCode;
                    employees = Repo.GetEmployeesBySection(CurrentUser.LocationCode, sectionCode);
                }

                // Fetches evaluations for exactly these employee codes, with every other filter
                // left empty.
                var employeeEvaluation = _employeeEvaluationAppService.GetEmployeeEvaluationList(evaluationTypeCode, evaluationPeriod, "", "", employees.Select(x => x.EmployeeCode).ToList(), "").ToList();
                var employeeEvaluated = employeeEvaluation.Select(x => x.EmployeeCode).ToList();

                // Keeps only employees who have an evaluation, so the headcount and images count
                // only evaluated people.
                employees = employees.Where(x => employeeEvaluated.Contains(x.EmployeeCode)).ToList();

                FillEmployeesImage(employees);

                var currentCurveType = _curveTypeAppService.GetById(curveCode);
                // Same minimum-headcount rule as the stored path, applied to the live evaluated
                // count.
                ViewBag.ReadCurveOnly = (currentCurveType.EmployeeDepartmentCount > employees.Count);

                // Levels come from the requested curveCode here, because no stored details are
                // used on this path.
                var curveLevel = _curveTypeAppService.GetCurvedlevels(curveCode).Select(x => x.AppraisallevelCode).ToList();
                var Levels = _curvelevelAppService.GetAllByCodes(curveLevel);

                // Employees are bucketed by Percentage, with both the minimum and the maximum
                // bound inclusive. A value equal to one level's maximum and the next level's
                // minimum therefore lands in both. The last Values field is 0 because no stored
                // detail exists yet.
                lst = Levels.Select(x => new AppraisallevelEmployeeModel
                {

                    AppraisallevelCode = x.AppraisallevelCode,
                    Arabic_Name = x.Arabic_Name,
                    Name = x.Name,
                    Color = x.Color,
                    MinValuePercentage = x.MinValuePercentage,
                    MaxValuePercentage = x.MaxValuePercentage,
                    HandleDifferenceRound = x.HandleDifferenceRound,
                    MaxEmployeePercentage = x.MaxEmployeePercentage,
                    Symbol = x.Symbol,
                    MaxEmployeeCount = (int)((x.MaxEmployeePercentage * employees.Count) / 100),
                    Employee = employeeEvaluation.Where(h => h.Percentage >= x.MinValuePercentage && h.Percentage <= x.MaxValuePercentage)
                            .Select(p => new EmployeeCurveModel
                            {
                                Values = p.EmployeeCode.ToString() + "," +
                                p.SectionCode + "," +
                                p.DepartmentCode + "," +
                                p.DivisionCode + "," +
                                p.Percentage.ToString() + "," + 0.ToString(),
                                Text = ((CurrentLanguage == Languages.English) ? employees.FirstOrDefault(w => w.EmployeeCode == p.EmployeeCode).Name :
                                                    employees.FirstOrDefault(w => w.EmployeeCode == p.EmployeeCode).Arabic_Name)
                                                    + " (" + p.Percentage.ToString() + "% ),"
                                                    + employees.FirstOrDefault(w => w.EmployeeCode == p.EmployeeCode).UserImage
                            }).ToList()
                }).ToList();


                // Same remainder rule as the stored path, computed from the live employee count.
                var differenceCount = employees.Count - lst.Where(x => !x.HandleDifferenceRound).Sum(x => x.MaxEmployeeCount);
                var differenceRoundLevel = lst.Where(x => x.HandleDifferenceRound).FirstOrDefault();
                if (differenceRoundLevel != null)
                    differenceRoundLevel.MaxEmployeeCount = differenceCount;
            }


            // AllowGet lets the chart fetch this JSON with a GET request.
            if (isChart)
                return Json(lst, JsonRequestBehavior.AllowGet);
            else
                return PartialView("CurveLevelEvaluation", lst);
        }

        /// <summary>
        /// The chart partial receives only the curve's level records through ViewBag.Levels; no
        /// employee data is passed.
        /// </summary>
        public ActionResult CurveLevelChart(int curveCode)
        {
            var curveLevel = _curveTypeAppService.GetCurvedlevels(curveCode).Select(x => x.AppraisallevelCode).ToList();
            var Levels = _curvelevelAppService.GetAllByCodes(curveLevel);

            ViewBag.Levels = Levels;

            return PartialView("_CurveLevelEvaluationChart");
        }

        /// <summary>
        /// Sets UserImage on each employee to an app-relative URL. It uses the branch image
        /// folder's 0.Png if that file exists, and otherwise a default chosen by Sex: null gives
        /// the anonymous image, true the man image and false the woman image.
        /// </summary>
        private void FillEmployeesImage(List<EmployeeModel> employees)
        {
            foreach (var emp in employees)
            {
                string folder = CommonHelper.SelectedBranch.BranchFolder + "/EmployeesImage/" + emp.EmployeeCode.ToString();

                // Creates the employee's image folder as a side effect when it is missing, even if
                // no image is ever stored there.
                if (!Directory.Exists(Server.MapPath(folder)))
                    Directory.CreateDirectory(Server.MapPath(folder));

                var empImageURL = folder + "/0.Png";
                var defaultEMPImage = emp.Sex == null ? "~/Content/anymnousImage.png" : (bool)emp.Sex ? "~/Content/ManEmployee.png" : "~/Content/WomanEmployee.png";

                if (System.IO.File.Exists(Server.MapPath(empImageURL)))
                    emp.UserImage = Url.Content(empImageURL);
                else
                    emp.UserImage = Url.Content(defaultEMPImage);
            }
        }

        #region [ SAVE ]

        /// <summary>
        /// JsonFilter binds lstEvaluationCurve from the JSON request body as a list of detail
        /// models.
        /// </summary>
        [HttpPost, JsonFilter(Param = "lstEvaluationCurve", JsonDataType = typeof(List<EmployeeEvaluationCurveDetailsModel>))]
        public ActionResult Save(List<EmployeeEvaluationCurveDetailsModel> lstEvaluationCurve, int evaluationTypeCode, int evaluationPeriodCode, int curveCode, int searchType)
        {
            if (!CheckAuthorization((int)MenuItems.EmployeeEvaluationCurveSave))
                return View(UnAuthorized);

            // A single client-local timestamp is used for every creation and modification stamp in
            // this save.
            var CommingDate = GetClientDateTime(DateTime.UtcNow);

            try
            {
                bool isSucceed = false;
                string msgRes = "";
                EmployeeEvaluationCurveModel model = _employeeEvaluationCurveAppService.GetEmployeeEvaluationCurve(evaluationTypeCode, evaluationPeriodCode, curveCode);

                // For an existing curve, the posted details are appended to its detail list rather
                // than replacing it. CurveStatus changes only on an HR-scope save.
                if (model != null)
                {

                    if (searchType == ((int)EvaluationCureveSearchType.ByHr))
                    {
                        model.CurveStatus = searchType;
                    }

                    model.ModifiedBy = CurrentUser.UserCode;
                    model.ModificationDate = CommingDate;
                    lstEvaluationCurve.ForEach(x => x.CreatedBy = CurrentUser.UserCode);
                    lstEvaluationCurve.ForEach(x => x.CreationDate = CommingDate);
                    // Links each detail to the existing header. A new header has no code yet, so
                    // the else branch leaves this link unset.
                    lstEvaluationCurve.ForEach(x => x.EmployeeEvaluationCurveCode = model.EmployeeEvaluationCurveCode.GetValueOrDefault());

                    // The Status of each detail records the scope it was saved at. The validation
                    // action and the read-only checks compare this value later.
                    lstEvaluationCurve.ForEach(x => x.Status = searchType);
                    model.EmployeeEvaluationCurveDetails.AddRange(lstEvaluationCurve);

                }
                else
                {
                    model = new EmployeeEvaluationCurveModel();
                    model.CreatedBy = CurrentUser.UserCode;
                    model.CreationDate = CommingDate;
                    model.EvaluationTypeCode = evaluationTypeCode;
                    model.EvaluationPeriodCode = evaluationPeriodCode;
                    model.CurveCode = curveCode;

                    lstEvaluationCurve.ForEach(x => x.CreatedBy = CurrentUser.UserCode);
                    lstEvaluationCurve.ForEach(x => x.CreationDate = CommingDate);
                    lstEvaluationCurve.ForEach(x => x.Status = searchType);
                    model.EmployeeEvaluationCurveDetails.AddRange(lstEvaluationCurve);
                }
                // The pre-save snapshot is read only for an existing curve and only when data
                // auditing is enabled.
                EmployeeEvaluationCurveModel oldEntity = null;
                if (model.EmployeeEvaluationCurveCode != null && AppSettings.AuditingDataEnabled)
                    oldEntity = _employeeEvaluationCurveAppService.GetById(model.EmployeeEvaluationCurveCode.GetValueOrDefault());

                // A null code makes the nullable comparison false, so a new header counts as an
                // insert.
                var _isUpdate = model.EmployeeEvaluationCurveCode > 0;

                int result = _employeeEvaluationCurveAppService.Save(model);
                // Any positive result succeeds. A zero result also succeeds for an update, where
                // it is treated as a save with nothing changed. A zero or negative result on an
                // insert fails.
                if (result > 0 || (result == 0 && _isUpdate))
                {
                    isSucceed = true;
                    msgRes = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    isSucceed = false;
                    msgRes = ValidationMessageRes.SaveFailed;
                }

                if (isSucceed && AppSettings.AuditingDataEnabled)
                {
                    // Reads the saved record back by the model's code so that the audit log holds
                    // the post-save state.
                    var newEntity = _employeeEvaluationCurveAppService.GetById(model.EmployeeEvaluationCurveCode.GetValueOrDefault());
                    LogDataSave(oldEntity, newEntity);
                }

                return Json(new { Success = isSucceed, Message = msgRes });
            }
            catch (Exception Exp)
            {
                // The exception is logged, and control falls through to the general-error JSON
                // below.
                LogInterface.WriteLog(Exp.ToString(), LogInterface.LogCategory.Error, "Save Employee Evaluation Curve  Error");
            }
            return Json(new { Success = false, Message = ValidationMessageRes.GeneralError });
        }


        /// <summary>
        /// Request, user code and both connection strings are read into locals on the request
        /// thread. The background thread then uses only these captured values and the two entities.
        /// </summary>
        private void LogDataSave(EmployeeEvaluationCurveModel oldEntity, EmployeeEvaluationCurveModel newEntity)
        {
            var request = HttpContext.Request;
            var loggedUserCode = CurrentUser.UserCode;
            var connString = ConnectionString;
            var loggingConnString = LoggingConnectionString;

            System.Threading.Thread thread = new System.Threading.Thread(t =>
            {
                List<LoggingModel> models = new List<LoggingModel>();

                // A null old entity means the save was an insert or auditing had no prior
                // snapshot, and it is logged as Create. Otherwise both snapshots are logged as
                // Update.
                if (oldEntity == null)
                {
                    models.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        Remarks = "Inserting Evaluation Curve",
                        RemarksAr = "إضافة منحنى تقيم الموظف",
                        AuditType = AuditTypes.Create
                    });
                }
                else
                {

                    string auditRemarks = "Updating Evaluation Curve";
                    string auditRemarksAr = "تعديل منحنى  تقيم الموظف";
                    
                    models.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = auditRemarks,
                        RemarksAr = auditRemarksAr,
                        AuditType = AuditTypes.Update
                    });
                }

                LogAsync(request, loggedUserCode, SystemMenus.EmployeeEvaluationCurve, models,
                    connString, loggingConnString);
            });

            // The thread is a background thread and is never joined, so Save returns without
            // waiting for logging to finish.
            thread.IsBackground = true;
            thread.Start();
        }





            #endregion


    }
}
