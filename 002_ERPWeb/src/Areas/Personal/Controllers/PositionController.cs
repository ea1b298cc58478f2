/*
 * Returns position lookups as JSON for dropdowns and forms. The lookups cover positions by
 * section, department, group or employee, all positions shown by name or by name with code, and
 * position groups. One action also runs a budget check for a position and a salary. Each action
 * creates a PositionRepository with the connection string and current language and returns its
 * result directly, mostly with GET allowed so client widgets can load them.
 */
using BLL.Common;
using BLL.Personal;
using Models.Base;
using Models.Common;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using ERPWeb.Controllers;
using Models.Personal;

namespace ERPWeb.Areas.Personal.Controllers
{
    public class PositionController : BaseController
    {
        public JsonResult GetPositions(string sectionCode)
        {
            PositionRepository repository = new PositionRepository(ConnectionString, CurrentLanguage);
            List<PositionModel> sections = repository.GetPositionsBySection(sectionCode);

            return Json(sections, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// OutputCache keeps the response for 60 seconds, so positions added or renamed within that
        /// window can be missing until the cache expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetAllPositions()
        {
            PositionRepository repository = new PositionRepository(ConnectionString, CurrentLanguage);
            // DropDownTextKinds sets the display text: Name here, NameWithCode in
            // GetAllPositionsWithCodes below.
            List<PositionModel> sections = repository.GetAllPositions(DropDownTextKinds.Name);

            return Json(sections, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetAllPositionsWithCodes()
        {
            PositionRepository repository = new PositionRepository(ConnectionString, CurrentLanguage);
            List<PositionModel> sections = repository.GetAllPositions(DropDownTextKinds.NameWithCode);

            return Json(sections, JsonRequestBehavior.AllowGet);
        }

        public ActionResult CheckIsOverloadBudget(string positionCode, double totalSalary)
        {
            PositionRepository repository = new PositionRepository(ConnectionString, CurrentLanguage);

            int avaliableNum;
            // The repository returns the overload flag and fills the available count through the
            // out parameter; both are returned together as Key and Num.
            bool result = repository.CheckIsOverloadBudget(positionCode, totalSalary, out avaliableNum);


            return Json(new { Key = result, Num = avaliableNum });
        }

        public JsonResult GetPositionsByEmpCode(int employeeCode)
        {
            PositionRepository repository = new PositionRepository(ConnectionString, CurrentLanguage);
            PositionModel data = repository.GetPositionsByEmpCode(employeeCode);

            // Only the name in the current language is returned, not the model: Arabic_Name when
            // the language is Arabic and Name otherwise.
            string positionName = (CurrentLanguage == Languages.Arabic ? data.Arabic_Name : data.Name);
            return Json(positionName, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetAllPositionsBySectionCode(string sectionCode)
        {
            PositionRepository repository = new PositionRepository(ConnectionString, CurrentLanguage);
            List<PositionModel> positions = repository.GetAllPositionsBySectionCode(sectionCode);

            return Json(positions, JsonRequestBehavior.AllowGet);
        }


        public JsonResult GetAllPositionsBydepartmentCode(string departmentCode)
        {
            List<PositionModel> model = new List<PositionModel>();
            PositionRepository repository = new PositionRepository(ConnectionString, CurrentLanguage);
            SectionRepository repositorySec = new SectionRepository(ConnectionString, CurrentLanguage);
            // A department is resolved in two steps, first to its section codes and then to the
            // positions in all of them; the empty list created above is replaced by the result.
            List<string> sections = repositorySec.GetSectionCodes(departmentCode);
            model = repository.GetAllPositionsBySectionsCode(sections);

            return Json(model, JsonRequestBehavior.AllowGet);
        }


        [HttpPost]
        public JsonResult GetAllPositionsByGroupsCode(List<int?> positionGroupCodes)
        {
            PositionRepository repository = new PositionRepository(ConnectionString, CurrentLanguage);
            // Group codes arrive as a posted list of nullable ints and are passed to the
            // repository unchanged.
            List<PositionModel> model = repository.GetAllPositionsByGroupCode(positionGroupCodes);

            return Json(model, JsonRequestBehavior.AllowGet);
        }


        public JsonResult GetAllPositionsGroup()
        {
            PositionRepository repository = new PositionRepository(ConnectionString, CurrentLanguage);
            List<PositionsGroupModel> model = repository.GetPositionsGroupList();

            return Json(model, JsonRequestBehavior.AllowGet);
        }
    }
}
