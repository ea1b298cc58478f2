/*
 * Serves a privilege screen where an administrator grants and revokes screen privileges for a
 * security group, or for one user within a group. Index fills the page with groups and modules,
 * and LoadPrivilegeView returns the privilege grid as HTML inside JSON. Save and SaveChangeSelect
 * first clear the codes in a reset string and then add the codes in a privilege string; both
 * strings are comma-separated. The session carries state between calls: "firstModule", "UserID"
 * (set by SetSessionValue and read by SaveChangeSelect) and "ChangePrivList" (the baseline
 * ChangePrivilege stores for CheckChangePrivilege). Save can also send a notice mail before
 * writing, and when auditing is on it snapshots the details before and after the write and logs
 * the difference on a background thread.
 */
using BLL.Common;
using Models.Base;
using Models.Common;
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using System.Web.UI;
using System.Linq;
using ERPWeb.Helper;
using System.Threading;
using Models.Logging;
using System.Net.Mail;

namespace ERPWeb.Controllers
{
    /// <summary>
    /// Viewing actions check privilege code 1018 and saving actions check 1019 through
    /// CheckAuthorization. A caller without the privilege gets the UnAuthorized view instead of
    /// JSON.
    /// </summary>
    public class SecurityPrivilegeController : BaseController
    {

        /// <summary>
        /// Builds the initial page from the groups visible to the current user, the modules, and
        /// defaults for the first group and the first module. Ajax requests get the partial view,
        /// rendered without the layout.
        /// </summary>
        [Audit]
        public ActionResult Index()
        {
            if (CheckAuthorization(1018))
            {
                var securityGroupRepo = new SecurityGroupRepository(ConnectionString, CurrentLanguage);
                var groups = securityGroupRepo.GetAll(CurrentUser.UserCode);
                ViewBag.Groups = groups;
                // A null or empty group list leaves FirstGroupCode unset, and GetValueOrDefault
                // turns a null group code into 0.
                if (groups != null && groups.Any())
                {
                    var group = groups.First();
                    ViewBag.FirstGroupCode = group.SecurityGroupCode.GetValueOrDefault();
                }
                var securityRepo = new SecurityRepository(ConnectionString, CurrentLanguage);
                var modules = securityRepo.GetSystemMenusForPrivilege(CurrentUser.UserCode);
                ViewBag.Modules = modules;
                // firstModule always gets a value: the first module's menu code, or 0 when no
                // modules come back.
                if (modules != null && modules.Any())
                {
                    Session["firstModule"] = modules.First().SystemMenuCode;
                }
                else
                {
                    Session["firstModule"] = 0;
                }
                if (Request.IsAjaxRequest())
                {
                    return PartialView();
                }

                return View();
            }

            return View(UnAuthorized);
        }

        /// <summary>
        /// Returns the privilege grid for one group, or for one user within that group when userId
        /// is given, as rendered HTML in the content field. groups holds a single group number, not
        /// a list, because it goes through int.Parse.
        /// </summary>
        [HttpPost]
        public ActionResult LoadPrivilegeView(string groups, int? userId, int module = 0)
        {
            if (!CheckAuthorization(1018))
            {
                return View(UnAuthorized);
            }
            // Any exception in here, including int.Parse failing on a null or non-numeric groups,
            // turns into success=false with a fixed message instead of an error page.
            try
            {
                // The chosen module is stored before the privileges load, so it stays set even
                // when loading fails.
                Session["firstModule"] = module;
                var securityRepo = new SecurityRepository(ConnectionString, CurrentLanguage);
                List<SecurityPrivilegeModel> privileges;
                if (userId != null)
                {

                    privileges = securityRepo.GetSecurityUserPrivileges((int)userId, int.Parse(groups));
                }
                else
                {
                    privileges = securityRepo.GetSecurityGroupPrivileges(int.Parse(groups));
                }
                // ModulePrivileges is rendered to a string so the client can place the HTML it
                // receives in the JSON.
                return Json(new
                {
                    success = true,
                    value = "Privileges",
                    content = RenderRazorViewToString("ModulePrivileges", privileges)

                });
            }
            catch (Exception)
            {
                return Json(new
                {
                    success = false,
                    value = "Privileges",
                    content = "Load Module Privileges Failed"
                });
            }
        }

