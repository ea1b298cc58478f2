using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Controllers
{
    public partial class BaseController
    {
        protected bool IsAjaxRequest(HttpRequestBase request)
        {
            return request.IsAjaxRequest();
        }
    }
}
