/*
 * Manages the signed-in applicant's past work experience records: a list page, a grid data read,
 * an edit form, JSON save and delete endpoints, and three cached lookup lists. Each action that
 * touches records either checks the record's owner against the profile code found for the current
 * foreign user or replaces the requested code with that one. Save and Delete call the service
 * first and then read its OperationResult to decide the outcome. When data auditing is on, they
 * pass before and after copies of the record to a background thread that writes the audit entry.
 */
using BLL.Base;
using BLL.Recruitment.Services;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Recruitment;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using System.Web;
using System.Threading;
using ERPWeb.Controllers;

namespace ERPWeb.Areas.Recruitment.Controllers
{
    [MyAuthorizeForeigner]
    public class RecruitEmployeeExperianceController : BaseForeignerController
    {
        private readonly IRecruitEmployeeExperianceService _service;
        private readonly IJobService _jobService;
        private readonly ICompanyDomainService _companyDomainService;
        private readonly ICompanySizeService _companySizeService;
        /// <summary>
        /// Used here only to look up the current user's profile code, never to change profiles.
        /// </summary>
        private readonly IRecruitEmployeeService _recruitEmployee;
        public RecruitEmployeeExperianceController(IRecruitEmployeeExperianceService service, IJobService jobService
         ,ICompanySizeService companySizeService,ICompanyDomainService companyDomainService, IRecruitEmployeeService recruitEmployee)
        {
            _companyDomainService = companyDomainService;
            _service = service;
            _jobService = jobService;
            _companySizeService = companySizeService;
            _recruitEmployee = recruitEmployee;
        }

