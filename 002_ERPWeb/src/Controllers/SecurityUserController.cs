/*
 * Serves the web screens and AJAX endpoints that manage security users: listing and searching
 * them, loading and saving the edit form, activating, deleting, and resetting passwords, device
 * ids and login logs. Each action builds its own SecurityUserRepository, or a sibling repository,
 * from the controller's ConnectionString and CurrentLanguage. Most list filters are overwritten
 * from the logged-in user in CurrentUser, so a client cannot widen its own scope. Creating or
 * activating a user passes the same branch license rule, which may send a notice mail while the
 * extra permission quota is in use. A save copies the user's picture into the branch folder,
 * persists the user, can mail the user from a Razor-parsed template, and then hands an audit
 * record to a background thread. Random password resets store the new password with a status value
 * that records whether the mail went out.
 */
using BLL.Base;
using BLL.Common;
using BLL.Personal;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Common.Resources;
using Models.Personal;
using Models.SSTWebClients;
using Models.WorkFlow;
using SSTWebClients;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using static ERPWeb.Helper.ExtentionMethods;

namespace ERPWeb.Controllers
{
    /// <summary>
    /// Takes CurrentUser, CheckAuthorization, the connection strings, ClientCode and the mail and
    /// logging helpers it uses from BaseController. Every action reads its identity and branch from
    /// there rather than from posted data.
    /// </summary>
    public class SecurityUserController : BaseController
    {
        #region View
        // GET: SecurityUsers
        [Audit]
        public ActionResult Index()
        {
            // Users without the list privilege get the UnAuthorized view instead of the grid page.
            if (!CheckAuthorization((int)CommonPrivileges.SecurityUserList))
            {
                return View(UnAuthorized);
            }
            return View();
        }

