using System.Collections.Generic;
using System.Linq;
using Models.Common;

namespace BLL.Common
{
    /// <summary>The administrative communications' share of the user's unread notifications.</summary>
    public partial class NotificationRepository
    {
        private static readonly int[] AdminCommActionTypes =
        {
            (int)NotificationTypes.AdUsersReferTransCopyForCcAndInfo, (int)NotificationTypes.AdUsersReferTransEnquiry,
            (int)NotificationTypes.AdUsersReferTransForBasicApproval, (int)NotificationTypes.Required, (int)NotificationTypes.ToCeo,
            (int)NotificationTypes.ToRelevant, (int)NotificationTypes.TransactionEnquiry, (int)NotificationTypes.Receive_Transaction_Items
        };

        /// <summary>The user's unread notifications of the transactions' actions (referrals, enquiries, receipts), by type.</summary>
        public List<NotificationModel> GetACActionNotifications(int userCode)
        {
            return GetActiveNotifications(userCode).Where(p => AdminCommActionTypes.Contains(p.NotificationTypeCode)).ToList();
        }
    }
}
