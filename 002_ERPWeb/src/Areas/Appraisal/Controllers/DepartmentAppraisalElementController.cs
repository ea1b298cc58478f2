/*
 * Handles the screen that assigns appraisal elements to a department for one appraisal category.
 * DepartmentAppraisalElement_Read returns nothing until a category is chosen. When a department is
 * given without a section, Read first fills the search with that department's section codes. Save
 * checks permission and model state, then asks the service to validate element counts, stamps
 * audit fields, and saves. When auditing is on, Save reads the stored elements before and after
 * saving and passes both to LogDataSave, which writes the audit entries on a background thread.
 */
using BLL.Appraisal;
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
using Models.Common;
using Models.Common.Resources;
using System;
using System.Collections.Generic;
using System.Web;
using System.Threading;
using System.Web.Mvc;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    public class DepartmentAppraisalElementController : BaseController
    {
        private readonly IDepartmentAppraisalElementAppService _departmentAppraisalElement;
        public DepartmentAppraisalElementController(IDepartmentAppraisalElementAppService departmentAppraisalElement)
        {
            _departmentAppraisalElement = departmentAppraisalElement;
        }

        #region Index
        [Audit]
        public ActionResult Index()
        {
            // Opening the page needs the edit operation; Save checks the separate save operation.
            if (!CheckAuthorization(SystemOperations.Appraisal_DepartmentAppraisalElements_Edit))
            {
                return View(UnAuthorized);
            }
            ViewBag.Year = DateTime.Now.Year;
            return View();
        }
        public ActionResult DepartmentAppraisalElement_Read([DataSourceRequest] DataSourceRequest request, DepartmentAppraisalElementModel search)
        {
            // A category code of 0 means none was chosen, so the grid gets an empty list without
            // calling the service.
            if (search.AppraisalCategoryCode == 0)
                return Json(new List<DepartmentAppraisalElementDetailModel>(), JsonRequestBehavior.AllowGet);

            // The code list is filled only when a department is given and no section is, so the
            // search carries every section code of that department. An explicit SectionCode is
            // passed through unchanged.
            if (string.IsNullOrEmpty(search.SectionCode) && !string.IsNullOrEmpty(search.DepartmentCode))
            {
                var appraisalSectionRepository = new SectionRepository(ConnectionString, CurrentLanguage);
                search.SectionCodesList = appraisalSectionRepository.GetSectionCodes(search.DepartmentCode);
            }
            // The result is shaped by ToDataSourceResult using the grid's paging, sorting and
            // filtering request.
            var departmentAppraisalElements = _departmentAppraisalElement.GetDepartmentAppraisalElements(CurrentLanguage, search);
            return Json(departmentAppraisalElements.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult Save(DepartmentAppraisalElementModel model)
        {
            /*Begin: Check if user Authorized*/
            if (!CheckAuthorization(SystemOperations.Appraisal_DepartmentAppraisalElements_Save))
            {
                return View(UnAuthorized);
            }
            /*End: Check if user Authorized*/

            if (!ModelState.IsValid)
            {
                // Model binding errors are sent back as the message, and nothing is saved.
                return Json(new { status = false, message = GetModelError() });
            }

            // Validation returns 1 on success. -1 means too few KPI elements for the category, -2
            // means too few competency elements, and any other value maps to the general error.
            // All of these are checked before anything is written.
            var appraisalResult = _departmentAppraisalElement.ValidateDepartmentAppraisalElements(model);
            if (appraisalResult != 1)
            {
                switch (appraisalResult)
                {
                    case -1:
                        return Json(new { status = false, message = DepartmentAppraisalElementRes.MsgKpiElementsLessThanMinForAppraisalCategory });
                    case -2:
                        return Json(new { status = false, message = DepartmentAppraisalElementRes.MsgCompetencyElementsLessThanMinForAppraisalCategory });
                    default: return Json(new { status = false, message = ValidationMessageRes.GeneralError });
                }
            }
            try
            {
                /**** Audit Data Saving ****/
                DepartmentAppraisalElementModel oldEntity = null;
                // The before-image is read only when auditing is on. The same model is used as the
                // key before and after the save.
                if (AppSettings.AuditingDataEnabled)
                {
                    oldEntity = _departmentAppraisalElement.GetDepartmentAppraisalElementsForLog(model);
                }
                /***************************/
                /**** Mapping Audit Data ****/
                var effectiveDate = GetClientDateTime(DateTime.UtcNow);
                // Created and modified fields get the same user and the same client-adjusted
                // instant on every save, whether the rows are new or existing. Both Hijri dates
                // are converted from that one instant.
                model.CreatedBy = CurrentUser.UserCode;
                model.CreationDate = effectiveDate;
                model.CreationDateHijri = DateUtilities.ConvertDateToHijri(effectiveDate);
                model.ModifiedBy = CurrentUser.UserCode;
                model.ModificationDate = effectiveDate;
                model.ModificationDateHijri = DateUtilities.ConvertDateToHijri(effectiveDate);
                /****************************/
                int result = _departmentAppraisalElement.SaveDepartmentAppraisalElements(model);

                bool status;
                string message;
                // Only a positive count from SaveDepartmentAppraisalElements counts as success,
                // and only then is the audit log written.
                if (result > 0)
                {
                    status = true;
                    message = ValidationMessageRes.SaveSuccess;
                    /*** Audit data saved successfully ***/
                    if (AppSettings.AuditingDataEnabled)
                    {
                        // The after-image is read back from the store, not taken from the posted
                        // model.
                        var newEntity = _departmentAppraisalElement.GetDepartmentAppraisalElementsForLog(model);
                        LogDataSave(oldEntity, newEntity);
                    }
                }
                else
                {
                    status = false;
                    message = ValidationMessageRes.SaveFailed;
                }

                return Json(new { status, message });
            }
            catch (Exception exception)
            {
                // The exception is logged and control falls through to the general error reply.
                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Error, "Save Department Appraisal Elements Error");
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }
        private void LogDataSave(DepartmentAppraisalElementModel oldEntity, DepartmentAppraisalElementModel newEntity)
        {
            // These values are read on the request thread and captured by the delegate for the
            // worker, which runs after Save has returned.
            var httpRequest = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            // The thread is a background thread, so a pending audit write can be lost if the
            // process exits.
            var thread = new Thread(delegate (object t)
            {
                var loggingModelLst = new List<LoggingModel>();
                // With no before-image, a single insert entry holds the whole new model rather
                // than one entry per detail.
                if (oldEntity == null)
                {
                    loggingModelLst.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        Remarks = "Inserting Department Appraisal Elements",
                        RemarksAr = "إضافة عناصر التقييم للإدارة",
                        AuditType = AuditTypes.Insert
                    });
                }
                else
                {
                    string remarks = "Updating Department Appraisal Elements";
                    string remarksAr = "تعديل عناصر التقييم للإدارة";
                    // An update logs each new detail as an insert and each old detail as a delete.
                    // A null new model or detail list yields no insert entries.
                    foreach (var newELEMENT in newEntity?.DepartmentAppraisalElementDetails ?? new List<DepartmentAppraisalElementDetailModel>())
                    {
                        loggingModelLst.Add(new LoggingModel
                        {
                            NewEntity = newELEMENT,
                            Remarks = remarks,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.Insert
                        });
                    } 
                    foreach (var oldELEMENT in oldEntity.DepartmentAppraisalElementDetails)
                    {
                        loggingModelLst.Add(new LoggingModel
                        {
                            OldEntity = oldELEMENT,
                            Remarks = remarks,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.Delete
                        });
                    }
                }
                // All entries go out in one LogAsync call under the department-appraisal-elements
                // menu.
                LogAsync(httpRequest, userCode, SystemMenus.Appraisal_DepartmentAppraisalElements, loggingModelLst, connectionString, loggingConnectionString);
            }); thread.IsBackground = true; thread.Start();
        }

        #endregion
    }
}
