/*
 * MVC controller for listing, adding, editing and deleting employee skill records. Every action
 * first checks a privilege and then builds a new EmployeeSkillRepository from the connection
 * string and current language. The POST actions answer with a JSON Tuple<bool, string>, which
 * serializes as Item1 (success) and Item2 (message). After each write, the outcome is read from
 * the repository's OperationResult. When AppSettings.AuditingDataEnabled is on, the pre-change
 * entity is captured before the write, and the audit entries are handed to LogAsync on background
 * threads so the response does not wait for logging.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using BLL.Common;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Kendo.Mvc.Extensions;
using Models.Base.Resources;
using Models.Common;
using Models.Common.Resources;
using Models.Logging;
using Models.Recruitment.Resources;

namespace ERPWeb.Controllers
{
    public class EmployeeSkillController : BaseController
    {
        #region Index
        [Audit]
        public ActionResult Index()
        {
            // Users without the View privilege get the UnAuthorized view instead of the grid page.
            if (!CommonHelper.CheckAuthorization((int)CommonPrivileges.View))
                return View(UnAuthorized);
            return View();
        }

        [Audit]
        public ActionResult EmployeeSkill_Read([DataSourceRequest] DataSourceRequest request)
        {
            // Kendo grid read endpoint: only rows for the current user's code are returned, and
            // ToDataSourceResult applies the grid's paging, sorting and filtering from the
            // request. AllowGet lets the grid fetch by GET.
            EmployeeSkillRepository _EmployeeSkillRepository = new EmployeeSkillRepository(ConnectionString, CurrentLanguage);

            return Json(_EmployeeSkillRepository.GetAllBycurentUser(CurrentUser.UserCode)
            .ToDataSourceResult(request), JsonRequestBehavior.AllowGet);

        }
        #endregion



        #region Add

        [Audit]
        public ActionResult Save(int? id)
        {
            // A null id means a new record, so the Add privilege is checked; any id checks Edit
            // instead. For example, Save(null) needs Add and Save(7) needs Edit, but both get the
            // same blank form below.
            CommonPrivileges Privileges = id == null ? CommonPrivileges.Add : CommonPrivileges.Edit;
            if (!CommonHelper.CheckAuthorization((int)Privileges))
                return View(UnAuthorized);
            // The UTC time is converted to client-local time; this value stamps CreationDate on
            // the blank model.
            DateTime CurrentDate = GetClientDateTime(DateTime.UtcNow);
            EmployeeSkillRepository _EmployeeSkillRepository = new EmployeeSkillRepository(ConnectionString, CurrentLanguage);
            SkillTypeRepository _EmployeeSkillTypeRepository = new SkillTypeRepository(ConnectionString, CurrentLanguage);
            // Skill types for the form's dropdown are passed through ViewBag.ViewBegSkillType.
            ViewBag.ViewBegSkillType = _EmployeeSkillTypeRepository.GetAll();
            var model = new EmployeeSkillModel();
            model.CreationDate = CurrentDate;
            model.CreatedBy = CurrentUser.UserCode;

            // Ajax callers get a partial view to place inside an existing page; direct navigation
            // gets the full view.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);



        }

        [Audit]
        [HttpPost]
        public ActionResult Save(EmployeeSkillModel model)
        {
            if (!CommonHelper.CheckAuthorization((int)CommonPrivileges.Modify))
                return View(UnAuthorized);

            // An invalid model is rejected with the collected model errors before any database
            // call.
            if (!ModelState.IsValid)
                return Json(new Tuple<bool, string>(false, GetModelError()));
            ModelState.Clear();

            EmployeeSkillRepository _EmployeeSkillRepository = new EmployeeSkillRepository(ConnectionString, CurrentLanguage);
            try
            {
                // ValidateAddEmployeeSkills returning -1 means the skill is already selected for
                // this employee. The add is refused, and the message is filled with the skill type
                // name and employee code.
                var EmplSkillCode = _EmployeeSkillRepository.ValidateAddEmployeeSkills(model);
                if (EmplSkillCode == -1)
                {
                    bool SaveSucc = false;
                    String SaveMessage;
                    SaveMessage = string.Format(RecruitEmployeeSkillRes.MsgThisSkillHasBeenSelected, model.SkillTypeName, model.EmployeeCode);
                    return Json(new Tuple<bool, string>(SaveSucc, SaveMessage));
                }
                // The new key is stored on the model, but success is judged by OperationResult
                // rather than by this returned value.
                model.EmployeeSkillCode = _EmployeeSkillRepository.Add(model);

                if (_EmployeeSkillRepository.OperationResult > 0)
                {
                    bool SaveSuccessful = true;
                    String SaveMessage;
                    SaveMessage = ValidationMessageRes.SaveSuccess;




                    //Check if Auditing data enabled.
                    if (AppSettings.AuditingDataEnabled)
                    {
                        // Every row that GetAllEmployeeLog returns for the creator and employee
                        // becomes a separate Add audit entry.
                        var AllEmployeeSkillLog = _EmployeeSkillRepository.GetAllEmployeeLog(model.CreatedBy, model.EmployeeCode);
                        LogAddDataSave(AllEmployeeSkillLog);
                    }



                    return Json(new Tuple<bool, string>(SaveSuccessful, SaveMessage));
                }
                else
                {
                    bool saveSuccessful = false;
                    string saveMessage;
                    saveMessage = ValidationMessageRes.SaveFailed;
                    return Json(new Tuple<bool, string>(saveSuccessful, saveMessage));
                }

            }
            catch (Exception ex)
            {
                // The full exception text goes only to the log; the client always gets the generic
                // error message.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Save Employee Skill Error", false);
                return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
            }

        }

        #endregion


        #region Edit

        [Audit]
        public ActionResult Edit(int? id)
        {
            CommonPrivileges Privileges = CommonPrivileges.Edit;
            if (!CommonHelper.CheckAuthorization((int)Privileges))
                return View(UnAuthorized);
            DateTime CurrentDate = GetClientDateTime(DateTime.UtcNow);
            EmployeeSkillRepository _EmployeeSkillRepository = new EmployeeSkillRepository(ConnectionString, CurrentLanguage);
            // A missing id is looked up as 0.
            var model = _EmployeeSkillRepository.GetById(id ?? 0);
            model.ModificationDate = CurrentDate;
            model.ModifiedBy = CurrentUser.UserCode;
            model.ModifiedBy = CurrentUser.UserCode;
            model.ModificationDate = CurrentDate;

            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);

        }


        [Audit]
        [HttpPost]
        public ActionResult Edit(EmployeeSkillModel model)
        {
            if (!CommonHelper.CheckAuthorization((int)CommonPrivileges.Modify))
                return View(UnAuthorized);
            if (!ModelState.IsValid)
            {
                return Json(new Tuple<bool, string>(false, GetModelError()));

            }
            // A model without EmployeeSkillCode is not treated as an edit, so no old entity is
            // fetched for it. The old entity must be read here, before Edit runs, or the audit
            // would record the already-changed row.
            var IsEditing = model.EmployeeSkillCode != null;
            EmployeeSkillModel oldEntity = null;
            EmployeeSkillRepository _EmployeeSkillRepository = new EmployeeSkillRepository(ConnectionString, CurrentLanguage);
            if (IsEditing && AppSettings.AuditingDataEnabled)
            {
                //Get Old Entity for Auditing
                oldEntity = _EmployeeSkillRepository.GetById(model.EmployeeSkillCode.Value);
            }

            try
            {

                // OperationResult decides the answer: above 0 is success, -1 is a duplicate skill
                // for the employee, and anything else is a plain save failure.
                _EmployeeSkillRepository.Edit(model);
                if (_EmployeeSkillRepository.OperationResult > 0)
                {
                    var saveSuccessful = true;
                    string saveMessage;
                    saveMessage = ValidationMessageRes.SaveSuccess;


                    //Check if Auditing data enabled.
                    if (AppSettings.AuditingDataEnabled)
                    {
                        // A null code becomes 0 here. When oldEntity is null (auditing with no
                        // key), LogDataSave records the change as an Add rather than a Modify.
                        LogDataSave(model.EmployeeSkillCode.GetValueOrDefault(), oldEntity);
                    }

                    return Json(new Tuple<bool, string>(saveSuccessful, saveMessage));

                }
                else if (_EmployeeSkillRepository.OperationResult == -1)
                {
                    var saveSuccessful = false;
                    string saveMessage;
                    saveMessage = string.Format(RecruitEmployeeSkillRes.MsgThisSkillHasBeenSelected, model.SkillTypeName, model.EmployeeCode);
                    return Json(new Tuple<bool, string>(saveSuccessful, saveMessage));
                }
                else
                {
                    var saveSuccessful = false;
                    string saveMessage;
                    saveMessage = ValidationMessageRes.SaveFailed;
                    return Json(new Tuple<bool, string>(saveSuccessful, saveMessage));
                }

            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Edit Employee Skill Error", false);
                return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
            }
        }

        #endregion

        #region Delete

        [Audit]
        [HttpPost]
        public ActionResult Delete(int id)
        {
            // Deletion needs the Delete privilege and accepts POST only.
            if (!CommonHelper.CheckAuthorization((int)CommonPrivileges.Delete))
                return View(UnAuthorized);
            try
            {             
                EmployeeSkillRepository _EmployeeSkillRepository = new EmployeeSkillRepository(ConnectionString, CurrentLanguage);
                EmployeeSkillModel OldEntity = null;
                // The row is read before Delete runs, because the delete audit entry carries only
                // this prior state.
                if (AppSettings.AuditingDataEnabled)
                {
                    //Get Old Entity for Auditing
                    OldEntity = _EmployeeSkillRepository.GetById(id);
                }
                _EmployeeSkillRepository.Delete(id);

                bool Successful;
                string Message;
                if (_EmployeeSkillRepository.OperationResult > 0)
                {
                    Successful = true;
                    Message = ValidationMessageRes.DeleteSuccess;                
                }
                else
                {
                    Successful = false;
                    Message = ValidationMessageRes.DeleteFailed;
                }
                //Check if Auditing data enabled.
                if (Successful)
                {
                    if (AppSettings.AuditingDataEnabled)
                    {
                        LogDataDelete(OldEntity);
                    }
                }
                return Json(new Tuple<bool, string>(Successful, Message));

            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Delete Employee Skill Error", false);
                return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
            }
        }

        #endregion

        #region Log

        #region Save
        /// <summary>
        /// Log Add Operation
        /// </summary>
        /// <param name="newEntityList"></param>

        private void LogAddDataSave(List<EmployeeSkillModel> newEntityList)
        {
            // The request, user code and connection strings are copied into locals on the request
            // thread. The background delegate uses only these captured values, not controller
            // state.
            var httpRequest = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var logModelList = new List<LoggingModel>();
            // The thread is started without an argument, so the delegate's parameter t is always
            // null and unused.
            var threadLog = new System.Threading.Thread(delegate (object t)
            {
                foreach (var item in newEntityList)
                {
                    var EmployeeSkillLogData = new LoggingModel()
                    {
                        OldEntity = null,
                        NewEntity = item,
                        Remarks = "Inserting Employee Skill ",
                        RemarksAr = " اضافة مهارة موظف ",
                        AuditType = AuditTypes.Add
                    };
                    logModelList.Add(EmployeeSkillLogData);
                }
                LogAsync(httpRequest, userCode, SystemMenus.PrmEmployeeAcademicQualifications, logModelList, connectionString, loggingConnectionString);
            });
            // As a background thread, it does not keep the process alive, so pending log writes
            // can be dropped at shutdown.
            threadLog.IsBackground = true;
            threadLog.Start();
        }

        private void LogDataSave(int EmployeeSkillCode, EmployeeSkillModel oldEntity)
        {
            var httpRequest = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            EmployeeSkillRepository _EmployeeSkillRepository = new EmployeeSkillRepository(connectionString, CurrentLanguage);
            // The saved row is re-read synchronously, before the thread starts, so NewEntity
            // reflects the state just after the edit.
            var newEntity = _EmployeeSkillRepository.GetById(EmployeeSkillCode);
            var threadLog = new System.Threading.Thread(delegate (object t)
            {

                // A null oldEntity marks the entry as an Add with insert remarks; otherwise it is
                // a Modify with update remarks.
                var logModel = new LoggingModel()
                {
                    OldEntity = oldEntity,
                    NewEntity = newEntity,
                    Remarks = oldEntity == null ? "Inserting Employee Skill " : "Updating Employee Skill",
                    RemarksAr = oldEntity == null ? " اضافة مهارة موظف " : "تعديل مهارة موظف",
                    AuditType = oldEntity == null ? AuditTypes.Add : AuditTypes.Modify
                };
                var logModelList = new List<LoggingModel>()
                {
                    logModel
                };
                LogAsync(httpRequest, userCode, SystemMenus.PrmEmployeeAcademicQualifications, logModelList, connectionString, loggingConnectionString);

            });
            threadLog.IsBackground = true;
            threadLog.Start();
        }

        #endregion

        #region Delete
        private void LogDataDelete(EmployeeSkillModel oldEntity)
        {
            var httpRequest = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var threadLog = new System.Threading.Thread(delegate (object t)
            {


                var RemarksEng = "Removing Employee Skill";
                var RemarksAra = "حذف مهارة موظف";


                var loggingModelList = new List<LoggingModel>();
                // Delete entries set only OldEntity; NewEntity is left unset.
                loggingModelList.Add(new LoggingModel()
                {
                    OldEntity = oldEntity,
                    Remarks = RemarksEng,
                    RemarksAr = RemarksAra,
                    AuditType = AuditTypes.Delete
                });
                LogAsync(httpRequest, userCode, SystemMenus.PrmEmployeeAcademicQualifications, loggingModelList,
                    connectionString, loggingConnectionString);
            });
            threadLog.IsBackground = true;
            threadLog.Start();
        }
        #endregion

        #endregion


    }//End Class
}//End Namespace
