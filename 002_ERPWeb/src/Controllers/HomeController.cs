/*
 * Serves the signed-in user's self-service pages. Index picks a landing page, and most other
 * actions render a partial view or a Kendo grid JSON feed for a single employee. That employee is
 * held in CurrentEmployeeCode, which lives in TempData between requests. Index and MyProfile reset
 * it to the user's own code, or switch it to a code from the user's UserEmployees list, and the
 * later partial and grid actions only read it. Preference actions (language, skin, authority, main
 * menu, location, compact mode) change the LoggedUser kept in Session. The save actions call
 * repositories, copy the chosen image to 0.Png in the employee's image folder, and, when auditing
 * is enabled, log before/after snapshots on a background thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using AutoMapper;
using BLL.AdminComm;
using BLL.Base;
using BLL.Common;
using BLL.Logging;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.App_Start;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Attendance;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Common.Resources;
using Models.Logging;
using Models.Personal;
using Models.Personal.Resources;
using Models.Recruitment.Resources;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using Models;

namespace ERPWeb.Controllers
{
    public class HomeController : BaseController
    {
        /// <summary>
        /// Employee whose data every partial and grid action in this controller shows.
        /// TempData.Peek reads the value without marking it for deletion, so it survives across the
        /// many follow-up AJAX requests a profile page makes. When nothing is stored yet, the
        /// getter falls back to the user's own employee code, or 0 if the user has none.
        /// </summary>
        private int CurrentEmployeeCode
        {
            get
            {
                object empcode = TempData.Peek("CurrentEmployeeCode");

                if (empcode == null)
                {
                    empcode = CurrentUser.EmployeeCode.GetValueOrDefault();
                }
                // Both the setter and the fallback store a boxed int, so this unboxing cast
                // matches what was stored.
                return (int)empcode;
            }
            set { TempData["CurrentEmployeeCode"] = value; }
        }

        /// <summary>
        /// True only when the employee being shown is the signed-in user's own employee record, and
        /// false while viewing another employee picked through empCode. Views read it from
        /// ViewBag.ShowMyEmployeeLink.
        /// </summary>
        private bool ShowMyEmployeeLink
        {
            get
            {
                return CurrentEmployeeCode == CurrentUser.EmployeeCode.GetValueOrDefault() ? true : false;
            }
        }


        /// <summary>
        /// Landing action after login. It checks the terms-and-conditions rule, settles which
        /// employee is shown, and then redirects to the user's default menu page when one is set
        /// and permitted. Otherwise it redirects to MyProfile.
        /// </summary>
        [Audit]
        [HandleError]
        public ActionResult Index(int? empCode)
        {
            // Without a session user, none of the CurrentUser members below can be read, so the
            // request goes back to the login page.
            if (CurrentUser == null)
                return Redirect(CommonHelper.LoginUrl);

            // Resets the shown employee to the user's own record on every landing, so a selection
            // left in TempData from an earlier visit does not carry over.
            CurrentEmployeeCode = CurrentUser.EmployeeCode.GetValueOrDefault();

            SecurityRepository securityRepository = new SecurityRepository(ConnectionString, CurrentLanguage);

            // ShowTermsAndConditions is read from configuration as text and converted to bool. The
            // first-login check below runs only when that setting is true.
            if (Convert.ToBoolean(CommonHelper.GetConfigParameter("ShowTermsAndConditions").ConfigValue))
            {
                //show terms and condition if first login & azure user
                if (securityRepository.IsFirstLogin(CurrentUser.UserName))
                {
                    // On a first login, only a user flagged IsGeneralPassword stays signed in. Any
                    // other first-login user is sent to Login/SignOut.
                    if (!CurrentUser.IsGeneralPassword)
                    {
                        return RedirectToAction("SignOut", "Login");
                    }
                }
            }

            // A requested empCode is honoured only when it is in the user's UserEmployees list.
            // Any other value is ignored and the user's own code is kept, while MyProfile returns
            // the unauthorized view in that case.
            if (empCode != null && CurrentUser.UserEmployees.Contains(empCode.GetValueOrDefault()))
            {
                CurrentEmployeeCode = empCode.GetValueOrDefault();
            }

            // Event date sent to the view is the current UTC time converted by the base
            // controller's GetClientDateTime.
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);

            ViewBag.EventDate = clientDateTime;

            ViewBag.IsMobileDevice = Request.Browser.IsMobileDevice;
            ViewBag.EmpCode = CurrentEmployeeCode;

            // When the main menu code is 9 and no default menu is saved, 132 is used as the
            // default menu code.
            int? defaultMenuCode = CurrentUser.DefaultMenuCode;
            if (CurrentUser.MainMenuCode == 9 && defaultMenuCode == null) defaultMenuCode = 132;
            if (defaultMenuCode != null)
            {
                SystemMenuModel systemMenuModel = securityRepository.GetSystemMenu(defaultMenuCode.GetValueOrDefault());
                // ControllerName is split on '/' and the first piece is never used. With two
                // pieces the second is the controller and there is no area. With three pieces the
                // second is the area and the third the controller. For example, "/Home" gives
                // controller Home with an empty area, and "/Personal/Employee" gives area Personal
                // with controller Employee.
                string[] controllerNameSplited = systemMenuModel.ControllerName.Split('/');

                string controllerName = controllerNameSplited.Length == 2 ? controllerNameSplited[1] : controllerNameSplited[2];
                string areaName = controllerNameSplited.Length == 2 ? string.Empty : controllerNameSplited[1];

                // The redirect happens only if the user holds the privilege for this menu under
                // the licensed modules in AppSettings.ModulesLicenses.
                bool hasAccess = securityRepository.
                    CheckPrivilegeByMenuCode(CurrentUser.UserCode, systemMenuModel.SystemMenuCode, AppSettings.ModulesLicenses);

                // Home pages other than MyProfile are excluded, so a default menu pointing at
                // Home/Index cannot redirect back into this action. Those cases fall through to
                // MyProfile.
                if (hasAccess && !(controllerName == "Home" && systemMenuModel.ActionName != "MyProfile"))
                    return RedirectToAction(systemMenuModel.ActionName, controllerName, new RouteValueDictionary { { "area", areaName } });
            }

            // Fallback for no default menu, no access, or an excluded Home page.
            return RedirectToAction("MyProfile");
        }

        /// <summary>
        /// Works out the current transaction period from the configured start day and returns its
        /// first day, with the last day returned through dtEndDate. If today's day is before the
        /// start day, the period began on that day last month; otherwise it began on that day this
        /// month. The end is always one month after the begin, minus one day. For example, with
        /// start day 25: on 10 March the result is 25 Feb to 24 Mar, and on 27 March it is 25 Mar
        /// to 24 Apr.
        /// </summary>
        private DateTime DtBeginDate(out DateTime dtEndDate, int startPeriod)
        {
            int PeriodTransactionStartDay = startPeriod;
            int monthBeginOfTrans;
            var dtNow = DateTime.Now;
            monthBeginOfTrans = Convert.ToInt32(dtNow.Day);

            DateTime dtBeginDate;
            // Today's day of the month is still before the start day, so the open period began in
            // the previous month.
            if (PeriodTransactionStartDay > monthBeginOfTrans)
            {
                dtNow = DateTime.Now;
                // The start day is first placed in the current month and then moved back one
                // month, so startPeriod must be a valid day in the current month for the DateTime
                // constructor.
                dtBeginDate = new DateTime(dtNow.Year, DateTime.Now.Month, PeriodTransactionStartDay);
                dtBeginDate = dtBeginDate.AddMonths(-1);
                dtNow = dtBeginDate.AddMonths(1);
                // End date is the day before the next period starts. With begin 25 Feb, this is 25
                // Mar minus one day, which is 24 Mar.
                dtEndDate = dtNow.AddDays(-1);
            }
            else
            {
                dtNow = DateTime.Now;
                var year = dtNow.Year;
                dtNow = DateTime.Now;
                // Start day has already been reached this month, so the period begins in the
                // current month and year.
                dtBeginDate = new DateTime(year, dtNow.Month, PeriodTransactionStartDay);
                dtNow = dtBeginDate.AddMonths(1);
                dtEndDate = dtNow.AddDays(-1);
            }

            return dtBeginDate;
        }
        /// <summary>
        /// Saves the chosen language for the user. Only when the repository reports success
        /// (OperationResult above 0) is the session user updated with the trimmed value. The
        /// browser is then sent back to the referring page.
        /// </summary>
        public ActionResult ChangeLanguage(string lang)
        {
            //Validate language
            if (!string.IsNullOrEmpty(lang))
            {
                SecurityRepository repository = new SecurityRepository(ConnectionString, CurrentLanguage);
                repository.ChangeLanguage(CurrentUser.UserCode, lang.Trim());
                // Keeps the session copy in step with the stored setting only after a successful
                // save, so a failed save leaves the current language unchanged.
                if (repository.OperationResult > 0)
                {
                    LoggedUser loggedUser = CurrentUser;
                    loggedUser.Lang = lang.Trim();
                    Session["LoggedUser"] = loggedUser;
                }
            }
            //return Redirect
            if (Request.UrlReferrer != null)
            {
                // The redirect is written straight to the response. A request with no Referer
                // header just gets the empty result below.
                Response.Redirect(Request.UrlReferrer.ToString());
            }
            return new EmptyResult();
        }

        /// <summary>
        /// Same flow as ChangeLanguage, but for the UI skin. The saved value is trimmed, and the
        /// session user is updated only when OperationResult is above 0.
        /// </summary>
        public ActionResult ChangeSkin(string skin)
        {
            //Validate skin
            if (!string.IsNullOrEmpty(skin))
            {
                SecurityRepository repository = new SecurityRepository(ConnectionString, CurrentLanguage);
                repository.ChangeSkin(CurrentUser.UserCode, skin.Trim());
                if (repository.OperationResult > 0)
                {
                    LoggedUser loggedUser = CurrentUser;
                    loggedUser.Skin = skin.Trim();
                    Session["LoggedUser"] = loggedUser;
                }

            }
            //return Redirect
            if (Request.UrlReferrer != null)
            {
                Response.Redirect(Request.UrlReferrer.ToString());
            }
            return new EmptyResult();
        }

        /// <summary>
        /// Switches the active authority for the user at the current location. The requested code
        /// must be one of the authorities the user holds at LocationCode, otherwise nothing
        /// changes. Both outcomes return the referrer URL as JSON, so the client simply navigates
        /// back.
        /// </summary>
        public ActionResult ChangeAuthority(int authorityCode)
        {
            LoggedUser loggedUser = CurrentUser;
            SecurityRepository repository = new SecurityRepository(ConnectionString, CurrentLanguage);
            var heldAuthorities = repository.GetUserAuthoritiesByLocation(loggedUser.UserCode, loggedUser.LocationCode);
            // A null list or a code not held at this location leaves the session untouched.
            if (heldAuthorities == null || !heldAuthorities.Any(a => a.AuthorityCode == authorityCode))
                return Json(new { ReturnUrl = Request.UrlReferrer });
            // Loads the authority details for the chosen code, marks the code as active, and
            // writes the user back to Session.
            loggedUser.UserAuthorities = repository.GetUserAuthority(authorityCode);
            loggedUser.UserAuthorityCode = authorityCode;
            Session["LoggedUser"] = loggedUser;
            return Json(new { ReturnUrl = Request.UrlReferrer });
        }

        /// <summary>
        /// Switches the user's main menu and redirects to that menu's default page when the user
        /// has one, has access to it, and the page names an action. In every other case, including
        /// any exception while resolving the page, it redirects to MyProfile.
        /// </summary>
        public ActionResult ChangeMenu(int mainMenuCode)
        {
            LoggedUser user = CurrentUser;
            SecurityRepository repository = new SecurityRepository(ConnectionString, CurrentLanguage);
            // The repository returns the user's default page for this parent menu. Here 0, not
            // null, is treated as "no default".
            int? defaultMenuCode = repository.GetDefaultForParentMenuForUser(CurrentUser.UserCode, mainMenuCode);

            user.MainMenuCode = mainMenuCode;
            // Same substitution as in Index: menu 9 with no default uses 132.
            if (mainMenuCode == 9 && defaultMenuCode == 0) defaultMenuCode = 132;


            try
            {
                // A null default compares as false, so a missing default skips straight to
                // MyProfile.
                if (defaultMenuCode > 0)
                {
                    SystemMenuModel systemMenuModel = repository.GetSystemMenu(defaultMenuCode.GetValueOrDefault());
                    // Same ControllerName split as in Index. A value with fewer than two pieces
                    // throws at the indexer, and the empty catch below turns that into the
                    // MyProfile fallback.
                    string[] controllerNameSplited = systemMenuModel.ControllerName.Split('/');

                    string controllerName = controllerNameSplited.Length == 2 ? controllerNameSplited[1] : controllerNameSplited[2];
                    string areaName = controllerNameSplited.Length == 2 ? string.Empty : controllerNameSplited[1];
                    bool hasAccess = repository.
                        CheckPrivilegeByMenuCode(CurrentUser.UserCode, systemMenuModel.SystemMenuCode, AppSettings.ModulesLicenses);

                    // Unlike Index, any controller is allowed here, including Home. The only extra
                    // requirement is a non-null action name.
                    if (hasAccess && systemMenuModel.ActionName != null)
                        return RedirectToAction(systemMenuModel.ActionName, controllerName, new RouteValueDictionary { { "area", areaName } });
                }
            }
            catch (Exception) { }
            return RedirectToAction("MyProfile");
        }

        /// <summary>
        /// Moves the user to another location and rebuilds every location-scoped list on the
        /// session user: authorities, the active authority, the CEO and AC authority codes,
        /// reachable employees, sections, departments and divisions. It then writes the user back
        /// to Session and returns the referrer URL as JSON.
        /// </summary>
        public ActionResult ChangeLocation(byte locationCode, bool isMain)
        {
            LoggedUser user = CurrentUser;
            user.LocationCode = locationCode;
            user.IsMainLocation = isMain;
            SecurityRepository repository = new SecurityRepository(ConnectionString, CurrentLanguage);
            // Both authority lists are reloaded for the new location code assigned just above.
            user.UserAuthorityLst = repository.GetUserAuthorityLst(CurrentUser.UserCode, user.LocationCode);
            var UserAuthoritiesByLocation = repository.GetUserAuthoritiesByLocation(CurrentUser.UserCode, locationCode);
            user.UserAuthorities = UserAuthoritiesByLocation;
            // A null authority list gives active authority 0. Otherwise the first authority
            // returned for the location becomes the active one.
            user.UserAuthorityCode = UserAuthoritiesByLocation?[0].AuthorityCode ?? 0;
            AuthorityRepository authorityRepository = new AuthorityRepository(ConnectionString, CurrentLanguage);
            //Get Authority by Location And Kind: CEO=1 & AC=2
            user.CEOAuthorityCode = authorityRepository.GetAuthorityByLocationAndKind(locationCode, 1);
            user.ACAuthorityCode = authorityRepository.GetAuthorityByLocationAndKind(locationCode, 2);
            //Get Employees From User Branch
            SecurityUserSectionRepository securityUserSectionRepository = new SecurityUserSectionRepository(ConnectionString, CurrentLanguage);

            // Only the employee codes are kept. Index and MyProfile check empCode against this
            // list.
            user.UserEmployees = securityUserSectionRepository.GetEmployeesByUser(
                                         CurrentUser.UserCode, locationCode)
                                  .Select(p => p.EmployeeCode).ToList();
            

            user.UserEmployeesFullOption = securityUserSectionRepository.GetUserEmployeesFullOption(
                                         CurrentUser.UserCode, locationCode)
                                  .ToList();
            // The user's own employee code is added to the full-option list, so their own record
            // is always in it when they have one.
            if (CurrentUser.EmployeeCode != null)
                user.UserEmployeesFullOption.Add(CurrentUser.EmployeeCode.GetValueOrDefault());
            
            user.UserSections = securityUserSectionRepository.GetSectionsByUser(
                                         CurrentUser.UserCode, locationCode)
                                  .Select(p => p.SectionCode).ToList();
            // Order matters here: departments are derived from the sections just loaded, and
            // divisions from those departments.
            user.UserDepartments = securityUserSectionRepository.GetDepartmentsByUserSections(user.UserSections);
            user.UserDivisions = securityUserSectionRepository.GetDivisionsByUserDepartments(user.UserDepartments);

            Session["LoggedUser"] = user;
            return Json(new { ReturnUrl = Request.UrlReferrer });
        }

        /// <summary>
        /// Stores the layout mode in Session["hover"]: "compact" only when Ischecked is true, and
        /// an empty string for false or null. The JSON reply is fixed.
        /// </summary>
        [HttpPost]
        public ActionResult ChangeCompact(bool? Ischecked)
        {
            //return Redirect
            Session["hover"] = (Ischecked == true) ? "compact" : ""; ;
            return Json(new { success = true, hover="2" });
        }

        /// <summary>
        /// Shows the change-password form for the signed-in user. The form carries the four
        /// password policy settings read from configuration, so the view can show the rules before
        /// submitting. Users without the ChangePassword privilege get the unauthorized view.
        /// </summary>
        public ActionResult ChangePassword()
        {
            if (CheckAuthorization(SecurityPrivilege.ChangePassword))
            {
                ChangePasswordModel passwordModel = new ChangePasswordModel()
                {
                    SecurityUserCode = CurrentUser.UserCode,
                    UserName = CurrentUser.UserName
                };
                // Each policy value is configuration text converted with Convert.ToInt32 or
                // Convert.ToBoolean, so a malformed value throws here.
                passwordModel.PasswordCount = Convert.ToInt32(CommonHelper.GetConfigParameter("SecurityPasswordCount").ConfigValue);
                passwordModel.PasswordCharacters = Convert.ToBoolean(CommonHelper.GetConfigParameter("SecurityPasswordCharacters").ConfigValue);
                passwordModel.PasswordSymbols = Convert.ToBoolean(CommonHelper.GetConfigParameter("SecurityPasswordSymbols").ConfigValue);
                passwordModel.PasswordNumber = Convert.ToBoolean(CommonHelper.GetConfigParameter("SecurityPasswordNumber").ConfigValue);

                return View(passwordModel);
            }
            else
            {
                return View(UnAuthorized);
            }
        }

        /// <summary>
        /// Changes the signed-in user's password. The repository reports the outcome as a code:
        /// above 0 is success, and negative values name the rule that failed. On success the stored
        /// user is re-read, audited when enabled, and copied to all branches. Any exception is
        /// logged and answered with the general error message.
        /// </summary>
        [HttpPost]
        [ValidateHeaderAntiForgeryToken]
        public ActionResult ChangePassword(ChangePasswordModel loginuser)
        {
            if (!CheckAuthorization(SecurityPrivilege.SaveChangePassword))
                return View(UnAuthorized);

            try
            {
                SecurityRepository repository = new SecurityRepository(ConnectionString, CurrentLanguage);
                // The posted SecurityUserCode is overwritten with the session user's code, so the
                // change always applies to the signed-in account.
                loginuser.SecurityUserCode = CurrentUser.UserCode;
                SecurityUserModel securityUserBefore = null;
                // The before-snapshot for the audit log must be read before ChangePassword runs.
                // It is only read when auditing is enabled.
                if (AppSettings.AuditingDataEnabled)
                {
                    SecurityUserRepository securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
                    securityUserBefore = securityUserRepository.GetById(CurrentUser.UserCode);
                }
                int passwordCount;
                // passwordCount comes back from the repository and is only used in the -6 message
                // below.
                repository.ChangePassword(loginuser, AppConnectionString, out passwordCount, false);
                bool success = false;
                string userMsg;
                if (repository.OperationResult > 0)
                {
                    success = true;
                    userMsg = ValidationMessageRes.SaveSuccess;

                    SecurityUserRepository securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
                    // Re-reads the user after the change, so the copy sent to other branches
                    // carries the new password state.
                    SecurityUserModel securityUser = securityUserRepository.GetById(CurrentUser.UserCode);
                    if (AppSettings.AuditingDataEnabled)
                        LogChangePasswordSave(securityUserRepository.GetById(CurrentUser.UserCode), securityUserBefore);

                    securityUser.AppConnectionString = this.AppConnectionString;
                    // Copies the updated user to every branch of ClientCode, passing the currently
                    // selected branch id. The application connection string is set on the model
                    // first.
                    securityUserRepository
                        .UpdateUserToAllBranches(securityUser, ClientCode, CurrentUser.SelectedBranchId);
                }
                else
                {

                    // Maps failure codes to messages: -1 invalid old password, -2 old and new
                    // match, -3 to -5 missing number, character or symbol, and -6 a count rule
                    // filled in with passwordCount. Any other code is a generic save failure.
                    switch (repository.OperationResult)
                    {
                        case -1:
                            userMsg = ValidationMessageRes.MsgOldPasswordIsInvalid;
                            break;
                        case -2:
                            userMsg = ValidationMessageRes.MsgOldPasswordMustNotMatchPassword;
                            break;
                        case -3:
                            userMsg = SecurityUserRes.MsgPasswordNumber;
                            break;
                        case -4:
                            userMsg = SecurityUserRes.MsgPasswordCharacters;
                            break;
                        case -5:
                            userMsg = SecurityUserRes.MsgPasswordSymbols;
                            break;
                        case -6:
                            userMsg = string.Format(SecurityUserRes.MsgPasswordCount, passwordCount);
                            break;
                        default:
                            userMsg = ValidationMessageRes.SaveFailed;
                            break;
                    }
                }
                return Json(new { success = success, msg = userMsg });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Change Password", false);
            }

            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Writes an Edit audit entry for the password change of a security user. The request, user
        /// code and both connection strings are read on the request thread and captured by the
        /// lambda, so the background thread does not read controller properties. The thread is
        /// marked as a background thread, so it does not keep the process alive, and its start
        /// argument is unused.
        /// </summary>
        private void LogChangePasswordSave(SecurityUserModel newEntity, SecurityUserModel oldEntity)
        {
            // Replaces the password value in both snapshots with EncryptionManager.Encrypt output
            // before they are handed to the logger.
            newEntity.Password = EncryptionManager.Encrypt(newEntity.Password);
            oldEntity.Password = EncryptionManager.Encrypt(oldEntity.Password);

            var httpRequest = HttpContext.Request;
            int currentUserCode = CurrentUser.UserCode;
            string connString = ConnectionString;
            string logginConnString = LoggingConnectionString;

            Thread childThread = new Thread(new ParameterizedThreadStart((t) =>
            {
                //Map Model
                LoggingModel model = new LoggingModel();
                model.OldEntity = oldEntity;
                model.NewEntity = newEntity;
                model.Remarks = "Change Password For Security User";
                model.RemarksAr = "تغير كلمة مرور المستخدم";

                model.AuditType = AuditTypes.Edit;

                LogAsync(httpRequest, currentUserCode, SystemMenus.SecurityUser
                    , new List<LoggingModel> { model }, connString, logginConnString);
            }));
            childThread.IsBackground = true;
            childThread.Start();
        }

        /// <summary>
        /// Saves the profile picture. A user-supplied image path is accepted only if
        /// MapUserImagePath finds it inside the user's temp upload folder or the employee's own
        /// image folder. That file's bytes are written to 0.Png in the employee's image folder and
        /// copied into the session user as a data URI. The temp folder is then emptied. A path
        /// outside both folders writes nothing but still reports success.
        /// </summary>
        [HttpPost]
        public ActionResult SaveMyProfile(MyProfileModel model)
        {
            if (!CheckAuthorization(SecurityPrivilege.SaveMyProfile))
                return View(UnAuthorized);
            if (!ModelState.IsValid)
                return Json(new { success = false, msg = GetModelError() });

            try
            {
                // An empty UserImage or a path rejected by MapUserImagePath both leave sourceImage
                // null, which skips the file work.
                string sourceImage = string.IsNullOrEmpty(model.UserImage) ? null : MapUserImagePath(model.UserImage);
                if (sourceImage != null)
                {
                    // Bytes are read before the old 0.Png is deleted below. The source may be that
                    // same file, since the employee image folder is one of the allowed locations.
                    byte[] stream = System.IO.File.ReadAllBytes(sourceImage);
                    // Image folder is per employee and per branch:
                    // BranchFolder/EmployeesImage/<employee code>. It is created on first use.
                    string path = CommonHelper.SelectedBranch.BranchFolder + "/EmployeesImage/" +
                                  CurrentEmployeeCode.ToString();

                    if (!Directory.Exists(Server.MapPath(path)))
                        Directory.CreateDirectory(Server.MapPath(path));

                    string filename = path + "/0.Png";

                    if (System.IO.File.Exists(Server.MapPath(filename)))
                        System.IO.File.Delete(Server.MapPath(filename));

                    string imageName = "0.Png";
                    string byte_out = Path.Combine(Server.MapPath(path), imageName);
                    System.IO.File.WriteAllBytes(byte_out, stream);

                    // Refresh User Image in Session Data
                    var loggedUser = (LoggedUser)Session["LoggedUser"];
                    // Reads the source again to build the session copy of the picture.
                    stream = System.IO.File.ReadAllBytes(sourceImage);

                    // Gender-based default image: Sex true, false or null picks the man, woman or
                    // anonymous picture.
                    string image = (model.Sex == true) ? "~/Content/ManEmployee.png" : (model.Sex == false) ? "~/Content/WomanEmployee.png" : "~/Content/anymnousImage.png";

                    if ((stream != null))
                        loggedUser.UserImage = "data:image/png;base64," + Convert.ToBase64String(stream, 0, stream.Length);
                    else
                        loggedUser.UserImage = Url.Content(image);

                    Session["LoggedUser"] = loggedUser;
                }

                bool? success = true;
                string msg = ValidationMessageRes.SaveSuccess;

                // Clears the temp upload folder only after the copy has succeeded. An exception
                // before this point leaves the temp files in place.
                ClearTempImage();

                // The reply echoes the posted image path, not the data URI.
                return Json(new { success = success, msg = msg, image = model.UserImage });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save My Profile", false);
            }

            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Writes an Edit audit entry for a user image change under the MyProfile menu. It follows
        /// the same pattern as LogChangePasswordSave: request-thread values are captured into
        /// locals and the log is written on a background thread, but no password encryption is
        /// applied here.
        /// </summary>
        private void LogUpdateUserImage(SecurityUserModel newEntity, SecurityUserModel oldEntity)
        {
            var httpRequest = HttpContext.Request;
            int currentUserCode = CurrentUser.UserCode;
            string connString = ConnectionString;
            string logginConnString = LoggingConnectionString;

            Thread childThread = new Thread(new ParameterizedThreadStart((t) =>
            {
                //Map Model
                LoggingModel model = new LoggingModel();
                model.OldEntity = oldEntity;
                model.NewEntity = newEntity;
                model.Remarks = "Update User Image";
                model.RemarksAr = "تغير صوره المستخدم";

                model.AuditType = AuditTypes.Edit;

                LogAsync(httpRequest, currentUserCode, SystemMenus.MyProfile
                    , new List<LoggingModel> { model }, connString, logginConnString);
            }));
            childThread.IsBackground = true;
            childThread.Start();
        }

        /// <summary>
        /// Builds the profile page. It settles the shown employee, loads the profile and active
        /// request types, and picks the picture URL. It also sets the period dates, the Hijri or
        /// Gregorian year and month, the client event date and the employee's skills. The body runs
        /// synchronously and contains no awaits.
        /// </summary>
        public async Task<ActionResult> MyProfile(int? empCode)
        {
            if (!CheckAuthorization(SecurityPrivilege.MyProfile))
                return View(UnAuthorized);

            // Resets the shown employee to the user's own record before looking at empCode, so
            // each visit starts from the user's own profile.
            CurrentEmployeeCode = CurrentUser.EmployeeCode.GetValueOrDefault();

            if (empCode != null)
            {
              
                // A code outside UserEmployees returns the unauthorized view instead of being
                // ignored as Index does.
                if (CurrentUser.UserEmployees.Contains(empCode.GetValueOrDefault()))
                {
                    CurrentEmployeeCode = empCode.GetValueOrDefault();
                }
                else
                {
                    return View(UnAuthorized);
                }
            }

            ViewBag.EmpCode = CurrentEmployeeCode;

            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            MyProfileModel empProfile = empRepository.GetMyProfile(CurrentEmployeeCode);

            // The Hijri date string is read as year/month/day. For example, with "1445/09/12" the
            // year is the first four characters, "1445", and the month runs from index 5 up to the
            // last '/', which is Substring(5, 2) = "09".
            string dateHijri = DateUtilities.ConvertDateToHijri(DateTime.UtcNow, 0); ;

            ViewBag.Year = CommonHelper.IsHijri ? dateHijri.Substring(0, 4) : DateTime.Now.Year.ToString();
            ViewBag.Month = CommonHelper.IsHijri ? dateHijri.Substring(5, dateHijri.LastIndexOf('/') - 5) : DateTime.Now.Month.ToString();
            // A missing profile becomes an empty model, so the view and the code below never see
            // null.
            empProfile = empProfile ?? new MyProfileModel();

            // Experience years are filled only when an experience date exists. Otherwise the model
            // keeps its default.
            if (empProfile.ExperienceDate != null)
                empProfile.ExperienceYears = GetExperienceYears(empProfile.ExperienceDate.GetValueOrDefault());

            //Load Request Types
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            List<RequestTypeModel> requestTypes = requestTypeRepository.GetAllActiveTypes();
            ViewBag.RequestTypes = requestTypes;
            string employeeCurrentPath = CommonHelper.SelectedBranch.BranchFolder + "/EmployeesImage/" +
                                         CurrentEmployeeCode.ToString();

            // The image folder is created even on a read-only visit, so later saves can rely on it
            // existing.
            if (!Directory.Exists(Server.MapPath(employeeCurrentPath)))
                Directory.CreateDirectory(Server.MapPath(employeeCurrentPath));

            string userImageUrl = employeeCurrentPath + "/0.Png";
            string imagePath = (empProfile.Sex == true) ? "~/Content/ManEmployee.png" : (empProfile.Sex == false) ? "~/Content/WomanEmployee.png" : "~/Content/anymnousImage.png";

            // An uploaded 0.Png in the employee's folder takes priority. Without one, the
            // gender-based default picture is used.
            if (System.IO.File.Exists(Server.MapPath(userImageUrl)))
                empProfile.UserImage = Url.Content(userImageUrl);
            else
                empProfile.UserImage = Url.Content(imagePath);

            // Start Period Data.
            ConfigParameterModel startPeriod = CommonHelper.GetConfigParameter("WFStartPeriodTransaction");
            DateTime dtEndDate;
            // The period start day comes from the WFStartPeriodTransaction setting. DtBeginDate
            // turns it into the begin and end of the current period, which are passed to the view
            // as dates without time.
            DateTime dtBeginDate = DtBeginDate(out dtEndDate, Convert.ToInt32(startPeriod.ConfigValue));

            ViewBag.BeginDate = dtBeginDate.Date;
            ViewBag.EndDate = dtEndDate.Date;
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            ViewBag.EventDate = clientDateTime;
            EmployeeSkillRepository employeeSkillRepository = new EmployeeSkillRepository(ConnectionString, CurrentLanguage);
            ViewBag.EmployeeSkills = employeeSkillRepository.GetEmployeeSkillByEmployeeCode(CurrentEmployeeCode);

            return View(empProfile);
        }

        /// <summary>
        /// Runs the same steps as MyProfile, in the same order and with the same authorization and
        /// empCode rules, and renders the MyProfileOld view.
        /// </summary>
        public async Task<ActionResult> MyProfileOld(int? empCode)
        {
            if (!CheckAuthorization(SecurityPrivilege.MyProfile))
                return View(UnAuthorized);

            CurrentEmployeeCode = CurrentUser.EmployeeCode.GetValueOrDefault();

            if (empCode != null)
            {

                if (CurrentUser.UserEmployees.Contains(empCode.GetValueOrDefault()))
                {
                    CurrentEmployeeCode = empCode.GetValueOrDefault();
                }
                else
                {
                    return View(UnAuthorized);
                }
            }

            ViewBag.EmpCode = CurrentEmployeeCode;

            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            MyProfileModel empProfile = empRepository.GetMyProfile(CurrentEmployeeCode);

            string dateHijri = DateUtilities.ConvertDateToHijri(DateTime.UtcNow, 0); ;

            ViewBag.Year = CommonHelper.IsHijri ? dateHijri.Substring(0, 4) : DateTime.Now.Year.ToString();
            ViewBag.Month = CommonHelper.IsHijri ? dateHijri.Substring(5, dateHijri.LastIndexOf('/') - 5) : DateTime.Now.Month.ToString();
            empProfile = empProfile ?? new MyProfileModel();

            if (empProfile.ExperienceDate != null)
                empProfile.ExperienceYears = GetExperienceYears(empProfile.ExperienceDate.GetValueOrDefault());

            //Load Request Types
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            List<RequestTypeModel> requestTypes = requestTypeRepository.GetAllActiveTypes();
            ViewBag.RequestTypes = requestTypes;
            string employeeCurrentPath = CommonHelper.SelectedBranch.BranchFolder + "/EmployeesImage/" +
                                         CurrentEmployeeCode.ToString();

            if (!Directory.Exists(Server.MapPath(employeeCurrentPath)))
                Directory.CreateDirectory(Server.MapPath(employeeCurrentPath));

            string userImageUrl = employeeCurrentPath + "/0.Png";
            string imagePath = (empProfile.Sex == true) ? "~/Content/ManEmployee.png" : (empProfile.Sex == false) ? "~/Content/WomanEmployee.png" : "~/Content/anymnousImage.png";

            if (System.IO.File.Exists(Server.MapPath(userImageUrl)))
                empProfile.UserImage = Url.Content(userImageUrl);
            else
                empProfile.UserImage = Url.Content(imagePath);

            // Start Period Data.
            ConfigParameterModel startPeriod = CommonHelper.GetConfigParameter("WFStartPeriodTransaction");
            DateTime dtEndDate;
            DateTime dtBeginDate = DtBeginDate(out dtEndDate, Convert.ToInt32(startPeriod.ConfigValue));

            ViewBag.BeginDate = dtBeginDate.Date;
            ViewBag.EndDate = dtEndDate.Date;
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            ViewBag.EventDate = clientDateTime;
            EmployeeSkillRepository employeeSkillRepository = new EmployeeSkillRepository(ConnectionString, CurrentLanguage);
            ViewBag.EmployeeSkills= employeeSkillRepository.GetEmployeeSkillByEmployeeCode(CurrentEmployeeCode);

            return View(empProfile);
        }

        /// <summary>
        /// Counts whole years from experienceDate to today by subtracting years and taking one off
        /// when this year's anniversary is still ahead. For example, from 2015-08-20: on 2024-08-10
        /// the result is 9 - 1 = 8, and on 2024-09-01 it is 9. A future date gives zero or a
        /// negative number.
        /// </summary>
        public int GetExperienceYears(DateTime experienceDate)
        {
            var today = DateTime.Now;
            var age = today.Year - experienceDate.Year;
            // Anniversary not yet reached: either the same month with an earlier day, or an
            // earlier month.
            if (experienceDate.Month == today.Month && today.Day < experienceDate.Day
                || today.Month < experienceDate.Month)
            {
                age--;
            }
            return age;
        }

        /// <summary>
        /// Contract tab. When ShowEmployeesSubContracts is on, it renders a grid shell whose model
        /// is the employee code, with rows loaded by EmployeesSubContractsView_Read. Otherwise it
        /// renders the employee's single contract record.
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { SecurityPrivilege.Contract })]
        public ActionResult Contract()
        {
            bool showEmployeesSubContracts = Convert.ToBoolean(CommonHelper.GetConfigParameter("ShowEmployeesSubContracts").ConfigValue);
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            ViewBag.ShowMyEmployeeLink = ShowMyEmployeeLink;

            if (showEmployeesSubContracts)
            {
                return PartialView("_EmployeesSubContractsView", CurrentEmployeeCode);
            }
            else
            {
                MyProfileModel contract = repository.GetMyContract(CurrentEmployeeCode);
                return PartialView("_Contract", contract);
            }
        }

        /// <summary>
        /// Health card tab. A missing card becomes an empty model so the partial still renders.
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { SecurityPrivilege.EmployeeHealthCard })]
        public ActionResult GetEmployeeHealthCard()
        {
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            HealthCardModel healthCard = repository.GetEmployeeHealthCard(CurrentEmployeeCode);
            ViewBag.ShowMyEmployeeLink = ShowMyEmployeeLink;
            if (healthCard == null) healthCard = new HealthCardModel();
            return PartialView("_EmployeeHealthCard", healthCard);
        }

        /// <summary>
        /// Comprehensive insurance tab. A null result is replaced by an empty model, as with the
        /// health card.
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { SecurityPrivilege.EmployeeComprehensiveInsurance })]
        public ActionResult GetComprehensiveHealthInsuranceData()
        {
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            ComprehensiveHealthInsuranceModel insurance = repository.GetComprehensiveHealthInsuranceData(CurrentEmployeeCode);
            ViewBag.ShowMyEmployeeLink = ShowMyEmployeeLink;
            if (insurance == null) insurance = new ComprehensiveHealthInsuranceModel();
            return PartialView("_ComprehensiveHealthInsuranceData", insurance);
        }


        /// <summary>
        /// Kendo grid read for sub-contracts. ToDataSourceResult applies the grid's paging, sorting
        /// and filtering on the server. JsonRequestBehavior.DenyGet means the data is only returned
        /// to POST requests.
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { SecurityPrivilege.Contract })]
        public ActionResult EmployeesSubContractsView_Read([DataSourceRequest] DataSourceRequest request)
        {
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<EmployeesSubContractsView> employeesSubContracts = repository.GetAllEmployeesSubContractsView(CurrentEmployeeCode);
            return Json(employeesSubContracts.ToDataSourceResult(request), JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Renders only the promotions grid shell. Rows come from EmployeesPromotionView_Read,
        /// which uses the employee code stored in CurrentEmployeeCode.
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { SecurityPrivilege.EmployeePromotions })]
        public ActionResult Promotion()
        {
            ViewBag.EmployeeCode = CurrentEmployeeCode;
            ViewBag.ShowMyEmployeeLink = ShowMyEmployeeLink;
            return PartialView("_EmployeesPromotionsView");
        }

        public ActionResult EmployeesPromotionView_Read([DataSourceRequest] DataSourceRequest request)
        {
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // When ReadTimeAttandancePayRoll is off, the grid gets an empty result and the
            // repository is not queried.
            if (!Convert.ToBoolean(CommonHelper.GetConfigParameter("ReadTimeAttandancePayRoll").ConfigValue))
                return Json(new List<EmployeesPromotionsView>().ToDataSourceResult(request), JsonRequestBehavior.DenyGet);
            List<EmployeesPromotionsView> employeesPromotionsData = repository.GetEmployeesPromotionView(CurrentEmployeeCode);
            return Json(employeesPromotionsData.ToDataSourceResult(request), JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Qualifications grid shell. Rows are read by EmployeesQualificationView_Read.
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { SecurityPrivilege.EmployeeQualification })]
        public ActionResult Qualification()
        {
            ViewBag.EmployeeCode = CurrentEmployeeCode;
            ViewBag.ShowMyEmployeeLink = ShowMyEmployeeLink;
            return PartialView("_EmployeesQualificationsView");
        }

        public ActionResult EmployeesQualificationView_Read([DataSourceRequest] DataSourceRequest request)
        {
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<EmployeesQualificationsView> employeesQualificationsData = repository.GetEmployeesQualificationView(CurrentEmployeeCode);
            return Json(employeesQualificationsData.ToDataSourceResult(request), JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Permissions grid shell. It sets the default year filter, Hijri or Gregorian by
        /// CommonHelper.IsHijri, taken from the same Hijri string format as MyProfile.
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { SecurityPrivilege.EmployeePermissions })]
        public ActionResult Permission()
        {
            string dateHijri = DateUtilities.ConvertDateToHijri(DateTime.UtcNow, 0); ;
            ViewBag.Year = CommonHelper.IsHijri ? dateHijri.Substring(0, 4) : DateTime.Now.Year.ToString();
            ViewBag.EmployeeCode = CurrentEmployeeCode;
            ViewBag.ShowMyEmployeeLink = ShowMyEmployeeLink;
            return PartialView("_EmployeesPermissions");
        }

        /// <summary>
        /// Passes the optional permission type and year filters straight to the repository together
        /// with the shown employee.
        /// </summary>
        public ActionResult EmployeesPermission_Read([DataSourceRequest] DataSourceRequest request, byte? timePermissionTypeCode, int? year)
        {
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<EmployeesPermissionsView> employeesPermissionsView = repository.GetEmployeesPermissions(CurrentEmployeeCode, timePermissionTypeCode, year);
            return Json(employeesPermissionsView.ToDataSourceResult(request), JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Salary breakdown tab. The view gets the item list and its total, which is the sum of
        /// ItemValue; items of 5000, 1200 and 800 give 7000.
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { SecurityPrivilege.SalaryInfo })]
        public ActionResult SalaryDetails()
        {
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<SalaryItemModel> salaryDetails = repository.GetEmployeeSalaryDetails(CurrentEmployeeCode);
            ViewBag.SalaryDetails = salaryDetails;
            ViewBag.TotalSalary = salaryDetails.Sum(s => s.ItemValue);
            return PartialView("_SalaryDetails");
        }

        /// <summary>
        /// Monthly salary tab. The default year and period come from the latest closing that
        /// GetMaxClosingYearMonthByConfig returns for the argument false, not from today's date.
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { SecurityPrivilege.SalarySheet })]
        public ActionResult MonthlySalary()
        {
            BLL.WorkFlow.CommonRepository commonRepository = new BLL.WorkFlow.CommonRepository(ConnectionString, CurrentLanguage);
            ClosingModel closing = commonRepository.GetMaxClosingYearMonthByConfig(false);
            ViewBag.Year = closing.PYear.ToString();
            ViewBag.Month = closing.Period.ToString();

            ViewBag.ShowMyEmployeeLink = ShowMyEmployeeLink;
            ViewBag.CurrentEmployeeCode = CurrentEmployeeCode;

            return PartialView("_MonthlySalary");
        }

        /// <summary>
        /// Social insurance tab for the shown employee. The employee code is also passed to the
        /// view separately.
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { SecurityPrivilege.EmployeeSocialInsurance })]
        public ActionResult SocialInsurance()
        {
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            MyProfileModel socialInsuranceData = repository.GetSocialInsurance(CurrentEmployeeCode);
            ViewBag.EmployeeCode = CurrentEmployeeCode;
            return PartialView("_SocialInsurance", socialInsuranceData);

        }

        /// <summary>
        /// Medical insurance tab. The repository result goes to the partial without a null check.
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { SecurityPrivilege.EmployeeHealthInsurance })]
        public ActionResult GetMedicalInsurance()
        {
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            MyProfileModel medicalInsuranceData = repository.GetMedicalInsurance(CurrentEmployeeCode);
            return PartialView("_MedicalInsurance", medicalInsuranceData);
        }

        /// <summary>
        /// Vacation balance. With a year given, only the tables partial is returned, which lets the
        /// client refresh the numbers. Without one, the balance is computed for the client's
        /// current year and the full partial is returned with the default year filter.
        /// </summary>
        [HttpGet]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { SecurityPrivilege.BalanceCheck })]
        public ActionResult GetBalanceCheck(int? year)
        {
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);


            int empCode = CurrentEmployeeCode;
            int? computingYear = year.HasValue ? year : clientDateTime.Date.Year;
            VacationDueModel vacationDues = repository.GetEmployeeBalanceCheck(empCode, computingYear);
            // A missing balance becomes an empty model, so both partials always get an object.
            if (vacationDues == null) vacationDues = new VacationDueModel();
            if (year != null) return PartialView("_BalanceCheckTabels", vacationDues);

            string dateHijri = DateUtilities.ConvertDateToHijri(DateTime.UtcNow, 0);
            ViewBag.Year = CommonHelper.IsHijri ? dateHijri.Substring(0, 4) : DateTime.Now.Year.ToString();
            ViewBag.ShowMyEmployeeLink = ShowMyEmployeeLink;
            return PartialView("_BalanceCheck", vacationDues);
        }

        /// <summary>
        /// Task tab, also guarded by CheckAuthorization inside the action. ViewBag.Date is built
        /// without zero padding, for example "2024-3-5".
        /// </summary>
        [HttpGet]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { SecurityPrivilege.EmployeeTasks })]
        public ActionResult EmployeeTask()
        {
            if (!CheckAuthorization(SecurityPrivilege.EmployeeTasks))
                return View(UnAuthorized);

            ViewBag.Date = DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString() + "-" + DateTime.Now.Day.ToString();
            ViewBag.ShowMyEmployeeLink = ShowMyEmployeeLink;
            return PartialView("EmployeeTask");
        }

        /// <summary>
        /// Attendance tab. It sets the current transaction period from WFStartPeriodTransaction,
        /// the Hijri or Gregorian year and month, and the client event date. The employee's
        /// GetMedicalInsurance result is passed as the model.
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { SecurityPrivilege.MyAttendance })]
        public ActionResult GetMyAttendance()
        {
            ConfigParameterModel startPeriod = CommonHelper.GetConfigParameter("WFStartPeriodTransaction");
            DateTime dtEndDate;
            DateTime dtBeginDate = DtBeginDate(out dtEndDate, Convert.ToInt32(startPeriod.ConfigValue));

            ViewBag.BeginDate = dtBeginDate.Date;
            ViewBag.EndDate = dtEndDate.Date;

            string dateHijri = DateUtilities.ConvertDateToHijri(DateTime.UtcNow, 0); ;
            ViewBag.Year = CommonHelper.IsHijri ? dateHijri.Substring(0, 4) : DateTime.Now.Year.ToString();
            ViewBag.Month = CommonHelper.IsHijri ? dateHijri.Substring(5, dateHijri.LastIndexOf('/') - 5) : DateTime.Now.Month.ToString();
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            ViewBag.EventDate = clientDateTime;
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            MyProfileModel medicalInsuranceData = repository.GetMedicalInsurance(CurrentEmployeeCode);

            return PartialView("_MyAttendance", medicalInsuranceData);
        }

        /// <summary>
        /// Raw check-in/out tab. When ReadTimeAttandancePayRoll is off, the partial gets an empty
        /// model with EmpCode 0 and no year or month defaults.
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { SecurityPrivilege.SalaryInfo })]
        public ActionResult GetAttendancePureData()
        {
            MyProfileModel data = new MyProfileModel();

            if (!Convert.ToBoolean(CommonHelper.GetConfigParameter("ReadTimeAttandancePayRoll").ConfigValue))
                return PartialView("_AttendancePureData", data);

            data.EmpCode = CurrentEmployeeCode;

            string dateHijri = DateUtilities.ConvertDateToHijri(DateTime.UtcNow, 0);
            ViewBag.Year = CommonHelper.IsHijri ? dateHijri.Substring(0, 4) : DateTime.Now.Year.ToString();
            ViewBag.Month = CommonHelper.IsHijri ? dateHijri.Substring(5, dateHijri.LastIndexOf('/') - 5) : DateTime.Now.Month.ToString();

            return PartialView("_AttendancePureData", data);
        }

        /// <summary>
        /// Raw punches for one period. GetFromToDateByYearAndPeriod turns year, month and the
        /// configured start day into the from and to dates. A missing year or month defaults to the
        /// current one.
        /// </summary>
        public ActionResult EmployeeAttendancePureData_Read([DataSourceRequest] DataSourceRequest request, int? year, int? month)
        {
            var startPeriodTran = Convert.ToInt32(CommonHelper.GetConfigParameter("WFStartPeriodTransaction").ConfigValue);
            DateTime dtTo;
            DateTime dtFrom = BLL.Base.CommonFunctions.GetFromToDateByYearAndPeriod(year ?? DateTime.Now.Year, month ?? DateTime.Now.Month, startPeriodTran, out dtTo);

            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);

            List<TimeCheckInOutPureDataModel> employeeAttendancePureData = empRepository.GetEmployeeAttendancePureData(CurrentEmployeeCode, dtFrom, dtTo);
            return Json(employeeAttendancePureData.ToDataSourceResult(request), JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Medical care tab shell. The model carries only the employee code, and rows come from
        /// MedicalCareData_Read.
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { SecurityPrivilege.MedicalCare })]
        public ActionResult GetMedicalCareData()
        {
            var data = new MyProfileModel();
            data.EmpCode = CurrentEmployeeCode;
            ViewBag.ShowMyEmployeeLink = ShowMyEmployeeLink;

            return PartialView("_MedicalCareData", data);
        }

        /// <summary>
        /// Medical care rows for the shown employee. An optional medical type code is passed on as
        /// the filter.
        /// </summary>
        public ActionResult MedicalCareData_Read([DataSourceRequest] DataSourceRequest request, int? medicalTypeCode)
        {
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<MedicalCareModel> employeeMedicalCareData = empRepository.GetMedicalCareData(CurrentEmployeeCode, medicalTypeCode);
            return Json(employeeMedicalCareData.ToDataSourceResult(request), JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Lookup list of medical types for the medical care filter. It does not depend on the
        /// shown employee.
        /// </summary>
        public JsonResult GetMedicalTypes()
        {
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<LookupModel> employeeMedicalCareData = repository.GetMedicalTypes();
            return Json(employeeMedicalCareData, JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Attendance tab shell with the default Hijri or Gregorian year and month. The model
        /// carries the shown employee's code.
        /// </summary>
        public ActionResult GetAttendance()
        {
            var data = new MyProfileModel();
            data.EmpCode = CurrentEmployeeCode;

            string dateHijri = DateUtilities.ConvertDateToHijri(DateTime.UtcNow, 0);
            ViewBag.Year = CommonHelper.IsHijri ? dateHijri.Substring(0, 4) : DateTime.Now.Year.ToString();
            ViewBag.Month = CommonHelper.IsHijri ? dateHijri.Substring(5, dateHijri.LastIndexOf('/') - 5) : DateTime.Now.Month.ToString();
            ViewBag.ShowMyEmployeeLink = ShowMyEmployeeLink;
            return PartialView("_Attendance", data);
        }

        /// <summary>
        /// Vacations tab. The default Gregorian year depends on the configured end month of the
        /// leave year (WFMonthOfEndYear). If that month has been reached this year, the current
        /// year is used. Otherwise, for any end month other than 12, the previous year is used.
        /// Hijri calendars always use the current Hijri year.
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { SecurityPrivilege.AbsenceAndVacation })]
        public ActionResult GetVacations()
        {
            int enDate = Convert.ToInt32(CommonHelper.GetConfigParameter("WFMonthOfEndYear").ConfigValue);
            string dateHijri = DateUtilities.ConvertDateToHijri(DateTime.UtcNow, 0);
            int monthOfEnd = DateTime.Now.Month;
            // Example: with end month 6, in March 6 > 3 so the previous year is shown, and from
            // June on the current year is shown. End month 12 falls to the last branch in January
            // to November, and to this branch in December, so it always gives the current year.
            if (enDate <= monthOfEnd)
            {
                ViewBag.Year = CommonHelper.IsHijri ? dateHijri.Substring(0, 4) : DateTime.Now.Year.ToString();
            }
            else if (enDate != 12)
            {
                ViewBag.Year = CommonHelper.IsHijri ? dateHijri.Substring(0, 4) : (DateTime.Now.Year - 1).ToString();
            }
            else
                ViewBag.Year = CommonHelper.IsHijri ? dateHijri.Substring(0, 4) : DateTime.Now.Year.ToString();

            ViewBag.Month = CommonHelper.IsHijri ? dateHijri.Substring(5, dateHijri.LastIndexOf('/') - 5) : DateTime.Now.Month.ToString();
            ViewBag.ShowMyEmployeeLink = ShowMyEmployeeLink;

            return PartialView("_Vacations");
        }

        /// <summary>
        /// Salary line items for one payroll run. Nothing is returned until the salary notification
        /// for that year and month has been sent; a null year or month reaches that check as 0. The
        /// results location name is "Results" plus the year and a two-digit month, for example 2024
        /// and 3 give "Results202403". A null month uses "01" and a null year uses the current
        /// year.
        /// </summary>
        public ActionResult EmployeeSalary_Read([DataSourceRequest] DataSourceRequest request, int? year, int? month, byte? calculateNo, bool? iseffect)
        {
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            if (!repository.CheckSendedNotificationForSalary(year.GetValueOrDefault(), month.GetValueOrDefault()))
                return Json(new List<SalaryItemDetailModel> { }.ToDataSourceResult(request), JsonRequestBehavior.DenyGet);
            string resultName = "Results";
            
            string ouvSum = (year ?? DateTime.Now.Year).ToString() + ((month != null) ? month.GetValueOrDefault().ToString("00") : "01");
            
            string caseLocation = resultName + ouvSum;

            List<SalaryItemDetailModel> lstSalaryItemDetail = repository.GetEmpSalaryDetails(CurrentEmployeeCode, caseLocation, calculateNo.GetValueOrDefault(), iseffect.GetValueOrDefault());
            return Json(lstSalaryItemDetail.ToDataSourceResult(request), JsonRequestBehavior.DenyGet);
        }
        /// <summary>
        /// Relatives-issue rows for the shown employee, returned in Kendo grid format.
        /// </summary>
        public ActionResult IssueRelative_Read([DataSourceRequest] DataSourceRequest request)
        {
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<IssueRelativeModel> issueRelative = repository.GetIssueRelative(CurrentEmployeeCode);
            return Json(issueRelative.ToDataSourceResult(request), JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Net salary for a period. A null year means the current year and a null month means 1.
        /// The reply is 0 until the salary notification for that period has been sent.
        /// </summary>
        [HttpPost]
        public ActionResult GetNetSalary(int? year, int? month, byte? calculateNo, bool? isEffect)
        {
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            if (!repository.CheckSendedNotificationForSalary(year ?? DateTime.Now.Year, month.GetValueOrDefault(1)))
                return Json(new { result = 0d });
            double result = repository
                .GetEmployeeResultNet(CurrentEmployeeCode, year ?? DateTime.Now.Year, month.GetValueOrDefault(1), calculateNo.GetValueOrDefault());
            return Json(new { result = result });
        }

        /// <summary>
        /// Deletes every file directly inside the user's temp upload folder. Subfolders are left
        /// alone, and nothing happens when the folder does not exist.
        /// </summary>
        private void ClearTempImage()
        {
            string storePath = Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName);

            if (Directory.Exists(storePath))
            {
                DirectoryInfo d = new DirectoryInfo(storePath);
                foreach (FileInfo file in d.GetFiles())
                {
                    file.Delete();
                }
            }
        }

        /// <summary>
        /// Turns a virtual image path into a physical path and returns it only when it lies inside
        /// the user's temp upload folder or the employee's image folder. Otherwise it returns null.
        /// GetFullPath resolves segments such as "..", so the prefix check works on the real
        /// location.
        /// </summary>
        private string MapUserImagePath(string userImage)
        {
            string physicalPath = Path.GetFullPath(Server.MapPath(userImage));
            string[] baseFolders =
            {
                Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName),
                Server.MapPath(CommonHelper.SelectedBranch.BranchFolder + "/EmployeesImage/" + CurrentEmployeeCode.ToString())
            };

            foreach (string baseFolder in baseFolders)
            {
                // The trailing separator makes the match respect folder boundaries. Without it, a
                // base ending in EmployeesImage/12 would also match a file under
                // EmployeesImage/123.
                string fullBase = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                                  + Path.DirectorySeparatorChar;
                // Compared without regard to case, matching how Windows file paths are compared.
                if (physicalPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase))
                    return physicalPath;
            }
            return null;
        }

        /// <summary>
        /// Returns the image as a GIF data URI. A value that already contains the GIF data-URI
        /// prefix is returned unchanged; anything else is read as a virtual file path and
        /// base64-encoded.
        /// </summary>
        private string GetUserImage(string userImage)
        {
            // No Refresh Needed
            if (userImage.Contains("data:image/gif;base64,"))
            {
                return userImage;
            }
            else
            {
                byte[] stream = System.IO.File.ReadAllBytes(Server.MapPath(userImage));
                return ("data:image/gif;base64," + Convert.ToBase64String(stream));
            }
        }

        #region Not Authorized
        /// <summary>
        /// Shows the Security/Error view.
        /// </summary>
        public ActionResult ErrorPage()
        {
            return View("Security/Error");
        }
        #endregion

        /// <summary>
        /// Attendance days for a month, defaulting to the current year and month. The repository's
        /// EmployeeAttendanceStatus is applied to the list before it is sent to the grid.
        /// </summary>
        public ActionResult EmployeeAttendance_Read([DataSourceRequest] DataSourceRequest request, int? year, int? month)
        {
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<TimeAttendanceModel> data = repository.GetEmployeeAttendance(CurrentEmployeeCode, year ?? DateTime.Now.Year, month ?? DateTime.Now.Month);
            data = repository.EmployeeAttendanceStatus(data);
            return Json(data.ToDataSourceResult(request), JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// JSON form of the salary breakdown, with the same total-of-ItemValue calculation as
        /// SalaryDetails.
        /// </summary>
        [HttpPost]
        public ActionResult GetSalaryDetails()
        {
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<SalaryItemModel> data = repository.GetEmployeeSalaryDetails(CurrentEmployeeCode);
            var totalSalary = data.Sum(s => s.ItemValue);
            return Json(new { data = data, totalSalary = totalSalary });
        }

        /// <summary>
        /// Attendance summary for a month. An empty month returns an empty
        /// EmployeeAttandanceProfile without loading the vacation and permission type lookups.
        /// Otherwise the summary is built from the attendance rows together with both lookups.
        /// </summary>
        [HttpPost]
        public ActionResult GetEmployeeAttendanceInfo(int? year, int? month)
        {
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<TimeAttendanceModel> contAbsenceAttendanceList = repository.GetEmployeeAttendance(CurrentEmployeeCode, year ?? DateTime.Now.Year,
                                                                       month ?? DateTime.Now.Month);
            if (contAbsenceAttendanceList.Count == 0)
                return Json(new EmployeeAttandanceProfile());

            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            List<VacationTypeModel> vacationTypeModelList = lookupRepository.GetAllVacationTypes();
            List<TimePermissionsTypeModel> timePermissionTypeModelList = lookupRepository.GetTimePermissionsType();

            var data = repository.EmployeeAttendanceInfo(contAbsenceAttendanceList, vacationTypeModelList, timePermissionTypeModelList);
            return Json(data);
        }

        /// <summary>
        /// Formats decimal hours as HH:MM. The whole hours are the floor, and the fraction times 60
        /// gives minutes, rounded to three decimals before formatting. For example, 7.5 gives 7 and
        /// 30.000, which format as "07:30".
        /// </summary>
        public string ConvertFromDecimalToHHMM(decimal dHours)
        {
            try
            {
                decimal cFloor = Math.Floor(dHours);
                decimal cDouble = (dHours - cFloor) * 60.0m;

                int hour = (int)Math.Floor(cFloor);
                decimal minute = Math.Round(cDouble, 3);

                return string.Format("{0:00}:{1:00}", hour, minute);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Vacation and leave transactions filtered by the optional year and vacation code, with
        /// false as the last repository flag.
        /// </summary>
        public ActionResult EmployeeVacationWithHijryDate_Read([DataSourceRequest] DataSourceRequest request, int? year, int? vacationCode)
        {
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var data = repository.GetEmployeeVacationLeaveTransaction(CurrentEmployeeCode, year, vacationCode, false);
            return Json(data.ToDataSourceResult(request), JsonRequestBehavior.DenyGet);
        }
        /// <summary>
        /// Leave transactions with no year or code filter and true as the last repository flag.
        /// </summary>
        public ActionResult EmployeeVacation_Read([DataSourceRequest] DataSourceRequest request, int? year)
        {

            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var data = repository.GetEmployeeVacationLeaveTransaction(CurrentEmployeeCode, null, null, true);
            return Json(data.ToDataSourceResult(request), JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Attendance schedule rows for the shown employee. The current time and the configured
        /// period start day are passed to the repository.
        /// </summary>
        public ActionResult MyAttendance_Read([DataSourceRequest] DataSourceRequest request)
        {
            ConfigParameterModel startPeriod = CommonHelper.GetConfigParameter("WFStartPeriodTransaction");

            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<LeaveTransactionModel> myAttendance = repository.GetEmployeeAttendanceForSchedule(CurrentEmployeeCode, DateTime.Now, Convert.ToInt32(startPeriod.ConfigValue));
            return Json(myAttendance.ToDataSourceResult(request), JsonRequestBehavior.DenyGet);
        }

        #region User Settings

        /// <summary>
        /// Settings page. It loads the saved settings and the picture URL, then rebuilds the
        /// favorites and email notification lists. Every menu the user can reach, and every
        /// template type in the communication module, gets exactly one entry, marked IsSelected
        /// when a saved record exists. Saved entries with no matching menu or type are dropped.
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { SecurityPrivilege.UserSettings })]
        public ActionResult UserSettings()
        {
            if (!CheckAuthorization(SecurityPrivilege.UserSettings))
                return View(UnAuthorized);

            SecurityRepository securityRepository = new SecurityRepository(ConnectionString, CurrentLanguage);
            UserSettingsModel model = securityRepository.GetUserSettings(CurrentUser.UserCode);
            string path = CommonHelper.SelectedBranch.BranchFolder + "/EmployeesImage/" +
                                         CurrentEmployeeCode.ToString();

            if (!Directory.Exists(Server.MapPath(path)))
                Directory.CreateDirectory(Server.MapPath(path));

            string filename = path + "/0.Png";

            // Shows the uploaded 0.Png when present. Otherwise the gender-based default picture is
            // shown, found by the shown employee's sex.
            if (System.IO.File.Exists(Server.MapPath(filename)))
            {
                model.UserImage = Url.Content(filename);
            }
            else
            {
                bool? sex = securityRepository.GetSex(CurrentEmployeeCode);
                string imagePath = (sex == true) ? "~/Content/ManEmployee.png" : (sex == false) ? "~/Content/WomanEmployee.png" : "~/Content/anymnousImage.png";
                model.UserImage = Url.Content(imagePath);
            }

            //Get System Menus
            List<SystemMenuModel> SystemMenusContainSupMenue = securityRepository.GetSystemMenusContainSupMenueForUser(CurrentUser.UserCode);
            ViewBag.SystemMenusContainSupMenue = SystemMenusContainSupMenue;

            model.DefaultPagesForParentMenu = securityRepository.GetDefaultPagesForParentMenu(CurrentUser.UserCode);

            var systemMenus = securityRepository.GetSystemMenusForUser(CurrentUser.UserCode);
            ViewBag.SystemMenus = systemMenus;

            // The saved favorites are copied before the model's list is replaced, because the loop
            // below looks them up while filling the new list.
            var userFavorites = new List<SecurityUserFavoriteMenuModel>(model.UserFavoriteMenus);
            model.UserFavoriteMenus = new List<SecurityUserFavoriteMenuModel>();

            foreach (var systemMenu in systemMenus)
            {
                // SingleOrDefault expects at most one saved favorite per menu code; a duplicate
                // throws. A new, unselected entry has OrderNo 0 and belongs to the current user.
                var favorite = userFavorites.SingleOrDefault(p => p.SystemMenuCode == systemMenu.SystemMenuCode);
                if (favorite == null)
                {
                    favorite = new SecurityUserFavoriteMenuModel();
                    favorite.SystemMenuCode = systemMenu.SystemMenuCode.GetValueOrDefault();
                    favorite.SecurityUserCode = CurrentUser.UserCode;
                    favorite.OrderNo = 0;
                    favorite.IsSelected = false;
                }
                else
                {
                    favorite.IsSelected = true;
                }
                model.UserFavoriteMenus.Add(favorite);
            }

            EmailTemplateRepository emailTemplateRepository = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var emailTemplateTypes = emailTemplateRepository.GetEmailTemplateTypesByModule((byte)Modules.CommunicationAndEmailing);
            ViewBag.EmailTemplateTypes = emailTemplateTypes;

            var userNotifications = new List<SecurityUserEmailNotificationModel>(model.UserEmailNotifications);
            model.UserEmailNotifications = new List<SecurityUserEmailNotificationModel>();

            foreach (var emailTemplateType in emailTemplateTypes)
            {
                // Same merge as the favorites: at most one saved notification per template type,
                // and missing types get an unselected entry.
                var notificationUser = userNotifications
                    .SingleOrDefault(p => p.EmailTemplateTypeCode == emailTemplateType.EmailTemplateTypeCode);
                if (notificationUser == null)
                {
                    notificationUser = new SecurityUserEmailNotificationModel();
                    notificationUser.EmailTemplateTypeCode = emailTemplateType.EmailTemplateTypeCode;
                    notificationUser.SecurityUserCode = CurrentUser.UserCode;
                    notificationUser.IsSelected = false;
                }
                else
                {
                    notificationUser.IsSelected = true;
                }
                model.UserEmailNotifications.Add(notificationUser);
            }

            return View(model);
        }
        /// <summary>
        /// Saves the settings. When an image is posted, it writes 0.Png from the allowed source
        /// file, or from the gender default picture when the source cannot be used. It then saves
        /// the settings, refreshes DefaultMenuCode and favorites on the session user, clears the
        /// temp uploads, and audits when enabled. Validation errors and failed saves are returned
        /// as JSON messages.
        /// </summary>
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { SecurityPrivilege.UserSettings + 1 })]
        public ActionResult UserSettings(UserSettingsModel model)
        {
            if (!ModelState.IsValid)
            {
                return Json(new { success = false, msg = GetModelError() });
            }

            // Owner codes are taken from the session user, not from the posted data, for the
            // settings and for every default-page row.
            model.SecurityUserCode = CurrentUser.UserCode;
            model.DefaultPagesForParentMenu.ForEach(p => p.SecurityUserCode = CurrentUser.UserCode);

            // The before-snapshot, including favorite menus, is read before anything changes and
            // only when auditing is enabled.
            SecurityUserModel securityUserBefore = null;
            if (AppSettings.AuditingDataEnabled)
            {
                SecurityUserRepository securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
                securityUserBefore = securityUserRepository.GetSecurityUserWithFavoriteMenusById(CurrentUser.UserCode);
            }

            try
            {
                if (!string.IsNullOrEmpty(model.UserImage))
                {

                    string path = CommonHelper.SelectedBranch.BranchFolder + "/EmployeesImage/" +
                                  CurrentEmployeeCode.ToString();

                    if (!Directory.Exists(Server.MapPath(path)))
                        Directory.CreateDirectory(Server.MapPath(path));

                    string filename = path + "/0.Png";
                    string sourceImage = MapUserImagePath(model.UserImage);
                    // Source bytes are read before the existing 0.Png is deleted, because the
                    // allowed source may be that file itself.
                    byte[] sourceStream = (sourceImage != null && System.IO.File.Exists(sourceImage)) ? System.IO.File.ReadAllBytes(sourceImage) : null;

                    if (System.IO.File.Exists(Server.MapPath(filename)))
                        System.IO.File.Delete(Server.MapPath(filename));

                    string imageName = "0.Png";
                    string byte_out = Path.Combine(Server.MapPath(path), imageName);
                    // A rejected or missing source still leaves a picture: the gender-based
                    // default is copied into 0.Png instead.
                    if (sourceStream != null)
                    {
                        System.IO.File.WriteAllBytes(byte_out, sourceStream);
                    }
                    else
                    {
                        BLL.Common.SecurityUserRepository securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
                        //Get Sex to get proper image
                        bool? sex = securityUserRepository.GetSex(CurrentUser.EmployeeCode.GetValueOrDefault());
                        // These defaults are addressed under /ERPWeb/Content, while the other
                        // actions use ~/Content.
                        string imagePath = (sex == true) ? "/ERPWeb/Content/ManEmployee.png" : (sex == false) ? "/ERPWeb/Content/WomanEmployee.png" : "/ERPWeb/Content/anymnousImage.png"; ;

                        byte[] stream = System.IO.File.ReadAllBytes(Server.MapPath(imagePath));
                        System.IO.File.WriteAllBytes(byte_out, stream);
                    }
                }
                // The image path is cleared before SaveUserSettings, so the repository never
                // receives it, and the reply's image field is always null.
                model.UserImage = null;

                SecurityRepository securityRepository = new SecurityRepository(ConnectionString, CurrentLanguage);
                securityRepository.SaveUserSettings(model);

                bool? success;
                string msg;
                // Session and temp files change only after a successful save. A failure leaves the
                // temp uploads in place for another attempt.
                if (securityRepository.OperationResult > 0)
                {
                    success = true;
                    msg = ValidationMessageRes.SaveSuccess;

                    LoggedUser loggedUser = CurrentUser;
                    loggedUser.DefaultMenuCode = model.DefaultMenuCode;
                    // Favorites are reloaded from the repository instead of being taken from the
                    // posted model, so the session holds the stored order and selection.
                    loggedUser.UserFavoriteMenus = securityRepository.GetUserFavoriteMenus(loggedUser.UserCode);
                    Session["LoggedUser"] = loggedUser;

                    ClearTempImage();
                    if (AppSettings.AuditingDataEnabled)
                    {
                        SecurityUserRepository securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
                        SecurityUserModel securityUserAfter = securityUserRepository.GetSecurityUserWithFavoriteMenusById(CurrentUser.UserCode);
                        LogUpdateUserSettings(securityUserAfter, securityUserBefore);
                    }
                }
                else
                {
                    success = false;
                    msg = ValidationMessageRes.SaveFailed;
                }
                return Json(new { success = success, msg = msg, image = model.UserImage });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save User Settings", false);
            }

            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Writes an Edit audit entry for the user settings change under the UserSettings menu.
        /// Request data is captured on the request thread and the log is written on a background
        /// thread, as in the other Log methods.
        /// </summary>
        private void LogUpdateUserSettings(SecurityUserModel newEntity, SecurityUserModel oldEntity)
        {
            var httpRequest = HttpContext.Request;
            int currentUserCode = CurrentUser.UserCode;
            string connString = ConnectionString;
            string logginConnString = LoggingConnectionString;

            Thread childThread = new Thread(new ParameterizedThreadStart((t) =>
            {
                //Map Model
                LoggingModel model = new LoggingModel();
                model.OldEntity = oldEntity;
                model.NewEntity = newEntity;
                model.Remarks = "Update User Settings";
                model.RemarksAr = "تغير إعدادات المستخدم";

                model.AuditType = AuditTypes.Edit;

                LogAsync(httpRequest, currentUserCode, SystemMenus.UserSettings
                    , new List<LoggingModel> { model }, connString, logginConnString);
            }));
            childThread.IsBackground = true;
            childThread.Start();
        }
        #endregion

        /// <summary>
        /// Does nothing and returns an empty result. A client can call it regularly so the request
        /// itself keeps the ASP.NET session from timing out.
        /// </summary>
        public ActionResult KeepMySessionAlive()
        {
            return new EmptyResult();
        }

        #region Test Scanner

        /// <summary>
        /// Scanner test page, open only to users flagged IsSST.
        /// </summary>
        public ActionResult TestScanner()
        {
            if (!CurrentUser.IsSST)
            {
                return View(UnAuthorized);
            }

            return View();
        }

        /// <summary>
        /// Returns the update number from the configuration lookup as JSON.
        /// </summary>
        [HttpPost]
        public ActionResult GetVersion()
        {
            BLL.Common.LookupRepository repository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            return Json(repository.GetUpdateNumberConfigurationUpdate());
        }

        #endregion

        /// <summary>
        /// Task categories for the shown employee within a date range. A missing date becomes
        /// DateTime.MinValue through GetValueOrDefault.
        /// </summary>
        public ActionResult gridCategoryTask_Read([DataSourceRequest] DataSourceRequest request, DateTime? dtTaskFromDate, DateTime? dtTaskToDate)
        {
            TaskRepository repository = new TaskRepository(ConnectionString, CurrentLanguage);
            var data = repository.GetCategoryTask(CurrentEmployeeCode, dtTaskFromDate.GetValueOrDefault(), dtTaskToDate.GetValueOrDefault());
            return Json(data.ToDataSourceResult(request), JsonRequestBehavior.DenyGet);
        }

        public ActionResult gridEmployeeTask_Read([DataSourceRequest] DataSourceRequest request, DateTime? dtTaskFromDate, DateTime? dtTaskToDate, int? categoryTaskCode, byte sortType)
        {
            // Without a category, the reply is an empty list in plain JSON form, not a Kendo data
            // source result, and no query runs.
            if (categoryTaskCode == null)
            {
                return Json(new List<TaskModel>(), JsonRequestBehavior.DenyGet);
            }

            TaskRepository repository = new TaskRepository(ConnectionString, CurrentLanguage);
            // Tasks of one category for the shown employee. sortType is passed to the repository
            // unchanged, and missing dates become DateTime.MinValue.
            var data = repository.GetEmployeeCategoryTask(CurrentEmployeeCode, dtTaskFromDate.GetValueOrDefault(), dtTaskToDate.GetValueOrDefault(), categoryTaskCode.GetValueOrDefault(), sortType);
            return Json(data.ToDataSourceResult(request), JsonRequestBehavior.DenyGet);
        }
    }
}
