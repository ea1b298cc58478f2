/*
 * Lets a user pick employee filter conditions for a record given by an encrypted type code and
 * reference id, then saves those filters along with the employees they match. Index loads the
 * saved filter, or a new one with IsActive set, and keeps it in TempData under "employeesModel".
 * The six *_Read actions, called later by Kendo grids, read that same model to mark which
 * locations, divisions, departments, sections, positions and levels are already selected.
 * FilteringEmployeeSave takes the posted filter, runs the employee search, stores the filter and
 * writes the matched employee codes inside one transaction.
 */
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.Personal;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Transactions;
using ERPWeb.Helper;
using BLL.Common;
using BLL.Personal;
using BLL.Base;

namespace ERPWeb.Controllers
{
    using Models = global::Models;
    public class EmployeeFilteringController : BaseController
    {
        /// <summary>
        /// Peek reads the TempData entry without marking it for removal, so the model stored by
        /// Index is still there for the later grid read requests. When the entry is missing, a new
        /// empty model is returned, so the getter never yields null.
        /// </summary>
        EmployeeFilteringModel employeesModel
        {
            get { return (EmployeeFilteringModel)TempData.Peek("employeesModel") ?? new EmployeeFilteringModel(); }
            set { TempData["employeesModel"] = value; }
        }

