/*
 * Serves the news screens: an index page, a grid data source, create and edit forms, and JSON save
 * and delete endpoints, each gated by a privilege check before any repository work. Every action
 * builds its own NewsRepository from the current connection string and language. Success is read
 * from the repository's OperationResult after Add, Edit or Delete. When data auditing is on, the
 * record is fetched before the change and handed, with the state after it, to a background thread
 * that writes the audit entry, so the response does not wait for logging.
 */
#region Using

using BLL.Base;
using BLL.Common;
using BLL.Logging;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using SSTArchitectureBase.Classes;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using System.Web.Mvc;

#endregion Using

namespace ERPWeb.Controllers
{
	public class NewsController : BaseController
	{
		// GET: /News/
		#region Actions

		[Audit]
		public ActionResult Index()
		{
			if (!CommonHelper.CheckAuthorization((int)CommonPrivileges.Start))
			{
				return View(UnAuthorized);
			}

			return View();
		}

		/// <summary>
		/// Returns every news row and lets Kendo apply the grid's paging, sorting and filtering in
		/// memory through ToDataSourceResult.
		/// </summary>
		public ActionResult News_Read([DataSourceRequest] DataSourceRequest request)
		{
			var repository = new NewsRepository(ConnectionString, CurrentLanguage);
			return Json(repository.GetAll().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
		}

		public ActionResult Save(int? id)
		{
			// A null id means a new record and needs the Insert privilege; any value means editing
			// and needs Edit.
			CommonPrivileges authType = id == null ? CommonPrivileges.Insert : CommonPrivileges.Edit;

			if (!CommonHelper.CheckAuthorization((int)authType))
			{
				return View(UnAuthorized);
			}

			NewsModel model;
			// Gregorian and Hijri stamps both come from this one client-adjusted time, so they
			// always agree.
			DateTime currentDate = GetClientDateTime(DateTime.UtcNow);
			NewsRepository repository = new NewsRepository(ConnectionString, CurrentLanguage);
			if (id != null)
			{
				model = repository.GetById((int)id);
				model.ModificationDate = currentDate;
				model.ModificationDateHijri = currentDate.ConvertDateToHijri();
				model.ModifiedBy = CurrentUser.UserCode;
				model.ModifiedBy = CurrentUser.UserCode;
				model.ModificationDate = currentDate;
				model.ModificationDateHijri = currentDate.ConvertDateToHijri();
			}
			else
			{
				model = new NewsModel();
				model.CreationDate = currentDate;
				model.CreationDateHijri = currentDate.ConvertDateToHijri();
				model.CreatedBy = CurrentUser.UserCode;
			}

			// AJAX callers get the form as a partial view without the layout; direct navigation
			// gets the full page.
			if (Request.IsAjaxRequest())
			{
				return PartialView(model);
			}
			else
			{
				return View(model);
			}
		}

		[HttpPost]
		public ActionResult Save(NewsModel model)
		{
			if (!CommonHelper.CheckAuthorization((int)CommonPrivileges.Save))
			{
				return View(UnAuthorized);
			}

			if (!ModelState.IsValid)
			{
				return Json(new { isExecuted = false, message = GetModelError() });
			}

			// Whether NewsCode is present decides update versus insert, so an edit form must post
			// the code back.
			bool isUpdate = model.NewsCode != null ? true : false;
			NewsModel oldModel = null;
			var repository = new NewsRepository(ConnectionString, CurrentLanguage);
			// The old row is read before Edit runs, because afterwards the database holds only the
			// new values.
			if (isUpdate && AppSettings.AuditingDataEnabled)
			{
				oldModel = repository.GetById((int)model.NewsCode);
			}

			try
			{
				if (model.NewsCode != null)
				{
					repository.Edit(model);
				}
				else
				{
					// Add returns the new key, which LogDataSave needs to reload the saved row.
					model.NewsCode = repository.Add(model);
				}
				// Any positive count is success; zero means nothing was written, for example
				// editing a code that no longer exists.
				var isExecuted = repository.OperationResult > 0 ? true : false;
				var message = isExecuted ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed;

				if (isExecuted && AppSettings.AuditingDataEnabled)
				{
					LogDataSave((int)model.NewsCode, oldModel);
				}

				return Json(new { isExecuted = isExecuted, message = message });
			}
			catch (Exception ex)
			{
				// Exceptions are only logged, and control falls through to the GeneralError reply
				// below.
				LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save News  Type Error");
			}

			return Json(new { isExecuted = false, message = ValidationMessageRes.GeneralError });
		}

		[HttpPost]
		public ActionResult Delete(int id)
		{
			if (!CommonHelper.CheckAuthorization((int)CommonPrivileges.Delete))
			{
				return View(UnAuthorized);
			}

			try
			{
				var repository = new NewsRepository(ConnectionString, CurrentLanguage);

				NewsModel oldModel = null;
				if (AppSettings.AuditingDataEnabled)
				{
					// This snapshot is the only copy of the row left for the audit entry once it
					// is deleted.
					oldModel = repository.GetById(id);
				}

				repository.Delete(id);
				var isExecuted = repository.OperationResult > 0 ? true : false;
				var message = isExecuted ? ValidationMessageRes.DeleteSuccess : ValidationMessageRes.DeleteFailed;

				if (isExecuted && AppSettings.AuditingDataEnabled)
				{
					LogDataDelete(oldModel);
				}

				return Json(new { isExecuted = isExecuted, message = message });
			}
			catch (Exception ex)
			{
				LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete News Error");
			}

			return Json(new { isExecuted = false, message = ValidationMessageRes.GeneralError });
		}

		private void LogDataSave(int newsCode, NewsModel oldEntity)
		{
			// Request, user and connection strings are captured on the request thread, since the
			// worker may run after the request ends and can no longer read them from the
			// controller.
			var request = HttpContext.Request;
			var userCode = CurrentUser.UserCode;
			var connectionString = ConnectionString;
			var loggingConnectionString = LoggingConnectionString;

			var repository = new NewsRepository(connectionString, CurrentLanguage);
			// The saved row is reread synchronously, so the log records what the database actually
			// stored.
			var newEntity = repository.GetById(newsCode);

			var thread = new Thread(t =>
			{
				// A null old entity marks an insert; otherwise the entry is an update carrying
				// both states.
				var loggingModel = new LoggingModel { OldEntity = oldEntity, NewEntity = newEntity, Remarks = oldEntity == null ? "Inserting News  " : "Updating News", RemarksAr = oldEntity == null ? " اضافة الاخبار " : "تعديل الخبر", AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update };
				LogAsync(request, userCode, SystemMenus.News, new List<LoggingModel> { loggingModel }, connectionString, loggingConnectionString);
			});

			// A background thread does not keep the process alive, so a pending log write can be
			// lost on shutdown.
			thread.IsBackground = true;
			thread.Start();
		}

		private void LogDataDelete(NewsModel oldEntity)
		{
			var request = HttpContext.Request;
			var userCode = CurrentUser.UserCode;
			var connectionString = ConnectionString;
			var loggingConnectionString = LoggingConnectionString;

			var thread = new Thread(t =>
			{
				var remarks = "Removing News";
				var remarksAr = "حذف الخبر";

				var logList = new List<LoggingModel>();
				// A delete entry carries only the old entity and no new one.
				logList.Add(new LoggingModel { OldEntity = oldEntity, Remarks = remarks, RemarksAr = remarksAr, AuditType = AuditTypes.Delete });

				LogAsync(request, userCode, SystemMenus.News, logList, connectionString, loggingConnectionString);
			});

			thread.IsBackground = true;
			thread.Start();
		}

		#endregion Actions
	}
}
