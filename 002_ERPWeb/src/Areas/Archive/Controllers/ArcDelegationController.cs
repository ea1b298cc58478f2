/*
 * Serves the archive delegation screens: a Kendo grid read, add/edit forms, save and delete, and a
 * delegator check, all passed to IArcDelegationService. Every write action checks a privilege
 * first, calls the service, then reads the service's OperationResult to choose the JSON success
 * flag and message. When data auditing is enabled, a successful save or delete snapshots the
 * record before the change and hands the old and new versions to a background thread that writes
 * the audit log, so the response does not wait on logging.
 */
using System;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using BLL.Archive.Services;
using BLL.Base;
using Models.Archive.Resources;
using Models.Archive;
using Models.Base;
using ERPWeb.Helper;
using System.Web;
using System.Collections.Generic;
using Models.Base.Resources;
using System.Threading;
using ERPWeb.Controllers;

namespace ERPWeb.Areas.Archive.Controllers
{
	public class ArcDelegationController : BaseController
	{
		#region CTOR
		/// <summary>
		/// Injected service whose OperationResult property is read right after each Save or Remove
		/// call, so the call and the check must stay next to each other.
		/// </summary>
		private readonly IArcDelegationService _delegationService;
		public ArcDelegationController(IArcDelegationService delegationService)
		{
			_delegationService = delegationService;
		}
		#endregion CTOR

		[Audit]
		public ActionResult Index()
		{
			var privilege = ArchivePrivileges.DelegationView;
			if (!CheckAuthorization((int)privilege))
			{
				return View(UnAuthorized);
			}
			return View();
		}

		/// <summary>
		/// Grid endpoint: copies Kendo paging and sorting onto the search object, then converts the
		/// paged result back for the grid; AllowGet lets the JSON be returned to GET requests.
		/// </summary>
		public ActionResult ArcDelegation_Read([DataSourceRequest] DataSourceRequest request, ArcDelegationSearch search)
		{
			search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
			var result = _delegationService.GetArcDelegation(CurrentLanguage, search);
			return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
		}
		/// <summary>
		/// A present id means edit (edit privilege, loads the record and stamps the modifier); an
		/// absent id means add (add privilege, new model owned and created by the current user).
		/// Dates are the client's local time derived from UTC.
		/// </summary>
		public ActionResult Save(int? id)
		{
			var privilege = id.HasValue ? ArchivePrivileges.DelegationEdit : ArchivePrivileges.DelegationAdd;
			if (!CheckAuthorization((int)privilege))
			{
				return View(UnAuthorized);
			}
			var now = GetClientDateTime(DateTime.UtcNow);
			var model = new Arc_DelegationModel();
			if (id != null)
			{
				model = _delegationService.GetById(id.GetValueOrDefault(), CurrentLanguage);
				model.ModificationDate = now;
				model.ModifiedBy = CurrentUser.UserCode;
			}
			else
			{
				model.UserCode = CurrentUser.UserCode;
				model.CreationDate = now;
				model.CreatedBy = CurrentUser.UserCode;

			}

			// Ajax callers get only the partial view, while direct navigation gets the full page.
			if (Request.IsAjaxRequest())
				return PartialView(model);
			return View(model);

		}
		[HttpPost]
		public ActionResult Save(Arc_DelegationModel model)
		{
			// The privilege follows the posted DelegationId, so a post with an id needs edit
			// rights and one without needs add rights.
			var privilege = model.DelegationId.HasValue ? ArchivePrivileges.DelegationEdit : ArchivePrivileges.DelegationAdd;
			if (!CheckAuthorization((int)privilege))
			{
				return View(UnAuthorized);
			}
			if (!ModelState.IsValid)
				return Json(new { success = false, message = GetModelError() });
			try
			{
				bool success = false;
				string message;

				//Collect data for logging
				Arc_DelegationModel oldEntity = null;
				// The pre-save copy is loaded before Save so the audit log has the old values; it
				// stays null for inserts, which later marks the log entry as an insert.
				if (model.DelegationId != null)
					oldEntity = _delegationService.GetById(model.DelegationId.GetValueOrDefault(), CurrentLanguage);


				_delegationService.Save(model);

				// OperationResult encodes the outcome: positive means saved, -1 means a delegation
				// for this user already exists, and any other value (0 or another negative) is a
				// generic failure.
				if (_delegationService.OperationResult > 0)
				{
					success = true;
					message = ValidationMessageRes.SaveSuccess;
				}
				else if (_delegationService.OperationResult == -1)
				{
					message = ArcDelegationRes.ArcDelegationForThisUserAlreadyExist;
				}
				else
				{
					message = ValidationMessageRes.SaveFailed;
				}

				if (success && AppSettings.AuditingDataEnabled)
				{
					// Logging runs only on success and only when auditing is enabled, so failed
					// saves leave no audit entry.
					LogDataSave(model.DelegationId.GetValueOrDefault(), oldEntity);
				}
				return Json(new { success, message });
			}
			catch (Exception ex)
			{
				// The exception is logged and swallowed, and control falls through to the generic
				// error JSON below.
				LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.General, "Save Arc Delegation Error");
			}
			return Json(new { success = false, message = ValidationMessageRes.GeneralError });
		}

