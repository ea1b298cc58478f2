/*
 * Serves the signed-in foreign applicant's own contact entries in the recruitment module: a
 * listing page, a grid read, a create/edit form, save and delete. Each action first checks the
 * recruitment module license. It then checks that the targeted profile or record belongs to the
 * applicant, whose profile code is resolved from the current foreigner user through the applicant
 * service; failures render the unauthorized view. Data goes through the contact service, whose
 * OperationResult is read right after Save or Remove to pick the JSON result and message. When
 * data auditing is on, the prior record is fetched before the change and the audit entry is
 * written on a background thread.
 */
using BLL.Recruitment.Services;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using AutoMapper;
using Models.Base.Resources;
using BLL.Base;
using Models.Recruitment;
using Models.Base;
using ERPWeb.Helper;
using Models.Recruitment.Resources;

namespace ERPWeb.Areas.Recruitment.Controllers
{
    /// <summary>
    /// RecruitEmployeeContactController
    /// </summary>
    [MyAuthorizeForeigner]
    public class RecruitEmployeeContactController : BaseForeignerController
    {
        #region Private Members
        /// <summary>
        /// The service
        /// </summary>
        private readonly IRecruitEmployeeContactService _service;
        /// <summary>
        /// The lookup service
        /// </summary>
        private readonly IRecruitmentLookupService _lookupService;
        /// <summary>
        /// The applicants' profiles service
        /// </summary>
        private readonly IRecruitEmployeeService _recruitEmployee;
        #endregion

        #region Constructors

        /// <summary>
        /// RecruitEmployeeContactController
        /// </summary>
        /// <param name="service">RecruitEmployeeContactService</param>
        /// <param name="lookupService">RecruitmentLookupService</param>
        /// <param name="recruitEmployee">RecruitEmployeeService</param>
        public RecruitEmployeeContactController(IRecruitEmployeeContactService service, IRecruitmentLookupService lookupService, IRecruitEmployeeService recruitEmployee)
        {
            _service = service;
            _lookupService = lookupService;
            _recruitEmployee = recruitEmployee;

        }

        /// <summary>The signed-in applicant's own profile code (0 when he has none yet).</summary>
        private int CurrentRecruitEmployeeCode()
        {
            // Looks up the applicant profile linked to the current foreigner user. A user without
            // a profile yields 0, and every ownership check below compares against this value.
            return _recruitEmployee.GetRecruitEmployeeByForeignerUser(CurrentUser.ForeignerUserCode)?.RecruitEmployeeCode ?? 0;
        }

        #endregion

        #region Public Methods

        #region Index


        /// <summary>
        /// Index
        /// </summary>
        /// <param name="employeeCode">employeeCode</param>
        /// <returns>Index View</returns>
        [ForeignerAudit]
        public ActionResult Index(int employeeCode)
        {
            // Refuses when the module is unlicensed, no code is given, or the code belongs to
            // another profile. The explicit zero test matters because a user with no profile also
            // gets 0 here, so 0 would otherwise equal 0 and pass.
            if (!AppSettings.ModulesLicenses[global::Models.Base.SystemModules.Recruitment] || employeeCode == 0 || employeeCode != CurrentRecruitEmployeeCode())
                return View("Security/UnAuthorizedForeigner");

            List<RecruitEmployeeContactModel> List = new List<RecruitEmployeeContactModel>();
            var result = _service.GetAll(CurrentLanguage, employeeCode);

            // Cast expects every item GetAll returns to be a RecruitEmployeeContactModel; an item
            // of another type would throw InvalidCastException.
            List = result.Cast<RecruitEmployeeContactModel>().ToList();

            List<Dictionary<string, string>> dicList = new List<Dictionary<string, string>>();

            // Each contact becomes one row of key/value pairs for the view. A fixed "Code" key
            // holds the contact type code, and localized column labels are the keys for type name,
            // value and the IsDefault flag, shown as localized Yes or No.
            List.ToList().ForEach(p =>
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("Code", p.ContactTypeCode.ToString());
                dic.Add(RecruitEmployeeRes.ContactTypeLabel, p.ContactTypeName);
                dic.Add(RecruitEmployeeRes.ContactValueLabel, p.ContactValue);
                dic.Add(RecruitEmployeeRes.TillNowLabel, p.IsDefault ? CommonRes.Yes : CommonRes.No);
                dicList.Add(dic);
            });


            ViewBag.modelRecruitEmployee = dicList;
            ViewBag.EmployeeCode = employeeCode;
            ViewBag.ContactTypes = _lookupService.GetContactTypes();

            // Ajax requests get the partial view so it can be loaded into a host page; direct
            // requests get the full layout.
            return Request.IsAjaxRequest() ? PartialView() : View();
        }

