/*
 * Activates a recruitment applicant's account from a link that carries a branch name and a user
 * code. It shows the account as signed in and records an audit entry. Both actions first return an
 * unauthorized view when the recruitment module is not licensed. Save reads the applicant and,
 * only for an inactive account, sets it active and stores a session user. It then re-reads the
 * record and hands the before and after copies to a background logging thread.
 */
using BLL.Base;
using BLL.Common;
using ERPWeb.Helper;
using Models.Base;
using Models.Common;
using Models.Logging;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Controllers
{

    public class ActivateSubscriptionController : BaseForeignerController
    {

        // GET: ActivateSubscription
        public ActionResult Index()
        {
            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment]) { return View("Security/UnAuthorizedForeigner"); }
            // The layout follows whether a user is currently known, so anonymous visitors get the
            // anonymous layout.
            ViewBag.LayoutUrl = (CurrentUser == null) ? "~/Views/Shared/_AnonymousLayoutNew.cshtml" : "~/Views/Shared/_ForeignerLayoutNew.cshtml";
            ViewBag.ImgPath = "../assets/Online/images/bg-5.jpg";
            return View();
        }


        public ActionResult Save(string branch, int foreignerUserCode)
        {
            // The branch is only filled when none is selected yet, so an existing selection is
            // never replaced by the link's value.
            if (!string.IsNullOrEmpty(branch) && CommonHelper.CurrentForeignerSelectedBranch == null)
                FillForeignerBranch(branch);
            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment]) { return View("Security/UnAuthorizedForeigner"); }
            ForeignerUserRepository foreignerUserRepository = new ForeignerUserRepository(ConnectionString, CurrentLanguage);
            var foreigner = foreignerUserRepository.GetForeignerById(foreignerUserCode);
            // the link carries nothing but the user's code: it activates a new account once and signs in no active one
            if (foreigner == null || foreigner.IsActive)
            {
                ViewBag.LayoutUrl = "~/Views/Shared/_AnonymousLayoutNew.cshtml";
                return View();
            }
            else
            {
                var _oldForeigner = foreigner;
                foreigner.IsActive = true;
                foreignerUserRepository.UpdateForeignerUser(foreigner);
                ViewBag.LayoutUrl = "~/Views/Shared/_ForeignerLayoutNew.cshtml";

                var currentForeigner = new ForeignerLoggedUser();
                // A null code becomes 0 here.
                currentForeigner.ForeignerUserCode = foreigner.ForeignerUserCode.GetValueOrDefault();
                currentForeigner.UserName = foreigner.UserName;
                currentForeigner.PersonalPhoto = foreigner.PersonalPhoto;
                // The session object holds only the code, name and photo.
                Session["ForeignerLoggedUser"] = currentForeigner;
                // The record is read again after the update, so the logged new entity reflects
                // what was stored.
                var currentEntity = foreignerUserRepository.GetForeignerById(foreignerUserCode);

                LogDataSave(currentEntity, _oldForeigner);

            }
            return View();
        }
        /// <summary>
        /// Logs the activation of a foreigner user account
        /// </summary>
        /// <param name="newEntity"></param>
        /// <param name="oldEntity"></param>
        private void LogDataSave(ForeignerUserModel newEntity, ForeignerUserModel oldEntity)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.ForeignerUserCode;

            // These values are copied into locals so the thread's lambda uses them instead of
            // reading the branch later.
            var connectionString = CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection;
            var loggingConnectionString = CommonHelper.CurrentForeignerSelectedBranch.BranchLogConnection;

            var ThreadEncrypt = new Thread(t =>
            {
                var Loglist = new LoggingModel()
                {
                    OldEntity = oldEntity,
                    NewEntity = newEntity,
                    Remarks = "Updating Foreigner User To be Active",
                    RemarksAr = "تنشيط حساب المتقدم للوظائف",
                    AuditType = AuditTypes.Recruitment

                };
                LogAsync(request, userCode, new List<LoggingModel>() { Loglist },
                                    connectionString, loggingConnectionString);
            })
            {
                // A background thread does not keep the process alive, and Save returns without
                // waiting for the log to finish.
                IsBackground = true
            };
            ThreadEncrypt.Start();
        }
    }
}
