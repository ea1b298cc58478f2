/*
 * Lists employees whose attendance is closed for chosen sections and a year and month, and reopens
 * attendance for the selected ones. Unlike an injected service, it builds repositories on each
 * request from the controller's connection string and current language. Save rewrites each
 * closed-attendance record without the detail rows of the chosen employees, so those employees are
 * no longer part of the close.
 */
using BLL.WorkFlow;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Models.Base.Resources;
using Models.WorkFlow;
using BLL.Base;
using ERPWeb.Controllers;
using BLL.Personal;
using Models.Personal;
using Models.Base;
using ERPWeb.Helper;

namespace ERPWeb.Areas.Attendance.Controllers
{
    public class ReOpenAttendanceController : BaseController
    {
        #region Index
        [Audit, SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public ActionResult ReOpenAttendance_Read([DataSourceRequest] DataSourceRequest request, List<string> sectionCodes, int year, int month)
        {
            // With no sections it replies with an empty list and never queries the repositories.
            if (sectionCodes is null) return Json(new List<EmployeeModel>(), JsonRequestBehavior.AllowGet);
            AttandanceRepository _attandanceRepository = new AttandanceRepository(ConnectionString, CurrentLanguage);
            List<int> employeeCodes = new List<int>();
            // Collects the codes of employees with closed attendance in the given sections and
            // period. Their employee records are then loaded by those codes for the grid.
            employeeCodes.AddRange(_attandanceRepository.GetEmployeeClosedAttandance(sectionCodes, year, month));
            var employeerepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var catData = employeerepository.GetByIdz(employeeCodes);
            return Json(catData.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        #endregion Index

        #region Save
        [HttpPost, SSTAuthorizationActionFilterBefore]
        public ActionResult Save(List<string> sectionCodes, int year, int month, List<int> employeeList)
        {
            try
            {
                var _attandanceRepository = new AttandanceRepository(ConnectionString, CurrentLanguage);
                var response = _attandanceRepository.GetClosedAttandance(sectionCodes, year, month);
                // Each closed record is stamped with the client's local time and the current user.
                // For example, a record with detail rows for employees 101, 102 and 103 and an
                // employeeList of [102] is saved with rows 101 and 103 only.
                foreach (var item in response)
                {
                    item.ModificationDate = GetClientDateTime(DateTime.UtcNow);
                    item.ModifiedBy = CurrentUser.UserCode;
                    List<CloseAttendanceDetailModel> _CloseAttendanceDetail = new List<CloseAttendanceDetailModel>();
                    _CloseAttendanceDetail = item.CloseAttendanceDetail.Where(x => !employeeList.Contains(x.EmployeeCode)).ToList();
                    item.CloseAttendanceDetail = _CloseAttendanceDetail;
                    _attandanceRepository.ReOpenAttendance(item);
                }
                // Success is read from the repository's OperationResult after the loop, with a
                // value above zero counted as saved.
                return Json(new { success = _attandanceRepository.OperationResult > 0, content = _attandanceRepository.OperationResult > 0 ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed });
            }
            catch (System.Exception exp)
            {
                // Any exception is logged and answered with save-failed. This includes a null
                // employeeList once a record has detail rows to filter.
                LogInterface.WriteLog(exp.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Close Attendance Error", false);
                return Json(new { success = false, content = ValidationMessageRes.SaveFailed });
            }
        }
        #endregion Save
    }
}
