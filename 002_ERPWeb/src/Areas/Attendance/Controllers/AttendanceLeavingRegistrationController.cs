/*
 * Lets the signed-in employee record an attendance entry for the current day and list their own
 * check-in/out records. Each action first checks a permission code, then builds an
 * AttendanceLeavingRegistrationRepositry from the connection string and current language. The read
 * action filters by the current user's code and optional dates. The GET Save builds a prefilled
 * form model. The POST Save stamps the model with the user and client-local time, saves it, and
 * turns the repository's OperationResult into a JSON success or error message.
 */
using Kendo.Mvc.UI;
using BLL.Personal;
using ERPWeb.Controllers;
using System;
using System.Web.Mvc;
using BLL.Base;
using Models.Base.Resources;
using Models.Attendance;
using Kendo.Mvc.Extensions;
using Models.WorkFlow.Resources;

namespace ERPWeb.Areas.Attendance.Controllers
{
	public class AttendanceLeavingRegistrationController : BaseController
	{
		#region AttendanceLeavingRegistration

		[Audit]
		public ActionResult Index()
		{
			// The page and its grid read action check the same permission code; without it the
			// UnAuthorized view is returned instead.
			if (!CheckAuthorization(13099))
			{
				return View(UnAuthorized);
			}
			return View();
		}

		/// <summary>
		/// Request
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		public ActionResult AttendanceLeavingRegistration_Read([DataSourceRequest] DataSourceRequest request, DateTime? SrcFromDate, DateTime? SrcToDate)
		{
			if (!CheckAuthorization(13099))
				return View(UnAuthorized);

			var _repositryLeavingRegistration = new AttendanceLeavingRegistrationRepositry(ConnectionString, CurrentLanguage);

			// Only the current user's rows are requested, whatever the client sends; null dates
			// are passed on as they are, and ToDataSourceResult applies the grid request's paging,
			// sorting and filtering.
			return Json(_repositryLeavingRegistration.GettimeCheckInOutPureDataByEmployeeCode(CurrentUser.UserCode, SrcFromDate, SrcToDate).ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
		}



		/// <summary>
		/// Save 
		/// </summary>
		public ActionResult Save()
		{
			// Opening the form needs a different permission code (13100) than viewing the list
			// (13099).
			if (!CheckAuthorization(13100))
				return View(UnAuthorized);
			var today = GetClientDateTime(DateTime.UtcNow);
			TimeCheckInOutPureDataModel timeCheckInOutPureDataModel;
			var _repository = new AttendanceLeavingRegistrationRepositry(ConnectionString, CurrentLanguage);
			timeCheckInOutPureDataModel = new TimeCheckInOutPureDataModel();
			// The form is prefilled with the current user, and the POST action sets these same
			// fields again.
			timeCheckInOutPureDataModel.EmployeeCode = CurrentUser.UserCode;
			timeCheckInOutPureDataModel.AddBy = CurrentUser.UserCode.ToString();

			// AJAX callers get only the partial markup; a direct request gets the full view.
			if (Request.IsAjaxRequest())
				return PartialView(timeCheckInOutPureDataModel);
			else
				return View(timeCheckInOutPureDataModel);
		}

		/// <summary>
		/// Save 
		/// </summary>
		[HttpPost]
		public ActionResult Save(TimeCheckInOutPureDataModel model)
		{
			if (!CheckAuthorization(13100))
				return View(UnAuthorized);
			// Validation failure returns Success false with the model errors before any repository
			// is created.
			if (!ModelState.IsValid)
				return Json(new
				{
					Success = false,
					ErrorMessage = GetModelError()
				}, JsonRequestBehavior.AllowGet);
			try
			{
				using (var _repository = new AttendanceLeavingRegistrationRepositry(ConnectionString, CurrentLanguage))
				{
					// Employee, author and all three date fields are overwritten on the server, so
					// values posted for them are ignored; the time is the client's local time
					// derived from UTC.
					DateTime today = GetClientDateTime(DateTime.UtcNow);
					model.EmployeeCode = CurrentUser.UserCode;
					model.AddBy = CurrentUser.UserCode.ToString();
					model.MDT = today;
					model.MyDate = today;
					model.AddDate = today;
					_repository.AttendanceLeavingRegistrationToday(model);
					// Zero or more means saved; -1 means a registration already exists, so the
					// user sees the "not more than once" message; any other negative value is a
					// plain save failure.
					if (_repository.OperationResult >= 0)
					{
						return Json(new
						{
							Success = true,
							ErrorMessage = ValidationMessageRes.SaveSuccess
						}, JsonRequestBehavior.AllowGet);
					}
					else if (_repository.OperationResult == -1)
					{
						return Json(new
						{
							Success = false,
							ErrorMessage = AttendanceRes.NotPossibleRegisterMoreThanOnceMsg
						}, JsonRequestBehavior.AllowGet);
					}
					else
					{
						return Json(new
						{
							Success = false,
							ErrorMessage = ValidationMessageRes.SaveFailed
						}, JsonRequestBehavior.AllowGet);
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception is logged and falls through to the general-error JSON below.
				LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Attendance Leaving Registration Error");
			}
			return Json(new
			{
				Success = false,
				ErrorMessage = ValidationMessageRes.GeneralError
			}, JsonRequestBehavior.AllowGet);
		}
		#endregion

	}
}