        /// <summary>
        /// RecruitEmployeeContact_Read
        /// </summary>
        /// <param name="request">Kendo DataSourceRequest</param>
        /// <param name="employeeCode">employeeCode</param>
        /// <returns>Json data</returns>
        public ActionResult RecruitEmployeeContact_Read([DataSourceRequest] DataSourceRequest request, int employeeCode)
        {
            // The incoming employeeCode is overwritten with the signed-in applicant's code, so the
            // grid returns only his own contacts whatever the client sends.
            employeeCode = CurrentRecruitEmployeeCode();
            var result = _service.GetAll(CurrentLanguage, employeeCode);

            // ToDataSourceResult applies the grid's paging, sorting and filtering from the Kendo
            // request; AllowGet lets the grid read over GET.
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);

        }

        #endregion


        #region Save
        /// <summary>
        /// Save
        /// </summary>
        /// <param name="employeeCode">employeeCode </param>
        /// <param name="id">id</param>

        public ActionResult Save(int employeeCode, int? id)
        {
            if (!AppSettings.ModulesLicenses[global::Models.Base.SystemModules.Recruitment])
                return View("Security/UnAuthorizedForeigner");

            RecruitEmployeeContactModel model;

            // With an id the stored contact is loaded for editing; without one a blank model is
            // bound to the requested profile code.
            if (id.HasValue)
            {
                model = _service.GetById(id.Value, CurrentLanguage);
            }
            else
            {
                model = new RecruitEmployeeContactModel();
                model.RecruitEmployeeCode = employeeCode;
            }
            // Covers both branches: a missing record gives a null code, which never equals the
            // int, and a record on another profile differs, so both show the unauthorized view.
            if (model?.RecruitEmployeeCode != CurrentRecruitEmployeeCode())
                return View("Security/UnAuthorizedForeigner");
            ViewBag.ContactTypes = _lookupService.GetContactTypes();

            return Request.IsAjaxRequest() ? PartialView(model) : View(model);

        }

        /// <summary>
        /// Save
        /// </summary>
        /// <param name="model">model data</param>
        [HttpPost]
        public ActionResult Save(RecruitEmployeeContactModel model)
        {
            if (!AppSettings.ModulesLicenses[global::Models.Base.SystemModules.Recruitment])
                return View("Security/UnAuthorizedForeigner");

            // Binding errors return early as JSON with the collected messages, before any format
            // checks run.
            if (!ModelState.IsValid)
                return Json(new { result = false, msg = GetModelError() });

            // Contact type 4 must match the email pattern, and every other type must match the
            // phone-number pattern. For example, type 4 with a value that fails the email pattern
            // returns EmailInvalid.
            if (model.ContactTypeCode != 4 && !Regex.IsMatch(model.ContactValue, CommonPatternRes.AllPhoneNumber))
                return Json(new { result = false, msg = ValidationMessageRes.NumberInvalid });
            else if (model.ContactTypeCode == 4 && !Regex.IsMatch(model.ContactValue, CommonPatternRes.Email))
                return Json(new { result = false, msg = ValidationMessageRes.EmailInvalid });

            // The posted profile code must be the applicant's own. On edit, the stored record's
            // profile must match too, so a contact on another profile cannot be changed by posting
            // its id together with one's own profile code.
            if (model.RecruitEmployeeCode != CurrentRecruitEmployeeCode() || (model.RecruitEmployeeContactCode.HasValue &&
                _service.GetById(model.RecruitEmployeeContactCode.Value, CurrentLanguage)?.RecruitEmployeeCode != model.RecruitEmployeeCode))
                return View("Security/UnAuthorizedForeigner");

            bool isEdit = model.RecruitEmployeeContactCode != null;
            RecruitEmployeeContactModel oldRecord = null;
            // The pre-edit copy is read before Save so the audit log holds the replaced values. On
            // insert it stays null, which LogDataSave takes to mean an insert.
            if (isEdit && AppSettings.AuditingDataEnabled)
            {
                oldRecord = _service.GetById(model.RecruitEmployeeContactCode.Value, CurrentLanguage);
            }
            try
            {
                _service.Save(model);
                bool result;
                string msg;
                // An OperationResult above zero means saved. -1 is also treated as success but
                // uses the message saying the default flag was changed.
                if (_service.OperationResult > 0 || _service.OperationResult == -1)
                {
                    result = true;
                    msg = _service.OperationResult == -1 ? RecruitEmployeeRes.SaveSuccessWithIsDefaultChange : ValidationMessageRes.SaveSuccess;

                    if (AppSettings.AuditingDataEnabled)
                    {
                        // The saved state is reloaded for the log; GetValueOrDefault passes 0 when
                        // the model has no contact code.
                        var newRecord = _service.GetById(model.RecruitEmployeeContactCode.GetValueOrDefault(), CurrentLanguage);
                        LogDataSave(newRecord, oldRecord);
                    }
                }
                else
                {
                    result = false;
                    // Zero and any negative result reaching this point report SaveFailed.
                    switch (_service.OperationResult)
                    {
                        case -1:
                            msg = RecruitEmployeeRes.MsgIsDefaultDuplicated;
                            break;
                        default:
                            msg = ValidationMessageRes.SaveFailed;
                            break;
                    }
                }
                return Json(new { result, msg });

            }
            catch (Exception ex)
            {
                // Exceptions are logged and turned into the general-error JSON below instead of
                // propagating to the caller.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Employee Contact Error", true);
            }

            return Json(new { result = false, msg = ValidationMessageRes.GeneralError });
        }

        private void LogDataSave(RecruitEmployeeContactModel newEntity, RecruitEmployeeContactModel oldEntity)
        {

            // Everything the worker needs is read here, before the thread starts, and captured by
            // the lambda. The thread's parameter t is not used, since Start is called without an
            // argument.
            var request = HttpContext.Request;
            var userCode = CurrentUser.ForeignerUserCode;
            var connectionString = ERPWeb.Helper.CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection;
            var loggingConnectionString = ERPWeb.Helper.CommonHelper.CurrentForeignerSelectedBranch.BranchLogConnection;
            var thread = new Thread(new ParameterizedThreadStart((t) =>
            {

                // A null old entity selects the insert remarks and AuditTypes.Insert; otherwise
                // the entry is an update holding both old and new states.
                var log = new LoggingModel
                {
                    OldEntity = oldEntity,
                    NewEntity = newEntity,
                    Remarks = oldEntity == null ? "Inserting Recruit Employee Contact" : "Updating Recruit Employee Contact",
                    RemarksAr = oldEntity == null ? "إضافة  بيانات التواصل للمتقدم الى الوظيفة " : "تعديل بيانات التواصل  للمتقدم الى الوظيفة "
                    ,
                    AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update
                };
                LogAsync(request, userCode, new List<LoggingModel> { log }, connectionString, loggingConnectionString);
            }));

            // IsBackground means this thread won't keep the process running; the action returns
            // without waiting for the log write.
            thread.IsBackground = true;
            thread.Start();
        }

        #endregion

        #region Delete

        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="id">identifier</param>
        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!AppSettings.ModulesLicenses[global::Models.Base.SystemModules.Recruitment])
                return View("Security/UnAuthorizedForeigner");

            // Only a contact on the applicant's own profile may be deleted. An unknown id yields
            // null, which never equals the int code, so it is refused.
            if (_service.GetById(id, CurrentLanguage)?.RecruitEmployeeCode != CurrentRecruitEmployeeCode())
                return View("Security/UnAuthorizedForeigner");

            RecruitEmployeeContactModel oldRecord = null;
            if (AppSettings.AuditingDataEnabled)
            {
                oldRecord = _service.GetById(id, CurrentLanguage);
            }
            try
            {
                _service.Remove(id);
                bool result;
                string msg;
                // Only a positive OperationResult counts as deleted; unlike Save, -1 is not
                // treated as success here.
                if (_service.OperationResult > 0)
                {
                    result = true;
                    msg = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    result = false;
                    msg = ValidationMessageRes.DeleteFailed;
                }
                // The delete is logged only when it succeeded, using the copy read before removal
                // because the record is gone afterwards.
                if (result && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldRecord);
                }
                return Json(new { result, msg });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Employee Contact Error", true);
            }

            return Json(new { result = false, msg = ValidationMessageRes.GeneralError });

        }

        /// <summary>
        /// Follows the same background-thread pattern as LogDataSave, but writes a single Remove
        /// entry holding only the old entity.
        /// </summary>
        private void LogDataDelete(RecruitEmployeeContactModel oldEntity)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.ForeignerUserCode;
            var connectionString = ERPWeb.Helper.CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection;
            var loggingConnectionString = ERPWeb.Helper.CommonHelper.CurrentForeignerSelectedBranch.BranchLogConnection;
            var thread = new Thread(new ParameterizedThreadStart((t) =>
            {

                var remarks = "Removing Recruit Employee Contact";
                var remarksAr = "حذف بيانات تواصل المتقدم الى الوظيفة ";

                var log = new List<LoggingModel>();
                log.Add(new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Remove
                });
                LogAsync(request, userCode, log, connectionString, loggingConnectionString);
            }));

            thread.IsBackground = true;
            thread.Start();
        }

        #endregion

        #endregion
    }
}
