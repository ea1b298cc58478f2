/*
 * Lets a user view and replace the appraisal categories assigned to a department. Index checks the
 * edit permission and shows the page. CategoryDepartment_Read fills a Kendo grid with one
 * department's rows. Save checks the save permission and stores the posted list through SaveRange.
 * When auditing is on, Save reads the department's rows before and after saving and passes both
 * lists to LogDataSave, which writes the audit entries on a background thread.
 */
using System;
using System.Collections.Generic;
using System.Web;
using BLL.Appraisal;
using BLL.Base;
using BLL.Common;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Appraisal;
using Models.Appraisal.Resources;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Common.Resources;
using System.Web.Mvc;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using System.Threading;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    public class AppraisalCategoryDepartment_backController : BaseController
    {
        private readonly IAppraisalCategoryDepartmentAppService _appraisalCategoryDepartment;
        public AppraisalCategoryDepartment_backController(IAppraisalCategoryDepartmentAppService appraisalCategoryDepartment)
        {
            _appraisalCategoryDepartment = appraisalCategoryDepartment;
        }

        #region Index
        [Audit]
        public ActionResult Index()
        {
            // Opening the page needs the edit operation, while Save checks a separate save
            // operation.
            if (!CheckAuthorization(SystemOperations.Appraisal_CategoryDepartment_Edit))
            {
                return View(UnAuthorized);
            }
            // DateTime.Now gives the server's local year, not the client-adjusted time used for
            // audit dates elsewhere.
            ViewBag.Year = DateTime.Now.Year;
            return View();
        }

        public ActionResult CategoryDepartment_Read([DataSourceRequest] DataSourceRequest request, string srchDepartmentCode)
        {
            // With no department code the grid gets an empty list and the service is not called.
            if (string.IsNullOrEmpty(srchDepartmentCode))
                return Json(new List<AppraisalCategoryDepartmentModel>(), JsonRequestBehavior.AllowGet);

            var entities = _appraisalCategoryDepartment.GetAllByDepartment(CurrentLanguage, srchDepartmentCode);
            // ToDataSourceResult applies the paging, sorting and filtering from the Kendo request
            // to whatever the service returns.
            return Json(entities.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [JsonFilter(Param = "lstCategoryDepartment", JsonDataType = typeof(List<AppraisalCategoryDepartmentModel>))]
        public ActionResult Save(List<AppraisalCategoryDepartmentModel> lstCategoryDepartment)
        {
            /*Begin: Check if user Authorized*/
            if (!CheckAuthorization(SystemOperations.Appraisal_CategoryDepartment_Save))
            {
                return View(UnAuthorized);
            }
            /*End: Check if user Authorized*/
            try
            {
                /**** Audit Data Saving ****/
                IList<AppraisalCategoryDepartmentModel> oldAppraisalCategoryDepartmentLst = null;
                // The before-image is read only when auditing is on, and every posted row is
                // assumed to share the first row's DepartmentCode. If the list is empty, the [0]
                // index throws, and the catch below returns the general error reply.
                if (AppSettings.AuditingDataEnabled)
                {
                    oldAppraisalCategoryDepartmentLst = _appraisalCategoryDepartment.GetAppraisalCategoryDepartmentLst(lstCategoryDepartment[0].DepartmentCode);
                }
                /***************************/
                int result = _appraisalCategoryDepartment.SaveRange(lstCategoryDepartment);

                bool status;
                string message;
                // Any positive count from SaveRange means success. Zero or a negative count gives
                // SaveFailed and skips the audit log.
                if (result > 0)
                {
                    status = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    status = false;
                    message = ValidationMessageRes.SaveFailed;
                }
                /*** Audit data saved successfully ***/
                if (status && AppSettings.AuditingDataEnabled)
                {
                    // The after-image is read back from the store rather than taken from the
                    // posted list, so the log holds what was actually saved.
                    var newAppraisalCategoryDepartmentLst = _appraisalCategoryDepartment.GetAppraisalCategoryDepartmentLst(lstCategoryDepartment[0].DepartmentCode);
                    LogDataSave(oldAppraisalCategoryDepartmentLst, newAppraisalCategoryDepartmentLst);
                }
                return Json(new { status, message });
            }
            catch (Exception exception)
            {
                // The exception is logged and control falls through to the general error JSON
                // below.
                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Error, "Save Appraisal Category Department Error");
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }

        private void LogDataSave(IList<AppraisalCategoryDepartmentModel> oldEntityLst, IList<AppraisalCategoryDepartmentModel> newEntityLst)
        {
            // The request, user code and connection strings are read here, while the request is
            // live, and the delegate captures them for use on the worker thread.
            var httpRequest = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            // The thread is a background thread, so the process can exit without waiting for it
            // and a pending audit write may be lost. Save returns without waiting for the log to
            // finish.
            var thread = new Thread(delegate (object t)
            {
                var loggingModelLst = new List<LoggingModel>();
                // A null before-image logs every saved row as an insert.
                if (oldEntityLst == null)
                {
                    foreach (var newEntity in newEntityLst)
                    {
                        loggingModelLst.Add(new LoggingModel
                        {
                            NewEntity = newEntity,
                            Remarks = "Inserting Appraisal Category Department",
                            RemarksAr = "إضافة فئة تقييم للإدارة",
                            AuditType = AuditTypes.Insert
                        });
                    }
                }
                else
                {
                    // An update is logged as a full replacement: each new row as an insert and
                    // each old row as a delete, with no matching between rows.
                    string remarks = "Updating Appraisal Category Department";
                    string remarksAr = "تعديل فئة تقييم الإدارة";

                    foreach (var newEntity in newEntityLst)
                    {
                        loggingModelLst.Add(new LoggingModel
                        {
                            NewEntity = newEntity,
                            Remarks = remarks,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.Insert
                        });
                    }
                    foreach (var oldEntity in oldEntityLst)
                    {
                        loggingModelLst.Add(new LoggingModel
                        {
                            OldEntity = oldEntity,
                            Remarks = remarks,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.Delete
                        });
                    }
                }
                // One LogAsync call sends the whole batch under the category-department menu.
                LogAsync(httpRequest, userCode, SystemMenus.Appraisal_CategoryDepartment, loggingModelLst, connectionString, loggingConnectionString);
            }); thread.IsBackground = true; thread.Start();
        }
        #endregion
    }
}
