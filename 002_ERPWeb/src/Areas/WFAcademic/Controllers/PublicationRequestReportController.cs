/*
 * Shows the publication request report page only to users who pass CheckAuthorization for its
 * single code. Everyone else gets the UnAuthorized view.
 */
using BLL.Common;
using ERPWeb;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Models.Common;
using System;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    public class PublicationRequestReportController : BaseController
    {
        public ActionResult Index()
        {
            if (!CheckAuthorization(15305))
            {
                return View(UnAuthorized);
            }
            return View();
        }
    }
}
