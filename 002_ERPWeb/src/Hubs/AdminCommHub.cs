/*
 * Pushes admin communication updates to browsers over SignalR. The static methods get the hub
 * context from GlobalHost, so server code outside a hub call can broadcast to every connected
 * client. Hello is called by a client and is echoed to all clients.
 */
using Microsoft.AspNet.SignalR;
using System.Linq;
using System.Web;
using System.Data.SqlClient;

namespace ERPWeb.Hubs
{
    public class AdminCommHub : Hub
    {
        public void Hello()
        {
            Clients.All.hello();
        }

        //To call Javascript function from BLL
        public static void GetActiveInOutTransactions(bool isNewTrans)
        {
            var context = GlobalHost.ConnectionManager.GetHubContext<AdminCommHub>();
            context.Clients.All.updateAdminCommNotifications(isNewTrans);
        }

        public static void GetEnquiryNotification(global::Models.AdminComm.EnquiryNotificationModel data)
        {
            var context = GlobalHost.ConnectionManager.GetHubContext<AdminCommHub>();
            context.Clients.All.updateEnquiryNotifications(data);
        }
    }
}
