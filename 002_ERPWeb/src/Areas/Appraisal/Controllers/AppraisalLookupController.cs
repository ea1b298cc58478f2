/*
 * Returns appraisal lookup lists from the lookup service as JSON for GET requests. Each list
 * passes through unchanged, except the KPI element-type list, which can lose one entry depending
 * on a configuration flag and a permission.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Web.Mvc;
using Models.Appraisal;
using Models.Base;
using Models.Base.Resources;
using BLL.Appraisal;
using Models.Personal;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using static ERPWeb.Enums;
using Permissions = ERPWeb.Enums.Permissions;
namespace ERPWeb.Areas.Appraisal.Controllers
{
    public class AppraisalLookupController : BaseController
    {
        private readonly IAppraisalLookupAppService _lookupAppService;
        public AppraisalLookupController(IAppraisalLookupAppService lookupAppService)
        {
            _lookupAppService = lookupAppService;
        }


        /// <summary>
        /// Calculation methods and category types are output-cached for 60 seconds; the other
        /// lookups are fetched on every request.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetCalculationMethods()
        {
            var calculationMethods = _lookupAppService.GetCalculationMethods();
            return Json(calculationMethods, JsonRequestBehavior.AllowGet);
        }
        [OutputCache(Duration = 60)]
        public JsonResult GetCategoryTypes()
        {
            var CategoryType = _lookupAppService.GetCategoryTypes();
            return Json(CategoryType, JsonRequestBehavior.AllowGet);
        }
        public JsonResult GetElementTypes()
        {
            var model = _lookupAppService.GetElementTypes();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Element types for KPI use. The entry at index 1 is removed only when the configuration
        /// flag is true and the user holds the KPIItemActionBlock permission. The flag must parse
        /// as a boolean. The list must have at least two entries, or RemoveAt throws.
        /// </summary>
        public JsonResult GetElementTypesKpi()
        {
            var model = _lookupAppService.GetElementTypes();
            if (Convert.ToBoolean(CommonHelper.GetConfigParameter("APPKPIItemsOnlyForManagerCategories").ConfigValue) && CheckAuthorization((int)Permissions.KPIItemActionBlock))
                model.RemoveAt(1);
            return Json(model, JsonRequestBehavior.AllowGet);
        }


        public JsonResult GetEmployeeEvaluationStatus()
        {
            var model = _lookupAppService.GetEmployeeEvaluationStatus();
            return Json(model, JsonRequestBehavior.AllowGet);
        }
    }
}