        /// <summary>
        /// Applies changes for a group or for a user. The choice between them comes from
        /// Session["UserID"], set by SetSessionValue, not from the userId argument. Empty entries
        /// are dropped when splitting, so "3,,5," yields 3 and 5.
        /// </summary>
        [HttpPost]
        public ActionResult SaveChangeSelect(string groups, string privilages, string privilagesReset, int? userId)
        {
            if (CheckAuthorization(1019))
            {
                if (groups != null)
                {

                    List<string> privList = (privilages ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    List<string> resetList = (privilagesReset ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    DateTime transDate = GetClientDateTime(DateTime.UtcNow);
                    int userCode = CurrentUser.UserCode;
                    var securityRepo = new SecurityRepository(ConnectionString, CurrentLanguage);
                    // Clears run before adds, so a code that appears in both lists ends up
                    // granted.
                    foreach (var reset in resetList)
                    {
                        if (Session["UserID"] != null)
                        {
                            securityRepo.ClearUserPrivilage(reset, Convert.ToInt32(Session["UserID"].ToString()));
                        }
                        else
                        {
                            securityRepo.ClearGroupPrivilage(reset, Convert.ToInt32(groups));
                        }
                    }
                    // privList is also empty when the string holds only commas, such as ",,". In
                    // that case this branch is skipped and Session["UserID"] keeps its old value.
                    if (!(string.IsNullOrEmpty(privilages) || privList.Count <= 0))
                    {
                        foreach (var privilege in privList)
                        {
                            if (Session["UserID"] != null)
                            {
                                securityRepo.AddUserPrivilege(Convert.ToInt32(groups), privilege, Convert.ToInt32(Session["UserID"].ToString()), transDate, userCode);
                            }
                            else
                            {
                                securityRepo.AddGroupPrivilege(Convert.ToInt32(groups), privilege, transDate, userCode);

                            }
                        }
                        // The session switches to the userId argument only after a non-empty save.
                        // The next call then targets that user, or the group if userId is null.
                        Session["UserID"] = userId;
                    }

                    return Json(new
                    {
                        success = true,
                        value = "Save",
                        content = "Save Group Module Privileges Succeded"
                    });
                }

                // Reached only when groups is null, and nothing is written.
                return Json(new
                {
                    success = false,
                    value = "Save",
                    content = "Save Group Module Privileges Failed"
                });
            }
            return View(UnAuthorized);
        }

        /// <summary>
        /// Tells the client whether the current selection differs from the baseline that
        /// ChangePrivilege stored. Except works as a set difference, so order and repeats don't
        /// count. A baseline of "1,2" against "2,1,1" gives false, while "1,2" against "2,3"
        /// removes 1, adds 3 and gives true. With no baseline in the session, the result is false.
        /// </summary>
        [HttpPost]
        public ActionResult CheckChangePrivilege(string privilages)
        {
            bool Checkchange = false;
            List<string> pivlist = (privilages ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            List<string> privListPerv = (List<string>)Session["ChangePrivList"];
            if (privListPerv != null)
            {
                List<string> removedPrivList = privListPerv.Except(pivlist).ToList();
                List<string> addedPrivList = pivlist.Except(privListPerv).ToList();
                if (removedPrivList.Count > 0 || addedPrivList.Count > 0)
                {
                    Checkchange = true;
                }
            }
            return Json(Checkchange);
        }

        /// <summary>
        /// Stores the selected user, or null for group mode. SaveChangeSelect later reads this
        /// value to choose between user and group privileges.
        /// </summary>
        [HttpPost]
        public ActionResult SetSessionValue(int? userId)
        {
            Session["UserID"] = userId;

            return Json(true);
        }

        /// <summary>
        /// Saves changes for a group or for one user in that group, taking the target from the
        /// userId argument. The steps run in order: optional audit snapshot, optional notice mail,
        /// clears and adds, then audit logging. If the mail call returns false, nothing is written
        /// and the result has success=false with no content.
        /// </summary>
        [HttpPost]
        public ActionResult Save(string groups, string privilages, string privilagesReset, int? userId)
        {
            if (CheckAuthorization(1019))
            {
                if (groups != null)
                {
                    List<string> privList = (privilages ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    List<string> resetList = (privilagesReset ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    var securityRepo = new SecurityRepository(ConnectionString, CurrentLanguage);
                    DateTime transDate = GetClientDateTime(DateTime.UtcNow);

                    int userCode = CurrentUser.UserCode;
                    List<SecurityGroupDetailModel> oldGroupLst = null;
                    List<SecurityUserDetailModel> oldUserSecurityDetail = null;
                    // The snapshot has to be read before any clear or add so the later comparison
                    // sees the old state. Only the user list or the group list is filled, matching
                    // the branch used when logging.
                    if (AppSettings.AuditingDataEnabled)
                    {
                        if (userId != null)
                        {
                            oldUserSecurityDetail = securityRepo.GetSecurityUserDetail((int)userId);
                        }
                        else
                        {
                            oldGroupLst = securityRepo.GetSecurityGroupDetail(Convert.ToInt32(groups));
                        }
                    }
                    var ConfigParameters = CommonHelper.GetConfigParameter(nameof(ConfigParametersNames.SendEmailAfterChangePrivilage));

                    // Stays true when mailing is switched off in config or for the current user,
                    // so the save still goes ahead.
                    var isSendMail = true;
                    if (Convert.ToBoolean(ConfigParameters.ConfigValue))
                    {
                        var configParam = CommonHelper.GetConfigParameter(ConfigParametersNames.MailSendAfterPrivilage.ToString());

                        String EmailTo = configParam.ConfigValue;
                        var emailTemplate = GetSendEmailAfterChangePrivilage(EmailTemplateCodes.EmailChangePrivilage, userId, groups);
                        // A user flagged IsGeneralPassword sends to the alternate address from
                        // config instead of the configured recipient.
                        if (CurrentUser.IsGeneralPassword)
                            EmailTo = CommonHelper.GetConfigParameter(ConfigParametersNames.AlternateReceiveEmail.ToString()).ConfigValue;


                        // PrimaryKey identifies the changed record for the mail call: the user
                        // number when a user is targeted, otherwise the group number.
                        int PrimaryKey = 0;
                        if (userId != null)
                        {
                            PrimaryKey = (int)userId;
                        }
                        else
                        {
                            PrimaryKey = Convert.ToInt32(groups);
                        }
                        MailAddress mailAddress = new MailAddress(EmailTo, "");

                        List<MailAddress> toMailAddresses = new List<MailAddress>();
                        toMailAddresses.Add(mailAddress);

                        // The return value of the mail call decides whether any privilege is
                        // written below.
                        if (toMailAddresses != null && toMailAddresses.Any() && CurrentUser.IsSendMail)
                            isSendMail = SendMailWithEmbeddedImagesAsync(ConnectionString, toMailAddresses, null, null, emailTemplate.Subject, emailTemplate.Body
                                , Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? ""), "ChangePrivilage", PrimaryKey, (int)MandatoryFile.ChangePrivilage);

                    }
                    if (isSendMail)
                    {
                        // Clearing comes before granting, so a code listed in both strings ends up
                        // granted.
                        foreach (var reset in resetList)
                        {
                            if (userId != null)
                            {
                                securityRepo.ClearUserPrivilage(reset, (int)userId);
                            }
                            else
                            {
                                securityRepo.ClearGroupPrivilage(reset, Convert.ToInt32(groups));
                            }
                        }

                        foreach (var privilage in privList)
                        {
                            if (userId != null)
                            {
                                securityRepo.AddUserPrivilege(Convert.ToInt32(groups), privilage, (int)userId, transDate, userCode);
                            }
                            else
                            {
                                securityRepo.AddGroupPrivilege(Convert.ToInt32(groups), privilage, transDate, userCode);
                            }
                        }
                    }
                    else
                    {
                        return Json(new
                        {
                            success = false,
                            value = "Save"
                        });
                    }

                    // Reads the same detail again after the write and passes the new and old lists
                    // to the logger, which compares them.
                    if (AppSettings.AuditingDataEnabled)
                    {
                        List<SecurityGroupDetailModel> newGroupLst = null;
                        List<SecurityUserDetailModel> newUserSecurityDetail = null;
                        if (userId != null)
                        {
                            newUserSecurityDetail = securityRepo.GetSecurityUserDetail((int)userId);
                            LogDataUserSave(newUserSecurityDetail, oldUserSecurityDetail);
                        }
                        else
                        {
                            newGroupLst = securityRepo.GetSecurityGroupDetail(Convert.ToInt32(groups));
                            LogDataGroupSave(newGroupLst, oldGroupLst);
                        }
                    }

                    return Json(new
                    {
                        success = true,
                        value = "Save",
                        content = "Save Group Module Privileges Succeded"
                    });


                }

                return Json(new
                {
                    success = false,
                    value = "Save",
                    content = "Save Group Module Privileges Failed"
                });
            }
            return View(UnAuthorized);

        }

        /// <summary>
        /// Fills the stored template for the notice mail. It uses the English and Arabic names of
        /// the changed user or group and of the current user, and replaces the template body with
        /// its Razor-parsed result. The template object itself is returned, carrying the new body.
        /// </summary>
        EmailTemplateModel GetSendEmailAfterChangePrivilage(EmailTemplateCodes emailTemplateCode, int? userId, string groups)
        {

            var securityRepo = new SecurityRepository(ConnectionString, CurrentLanguage);
            string userOrGroupName = string.Empty;
            string userOrGroupNameAr = string.Empty;
            // The target name comes from the user record when a user is given, otherwise from the
            // group record.
            if (userId != null)
            {
                var user = securityRepo.GetUserByCode((int)userId);
                userOrGroupName = user.Name;
                userOrGroupNameAr = user.Arabic_Name;
            }
            else
            {
                var group = securityRepo.GetSecurityGroup(Convert.ToInt32(groups));
                userOrGroupName = group.Name;
                userOrGroupNameAr = group.Arabic_Name;
            }
            SecurityUserModel CurrentSecUser = securityRepo.GetUserByCode(CurrentUser.UserCode);
            var EmailRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var Email = EmailRepo.GetEmailTemplate((int)emailTemplateCode);
            var emailFields = new SendMailAfterPrivilageFields();
            emailFields.ChangePrivilageByName = CurrentSecUser.Name;
            emailFields.ChangePrivilageByNameAr = CurrentSecUser.Arabic_Name;
            emailFields.UserOrGroupName = userOrGroupName;
            emailFields.UserOrGroupNameAr = userOrGroupNameAr;
            Email.Body = Email.Body.RazorParse(emailFields);
            return Email;
        }

        /// <summary>
        /// Writes audit records for a group's privilege details by comparing the lists on a
        /// background thread. A new entry with an old entry of the same PrivilegeID is logged as an
        /// update, a new entry without one as an insert, and an old entry missing from the new list
        /// as a delete. For example, old {5,7} and new {5,9} give update 5, insert 9 and delete 7.
        /// </summary>
        void LogDataGroupSave(List<SecurityGroupDetailModel> newEntityLst, List<SecurityGroupDetailModel> oldEntityLst)
        {
          
            // The request, user code and connection strings are copied into locals here, on the
            // request thread, so the background thread works only from these values.
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            List<LoggingModel> logs = new List<LoggingModel>();
            // Nothing is logged when both lists are empty. Otherwise at least one entry exists for
            // the First call below.
            if (newEntityLst.Count == 0 && oldEntityLst.Count == 0) return;
            var securityGroupRepo = new SecurityGroupRepository(connectionString, CurrentLanguage);
            // The group is looked up from the first entry, taken from the new list when it has any
            // and otherwise from the old list. Its name is then stamped onto every entry of both
            // lists.
            var curruntPrivilageGroup = securityGroupRepo.GetById(newEntityLst.Concat(oldEntityLst).First().SecurityGroupID);
            // The Arabic name is used when the current language is Arabic, otherwise the English
            // name.
            var groupName = CurrentLanguage == Languages.Arabic ? curruntPrivilageGroup.Arabic_Name : curruntPrivilageGroup.Name;
            newEntityLst.ForEach(x => x.GroupName = groupName);
            oldEntityLst.ForEach(x => x.GroupName = groupName);
            Thread logThread = new Thread(delegate (object t)
            {
                foreach (var newEntity in newEntityLst)
                {
                    var oldEntity = oldEntityLst.FirstOrDefault(p => p.PrivilegeID == newEntity.PrivilegeID);
                    logs.Add(new LoggingModel()
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = oldEntity == null ? "Inserting Security Group Detail" : "Updating Security Group Detail",
                        RemarksAr = oldEntity == null ? "إضافة صلاحيات الشاشات لمجموعه مستخدمين" : "تعديل صلاحيات الشاشات لمجموعه مستخدمين",
                        AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update
                    });
                }

                var PrivilegeIDz = newEntityLst.Select(x => x.PrivilegeID).ToList();
                // Removes the old entries already matched above, leaving only those logged as
                // deletes.
                oldEntityLst = oldEntityLst.Where(p => !PrivilegeIDz.Contains(p.PrivilegeID)).ToList();
                foreach (var oldEntity in oldEntityLst)
                {
                    logs.Add(new LoggingModel()
                    {
                        OldEntity = oldEntity,
                        Remarks = "Deleting Security Group Detail",
                        RemarksAr = "حذف صلاحيات الشاشات لمجموعه مستخدمين",
                        AuditType = AuditTypes.Delete,
                    });
                }

                LogAsync(request, userCode, SystemMenus.UserGroup, logs, connectionString, loggingConnectionString);
            });

            // A background thread does not keep the process alive, and the request returns without
            // waiting for the log write.
            logThread.IsBackground = true;
            logThread.Start();
        }

        /// <summary>
        /// Runs the same PrivilegeID comparison as LogDataGroupSave, but for one user's privilege
        /// details. Entries are stamped with the UserName of the user found from the first entry's
        /// SecurityUserID, with no choice by language.
        /// </summary>
        void LogDataUserSave(List<SecurityUserDetailModel> newEntityLst, List<SecurityUserDetailModel> oldEntityLst)
        {
            
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            List<LoggingModel> logs = new List<LoggingModel>();
            if (newEntityLst.Count == 0 && oldEntityLst.Count == 0) return;
            var securityUserRepo = new SecurityUserRepository(connectionString, CurrentLanguage);
            var currentUser = securityUserRepo.GetById(newEntityLst.Concat(oldEntityLst).First().SecurityUserID);
            var userName = currentUser.UserName;
            newEntityLst.ForEach(x => x.UserName = userName);
            oldEntityLst.ForEach(x => x.UserName = userName);
            Thread logThread = new Thread(delegate (object t)
            {
                foreach (var newEntity in newEntityLst)
                {
                    var oldEntity = oldEntityLst.FirstOrDefault(p => p.PrivilegeID == newEntity.PrivilegeID);
                    logs.Add(new LoggingModel()
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = oldEntity == null ? "Inserting Security User Detail" : "Updating Security User Detail",
                        RemarksAr = oldEntity == null ? "إضافة صلاحيات الشاشات للمستخدم" : "تعديل صلاحيات الشاشات للمستخدم",
                        AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update
                    });
                }

                var PrivilegeIDz = newEntityLst.Select(x => x.PrivilegeID).ToList();
                // Leaves only the old entries whose PrivilegeID no longer appears, and these are
                // logged as deletes.
                oldEntityLst = oldEntityLst.Where(p => !PrivilegeIDz.Contains(p.PrivilegeID)).ToList();
                foreach (var oldEntity in oldEntityLst)
                {
                    logs.Add(new LoggingModel()
                    {
                        OldEntity = oldEntity,
                        Remarks = "Deleting Security User Detail",
                        RemarksAr = "حذف صلاحيات الشاشات للمستخدم "
                        ,
                        AuditType = AuditTypes.Delete,
                    });
                }

                LogAsync(request, userCode, SystemMenus.UserGroup, logs, connectionString, loggingConnectionString);
            });
            // The log write runs after the response, on a thread that won't hold the process open.
            logThread.IsBackground = true;
            logThread.Start();

        }

        /// <summary>
        /// Stores the current selection as the baseline for CheckChangePrivilege. A null or empty
        /// string stores an empty list.
        /// </summary>
        [HttpPost]
        public ActionResult ChangePrivilege(string privilages)
        {

            List<string> listPriv = (privilages ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            Session["ChangePrivList"] = listPriv;

            return Json(true);
        }
    }
}
