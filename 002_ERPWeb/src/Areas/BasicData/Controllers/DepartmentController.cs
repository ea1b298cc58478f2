/*
 * Returns department lists as JSON for dropdowns and multi-selects; each action builds a
 * DepartmentRepository with the current connection string and language and makes one query. The
 * actions differ in what scopes the list: a division code from the request, the current user's
 * location, the user's own department list, or a manager's employee code. They also differ in the
 * DropDownTextKinds value passed for the item text. Several actions take their scope from
 * CurrentUser rather than from request parameters.
 */
using BLL.Common;
using ERPWeb.Controllers;
using Models.Base;
using Models.Common;
using System.Collections.Generic;
using System.Web.Mvc;

namespace ERPWeb.Areas.BasicData.Controllers
{
    public class DepartmentController : BaseController
    {
        /// <summary>
        /// Cached for 60 seconds. This differs from GetDepartmentsWithCodes only in passing AR
        /// instead of ARWithCode as the text kind.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetDepartments(string divisionCode)
        {
            DepartmentRepository departmentRepo = new DepartmentRepository(ConnectionString, CurrentLanguage);
            var lstDepartmentModel = departmentRepo.GetDepartments(divisionCode, DropDownTextKinds.AR);
            return Json(lstDepartmentModel, JsonRequestBehavior.AllowGet);
        }
        [OutputCache(Duration = 60)]
        public JsonResult GetDepartmentsWithCodes(string divisionCode)
        {
            DepartmentRepository departmentRepo = new DepartmentRepository(ConnectionString, CurrentLanguage);
            var lstDepartmentModel = departmentRepo.GetDepartments(divisionCode, DropDownTextKinds.ARWithCode);
            return Json(lstDepartmentModel, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// This action is POST because the division codes arrive as a list in the body. Json is
        /// called without AllowGet, so the JSON result refuses a GET request.
        /// </summary>
        [HttpPost]
        public JsonResult GetDepartmentsWithCodeByDivisions(List<string> divisionCodes)
        {
            DepartmentRepository departmentRepo = new DepartmentRepository(ConnectionString, CurrentLanguage);
            var lstDepartmentModel = departmentRepo.GetDepartmentsWithCodeByDivisions(divisionCodes);
            return Json(lstDepartmentModel);
        }
        /// <summary>
        /// The scope is the current user's location code, not a parameter, so every caller gets
        /// departments of their own location.
        /// </summary>
        public JsonResult GetDepartmentsByLocation()
        {
            DepartmentRepository departmentRepo = new DepartmentRepository(ConnectionString, CurrentLanguage);
            var lstDepartmentModel = departmentRepo.GetDepartments(CurrentUser.LocationCode, DropDownTextKinds.ARWithCode);
            return Json(lstDepartmentModel, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// First asks for departments from the user's assigned list within the division. If that
        /// returns nothing, it falls back to a lookup by the user's employee code, using 0 when
        /// there is none. The fallback call does not receive divisionCode.
        /// </summary>
        public JsonResult GetUserDepartments(string divisionCode)
        {
            DepartmentRepository departmentRepo = new DepartmentRepository(ConnectionString, CurrentLanguage);
            var lstDepartmentModel = departmentRepo.GetUserDepartments(CurrentUser.UserDepartments, divisionCode, DropDownTextKinds.ARWithCode);
            if (lstDepartmentModel.Count == 0) {
                lstDepartmentModel = departmentRepo.GetUserDepartments(CurrentUser.EmployeeCode??0);
            }
            return Json(lstDepartmentModel, JsonRequestBehavior.AllowGet);
        }
        
        /// <summary>
        /// Uses the same two-step fallback as GetUserDepartments, but with the AR text kind for the
        /// first lookup. The fallback call is identical in both actions, so fallback results do not
        /// depend on which one was called.
        /// </summary>
        public JsonResult GetUserDepartmentsNameOnly(string divisionCode)
        {
            DepartmentRepository departmentRepo = new DepartmentRepository(ConnectionString, CurrentLanguage);
            var lstDepartmentModel = departmentRepo.GetUserDepartments(CurrentUser.UserDepartments, divisionCode, DropDownTextKinds.AR);
            if (lstDepartmentModel.Count == 0)
            {
                lstDepartmentModel = departmentRepo.GetUserDepartments(CurrentUser.EmployeeCode ?? 0);
            }
            return Json(lstDepartmentModel, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// An employeeCode of 0 means the current user. For example, a request with 0 from a user
        /// whose EmployeeCode is 42 queries manager 42, and the code stays 0 if the user has no
        /// employee code.
        /// </summary>
        public JsonResult GetUserDepartmentsByManagerCode(int employeeCode)
        {
            if (employeeCode == 0)
                employeeCode = CurrentUser.EmployeeCode ?? 0;
            DepartmentRepository departmentRepo = new DepartmentRepository(ConnectionString, CurrentLanguage);
            var lstDepartmentModel = departmentRepo.GetUserDepartmentsByManagerCode(CurrentUser.UserDepartments, employeeCode, DropDownTextKinds.ARWithCode);
            return Json(lstDepartmentModel, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Unscoped: this returns every department regardless of the user's location or department
        /// list.
        /// </summary>
        public JsonResult GetAllDepartment()
        {
            DepartmentRepository departmentRepo = new DepartmentRepository(ConnectionString, CurrentLanguage);
            var lstDepartmentModel = departmentRepo.GetAllDepartments();
            return Json(lstDepartmentModel, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The filter text is passed to the repository unchanged.
        /// </summary>
        public JsonResult GetFilterAllDepartment(string filter)
        {
            DepartmentRepository departmentRepo = new DepartmentRepository(ConnectionString, CurrentLanguage);
            var lstDepartmentModel = departmentRepo.GetFilterAllDepartments(filter);
            return Json(lstDepartmentModel, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Looks up by a single code, using the repository method that shapes the result for a
        /// multi-select.
        /// </summary>
        public JsonResult GetDepartmentByCode(string code)
        {
            DepartmentRepository departmentRepo = new DepartmentRepository(ConnectionString, CurrentLanguage);
            var lstDepartmentModel = departmentRepo.GetDepartmentByCodeForMulSelect(code);
            return Json(lstDepartmentModel, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Scopes by both the user's location code and the user's department list, with ARWithCode
        /// item text.
        /// </summary>
        public JsonResult GetDepartmentsByLocationAndUSerDep()
        {
            DepartmentRepository departmentRepo = new DepartmentRepository(ConnectionString, CurrentLanguage);
            var lstDepartmentModel = departmentRepo.GetDepartmentsByLocationAndUSerDep(CurrentUser.LocationCode,CurrentUser.UserDepartments, DropDownTextKinds.ARWithCode);
            return Json(lstDepartmentModel, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Looks up by the current user's employee code, using 0 when the user has none.
        /// </summary>
        public JsonResult GetDepartmentEmpManger()
        {
            DepartmentRepository departmentRepo = new DepartmentRepository(ConnectionString, CurrentLanguage);
            var lstDepartmentModel = departmentRepo.GetDepartmentEmpManger(CurrentUser.EmployeeCode ?? 0);
            return Json(lstDepartmentModel, JsonRequestBehavior.AllowGet);
        }
    }
}
