/*
 * Lets a signed-in applicant list, open, save and delete their own recruitment skills, and serves
 * the skill level lookup list. Index, both Save actions and Delete check the recruitment module
 * license and then check that the targeted profile or skill belongs to the applicant returned by
 * CurrentRecruitEmployeeCode; otherwise they answer with the unauthorized view. The grid read
 * action ignores the posted profile code and uses the applicant's own. A successful save or
 * delete, when data auditing is enabled, hands the record before and after the change to a
 * background thread that writes the audit log.
 */
using AutoMapper;
using BLL.Recruitment;
using BLL.Recruitment.Services;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Attendance;
using Models.Base;
using Models.Base.Resources;
using Models.Recruitment;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace ERPWeb.Areas.Recruitment.Controllers
{
    [MyAuthorizeForeigner]
    public class RecruitEmployeeSkillController : ERPWeb.Controllers.BaseForeignerController
    {
        /// <summary>
        /// Skill data access; its OperationResult is read after Save and Remove, and a value above
        /// zero counts as success.
        /// </summary>
        private readonly IRecruitEmployeeSkillService _service;
        /// <summary>
        /// Source of the skill level list returned by GetSkillLevels.
        /// </summary>
        private readonly IRecruitmentLookupService _lookupService;
        /// <summary>
        /// Used only to map the signed-in foreign user to their applicant profile.
        /// </summary>
        private readonly IRecruitEmployeeService _recruitEmployee;

        public RecruitEmployeeSkillController(IRecruitEmployeeSkillService service, IRecruitmentLookupService lookupService, IRecruitEmployeeService recruitEmployee)
        {
            _service = service;
            _lookupService = lookupService;
            _recruitEmployee = recruitEmployee;
        }

        /// <summary>The signed-in applicant's own profile code (0 when he has none yet).</summary>
        private int CurrentRecruitEmployeeCode()
        {
            // Returns 0 when the user has no applicant profile, and Index then rejects that value.
            return _recruitEmployee.GetRecruitEmployeeByForeignerUser(CurrentUser.ForeignerUserCode)?.RecruitEmployeeCode ?? 0;
        }

        [ForeignerAudit]
        public ActionResult Index(int employeeCode)
        {
            // Needs a licensed module, a non-zero code, and a code equal to the caller's own
            // profile, so one applicant cannot view another applicant's skills.
            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment] || employeeCode == 0 || employeeCode != CurrentRecruitEmployeeCode())
            {
                return View("Security/UnAuthorizedForeigner");
            }

            ViewBag.EmployeeCode = employeeCode;
            var modelRecruitEmployeeSkill = new List<RecruitEmployeeSkillModel>();

            var viewModel = _service.GetAll(CurrentLanguage, employeeCode);
            // Cast throws an InvalidCastException if any returned item is not a
            // RecruitEmployeeSkillModel.
            modelRecruitEmployeeSkill = viewModel.Cast<RecruitEmployeeSkillModel>().ToList();
            ViewBag.modelRecruitEmployeeSkill = modelRecruitEmployeeSkill;

            if (Request.IsAjaxRequest())
            {
                return PartialView();
            }

            return View();
        }

        public ActionResult RecruitEmployeeSkill_Read([DataSourceRequest] DataSourceRequest request, int employeeCode)
        {
            // The incoming employeeCode is overwritten, so the grid always lists the caller's own
            // skills.
            employeeCode = CurrentRecruitEmployeeCode();
            var viewModel = _service.GetAll(CurrentLanguage, employeeCode);

            return Json(viewModel.ToDataSourceResult(request));
        }

        public ActionResult Save(int employeeCode, int? id)
        {

            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment])
            {
                return View("Security/UnAuthorizedForeigner");
            }

            RecruitEmployeeSkillModel model;
            if (id.HasValue)
            {
                model = _service.GetById(id.Value, CurrentLanguage);
            }
            else
            {
                model = new RecruitEmployeeSkillModel();
                model.RecruitEmployeeCode = employeeCode;
            }
            // If the id matches no row, model is null, the comparison is null against an int, and
            // the request is refused.
            if (model?.RecruitEmployeeCode != CurrentRecruitEmployeeCode())
            {
                return View("Security/UnAuthorizedForeigner");
            }

            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }

            return View(model);
        }

        [HttpPost]
        public ActionResult Save(RecruitEmployeeSkillModel model)
        {
            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment])
            {
                return View("Security/UnAuthorizedForeigner");
            }

            if (!ModelState.IsValid)
            {
                return Json(new { success = false, message = GetModelError() });
            }

            // The posted profile code must be the caller's own, and an edited skill's stored row
            // must belong to that profile; a missing row gives null and also fails the check.
            if (model.RecruitEmployeeCode != CurrentRecruitEmployeeCode() || (model.RecruitEmployeeSkillCode.HasValue &&
                _service.GetById(model.RecruitEmployeeSkillCode.Value, CurrentLanguage)?.RecruitEmployeeCode != model.RecruitEmployeeCode))
            {
                return View("Security/UnAuthorizedForeigner");
            }

            // isNew is true when the posted model already has a skill code, which is the case in
            // which the earlier record is read.
            var isNew = model.RecruitEmployeeSkillCode.HasValue;
            RecruitEmployeeSkillModel oldEntity = null;
            if (isNew && AppSettings.AuditingDataEnabled)
            {
                oldEntity = _service.GetById(model.RecruitEmployeeSkillCode.Value, CurrentLanguage);
            }
            try
            {
                // No TransactionScope is used here because nothing besides the service save has to
                // succeed together with it.
                _service.Save(model);
                bool saved;
                string message;
                // Success is judged only by OperationResult, so the reload below happens only
                // after a reported save.
                if (_service.OperationResult > 0)
                {
                    saved = true;
                    message = ValidationMessageRes.SaveSuccess;
                    if (AppSettings.AuditingDataEnabled)
                    {
                        // Reloads the saved row so the audit log holds the values as stored.
                        var newEntity = _service.GetById(model.RecruitEmployeeSkillCode.Value, CurrentLanguage);
                        LogDataSave(newEntity, oldEntity);
                    }
                }
                else
                {
                    saved = false;
                    message = ValidationMessageRes.SaveFailed;
                }

                return Json(new { success = saved, message = message });
            }
            catch (Exception ex)
            {
                // The full exception text goes to the error log, and the client gets only the
                // general error message.
                BLL.Base.LogInterface.WriteLog(
                  ex.ToString(),
                  BLL.Base.LogInterface.LogCategory.Error,
                 "Save Employee Skill Error",true );
                return Json(new { success = false, message = ValidationMessageRes.GeneralError });
            }
        }

        private void LogDataSave(RecruitEmployeeSkillModel newEntity, RecruitEmployeeSkillModel oldEntity)
        {
            // Request, user and branch connection strings are read on the request thread, so the
            // background thread uses values fixed at call time.
            var request = HttpContext.Request;
            var userCode = CurrentUser.ForeignerUserCode;
            var connectionString = CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection;

            var loggingConnectionString = CommonHelper.CurrentForeignerSelectedBranch.BranchLogConnection;

            // A null oldEntity is logged as an insertion, and otherwise as an update.
            var thread = new System.Threading.Thread(t =>
            {
                var loggingModel = new LoggingModel();
                loggingModel.OldEntity = oldEntity;
                loggingModel.NewEntity = newEntity;
                loggingModel.Remarks =
                   oldEntity == null ? "Inserting Recruit Employee Skill" : "Updating Recruit Employee Skill";
                loggingModel.RemarksAr =
                    oldEntity == null ? "إضافة  مهارات  للمتقدم الى الوظيفة " : "تعديل مهارات للمتقدم الى الوظيفة";
                loggingModel.AuditType =
                    oldEntity == null ? AuditTypes.Insertion : AuditTypes.Update;
                LogAsync(request, userCode, new List<LoggingModel> { loggingModel }, connectionString, loggingConnectionString);
            });
            // A background thread does not keep the process alive, and the response does not wait
            // for the log write.
            thread.IsBackground = true; thread.Start();
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment])
            {
                return View("Security/UnAuthorizedForeigner");
            }

            // A missing skill gives null, which never equals the caller's code, so the delete is
            // refused.
            if (_service.GetById(id, CurrentLanguage)?.RecruitEmployeeCode != CurrentRecruitEmployeeCode())
            {
                return View("Security/UnAuthorizedForeigner");
            }

            RecruitEmployeeSkillModel oldEntity = null;
            if (AppSettings.AuditingDataEnabled)
            {
                // The record is read before removal so the delete log can hold its values.
                oldEntity = _service.GetById(id, CurrentLanguage);
            }

            try
            {
                _service.Remove(id);
                bool removed;
                string message;
                if (_service.OperationResult > 0)
                {
                    removed = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    removed = false;
                    message = ValidationMessageRes.DeleteFailed;
                }

                // An audit entry is written only when the row was actually removed.
                if (removed && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity);
                }
                return Json(new { success = removed, message = message });
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(
                  ex.ToString(),
                  BLL.Base.LogInterface.LogCategory.Error,
                 "Delete Employee Skill Error",true );
                return Json(new { success = false, message = ValidationMessageRes.GeneralError });
            }
        }

        private void LogDataDelete(RecruitEmployeeSkillModel oldEntity)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.ForeignerUserCode;
            var connectionString = CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection;
            var loggingConnectionString = CommonHelper.CurrentForeignerSelectedBranch.BranchLogConnection;

            // Only the earlier record is logged, with the Delete audit type.
            var thread = new System.Threading.Thread(t =>
            {
                var remark = "Removing Recruit Employee Reference";
                var remarkAr = "حذف بيانات المرجع للمتقدم الى الوظيفة ";
                var entityLog = new List<LoggingModel>();

                entityLog.Add(new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = remark,
                    RemarksAr = remarkAr,
                    AuditType = AuditTypes.Delete
                });

                LogAsync(request, userCode, entityLog, connectionString, loggingConnectionString);
            });
            thread.IsBackground = true; thread.Start();
        }

        /// <summary>
        /// The output cache keeps the response for 60 seconds, so changes to skill levels can take
        /// up to that long to appear.
        /// </summary>
        [OutputCacheAttribute(Duration = 60)]
        public JsonResult GetSkillLevels()
        {
            var model = _lookupService.GetSkillLevels();
            // Json without JsonRequestBehavior.AllowGet answers only non-GET requests, so callers
            // must request it with POST.
            return Json(model);
        }
    }
}
