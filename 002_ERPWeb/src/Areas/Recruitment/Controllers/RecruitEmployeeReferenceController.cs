/*
 * Manages the signed-in applicant's reference contacts: a list page, a grid data read, an edit
 * form, and JSON save and delete endpoints. Every action that touches records ties them to the
 * profile code found for the current foreign user. It does this either by comparing owners or by
 * replacing the requested code. Save also checks the phone number against a shared pattern and
 * returns the owner code to the client. Save and Delete judge success from the service's
 * OperationResult after the call. With auditing on, they hand old and new copies to a background
 * thread for the audit log.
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
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using System.Threading;
using ERPWeb.Controllers;
using Models.Recruitment.Resources;

namespace ERPWeb.Areas.Recruitment.Controllers
{
    [MyAuthorizeForeigner]
    public class RecruitEmployeeReferenceController : BaseForeignerController
    {
        private readonly IRecruitEmployeeReferenceService _service;
        /// <summary>
        /// Used only to find the current user's profile code.
        /// </summary>
        private readonly IRecruitEmployeeService _recruitEmployee;
        public RecruitEmployeeReferenceController(IRecruitEmployeeReferenceService service, IRecruitEmployeeService recruitEmployee)
        {
            _service = service;
            _recruitEmployee = recruitEmployee;
        }

        /// <summary>The signed-in applicant's own profile code (0 when he has none yet).</summary>
        private int CurrentRecruitEmployeeCode()
        {
            return _recruitEmployee.GetRecruitEmployeeByForeignerUser(CurrentUser.ForeignerUserCode)?.RecruitEmployeeCode ?? 0;
        }
        // GET: RecruitEmployeeReference
        [ForeignerAudit]
        public ActionResult Index(int employeeCode)
        {
            // The request is refused when the license is off, the code is zero, or the code
            // belongs to someone else. For example, code 17 asked for by the owner of profile 12
            // is refused.
            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment] || employeeCode == 0 || employeeCode != CurrentRecruitEmployeeCode())
            {
                return View("Security/UnAuthorizedForeigner");
            }
            ViewBag.EmployeeCode = employeeCode;
            var result = new List<RecruitEmployeeReferenceModel>();
            var data = _service.GetAll(CurrentLanguage, employeeCode);
            // Cast expects RecruitEmployeeReferenceModel items from GetAll; another element type
            // would throw InvalidCastException.
            result = data.Cast<RecruitEmployeeReferenceModel>().ToList();
            ViewBag.modelRecruitEmployeeReference = result;
            if (Request.IsAjaxRequest())
                return PartialView();
            return View();
        }

        public ActionResult RecruitEmployeeReference_Read([DataSourceRequest] DataSourceRequest request, int employeeCode)
        {
            // The client's employeeCode is ignored in favour of the caller's own code.
            employeeCode = CurrentRecruitEmployeeCode();
            var data = _service.GetAll(CurrentLanguage, employeeCode);
            // The Kendo grid's paging, sorting and filtering are applied to the caller's full
            // list.
            return Json(data.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
           
        }

        public ActionResult Save(int employeeCode, int? id)
        {
            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment])
            {
                return View("Security/UnAuthorizedForeigner");
            }
            RecruitEmployeeReferenceModel model;
            if (id.HasValue)
            {
                model = _service.GetById(id.Value, CurrentLanguage);
            }
            else
            {
                model = new RecruitEmployeeReferenceModel();
                model.RecruitEmployeeCode = employeeCode;

            }
            // A null model from an unknown id never equals the int code, so it is treated like a
            // foreign record.
            if (model?.RecruitEmployeeCode != CurrentRecruitEmployeeCode())
            {
                return View("Security/UnAuthorizedForeigner");
            }


            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }

        [HttpPost]
        public ActionResult Save(RecruitEmployeeReferenceModel model)
        {
            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment])
            {
                return View("Security/UnAuthorizedForeigner");
            }
            if (!ModelState.IsValid)
            {
                return Json(new { valid = false, msg = GetModelError() });
            }
            else if (!Regex.IsMatch(model.PhoneNumber, CommonPatternRes.AllPhoneNumber))
            {
                // The phone check runs only after model validation passes. A form with other
                // errors reports those first and the phone message appears on a later submit.
                return Json(new { valid = false, msg = RecruitEmployeeRes.PhoneNumberNotValid });
            }

            // The submitted owner must be the caller. On update, the stored row must also belong
            // to that owner, so a record code from another applicant is refused even inside the
            // caller's form.
            if (model.RecruitEmployeeCode != CurrentRecruitEmployeeCode() || (model.RecruitEmployeeReferenceCode.HasValue &&
                _service.GetById(model.RecruitEmployeeReferenceCode.Value, CurrentLanguage)?.RecruitEmployeeCode != model.RecruitEmployeeCode))
            {
                return View("Security/UnAuthorizedForeigner");
            }

            // This flag starts as "this is an update" and is later replaced by the save result.
            bool isValid = model.RecruitEmployeeReferenceCode.HasValue;
            RecruitEmployeeReferenceModel OldEntity = null;
            // The pre-save copy is taken now, since Save replaces the stored values.
            if (isValid && AppSettings.AuditingDataEnabled)
            {
                OldEntity = _service.GetById(model.RecruitEmployeeReferenceCode.Value, CurrentLanguage);
            }

            try
            {
                _service.Save(model);
                string message;
                // Success means OperationResult is above zero. Zero or a negative value reports
                // failure.
                if(_service.OperationResult > 0)
                {
                    isValid = true;
                    message = ValidationMessageRes.SaveSuccess;
                    if (AppSettings.AuditingDataEnabled)
                    {
                        // The stored state is re-read for the audit, keyed by the model's code or
                        // 0 when it has none.
                        RecruitEmployeeReferenceModel newEntity = _service.GetById(model.RecruitEmployeeReferenceCode.GetValueOrDefault(), CurrentLanguage);
                        LogDataSave(newEntity, OldEntity);
                    }
                }
                else
                {
                    isValid = false;
                    message = ValidationMessageRes.SaveFailed;
                }

                // On a completed save, the response also carries the owner code.
                return Json(new { valid = isValid, msg = message, data = model.RecruitEmployeeCode });
            }
            catch (Exception ex)
            {
                // The error is logged and control continues to the generic error response.
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Employee Reference Error", true);
            }

            return Json(new { valid = false, msg = ValidationMessageRes.GeneralError });
        }

        private void LogDataSave(RecruitEmployeeReferenceModel newEntity, RecruitEmployeeReferenceModel oldEntity)
        {
            // The request, user code and connection strings are read on the request thread and
            // captured, so the worker thread does not read them itself.
            var request = HttpContext.Request;
            int userCode = CurrentUser.ForeignerUserCode;

            string connectionString = CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection;
            string loggingConnectionString = CommonHelper.CurrentForeignerSelectedBranch.BranchLogConnection;

            Thread t = new Thread(delegate (object data)
            {
                // oldEntity is non-null only for updates, which also selects Update over Insert
                // below.
                string remarks = (oldEntity == null ? "Inserting Recruit Employee Reference" : "Updating Recruit Employee Reference");
                string remarksAr = (oldEntity == null ? "إضافة  بيانات المرجع للمتقدم الى الوظيفة " : "تعديل بيانات المرجع للمتقدم الى الوظيفة");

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

            // A background thread does not hold the process open. The delete or save response is
            // sent without waiting for it.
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

            // A record that does not exist yields null, fails this comparison, and returns the
            // unauthorized view.
            if (_service.GetById(id, CurrentLanguage)?.RecruitEmployeeCode != CurrentRecruitEmployeeCode())
            {
                return View("Security/UnAuthorizedForeigner");
            }

            RecruitEmployeeReferenceModel OldEntity = null;
            if (AppSettings.AuditingDataEnabled)
            {
                // This copy is taken before Remove because the row no longer exists afterwards.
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

                // The audit entry is queued only after a successful delete.
                if (isValid && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(OldEntity);
                }


                return Json(new { valid = isValid, msg = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Employee Contact Error", true);
            }

            return Json(new { valid = false, msg = ValidationMessageRes.GeneralError });
        }

        private void LogDataDelete(RecruitEmployeeReferenceModel OldEntity)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.ForeignerUserCode;

            string connectionString = CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection;
            string loggingConnectionString = CommonHelper.CurrentForeignerSelectedBranch.BranchLogConnection;

            Thread t = new Thread(delegate (object data)
            {
                string remarks = "Removing Recruit Employee Reference";
                string remarksAr = "حذف بيانات المرجع للمتقدم الى الوظيفة ";

                List<LoggingModel> modelList = new List<LoggingModel>();
                modelList.Add(new LoggingModel { OldEntity = OldEntity, Remarks = remarks,
                    RemarksAr = remarksAr, AuditType = AuditTypes.Delete });

                LogAsync(request, userCode, modelList, connectionString, loggingConnectionString);
            });

            t.IsBackground = true;
            t.Start();
        }
    }
}
