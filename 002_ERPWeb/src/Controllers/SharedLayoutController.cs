/*
 * Returns JSON feeds for the shared layout's notifications and alerts: active transactions,
 * general and action notifications, enquiry and workflow items, circulars and decisions, and
 * expired delegations. Data comes from repositories and CommonHelper, except the circulars feed,
 * which goes through the injected IApiWorkFlowService. Two actions change state: SetIsSendMail
 * sets the user's mail flag, and CloseAlertNotifDelegation records in session that the
 * delegation-expiry alert was seen.
 */
using BLL.AdminComm;
using BLL.Common;
using Microsoft.Web.Administration;
using Models.AdminComm;
using Models.Base;
using Models.Common;
using System;
using System.Linq;
using System.Web.Mvc;
using ERPWeb.Helper;
using System.Collections.Generic;
using BLL.Base;
using ERPWeb.Areas.WorkFlow;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using SST.Integration.Dto;
using System.Threading.Tasks;

namespace ERPWeb.Controllers
{
    public class SharedLayoutController : BaseController
    {
        #region Notifications
        private readonly IApiWorkFlowService _apiWorkFlowService;
        /// <summary>
        /// The workflow API service arrives through the constructor and is kept for
        /// GetCircularsDecisionNotifications.
        /// </summary>
        public SharedLayoutController(
           IApiWorkFlowService apiWorkFlowService
            )
        {
            _apiWorkFlowService = apiWorkFlowService;
        }

        // GET: Notifications
        public ActionResult GetACNotifications()
        {
            // A user with no authority list gets an empty transaction list rather than a null
            // reference.
            if (CurrentUser.UserAuthorities == null)
                return Json(new ActiveTransactionsModel()
                {
                    ActiveTransactions = new List<TransactionModel>()
                }, JsonRequestBehavior.AllowGet);
            return Json(
                CommonHelper.GetActiveInOutTransactions(CurrentUser.UserAuthorities.Select(p => p.AuthorityCode).ToList()),
                JsonRequestBehavior.AllowGet
                );
        }
        public ActionResult GetGeneralNotifications()
        {
            NotificationRepository notificationRepository = new NotificationRepository(ConnectionString, CurrentLanguage);
            List<NotificationModel> notifications = notificationRepository.GetActiveNotifications(CurrentUser.UserCode);

            // totalcount sums NotificationsCount across entries, so entries with 3 and 4 give 7,
            // and an empty list gives 0.
            return Json(new { notifications, totalcount = notifications.Sum(p => p.NotificationsCount) }, JsonRequestBehavior.AllowGet);
        }

        public ActionResult GetACActionNotifications()
        {
            NotificationRepository notificationRepository = new NotificationRepository(ConnectionString, CurrentLanguage);
            List<NotificationModel> notifications = notificationRepository.GetACActionNotifications(CurrentUser.UserCode);

            return Json(new { notifications, totalcount = notifications.Sum(p => p.NotificationsCount) }, JsonRequestBehavior.AllowGet);
        }

        public ActionResult SetIsSendMail(bool isSendMailSwitch)
        {
            // The flag is set on CommonHelper.CurrentUser and read back, so the response echoes
            // the stored value.
            CommonHelper.CurrentUser.IsSendMail = isSendMailSwitch;
            return Json(CommonHelper.CurrentUser.IsSendMail, JsonRequestBehavior.AllowGet);
        }

        public ActionResult GetEnquiryTransactionNotifications()
        {
            return Json(CommonHelper.GetEnquiryTransactionNotifications(), JsonRequestBehavior.AllowGet);
        }

        public ActionResult GetWorkFlowNotifications()
        {
            return Json(CommonHelper.GetWorkFlowNotifications(), JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetCircularsDecisionNotifications()
        {
            // Users without an employee code skip the API call and get an empty model.
            if (CurrentUser.EmployeeCode != null)
            {
                // Any exception from the service is swallowed, and the action falls through to the
                // empty model below.
                try
                {
                    WebApiResponse<CircularsDecisionNotificationModel> result = await _apiWorkFlowService.GetCircularsDecisionNotifications();

                    return Json(result.Response, JsonRequestBehavior.AllowGet);
                }
                catch
                {
                }
            }
            return Json(new CircularsDecisionNotificationModel(), JsonRequestBehavior.AllowGet);
        }

        public ActionResult GetWorkFlowNotificationByType(int requestTypeId)
        {
            // The int is cast straight to RequestType; a value not defined in the enum still casts
            // and is passed on.
            return Json(CommonHelper.GetWorkFlowNotificationByType((RequestType)requestTypeId), JsonRequestBehavior.AllowGet);
        }

        public ActionResult CloseAlertNotifDelegation()
        {
            // A new AlertNotification with only AlertExpireDelegateSeen set replaces whatever the
            // session held under that key, so its other fields reset to their defaults.
            AlertNotification an = new AlertNotification();
            an.AlertExpireDelegateSeen = true;
            Session["AlertNotification"] = an;
            return Json(true, JsonRequestBehavior.AllowGet);
        }

        //Expire Delegataion Methodes
        public ActionResult ExpireDelegation_Read([DataSourceRequest] DataSourceRequest request)
        {
            // The expiry setting is read from the AccNotificationAuthorityAuthorizationExpiry
            // config parameter and converted to an int before it is handed to the repository.
            int AccNotifications = Convert.ToInt32(CommonHelper.GetConfigParameter("AccNotificationAuthorityAuthorizationExpiry").ConfigValue);
            //Get Expired Delegations from repository 
            AuthorityDelegationRepository _AuthorityDelegationRepository = new AuthorityDelegationRepository(ConnectionString, CurrentLanguage);
            List<AuthorityDelegationModel> result = _AuthorityDelegationRepository.GetAuthorityDelegation(AccNotifications);

            // The repository returns the full list, and ToDataSourceResult applies the grid
            // request in memory.
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        #endregion





    }
}
