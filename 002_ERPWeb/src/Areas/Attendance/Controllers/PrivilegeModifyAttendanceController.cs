/*
 * Manages, for each user, the periods before and after today's date within which that user may
 * modify attendance. The read action lists the users visible to the current user and overlays the
 * stored modify-attendance settings from AttandanceRepository. Save writes the grid's rows back.
 * Both go through GetVisibleUsers, which limits the user list to the current user's locations,
 * sections and employees, so Save can reject any row outside that set.
 */
using BLL.Base;
using BLL.Common;
using BLL.WorkFlow;
using ERPWeb.Controllers;
using ERPWeb.Models;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.WorkFlow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace ERPWeb.Areas.Attendance.Controllers
{
    using Models = global::Models;
    public class PrivilegeModifyAttendanceController : BaseController
    {
               
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
		public ActionResult PrivilegeModifyAttendance_Read([DataSourceRequest] DataSourceRequest request, SecurityUserSearch securityUserSearch)
		{
			AttandanceRepository privilegeModifyAttendanceRepo = new AttandanceRepository(ConnectionString, CurrentLanguage);
			var securityUserList = GetVisibleUsers(securityUserSearch);
			
			// The stored settings are fetched in one call for all visible user codes. This expects
			// every visible user to carry a SecurityUserCode.
			List<int> securityUserCodeList = securityUserList.Select(p => p.SecurityUserCode.Value).ToList();
			List<UserModifyAttendanceModel> userModifyAttendanceList = privilegeModifyAttendanceRepo.GetUserModifyAttendance(securityUserCodeList);

			// Builds one row per visible user. A stored setting supplies both periods and marks
			// the row selected; otherwise both periods are 0 and IsSelected is false. For users 5
			// and 7 with a stored row only for 7, user 5 shows 0 and 0, unselected, and user 7
			// shows its saved periods, selected.
			var resultData = securityUserList.Select(x => new UserModifyAttendanceModel()
			{
				SecurityUserCode = x.SecurityUserCode.GetValueOrDefault(),
				PeriodAllowedModifiedBeforeTodayDate = userModifyAttendanceList.Any(p => p.SecurityUserCode == x.SecurityUserCode) ? userModifyAttendanceList.FirstOrDefault(p => p.SecurityUserCode == x.SecurityUserCode).PeriodAllowedModifiedBeforeTodayDate : 0,
				PeriodAllowedModifiedAfterTodayDate = userModifyAttendanceList.Any(p => p.SecurityUserCode == x.SecurityUserCode) ? userModifyAttendanceList.FirstOrDefault(p => p.SecurityUserCode == x.SecurityUserCode).PeriodAllowedModifiedAfterTodayDate : 0,
				IsSelected = userModifyAttendanceList.Any(p => p.SecurityUserCode == x.SecurityUserCode),
				UserName = x.UserName,
				Name = x.Name,
				SecurityGroupName = x.SecurityGroupName,
				EmployeeName = x.EmployeeName,
				EmployeeCode = x.EmployeeCode.GetValueOrDefault()
			}).ToList();
			return Json(resultData.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
		}

		/// <summary>
		/// Fills the search with the current user's scope before querying. The caller's
		/// SrchUserCode is overwritten with the current user, and sections and employees come from
		/// CurrentUser. The location list holds either the single chosen SrchLocationCode or, when
		/// none is chosen, every location assigned to the current user.
		/// </summary>
		private List<SecurityUserModel> GetVisibleUsers(SecurityUserSearch securityUserSearch)
		{
			SecurityUserRepository securityUserRepo = new SecurityUserRepository(ConnectionString, CurrentLanguage);
			securityUserSearch.SrchUserCode = CurrentUser.UserCode;
			securityUserSearch.SrchLocationCodeList = new List<int>();
			if (!securityUserSearch.SrchLocationCode.HasValue)
			{
				foreach (UserLocationModel model in CurrentUser.UserLocations)
					securityUserSearch.SrchLocationCodeList.Add(model.LocationCode);
			}
			else
				securityUserSearch.SrchLocationCodeList.Add(securityUserSearch.SrchLocationCode.Value);

			securityUserSearch.SrchUserSections = CurrentUser.UserSections;
			securityUserSearch.SrchUserEmployees = CurrentUser.UserEmployees.Cast<int?>().ToList();
			return securityUserRepo.GetAllByLocationList(securityUserSearch);
		}

		#region Save

		[HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Save(List<UserModifyAttendanceModel> userModifyAttendanceList)
        {
            try
            {
                AttandanceRepository attendanceRepository = new AttandanceRepository(ConnectionString, CurrentLanguage);

                // Only users the current user may see (by locations, sections and employees) may be saved.
                var visibleUserList = GetVisibleUsers(new SecurityUserSearch());
                // A single row for a user outside the visible set rejects the whole batch before
                // anything is written.
                if (userModifyAttendanceList.Any(u => !visibleUserList.Any(p => p.SecurityUserCode == u.SecurityUserCode)))
                    return Json(new { success = false, responseText = Models.Base.Resources.ValidationMessageRes.SaveFailed });

                foreach (UserModifyAttendanceModel item in userModifyAttendanceList)
                {
                    item.CreatedBy = CurrentUser.UserCode;
                    // Every saved row is stamped with the current user and client time, replacing
                    // whatever the request sent.
                    item.CreationDate = GetClientDateTime(DateTime.UtcNow);
                    attendanceRepository.SaveUserModifyAttendance(item);
                }

                // Success is decided by the repository's OperationResult after the loop, not by
                // each row.
                return Json(new
                {
                    success = attendanceRepository.OperationResult > 0 ? true : false,
                    responseText = attendanceRepository.OperationResult > 0 ? Models.Base.Resources.ValidationMessageRes.SaveSuccess : Models.Base.Resources.ValidationMessageRes.SaveFailed
                });
            }
            catch (Exception ex)
            {
                // Exceptions, including the one a null list raises in Any, are logged and answered
                // with SaveFailed rather than GeneralError.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Close Attendance Error");
            }

            return Json(new { success = false, responseText = Models.Base.Resources.ValidationMessageRes.SaveFailed });
        }

        #endregion
    }
}
