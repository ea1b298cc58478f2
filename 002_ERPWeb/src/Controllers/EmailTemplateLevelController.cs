/*
 * Assigns an email template to each template type per level and application module. Index and
 * Save(id) render the screens, and Levels_Read feeds a Kendo grid. ModuleTemplates builds one row
 * per template type for a module and level. The POST Save stores the posted dictionary, rereads
 * the level's assignments, and hands before/after lists to LogDataSave. LogDataSave classifies
 * them as updates, additions or removals and logs them on a background thread.
 */
using BLL.Base;
using BLL.Common;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace ERPWeb.Controllers
{
    public class EmailTemplateLevelController : BaseController
    {
        [Audit]
        public ActionResult Index()
        {
            // Permission 1030 gates viewing, 1031 the editing screens and 1032 saving.
            if (!CheckAuthorization(1030))
            {
                return View(UnAuthorized);
            }
            return View();
        }

        public ActionResult Levels_Read([DataSourceRequest] DataSourceRequest request)
        {
            var lookupRepo = new LookupRepository(ConnectionString, CurrentLanguage);
            // ToDataSourceResult applies the grid's paging, sorting and filtering from the
            // request. This action has no permission check.
            return Json(lookupRepo.GetLevels(CurrentLanguage, DropDownTextKinds.ArabicAndEnglish).ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public ActionResult Save(byte id)
        {
            if (!CheckAuthorization(1031))
            {
                return View(UnAuthorized);
            }
            var appModuleRepository = new AppModuleRepository(ConnectionString, CurrentLanguage);
            // Only modules licensed for the current user are offered, and the level code is passed
            // to the view through ViewBag.
            ViewBag.AppModules = appModuleRepository.GetLicensedAppModulesForEmailTemplate(CurrentUser.UserCode);
            ViewBag.LevelCode = id;
            return Request.IsAjaxRequest() ? (ActionResult)PartialView() : View();
        }

        public ActionResult ModuleTemplates(int id, byte levelCode)
        {
            if (!CheckAuthorization(1031))
            {
                return View(UnAuthorized);
            }
            var emailTemplateRepository = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            // Here id is the module and levelCode the level, so levelList holds the templates
            // already assigned for that pair.
            var levelList = emailTemplateRepository.GetEmailTemplatesByLevel(levelCode, id);
            var templateManagerList = new List<EmailTemplateLevelModel>();
            // Rows are driven by template types, not by existing assignments. For example, with
            // types A and B where only B has template 7, the rows are A:0 and B:7.
            foreach (var emailTemplateType in emailTemplateRepository.GetEmailTemplateTypes(id, CurrentUser.UserCode))
            {
                // SingleOrDefault throws if two assignments in levelList share a template type
                // code.
                var levelItem = levelList.SingleOrDefault(p => p.EmailTemplateTypeCode == emailTemplateType.EmailTemplateTypeCode);
                templateManagerList.Add(new EmailTemplateLevelModel
                {
                    EmailTemplateTypeName = CurrentLanguage == Languages.English ? emailTemplateType.Name : emailTemplateType.Arabic_Name,
                    EmailTemplateTypeCode = emailTemplateType.EmailTemplateTypeCode,
                    EmailTemplateCode = levelItem != null ? levelItem.EmailTemplateCode : 0
                });
            }
            ViewBag.EmailTemplates = emailTemplateRepository.GetEmailTemplatesDropDown();
            return Request.IsAjaxRequest() ? (ActionResult)PartialView(templateManagerList) : View(templateManagerList);
        }

        [HttpPost]
        public ActionResult Save(Dictionary<string, string> model)
        {
            if (!CheckAuthorization(1032))
            {
                return View(UnAuthorized);
            }
            bool resultFlag;
            string msg;
            try
            {
                using (var emailTemplateRepository = new EmailTemplateRepository(ConnectionString, CurrentLanguage))
                {
                    // This throws if the "LevelCode" key is missing or its value is not a number
                    // from 0 to 255. The catch below turns that into GeneralError.
                    byte levelCode = Convert.ToByte(model["LevelCode"]);
                    // The assignments are read before Save so the log can compare them against the
                    // saved state.
                    var oldEntityLst = emailTemplateRepository.GetEmailTemplateLevels(levelCode);
                    emailTemplateRepository.Save(model);
                    if (emailTemplateRepository.OperationResult > 0)
                    {
                        resultFlag = true;
                        msg = ValidationMessageRes.SaveSuccess;
                        var newEntityLst = emailTemplateRepository.GetEmailTemplateLevels(levelCode);
                        // Unlike the configuration screen, this logging does not depend on
                        // AppSettings.AuditingDataEnabled.
                        LogDataSave(newEntityLst, oldEntityLst);
                    }
                    else
                    {
                        resultFlag = false;
                        msg = ValidationMessageRes.SaveFailed;
                    }
                }
            }
            catch (Exception ex)
            {
                resultFlag = false;
                msg = ValidationMessageRes.GeneralError;
                // The full exception text goes to LogInterface, while the client only receives the
                // generic message.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Email Templates of Level Error");
            }
            return Json(new Tuple<bool, string>(resultFlag, msg));
        }

        private void LogDataSave(List<EmailTemplateLevelModel> newEntityLst, List<EmailTemplateLevelModel> oldEntityLst)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            var logs = new List<LoggingModel>();
            // The code lists are built on the request thread before the worker starts, and the
            // delegate uses them for the diff.
            var oldTemplateLevelCodelst = oldEntityLst.Select(p => p.EmailTemplateLevelCode).ToList();
            var newTemplateLevelCodelst = newEntityLst.Select(p => p.EmailTemplateLevelCode).ToList();
            var thread = new System.Threading.Thread(delegate (object t)
            {
                // Rows are matched by EmailTemplateLevelCode. With old {1,2} and new {2,3}, code 2
                // is logged as updated, 3 as added and 1 as removed.
                var updatedTemplateLevels = newEntityLst.Where(p => oldTemplateLevelCodelst.Contains(p.EmailTemplateLevelCode)).ToList();
                foreach (var updateEntity in updatedTemplateLevels)
                {
                    var oldEntity = oldEntityLst.FirstOrDefault(p => p.EmailTemplateLevelCode == updateEntity.EmailTemplateLevelCode);

                    logs.Add(new LoggingModel
                    {
                        NewEntity = updateEntity,
                        OldEntity = oldEntity,
                        Remarks = "Updating Email Template Level",
                        RemarksAr = "تعديل نماذج البريد الإلكتروني للمستويات ",
                        AuditType = AuditTypes.Updating
                    });
                }

                // New rows whose code was absent before are logged as additions with no old
                // entity.
                var addedTemplateLevels = newEntityLst.Where(p => !oldTemplateLevelCodelst.Contains(p.EmailTemplateLevelCode)).ToList();
                foreach (var addedNewEntity in addedTemplateLevels)
                {
                    logs.Add(new LoggingModel
                    {
                        NewEntity = addedNewEntity,
                        OldEntity = null,
                        Remarks = "Add Email Template Level",
                        RemarksAr = "إضافة نماذج البريد الإلكتروني للمستويات ",
                        AuditType = AuditTypes.Adding
                    });
                }
                // Old rows whose code no longer exists are logged as removals, and NewEntity is
                // left unset.
                var deletedTemplateLevels = oldEntityLst.Where(p => !newTemplateLevelCodelst.Contains(p.EmailTemplateLevelCode)).ToList();
                foreach (var deletedTemplateLevel in deletedTemplateLevels)
                {
                    logs.Add(new LoggingModel
                    {
                        OldEntity = deletedTemplateLevel,
                        Remarks = "Removing Email Template Level",
                        RemarksAr = "حذف نماذج البريد الإلكتروني للمستويات ",
                        AuditType = AuditTypes.Removing
                    });
                }
                // All three groups are sent together in one LogAsync call under the
                // EmailTemplateLevel menu.
                this.LogAsync(request, userCode, SystemMenus.EmailTemplateLevel, logs, connectionString, loggingConnectionString);
            })
            {
                // The action returns without waiting for this thread, and the thread does not keep
                // the process alive.
                IsBackground = true
            };
            thread.Start();
        }
    }
}
