/*
 * Serves the workflow screen that manages per-user track notifications: it renders the page, feeds
 * its grid, and saves edited rows in a batch. Viewing and reading need permission 3226, and saving
 * needs 3227. When data auditing is on, Save snapshots the existing rows before writing and, only
 * after a successful write, hands both lists to LogData. LogData builds the audit entries on a
 * background thread so the JSON response does not wait for them.
 */
namespace ERPWeb.Areas.WorkFlow.Controllers;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web.Mvc;
using BLL.Base;
using BLL.Common;
using BLL.WorkFlow;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using global::Models.Base;
using global::Models.Common;
using global::Models.WorkFlow;
using global::Models.Base.Resources;

public class UsersTrackNotificationController : BaseController
{
    [Audit]
    public ActionResult Index()
    {
        // An unauthorized caller gets the UnAuthorized view here, and the grid read and Save also
        // answer with a view rather than JSON.
        if (!this.CheckAuthorization(3226))
        {
            return this.View(this.UnAuthorized);
        }

        var securityGroupRepository = new SecurityGroupRepository(this.ConnectionString, this.CurrentLanguage);
        // Security groups are loaded for the current user's code into ViewBag so the page can
        // offer them as a choice.
        this.ViewBag.Groups = securityGroupRepository.GetAll(this.CurrentUser.UserCode);
        return this.View();
    }

    public ActionResult UsersTrackNotification_Read([DataSourceRequest] DataSourceRequest request, int? userId, int? requestTypeId)
    {
        if (!this.CheckAuthorization(3226))
        {
            return this.View(this.UnAuthorized);
        }

        var repo = new UserTrackNotificationRepository(this.ConnectionString, this.CurrentLanguage);
        var data = repo.GetUsersTrackNotification(userId, requestTypeId);

        // ToDataSourceResult applies the grid request's paging, sorting and filtering to the
        // repository result, and AllowGet is needed because the grid reads with GET.
        return this.Json(data.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
    }

    [HttpPost]
    [JsonFilter(Param = "lstUsersTrackNotification", JsonDataType = typeof(List<UserTrackNotificationModel>))]
    public ActionResult Save(List<UserTrackNotificationModel> lstUsersTrackNotification)
    {
        if (!this.CheckAuthorization(3227))
        {
            return this.View(this.UnAuthorized);
        }

        bool succeeded;
        string message;
        try
        {
            var userTrackNotificationRepository = new UserTrackNotificationRepository(this.ConnectionString, this.CurrentLanguage);
            var existingRecords = new List<UserTrackNotificationModel>();
            // The snapshot must be read before SaveUserTrackNotification runs, or the old values
            // would already be overwritten. Rows without an id are new, so they have nothing to
            // snapshot.
            if (this.AppSettings.AuditingDataEnabled)
            {
                var lstIds = lstUsersTrackNotification.Where(p => p.UserTrackNotificationId.HasValue).Select(p => p.UserTrackNotificationId).ToList();
                if (lstIds.Any())
                {
                    existingRecords.AddRange(userTrackNotificationRepository.GetUsersTrackNotification(lstIds));
                }
            }
            userTrackNotificationRepository.SaveUserTrackNotification(lstUsersTrackNotification);
            // Only a positive OperationResult counts as success, so zero or a negative value
            // reports SaveFailed.
            if (userTrackNotificationRepository.OperationResult > 0)
            {
                // Success
                succeeded = true;
                message = ValidationMessageRes.SaveSuccess;
            }
            else
            {
                // Failure
                succeeded = false;
                message = ValidationMessageRes.SaveFailed;
            }

            // Auditing runs only after a successful save, so a failed save never creates audit
            // entries.
            if (succeeded && this.AppSettings.AuditingDataEnabled)
            {
                this.LogData(lstUsersTrackNotification, existingRecords);
            }
        }
        catch (Exception ex)
        {
            // Any exception is logged and turned into a GeneralError JSON reply with Success false
            // instead of being rethrown.
            succeeded = false;
            message = ValidationMessageRes.GeneralError;
            LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save User Track Notification Error", false);
        }

        return this.Json(new { Success = succeeded, Message = message });
    }

    private void LogData(List<UserTrackNotificationModel> lstUsersTrackNotification, List<UserTrackNotificationModel> lstOriginalRecords)
    {
        // These values are read into locals on the request thread, and the background thread uses
        // the locals.
        var request = this.HttpContext.Request;
        var userCode = this.CurrentUser.UserCode;
        var connectionString = this.ConnectionString;
        var loggingConnectionString = this.LoggingConnectionString;
        Thread thread = new Thread((t) =>
        {
            List<LoggingModel> lstAuditData = new List<LoggingModel>();
            foreach (var userTrackNotificationModel in lstUsersTrackNotification)
            {
                var loggingModel = new LoggingModel();
                // A matching snapshot marks the row as an update, and no match marks it as an add.
                // SingleOrDefault throws if two snapshot rows share the same id.
                loggingModel.OldEntity = lstOriginalRecords.SingleOrDefault(p => p.UserTrackNotificationId == userTrackNotificationModel.UserTrackNotificationId);
                loggingModel.Remarks = loggingModel.OldEntity == null ? "Inserting new record" : "Updating existing record";
                loggingModel.RemarksAr = loggingModel.OldEntity ==null ? "إضافة سجل جديد" : "تعديل سجل موجود";
                loggingModel.AuditType = loggingModel.OldEntity == null ? AuditTypes.Add : AuditTypes.Update;
                var repo = new UserTrackNotificationRepository(connectionString, this.CurrentLanguage);
                // The new entity is read back from the database after the save rather than taken
                // from the posted model.
                loggingModel.NewEntity = repo.GetById(userTrackNotificationModel.UserTrackNotificationId.GetValueOrDefault());
                lstAuditData.Add(loggingModel);
            }

            LogAsync(request, userCode, SystemMenus.WorkflowSetUsersTrackNotification, lstAuditData, connectionString, loggingConnectionString);
        });

        // As a background thread it does not keep the process alive, and Save returns without
        // waiting for it.
        thread.IsBackground = true;
        thread.Start();
    }
}