        /// <summary>The signed-in applicant's own profile code (0 when he has none yet).</summary>
        private int CurrentRecruitEmployeeCode()
        {
            // Runs a fresh lookup on each call, so every action sees the profile as it is stored
            // now.
            return _recruitEmployee.GetRecruitEmployeeByForeignerUser(CurrentUser.ForeignerUserCode)?.RecruitEmployeeCode ?? 0;
        }
        // GET: RecruitEmployeeExperiance
        [ForeignerAudit]
        public ActionResult Index(int employeeCode)
        {
            // A missing license, a zero code or a code that is not the caller's own all lead to
            // the unauthorized view. For example, employeeCode 17 from a user whose profile is 12
            // is refused.
            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment] || employeeCode == 0 || employeeCode != CurrentRecruitEmployeeCode())
            {
                return View("Security/UnAuthorizedForeigner");
            }
            ViewBag.EmployeeCode = employeeCode;
            var result = new List<RecruitEmployeeExperianceModel>();
            var data = _service.GetAll(CurrentLanguage, employeeCode);
            // Cast expects GetAll to yield RecruitEmployeeExperianceModel items; any other element
            // type would throw InvalidCastException here.
            result = data.Cast<RecruitEmployeeExperianceModel>().ToList();
            ViewBag.modelRecruitEmployeeExperiance = result;
            // AJAX callers get the view without its layout, while direct navigation gets the full
            // page.
            if (Request.IsAjaxRequest())
                return PartialView();
            return View();
        }

        public ActionResult RecruitEmployeeExperiance_Read([DataSourceRequest] DataSourceRequest request, int employeeCode)
        {
            // Whatever code the client sends is overwritten with the caller's own, so the grid is
            // always loaded for the signed-in applicant.
            employeeCode = CurrentRecruitEmployeeCode();
            var data = _service.GetAll(CurrentLanguage, employeeCode);
            // ToDataSourceResult applies the Kendo grid's paging, sorting and filtering from the
            // request to the full list.
            return Json(data.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
           
        }

        public ActionResult Save(int employeeCode, int? id)
        {
            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment])
            {
                return View("Security/UnAuthorizedForeigner");
            }
            RecruitEmployeeExperianceModel model;
            // With an id, the stored record is loaded for editing. Without one, a blank record is
            // created for the given employeeCode.
            if (id.HasValue)
            {
                model = _service.GetById(id.Value, CurrentLanguage);
            }
            else
            {
                model = new RecruitEmployeeExperianceModel();
                model.RecruitEmployeeCode = employeeCode;

            }
            // An unknown id gives a null model, and null never equals an int code, so unknown ids
            // and other applicants' ids both end at the unauthorized view.
            if (model?.RecruitEmployeeCode != CurrentRecruitEmployeeCode())
            {
                return View("Security/UnAuthorizedForeigner");
            }


            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }

        [HttpPost]
        public ActionResult Save(RecruitEmployeeExperianceModel model)
        {
            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment])
            {
                return View("Security/UnAuthorizedForeigner");
            }
            if (!ModelState.IsValid)
            {
                return Json(new { valid = false, msg = GetModelError() });
            }

            // Both checks are needed. The submitted owner must be the caller, and for an update
            // the stored row must belong to that same owner. Without the second check, a form
            // naming the caller could carry another applicant's record code.
            if (model.RecruitEmployeeCode != CurrentRecruitEmployeeCode() || (model.RecruitEmployeeExperianceCode.HasValue &&
                _service.GetById(model.RecruitEmployeeExperianceCode.Value, CurrentLanguage)?.RecruitEmployeeCode != model.RecruitEmployeeCode))
            {
                return View("Security/UnAuthorizedForeigner");
            }

            // At first this flag only means the request is an update. It is overwritten later with
            // the save outcome.
            bool isValid = model.RecruitEmployeeExperianceCode.HasValue;
            RecruitEmployeeExperianceModel OldEntity = null;  
            // The old copy must be read before Save, because after Save the stored row already
            // holds the new values.
            if (isValid && AppSettings.AuditingDataEnabled)
            {
                OldEntity = _service.GetById(model.RecruitEmployeeExperianceCode.Value, CurrentLanguage);
            }

            try
            {
                _service.Save(model);
                string message;
                // Any OperationResult above zero counts as success. Zero or a negative value gives
                // the failure message.
                if(_service.OperationResult > 0)
                {
                    isValid = true;
                    message = ValidationMessageRes.SaveSuccess;
                    if (AppSettings.AuditingDataEnabled)
                    {
                        // The record is read back so the audit holds what was stored. It is looked
                        // up by the model's code, or 0 when the model has none.
                        RecruitEmployeeExperianceModel newEntity = _service.GetById(model.RecruitEmployeeExperianceCode.GetValueOrDefault(), CurrentLanguage);

                        LogDataSave(newEntity, OldEntity);
                    }
                }
                else
                {
                    isValid = false;
                    message = ValidationMessageRes.SaveFailed;
                }

                return Json(new { valid = isValid, msg = message });
            }
            catch (Exception ex)
            {
                // After logging, control falls through to the generic error response below.
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Employee Experiance Error", true);
            }

            return Json(new { valid = false, msg = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Values tied to the request are read here, on the request thread, and captured by the
        /// delegate, so the worker uses what was current when the save finished.
        /// </summary>
        private void LogDataSave(RecruitEmployeeExperianceModel newEntity, RecruitEmployeeExperianceModel oldEntity)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.ForeignerUserCode;

            string connectionString = CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection;
            string loggingConnectionString = CommonHelper.CurrentForeignerSelectedBranch.BranchLogConnection;

            Thread t = new Thread(delegate (object data)
            {
                // oldEntity is loaded only for updates, so null here marks an insert. The same
                // test picks the audit type below.
                string remarks = (oldEntity == null ? "Inserting Recruit Employee Experiance" : "Updating Recruit Employee Experiance");
                string remarksAr = (oldEntity == null ? "إضافةالخبرات السابقة للمتقدم الى الوظيفة " : "تعديل  الخبرات السابقة  للمتقدم الى الوظيفة ");

                List<LoggingModel> modelList = new List<LoggingModel>
                {
                    new LoggingModel
                    {
                        OldEntity = oldEntity,
                        NewEntity = newEntity,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update
                    }
                };
                LogAsync(request, userCode, modelList, connectionString, loggingConnectionString);
            });

            // As a background thread it does not keep the process alive. The action returns
            // without waiting for the audit write.
            t.IsBackground = true;
            t.Start();
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment])
            {
                return View("Security/UnAuthorizedForeigner");
            }

            // A missing record gives null and fails this comparison too, so deleting an unknown id
            // is refused before Remove runs.
            if (_service.GetById(id, CurrentLanguage)?.RecruitEmployeeCode != CurrentRecruitEmployeeCode())
            {
                return View("Security/UnAuthorizedForeigner");
            }

            RecruitEmployeeExperianceModel OldEntity = null;
            if (AppSettings.AuditingDataEnabled)
            {
                // The copy must be taken before Remove, because the row is gone afterwards.
                OldEntity = _service.GetById(id, CurrentLanguage);
            }

            try
            {
                _service.Remove(id);
                bool isValid;
                string message;
                if(_service.OperationResult > 0)
                {
                    isValid = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    isValid = false;
                    message = ValidationMessageRes.DeleteFailed;
                }

                // An audit entry is written only when the delete succeeded and auditing is on.
                if(isValid && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(OldEntity);
                }

                return Json(new { valid = isValid, msg = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Employee Experiance Error", true);
            }

            return Json(new { valid = false, msg = ValidationMessageRes.GeneralError });
        }

        private void LogDataDelete(RecruitEmployeeExperianceModel OldEntity)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.ForeignerUserCode;

            string connectionString = CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection;
            string loggingConnectionString = CommonHelper.CurrentForeignerSelectedBranch.BranchLogConnection;

            Thread t = new Thread(delegate (object data)
            {
                string remarks = "Removing Recruit Employee Experiance";
                string remarksAr = "حذف الخبرات السابقة للمتقدم الى الوظيفة ";

                List<LoggingModel> modelList = new List<LoggingModel>();
                modelList.Add(new LoggingModel { OldEntity = OldEntity, Remarks = remarks,
                    RemarksAr = remarksAr, AuditType = AuditTypes.Delete });

                LogAsync(request, userCode, modelList, connectionString, loggingConnectionString);
            });

            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// The response is cached for 60 seconds, so changes to the job list can take up to a
        /// minute to show.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetPositions()
        {
            var Positions = _jobService.GetAll(CurrentLanguage);
            return Json(Positions, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetCompanyDomain()
        {
            var Domain = _companyDomainService.GetAll(CurrentLanguage);
               
            return Json(Domain, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetCompanySize()
        {
            var Domain = _companySizeService.GetAllDetial(CurrentLanguage);

            return Json(Domain, JsonRequestBehavior.AllowGet);
        }
    }
}
