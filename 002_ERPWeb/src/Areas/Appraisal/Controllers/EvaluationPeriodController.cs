/*
 * Manages the evaluation periods of appraisal evaluation types through MVC actions. These actions
 * feed a Kendo grid, show the add or edit form, validate and save a period, delete one, and return
 * JSON lookup lists. All data goes through the injected IEvaluationTypeAppService. Grid, form,
 * save and delete actions first check a privilege and return the unauthorized view if it fails.
 * When data auditing is enabled, save and delete read the stored period around the change and pass
 * the before and after copies to a background thread that writes the audit log.
 */
namespace ERPWeb.Areas.Appraisal.Controllers
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using System.Web;
	using System.Web.Mvc;
	using BLL.Appraisal;
	using BLL.Base;
	using BLL.Common;
	using ERPWeb.Controllers;
	using ERPWeb.Helper;
	using Kendo.Mvc.UI;
	using global::Models.Appraisal;
	using global::Models.Appraisal.Resources;
	using global::Models.Base;
	using global::Models.Base.Resources;
	using global::Models.Common;
	using global::Models.SSTWebClients;
	using SSTArchitectureBase.Paging;

	public class EvaluationPeriodController : BaseController
	{
		private readonly IEvaluationTypeAppService _evaluationTypeAppService;

		public EvaluationPeriodController(IEvaluationTypeAppService evaluationTypeAppService)
		{
			_evaluationTypeAppService = evaluationTypeAppService;
		}

		[Audit]
		public ActionResult Index()
		{
			if (!CheckAuthorization((int)AppraisalPrivileges.EvaluationPeriodView))
				return View(UnAuthorized);

			return View();
		}

		public ActionResult EvaluationPeriod_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search, int? evaluationTypeCode, int? evaluationYear)
		{
			// Converts the Kendo request into the service's paging request, passing the optional
			// type and year filters through unchanged, then converts the paged result back into
			// the grid's format.
			PagingResult<EvaluationPeriodModel> result = _evaluationTypeAppService.GetEvaluationPeriod(search, evaluationTypeCode, CurrentLanguage, evaluationYear, ConvertDataSourceRequestToPagingRequest(request));
			return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
		}

		public ActionResult Save(int? id)
		{
			// A supplied id means an existing period is being edited, so the edit privilege is
			// required; without an id, the add privilege is checked instead.
			AppraisalPrivileges privilege = id.HasValue ? AppraisalPrivileges.EvaluationPeriodEdit : AppraisalPrivileges.EvaluationPeriodAdd;
			if (!CheckAuthorization((int)privilege))
				return View(UnAuthorized);

			// The user is read with the English repository regardless of the current language, and
			// only the security group code is used here.
			SecurityUserRepository userRepository = new SecurityUserRepository(ConnectionString, Languages.English);
			SecurityUserModel user = userRepository.GetById(CurrentUser.UserCode);
			ViewBag.IsSST = user.SecurityGroupCode == 1;
			// Both month lists start as empty strings, so the view always receives a value, even
			// in add mode.
			ViewBag.PeriodMonthYear = "";
			ViewBag.PeriodMonthNextYear = "";

			EvaluationPeriodModel model;
			if (id.HasValue)
			{
				model = _evaluationTypeAppService.GetEvaluationPeriodById(id.Value);
				// A null date falls back to DateTime's default, whose year is 1.
				int yearFrom = model.PeriodFromDate.GetValueOrDefault().Year;
				int yearTo = model.PeriodToDate.GetValueOrDefault().Year;
				// A missing calendar setting counts as "G". Any other value takes the year from
				// the first four characters of the Hijri date strings, and Convert.ToInt16 throws
				// if those characters are not digits.
				string calendarType = (CommonHelper.SelectedBranch.GetAppSettingByKey(ClientKeySetting.CalendarType) ?? "G").ToUpper();
				if (calendarType != "G")
				{
					yearFrom = Convert.ToInt16(model.PeriodFromDateHijri.Substring(0, 4));
					yearTo = Convert.ToInt16(model.PeriodToDateHijri.Substring(0, 4));
				}

				// Splits the stored months by year. For example, a period from month 10 of one
				// year to month 3 of the next gives 10, 11, 12 for the first year and 1, 2, 3 for
				// the second year.
				ViewBag.PeriodMonthYear = model.EvaluationPeriodMonths.Where(p => p.Year == yearFrom).Select(p => p.Month).ToList();
				if (yearFrom != yearTo)
				{
					ViewBag.PeriodMonthNextYear = model.EvaluationPeriodMonths.Where(p => p.Year == yearTo).Select(p => p.Month).ToList();
				}
			}
			else
			{
				model = new EvaluationPeriodModel();
			}

			// Ajax callers get the partial view, and direct navigation gets the full page.
			if (Request.IsAjaxRequest())
				return PartialView(model);

			return View(model);
		}

		[HttpPost]
		public ActionResult Save(EvaluationPeriodModel model)
		{
			if (!CheckAuthorization((int)AppraisalPrivileges.EvaluationPeriodSave))
				return View(UnAuthorized);

			if (!ModelState.IsValid)
				return Json(new { success = false, message = GetModelError() });

			try
			{
				// The old copy is read before saving so the audit log records the state from
				// before the change, and it is only read for edits while auditing is on.
				EvaluationPeriodModel oldEntity = null;
				if (model.EvaluationPeriodCode.HasValue && AppSettings.AuditingDataEnabled)
				{
					oldEntity = _evaluationTypeAppService.GetEvaluationPeriodById(model.EvaluationPeriodCode.Value);
				}

				int evaluationTypeCode = model.EvaluationTypeCode.GetValueOrDefault();
				EvaluationTypeModel evaluationType = _evaluationTypeAppService.GetById(evaluationTypeCode);

				// The end month and year come from the Hijri string when CommonHelper.IsHijri is
				// true, and from the Gregorian end date otherwise.
				int toMonth = CommonHelper.IsHijri ? CommonHelper.GetHijriMonth(model.PeriodToDateHijri) : model.PeriodToDate.GetValueOrDefault().Month;
				int toYear = CommonHelper.IsHijri ? Convert.ToInt16(model.PeriodToDateHijri.Substring(0, 4)) : model.PeriodToDate.GetValueOrDefault().Year;
				// Rejects the period when a selected month in the end year falls after the end
				// date's month. For example, an end month of 3 with selected months 1, 2, 4 gives
				// a maximum of 4, which is rejected. When no months fall in the end year,
				// DefaultIfEmpty yields 0 and the check passes.
				if (toMonth < model.EvaluationPeriodMonths.Where(p => p.Year == toYear).Select(p => p.Month).DefaultIfEmpty(0).Max())
				{
					return Json(new { success = false, message = EvaluationTypeRes.MsgEvaluationPeriodToDateMonthLessThanMaxSelectedMonths });
				}

				// Period count limits apply only when a new period is being added.
				if (!model.EvaluationPeriodCode.HasValue)
				{
					int periodsCount = _evaluationTypeAppService.EvaluationTypePeriodCount(evaluationTypeCode);
					if (evaluationType.IsRepeated)
					{
						// A type repeated every more than six months can hold only one period.
						if (evaluationType.RepeatedEachMonth > 6 && periodsCount == 1)
						{
							return Json(new { success = false, message = EvaluationTypeRes.MsgEvaluationTypeHavePeriodscount });
						}

						// 12 / RepeatedEachMonth is integer division, so rounding has no effect.
						// For example, 3 allows 4 periods and 5 allows 2. A null RepeatedEachMonth
						// makes .Value throw, and the catch below returns the general error.
						double allowedPeriods = Math.Round((double)(12 / evaluationType.RepeatedEachMonth).Value, 0);
						if (periodsCount >= allowedPeriods)
						{
							return Json(new { success = false, message = EvaluationTypeRes.MsgEvaluationTypeHavePeriodscount });
						}
					}
					else if (periodsCount >= 1)
					{
						// A type that does not repeat may have at most one period.
						return Json(new { success = false, message = EvaluationTypeRes.MsgEvaluationTypeHavePeriod });
					}
				}

				bool isEdit = model.EvaluationPeriodCode.HasValue;
				int result = _evaluationTypeAppService.SaveEvaluationPeriod(model);
				bool success;
				string message;
				// A positive result means success. Zero also counts as success, but only for an
				// edit. -1 and -2 map to the date-overlap and month-overlap messages, and any
				// other value is a failure.
				if (result > 0 || (result == 0 && isEdit))
				{
					success = true;
					message = ValidationMessageRes.SaveSuccess;
				}
				else if (result == -1)
				{
					success = false;
					message = EvaluationTypeRes.EvaluationPeriodDatesOverlapped;
				}
				else if (result == -2)
				{
					success = false;
					message = EvaluationTypeRes.EvaluationPeriodMonthsOverlapped;
				}
				else
				{
					success = false;
					message = ValidationMessageRes.SaveFailed;
				}

				if (success && AppSettings.AuditingDataEnabled)
				{
					// The period is re-read by the model's code, using 0 when the model holds no
					// code after saving.
					EvaluationPeriodModel newEntity = _evaluationTypeAppService.GetEvaluationPeriodById(model.EvaluationPeriodCode.GetValueOrDefault());
					LogDataSave(oldEntity, newEntity);
				}

				return Json(new { success = success, message = message });
			}
			catch (Exception ex)
			{
				// The exception is logged, and control falls through to the general error response
				// below.
				LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Evaluation Period Error", false);
			}

			return Json(new { success = false, message = ValidationMessageRes.GeneralError });
		}

		private void LogDataSave(EvaluationPeriodModel oldEntity, EvaluationPeriodModel newEntity)
		{
			// The request, user and connection strings are read here on the request thread, so the
			// background thread uses these captured values rather than controller state.
			HttpRequestBase request = HttpContext.Request;
			int userCode = CurrentUser.UserCode;
			string connectionString = ConnectionString;
			string loggingConnectionString = LoggingConnectionString;
			Thread thread = new Thread(t =>
			{
				List<LoggingModel> logs = new List<LoggingModel>();
				// A null old copy means the save was an insert, so only the new entity is logged.
				if (oldEntity == null)
				{
					logs.Add(new LoggingModel { NewEntity = newEntity, Remarks = "Inserting Evaluation Period", RemarksAr = "إضافة فترة التقييم", AuditType = AuditTypes.InsertEvaluationPeriod });
				}
				else
				{
					string remarks = "Updating Evaluation Period";
					string remarksAr = "تعديل فترة التقييم";
					logs.Add(new LoggingModel { NewEntity = newEntity, OldEntity = oldEntity, Remarks = remarks, RemarksAr = remarksAr, AuditType = AuditTypes.UpdateEvaluationPeriod });
				}
				LogAsync(request, userCode, SystemMenus.EvaluationPeriod, logs, connectionString, loggingConnectionString, null);
			});
			// Marked as a background thread, so it does not keep the process alive. Nothing from
			// it is returned to the caller.
			thread.IsBackground = true;
			thread.Start();
		}

		[HttpPost]
		public ActionResult Delete(int id)
		{
			if (!CheckAuthorization((int)AppraisalPrivileges.EvaluationPeriodDelete))
				return View(UnAuthorized);

			try
			{
				bool success = false;
				string message;
				EvaluationPeriodModel oldEntity = null;
				if (AppSettings.AuditingDataEnabled)
				{
					// The period is read before removal because it is gone afterwards.
					oldEntity = _evaluationTypeAppService.GetEvaluationPeriodById(id);
				}

				int result = _evaluationTypeAppService.RemoveEvaluationPeriod(id);
				// Only a positive result counts as a successful delete.
				if (result > 0)
				{
					success = true;
					message = ValidationMessageRes.DeleteSuccess;
				}
				else
				{
					message = ValidationMessageRes.DeleteFailed;
				}

				if (success && AppSettings.AuditingDataEnabled)
				{
					LogDataDelete(oldEntity);
				}

				return Json(new { success = success, message = message });
			}
			catch (Exception ex)
			{
				LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Evaluation Period Error", false);
			}

			return Json(new { success = false, message = ValidationMessageRes.GeneralError });
		}

		private void LogDataDelete(EvaluationPeriodModel oldEntity)
		{
			HttpRequestBase request = HttpContext.Request;
			int userCode = CurrentUser.UserCode;
			string connectionString = ConnectionString;
			string loggingConnectionString = LoggingConnectionString;
			Thread thread = new Thread(t =>
			{
				string remarks = "Removing Evaluation Period";
				string remarksAr = "حذف فترة التقييم";
				List<LoggingModel> logs = new List<LoggingModel>();
				logs.Add(new LoggingModel { OldEntity = oldEntity, Remarks = remarks, RemarksAr = remarksAr, AuditType = AuditTypes.DeleteEvaluationPeriod });
				LogAsync(request, userCode, SystemMenus.EvaluationPeriod, logs, connectionString, loggingConnectionString, null);
			});
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// Unlike the grid, form, save and delete actions, these lookup actions check no privilege
		/// and return plain JSON lists that allow GET.
		/// </summary>
		public JsonResult GetEvaluationPeriod(int evaluationTypeCode)
		{
			IList<EvaluationPeriodModel> periods = _evaluationTypeAppService.GetEvaluationPeriod(evaluationTypeCode, CurrentLanguage, null);
			return Json(periods, JsonRequestBehavior.AllowGet);
		}

		public JsonResult GetCurrentEvaluationPeriod(int evaluationTypeCode)
		{
			IList<EvaluationPeriodModel> periods = _evaluationTypeAppService.GetCurrentEvaluationPeriod(evaluationTypeCode, CurrentLanguage);
			return Json(periods, JsonRequestBehavior.AllowGet);
		}

		public JsonResult GetFinishedEvaluationPeriod(int evaluationTypeCode)
		{
			IList<EvaluationPeriodModel> periods = _evaluationTypeAppService.GetFinishedEvaluationPeriod(evaluationTypeCode, 3, CurrentLanguage);
			return Json(periods, JsonRequestBehavior.AllowGet);
		}

		public JsonResult GetOpenEvaluationPeriod(int evaluationTypeCode)
		{
			IList<EvaluationPeriodModel> periods = _evaluationTypeAppService.GetOpenEvaluationPeriod(evaluationTypeCode, CurrentLanguage);
			return Json(periods, JsonRequestBehavior.AllowGet);
		}
	}
}
