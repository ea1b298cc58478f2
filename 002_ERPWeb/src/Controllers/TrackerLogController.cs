/*
 * Renders the tracker log page. Index carries the Audit attribute and returns the view without
 * model or ViewBag data.
 */
using System.Web.Mvc;
using BLL.Common;
using BLL.Logging;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Common;
using Models.Logging;
using ERPWeb.Helper;

namespace ERPWeb.Controllers
{
    public class TrackerLogController : BaseController
    {
        #region Actions

        [Audit]
        public ActionResult Index()
        {           
            return View();
        }



        #endregion       
    }
}
