/*
 * Serves section lists as JSON for dropdowns and filters. Each action creates a SectionRepository
 * from the connection string and current language and returns one query result. The actions differ
 * in what narrows the list: a department, a location, the current user's section rights and
 * location, a text filter, or section groups. DropDownTextKinds picks the label style, with
 * Descriptions for names and Codes for codes. Actions that take lists are POST only, because their
 * JSON replies do not allow GET.
 */
using BLL.Common;
using ERPWeb.Controllers;
using Models.Base;
using Models.Common;
using Models.WorkFlow.ApiDto;
using System.Collections.Generic;
using System.Web.Mvc;

namespace ERPWeb.Areas.BasicData.Controllers
{
    public class SectionController : BaseController
    {

        #region sections

        /// <summary>
        /// get sections by departmentCode with name
        /// </summary>
        /// <param name="departmentCode"></param>
        /// <returns></returns>
        [OutputCache(Duration = 60)]
        public JsonResult GetSections(string departmentCode)
        {
            var sectionRepository = new SectionRepository(ConnectionString, CurrentLanguage);
            var sections = sectionRepository.GetSections(departmentCode, DropDownTextKinds.Descriptions);
            return Json(sections, JsonRequestBehavior.AllowGet);
        }
        

        /// <summary>
        /// get sections by departmentCode with code
        /// </summary>
        /// <param name="departmentCode"></param>
        /// <returns></returns>
        [OutputCache(Duration = 60)]
        public JsonResult GetSectionsWithCodes(string departmentCode)
        {
            var sectionRepository = new SectionRepository(ConnectionString, CurrentLanguage);
            // Runs the same department query as GetSections, but the items are labelled by code.
            var sections = sectionRepository.GetSections(departmentCode, DropDownTextKinds.Codes);
            return Json(sections, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public JsonResult GetSectionsWithCodeByDepartments(List<string> departmentCodes)
        {
            var sectionRepository = new SectionRepository(ConnectionString, CurrentLanguage);
            // The department codes arrive in the POST body, and the reply does not allow GET.
            var sections = sectionRepository.GetSectionsWithCodeByDepartments(departmentCodes);
            return Json(sections);
        }
        public JsonResult GetSectionsByDepartment(string departmentCode)
        {
            var sectionRepository = new SectionRepository(ConnectionString, CurrentLanguage);
            // Runs the same query as GetSectionsWithCodes but without output caching, so changes
            // show at once.
            var sections = sectionRepository.GetSections(departmentCode, DropDownTextKinds.Codes);
            return Json(sections, JsonRequestBehavior.AllowGet);
        }
        public JsonResult GetSectionsByLocation(byte locationCode)
        {
            var sectionRepository = new SectionRepository(ConnectionString, CurrentLanguage);
            // Uses the location overload of GetSections instead of the department one.
            var sections = sectionRepository.GetSections(locationCode, null);
            return Json(sections, JsonRequestBehavior.AllowGet);

        }
        public JsonResult GetUserSectionsByLocation(byte locationCode)
        {
            var sectionRepository = new SectionRepository(ConnectionString, CurrentLanguage);
            // Sections are narrowed to those in the user's section rights within the given
            // location.
            var sections = sectionRepository.GetUserSectionsByLocation(CurrentUser.UserSections,locationCode);
            return Json(sections, JsonRequestBehavior.AllowGet);

        }
        public JsonResult GetUserSectionsByLocationForApi(byte locationCode)
        {
            var sectionRepository = new SectionRepository(ConnectionString, CurrentLanguage);
            // Applies the same narrowing as GetUserSectionsByLocation but returns the
            // ApiSectionModel shape.
            List<ApiSectionModel> sections = sectionRepository.GetUserSectionsByLocationForApi(CurrentUser.UserSections, locationCode);
            return Json(sections, JsonRequestBehavior.AllowGet);

        }
        public JsonResult GetUserSections(string departmentCode)
        {
            SectionRepository sectionRepository = new SectionRepository(ConnectionString, CurrentLanguage);
            // Combines the user's section rights with the department and labels the items by code.
            List<SectionModel> sections = sectionRepository.GetUserSections(CurrentUser.UserSections, departmentCode, DropDownTextKinds.Codes);
            return Json(sections, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// get sections within certain department using filter
        /// </summary>
        /// <param name="departmentCode"></param>
        /// <param name="filter">
        ///     optional filter key search using like on this columns (sectionCode, sectionName, sectionNameOtherLang, divisionCode, divisionName, divisionNameOtherLang)
        /// </param>
        /// <returns></returns>
        public JsonResult GetSectionsByDepartmentFilter(string departmentCode, string filter)
        {
            var sectionRepository = new SectionRepository(ConnectionString, CurrentLanguage);
            // Besides the department and filter, the search is bounded by the user's own location
            // and section rights.
            var sections = sectionRepository.GetSectionsByDepartmentFilter(CurrentUser.LocationCode, CurrentUser.UserSections, departmentCode, filter);
            return Json(sections, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// get section filtered
        /// </summary>
        /// <param name="filter">
        ///     optional filter key search using like on this columns (sectionCode, sectionName, sectionNameOtherLang, divisionCode, divisionName, divisionNameOtherLang)
        /// </param>
        /// <returns></returns>
        public JsonResult GetFilterSection(string filter, string divisionCode = "", string departmentCode = "")
        {
            var sectionRepository = new SectionRepository(ConnectionString, CurrentLanguage);
            // Division and department default to empty strings. The search uses the user's
            // location but not their section rights.
            var sections = sectionRepository.GetSectionsByFilter(CurrentUser.LocationCode, filter, divisionCode, departmentCode);
            return Json(sections, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetSectionEmpManger(string sectionCode)
        {
            var sectionRepository = new SectionRepository(ConnectionString, CurrentLanguage);
            // The current language goes to this method as well as to the repository constructor.
            var sections = sectionRepository.GetManagerEmpSection(sectionCode, CurrentLanguage);
            return Json(sections, JsonRequestBehavior.AllowGet);
        }
        public JsonResult GetCostCenterBySectionCode(string sectionCode)
        {
            var sectionRepository = new SectionRepository(ConnectionString, CurrentLanguage);
            var sections = sectionRepository.GetCostCenterBySectionCode(sectionCode);
            return Json(sections, JsonRequestBehavior.AllowGet);
        }
        public JsonResult GetAllSectionsGroup()
        {
            var sectionRepository = new SectionRepository(ConnectionString, CurrentLanguage);
            // Returns the section groups, whose codes can feed GetSectionsByDepartmentsAndGroups.
            var sectionGroups = sectionRepository.GetSectionsGroupList();
            return Json(sectionGroups, JsonRequestBehavior.AllowGet);
        }
        [HttpPost]
        public JsonResult GetSectionsByDepartmentsAndGroups(List<string> departmentCodes, List<int?> groupCodes)
        {
            var sectionRepository = new SectionRepository(ConnectionString, CurrentLanguage);
            // Both lists arrive in the POST body, and the group codes are nullable ints.
            var sectionGroups = sectionRepository.GetSectionsByDepartmentsAndGroups(departmentCodes, groupCodes);
            return Json(sectionGroups);
        }
        #endregion
    }
}
