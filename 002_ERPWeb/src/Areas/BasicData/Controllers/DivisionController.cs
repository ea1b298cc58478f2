/*
 * Serves division lists as JSON for dropdowns and client scripts. Each action builds a new
 * DivisionRepository from the base controller's connection string and current language, asks it
 * for one kind of list and returns the result. Some lists are narrowed by the current user's
 * division rights or employee code. Actions that pass JsonRequestBehavior.AllowGet can be called
 * with GET, while GetDivisionsWithCodeByLocations is POST only, because MVC refuses a GET for a
 * JSON reply that does not allow it.
 */
using BLL.Common;
using ERPWeb.Controllers;
using Models.Base;
using Models.Common;
using Models.WorkFlow;
using System.Collections.Generic;
using System.Web.Mvc;

namespace ERPWeb.Areas.BasicData.Controllers
{
    public class DivisionController : BaseController
    {

        /// <summary>
        /// The JSON is cached for 60 seconds, so a change to divisions can take up to a minute to
        /// show through this action.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetDivisions(byte? locationCode, string fatherCode)
        {
            var divisionRepository = new DivisionRepository(ConnectionString, CurrentLanguage);
            var divisions = divisionRepository.GetDivisions(locationCode, fatherCode);
            
            return Json(divisions, JsonRequestBehavior.AllowGet);

        }
        [OutputCache(Duration = 60)]
        public JsonResult GetDivisionsWithCodes(byte? locationCode)
        {
            var divisionRepository = new DivisionRepository(ConnectionString, CurrentLanguage);
            var divisions = divisionRepository.GetDivisionsWithCodes(locationCode);
            return Json(divisions, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// The location codes arrive in the POST body. The Json call leaves out AllowGet, which
        /// matches the HttpPost restriction.
        /// </summary>
        [HttpPost]
        public JsonResult GetDivisionsWithCodeByLocations(List<int?> locationCodes)
        {
            var divisionRepository = new DivisionRepository(ConnectionString, CurrentLanguage);
            var divisions = divisionRepository.GetDivisionsWithCodeByLocations(locationCodes);
            return Json(divisions);
        }
        public JsonResult GetUserDivisions()
        {
            var divisionRepository = new DivisionRepository(ConnectionString, CurrentLanguage);
            var divisions = divisionRepository.GetUserDivisions(CurrentUser.UserDivisions, DropDownTextKinds.Codes);
            return Json(divisions, JsonRequestBehavior.AllowGet);
        }
        public JsonResult GetAllDivisions()
        {
            var divisionRepository = new DivisionRepository(ConnectionString, CurrentLanguage);
            var divisions = divisionRepository.GetAllDivisions();
            return Json(divisions, JsonRequestBehavior.AllowGet);
        }
        public JsonResult GetFilterAllDivisions(string filter)
        {
            var divisionRepository = new DivisionRepository(ConnectionString, CurrentLanguage);
            var divisions = divisionRepository.GetFilterAllDivisions(filter);
            return Json(divisions, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetDivisionByCode(string code)
        {
            var divisionRepository = new DivisionRepository(ConnectionString, CurrentLanguage);
            var divisions = divisionRepository.GetDivisionByCode(code);
            return Json(divisions, JsonRequestBehavior.AllowGet);
        }
        public JsonResult GetDivisionEmpManger()
        {
            var divisionRepository = new DivisionRepository(ConnectionString, CurrentLanguage);
            // If the user has no employee code, GetValueOrDefault passes 0.
            var divisions = divisionRepository.GetDivisionEmpManger(CurrentUser.EmployeeCode.GetValueOrDefault());
            return Json(divisions, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetDivisionsByUser(byte? locationCode)
        {
            var divisionRepository = new DivisionRepository(ConnectionString, CurrentLanguage);
            var divisions = divisionRepository.GetDivisionsByUser(CurrentUser.UserDivisions, locationCode);
            // When the user's division rights give an empty list for this location, the action
            // falls back to divisions looked up by employee code, and that fallback ignores
            // locationCode.
            if (divisions.Count == 0)
                divisions = divisionRepository.GetUserDivisions(CurrentUser.EmployeeCode.GetValueOrDefault());
            return Json(divisions, JsonRequestBehavior.AllowGet);
        }
        public JsonResult GetAllProjects()
        {
            var divisionRepository = new DivisionRepository(ConnectionString, CurrentLanguage);
            var Projects = divisionRepository.GetAllProjects();
            return Json(Projects, JsonRequestBehavior.AllowGet);
        }

    }
}
