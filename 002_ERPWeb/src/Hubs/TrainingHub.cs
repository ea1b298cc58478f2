/*
 * Broadcasts a training notification signal to every connected SignalR client. It carries no
 * payload, and each client handler is found by name at runtime.
 */
using Microsoft.AspNet.SignalR;
using System.Data.SqlClient;
using System.Linq;
using System.Web;

namespace ERPWeb.Hubs
{
    public class TrainingHub : Hub
    {
        public void Hello()
        {
            Clients.All.hello();
        }

        //To call Javascript function from BLL
        public static void GetTrainingNotifications()
        {
            var context = GlobalHost.ConnectionManager.GetHubContext<TrainingHub>();
            context.Clients.All.updateTrainingNotifications();
        }
    }
}
