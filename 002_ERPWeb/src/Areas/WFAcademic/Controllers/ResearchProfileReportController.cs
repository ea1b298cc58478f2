/*
 * Shows the research profile report page only when CheckAuthorization passes for its single code.
 * Any other user gets the UnAuthorized view.
 */
using BLL.Common;
using ERPWeb;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Models.Base;
using Models.Common;
using System;
using System.Web;
using System.Web.Mvc;
namespace ERPWeb.Areas.WFAcademic.Controllers
{
    public class ResearchProfileReportController : BaseController
    {
        public ActionResult Index()
        {
            if (!CheckAuthorization(15303))
            {
                return View(UnAuthorized);
            }
            return View();
        }
    }
}