        /// <summary>
        /// The attribute carries the list privilege id, and the method itself makes no further
        /// privilege check before querying.
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)CommonPrivileges.SecurityUserList })]
        public ActionResult SecurityUser_Read([DataSourceRequest] DataSourceRequest request, SecurityUserSearch securityUserSearch)
        {
            SecurityUserRepository _securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            // The caller's user code, admin flag, sections and employees come from the session,
            // not from the posted search, so whatever the grid sends for these fields is replaced
            // before the query runs.
            securityUserSearch.SrchUserCode = CurrentUser.UserCode;
            securityUserSearch.SrchIsAdmin = (int)CurrentUser.IsAdmin;
            // When the client sends no active filter, only active users (value 1) are listed. An
            // explicit 0 from the client is kept.
            securityUserSearch.SrchIsActive = securityUserSearch.SrchIsActive ?? 1;
            securityUserSearch.SrchLocationCodeList = new List<int>();
            // With no location chosen, the search spans every location the current user has.
            // Choosing one narrows it to that single code. For example, session locations {1,3}
            // and none chosen give [1,3], and choosing 3 gives [3].
            if (securityUserSearch.SrchLocationCode == null)
                CurrentUser.UserLocations.ForEach(item => securityUserSearch.SrchLocationCodeList.Add(item.LocationCode));
            else
                securityUserSearch.SrchLocationCodeList.Add(securityUserSearch.SrchLocationCode.Value);

            securityUserSearch.SrchUserSections = CurrentUser.UserSections;
            // The session employee codes are widened to nullable ints to match the search model's
            // list type.
            securityUserSearch.SrchUserEmployees = CurrentUser.UserEmployees.Cast<int?>().ToList();


            List<SecurityUserModel> securityUsers = _securityUserRepository.GetAllByLocationList(securityUserSearch);

            // Kendo applies the grid's paging, sorting and filtering to the fully loaded list in
            // memory, so the repository returns every matching row.
            return Json(securityUsers.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Opens the add or edit form. A null id means a new user, and any other value loads that
        /// user for editing.
        /// </summary>
        public ActionResult Save(int? id)
        {
            // When the caller lacks IsShowUser and an existing user is opened, ViewBag.IsEdit is
            // set for the view. The add or edit privilege check below still decides whether the
            // form opens at all.
            if (!CheckAuthorization((int)CommonPrivileges.IsShowUser))
            {
                if(id != null)
                {
                    ViewBag.IsEdit = true;
                }
                
            }
            // The privilege depends on the mode: a null id requires SecurityUserAdd and an id
            // requires SecurityUserEdit.
            CommonPrivileges privilege = id == null ? CommonPrivileges.SecurityUserAdd : CommonPrivileges.SecurityUserEdit;
            if (!CheckAuthorization((int)privilege))
            {
                return View(UnAuthorized);
            }
            SecurityUserRepository _securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);

            SecurityUserModel securityUserModel;
            if (id != null)
            {
                // ViewBag.HasValue tells the view that an existing record is shown.
                ViewBag.HasValue = true;
                securityUserModel = _securityUserRepository.GetById(id.GetValueOrDefault());
                // The picture lookup sits in a try with an empty catch, so a failure resolving or
                // creating folders leaves UserImage as loaded and the form still opens.
                try
                {
                    if (securityUserModel.EmployeeCode != null)
                    {
                        // GetSex returns a nullable flag, and its value picks the placeholder
                        // picture used when no stored picture exists.
                        var sex = _securityUserRepository.GetSex(securityUserModel.EmployeeCode.GetValueOrDefault());

                        // The ternary maps true to the man picture, false to the woman picture,
                        // and null to the anonymous picture.
                        string depaultImage = sex != true ? (sex == false ? ("~/Content/WomanEmployee.png") : "~/Content/anymnousImage.png") : "~/Content/ManEmployee.png";
                        // Employee-linked users keep their picture as 0.Png under the branch
                        // folder's EmployeesImage/{EmployeeCode} directory, the same place POST
                        // Save writes to. For example, employee code 57 gives
                        // {BranchFolder}/EmployeesImage/57/0.Png.
                        string filePath = CommonHelper.SelectedBranch.BranchFolder + "/EmployeesImage/" + securityUserModel.EmployeeCode.ToString();

                        // The folder is created on first view, so a later save can write into it
                        // without checking again.
                        if (!Directory.Exists(Server.MapPath(filePath)))
                            Directory.CreateDirectory(Server.MapPath(filePath));

                        string imageUrl = filePath + "/0.Png";

                        // The file is tested through its physical path, but the model gets an
                        // app-relative URL that the browser can load.
                        if (System.IO.File.Exists(Server.MapPath(imageUrl)))
                            securityUserModel.UserImage = Url.Content(imageUrl);
                        else
                            securityUserModel.UserImage = Url.Content(depaultImage);
                    }
                    else
                    {
                        // Users without an employee store their picture as {SecurityUserCode}.Png
                        // in the shared UserImage folder, the name SaveUserImage writes. For
                        // example, user 12 gives {BranchFolder}/UserImage/12.Png.
                        string filePath = CommonHelper.SelectedBranch.BranchFolder + "/UserImage";
                        if (!Directory.Exists(Server.MapPath(filePath)))
                            Directory.CreateDirectory(Server.MapPath(filePath));

                        string imageUrl = filePath + string.Format("/{0}.Png", securityUserModel.SecurityUserCode);

                        if (System.IO.File.Exists(Server.MapPath(imageUrl)))
                            securityUserModel.UserImage = Url.Content(imageUrl);
                        else
                            securityUserModel.UserImage = Url.Content("~/Content/anymnousImage.png");
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // A new user starts with mobile language "ar", skin "skin-2", active and editable,
                // with security level 0.
                securityUserModel = new SecurityUserModel();
                securityUserModel.MobileLang = "ar";
                securityUserModel.Skin = "skin-2";
                securityUserModel.IsActive = true;
                securityUserModel.IsEditable = true;
                securityUserModel.SecurityLevel = default(int);
            }
            // An empty signature gets the anonymous placeholder for display. POST Save recognises
            // this file name and stores null instead of the placeholder.
            if (string.IsNullOrEmpty(securityUserModel.SignaturePhoto)) {
                securityUserModel.SignaturePhoto = Url.Content("~/Content/anymnousImage.png");
            }
            // AJAX requests get the form as a partial view, and other requests get the full page.
            // Both use the same model.
            if (Request.IsAjaxRequest())

                return PartialView(securityUserModel);
            return View(securityUserModel);
        }
        /// <summary>
        /// Sends a notice e-mail when the allowed users count is reached and the additional permission users count is used.
        /// </summary>
        private void SendEmailForAdditionalUsersCount()
        {
            // The recipient address comes from the MailUserNameForPermissionUsersCount config
            // parameter, and the part before '@' becomes its display name. For example, "ops@host"
            // gives the name "ops".
            var mail = CommonHelper.GetConfigParameter("MailUserNameForPermissionUsersCount").ConfigValue;
            var userName = mail.Split('@')[0];
            // The body names the branch by its DatabaseName, so the reader can tell which client
            // reached the limit.
            var body = "Client( " + CommonHelper.SelectedBranch.DatabaseName + 
                ") reached to maximum allowed users count and used Additional Permission Users Count ";
            var toList = new List<MailAddress>()
            {
                new MailAddress(mail, userName)
            };

            // The mail is sent with the branch email files folder and the SecurityUser menu id,
            // and record code 0 because no single user is involved.
            this.SendMailWithEmbeddedImagesAsync(ConnectionString, toList, null, null, "Additional Permission Users Count", body, base.Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? ""), "AdditionalPermissionUsersCount", 0, (int)SystemMenus.SecurityUser, null, blindCopy: true);
        }
        /// <summary>
        /// Makes the ajax call to check the count of active users.
        /// </summary>
        /// <returns></returns>
        public ActionResult ChaeckActiveUsersCount()
        {
            bool isInventoryPlus = false;
            // If the app module lookup throws, the error is logged and isInventoryPlus stays
            // false, so the license is still read instead of the action failing.
            try
            {
                AppModuleRepository _app = new AppModuleRepository(ConnectionString, CurrentLanguage);
                AppModuleModel appModuleBe = _app.GetById(12);
                isInventoryPlus = appModuleBe.IsLicensed;
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Database, "Inventory not exist in app Moduel table");
            }
            BranchLicenseSetupRepository _branchLicenseSetupRepository = new BranchLicenseSetupRepository(AppConnectionString);
            // License data is read through AppConnectionString, not the branch ConnectionString,
            // and a null BranchId becomes 0.
            BranchModel licenseData = _branchLicenseSetupRepository.GetBranchLicenseByClientCode(ClientCode, CommonHelper.SelectedBranch.BranchId ?? default, isInventoryPlus);
            var activeUsersCount = licenseData.ActiveUserCount;
            var usersCountLicense = Convert.ToInt32(licenseData.UsersCountLicense);

            // Once active users reach the base license, extra PermissionUsersCountLicense seats
            // may be used. For example, 10 active with base 10 and extra 2 gives a limit of 12;
            // since 10 < 12 the check passes and the notice mail goes out. With extra 0 the
            // request is refused.
            if (licenseData.ActiveUserCount >= usersCountLicense)
            {
                // check AdditionalPermissionUsersCount
                int permissionUsersCountLicense = Convert.ToInt32(licenseData.PermissionUsersCountLicense);
                if (permissionUsersCountLicense > 0)
                {
                    usersCountLicense += permissionUsersCountLicense;
                    if (activeUsersCount >= usersCountLicense)
                    {
                        return Json(new { Success = false, Message = SecurityUserRes.MsgYouReachedMaxAllowedUsers }, JsonRequestBehavior.AllowGet);
                    }
                    // Every passing check inside the extra band sends the notice mail again,
                    // including this read-only check.
                    SendEmailForAdditionalUsersCount();
                }
                else
                {
                    return Json(new { Success = false, Message = SecurityUserRes.MsgYouReachedMaxAllowedUsers }, JsonRequestBehavior.AllowGet);
                }
            }
            return Json(new { Success = true }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Creates or updates a user, where a null SecurityUserCode means create. Answers with JSON
        /// holding Success, Message and the stored UserImage path.
        /// </summary>
        [HttpPost]
        public ActionResult Save(SecurityUserModel model)
        {
            if (!CheckAuthorization((int)CommonPrivileges.SecurityUserSave))
                return View(UnAuthorized);

            SecurityUserRepository _securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);

            // The config value is turned into a bool with Convert.ToBoolean, so it must hold
            // boolean text.
            var sendEmailToNewOrUpdatedUser = Convert.ToBoolean(CommonHelper.GetConfigParameter("SendEmailToNewOrUpdatedUser").ConfigValue);

            var emailCanBeSentToUser = true; ;
            // The form shows "*****" in place of the real password. Posting it back unchanged
            // means keep the stored password, and it also clears the mail flag, because an
            // unchanged password alone is not mailed.
            if (model.SecurityUserCode != null && model.Password == "*****")
            {
                model.Password = _securityUserRepository.GetById(model.SecurityUserCode.GetValueOrDefault()).Password;
                emailCanBeSentToUser = false;
            }
            // With the password kept and mail enabled, mail is still allowed if the posted
            // username differs from the stored one. For example, renaming "a1" to "a2" mails the
            // user, and saving "a1" again does not.
            if (model.SecurityUserCode != null && !emailCanBeSentToUser && sendEmailToNewOrUpdatedUser)
            {
                emailCanBeSentToUser = model.UserName != _securityUserRepository.GetById(model.SecurityUserCode.GetValueOrDefault()).UserName;
            }

            // Validation errors return before any license, file or database work is done.
            if (!ModelState.IsValid)
                return Json(new { Success = false, Message = GetModelError() });
            // Only new users take a license seat, so the license rule runs for creates only and
            // edits skip it.
            if (model.SecurityUserCode == null)
            {
                AppModuleRepository _app = new AppModuleRepository(ConnectionString, CurrentLanguage);
                AppModuleModel appModuleBe = _app.GetById(12);
                // The licensed flag of this app module record becomes the isInventoryPlus argument
                // of the license query, as in ChaeckActiveUsersCount.
                bool isInventoryPlus = appModuleBe.IsLicensed;
                BranchLicenseSetupRepository _branchLicenseSetupRepository = new BranchLicenseSetupRepository(AppConnectionString);
                var licenseData = _branchLicenseSetupRepository.GetBranchLicenseByClientCode(ClientCode, CommonHelper.SelectedBranch.BranchId ?? default, isInventoryPlus);
                var activeUsersCount = licenseData.ActiveUserCount;
                var usersCountLicense = Convert.ToInt32(licenseData.UsersCountLicense);

                if (licenseData.ActiveUserCount >= usersCountLicense)
                {
                    // check AdditionalPermissionUsersCount
                    int permissionUsersCountLicense = Convert.ToInt32(licenseData.PermissionUsersCountLicense);
                    if (permissionUsersCountLicense > 0)
                    {
                        usersCountLicense += permissionUsersCountLicense;
                        if (activeUsersCount >= usersCountLicense)
                        {
                            return Json(new { Success = false, Message = SecurityUserRes.MsgYouReachedMaxAllowedUsers });
                        }
                        SendEmailForAdditionalUsersCount();
                    }
                    else
                    {
                        return Json(new { Success = false, Message = SecurityUserRes.MsgYouReachedMaxAllowedUsers });
                    }
                }


            }
            var isUpdate = model.SecurityUserCode != null;

            // The stored row is read before the save so the audit log can compare old and new
            // values. It is loaded only for updates with auditing on, so inserts log a null old
            // entity.
            SecurityUserModel oldEntity = null;
            if (isUpdate && AppSettings.AuditingDataEnabled)
                oldEntity = _securityUserRepository.GetById(model.SecurityUserCode.GetValueOrDefault());

            try
            {
                #region Save User Image To Files
                // For employee-linked users, the picture is copied from the posted app-relative
                // path into EmployeesImage/{EmployeeCode} as both 0.Png and 1.Png. Failures are
                // swallowed, and the save goes on without the picture.
                try
                {
                    if (!string.IsNullOrEmpty(model.UserImage) && model.EmployeeCode != null && IsImageFile(model.UserImage))
                    {
                        var photoNewName = Path.GetFileName(model.UserImage);
                        var filePath = Path.GetFullPath(model.UserImage);
                        string folderPath = (CommonHelper.SelectedBranch.BranchFolder) + "/EmployeesImage/" + model.EmployeeCode;

                        if (!Directory.Exists(Server.MapPath(folderPath)))
                        {
                            Directory.CreateDirectory(Server.MapPath(folderPath));
                        }

                        string newImageUrl = folderPath + "/0.Png";

                        // The source bytes are read before the existing 0.Png is deleted, so this
                        // also works when the posted path is that same file.
                        if (System.IO.File.Exists(Server.MapPath(newImageUrl)))
                        {

                            var data = System.IO.File.ReadAllBytes(Server.MapPath(model.UserImage));

                            System.IO.File.Delete(Server.MapPath(newImageUrl));

                            var imageName = "0.Png";
                            var destPathimage = Path.Combine(Server.MapPath(folderPath), imageName);
                            System.IO.File.WriteAllBytes(destPathimage, data);

                            // 1.Png is removed and rewritten with the same bytes as 0.Png, so both
                            // files always hold the latest picture.
                            string newSignatureImageUrl = folderPath + "/1.Png";

                            if (System.IO.File.Exists(Server.MapPath(newSignatureImageUrl)))
                            {
                                System.IO.File.Delete(Server.MapPath(newSignatureImageUrl));
                            }

                            var signatureImageName = "1.Png";
                            var destPathSignatureimage = Path.Combine(Server.MapPath(folderPath), signatureImageName);
                            System.IO.File.WriteAllBytes(destPathSignatureimage, data);
                        }
                        else
                        {
                            // For a first picture, the same bytes go to both 0.Png and 1.Png.
                            // WriteAllBytes replaces any 1.Png already there.
                            byte[] bytes = System.IO.File.ReadAllBytes(Server.MapPath(model.UserImage));

                            var imageName = "0.Png";
                            var destPathimage = Path.Combine(Server.MapPath(folderPath), imageName);
                            System.IO.File.WriteAllBytes(destPathimage, bytes);


                            var signatureImageName = "1.Png";
                            var destPathSignatureimage = Path.Combine(Server.MapPath(folderPath), signatureImageName);
                            System.IO.File.WriteAllBytes(destPathSignatureimage, bytes);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                #endregion

                // The image path is held aside and cleared on the model so the repository never
                // stores it. It is put back only after a successful save, for SaveUserImage and
                // the response.
                var userImage = model.UserImage;
                model.UserImage = null;
                if (!string.IsNullOrEmpty(model.SignaturePhoto))
                {
                    // The placeholder set by GET Save maps to null. Any other value becomes a
                    // base64 data URI through GetSignaturePhoto, or null when it is not an image
                    // file.
                    model.SignaturePhoto = model.SignaturePhoto.Contains("anymnousImage.png") ? null : GetSignaturePhoto(model.SignaturePhoto);
                }
                // The password policy is skipped when the posted value verifies against the
                // DefualtPassword config value.
                if (!CheckIsDefaultPassword(model.Password))
                {
                    int passwordCount;
                    // The return codes map to messages: -1 too short (the message shows the
                    // required length from passwordCount), -2 no digit, -3 no letter, -4 no
                    // symbol. Any other value lets the save continue.
                    int checkValidationPassword = CheckValidationPassword(model.Password, model.SecurityGroupCode.GetValueOrDefault(), out passwordCount);
                    if (checkValidationPassword == -1)
                    {
                        return Json(new { Success = false, Message = string.Format(SecurityUserRes.MsgPasswordCount, passwordCount) });
                    }
                    else if (checkValidationPassword == -2)
                    {
                        return Json(new { Success = false, Message = SecurityUserRes.MsgPasswordNumber });
                    }
                    else if (checkValidationPassword == -3)
                    {
                        return Json(new { Success = false, Message = SecurityUserRes.MsgPasswordCharacters });
                    }
                    else if (checkValidationPassword == -4)
                    {
                        return Json(new { Success = false, Message = SecurityUserRes.MsgPasswordSymbols });
                    }
                }

                // The app connection string and the selected branch travel with the model for the
                // repository's branch-wide operations.
                model.AppConnectionString = AppConnectionString;
                model.DefaultBranchId = CommonHelper.SelectedBranch.BranchId;
                if (isUpdate)
                {
                    // A non-null ClientUserCode decides whether a general user is updated in all
                    // branches or added to them. Both run only when Edit reported success, and
                    // non-general users touch neither.
                    var isGeneralUser = model.ClientUserCode != null;
                    _securityUserRepository.Edit(model);

                    if (model.IsGeneral && isGeneralUser && _securityUserRepository.OperationResult > 0)
                        _securityUserRepository.UpdateUserToAllBranches(model, ClientCode, CurrentUser.SelectedBranchId);

                    else if (model.IsGeneral && !isGeneralUser && _securityUserRepository.OperationResult > 0)
                        _securityUserRepository.AddUserToAllBranches(model, ClientCode, CurrentUser.SelectedBranchId);

                    // The update mail goes out only when the feature flag is on and
                    // emailCanBeSentToUser survived the password and username checks above.
                    if (sendEmailToNewOrUpdatedUser && emailCanBeSentToUser)
                    {
                        var emailTemplateCode = EmailTemplateCodes.UpdateSecurityUserEmailTemplate;
                        var emailTemplate = GetEmailTemplate(model, emailTemplateCode);
                        var securityEmployee = new List<SecurityUserModel>();
                        securityEmployee.Add(model);
                        // The mailing list can be null or empty, and then no mail is sent and the
                        // save still succeeds.
                        var toMailingList = GetToMailingList(securityEmployee);
                        if (toMailingList != null && toMailingList.Any())
                        {
                            SendMailWithEmbeddedImagesAsync(ConnectionString, toMailingList, null, null, emailTemplate.Subject, emailTemplate.Body, Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? ""), "SendEmailToUpdatedUser", model.SecurityUserCode.GetValueOrDefault(), (int)SystemMenus.SecurityUser, null, blindCopy: true);
                        }
                    }
                }
                else
                {
                    // Add returns the new code, which is written back so image naming, the mail
                    // and the audit entry all use it.
                    model.SecurityUserCode = _securityUserRepository.Add(model);

                    if (model.IsGeneral && _securityUserRepository.OperationResult > 0)
                        _securityUserRepository.AddUserToAllBranches(model, ClientCode, CurrentUser.SelectedBranchId);

                    // New users are mailed whenever the flag is on, without the change test used
                    // for updates.
                    if (sendEmailToNewOrUpdatedUser)
                    {
                        var emailTemplateCode = EmailTemplateCodes.AddSecurityUserEmailTemplate;
                        var emailTemplate = GetEmailTemplate(model, emailTemplateCode);
                        var securityEmployee = new List<SecurityUserModel>();
                        securityEmployee.Add(model);
                        var toMailingList = GetToMailingList(securityEmployee);
                        if (toMailingList != null && toMailingList.Any())
                        {
                            SendMailWithEmbeddedImagesAsync(ConnectionString, toMailingList, null, null, emailTemplate.Subject, emailTemplate.Body, Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? ""), "SendEmailToNewUser", model.SecurityUserCode.GetValueOrDefault(), (int)SystemMenus.SecurityUser, null, blindCopy: true);
                        }
                    }


                }
                bool isSaved;
                string message;
                // OperationResult holds the result of the last Edit or Add call, and a positive
                // value means the user was saved.
                if (_securityUserRepository.OperationResult > 0)
                {
                    isSaved = true;
                    message = ValidationMessageRes.SaveSuccess;
                    model.UserImage = userImage;
                    // Pictures of users without an employee are copied only now, because their
                    // file name needs the SecurityUserCode, which a new user has only after Add.
                    SaveUserImage(model);

                    // Editing one's own account refreshes the picture in the session's LoggedUser,
                    // so the layout shows it without logging in again.
                    if (model.SecurityUserCode == CurrentUser.UserCode)
                    {
                        LoggedUser user = CurrentUser;
                        user.UserImage = model.UserImage;
                        Session["LoggedUser"] = user;
                    }
                    // The current user's temporary upload files are deleted only after a
                    // successful save, once both picture copies are done.
                    ClearTempImage();
                    if (AppSettings.AuditingDataEnabled)
                        LogDataSave(model.SecurityUserCode.GetValueOrDefault(), oldEntity);
                }
                else
                {
                    isSaved = false;
                    // -2 and -1 are the repository's codes for an employee already linked to a
                    // user and a username already in use. Any other value gives the generic save
                    // failure.
                    switch (_securityUserRepository.OperationResult)
                    {
                        case -2:
                            message = SecurityUserRes.EmployeeAlreadyExist;
                            break;
                        case -1:
                            message = SecurityUserRes.UserNameAlreadyExist;
                            break;
                        default:
                            message = ValidationMessageRes.SaveFailed;
                            break;
                    }
                }
                // UserImage in the response is the posted path on success and null on failure,
                // because it is put back only in the success branch.
                return Json(new { Success = isSaved, Message = message, UserImage = model.UserImage });
            }
            catch (Exception exception)
            {
                // Exceptions from the save path are logged under the database category and
                // answered with the general error below.
                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Database, "Save Security User Error");
            }
            return Json(new { Success = false, Message = ValidationMessageRes.GeneralError });
        }

        bool CheckIsDefaultPassword(string password)
        {
            // Returns the result of EncryptionManager.Verify on the configured default password
            // and the posted value.
            var defaultPassword = CommonHelper.GetConfigParameter("DefualtPassword").ConfigValue;
            return BLL.Base.EncryptionManager.Verify(defaultPassword, password);
        }

        /// <summary>
        /// Loads the template for the given code and fills its body through RazorParse with the
        /// user's English name, Arabic name and username. The subject is returned as stored.
        /// </summary>
        private EmailTemplateModel GetEmailTemplate(SecurityUserModel securityUser, EmailTemplateCodes emailTemplateCode)
        {
            EmailTemplateRepository emailTemplateRepository = new EmailTemplateRepository(
                                          ConnectionString, CurrentLanguage);
            EmailTemplateModel emailTemplate = emailTemplateRepository
                .GetEmailTemplate(emailTemplateTypeCode: (int)emailTemplateCode);

            SendEmailToUserFields emailFields = new SendEmailToUserFields();
            emailFields.UserNameEn = securityUser.Name;
            emailFields.UserNameAr = securityUser.Arabic_Name;
            emailFields.UserName = securityUser.UserName;

            emailTemplate.Body = emailTemplate.Body.RazorParse(emailFields);

            return emailTemplate;
        }
        /// <summary>
        /// Copies the picture of a user with no employee to UserImage/{SecurityUserCode}.Png.
        /// Employee-linked users are handled earlier in Save, and errors here are swallowed.
        /// </summary>
        private void SaveUserImage(SecurityUserModel model)
        {
            try
            {
                if (!string.IsNullOrEmpty(model.UserImage) && model.EmployeeCode == null && IsImageFile(model.UserImage))
                {
                    var photoNewName = Path.GetFileName(model.UserImage);
                    var filePath = Path.GetFullPath(model.UserImage);
                    string folderPath = (CommonHelper.SelectedBranch.BranchFolder) + "/UserImage";

                    if (!Directory.Exists(Server.MapPath(folderPath)))
                    {
                        Directory.CreateDirectory(Server.MapPath(folderPath));
                    }

                    string newImageUrl = folderPath + string.Format("/{0}.Png", model.SecurityUserCode);
                    if (System.IO.File.Exists(Server.MapPath(newImageUrl)))
                    {
                        // The bytes are read before the old file is deleted, so the posted path
                        // may be the destination itself.
                        byte[] bytes = System.IO.File.ReadAllBytes(Server.MapPath(model.UserImage));
                        System.IO.File.Delete(Server.MapPath(newImageUrl));

                        var imageName = string.Format("{0}.Png", model.SecurityUserCode);
                        var destPath = Path.Combine(Server.MapPath(folderPath), imageName);
                        System.IO.File.WriteAllBytes(destPath, bytes);
                    }
                    else
                    {
                        var newFile = string.Format("{0}.Png", model.SecurityUserCode);
                        var destPath = Path.Combine(Server.MapPath(folderPath), newFile);
                        byte[] bytes = System.IO.File.ReadAllBytes(Server.MapPath(model.UserImage));
                        System.IO.File.WriteAllBytes(destPath, bytes);
                    }

                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Captures the request, user code and connection strings on the request thread, then a
        /// background thread reloads the saved row and writes the audit entry, so the response does
        /// not wait for logging.
        /// </summary>
        private void LogDataSave(int securityUserCode, SecurityUserModel oldEntity)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;
            // The old entity's password goes through EncryptionManager.Encrypt here, and the new
            // entity's inside the thread, so both sides of the log are treated the same way.
            if (oldEntity != null) oldEntity.Password = EncryptionManager.Encrypt(oldEntity.Password);
            var thread = new Thread(t =>
            {
                SecurityUserRepository _securityUserRepository = new SecurityUserRepository(connectionString, CurrentLanguage);
                SecurityUserModel newEntity = _securityUserRepository.GetById(securityUserCode);
                newEntity.Password = EncryptionManager.Encrypt(newEntity.Password);
                // When the username is unchanged (ignoring case), the new entity's username gets
                // the prefix "UserName_". For example, "admin" becomes "UserName_admin".
                if (oldEntity != null && newEntity.UserName.ToLower() == oldEntity.UserName.ToLower()) newEntity.UserName = "UserName_" + newEntity.UserName;
                // A null old entity makes the entry an Add with insert remarks, and otherwise it
                // is an Update.
                LoggingModel loggingModel = new LoggingModel
                {
                    OldEntity = oldEntity,
                    NewEntity = newEntity,
                    Remarks = oldEntity == null ? "Inserting Security User " : "Updating Security User ",
                    RemarksAr = oldEntity == null ? "إضافةالمستخدمين " : "تعديل المستخدمين",
                    AuditType = oldEntity == null ? AuditTypes.Add : AuditTypes.Update
                };
                LogAsync(request, userCode, SystemMenus.SecurityUser, new List<LoggingModel> { loggingModel },
                    connectionString, loggingConnectionString);
            });
            // IsBackground lets the process exit without waiting for this thread.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Applies the group's password policy in a fixed order, and the first failing rule decides
        /// the code. For example, with length 8 and digits and symbols required, "Passw0rd" passes
        /// the length (-1) and digit (-2) checks and returns -4. passwordCount is always set, even
        /// on success.
        /// </summary>
        int CheckValidationPassword(string strPassword, int securityGroupCode, out int passwordCount)
        {
            // The policy repository is built with Languages.Arabic, not CurrentLanguage.
            SecurityRepository _securityRepository = new SecurityRepository(ConnectionString, Languages.Arabic);
            PasswordPolicyModel passwordPolicyModel = _securityRepository.GetUserPasswordPolicyToChangePassword(securityGroupCode);
            passwordCount = passwordPolicyModel.SecurityPasswordCount;
            if (strPassword.Length < passwordPolicyModel.SecurityPasswordCount)
            {
                return -1;
            }
            else
            {
                if (passwordPolicyModel.SecurityPasswordNumber)
                {
                    bool password = CheckPasswordType(strPassword, PasswordCheck.number);
                    if (!password)
                        return -2;
                }
                if (passwordPolicyModel.SecurityPasswordCharacters)
                {
                    // The password is lowercased first, so uppercase letters also satisfy the
                    // letter rule.
                    bool password = CheckPasswordType(strPassword.ToLower(), PasswordCheck.Characters);
                    if (!password)
                        return -3;
                }
                if (passwordPolicyModel.SecurityPasswordSymbols)
                {
                    bool password = CheckPasswordType(strPassword, PasswordCheck.symbols);
                    if (!password)
                        return -4;
                }
                return 1;
            }
        }

        /// <summary>
        /// char.IsNumber accepts any Unicode numeric character, the letter rule only ASCII a–z, and
        /// the symbol rule only the characters in strSymbols. An unknown check type returns false.
        /// </summary>
        private bool CheckPasswordType(string strPassword, PasswordCheck strCheck)
        {
            string strCharacters = "abcdefghijklmnopqrstuvwxyz";
            string strSymbols = "!@#$%^&*?_~";
            switch (strCheck)
            {
                case PasswordCheck.number:
                    return strPassword.Any(char.IsNumber);
                case PasswordCheck.Characters:
                    return strPassword.Any(enteredCharacters => strCharacters.Contains(enteredCharacters.ToString()));
                case PasswordCheck.symbols:
                    return strPassword.Any(enteredCharacters => strSymbols.Contains(enteredCharacters.ToString()));
                default:
                    return false;
            }
        }

        /// <summary>
        /// Deletes every file directly inside the current user's temp archive folder, leaving
        /// subfolders and the folder itself. A missing folder does nothing.
        /// </summary>
        private void ClearTempImage()
        {
            string path = Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName);

            if (Directory.Exists(path))
            {
                DirectoryInfo di = new DirectoryInfo(path);

                foreach (FileInfo file in di.GetFiles())
                {
                    file.Delete();
                }
            }
        }

        /// <summary>
        /// A value that is already a data URI is returned as it is. Otherwise the file at the
        /// app-relative path is read and wrapped as a base64 URI with the gif media type, whatever
        /// the file's format.
        /// </summary>
        private string GetUserImage(string userImage)
        {
            if (userImage.Contains("data:image/gif;base64,"))
            {
                return userImage;
            }

            var bytes = System.IO.File.ReadAllBytes(Server.MapPath(userImage));
            return "data:image/gif;base64," + Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// Works like GetUserImage, but a path without an image extension returns null instead of
        /// being read.
        /// </summary>
        private string GetSignaturePhoto(string signaturePhoto)
        {
            if (signaturePhoto.Contains("data:image/gif;base64,"))
            {
                return signaturePhoto;
            }

            if (!IsImageFile(signaturePhoto))
            {
                return null;
            }

            var bytes = System.IO.File.ReadAllBytes(Server.MapPath(signaturePhoto));
            return "data:image/gif;base64," + Convert.ToBase64String(bytes);
        }

        private bool IsImageFile(string path)
        {
            // The extension is matched case-insensitively, so "x.JPG" passes and "x.pdf" fails.
            var extension = Path.GetExtension(path).ToLowerInvariant();
            return new[] { ".png", ".jpg", ".jpeg", ".gif", ".bmp" }.Contains(extension);
        }

        /// <summary>
        /// Deletes a user and answers with JSON. A repository result of -1 means the user is linked
        /// to other records.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(int id)
        {

            if (!CheckAuthorization((int)CommonPrivileges.SecurityUserDelete))
            {
                return View(UnAuthorized);
            }
            SecurityUserRepository _securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            SecurityUserModel oldEntity = null;
            // The row is loaded before deletion because it can no longer be read afterwards for
            // the audit entry.
            if (AppSettings.AuditingDataEnabled)
            {
                oldEntity = _securityUserRepository.GetById(id);
            }
            try
            {
                _securityUserRepository.Delete(id);
                bool isDeleted;
                string message;
                if (_securityUserRepository.OperationResult > 0)
                {
                    isDeleted = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    isDeleted = false;
                    switch (_securityUserRepository.OperationResult)
                    {
                        case -1:
                            message = SecurityUserRes.MsgSecurityUserRelatedToOther;
                            break;
                        default:
                            message = ValidationMessageRes.DeleteFailed;
                            break;
                    }
                }

                // Only successful deletes are audited, and the entry uses the row loaded before
                // the delete.
                if (isDeleted && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity);
                }

                return Json(new { Success = isDeleted, Message = message });
            }
            catch (Exception Exception)
            {
                LogInterface.WriteLog(Exception.ToString(), LogInterface.LogCategory.Database, "Delete Security User Error");
            }

            return Json(new { Success = false, Message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Follows the same background pattern as LogDataSave but logs only the old entity, with
        /// the Delete audit type. The password here is passed without the Encrypt step.
        /// </summary>
        private void LogDataDelete(SecurityUserModel oldEntity)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;

            var thread = new Thread(t =>
            {
                string removingRecord = "Removing Security User";
                string removingRecordAr = "حذف المستخدمين   ";
                var loggingList = new List<LoggingModel>();
                loggingList.Add(new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = removingRecord,
                    RemarksAr = removingRecordAr,
                    AuditType = AuditTypes.Delete
                });
                LogAsync(request, userCode, SystemMenus.SecurityUser, loggingList,
                    connectionString, loggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Any posted location and active filter are replaced by the current user's location and
        /// active only. A missing search object becomes an empty one.
        /// </summary>
        public ActionResult SearchSecurityUsers([DataSourceRequest] DataSourceRequest request, SecurityUserSearch securityUserSearch)
        {
            if (securityUserSearch == null)
                securityUserSearch = new SecurityUserSearch();
            securityUserSearch.SrchLocationCode = CurrentUser.LocationCode;
            securityUserSearch.SrchIsActive = 1;

            SecurityUserRepository _securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            List<SecurityUserModel> securityUsers = _securityUserRepository.GetAll(securityUserSearch);
            return Json(securityUsers.ToDataSourceResult(request));
        }
        [HttpPost]
        public ActionResult GetEmployeesByLocations([DataSourceRequest] DataSourceRequest request, List<byte?> locationCode)
        {
            // No locations gives a plain empty JSON array rather than a grid result.
            if (locationCode == null || locationCode.Count == 0)
            {
                return Json(new List<EmployeeModel>());
            }
            EmployeeRepository _employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<EmployeeModel> employees = _employeeRepository.GetEmployeesByLocations(locationCode, CurrentCountry);
            return Json(employees.ToDataSourceResult(request));
        }
        public ActionResult FindSecurityUserPrivilege([DataSourceRequest] DataSourceRequest request, int? groupCode)
        {
            SecurityUserRepository _securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            // FindSecurityUserPrivilege limits results to the session's employee list, while
            // FindSecurityUsers below passes no list.
            var employeeList = CurrentUser.UserEmployees.Cast<int?>().ToList();

            List<SecurityUserModel> securityUsers = _securityUserRepository.FindUsersByGroup((int)CurrentUser.LocationCode, CurrentUser.UserCode, groupCode, employeeList);
            return Json(securityUsers.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public ActionResult FindSecurityUsers([DataSourceRequest] DataSourceRequest request, int? groupCode)
        {
            SecurityUserRepository _securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            List<SecurityUserModel> securityUsers = _securityUserRepository.FindUsersByGroup((int)CurrentUser.LocationCode, CurrentUser.UserCode, groupCode);
            return Json(securityUsers.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public ActionResult FindAllSecurityUsers()
        {
            SecurityUserRepository _securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            List<SecurityUserModel> securityUsers = _securityUserRepository.FindUsersByGroup((int)CurrentUser.LocationCode, CurrentUser.UserCode, null);
            // Returns the plain list rather than a DataSourceResult, for callers that are not
            // Kendo grids.
            return Json(securityUsers, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The location defaults to the current user's. When DisplayAllUserInChangeSign is false,
        /// the session employee list limits results; otherwise null is passed. The next two actions
        /// repeat this and differ only in the repository method.
        /// </summary>
        public ActionResult FindSecurityUsersFilter(string Filter, int? locationCode)
        {
            SecurityUserRepository _securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);

            var displayAllUserInChangeSign = Convert.ToBoolean(CommonHelper.GetConfigParameter("DisplayAllUserInChangeSign").ConfigValue);
            List<int?> employeeList = null;
            if (!locationCode.HasValue)
            {
                locationCode = (int)CurrentUser.LocationCode;
            }
            if (!displayAllUserInChangeSign)
            {
                employeeList = CurrentUser.UserEmployees.Cast<int?>().ToList();
            }
            List<SecurityUserModel> securityUsers = _securityUserRepository.FindAllUsersActiveByGroup(locationCode.GetValueOrDefault(), CurrentUser.UserCode, null, employeeList, Filter, CurrentCountry);

            return Json(securityUsers, JsonRequestBehavior.AllowGet);
        }
        public ActionResult FindSecurityUsersFilterForChangeSignatur(string Filter, int? locationCode)
        {
            SecurityUserRepository _securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);

            var displayAllUserInChangeSign = Convert.ToBoolean(CommonHelper.GetConfigParameter("DisplayAllUserInChangeSign").ConfigValue);
            List<int?> employeeList = null;
            if (!locationCode.HasValue)
            {
                locationCode = (int)CurrentUser.LocationCode;
            }
            if (!displayAllUserInChangeSign)
            {
                employeeList = CurrentUser.UserEmployees.Cast<int?>().ToList();
            }
            // Like the previous action but calls FindAllUsersActive.
            List<SecurityUserModel> securityUsers = _securityUserRepository.FindAllUsersActive(locationCode.GetValueOrDefault(), CurrentUser.UserCode, null, employeeList, Filter, CurrentCountry);

            return Json(securityUsers, JsonRequestBehavior.AllowGet);
        }
        public ActionResult FindAllSecurityUsersFilter(string Filter, int? locationCode)
        {
            SecurityUserRepository _securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);

            var displayAllUserInChangeSign = Convert.ToBoolean(CommonHelper.GetConfigParameter("DisplayAllUserInChangeSign").ConfigValue);
            List<int?> employeeList = null;
            if (!locationCode.HasValue)
            {
                locationCode = (int)CurrentUser.LocationCode;
            }
            if (!displayAllUserInChangeSign)
            {
                employeeList = CurrentUser.UserEmployees.Cast<int?>().ToList();
            }
            // Like the previous two actions but calls FindAllUsersByGroup, which takes no country.
            List<SecurityUserModel> securityUsers = _securityUserRepository.FindAllUsersByGroup(locationCode.GetValueOrDefault(), CurrentUser.UserCode, null, employeeList, Filter);

            return Json(securityUsers, JsonRequestBehavior.AllowGet);
        }

        public ActionResult FindAllUsers()
        {
           
            SecurityUserRepository _securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            // Passes no employee list and an empty filter string, across the current user's
            // location.
            List<SecurityUserModel> securityUsers = _securityUserRepository.FindAllUsersByGroup((int)CurrentUser.LocationCode, CurrentUser.UserCode, null, null, "");
            return Json(securityUsers, JsonRequestBehavior.AllowGet);
        }

        public ActionResult FindAllUsersFilter(string Filter, int? locationCode)
        {
            // The location defaults to the current user's. No employee list is passed, regardless
            // of DisplayAllUserInChangeSign.
            if (!locationCode.HasValue)
            {
                locationCode = (int)CurrentUser.LocationCode;
            }
            SecurityUserRepository _securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            List<SecurityUserModel> securityUsers = _securityUserRepository.FindAllUsersByGroup(locationCode.GetValueOrDefault(), CurrentUser.UserCode, null, null, Filter);

            return Json(securityUsers, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Activates or deactivates a user. The license rule runs only when activating, so
        /// deactivation is never limited; its message is the active-users variant.
        /// </summary>
        [HttpPost]
        public ActionResult ActivateUser(int userCode, bool isActive)
        {
            if (!CheckAuthorization((int)CommonPrivileges.SecurityUserEdit))
            {
                return View(UnAuthorized);
            }
            SecurityUserRepository _securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            if (isActive)
            {
                AppModuleRepository _app = new AppModuleRepository(ConnectionString, CurrentLanguage);
                AppModuleModel appModuleBe = _app.GetById(12);
                bool isInventoryPlus = appModuleBe.IsLicensed;
                BranchLicenseSetupRepository _branchLicenseSetupRepository = new BranchLicenseSetupRepository(AppConnectionString);
                var licenseData = _branchLicenseSetupRepository.GetBranchLicenseByClientCode(ClientCode, CommonHelper.SelectedBranch.BranchId ?? default, isInventoryPlus);
                var activeUsersCount = licenseData.ActiveUserCount;
                var usersCountLicense = Convert.ToInt32(licenseData.UsersCountLicense);

                if (licenseData.ActiveUserCount >= usersCountLicense)
                {
                    // check AdditionalPermissionUsersCount
                    int permissionUsersCountLicense= Convert.ToInt32(licenseData.PermissionUsersCountLicense);
                    if (permissionUsersCountLicense>0)
                    {
                        usersCountLicense += permissionUsersCountLicense;
                        if (activeUsersCount >= usersCountLicense)
                        {
                            return Json(new { Success = false, Message = SecurityUserRes.MsgYouReachedMaxAllowedActiveUsers });
                        }
                        SendEmailForAdditionalUsersCount();
                    }
                    else
                    {
                        return Json(new { Success = false, Message = SecurityUserRes.MsgYouReachedMaxAllowedActiveUsers });
                    }
                }
            }
            // The row is read before the change only when auditing is on.
            SecurityUserModel oldEntity = null;
            if (AppSettings.AuditingDataEnabled)
            {
                oldEntity = _securityUserRepository.GetById(userCode);
            }
            try
            {
                _securityUserRepository.ActivateUser(userCode, isActive);
                bool isSaved;
                string message;
                if (_securityUserRepository.OperationResult > 0)
                {
                    isSaved = true;
                    message = ValidationMessageRes.SaveSuccess;

                    if (AppSettings.AuditingDataEnabled)
                    {
                        // The save logger is reused, so an activation or deactivation is recorded
                        // as an update.
                        LogDataSave(userCode, oldEntity);
                    }
                }
                else
                {
                    isSaved = false;
                    message = ValidationMessageRes.SaveFailed;
                }
                return Json(new { Success = isSaved, Message = message });
            }
            catch (Exception exception)
            {
                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Database, "Activate Security User Error");
            }
            return Json(new { Success = false, Message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Builds SQL WHERE text for the report view and passes it in ViewBag.Filter. Starting with
        /// "where 1=1" lets each present condition be appended with "And". Text values have single
        /// quotes doubled inside N'' literals, and numbers are formatted in directly. For example,
        /// group 4 with active 1 adds "And [SecurityGroup].[SecurityGroupCode]= 4" and "And
        /// [SecurityUser].[IsActive]= 1".
        /// </summary>
        public ActionResult Report(SecurityUserSearch securityUserSearch)
        {

            StringBuilder filter = new StringBuilder();
            filter.AppendLine("where 1=1 ");
            if (!string.IsNullOrEmpty(securityUserSearch.SrchUserName))
            {
                // Quotes are doubled inside the literal, so a name "A'B" becomes N'A''B'.
                filter.AppendLine("And  [SecurityUser].[Name] =N'" + securityUserSearch.SrchUserName.Replace("'", "''") + "'");
            }
            if (securityUserSearch.SrchSecurityGroupCode != null)
            {
                filter.AppendLine(string.Format("And  [SecurityGroup].[SecurityGroupCode]= {0}", securityUserSearch.SrchSecurityGroupCode));
            }
            if (securityUserSearch.SrchEmpCode != null)
            {
                filter.AppendLine(string.Format("And  [Employees].[EmployeeCode]= {0}", securityUserSearch.SrchEmpCode));
            }
            if (!string.IsNullOrEmpty(securityUserSearch.SrchDivitionCode))
            {
                filter.AppendLine("And  [Divisions].[DivisionCode]= N'" + securityUserSearch.SrchDivitionCode.Replace("'", "''") + "'");
            }
            if (securityUserSearch.SrchIsActive != null)
            {
                filter.AppendLine(string.Format("And [SecurityUser].[IsActive]= {0}", securityUserSearch.SrchIsActive));
            }
            ViewBag.Filter = filter;
            if (Request.IsAjaxRequest())
                return PartialView("Report");
            return View("Report");
        }

        /// <summary>
        /// check user populated if displayAllEmployees  in case true retun all user in Security group else return user depended  on Employee.    
        /// </summary>
        /// <param name="groupCode"></param>
        /// <param name="locationCode"></param>
        /// <param name="displayAllEmployees"></param>
        /// <returns><see cref="SecurityUserModel"/></returns>
        public ActionResult GetSecurityUserPrivilege(int? groupCode, byte locationCode, bool displayAllEmployees)
        {
            SecurityUserRepository _securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            List<SecurityUserModel> securityUsers = new List<SecurityUserModel>();
            if (displayAllEmployees)
            {
                securityUsers = _securityUserRepository.FindUsersByGroup(locationCode, CurrentUser.UserCode, groupCode);
            }
            else
            {
                List<int?> employeeList = new List<int?>();
                // The session employee list covers only the user's current location, so for any
                // other location the employees are loaded from the repository.
                if (CurrentUser.LocationCode == locationCode)
                {
                    employeeList = CurrentUser.UserEmployees.Cast<int?>().ToList();
                }
                else
                {
                    employeeList = _securityUserRepository.GetUserEmployees(CurrentUser.UserCode, locationCode).Cast<int?>().ToList();
                }
                securityUsers = _securityUserRepository.FindUsersByGroup(locationCode, CurrentUser.UserCode, groupCode, employeeList);
            }
            return Json(securityUsers, JsonRequestBehavior.AllowGet);


        }

        public ActionResult GetUsersForRecruitMent()
        {
            SecurityUserRepository _securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            // Uses the current user's location.
            List<SecurityUserModel> securityUsers = _securityUserRepository.GetUsersForRecruitMent((int)CurrentUser.LocationCode);
            return Json(securityUsers, JsonRequestBehavior.AllowGet);
        }
        public ActionResult GetGeneralUser()
        {
            SecurityUserRepository _securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            List<SecurityUserModel> securityUsers = _securityUserRepository.GetGeneralUser();
            return Json(securityUsers, JsonRequestBehavior.AllowGet);
        }

        public ActionResult UpdateSecurityUserFromEmployee()
        {
            SecurityUserRepository _securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            // The repository reports success as a bool rather than through OperationResult.
            bool operationResult = _securityUserRepository.UpdateSecurityUserFromEmployee();
            if (operationResult)
                return Json(new { Success = true, Message = ValidationMessageRes.SaveSuccess });
            else
                return Json(new { Success = false, Message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Resets the stored device id of the given user. A positive OperationResult gives the done
        /// message, and anything else gives the general error.
        /// </summary>
        [HttpPost]
        public ActionResult ResetDeviceId(int id)
        {
            SecurityUserRepository _securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);

            try
            {
                _securityUserRepository.ResetUserDeviceId(id);
                bool isSaved;
                string message;
                if (_securityUserRepository.OperationResult > 0)
                {
                    isSaved = true;
                    message = SecurityUserRes.MsgResetDeviceIdDon;
                }
                else
                {
                    isSaved = false;
                    message = ValidationMessageRes.GeneralError;
                }

                return Json(new { Success = isSaved, Message = message });
            }
            catch (Exception exception)
            {
                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Database, "Reset Device Id Error");
            }

            return Json(new { Success = false, Message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Resets the login logs of the given user, passing the client's
        /// ExceededLoginErrorTryAfterMinutes setting. Exceptions give the general error without
        /// being logged.
        /// </summary>
        [HttpPost]
        public ActionResult ResetLoginLogs(int id)
        {
            bool success;
            string message;
            try
            {
                SecurityRepository _securityRepository = new SecurityRepository(ConnectionString, CurrentLanguage);
                _securityRepository.ResetLoginLogs(id, CurrentUser.Client.ExceededLoginErrorTryAfterMinutes);
                if (_securityRepository.OperationResult > 0)
                {
                    success = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    success = false;
                    message = ValidationMessageRes.SaveFailed; ;
                }
            }
            catch (Exception exception)
            {
                success = false;
                message = ValidationMessageRes.GeneralError;
            }

            return Json(new { Success = success, Message = message });
        }

        /// <summary>
        /// Overwrites the template's Body with the parsed forgot-password fields (username and
        /// code) and returns the same text.
        /// </summary>
        private string GetEmailBodyFields(SecurityUserForgotPasswordModel securityUserForgotPassword, EmailTemplateModel emailTemplate)
        {
            ForgotPasswordFields securityUserForgotPasswordFildes = new ForgotPasswordFields
            {
                UserName = securityUserForgotPassword.UserName,
                VercationCode = securityUserForgotPassword.VercationCode.ToString()
            };
            emailTemplate.Body = emailTemplate.Body.RazorParse(securityUserForgotPasswordFildes);

            return emailTemplate.Body;
        }

        /// <summary>
        /// Loads the user for the random password dialog, as a partial for AJAX requests.
        /// </summary>
        [HttpGet]
        public ActionResult RestPasswordRandom(int securityUserCode)
        {
            SecurityUserRepository _securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            SecurityUserModel securityUserModel = _securityUserRepository.GetById(securityUserCode);
            if (Request.IsAjaxRequest())
                return PartialView(securityUserModel);
            return View(securityUserModel);
        }

        /// <summary>
        /// Sends one user a random password at a given address. It checks the edit privilege, then
        /// a non-empty username and email and the email format, each failure with its own message,
        /// before touching the database.
        /// </summary>
        [HttpPost]
        public ActionResult SaveRestPasswordRandom(string username, string email)
        {
            if (!CheckAuthorization((int)CommonPrivileges.SecurityUserEdit))
            {
                return View(UnAuthorized);
            }
            string message;
            try
            {

                if (string.IsNullOrEmpty(username))
                {
                    return Json(new { Success = false, Message = ValidationMessageRes.MsgUserNameRequired });
                }
                if (string.IsNullOrEmpty(email))
                {
                    return Json(new { Success = false, Message = ValidationMessageRes.MsgEmailRequired });
                }

                if (!IsValidEmailAddress(email))
                {
                    return Json(new { Success = false, Message = ValidationMessageRes.EmailNotValidToSendEmail });
                }

                SecurityUserModel securityUserModel = new SecurityUserModel();
                SecurityRepository securityRepository = new SecurityRepository(ConnectionString, CurrentLanguage);
                // IsUserNameValid returns the failure message and fills the user model on success.
                bool commpane = securityRepository.IsUserNameValid(username, out message, out securityUserModel);
                if (!commpane)
                {
                    return Json(new { Success = false, Message = message });
                }
                // The new random password exists only in memory until the mail has been sent.
                securityUserModel.Password = securityRepository.GetRandomString();
                securityUserModel.Email = email.Trim();


                bool emailIsSent = false;
                if (commpane)
                {
                    EmailTemplateRepository _emailTemplateRepository = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
                    EmailTemplateModel emailTemplateModel = _emailTemplateRepository.GetEmailTemplate(
                                                                           (int)EmailTemplateCodes.ResetPasswordRandom,
                                                                              null, null);
                    var toMailingList = GetToMailingByEmail(email, username);
                    // The helper writes the parsed body into emailTemplateModel.Body, which is
                    // what is sent below. The returned string holds the same text.
                    string emailBody = GetEmailBodyResetPasswordRandomFields(emailTemplateModel, securityUserModel);


                    emailIsSent = this.SendMailWithEmbeddedImagesAsync(ConnectionString, toMailingList, null, null, emailTemplateModel.Subject, emailTemplateModel.Body, Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? ""), "ResetPasswordRandom", securityUserModel.SecurityUserCode.GetValueOrDefault(), (int)SystemMenus.SecurityUser, null, blindCopy: true);
                    // The password is stored with status 2 only after the mail call reports
                    // success, so a failed mail leaves the stored password unchanged.
                    if (emailIsSent)
                    {
                        int saveResult = securityRepository.RandomPassword(securityUserModel, 2);
                        if (saveResult > 0)
                        {
                            return Json(new { Success = true, Message = ValidationMessageRes.MsgSendEmailSuccess });
                        }
                        else
                        {
                            return Json(new { Success = false, Message = ValidationMessageRes.MsgSendEmailFailed });
                        }

                    }
                    else
                    {
                        return Json(new { Success = false, Message = ValidationMessageRes.MsgSendEmailFailed });

                    }
                }
                else
                {
                    return Json(new { Success = false, Message = ValidationMessageRes.MsgSendEmailFailed });

                }

            }
            catch (Exception exception)
            {
                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Database, "Random Password");
            }
            return Json(new { Success = false, Message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Sends random passwords to every user in scope. Status filters 2 and 3 are refused, and
        /// only IsSST users may run it.
        /// </summary>
        [HttpPost]
        public ActionResult ResetPasswordAll(SecurityUserSearch securityUserSearch)
        {
            if (securityUserSearch.SrchRandomPasswordStatus == 2 || securityUserSearch.SrchRandomPasswordStatus == 3)
            {
                return Json(new { Success = false, Message = SecurityUserRes.RandomPasswordCannotForEmployeesMsg });
            }

            if (!CurrentUser.IsSST)
            {
                return Json(new { Success = false, Message = SecurityUserRes.NotAuthorizedToSetRandomPasswordEmployeesMsg });
            }
          

            try
            {
                SecurityUserRepository securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
                // The scope is built exactly as in SecurityUser_Read, from session user, admin
                // flag, locations, sections and employees.
                securityUserSearch.SrchUserCode = CurrentUser.UserCode;
                securityUserSearch.SrchIsAdmin = (int)CurrentUser.IsAdmin;
                securityUserSearch.SrchIsActive = securityUserSearch.SrchIsActive ?? 1;

                securityUserSearch.SrchLocationCodeList = securityUserSearch.SrchLocationCode == null ?
                    CurrentUser.UserLocations.Select(loc => loc.LocationCode).ToList()
                    : new List<int> {securityUserSearch.SrchLocationCode.Value };

                securityUserSearch.SrchUserSections = CurrentUser.UserSections;
                securityUserSearch.SrchUserEmployees = CurrentUser.UserEmployees.Cast<int?>().ToList();

                List<SecurityUserModel> securityUsers = securityUserRepository.GetAllByLocationList(securityUserSearch);

                // Keeps users with status 0 or 1, and users with status 4 who have an email. For
                // example, status 2 is dropped, and status 4 with an empty email is dropped.
                List<SecurityUserModel> finletedListSecurityUsers = securityUsers.Where(x => !(x.RandomPasswordStatus != 0 && x.RandomPasswordStatus != 1) || (x.RandomPasswordStatus == 4 && !string.IsNullOrEmpty(x.Email))).ToList();


                if (finletedListSecurityUsers != null && finletedListSecurityUsers.Any())
                {
                    if (finletedListSecurityUsers.Any())
                    {
                        // Get All Employess To reset Password All 
                        var employeesCodes = finletedListSecurityUsers.Select(x => x.EmployeeCode).ToList();
                        // Employee email addresses replace the user addresses when a matching
                        // employee is found, and users without a match keep their own.
                        var empList = securityUserRepository.EmployeeByEmployeeCode(employeesCodes);

                        // Update SecurityUser Email
                        foreach (var user in finletedListSecurityUsers)
                        {
                            var employee = empList.FirstOrDefault(emp => emp.EmployeeCode == user.EmployeeCode);
                            if (employee != null)
                            {
                                user.Email = employee.EMail;
                            }
                        }
                        // Runs in the request itself, so the response comes only after every user
                        // has been processed.
                        this.SendResetPasswordAll(finletedListSecurityUsers);
                        return Json(new { Success = true, Message = SecurityUserRes.RandomPasswordIsBeingSentToEmployeesMsg });
                    }
                }
                else
                {
                    return Json(new { Success = false, Message = SecurityUserRes.ThePasswordWasSentRandomlyToTheEmployeesMsg });
                }

                return Json(new { Success = false, Message = SecurityUserRes.FailedToSendRandomPasswordToEmployeesMsg });
            }
            catch (Exception exception)
            {
                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Database, "Reset Password All");
            }
            return Json(new { Success = false, Message = ValidationMessageRes.GeneralError });
        }
        /// <summary>
        /// Gives each user a new random password. A user with no email gets status 4 and no mail.
        /// Otherwise the mail is sent and the status becomes 2 if it went out and 4 if not.
        /// Connection data comes from GetSendEmailDataThread.
        /// </summary>
        private void SendResetPasswordAll(IEnumerable<SecurityUserModel> usersToReset)
        {
            var sendEmailDataThread = this.GetSendEmailDataThread();


            try
            {

                var emailTemplateRepository = new EmailTemplateRepository(sendEmailDataThread.ConnectionString,
                    sendEmailDataThread.CurrentLanguage);
                var securityRepository = new SecurityRepository(sendEmailDataThread.ConnectionString,
                    sendEmailDataThread.CurrentLanguage);
                {
                    foreach (SecurityUserModel securityUser in usersToReset)
                    {
                        bool emailIsSent;
                        if (string.IsNullOrEmpty(securityUser.Email))
                        {
                            securityUser.Password = securityRepository.GetRandomString();
                            // Without an address the password is still changed and stored with
                            // status 4.
                            securityRepository.RandomPassword(securityUser, 4);
                            emailIsSent = false;
                        }
                        else
                        {
                            securityUser.Email = securityUser.Email.Trim();
                            securityUser.Password = securityRepository.GetRandomString();
                            // The template is loaded again for each user because parsing
                            // overwrites its Body. A shared template would keep the first user's
                            // text.
                            EmailTemplateModel emailTemplateModel = emailTemplateRepository.GetEmailTemplate(
                                    (int)EmailTemplateCodes.ResetPasswordRandom,
                                    null, null);
                            var toMailingList = GetToMailingByEmail(securityUser.Email, securityUser.UserName);
                            string emailBody = GetEmailBodyResetPasswordRandomFields(emailTemplateModel, securityUser);

                            // Send failures are caught for each user, so the rest of the loop
                            // continues and this user is stored with status 4.
                            try
                            {

                                emailIsSent = this.SendMailRandomPasswordAsync(sendEmailDataThread.ConnectionString, toMailingList, null, null, emailTemplateModel.Subject, emailBody, Server.MapPath(sendEmailDataThread.EmailFilesFolder ?? ""), "ResetPasswordRandom", securityUser.SecurityUserCode.GetValueOrDefault(), (int)SystemMenus.SecurityUser, null, blindCopy: true);
                            }
                            catch (Exception ex)
                            {
                                emailIsSent = false;
                            }
                            byte userStatus = emailIsSent ? (byte)2 : (byte)4;

                            securityRepository.RandomPassword(securityUser, userStatus);
                        }
                    }                    
                }
            }
            catch (Exception ex)
            {
                // Any other failure stops the loop and is logged through WriteLogThread with the
                // connection, branch and user passed in.
                LogInterface.WriteLogThread(ex.ToString(), LogInterface.LogCategory.Database, "Log Data Error From Menu: ResetPasswordAll",
                     sendEmailDataThread.ConnectionString, sendEmailDataThread.BranchId, sendEmailDataThread.UserCode);
            }
        }
        /// <summary>
        /// Fills UserName, Password, Arabic_Name and Name, overwrites the template's Body with the
        /// result and returns it. Callers pass a freshly loaded template for each user.
        /// </summary>
        private string GetEmailBodyResetPasswordRandomFields(EmailTemplateModel emailTemplate, SecurityUserModel securityUser)
        {
            ResetPasswordRandomFields resetPasswordRandomFields = new ResetPasswordRandomFields
            {
                UserName = securityUser.UserName,
                Password = securityUser.Password.ToString(),
                Arabic_Name = securityUser.Arabic_Name.ToString(),
                Name = securityUser.Name.ToString()
            };
            emailTemplate.Body = emailTemplate.Body.RazorParse(resetPasswordRandomFields);

            return emailTemplate.Body;
        }

        #endregion
    }
}
