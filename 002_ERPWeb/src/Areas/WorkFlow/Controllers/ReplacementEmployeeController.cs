/*
 * Lets an authorised user choose sections and assign replacement employees for them. The grid read
 * and the section lookup query a ReplacementEmployeeRepository for one employee. The save action
 * receives the edited rows as a list and writes them through the same repository, then reads its
 * OperationResult to decide success. Index and the save both check permission 3327.
 */
using BLL.WorkFlow;
using ERPWeb.Controllers;
using Models.WorkFlow;
using System;
using System.Web.Mvc;
using BLL.Base;
using Models.Base;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using System.Collections.Generic;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class ReplacementEmployeeController : BaseController
    {
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization(3327))
            {
                return View(UnAuthorized);
            }
            return View();
        }

        public ActionResult SectionEmployee_Read([DataSourceRequest] DataSourceRequest request, int? employeeId, List<string> selectedSections)
        {
            // With no employee or no section selection, an empty list is returned and no query is
            // run.
            if (!employeeId.HasValue || selectedSections == null)
            {
                return Json(new List<ReplacementEmployeeModel>());
            }

            // A new repository is created per request with the current connection string and
            // language.
            ReplacementEmployeeRepository replacementEmployeeRepository = new ReplacementEmployeeRepository(ConnectionString, CurrentLanguage);

            var employeeSections = replacementEmployeeRepository
                .GetReplacementEmployeesBySections(employeeId, selectedSections);

            // Kendo's ToDataSourceResult applies the grid's paging, sorting and filtering to the
            // returned rows.
            return Json(employeeSections.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// JsonFilter is set up to bind the replacementEmployeeList parameter as a list of
        /// ReplacementEmployeeModel.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        [JsonFilter(Param = "replacementEmployeeList", JsonDataType = typeof(List<ReplacementEmployeeModel>))]
        public ActionResult SaveReplacementEmployeeSections(List<ReplacementEmployeeModel> replacementEmployeeList)
        {
            // An unauthorised caller gets the same bare failure as an error, with no message.
            if (!CheckAuthorization(3327))
            {
                return Json(new { success = false });
            }
            try
            {
                ReplacementEmployeeRepository replacementEmployeeRepository = new ReplacementEmployeeRepository(ConnectionString, CurrentLanguage);
                replacementEmployeeRepository.SaveReplacementEmployee(replacementEmployeeList);
                // Success is reported only when OperationResult, read after
                // SaveReplacementEmployee, is above zero; zero or a negative value gives success
                // false.
                var operationResult = replacementEmployeeRepository.OperationResult > 0;

                return Json(new { success = operationResult });
            }
            catch (Exception e)
            {
                // The exception is logged and control falls through to the failure response.
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Exception, "Save User Replacement Employee Error", false);
            }
            return Json(new { success = false });
        }

        public JsonResult GetReplacementSections(int? employeeId)
        {
            ReplacementEmployeeRepository replacementEmployeeRepository = new ReplacementEmployeeRepository(ConnectionString, CurrentLanguage);

            // The section codes the repository returns for the employee are sent as JSON, allowed
            // over GET.
            var replacementSections = replacementEmployeeRepository.GetReplacementSectionCodes(employeeId);
            return Json(replacementSections, JsonRequestBehavior.AllowGet);
        }
    }
}
