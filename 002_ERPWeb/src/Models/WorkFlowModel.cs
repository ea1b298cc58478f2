/*
 * Holds workflow notification counts per request type, with a total computed from the list rather
 * than stored.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace ERPWeb.Models
{
    public class WorkFlowNotificationModel
    {
        public WorkFlowNotificationModel()
        {
            // The list starts empty, so TotalCount reads 0 on a new instance.
            WorkFlowRequestTypesList = new List<WorkFlowRequestTypeNotificationModel>();
        }

        public List<WorkFlowRequestTypeNotificationModel> WorkFlowRequestTypesList { get; set; }
        /// <summary>
        /// Sums RequestTypeCount over the list items, so counts 2 and 3 give 5. The object's own
        /// RequestTypeCount is not included, and a null list gives 0.
        /// </summary>
        public int TotalCount { get { return (WorkFlowRequestTypesList == null) ? 0 : WorkFlowRequestTypesList.Sum(p => p.RequestTypeCount); } }

        public int RequestTypeId { get; set; }
        public int RequestTypeCount { get; set; }
    }

    public class WorkFlowRequestTypeNotificationModel
    {
        public int RequestTypeId { get; set; }
        public string RequestTypeName { get; set; }
        public int RequestTypeCount { get; set; }

        public string NotifSignCountAction { get; set; }
        public string NotifSignCountController { get; set; }
        public string NotifSignCountArea { get; set; }
    }
}
