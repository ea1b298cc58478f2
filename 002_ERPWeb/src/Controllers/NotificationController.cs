/*
 * Drives the notification list and its read state for the current user. Index checks the list
 * privilege and, when a type is given, marks all notifications of that type as opened before
 * rendering. Notification_Read then pages the user's notifications and rewrites their links.
 * MarkAsRead and MarkAllAsRead change read state using the client's local time and answer with a
 * JSON success flag. ReceivingTransactionAuthorityImage acts only for receive-transaction
 * notifications.
 */
using BLL.Base;
using BLL.Common;
using BLL.AdminComm;
using Kendo.Mvc.UI;
using Models.Attendance;
using Models.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Models.WorkFlow;
using Models.Base;
using Models.Dashboard;

namespace ERPWeb.Controllers
{
    public class NotificationController : BaseController
    {
        #region Notifications

        // GET: Notifications
        [Audit]
        public ActionResult Index(int? notificationType, bool? srchIsAction)
        {
            if (!CheckAuthorization((int)CommonPrivileges.View_Notification_List))
            {
                return View(UnAuthorized);
            }
            if (notificationType != null)
            {
                //Mark as read
                NotificationRepository notificationRepository = new NotificationRepository(ConnectionString, CurrentLanguage);
                notificationRepository.MarkAllAsOpened(notificationType.Value, CurrentUser.UserCode);
            }

            // The view gets an empty string when no type is given, and false when srchIsAction is
            // missing.
            ViewBag.NotificationType = notificationType != null ? notificationType.Value.ToString() : string.Empty;
            ViewBag.SrchIsAction = srchIsAction != null ? srchIsAction.Value: false;

            return View();
        }

        public ActionResult Notification_Read([DataSourceRequest] DataSourceRequest request, NotificationSearch search)
        {
            // UserCode is overwritten from the session, so the search always uses the current
            // user's code rather than any value the client sent.
            search.UserCode = CurrentUser.UserCode;
            int page = request.Page;
            int pageSize = request.PageSize;
            // Kendo pages are 1-based, so page 3 with pageSize 20 gives a start of 40, the offset
            // passed to GetAll.
            int start = (page - 1) * pageSize;
            if (search.NotificationStatus != null)
            {
                // Status 1 means read and any other value means unread; when the status is null,
                // IsReaded keeps whatever the client bound.
                search.IsReaded = search.NotificationStatus == 1;
            }
            int totalRecordCount = 0;
            NotificationRepository _Repository = new NotificationRepository(ConnectionString, CurrentLanguage);
            List<NotificationModel> list = _Repository.GetAll(search, start, pageSize, out totalRecordCount);
            // Each link loses every "/ERPWeb" substring and gains the encrypted notification code
            // as a query parameter. The code is joined with & if the URL already has a query and
            // with ? otherwise, so "/ERPWeb/Orders/View?id=5" becomes
            // "/Orders/View?id=5&SrchNotificationCode=" plus the encrypted code.
            foreach(var s in list.Where(x => !string.IsNullOrEmpty(x.NotificationUrl)))
            {
                if (s.NotificationUrl.Contains("?"))
                {
                    s.NotificationUrl = s.NotificationUrl.Replace("/ERPWeb", "") + "&SrchNotificationCode=" + BLL.Base.EncryptionManager.EncryptUrl(s.NotificationCode.ToString());
                }
                else
                {
                    s.NotificationUrl = s.NotificationUrl.Replace("/ERPWeb", "") + "?SrchNotificationCode=" + BLL.Base.EncryptionManager.EncryptUrl(s.NotificationCode.ToString());
                }
            }
            var result = new DataSourceResult()
            {
                Data = list,
                Total = totalRecordCount
            };

            return Json(result, JsonRequestBehavior.AllowGet);
        }
     
        public ActionResult MarkAsRead(int id)
        {
            if (!CheckAuthorization((int)CommonPrivileges.Mark_Notification_AsRead))
            {
                return View(UnAuthorized);
            }
            try
            {
                // The current UTC time is passed through GetClientDateTime and stored as the read
                // time.
                var clientDate = GetClientDateTime(DateTime.UtcNow);

                NotificationRepository _Repository = new NotificationRepository(ConnectionString, CurrentLanguage);
                _Repository.MarkAsRead(id, CurrentUser.UserCode, clientDate);
                // Success is true only when the repository reports an OperationResult above zero;
                // exceptions are logged and fall through to success false.
                return Json(new { success = _Repository.OperationResult > 0 });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Mark Notification as Read Error");
            }
            return Json(new { success = false });
        }

        public ActionResult MarkAllAsRead(int notificationTypeCode)
        {
            if (!CheckAuthorization((int)CommonPrivileges.Mark_Notification_AsRead))
            {
                return View(UnAuthorized);
            }
            try
            {
                var clientDate = GetClientDateTime(DateTime.UtcNow);

                NotificationRepository _Repository = new NotificationRepository(ConnectionString, CurrentLanguage);
                _Repository.MarkAsReadByType(notificationTypeCode, CurrentUser.UserCode, clientDate);
                // Success follows the same OperationResult-above-zero rule as MarkAsRead.
                return Json(new { success = _Repository.OperationResult > 0 });

            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Mark All Notification Type as Read Error");
            }
            return Json(new { success = false });
        }

        /// <summary>
        /// Returns nothing to the client; any failure is only written to the log.
        /// </summary>
        public void ReceivingTransactionAuthorityImage(int NotificationCode)
        {
            NotificationRepository _NotificationRepository = new NotificationRepository(ConnectionString, CurrentLanguage);
            try
            {
                var notification = _NotificationRepository.GetNotificationByCode(NotificationCode);
                // Only notifications of type Receive_Transaction_Items trigger the update; all
                // other types are ignored.
                if (notification.NotificationTypeCode == (int)NotificationTypes.Receive_Transaction_Items)
                {
                    var clientDate = GetClientDateTime(DateTime.UtcNow);
                    TransactionAuthorityRepository transactionAuthorityRepository = new TransactionAuthorityRepository(ConnectionString, CurrentLanguage);
                    // A null EntityCode is passed as 0, and every authority code of the current
                    // user goes with the call.
                    transactionAuthorityRepository.ReceivingTransactionAuthorityImage(notification.EntityCode.GetValueOrDefault(), clientDate, CurrentUser.UserCode, CurrentUser.UserAuthorityLst.Select(x => x.AuthorityCode).ToList());
                }
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Mark All Receiving TransactionAuthority Image Type as Read Error");
            }
        }
        #endregion
    }
}
