/*
 * Broadcasts workflow notification data to every connected SignalR client. The handler name is
 * resolved dynamically at runtime, so it must match the client-side function name exactly.
 */
using Microsoft.AspNet.SignalR;
using System.Data.SqlClient;
using System.Linq;
using System.Web;

namespace ERPWeb.Hubs
{ 
    public class WorkFlowHub : Hub
    {
        public void Hello()
        {
            Clients.All.hello();
        }

        //To call Javascript function from BLL
        public static void GetWorkFlowNotifications(Models.WorkFlowNotificationModel data)
        {
            var context = GlobalHost.ConnectionManager.GetHubContext<WorkFlowHub>();
            context.Clients.All.updateWorkFlowNotifications(data);
        }
    }
}
