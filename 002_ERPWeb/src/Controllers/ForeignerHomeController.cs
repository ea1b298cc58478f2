/*
 * Serves the foreigner zone's pages for the landing page, self-registration with a captcha,
 * password change, emailed password reset and terms display. Most actions check the selected
 * branch and the ForeignerZone module license first, then build repositories on that branch's
 * application connection. Registration keeps the current captcha text in
 * Session["ForeignerCaptchaText"], which VerificationTextGenerator and GetCaptchaImage produce and
 * the registration POST compares against. Repository calls report their outcome through
 * OperationResult: positive means success and negative codes map to user messages. When auditing
 * is on, before and after snapshots go to LogDataSave, which writes them on a background thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Transactions;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using AutoMapper;
using BLL.Common;
using BLL.Base;
using ERPWeb.Helper;
using Models.Base;
using Models.Common;
using Models.Recruitment;
using Models.Base.Resources;
using Models.Common.Resources;
using Models.Logging;
using System.Threading;
using static BLL.Base.EncryptionManager;

namespace ERPWeb.Controllers
{
    /// <summary>
    /// GET actions return views, while POST actions return JSON objects with success and message,
    /// so client scripts read the outcome from the response body rather than following a server
    /// redirect.
    /// </summary>
    public class ForeignerHomeController : BaseForeignerController
    {
        private static void CreateErrorFileAndWritErro(string ex)
        {
        }

        /// <summary>
        /// A branch argument is applied only while no branch is selected; once one is selected, any
        /// branch value passed later is ignored. With neither, the unauthorized view is returned
        /// before the license is checked.
        /// </summary>
        public ActionResult Index(string branch)
        {
            if (string.IsNullOrEmpty(branch) && CommonHelper.CurrentForeignerSelectedBranch == null)
            {
                return View(UnAuthorizedForeigner);
            }
            if (!string.IsNullOrEmpty(branch) && CommonHelper.CurrentForeignerSelectedBranch == null)
            {
                FillForeignerBranch(branch);
            }
            if (!AppSettings.ModulesLicenses[SystemModules.ForeignerZone])
            {
                return View(UnAuthorizedForeigner);
            }
            // Signed-in foreigners get the member layout, and everyone else gets the anonymous
            // one.
            ViewBag.LayoutUrl = CurrentUser != null ? "~/Views/Shared/_ForeignerLayoutNew.cshtml" : "~/Views/Shared/_AnonymousLayoutNew.cshtml";
            ViewBag.ImgPath = "../assets/Online/images/bg-5.jpg";
            return View();
        }

        /// <summary>
        /// Uses the same branch and license gating as Index, then prepares an inactive model with a
        /// placeholder photo, a fresh captcha and the configured name length.
        /// </summary>
        public ActionResult RegisterUser(string branch)
        {
            if (string.IsNullOrEmpty(branch) && CommonHelper.CurrentForeignerSelectedBranch == null)
            {
                return View(UnAuthorizedForeigner);
            }
            if (!string.IsNullOrEmpty(branch) && CommonHelper.CurrentForeignerSelectedBranch == null)
            {
                FillForeignerBranch(branch);

            }
            if (!AppSettings.ModulesLicenses[SystemModules.ForeignerZone])
            {
                return View(UnAuthorizedForeigner);
            }
            var model = new ForeignerUserModel
            {
                IsActive = false,
                PersonalPhoto = Url.Content("~/Content/anymnousImage.png")
            };
            ViewBag.TempArchiveFolder = CurrentBranchModel.TempArchiveFolder;

            string verifyctionText = "";
            // Each render creates a new six-character code. Storing it in the session replaces any
            // earlier code, so only the image most recently shown in this session will pass the
            // POST check.
            model.CapImage = "data:image/png;base64," + Convert.ToBase64String(VerificationTextGenerator(out verifyctionText));
            Session["ForeignerCaptchaText"] = verifyctionText;

            ConfigParameterRepository configRepo = new ConfigParameterRepository(ConnectionString, CurrentLanguage);
            // Convert.ToInt32 turns a null ConfigValue into 0 and throws FormatException on
            // non-numeric text.
            int nameLength = Convert.ToInt32(configRepo.GetById("RecForeignerNameLength").ConfigValue);
            model.NameLength = nameLength;

            ForeignerUserRepository foreignerUserRepository = new ForeignerUserRepository(ConnectionString, CurrentLanguage);
            // A missing record is replaced by an empty model, so the view always receives an
            // object.
            TermAndConditionModel termAndCondition = foreignerUserRepository.GetTermAndCondition() ?? new TermAndConditionModel();
            ViewBag.termAndCondition = termAndCondition;
            return View(model);
        }

        /// <summary>
        /// Lets the page swap the captcha without reloading. It overwrites the session code just as
        /// the GET action does, and capImageText is always empty, so the answer exists only in the
        /// image.
        /// </summary>
        public ActionResult RefresfCaptcha()
        {
            try
            {
                string verifyctionText = "";
                string captchaImage = "data:image/png;base64," + Convert.ToBase64String(VerificationTextGenerator(out verifyctionText));
                Session["ForeignerCaptchaText"] = verifyctionText;
                string imageText = "";
                return Json(new
                {
                    success = true,
                    capImage = captchaImage,
                    capImageText = imageText
                });
            }
            catch (Exception exception)
            {
                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Error, "Refresh Captcha");
            }
            // Reached only when generating or encoding the image threw.
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// The order is license, then captcha, then model validation, each returning early. After
        /// that the user is saved inside a transaction, the activation mail is sent, and the
        /// transaction is committed only when both the save and the mail step succeeded.
        /// </summary>
        [HttpPost]
        public ActionResult RegisterUser(ForeignerUserModel model)
        {

            try
            {
                if (!AppSettings.ModulesLicenses[SystemModules.ForeignerZone])
                {
                    return View(UnAuthorizedForeigner);
                }
                string expectedCaptcha = Session["ForeignerCaptchaText"] as string;
                // The comparison is exact and case-sensitive. A session with no stored code,
                // because it expired or no captcha was ever rendered, always fails.
                if (string.IsNullOrEmpty(expectedCaptcha) || model.CaptchaCodeText != expectedCaptcha)
                {
                    return Json(new { success = false, message = SecurityUserRes.MsgInvalidCaptcha });
                }
                if (!ModelState.IsValid)
                {
                    return Json(new { success = false, message = GetModelError() });
                }
            }
            catch (Exception exception)
            {
                CreateErrorFileAndWritErro(exception.ToString() + " ");
            }
            // The user repository uses the selected branch's application connection, while
            // configuration values below are read from ConnectionString.
            ForeignerUserRepository foreignerUserRepository = new ForeignerUserRepository(ERPWeb.Helper.CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection, CurrentLanguage);
            try
            {
                // Everything left of the first '@' becomes the user name; an email with no '@' is
                // used whole, and a null email throws into the catch below.
                model.UserName = model.Email.Split('@')[0];
                // The save and everything else in this block join one ambient transaction.
                // Disposing the scope rolls it back unless scope.Complete runs on the success
                // path, and that disposal also happens on the early return below.
                using (var scope = new TransactionScope())
                {
                    // Turns a server-side temp file path into an inline data URL before saving;
                    // see GetUserImage.
                    if (!string.IsNullOrEmpty(model.PersonalPhoto))
                        model.PersonalPhoto = GetUserImage(model.PersonalPhoto);


                    ConfigParameterRepository configParameterRepo = new ConfigParameterRepository(ConnectionString, CurrentLanguage);
                    // When true, the account is saved already active and no activation mail is
                    // sent, and mailsent is set true up front so the success branch still runs.
                    // Convert.ToBoolean reads null as false and throws on text other than True or
                    // False, which ends in the general error.
                    bool IsActivationWithoutSendingEmail = Convert.ToBoolean(configParameterRepo.GetById("RecActivationWithoutSendingEmail").ConfigValue);
                    bool mailsent = false;
                    if (IsActivationWithoutSendingEmail)
                    {
                        mailsent = true;
                        model.IsActive = true;
                    }
                    foreignerUserRepository.SaveForeignerUser(model);
                    bool isSuccessSave;
                    string message;
                    // Only a successful save needs an activation link. A failed save falls through
                    // to the error mapping with mailsent still false.
                    if (foreignerUserRepository.OperationResult > 0 && !IsActivationWithoutSendingEmail)
                    {
                        string branchId = Encrypt(ERPWeb.Helper.CommonHelper.CurrentForeignerSelectedBranch.BranchId.ToString());
                        EmailTemplateRepository combackEmailBLL = new EmailTemplateRepository(ERPWeb.Helper.CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection,CurrentLanguage);
                        EmailTemplateModel emailTemplate = combackEmailBLL.GetEmailTemplate((int)SystemTypes.CandidateCreationAccount, null, null);
                        // The link is built by rewriting the current request URL. For example,
                        // …/ForeignerHome/RegisterUser becomes
                        // …/ActivateSubscription/Save?branch=<encrypted
                        // id>&foreignerUserCode=<code>; if the path lacks that text, Replace
                        // leaves the URL unchanged. ForeignerUserCode is read after the save, and
                        // a null code becomes 0.
                        string url = Request.Url.AbsoluteUri.Replace("ForeignerHome/RegisterUser", "ActivateSubscription/Save?branch=" + branchId + "&foreignerUserCode=" + (model.ForeignerUserCode ?? 0));

                        // The link goes at the very end of the template body.
                        string bodyMessage = (emailTemplate.Body + url);

                        // Recipients come from the stored record. If the stored address is not
                        // valid, the list is empty, mailsent stays false, and the registration
                        // fails and is rolled back.
                        var toList = GetToMailingList(new List<int> { model.ForeignerUserCode ?? 0 });

                        if (toList != null && toList.Any())
                        {
                            // The send call's return value is not used here; mailsent is set once
                            // the call has been made.
                            SendMailWithEmbeddedImagesAsync(ERPWeb.Helper.CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection, toList, null, null, emailTemplate.Subject, bodyMessage, Server.MapPath(CommonHelper.CurrentForeignerSelectedBranch.EmailFilesFolder ?? ""), ControllerNames.ActivateSubscription, model.ForeignerUserCode ?? 0, (byte)SystemModules.ForeignerZone, null, true);
                            mailsent = true;
                        }
                    }


                    // Commit requires a positive save result plus either a sent mail or activation
                    // without mail.
                    if (foreignerUserRepository.OperationResult > 0 & mailsent)
                    {
                        ForeignerLoggedUser foreignerLoggedUser = new ForeignerLoggedUser()
                        {
                            ForeignerUserCode = model.ForeignerUserCode ?? 0,
                            UserName = model.UserName,
                            PersonalPhoto = model.PersonalPhoto
                        };

                        // Removes the uploaded temp files for this user's folder, since the photo
                        // is now embedded in the saved record.
                        ClearTempImage();
                        isSuccessSave = true;
                        message = ValidationMessageRes.SaveSuccess;
                        if (AppSettings.AuditingDataEnabled)
                        {
                            // The stored record is read again so that the audit log holds what was
                            // saved rather than the posted model.
                            ForeignerUserModel newEntity = foreignerUserRepository.GetForeignerById(model.ForeignerUserCode ?? 0);
                            LogDataSave(newEntity, null);
                        }
                        scope.Complete();
                    }
                    else
                    {
                        isSuccessSave = false;
                        // -2 means the email is taken and -1 means the user name is taken.
                        // Anything else is a generic failure, including a positive result when no
                        // mail went out.
                        switch (foreignerUserRepository.OperationResult)
                        {
                            case -2:
                                message = SecurityUserRes.EmailAlreadyExist;
                                break;
                            case -1:
                                message = SecurityUserRes.UserNameAlreadyExist;
                                break;
                            default:
                                message = ValidationMessageRes.SaveFailed;
                                break;
                        }
                    }
                    // The redirect URL is returned on failure as well, and the client decides
                    // whether to use it. The branch id is encrypted the same way as in the
                    // activation link.
                    string redirectUrl = Url.Action("Index", ControllerNames.ActivateSubscription, new { branch = "" }) + "?branch=" + Encrypt(ERPWeb.Helper.CommonHelper.CurrentForeignerSelectedBranch.BranchId.ToString());
                    // With no activation mail, the new user is signed in at once: a
                    // ForeignerLoggedUser is placed in the session, and the redirect points to the
                    // recruitment area instead of the activation page.
                    if (IsActivationWithoutSendingEmail)
                    {
                        ViewBag.LayoutUrl = "~/Views/Shared/_ForeignerLayoutNew.cshtml";
                        ForeignerLoggedUser ForeignerLogged = new ForeignerLoggedUser();
                        ForeignerLogged.ForeignerUserCode = model.ForeignerUserCode ?? 0;
                        ForeignerLogged.UserName = model.UserName;
                        ForeignerLogged.PersonalPhoto = model.PersonalPhoto;
                        Session["ForeignerLoggedUser"] = ForeignerLogged;
                        redirectUrl = Url.Action("Index", ControllerNames.RecruitEmployee, new { area = "Recruitment" }) + "?branch=" + Encrypt(ERPWeb.Helper.CommonHelper.CurrentForeignerSelectedBranch.BranchId.ToString());
                    }
                    return Json(new { success = isSuccessSave, message = message, redirect = redirectUrl });
                }
            }
            catch (Exception exception)
            {
                CreateErrorFileAndWritErro(exception.ToString() + " ");
                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Error, "Register Foreigner User");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });

        }

        /// <summary>
        /// Returns true only when Rec_ShowTermsAndConditions is on and the repository reports
        /// approval for the user name. A disabled or null setting gives false.
        /// </summary>
        private bool CheckIsApproveTermsAndConditions(ForeignerUserModel loginUser)
        {
            ConfigParameterRepository configParameterRepo = new ConfigParameterRepository(ConnectionString, CurrentLanguage);
            bool termsAndConditionEnable = Convert.ToBoolean(configParameterRepo.GetById("Rec_ShowTermsAndConditions").ConfigValue);
            if (termsAndConditionEnable)
            {
                ForeignerUserRepository foreignerUserRepository = new ForeignerUserRepository(ERPWeb.Helper.CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection, CurrentLanguage);
                return foreignerUserRepository.IsApproveTermsAndConditions(loginUser.UserName);
            }
            return false;
        }

        /// <summary>
        /// Builds one audit entry, an insert when oldEntity is null and an update otherwise, and
        /// hands it to LogAsync on a background thread so the response is not delayed. The request,
        /// user code and branch connection strings are read here on the request thread, so the
        /// thread uses the values current at call time. IsBackground lets the process exit without
        /// waiting for the thread.
        /// </summary>
        private void LogDataSave(ForeignerUserModel newEntity, ForeignerUserModel oldEntity)
        {
            HttpRequestBase httpRequestBase = this.HttpContext.Request;
            int userCode = newEntity.ForeignerUserCode ?? 0;
            string connectionString = ERPWeb.Helper.CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection;
            string loggingConnectionString = ERPWeb.Helper.CommonHelper.CurrentForeignerSelectedBranch.BranchLogConnection;
            Thread threadLoging = new Thread((t) =>
            {
                LoggingModel loggingModel = new LoggingModel
                {
                    OldEntity = oldEntity,
                    NewEntity = newEntity,
                    Remarks = oldEntity == null ? "Inserting Foreigner User" : "Updating Foreigner User",
                    RemarksAr = oldEntity == null ? "إضافة حساب المتقدم للوظائف" : "تعديل حساب المتقدم للوظائف",
                    AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update
                };
                LogAsync(httpRequestBase, userCode, new List<LoggingModel> { loggingModel }, connectionString, loggingConnectionString);
            });
            threadLoging.IsBackground = true;
            threadLoging.Start();
        }
        /// <summary>
        /// Loads the users' stored email rows, keeps those IsValidEmailAddress accepts and maps
        /// each to a MailAddress with the user's name as display name. The result may be empty, but
        /// ToList never returns null.
        /// </summary>
        private List<System.Net.Mail.MailAddress> GetToMailingList(List<int> lstForeignerUser)
        {
            var ForeignerBLL = new ForeignerUserRepository(ERPWeb.Helper.CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection, CurrentLanguage);
            List<ForeignerUserModel> lstForeignerUserModel = ForeignerBLL.GetEmailForeignerUser(lstForeignerUser);
            return lstForeignerUserModel.Where(p => IsValidEmailAddress(p.Email)).Select(user => new System.Net.Mail.MailAddress(user.Email, user.Name)).ToList();
        }
        /// <summary>
        /// Deletes every file directly inside the current user's TempArchive folder. Subfolders are
        /// left alone, and a missing folder means nothing happens.
        /// </summary>
        private void ClearTempImage()
        {
            var folder = Server.MapPath("~/TempArchive/" + CurrentUserFolderName);
            if (!Directory.Exists(folder))
                return;
            DirectoryInfo di = new DirectoryInfo(folder);
            foreach (FileInfo file in di.GetFiles())
                file.Delete();
        }
        /// <summary>
        /// A value that already contains the gif data-URL prefix is returned untouched, so
        /// re-posting an embedded photo is harmless. Otherwise the value is treated as an
        /// app-relative path and read from disk. The bytes are then loaded with Image.FromStream,
        /// so a file that is not a readable image throws before anything is saved. The result is
        /// always labelled image/gif, whatever the file's real format.
        /// </summary>
        private string GetUserImage(string userImage)
        {
            if (userImage.Contains("data:image/gif;base64,"))
            {
                return userImage;
            }
            byte[] FileContents = System.IO.File.ReadAllBytes(Server.MapPath(userImage));
            using (var imageStream = new MemoryStream(FileContents))
            using (Image.FromStream(imageStream))
            {
            }
            return "data:image/gif;base64," + Convert.ToBase64String(FileContents);
        }

        [MyAuthorizeForeigner]
        [ForeignerAudit]
        public ActionResult ChangePassword()
        {
            if (!AppSettings.ModulesLicenses[SystemModules.ForeignerZone])
            {
                return View(UnAuthorizedForeigner);
            }
            // Fills the form with the signed-in foreigner's code and user name.
            var model = new ChangePasswordModel
            {
                SecurityUserCode = CurrentUser.ForeignerUserCode,
                UserName = CurrentUser.UserName
            };
            ViewBag.ImgPath = "../assets/Online/images/bg-5.jpg";
            return View(model);
        }

        [MyAuthorizeForeigner]
        [ForeignerAudit]
        [HttpPost]
        public ActionResult ChangePassword(ChangePasswordModel loginUser)
        {
            if (!AppSettings.ModulesLicenses[SystemModules.ForeignerZone])
            {
                return View(UnAuthorizedForeigner);
            }
            ForeignerUserRepository foreignerUserRepository = new ForeignerUserRepository(ERPWeb.Helper.CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection, CurrentLanguage);
            // The record is captured before the change only when auditing is on, so LogDataSave
            // can record both old and new values.
            ForeignerUserModel oldEntity = null;
            if (AppSettings.AuditingDataEnabled)
                oldEntity = foreignerUserRepository.GetForeignerById(CurrentUser.ForeignerUserCode);
            try
            {
                foreignerUserRepository.ChangePassword(loginUser);
                bool isSuccessSave = false;
                string message;
                if (foreignerUserRepository.OperationResult > 0)
                {
                    isSuccessSave = true;
                    message = ValidationMessageRes.SaveSuccess;
                    if (AppSettings.AuditingDataEnabled)
                    {
                        ForeignerUserModel newEntity = foreignerUserRepository.GetForeignerById(CurrentUser.ForeignerUserCode);
                        LogDataSave(newEntity, oldEntity);
                    }
                }
                else
                {
                    // -1 means the current password is wrong and -2 means the new password equals
                    // the old one; any other non-positive result is a generic failure.
                    switch (foreignerUserRepository.OperationResult)
                    {
                        case -1:
                            message = ValidationMessageRes.MsgOldPasswordIsInvalid;
                            break;
                        case -2:
                            message = ValidationMessageRes.MsgOldPasswordMustNotMatchPassword;
                            break;
                        default:
                            message = ValidationMessageRes.SaveFailed;
                            break;
                    }

                }
                return Json(new { success = isSuccessSave, message = message });
            }
            catch (Exception exception)
            {
                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Error, "Change Password");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });

        }

        public ActionResult ForgotPassword()
        {
            if (!AppSettings.ModulesLicenses[SystemModules.ForeignerZone])
            {
                return View(UnAuthorizedForeigner);
            }
            var model = new ForgotPasswordModel();
            return View(model);
        }


        /// <summary>
        /// Looks up the account by user name and email, then generates a new 10-character password
        /// with at least 3 non-alphanumeric characters and mails it. The new password is stored
        /// only if the mail went out, so a failed send leaves the old password working.
        /// </summary>
        [HttpPost]
        public ActionResult ForgotPassword(ForgotPasswordModel loginUser)
        {
            if (!AppSettings.ModulesLicenses[SystemModules.ForeignerZone])
            {
                return View(UnAuthorizedForeigner);
            }
            try
            {
                ForeignerUserRepository foreignerUserRepository = new ForeignerUserRepository(ERPWeb.Helper.CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection, CurrentLanguage);
                ForeignerUserModel ForeignerUser = foreignerUserRepository.GetForeignerUserByUserNameAndEmail(loginUser.UserName, loginUser.Email);
                ForeignerUserModel oldEntity = null;
                if (AppSettings.AuditingDataEnabled)
                    oldEntity = ForeignerUser;
                // The same password goes onto the posted model, which ForgotPassword saves, and
                // onto the loaded record, which GetEmailBodyFields puts into the mail.
                loginUser.Password = Membership.GeneratePassword(10, 3);
                ForeignerUser.Password = loginUser.Password;

                bool mailsent = false;

                EmailTemplateRepository combackEmailBLL = new EmailTemplateRepository(ERPWeb.Helper.CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection, CurrentLanguage);
                EmailTemplateModel emailTemplate = combackEmailBLL.GetEmailTemplate((int)SystemTypes.CandidateRestForgottenPassword, null, null);
                string bodyMessage = emailTemplate.Body;


                var toList = GetToMailingList(new List<int> { ForeignerUser.ForeignerUserCode ?? 0 });

                if (toList != null && toList.Any())
                {
                    // Unlike registration, the send call's result decides mailsent here.
                    mailsent = SendMailWithEmbeddedImagesAsync(ERPWeb.Helper.CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection, toList, null, null, emailTemplate.Subject, GetEmailBodyFields(ForeignerUser, emailTemplate), Server.MapPath(CommonHelper.CurrentForeignerSelectedBranch.EmailFilesFolder ?? ""), ControllerNames.RestPassWord, ForeignerUser.ForeignerUserCode ?? 0, (byte)SystemModules.ForeignerZone, null, true, false);
                }
                // Saving after the send keeps the stored password and the mailed one in step; when
                // nothing was sent, nothing is changed.
                if (mailsent)
                {
                    foreignerUserRepository.ForgotPassword(loginUser);
                }
                bool isSuccessSave = false;
                string message;
                if (foreignerUserRepository.OperationResult > 0)
                {
                    isSuccessSave = true;
                    message = ValidationMessageRes.SaveSuccess;
                    if (AppSettings.AuditingDataEnabled)
                    {
                        ForeignerUserModel newEntity = foreignerUserRepository.GetForeignerUserByUserNameAndEmail(loginUser.UserName, loginUser.Email);
                        LogDataSave(newEntity, oldEntity);
                    }
                }
                else
                {
                    // -1 means no account matched both the user name and the email.
                    switch (foreignerUserRepository.OperationResult)
                    {
                        case -1:
                            message = ValidationMessageRes.MsgInvalidUserNameOrEmail;
                            break;
                        default:
                            message = ValidationMessageRes.SaveFailed;
                            break;
                    }

                }
                return Json(new { success = isSuccessSave, message = message });
            }
            catch (Exception exception)
            {

                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Error, "Forgot Password");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });

        }

        /// <summary>
        /// Fills the reset template with the candidate's English and Arabic names and the new plain
        /// password through RazorParse. It overwrites emailTemplate.Body in place and returns it,
        /// so the template object no longer holds the raw template afterwards.
        /// </summary>
        private string GetEmailBodyFields(ForeignerUserModel foreignerUser, EmailTemplateModel emailTemplate)
        {
            ResetPasswordFields resetPassword = new ResetPasswordFields();
            resetPassword.CandidateName = foreignerUser.Name;
            resetPassword.CandidateNameAr = foreignerUser.Arabic_Name;
            resetPassword.Password = foreignerUser.Password;
            emailTemplate.Body = emailTemplate.Body.RazorParse(resetPassword);
            return emailTemplate.Body;
        }
        /// <summary>
        /// Does nothing but answer with an empty body. Any effect comes from the request itself and
        /// the Audit filter applied to it.
        /// </summary>
        [Audit]
        public ActionResult KeepMySessionAlive()
        {
            return new EmptyResult();
        }
        /// <summary>
        /// Draws the code in blue 14-point bold type on an AliceBlue background, 15 pixels of width
        /// per character and 25 pixels high; a six-character code gives a 90 by 25 image, encoded
        /// as GIF. An empty code gives width 0, which the Bitmap constructor rejects. The graphics
        /// and bitmap are disposed in finally, after ToArray has copied the bytes out.
        /// </summary>
        public byte[] GetCaptchaImage(string checkCode)
        {
            Bitmap image = new Bitmap(Convert.ToInt32(Math.Ceiling(checkCode.Length * 15.0)), 25);
            Graphics g = Graphics.FromImage(image);
            try
            {
                //生成随机生成器
                Random random = new Random();
                g.Clear(Color.AliceBlue);
                Font font = new Font("Comic Sans MS", 14, FontStyle.Bold);
                string fontString = "";
                LinearGradientBrush backGround = new LinearGradientBrush(new Rectangle(0, 0, image.Width, image.Height), Color.Blue, Color.DarkRed, 1.2f, true);
                for (int i = 0; i < checkCode.Length; i++)
                {
                    fontString += checkCode.Substring(i, 1);
                }
                g.DrawString(fontString, font, new SolidBrush(Color.Blue), 0.0f, 0);
                g.Flush();
                //将生成的图写到内存流中
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                image.Save(ms, ImageFormat.Gif);
                return ms.ToArray();
            }
            finally
            {
                g.Dispose();
                image.Dispose();
            }
        }

        /// <summary>   
        /// 创建显示字符串   
        /// </summary>   
        public byte[] VerificationTextGenerator(out string randomCode)
        {
            //所有候选项   
            string strRandom = "A,B,C,F,G,K,M,N,O,P,Q,H,0,1,2,3,4,5,6,7,8,9";
            // Splitting on commas gives single-character candidates.
            string[] VerificationArray = strRandom.Split(',');
            //随机生成的字符串   
            randomCode = "";
            Random rand = new Random();
            //在随机组合中生成6个字符   
            for (int i = 0; i < 6; i++)
            {
                // Each of the six draws from rand.Next(20) is an index from 0 to 19 into the
                // candidates, so the code is always six characters long.
                int index = rand.Next(20);
                randomCode += VerificationArray[index];
            }
            //根据字符串生成图片   
            return GetCaptchaImage(randomCode);
        }

        /// <summary>
        /// Method to display the terms and Conditions page to foreigner
        /// </summary>
        [HttpGet]
        [AllowAnonymous]
        public ActionResult TermsAndConditions()
        {
            // Reads the record through ConnectionString rather than the selected branch's
            // connection. A missing record becomes an empty model, and the connection string is
            // passed to the view through ViewBag.
            TermAndConditionRepository termAndConditionRepository = new TermAndConditionRepository(ConnectionString, CurrentLanguage);
            TermAndConditionModel termAndCondition = termAndConditionRepository.GetTermAndCondition() ?? new TermAndConditionModel();
            ViewBag.AppConnection = ConnectionString;
            return View(termAndCondition);
        }
    }
}