        public ActionResult Index(string typeCode, string referenceId)
        {
            // Both query values arrive encrypted. After DecryptUrl, Convert.ToInt32 turns null
            // into 0 and throws FormatException on non-numeric text, which is not caught here.
            int TypeCode = Convert.ToInt32(EncryptionManager.DecryptUrl(typeCode));
            int ReferenceId = Convert.ToInt32(EncryptionManager.DecryptUrl(referenceId));
            EmployeeFilteringRepository repo = new EmployeeFilteringRepository(this.ConnectionString, this.CurrentLanguage);
            EmployeeFilteringModel searchConditions = repo.ViewEmployeesFiltering(TypeCode, ReferenceId);
            // No saved filter exists for this type and reference pair, so the view starts from a
            // new model with IsActive set.
            if (searchConditions == null)
            {
                searchConditions = new EmployeeFilteringModel { IsActive = true };
            }
            // This must happen before the view renders, because the grid read actions see the
            // current selection only through this TempData entry.
            this.employeesModel = searchConditions;
            // The view receives the decrypted numbers, not the encrypted query strings.
            ViewBag.TypeCode = TypeCode;
            ViewBag.ReferenceId = ReferenceId;
            return View(employeesModel);
        }
        public ActionResult RequestTypeLocation_Read([DataSourceRequest]DataSourceRequest request)
        {
            LocationRepository _repo = new LocationRepository(ConnectionString, CurrentLanguage);
            var data = _repo.GetLocationsWithCodes();
            List<byte> locationCodes = new List<byte>();
            // Only a non-empty LocationCodes string switches to its list form LocationCodeLst.
            // Otherwise the empty list leaves every row unselected.
            if (employeesModel != null && !string.IsNullOrEmpty(employeesModel.LocationCodes)) locationCodes = employeesModel.LocationCodeLst;
            // Every location is returned. English picks Name and any other language picks
            // Arabic_Name. IsSelected is true only for codes in the saved list, so saved codes {2,
            // 5} mark exactly those two rows.
            List<LocationViewModel> detailsViewModel = data.Select(s => new LocationViewModel
            {
                LocationCode = s.LocationCode,
                LocationName = CurrentLanguage == Languages.English ? s.Name : s.Arabic_Name,
                IsSelected = locationCodes.Contains(s.LocationCode) ? true : false
            }).ToList();
            // ToDataSourceResult applies the grid's paging, sorting and filtering to the in-memory
            // list, and AllowGet lets these reads be served over GET.
            return Json(detailsViewModel.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        public ActionResult RequestTypeDivision_Read([DataSourceRequest]DataSourceRequest request)
        {
            DivisionRepository repo = new DivisionRepository(ConnectionString, CurrentLanguage);
            // This follows the location read, but division codes are strings, so Contains matches
            // by exact, case-sensitive string equality.
            var data = repo.GetDivisionsWithCodes();
            List<string> divisionCodes = new List<string>();
            if (employeesModel != null && !string.IsNullOrEmpty(employeesModel.DivisionCodes)) divisionCodes = employeesModel.DivisionCodeLst;

            List<DivisionViewModel> detailsViewModel = data.Select(s => new DivisionViewModel
            {
                DivisionCode = s.DivisionCode,
                DivisionName = CurrentLanguage == Languages.English ? s.Name : s.Arabic_Name,
                IsSelected = divisionCodes.Contains(s.DivisionCode) ? true : false
            }).ToList();
            return Json(detailsViewModel.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        public ActionResult RequestTypeDepartment_Read([DataSourceRequest]DataSourceRequest request)
        {
            DepartmentRepository repo = new DepartmentRepository(ConnectionString, CurrentLanguage);
            // This follows the same pattern for departments, with string codes.
            var data = repo.GetAllDepartments();
            List<string> departmentCodes = new List<string>();
            if (employeesModel != null && !string.IsNullOrEmpty(employeesModel.DepartmentCodes)) departmentCodes = employeesModel.DepartmentCodeLst;

            List<DepartmentViewModel> detailsViewModel = data.Select(s => new DepartmentViewModel
            {
                DepartmentCode = s.DepartmentCode,
                DepartmentName = CurrentLanguage == Languages.English ? s.Name : s.Arabic_Name,
                IsSelected = departmentCodes.Contains(s.DepartmentCode) ? true : false
            }).ToList();
            return Json(detailsViewModel.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        public ActionResult RequestTypeSection_Read([DataSourceRequest]DataSourceRequest request)
        {
            SectionRepository repo = new SectionRepository(ConnectionString, CurrentLanguage);
            // This follows the same pattern for sections, with string codes.
            var data = repo.GetAllSections();
            List<string> sectionCodes = new List<string>();
            if (employeesModel != null && !string.IsNullOrEmpty(employeesModel.SectionCodes)) sectionCodes = employeesModel.SectionCodeLst;
            List<SectionViewModel> detailsViewModel = data.Select(s => new SectionViewModel
            {
                SectionCode = s.SectionCode,
                SectionName = CurrentLanguage == Languages.English ? s.Name : s.Arabic_Name,
                IsSelected = sectionCodes.Contains(s.SectionCode) ? true : false
            }).ToList();
            return Json(detailsViewModel.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        public ActionResult RequestTypePosition_Read([DataSourceRequest]DataSourceRequest request)
        {
            PositionRepository repo = new PositionRepository(ConnectionString, CurrentLanguage);
            // This follows the same pattern for positions, with string codes.
            var data = repo.GetAllPositions();
            List<string> positionCodes = new List<string>();
            if (employeesModel != null && !string.IsNullOrEmpty(employeesModel.PositionCodes)) positionCodes = employeesModel.PositionCodeLst;
            List<PositionViewModel> detailsViewModel = data.Select(s => new PositionViewModel
            {
                PositionCode = s.PositionCode,
                PositionName = CurrentLanguage == Languages.English ? s.Name : s.Arabic_Name,
                IsSelected = positionCodes.Contains(s.PositionCode) ? true : false
            }).ToList();
            return Json(detailsViewModel.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        public ActionResult RequestTypeLevel_Read([DataSourceRequest]DataSourceRequest request)
        {
            LookupRepository repo = new LookupRepository(ConnectionString, CurrentLanguage);
            // GetLevels takes the language explicitly. Level codes are bytes, like location codes.
            var data = repo.GetLevels(CurrentLanguage);
            List<byte> LevelCodes = new List<byte>();
            if (employeesModel != null && !string.IsNullOrEmpty(employeesModel.LevelCodes)) LevelCodes = employeesModel.LevelCodeLst;
            List<LevelViewModel> detailsViewModel = data.Select(s => new LevelViewModel
            {
                LevelCode = s.LevelCode,
                LevelName = CurrentLanguage == Languages.English ? s.Name : s.Arabic_Name,
                IsSelected = LevelCodes.Contains(s.LevelCode) ? true : false
            }).ToList();
            return Json(detailsViewModel.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        [HttpPost]
        public ActionResult FilteringEmployeeSave(EmployeeFilteringModel employeesFiltering)
        {
            bool result = true;
            try
            {
                // Required joins an ambient transaction if one exists and otherwise starts one.
                // The search, the filter save and the employee update commit together only when
                // Complete is reached. An exception before that leaves the scope uncompleted, so
                // its Dispose rolls the work back.
                using (TransactionScope unitOfWork = new TransactionScope(TransactionScopeOption.Required))
                {
                    EmployeeFilteringRepository repo = new EmployeeFilteringRepository(ConnectionString, CurrentLanguage);
                    // The matching employee codes are computed from the posted filter before the
                    // filter is saved, and they are passed on as a single string.
                    string employeeCodes = repo.GetEmployeesSearch(employeesFiltering);
                    repo.SaveEmployeesFilters(employeesFiltering);
                    // The employee update runs only if the filter save reported affected rows.
                    // When it did not, the scope still completes and the response still reports
                    // SaveSuccess.
                    if (repo.OperationResult > 0)
                        repo.UpdateEmployeeConditions(employeesFiltering.ReferenceId, employeeCodes, employeesFiltering.TypeCode);

                    unitOfWork.Complete();

                }

            }
            catch (Exception)
            {
                // Any failure, including one raised while the scope is disposed, is swallowed here
                // and becomes the GeneralError response. The exception itself is not logged.
                result = false;
            }

            if (!result)
                return Json(new { result = result, message = Models.Base.Resources.ValidationMessageRes.GeneralError });
            else
                return Json(new { result = true, message = Models.Base.Resources.ValidationMessageRes.SaveSuccess });
        }
    }
}
