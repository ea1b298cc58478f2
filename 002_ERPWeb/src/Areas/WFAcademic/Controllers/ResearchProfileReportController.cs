using BLL.Common;
using BLL.Sys;
using DataAccessLayer;
using ERPWeb;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using ERPWeb.Models.ViewModels.Sys;
using Models.Base;
using Models.Common;
using SSTArchitectureBase.Core.FileManager.FilesOperation;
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
