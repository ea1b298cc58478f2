// TEMPORARY dev check only - to be deleted
namespace NotificationServiceWeb.Controllers
{
    public class ZzTempDevController : System.Web.Mvc.Controller
    {
        public System.Web.Mvc.ActionResult Index()
        {
            Session["SecurityUser"] = new NotificationServiceModels.UserModel { UserCode = 1, UserName = "dev", Name = "Dev", Arabic_Name = "Dev", Lang = "en" };
            return Content("ok");
        }
    }
}
