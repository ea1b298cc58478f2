/*
 * Runs the admin screens for transaction (email) templates. It lists templates for a Kendo grid,
 * shows and saves the add/edit form, and deletes templates. It also manages which security users
 * hold a privilege on a template. Each action first checks a privilege through CheckAuthorization,
 * then builds a fresh repository from ConnectionString and CurrentLanguage, so no repository state
 * is shared between requests. Writes judge success from the repository's OperationResult after the
 * call and answer with JSON holding success and message. When AppSettings.AuditingDataEnabled is
 * set, before and after images are read around the write and passed to a background thread that
 * calls LogAsync.
 */
using BLL.AdminComm;
using BLL.Base;
using BLL.Common;
using ERPWeb.App_Start;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.AdminComm;
using Models.AdminComm.Resources;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Threading;


namespace ERPWeb.Areas.AdminComm.Controllers
{
    /// <summary>
    /// Takes CheckAuthorization, UnAuthorized, ConnectionString, LoggingConnectionString,
    /// CurrentUser, LogAsync and ConvertDataSourceRequestToPagingRequest from BaseController.
    /// </summary>
    public class TransactionTemplateController : BaseController
    {
        /// <summary>
        /// Renders only the grid page, whose rows arrive later through TransactionTemplate_Read. A
        /// failed privilege check renders the UnAuthorized view instead.
        /// </summary>
        [Audit]
        public ActionResult Index()
        {

            AdminCommPrivileges priv = AdminCommPrivileges.ViewTransactionTemplate;

            if (!CheckAuthorization((int)priv))
            {
                return View(UnAuthorized);
            }

            return View();
        }

