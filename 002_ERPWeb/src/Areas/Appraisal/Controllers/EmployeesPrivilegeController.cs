/*
 * Controls which sections and employees a chosen employee holds privileges over at a location. The
 * section read lists every section of the location and marks those already granted and whether
 * they grant all employees. The employee read then lists the employees of the selected sections
 * that do not grant all employees, marking those already granted. SaveUserSections requires every
 * section either to grant all employees or to have at least one employee picked. It then passes
 * both lists and the location to the service in one call.
 */
using BLL.Base;
using BLL.Common;
using BLL.Personal;
using BLL.Appraisal;
using ERPWeb.Controllers;
using Models.Appraisal;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.Recruitment;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using BLL.Recruitment;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using static ERPWeb.Helper.CommonHelper;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    public class EmployeesPrivilegeController : BaseController
    {
        #region Fields
        private readonly IEmployeePrivilegeAppService _employeePrivilegeAppService;

        #endregion

        #region Constructor
        public EmployeesPrivilegeController(IEmployeePrivilegeAppService employeePrivilegeAppService)
        {
            _employeePrivilegeAppService = employeePrivilegeAppService;
        }
        #endregion

        #region Index

        [Audit]
        public ActionResult Index()
        {
            if (!ERPWeb.Helper.CommonHelper.CheckAuthorization((int)AppraisalPrivileges.EmployeesPrivilege))
                return View(UnAuthorized);

            // Passes the user's own location to the view as its starting location.
            ViewBag.LocationCode = CurrentUser.LocationCode;

            return View();
        }
        #endregion

        #region Read
        public ActionResult SupervisorPrivilegeSection_Read([DataSourceRequest] DataSourceRequest request, int? employeeCode, byte locationCode)
        {
            // The section repository is built per request from the connection string and language.
            // It fetches every section of the given location, passing null as the second filter.
            SectionRepository sectionRepository = new SectionRepository(ConnectionString, CurrentLanguage);
            var userSections = sectionRepository.GetSections(locationCode, null);
            var supervisorPrivilegeSectionLst = _employeePrivilegeAppService.GetAllByLocation(employeeCode.GetValueOrDefault(), locationCode);

            List<SupervisorPrivilegeSectionModel> supervisorPrivilegeSectionList = new List<SupervisorPrivilegeSectionModel>();

            // With no employee chosen the grid gets an empty result, even though both lookups
            // above have already run.
            if (employeeCode == null)
                return Json(supervisorPrivilegeSectionList.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);

            // IsSelected is true if any grant row matches the section code. AllEmployee is true if
            // any matching row has the flag. Rows {S1, false} and {S1, true} give S1 as selected
            // and all employees.
            foreach (var section in userSections)
            {
                supervisorPrivilegeSectionList.Add(new SupervisorPrivilegeSectionModel()
                {
                    SectionCode = section.SectionCode,
                    SectionName = CurrentLanguage == Languages.Arabic ? section.Arabic_Name : section.Name,
                    IsSelected = supervisorPrivilegeSectionLst.Any(p => p.SectionCode == section.SectionCode),
                    AllEmployee = supervisorPrivilegeSectionLst.Where(p => p.SectionCode == section.SectionCode).Any(p => p.AllEmployee)
                });
            }

            return Json(supervisorPrivilegeSectionList.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public ActionResult SupervisorPrivilegeEmployee_Read([DataSourceRequest] DataSourceRequest request, int? employeeCode, List<SupervisorPrivilegeSectionModel> selectedSections)
        {
            // Sections that grant all employees are dropped, since they need no individual picks.
            // Selecting S1 (all employees) and S2 queries employees of S2 only.
            List<string> sectionCodeList = (selectedSections != null && selectedSections.Any()) 
                                                        ? selectedSections.Where(p => !p.AllEmployee).Select(p => p.SectionCode).ToList() 
                                                        : new List<string>();

            // A null selection returns a plain empty list, not a DataSourceResult.
            if (selectedSections == null)
                return Json(new List<SupervisorPrivilegeEmployeeModel>(), JsonRequestBehavior.AllowGet);

            // The location comes from the current user here, while the section read takes it as a
            // parameter.
            byte locationCode = (byte)CurrentUser.LocationCode;
            EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<EmployeeModel> employeesList = employeeRepository.GetEmployeesBySectionList(locationCode, sectionCodeList,CurrentCountry);

            // Existing employee grants for the chosen employee; a null code becomes 0. Each listed
            // employee is marked selected when its code appears here.
            var supervisorPrivilegeEmployeeLst = _employeePrivilegeAppService.GetAllEmployee(employeeCode.GetValueOrDefault());
   
            List<SupervisorPrivilegeEmployeeModel> supervisorPrivilegeEmployeeList = new List<SupervisorPrivilegeEmployeeModel>();

            foreach (var employee in employeesList)
            {
                supervisorPrivilegeEmployeeList.Add(new SupervisorPrivilegeEmployeeModel()
                {
                    EmployeeCode = employee.EmployeeCode,
                    EmployeeName = CurrentLanguage == Languages.Arabic ? employee.Arabic_Name : employee.Name,
                    IsSelected = supervisorPrivilegeEmployeeLst.Any(p => p.EmployeeCode == employee.EmployeeCode),
                    SectionCode = employee.SectionCode,
                });
            }

            return Json(supervisorPrivilegeEmployeeList.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region Supervisor Privilege Sections Save
        /// <summary>
        /// JsonFilter binds both lists from the posted JSON, which default model binding would not
        /// map.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        [JsonFilter(Param = "supervisorPrivilegeSectionsList", JsonDataType = typeof(List<SupervisorPrivilegeSectionModel>))]
        [JsonFilter(Param = "supervisorPrivilegeEmployeesList", JsonDataType = typeof(List<SupervisorPrivilegeEmployeeModel>))]
        public ActionResult SaveUserSections(List<SupervisorPrivilegeSectionModel> supervisorPrivilegeSectionsList,
                                              List<SupervisorPrivilegeEmployeeModel> supervisorPrivilegeEmployeesList, byte locationCode)
        {
            // An unauthorized call gets a JSON error rather than a view, so the Ajax caller still
            // receives a readable answer.
            if (!ERPWeb.Helper.CommonHelper.CheckAuthorization((int)AppraisalPrivileges.EmployeesPrivilege))
                return Json(new
                {
                    success = false,
                    message = ValidationMessageRes.GeneralError,
                });

            try
            {
                // The first section with AllEmployee false and no posted employee in that section
                // stops the save. The message is built from the section's name. A section S2
                // without the flag and without employees rejects the whole request before anything
                // is written.
                foreach (var section in supervisorPrivilegeSectionsList)
                {
                    var anyEmployee = supervisorPrivilegeEmployeesList.Any(p => p.SectionCode == section.SectionCode);

                    if (section.AllEmployee == false && anyEmployee == false)
                    {
                        string messageSection = string.Format(global::Models.Appraisal.Resources.EmployeePrivilegeRes.EmployeesRequiredForEverySection, section.SectionName);
                        return Json(new
                        {
                            success = false,
                            message = messageSection,
                        });
                    }
                }

                // Sections, location and employees are handed over in one call. A positive return
                // counts as success.
                int returnValue = _employeePrivilegeAppService.SupervisorPrivilegeSections(supervisorPrivilegeSectionsList, locationCode, supervisorPrivilegeEmployeesList);

                bool success = returnValue > 0 ? true : false;
                string message = success ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed;

                return Json(new
                {
                    success = success,
                    message = message,
                });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save EmployeePrivilege Error", false);
            }
            return Json(new
            {
                success = false,
                message = ValidationMessageRes.GeneralError,
            });
        }
        #endregion
    }
}