		/// <summary>
		/// Reloads the saved record as the new entity on the request thread, then builds and writes
		/// the audit entry on a background thread.
		/// </summary>
		private void LogDataSave(int delegationId, Arc_DelegationModel oldEntity)
		{

			//Collect data for logging
			var currentRequest = HttpContext.Request;
			// Request, user code and connection strings are read before the thread starts, so the
			// thread works only with values captured from this request.
			var currentUserCode = CurrentUser.UserCode;
			var connectionString = ConnectionString;
			var loggingConnectionString = LoggingConnectionString;

			var newEntity = _delegationService.GetById(delegationId, CurrentLanguage);

			var loggingThread = new Thread(t =>
			{
				LoggingModel authorizationSettingLog = new LoggingModel
				{
					OldEntity = oldEntity,
					NewEntity = newEntity,
					Remarks = oldEntity == null ? "Inserting Arc_Delegation" : "Updating Arc_Delegation",
					RemarksAr = oldEntity == null ? "إضافة صلاحيات الارشفة" : "تعديل صلاحيات الارشفة",
					AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update
				};
				LogAsync(currentRequest, currentUserCode, SystemMenus.Arc_Delegation,
					new List<LoggingModel> { authorizationSettingLog },
					connectionString, loggingConnectionString);
			});
			// A background thread does not keep the process alive, so a shutdown before it
			// finishes drops that log entry.
			loggingThread.IsBackground = true;
			loggingThread.Start();
		}

		[HttpPost]
		public ActionResult Delete(int id)
		{
			if (!CheckAuthorization((int)ArchivePrivileges.DelegationDelete)) return View(UnAuthorized);
			try
			{
				bool success = false;
				string message;

				//Collect data for audit
				Arc_DelegationModel oldEntity = null;
				// The old record is fetched before Remove, and only when auditing is on, because
				// the delete log needs its values from before removal.
				if (AppSettings.AuditingDataEnabled)
					oldEntity = _delegationService.GetById(id, CurrentLanguage);

				_delegationService.Remove(id);

				// Unlike Save, Delete treats every non-positive OperationResult the same way.
				if (_delegationService.OperationResult > 0)
				{
					success = true;
					message = ValidationMessageRes.DeleteSuccess;
				}
				else
				{
					message = ValidationMessageRes.DeleteFailed;
				}

				if (success && AppSettings.AuditingDataEnabled)
					LogDataDelete(oldEntity);

				return Json(new { success, message });
			}
			catch (Exception ex)
			{
				LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.General, "Delete Delegation Error");
			}
			return Json(new { success = false, message = ValidationMessageRes.GeneralError });
		}

		/// <summary>
		/// The delete audit entry carries only the old entity; no new entity is set.
		/// </summary>
		private void LogDataDelete(Arc_DelegationModel oldEntity)
		{
			//Collect data for logging
			var currentRequest = HttpContext.Request;
			var currentUserCode = CurrentUser.UserCode;
			var connectionString = ConnectionString;
			var loggingConnectionString = LoggingConnectionString;

			var loggingThread = new Thread(t =>
			{
				const string remarks = "Removing Arc Delegation";
				const string remarksAr = "حذف صلاحيات الارشفة";
				var logs = new List<LoggingModel>
				{
					new LoggingModel
					{
						OldEntity = oldEntity,
						Remarks = remarks,
						RemarksAr = remarksAr,
						AuditType = AuditTypes.Delete
					}
				};
				LogAsync(currentRequest, currentUserCode, SystemMenus.Arc_Delegation, logs, connectionString, loggingConnectionString);
			});
			loggingThread.IsBackground = true;
			loggingThread.Start();

		}

		/// <summary>
		/// Returns JSON { IsDelegator } from the service check for the two user codes; unlike the
		/// other actions, it performs no privilege check.
		/// </summary>
		public ActionResult checkIsDelegator(int userCode, int delegatorUserCode)

		{
			var isDelegator = _delegationService.checkIsDelegator(userCode, delegatorUserCode);
			return Json(new { IsDelegator = isDelegator }, JsonRequestBehavior.AllowGet);
		}

	}
}
