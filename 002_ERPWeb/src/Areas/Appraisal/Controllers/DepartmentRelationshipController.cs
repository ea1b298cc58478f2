/*
 * Manages section-to-section relationships between a department and a related department.
 * SectionRelationship_Read lists the related department's sections at the user's location and
 * marks those already linked to the chosen section. Save builds a relationship model from the
 * posted rows and stores it. When auditing is on, Save reads the stored relationship before and
 * after saving and logs the pair on a background thread. GetRelatedDepartment supplies the list of
 * related departments for a dropdown.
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
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    public class DepartmentRelationshipController : BaseController
    {
        private readonly IDepartmentRelationshipAppService _departmentRelationship;
        public DepartmentRelationshipController(IDepartmentRelationshipAppService departmentRelationship)
        {
            _departmentRelationship = departmentRelationship;
        }

        #region Section Relationship
        [Audit]
        public ActionResult Index()
        {
            // Opening the page needs the edit operation; Save checks the separate save operation.
            if (!CheckAuthorization(SystemOperations.Appraisal_DepartmentRelationship_Edit))
            {
                return View(UnAuthorized);
            }

            return View();
        }

        public ActionResult SectionRelationship_Read([DataSourceRequest] DataSourceRequest request, string departmentCode, string relatedDepartmentCode, string sectionCode)
        {
            List<SectionRelationshipModel> entities = new List<SectionRelationshipModel>();
            // All three codes are required; if any is missing, the grid gets an empty list.
            if (!string.IsNullOrEmpty(departmentCode) && !string.IsNullOrEmpty(relatedDepartmentCode) && !string.IsNullOrEmpty(sectionCode))
            {
                var appraisalSectionRepository = new SectionRepository(ConnectionString, CurrentLanguage);
                // Sections come from the related department and are filtered by the current user's
                // LocationCode.
                List<SectionModel> departmentSections = appraisalSectionRepository.GetSections(CurrentUser.LocationCode, relatedDepartmentCode);
                // The stored relationship is looked up once, outside the loop, and then tested
                // against every listed section.
                DepartmentRelationshipModel entitiy = _departmentRelationship.GetByDepartment(departmentCode, relatedDepartmentCode);
                foreach (SectionModel section in departmentSections)
                {
                    // A section is selected when a stored pair links it with the chosen section in
                    // either direction. For example, with the stored pair (S1, R2) and sectionCode
                    // S1, the listed section R2 matches on RelatedSectionCode and on SectionCode,
                    // so it is selected. With no stored relationship, nothing is selected.
                    entities.Add(new SectionRelationshipModel
                    {
                        RelatedSectionCode = section.SectionCode,
                        RelatedSectionName = CurrentLanguage == Languages.Arabic ? section.Arabic_Name : section.Name,
                        IsSelected = entitiy != null && entitiy.SectionRelationships.Any(p => (p.SectionCode == section.SectionCode || p.RelatedSectionCode == section.SectionCode) && (p.SectionCode == sectionCode || p.RelatedSectionCode == sectionCode))
                    });
                }
            }
            return Json(entities.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [JsonFilter(Param = "sectionRelationshipLst", JsonDataType = typeof(List<SectionRelationshipModel>))]
        public ActionResult Save(List<SectionRelationshipModel> sectionRelationshipLst, string departmentCode, string relatedDepartmentCode)
        {
            /*Begin: Check if user Authorized*/
            if (!CheckAuthorization(SystemOperations.Appraisal_DepartmentRelationship_Save))
            {
                return View(UnAuthorized);
            }
            /*End: Check if user Authorized*/

            try
            {
                // The creation audit fields use the client-adjusted current time, and the Hijri
                // date is converted from that same instant.
                var effectiveDate = GetClientDateTime(DateTime.UtcNow);
                var entity = new DepartmentRelationshipModel();
                entity.DepartmentCode = departmentCode;
                entity.RelatedDepartmentCode = relatedDepartmentCode;
                entity.CreatedBy = CurrentUser.UserCode;
                entity.CreationDate = effectiveDate;
                entity.CreationDateHijri = DateUtilities.ConvertDateToHijri(effectiveDate);
                // The posted rows become the relationship's full section list for this department
                // pair.
                entity.SectionRelationships = sectionRelationshipLst;
                // Audit Data for update
                DepartmentRelationshipModel oldEntity = null;
                // The before-image is read only when auditing is on, before the save changes the
                // stored state.
                if (AppSettings.AuditingDataEnabled)
                {
                    oldEntity = _departmentRelationship.GetByDepartment(entity.DepartmentCode, entity.RelatedDepartmentCode);
                }
                int result = _departmentRelationship.Save(entity);
                bool status;
                string message;
                // Only a positive result from the service counts as success, and only then is the
                // audit log written.
                if (result > 0)
                {
                    status = true;
                    message = ValidationMessageRes.SaveSuccess;
                    // Log Audit Data
                    if (AppSettings.AuditingDataEnabled)
                    {
                        var newEntity = _departmentRelationship.GetByDepartment(entity.RelatedDepartmentCode, entity.DepartmentCode);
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
                BLL.Base.LogInterface.WriteLog(exception.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Department Relationships Error");
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }
        private void LogDataSave(DepartmentRelationshipModel oldEntitie, DepartmentRelationshipModel newEntitie)
        {
            // These values are read on the request thread and captured by the delegate for the
            // background worker.
            var httpRequest = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            // The thread is a background thread, so the audit write may be lost if the process
            // exits before it finishes.
            var thread = new Thread(delegate (object t)
            {
                var loggingModelLst = new List<LoggingModel>();
                string remarks = "Saving Department Relationships";
                string remarksAr = "حفظ العلاقات بين الإدارات";
                // Every save logs exactly two entries, the new model as an insert and the old one
                // as a delete, even when the old model is null.
                loggingModelLst.Add(new LoggingModel
                {
                    NewEntity = newEntitie,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Insert
                });
                loggingModelLst.Add(new LoggingModel
                {
                    OldEntity = oldEntitie,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Delete
                });
                LogAsync(httpRequest, userCode, SystemMenus.Appraisal_DepartmentRelationship, loggingModelLst, connectionString, loggingConnectionString);
            }); thread.IsBackground = true; thread.Start();
        }
        public JsonResult GetRelatedDepartment(string departmentCode)
        {
            // The service returns only department codes, which are then turned into full
            // department models for the dropdown.
            List<string> entities = _departmentRelationship.GetRelatedDepartmentLst(departmentCode);
            var departmentRepository = new DepartmentRepository(ConnectionString, CurrentLanguage);
            // The NameCode text kind decides how each department's display text is built.
            List<DepartmentModel> departments = departmentRepository.GetUserDepartments(entities, string.Empty, DropDownTextKinds.NameCode);
            return Json(departments, JsonRequestBehavior.AllowGet);
        }
        #endregion Section Relationship
    }
}
