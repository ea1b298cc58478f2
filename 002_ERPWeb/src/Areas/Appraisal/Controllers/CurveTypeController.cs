/*
 * Maintains rating curves: a paged grid of curves, a list of all curves, the appraisal levels
 * attached to one curve, and add, edit and delete. The GET Save builds the form model, while the
 * POST Save validates the chosen levels through the level service before saving. When data
 * auditing is on, Save and Delete read the curve before changing it. On success they hand the old
 * and new values to LogDataSave or LogDataDelete, which write audit entries on background threads.
 */
using BLL.Base;
using BLL.Common;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Appraisal;
using Models.Appraisal.Resources;
using Models.Base;
using Models.Base.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using SSTArchitectureBase.Paging;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    public class CurveTypeController : BaseController
    {
        #region Service

        /// <summary>
        /// The curve service handles curves themselves, and the level service below handles
        /// appraisal levels and their percentage checks.
        /// </summary>
        private readonly BLL.Appraisal.ICurveAppService _curveTypeAppService;
        private readonly BLL.Appraisal.ICurvelevelAppService _curvelevelAppService;

        public CurveTypeController(BLL.Appraisal.ICurveAppService CurveTypeAppService, 
            BLL.Appraisal.ICurvelevelAppService curvelevelAppService)
        {
            _curveTypeAppService = CurveTypeAppService;
            _curvelevelAppService = curvelevelAppService;
        }

        #endregion

        #region Methods

        #region Actions
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.ViewCurveType))
            {
                return View(UnAuthorized);
            }
            return View();
        }

        public ActionResult CurveType_Read([DataSourceRequest] DataSourceRequest request,
                                                    QuickSearchModel search)
        {

            // Kendo's grid request is converted to the service's paging request and the paged
            // result is converted back, so paging happens in the service rather than in memory.
            PagingResult<CurveModel> data = _curveTypeAppService.GetAll(search, CurrentLanguage, ConvertDataSourceRequestToPagingRequest(request));

            return Json(ConvertPagingResultToDataSourceResult(data), JsonRequestBehavior.AllowGet);
        }
        public JsonResult GetAllCurve()
        {
            ReportsRepository reportsRepo = new ReportsRepository(ConnectionString, CurrentLanguage);
            // Returns every curve, unpaged, as JSON.
            IList<CurveModel> data = _curveTypeAppService.GetAllCurve();
            return Json(data, JsonRequestBehavior.AllowGet);
        }

        public ActionResult Curvedlevel_Read([DataSourceRequest] DataSourceRequest request, int? curveCode)
        {
            List<AppraisallevelModel> result = new List<AppraisallevelModel>();

            // A missing, zero or negative curve code returns an empty grid without calling either
            // service.
            if (curveCode.HasValue && curveCode > 0)
            {
                // This takes two steps: the curve's level links give the level codes, and those
                // codes are then loaded as full level records.
                List<int> curvedlevelCodes = _curveTypeAppService.GetCurvedlevels(curveCode.Value)
                           .Select(x => x.AppraisallevelCode).ToList();

                result = (_curvelevelAppService.GetAllByCodes(curvedlevelCodes));

            }
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }


        public ActionResult Save(int? id)
        {
            // An id means an existing curve is being edited, so the edit privilege is checked; no
            // id means adding.
            var privilege = id.HasValue ? AppraisalPrivileges.EditCurveType : AppraisalPrivileges.AddCurveType;
            if (!CheckAuthorization((int)privilege))
            {
                return View(UnAuthorized);
            }

            // The full level list is put in ViewBag for the form to choose from.
            ViewBag.Appraisallevels = _curvelevelAppService.GetAll(CurrentLanguage);
            var model = new CurveModel();

            var clientDateTime = GetClientDateTime(DateTime.UtcNow);

            // An edit loads the stored curve and stamps the modifier fields, while a new model
            // gets the creator fields instead. Both use the time GetClientDateTime returns for the
            // current UTC time.
            if (id.HasValue)
            {
                model = _curveTypeAppService.GetById(id.Value);
                model.ModifiedBy = CurrentUser.UserCode;
                model.ModificationDate = clientDateTime;
            }
            else
            {
                model.CreatedBy = CurrentUser.UserCode;
                model.CreationDate = clientDateTime;
            }

            // Ajax callers get the form as a partial view, and other callers get the full page.
            return Request.IsAjaxRequest() ? PartialView(model) : View(model);
        }

        [HttpPost]
        public ActionResult Save(CurveModel model)
        {
            // Unlike the GET, the POST checks a single SaveCurveType privilege for both add and
            // edit.
            if (!CheckAuthorization((int)AppraisalPrivileges.SaveCurveType))
            {
                return View(UnAuthorized);
            }

            if (!ModelState.IsValid)
            {
                // Invalid input returns result false with GetModelError's message and nothing is
                // saved.
                return Json(new { result = false, message = GetModelError() });
            }

            try
            {
                CurveModel oldEntity = null;
                // A curve code marks an edit, and only then, with auditing on, is the stored curve
                // read before saving. oldEntity staying null is what makes LogDataSave log an
                // insert.
                if ((model.CurveCode.HasValue) && AppSettings.AuditingDataEnabled)
                {
                    oldEntity = _curveTypeAppService.GetById(model.CurveCode.Value);
                }

                // If Curvedlevels is null, Select throws and the catch returns GeneralError.
                var curvedDetailCodes = model.Curvedlevels.Select(p => p.AppraisallevelCode).ToList();
                // The service returns a negative code for a rule the chosen level codes break.
                // Each of -1 to -4 returns its CurveRes message below, and any other value lets
                // the save go on.
                var ValidatePercentage = _curvelevelAppService.CheckOverlapAndPercentage(curvedDetailCodes);

                if (ValidatePercentage == -1)
                {
                    return Json(new { result = false, message = CurveRes.msgPercentageShouldBeFromOneToHundred });
                }

                if (ValidatePercentage == -2)
                {
                    return Json(new { result = false, message = CurveRes.msgPercentageShouldBeNotOverlap });
                }
                if (ValidatePercentage == -3)
                {
                    return Json(new { result = false, message = CurveRes.msgMaxEmployeePercentageShouldBeHundred });
                }
                if (ValidatePercentage == -4)
                {
                    return Json(new { result = false, message = CurveRes.msgSegmentscurvemustcontainallproportions });
                }

                var resultCode = _curveTypeAppService.Save(model);
                // A positive result code means success, and zero or negative gives SaveFailed.
                var result = resultCode > 0;
                var resultMessage = result ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed;

                if (result && AppSettings.AuditingDataEnabled)
                {
                    // The curve is re-read by model.CurveCode, or by 0 when the model has none, so
                    // the log holds the stored values.
                    var newEntity = _curveTypeAppService.GetById(model.CurveCode.GetValueOrDefault());
                    LogDataSave(oldEntity, newEntity);
                }

                return Json(new { result, message = resultMessage });
            }
            catch (System.Exception ex)
            {
                // Exceptions are logged and answered with the GeneralError JSON below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Curve Type Error");
            }

            return Json(new { result = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Writes one audit entry: Insert when there is no old curve, and Modify with both values
        /// otherwise. The request, user code and connection strings are captured on the request
        /// thread before the background thread starts.
        /// </summary>
        private void LogDataSave(CurveModel oldEntity, CurveModel newEntity)
        {
            HttpRequestBase request = ControllerContext.RequestContext.HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;

            Thread thread = new Thread((t) =>
            {
                var log = new List<LoggingModel>();
                if (oldEntity == null)
                {
                    log.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        Remarks = "Inserting Curve Type",
                        RemarksAr = "إضافة نوع المنحني",
                        AuditType = AuditTypes.Insert
                    });
                }
                else
                {
                    var Remarks = "Updating Curve Type";
                    var RemarksAr = "تعديل نوع المنحني";

                    log.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = Remarks,
                        RemarksAr = RemarksAr,
                        AuditType = AuditTypes.Modify
                    });
                }

                LogAsync(request, userCode, SystemMenus.RatingCurvetypesSetting, log, connectionString, loggingConnectionString);
            })
            {
                IsBackground = true
            };

            thread.Start();
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            // Deleting needs its own DeleteCurveType privilege.
            if (!CheckAuthorization((int)AppraisalPrivileges.DeleteCurveType))
            {
                return View(UnAuthorized);
            }

            try
            {
                bool result = false;
                string resultMessage;

                CurveModel oldEntity = null;
                // The curve is read before Remove, while it still exists, so the delete log can
                // record its values.
                if ( AppSettings.AuditingDataEnabled)
                {
                    oldEntity = _curveTypeAppService.GetById(id);
                }

                var resultCode = _curveTypeAppService.Remove(id);
                // Only a positive code from Remove counts as a deletion; otherwise DeleteFailed is
                // returned and nothing is logged.
                if (resultCode > 0)
                {
                    result = true;
                    resultMessage = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    resultMessage = ValidationMessageRes.DeleteFailed;
                }

                if (result && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity);
                }

                return Json(new { result, message = resultMessage });
            }
            catch (System.Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete Curve Type Error");
            }

            return Json(new { result = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Logs a single Delete entry holding only the old curve, on a background thread that uses
        /// values captured from the request beforehand.
        /// </summary>
        private void LogDataDelete(CurveModel oldEntity)
        {
            HttpRequestBase request = ControllerContext.RequestContext.HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;

            Thread thread = new Thread((t) =>
            {
                var Remarks = "Removing Curve Type";
                var RemarksAr = "حذف نوع المنحني";

                var log = new List<LoggingModel>();

                log.Add(new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = Remarks,
                    RemarksAr = RemarksAr,
                    AuditType = AuditTypes.Delete
                });

                LogAsync(request, userCode, SystemMenus.RatingCurvetypesSetting, log, connectionString, loggingConnectionString);
            })
            {
                IsBackground = true
            };

            thread.Start();
        }
        #endregion
        #endregion
    }
}
