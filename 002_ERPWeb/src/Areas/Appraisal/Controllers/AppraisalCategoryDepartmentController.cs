/*
 * Serves the screen where a department's appraisal categories are reviewed and saved for an
 * evaluation type and period. CategoryDepartment_Read merges the evaluation type's current
 * categories with the department's saved ones and flags each difference.
 * CheckMatchingCategoiresDepartment runs the same comparison to give one yes/no answer. Save
 * writes the department evaluation and, on success, pushes its category percentages to the
 * matching employee evaluation categories, then updates each employee evaluation's status. It may
 * also write an audit record on a background thread. Employees are narrowed by position only when
 * the department evaluation has a position code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Appraisal;
using Models.Base;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Models.Base.Resources;
using BLL.Appraisal;
using BLL.Personal;
using Models.Personal;
using Models.Resources;
using Models.Training;
using ERPWeb.Properties;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    public class AppraisalCategoryDepartmentController : BaseController
    {
        /// <summary>
        /// Services supplied through the constructor; the controller keeps no other state between
        /// calls.
        /// </summary>
        private readonly IDepartmentEvaluationAppService _departmentEvaluationAppService;
        private readonly IEvaluationTypeAppService _evaluationTypeAppService;
        private readonly IAppraisalCategoryAppService _appraisalCategoryAppService;
        private readonly IEmployeeEvaluationAppService _employeeEvaluationAppService;
        public AppraisalCategoryDepartmentController(IDepartmentEvaluationAppService departmentEvaluationAppService, IEvaluationTypeAppService evaluationTypeAppService, IAppraisalCategoryAppService appraisalCategoryAppService, IEmployeeEvaluationAppService employeeEvaluationAppService)
        {
            _departmentEvaluationAppService = departmentEvaluationAppService;
            _evaluationTypeAppService = evaluationTypeAppService;
            _appraisalCategoryAppService = appraisalCategoryAppService;
            _employeeEvaluationAppService = employeeEvaluationAppService;
        }
        [Audit]
        public ActionResult Index()
        {
            // Viewing needs the DepartmentEvaluation permission, while saving needs the separate
            // DepartmentEvaluationAddAndEdit permission.
            if (!CheckAuthorization((int)SystemMenus.DepartmentEvaluation))
                return View(UnAuthorized);
            // Server-local current year handed to the view.
            ViewBag.Year = DateTime.Now.Year;

            return View();
        }

        /// <summary>
        /// Builds grid rows by comparing the evaluation type's categories with what the department
        /// has stored. Each row shows whether the category is selected, has a changed mandatory
        /// flag, is a mandatory category still to be added, or was removed from the type.
        /// </summary>
        public ActionResult CategoryDepartment_Read([DataSourceRequest] DataSourceRequest request, DepartmentEvaluationSearch search)
        {
            // Type, period and department are all needed to find a department evaluation; if any
            // is missing, the grid gets an empty list rather than an error.
            if (search.SrchEvaluationTypeCode == null || search.SrchEvaluationPeriod == null || String.IsNullOrEmpty(search.SrchDepartmentCode))
                return Json(new List<EvaluationTypeCategoryModel>(), JsonRequestBehavior.AllowGet);

            // Get Evaluation Categories List
            var appraisalCategories = _evaluationTypeAppService.GetEvaluationTypeCategories(search.SrchEvaluationTypeCode, CurrentLanguage);

            // Get Department Evaluation Categories
            var departmentEvaluation = _departmentEvaluationAppService.GetDepartmentEvaluationType(search);
            List<EvaluationTypeCategoryModel> models = new List<EvaluationTypeCategoryModel>();


            // When the department has no saved evaluation, the type's categories are returned
            // unchanged, with no selection or change flags.
            if (departmentEvaluation != null)
            {
                foreach (var evaluationTypeCategoy in appraisalCategories)
                {
                    // Selected means the department already stores a category with the same
                    // appraisal category code.
                    bool selected = departmentEvaluation.DepartmentEvaluationCategories.Any(p => p.AppraisalCategoryCode == evaluationTypeCategoy.AppraisalCategoryCode);
                    // Example: the type marks a category mandatory, and the department stores it
                    // with IsMandatory false. Then selected is true and the flags differ, so
                    // IsStatusChanged is true. A mandatory type category absent from the
                    // department gives IsAdded true. Percentage uses the department's stored value
                    // when selected and otherwise the type's default. A null
                    // DepartmentEvaluationCode becomes 0.
                    models.Add(new EvaluationTypeCategoryModel
                    {
                        DepartmentEvaluationCode = departmentEvaluation.DepartmentEvaluationCode ?? default(int),
                        EvaluationTypeCode = evaluationTypeCategoy.EvaluationTypeCode,
                        EvaluationTypeCategoryCode = evaluationTypeCategoy.EvaluationTypeCategoryCode,
                        IsMandatory = evaluationTypeCategoy.IsMandatory,
                        AppraisalCategoryCode = evaluationTypeCategoy.AppraisalCategoryCode,
                        AppraisalCategoryName = evaluationTypeCategoy.AppraisalCategoryName,
                        IsStatusChanged = selected && !(evaluationTypeCategoy.IsMandatory == departmentEvaluation.DepartmentEvaluationCategories.Where(p => p.AppraisalCategoryCode == evaluationTypeCategoy.AppraisalCategoryCode).Select(p => p.IsMandatory).FirstOrDefault()),
                        IsAdded = evaluationTypeCategoy.IsMandatory && !selected,
                        IsSelected = selected,
                        Percentage = selected ? departmentEvaluation.DepartmentEvaluationCategories.Where(p => p.AppraisalCategoryCode == evaluationTypeCategoy.AppraisalCategoryCode).Select(p => p.Percentage).FirstOrDefault() : evaluationTypeCategoy.Percentage
                    });
                }

                // Codes of the type's current categories, used to detect department categories the
                // type no longer has.
                List<int> appraisalCategorylst = appraisalCategories.Select(p => p.AppraisalCategoryCode).ToList();

                // get removed categoires
                var removedCategoires = departmentEvaluation.DepartmentEvaluationCategories.Where(p => !appraisalCategorylst.Contains(p.AppraisalCategoryCode)).ToList();

                // Each removed category is appended as deselected and IsDeleted.
                // EvaluationTypeCategoryCode is 0 because no type-category row exists for it. The
                // cast of SrchEvaluationTypeCode cannot fail, because the guard at the top
                // rejected null. The name is loaded by id, in Arabic or the default language.
                foreach (var removedCategory in removedCategoires)
                {
                    models.Add(new EvaluationTypeCategoryModel
                    {
                        DepartmentEvaluationCode = removedCategory.DepartmentEvaluationCode,
                        EvaluationTypeCode = (int)search.SrchEvaluationTypeCode,
                        EvaluationTypeCategoryCode = 0,
                        IsMandatory = removedCategory.IsMandatory,
                        AppraisalCategoryCode = removedCategory.AppraisalCategoryCode,
                        AppraisalCategoryName = CurrentLanguage == Languages.Arabic ? _appraisalCategoryAppService.GetById(removedCategory.AppraisalCategoryCode).Arabic_Name : _appraisalCategoryAppService.GetById(removedCategory.AppraisalCategoryCode).Name,
                        IsSelected = false,
                        IsDeleted = true,
                        Percentage = removedCategory.Percentage
                    });
                }


                // Paging, sorting and filtering from the grid request apply to the combined list
                // of current and removed categories.
                return Json(models.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }


            return Json(appraisalCategories.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Saves the posted category list for one department evaluation and returns a JSON success
        /// flag and message.
        /// </summary>
        [HttpPost]
        [JsonFilter(Param = "lstDepartmentEvaluationCategories", JsonDataType = typeof(List<DepartmentEvaluationCategoryModel>))]
        public ActionResult Save(List<DepartmentEvaluationCategoryModel> lstDepartmentEvaluationCategories, DepartmentEvaluationSearch search)
        {
            if (!CheckAuthorization((int)SystemMenus.DepartmentEvaluationAddAndEdit))
                return View(UnAuthorized);


            try
            {
                // The first posted category carries the department evaluation code, so the list
                // must hold at least one item. An empty list throws and ends in the general-error
                // response. A code above 0 means edit; 0 or less means insert.
                int departmentEvaluationCode = lstDepartmentEvaluationCategories[0].DepartmentEvaluationCode;
                DepartmentEvaluationModel oldModel = null;

                //In case of Editing / Delete, get old model for later auditing purpose.
                if (AppSettings.AuditingDataEnabled && departmentEvaluationCode > 0)
                {
                    oldModel = _departmentEvaluationAppService.GetById(departmentEvaluationCode);
                }

                // One client-local timestamp is used for both the Gregorian and Hijri fields, so
                // they stay consistent.
                var now = GetClientDateTime(DateTime.UtcNow);
                var model = new DepartmentEvaluationModel();
                if (departmentEvaluationCode > 0) //Edit
                {
                    // On edit, the stored record is reloaded and its whole category list is
                    // replaced by the posted list.
                    model = _departmentEvaluationAppService.GetById(departmentEvaluationCode);
                    model.DepartmentEvaluationCategories = lstDepartmentEvaluationCategories;
                    model.ModificationDate = now;
                    model.ModificationDateHijri = DateUtilities.ConvertDateToHijri(now);
                    model.ModifiedBy = CurrentUser.UserCode;
                }
                else  //Insert
                {
                    // On insert, the identifying fields come from the search values.
                    model.FillAddProperties(search);
                    model.DepartmentEvaluationCategories = lstDepartmentEvaluationCategories;
                    model.CreationDate = now;
                    model.CreationDateHijri = DateUtilities.ConvertDateToHijri(now);
                    model.CreatedBy = CurrentUser.UserCode;
                }

                // A result above 0 counts as success; anything else returns SaveFailed without
                // touching employee data.
                int result = _departmentEvaluationAppService.Save(model);
                if (result > 0)
                {
                    // Employee category targets are updated first; the status update runs after
                    // it.
                    UpdateEmployeeEvaluationDepartment(model);
                    RecalculateCategoryPercentage(model);
                }

                bool isOk = result > 0;
                string message = isOk ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed;

                if (isOk && AppSettings.AuditingDataEnabled)
                {
                    // The saved record is read back so the audit entry holds what was stored.
                    var newEntity = _departmentEvaluationAppService.GetById(model.DepartmentEvaluationCode ?? 0);
                    LogDataSave(oldModel, newEntity);
                }
                return Json(new { isOk, message });
            }

            catch (Exception ex)
            {
                // Any exception is logged and falls through to the general-error response below.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Web, "Save Department Evaluation  Error", false);
            }
            return Json(new { isOk = false, message = ValidationMessageRes.GeneralError });
        }
        //Recalculate Category Percentage
        private void RecalculateCategoryPercentage(DepartmentEvaluationModel departmentEvaluation)
        {
            var now = GetClientDateTime(DateTime.UtcNow);
            List<int> employeeCodelist = new List<int>();

            // With a position code, only employees holding that position are passed; otherwise an
            // empty code list is passed.
            if (!string.IsNullOrEmpty(departmentEvaluation.PositionCode))
            {
                List<string> positions = new List<string>();
                positions.Add(departmentEvaluation.PositionCode);
                EmployeeRepository _employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                var employees = _employeeRepository.GetEmployeesByPositions(positions, CurrentCountry);
                employeeCodelist = employees.Select(p => p.EmployeeCode).ToList();
            }
            var employeesList = _employeeEvaluationAppService.GetEmployeeEvaluationList(departmentEvaluation.EvaluationTypeCode, departmentEvaluation.EvaluationPeriodCode, departmentEvaluation.DepartmentCode, departmentEvaluation.SectionCode, employeeCodelist);
            // Read once before the loop. Convert.ToBoolean throws on any string other than true or
            // false in any letter case, and that exception reaches the caller's catch.
            bool hasWeight = Convert.ToBoolean(CommonHelper.GetConfigParameter("APPrCalcEvaluationByWeightElements").ConfigValue);
            foreach (var evaluationList in employeesList)
            {
                evaluationList.ModifiedBy = CurrentUser.UserCode;
                evaluationList.ModificationDate = now;
                evaluationList.ModificationDateHijri = DateUtilities.ConvertDateToHijri(now);
                // The per-employee result is not checked, so one failed update does not stop the
                // rest.
                int result = _employeeEvaluationAppService.UpdateEmployeeEvaluationStatus(evaluationList,hasWeight);
            }


        }

        /// <summary>
        /// Aligns employee evaluation category rows with the department's category list. Rows for
        /// categories it no longer holds get 0, and rows for categories it holds get its
        /// percentage.
        /// </summary>
        private void UpdateEmployeeEvaluationDepartment(DepartmentEvaluationModel departmentEvaluation)
        {
            List<int> employeeCodelist = new List<int>();
            if (!string.IsNullOrEmpty(departmentEvaluation.PositionCode))
            {
                List<string> positions = new List<string>();
                positions.Add(departmentEvaluation.PositionCode);
                EmployeeRepository _employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                var employees = _employeeRepository.GetEmployeesByPositions(positions, CurrentCountry);
                employeeCodelist = employees.Select(p => p.EmployeeCode).ToList();

            }
            // Employee selection matches the status update: narrowed by position only when a
            // position code is set.
            var employeesList = _employeeEvaluationAppService.GetEvaluationCategoryList(departmentEvaluation.EvaluationTypeCode, departmentEvaluation.EvaluationPeriodCode, departmentEvaluation.DepartmentCode, departmentEvaluation.SectionCode, employeeCodelist);
            if (employeesList.Count > 0)
            {
                DateTime now = GetClientDateTime(DateTime.UtcNow);
                List<int> appraisalCategoryCodes = departmentEvaluation.DepartmentEvaluationCategories.Select(x => x.AppraisalCategoryCode).ToList();
                // Check if the category is not found anymore make its target percentage =0
                List<EmployeeEvaluationCategoryModel> lstEmployeeCategories = employeesList.Where(p => !appraisalCategoryCodes.Contains(p.AppraisalCategoryCode)).ToList();
                if (lstEmployeeCategories.Count > 0)
                {
                    lstEmployeeCategories.ForEach(x => x.TargetPercentage = 0);
                    lstEmployeeCategories.ForEach(x => x.ModifiedBy = CurrentUser.UserCode);
                    lstEmployeeCategories.ForEach(x => x.ModificationDate = now);
                    _employeeEvaluationAppService.UpdateEmployeeEvaluationCategory(lstEmployeeCategories);

                }
                // A category's rows are rewritten only when the first row's target differs from
                // the department percentage. Example: the department holds 30 and the first row
                // holds 25, so every row for that category becomes 30. If the first row already
                // holds 30, none are rewritten.
                foreach (var departmentCategories in departmentEvaluation.DepartmentEvaluationCategories)
                {
                    List<EmployeeEvaluationCategoryModel> lstRepoCategories = employeesList.Where(p => p.AppraisalCategoryCode == departmentCategories.AppraisalCategoryCode).ToList();

                    if (lstRepoCategories.Count > 0 && lstRepoCategories[0].TargetPercentage != departmentCategories.Percentage)
                    {
                        lstRepoCategories.ForEach(x => x.TargetPercentage = departmentCategories.Percentage);
                        lstRepoCategories.ForEach(x => x.ModifiedBy = CurrentUser.UserCode);
                        lstRepoCategories.ForEach(x => x.ModificationDate = now);
                        _employeeEvaluationAppService.UpdateEmployeeEvaluationCategory(lstRepoCategories);
                    }
                }


            }
        }

        /// <summary>
        /// Writes the audit entry on a background thread so the save response does not wait on
        /// logging.
        /// </summary>
        private void LogDataSave(DepartmentEvaluationModel oldEntity, DepartmentEvaluationModel newEntity)
        {
            //Create new thread to try to alter system performance
            var req = HttpContext.Request;
            // Request, user and connection strings are read into locals on the request thread, so
            // the delegate uses values captured before it starts.
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            var thread = new System.Threading.Thread(delegate ()
            {
                var models = new List<LoggingModel>();
                // oldEntity is null only when no earlier record was loaded, which Save does only
                // for inserts while auditing is enabled.
                if (oldEntity == null) //Insert
                {

                    models.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        Remarks = "Inserting Department Evaluation",
                        RemarksAr = "إضافة  تقييم الإدارة",
                        AuditType = AuditTypes.Inserting,
                    });
                }
                else //Delete / Update
                {
                    string remarks = "Updating Department Evaluation";
                    string remarksar = "تعديل  تقييم الإدارة";

                    models.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = remarks,
                        RemarksAr = remarksar,
                        AuditType = AuditTypes.Modifying,
                    });
                }

                LogAsync(req, userCode, SystemMenus.DepartmentEvaluationAddAndEdit, models, connectionString, loggingConnectionString);
            });
            // A background thread does not keep the process running if it is shutting down.
            thread.IsBackground = true;
            thread.Start();
        }
        /// <summary>
        /// Responses are cached for 60 seconds, so a recent save may not change the answer until
        /// the cache entry expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult CheckMatchingCategoires(DepartmentEvaluationSearch search)
        {

            var isMatch = CheckMatchingCategoiresDepartment(search);
            return Json(isMatch, JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Returns true when the department has no saved evaluation or its categories match the
        /// type. Returns false if the department holds a category the type dropped, a shared
        /// category's mandatory flag differs, or a mandatory type category is missing. Example: a
        /// mandatory type category absent from the department gives false.
        /// </summary>
        private bool CheckMatchingCategoiresDepartment(DepartmentEvaluationSearch search)
        {

            var departmentEvaluation = _departmentEvaluationAppService.GetDepartmentEvaluationType(search);
            if (departmentEvaluation == null)
            { return true; }

            var appraisalCategories = _evaluationTypeAppService.GetEvaluationTypeCategories(search.SrchEvaluationTypeCode, CurrentLanguage);


            List<int> appraisalCategorylst = appraisalCategories.Select(p => p.AppraisalCategoryCode).ToList();
            // Check if department contains eliminated categories.
            var extraCategoires = departmentEvaluation.DepartmentEvaluationCategories.Where(p => !appraisalCategorylst.Contains(p.AppraisalCategoryCode)).ToList();
            // Dropped categories are checked first; any one of them ends the check.
            if (extraCategoires.Any())
            { return false; }

            foreach (var evaluationTypeCategoy in appraisalCategories)
            {
                bool selected = departmentEvaluation.DepartmentEvaluationCategories.Any(p => p.AppraisalCategoryCode == evaluationTypeCategoy.AppraisalCategoryCode);
                bool isChanged = selected && !(evaluationTypeCategoy.IsMandatory == departmentEvaluation.DepartmentEvaluationCategories.Where(p => p.AppraisalCategoryCode == evaluationTypeCategoy.AppraisalCategoryCode).Select(p => p.IsMandatory).FirstOrDefault()); // Check if Department is not mandatory and it was mandatory in evaluation type
                bool isAdded = evaluationTypeCategoy.IsMandatory && !selected;// Check if Department is  mandatory and it is not mandatory in evaluation type
                if (isChanged || isAdded)
                { return false; }
            }


            return true;
        }

    }
}