        /// <summary>
        /// The Kendo request's paging, sorting and filtering become a PagingRequest, so Total is
        /// the repository's full match count, not the number of rows on this page. A null
        /// srchEmailTemplateTypeCode is passed through unchanged, and this action makes no
        /// privilege check.
        /// </summary>
        public ActionResult TransactionTemplate_Read([DataSourceRequest] DataSourceRequest request, int? srchEmailTemplateTypeCode)
        {
            TransactionTemplateRepository _TransactionTemplateRepository = new TransactionTemplateRepository(ConnectionString, CurrentLanguage);

            PagingResult<TransactionTemplateModel> Result = _TransactionTemplateRepository.GetAll(srchEmailTemplateTypeCode, ConvertDataSourceRequestToPagingRequest(request));


            DataSourceResult Res = new DataSourceResult { Data = Result.Items, Total = Result.Count };
            return Json(Res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// One action serves both add and edit. A present id requires the Edit privilege and loads
        /// that template; a missing id requires Add and shows an empty model.
        /// </summary>
        public ActionResult Save(int? id)
        {
            AdminCommPrivileges priv = id.HasValue ? AdminCommPrivileges.EditTransactionTemplate : AdminCommPrivileges.AddTransactionTemplate;

            if (!CheckAuthorization((int)priv))
            {
                return View(UnAuthorized);
            }

            TransactionTemplateModel Model;
            TransactionTemplateRepository _TransactionTemplateRepository = new TransactionTemplateRepository(ConnectionString, CurrentLanguage);
            if (id.HasValue)
            {
                Model = _TransactionTemplateRepository.GetById(id.Value);
            }
            else
            {
                Model = new TransactionTemplateModel();
            }

            // Ajax callers get the form as a partial view, and direct navigation gets the full
            // view.
            if (Request.IsAjaxRequest())
            {
                return PartialView(Model);
            }
            return View(Model);
        }

        [HttpPost]
        public ActionResult Save(TransactionTemplateModel model)
        {
            // Saving checks its own SaveTransactionTemplate privilege, separate from the Add or
            // Edit privilege that opened the form.
            if (!CheckAuthorization((int)AdminCommPrivileges.SaveTransactionTemplate))
            {
                return View(UnAuthorized);
            }

            // Validation errors come back as JSON with success false, so the client must read the
            // success flag rather than the HTTP status.
            if (!ModelState.IsValid)
            {
                return Json(new { success = false, message = GetModelError() });
            }

            bool success;
            string message;
            TransactionTemplateRepository _TransactionTemplateRepository = new TransactionTemplateRepository(ConnectionString, CurrentLanguage);
            // isNew is true when the posted model already carries a TransactionTemplateCode. It
            // only decides whether the before-image is read, so oldEntity stays null on inserts
            // and the audit entry becomes an Add.
            bool isNew = model.TransactionTemplateCode.HasValue;

            TransactionTemplateModel oldEntity = null;
            if (isNew && AppSettings.AuditingDataEnabled)
            {
                oldEntity = _TransactionTemplateRepository.GetById(model.TransactionTemplateCode.Value);
            }
            try
            {
                // A true result from ValidateIsDefaultByEmailTemplateTypeCode blocks the save. The
                // edit path also passes the template's own code. Either blocked path returns
                // MsgCannotSaveManyDefaultTemplate at once, without writing anything.
                if (model.TransactionTemplateCode.HasValue)
                {
                    success = !_TransactionTemplateRepository.ValidateIsDefaultByEmailTemplateTypeCode(model.EmailTemplateTypeCode, model.IsDefault, model.TransactionTemplateCode.Value);
                    if (success)
                        _TransactionTemplateRepository.Edit(model);
                    else
                    {
                        return Json(new { success, message = TransactionTemplateRes.MsgCannotSaveManyDefaultTemplate });
                    }
                }
                else
                {
                    // On add, the code returned by Add is stored on the model so the after-image
                    // can be reloaded by code for the audit log.
                    success = !_TransactionTemplateRepository.ValidateIsDefaultByEmailTemplateTypeCode(model.EmailTemplateTypeCode, model.IsDefault);
                    if (success)
                        model.TransactionTemplateCode = _TransactionTemplateRepository.Add(model);
                    else
                    {
                        return Json(new { success, message = TransactionTemplateRes.MsgCannotSaveManyDefaultTemplate });
                    }

                }
                // Success comes from OperationResult: a value above zero counts as saved, and zero
                // or below gives SaveFailed.
                if (_TransactionTemplateRepository.OperationResult > 0)
                {
                    success = true;
                    message = ValidationMessageRes.SaveSuccess;
                    if (AppSettings.AuditingDataEnabled)
                    {
                        // The after-image is reloaded with GetById rather than taken from the
                        // posted model.
                        TransactionTemplateModel newEntity = _TransactionTemplateRepository.GetById(model.TransactionTemplateCode.Value);
                        this.LogDataSave(newEntity, oldEntity);
                    }
                    
                }
                else
                {
                    success = false;
                    message = ValidationMessageRes.SaveFailed;
                }
            }
            catch (Exception exc)
            {
                // Any exception thrown inside the try is logged with its full text and reported to
                // the client only as GeneralError.
                success = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(exc.ToString(), LogInterface.LogCategory.Web, "Save Transaction Template Error");
            }
            return Json(new { success, message });
        }

        /// <summary>
        /// Writes the insert or update audit entry on a separate thread so the response does not
        /// wait for it. The request, user code and connection strings are read into locals first,
        /// while the request is still being handled, and the closure captures those values.
        /// </summary>
        private void LogDataSave(TransactionTemplateModel newEntity, TransactionTemplateModel oldEntity)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string strConnectionString = ConnectionString;
            string strLoggingConnectionString = LoggingConnectionString;
            var thread = new Thread(delegate (object t)
            {
                LoggingModel model = new LoggingModel();
                model.OldEntity = oldEntity;
                model.NewEntity = newEntity;
                // A null oldEntity marks the entry as an Add with insert remarks; otherwise it is
                // an Update. oldEntity is null on every insert.
                model.Remarks = oldEntity == null ? "Inserting Email Template " : "Updating Email Template";
                model.RemarksAr = oldEntity == null ? "إضافة نماذج البريد الالكترونى " : "تعديل نماذج البريد الالكترونى";
                model.AuditType = oldEntity == null ? AuditTypes.Add : AuditTypes.Update;

                LogAsync(request, userCode, SystemMenus.TransactionTemplate, new List<LoggingModel> { model }, strConnectionString, strLoggingConnectionString);
            });
            // IsBackground lets the process exit without waiting for this thread.
            thread.IsBackground = true;
            thread.Start();
        }
        [HttpPost]
        public ActionResult Delete(int id)
        {
            // Delete checks its own DeleteTransactionTemplate privilege.
            if (!CheckAuthorization((int)AdminCommPrivileges.DeleteTransactionTemplate))
            {
                return View(UnAuthorized);
            }

            bool success;
            string message;
            TransactionTemplateRepository _TransactionTemplateRepository = new TransactionTemplateRepository(ConnectionString, CurrentLanguage);
            TransactionTemplateModel oldEntity = null;
            // The before-image has to be read ahead of the delete, because it is the only record
            // of the row that goes into the log.
            if (AppSettings.AuditingDataEnabled)
            {
                oldEntity = _TransactionTemplateRepository.GetById(id);
            }
            try
            {
                _TransactionTemplateRepository.Delete(id);
                if (_TransactionTemplateRepository.OperationResult > 0)
                {
                    success = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    success = false;
                    // A non-positive OperationResult selects the message: -1 maps to
                    // MsgCannotDeleteDefaultTemplate, -2 to MsgEmailTemplateRelatedToLevel, and
                    // any other value, such as 0, to DeleteFailed.
                    switch (_TransactionTemplateRepository.OperationResult)
                    {
                        case -1:
                            message = TransactionTemplateRes.MsgCannotDeleteDefaultTemplate;
                            break;
                        case -2:
                            message = TransactionTemplateRes.MsgEmailTemplateRelatedToLevel;
                            break;
                        default:
                            message = ValidationMessageRes.DeleteFailed;
                            break;

                    }
                }
            }
            catch (Exception exc)
            {
                success = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(exc.ToString(), LogInterface.LogCategory.Web, "Delete Email Template Error");
            }
            // The audit entry is written only after a confirmed delete, so refused or failed
            // deletes leave no log.
            if (success && AppSettings.AuditingDataEnabled)
            {
                this.LogDataDelete(oldEntity);
            }
            return Json(new { success, message });

        }

        /// <summary>
        /// Logs one Delete entry that has only OldEntity set, with NewEntity left empty, on a
        /// background thread like the save log.
        /// </summary>
        private void LogDataDelete(TransactionTemplateModel oldEntity)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string strConnectionString = ConnectionString;
            string strLoggingConnectionString = LoggingConnectionString;
            var thread = new Thread(delegate (object t)
            {
                string remarks = "Removing Transaction Template";
                string remarksAr = "حذف  قالب المعاملات ";
                List<LoggingModel> oldNewList = new List<LoggingModel>();

                oldNewList.Add(new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Delete
                });


                LogAsync(request, userCode, SystemMenus.TransactionTemplate, oldNewList, strConnectionString, strLoggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Lists the users of the chosen groups at the current user's location, each with their
        /// privilege on this template and type.
        /// </summary>
        public ActionResult SecurityUserTemplatePrivilege_Read([DataSourceRequest] DataSourceRequest request, List<int> groupIdz, int transactionTemplateCode, int emailTemplateTypeCode)
        {
            if (groupIdz == null)
            {
                // A null groupIdz short-circuits to an empty plain JSON array, not a
                // DataSourceResult like the normal path returns.
                return Json(new List<SecurityUserTemplateModel>(), JsonRequestBehavior.AllowGet);
            }
            SecurityUserRepository _SecurityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            var users = _SecurityUserRepository.GetUsersByGroupIdz((int)CurrentUser.LocationCode, groupIdz);

            SecurityUserTemplateRepository _SecurityUserTemplateRepository = new SecurityUserTemplateRepository(ConnectionString, CurrentLanguage);
            var list = _SecurityUserTemplateRepository.GetUserTemplatePrivilage(users, transactionTemplateCode, emailTemplateTypeCode);
            // Kendo's ToDataSourceResult applies the grid's paging, sorting and filtering to the
            // list the repository returned.
            return Json(list.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds the privilege screen. ViewBag.Groups holds every security group, and
        /// ViewBag.UserGroups holds the groups of the users who already hold the template.
        /// </summary>
        public ActionResult TemplatePrivilege(int transactionTemplateCode, int emailTemplateTypeCode)
        {
            AdminCommPrivileges priv = AdminCommPrivileges.TransactionTemplatePrivilege;

            if (!CheckAuthorization((int)priv))
            {
                return View(UnAuthorized);
            }

            SecurityGroupRepository _SecurityGroupRepository = new SecurityGroupRepository(ConnectionString, CurrentLanguage);
            ViewBag.Groups = _SecurityGroupRepository.GetAll();
            SecurityUserTemplateRepository _SecurityUserTemplateRepository = new SecurityUserTemplateRepository(ConnectionString, CurrentLanguage);

            List<SecurityUserTemplateModel> userTemplates = _SecurityUserTemplateRepository.GetSecurityUserListByTemplateCode(transactionTemplateCode, emailTemplateTypeCode);

            // UserGroups stays an empty string when no user holds the template and otherwise takes
            // whatever GetGroupsBySecurityUserList returns, so the view must cope with both.
            ViewBag.UserGroups = "";
            if (userTemplates.Count > 0)
            {
                List<int> users = userTemplates.Select(p => p.SecurityUserCode).ToList();
                ViewBag.UserGroups = _SecurityGroupRepository.GetGroupsBySecurityUserList(users);
            }
            TransactionTemplateRepository _TransactionTemplateRepository = new TransactionTemplateRepository(ConnectionString, CurrentLanguage);
            TransactionTemplateModel model = _TransactionTemplateRepository.GetTemplateDetail(transactionTemplateCode);
            // As in Save, Ajax callers get a partial view of the template detail, and others get
            // the full view.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);
        }

        /// <summary>
        /// Saves the posted user privileges for a template in one repository call. The template and
        /// type codes come from the first element only, so every element is expected to refer to
        /// the same template.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult SaveUserTemplatePrivilege(List<SecurityUserTemplateModel> userTransactionTemplateLst)
        {
            if (!CheckAuthorization((int)AdminCommPrivileges.TransactionTemplatePrivilege))
            {
                return View(UnAuthorized);
            }

            try
            {
                List<SecurityUserTemplateModel> savedUserTypeLevels = null;
                SecurityUserTemplateRepository _SecurityUserTemplateRepository = new SecurityUserTemplateRepository(ConnectionString, CurrentLanguage);
                if (AppSettings.AuditingDataEnabled)
                {
                    // With auditing on, this reads element zero before saving. An empty or null
                    // list then throws, and the catch below turns that into success false.
                    savedUserTypeLevels = _SecurityUserTemplateRepository.GetUserUserTemplateForLog(userTransactionTemplateLst[0].TransactionTemplateCode, userTransactionTemplateLst[0].EmailTemplateTypeCode);
                }
                _SecurityUserTemplateRepository.SaveUserTemplatePrivilege(userTransactionTemplateLst);
                // As elsewhere, only an OperationResult above zero counts as success.
                bool success = _SecurityUserTemplateRepository.OperationResult > 0;
                if (success && AppSettings.AuditingDataEnabled)
                {
                    var savedUserTypeLevelsForLog = _SecurityUserTemplateRepository.GetUserUserTemplateForLog(userTransactionTemplateLst[0].TransactionTemplateCode, userTransactionTemplateLst[0].EmailTemplateTypeCode);
                    // The before and after lists go to the list overload of LogDataSave, not the
                    // single-template one.
                    this.LogDataSave(savedUserTypeLevelsForLog, savedUserTypeLevels);
                }
                return Json(new { success });
            }
            catch (Exception exc)
            {
                LogInterface.WriteLog(exc.ToString(), LogInterface.LogCategory.Web, "Save User Email Template Privilege Error");
            }
            // Reached only after an exception; the error text is logged, and the client gets
            // success false with no message.
            return Json(new { success = false });
        }

        /// <summary>
        /// Logs a privilege change as a full replacement. Every previous row becomes a Delete entry
        /// and every current row an Add entry, all sharing the same remarks. For example, 3 old
        /// rows and 2 new rows give 5 entries, even when some rows did not change.
        /// </summary>
        private void LogDataSave(List<SecurityUserTemplateModel> newUserTypeLevels, List<SecurityUserTemplateModel> oldUserEmailTemplate)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string strConnectionString = ConnectionString;
            string strLoggingConnectionString = LoggingConnectionString;
            var thread = new Thread(delegate (object t)
            {
                string remarks = "Updating Transaction Template";
                string remarksAr = "تعديل قالب المعاملات";
                List<LoggingModel> oldNewList = new List<LoggingModel>();

                // Old rows are added before new rows, so in the list passed to LogAsync every
                // Delete entry comes before the Add entries.
                foreach (var x in oldUserEmailTemplate)
                {
                    oldNewList.Add(new LoggingModel
                    {
                        OldEntity = x,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Delete
                    });
                }
                foreach (var d in newUserTypeLevels)
                {
                    oldNewList.Add(new LoggingModel
                    {
                        NewEntity = d,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Add
                    });
                }

                LogAsync(request, userCode, SystemMenus.TransactionTemplate, oldNewList, strConnectionString, strLoggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }


        /// <summary>
        /// Resolves whom a privilege applies to. A given userId yields a one-item list and the
        /// group is ignored; otherwise every user of groupCode at the current user's location is
        /// read.
        /// </summary>
        private List<int> GetUsers(int groupCode, int? userId)
        {
            List<int> users = new List<int>();
            if (userId.HasValue)
            {
                users.Add(userId.Value);
            }
            else
            {
                SecurityUserRepository _SecurityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
                users = _SecurityUserRepository.GetUsersByGroup((int)CurrentUser.LocationCode, groupCode);
            }
            return users;
        }

        /// <summary>
        /// Offers only the SelfService and Request transaction codes as template types. OutputCache
        /// keeps the result for 60 seconds, so changes to these types can take up to a minute to
        /// appear.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetTransactionTemplateTypes()
        {
            List<int> templateTypeIDZ = new List<int>();
            templateTypeIDZ.Add((int)TransactionCode.SelfService);
            templateTypeIDZ.Add((int)TransactionCode.Request);
            TransactionTemplateRepository _TransactionTemplateRepository = new TransactionTemplateRepository(ConnectionString, CurrentLanguage);

            List<EmailTemplateTypeModel> Result = _TransactionTemplateRepository.GetTransactionTemplateTypeByIDz(templateTypeIDZ);
            return Json(Result, JsonRequestBehavior.AllowGet);
        }


    }
}
