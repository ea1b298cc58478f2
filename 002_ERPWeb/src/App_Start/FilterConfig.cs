using System.Web.Mvc;
using ERPWeb.App_Start;

namespace ERPWeb
{
    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
            filters.Add(new BlockApiAccessAttribute());
            filters.Add(new OnlineUsersFilter());
        }
    }
}
