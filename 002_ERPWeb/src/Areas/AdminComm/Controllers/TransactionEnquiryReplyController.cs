/*
 * Handles the reply workflow for transaction enquiries. Index and the two read actions feed Kendo
 * grids with paged JSON that is filtered by the current user's authorities. The GET Save and
 * TransactionReplyDetails actions build the reply thread for one enquiry. The POST Save moves the
 * stored enquiry status forward one step, edits or adds reply rows, and then raises notifications
 * and hub pushes. GetReplayUserCode picks the next user to answer; it re-reads the enquiry from
 * the repository, so every status change has to be saved before it is called.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.AdminComm.Constants;
using BLL.Base;
using BLL.AdminComm;
using BLL.Common;
using Models.Common;
using Models.AdminComm;
using ERPWeb.Controllers;
using ERPWeb.Models;
using ERPWeb.Helper;
using SSTArchitectureBase.Paging;
using Models.Logging;
using ERPWeb.Hubs;
using System.Collections.Generic;

namespace ERPWeb.Areas.AdminComm.Controllers
{
    /// <summary>
    /// Every action creates its own repositories from ConnectionString and CurrentLanguage. Between
    /// requests the controller keeps no state beyond what BaseController supplies, such as
    /// CurrentUser.
    /// </summary>
    public class TransactionEnquiryReplyController : BaseController
    {
        // GET: AdminComm/TransactionEnquiryReply        
        [Audit]
        public ActionResult Index(string SrchNotificationCode)
        {
            // The screen authorization check runs before any data is loaded, and users who fail it
            // get the UnAuthorized view.
            if (!CheckAuthorization((int)ScreenCodeKind.TransactionEnquiryReply))
                return View(UnAuthorized);

            // Users without authorities stop here, which also guarantees that First() below has an
            // element to return.
            if (CurrentUser.UserAuthorities == null || CurrentUser.UserAuthorities.Count == 0)
                return View("_ShowMessage", new WindowMessage() { Message = ValidationMessageRes.MsgUserAuthorityUndefined });

            // The flag is true when any of the user's authorities is of the AC kind, no matter how
            // many others it has.
            ViewBag.IsAcAuthority = CurrentUser.UserAuthorities.Any(p => p.AuthorityKind == (int)AuthorityKinds.ACAuthority);

            // Only the first authority's code reaches the view, so a user with several authorities
            // is represented by whichever one the collection lists first.
            ViewBag.UserAuthorityCode = CurrentUser.UserAuthorities.First().AuthorityCode;

            DepartmentRepository _DepartmentRepository = new DepartmentRepository(ConnectionString, CurrentLanguage);
            ViewBag.Departments = _DepartmentRepository.GetDepartments(CurrentUser.LocationCode, DropDownTextKinds.FullTextId);

            // The serial stays null unless a notification code is supplied, which lets the view
            // tell a plain visit from one that came through a notification link.
            ViewBag.TransactionSerial = null;

            if (!string.IsNullOrEmpty(SrchNotificationCode))
            {
                NotificationRepository _NotificationRepository = new NotificationRepository(ConnectionString, CurrentLanguage);
                // The code arrives URL-encrypted, and the decrypted text must parse as an integer
                // for Convert.ToInt32 to succeed.
                string code = EncryptionManager.DecryptUrl(SrchNotificationCode);

                NotificationModel notification = _NotificationRepository.GetNotificationByCode(Convert.ToInt32(code));

                TransactionRepository _TransactionRepository = new TransactionRepository(ConnectionString, CurrentLanguage);
                // The notification's EntityCode is used as an enquiry id, and the chain runs
                // enquiry, then its TransactionCode, then that transaction's serial. A missing
                // EntityCode becomes 0.
                int transactionCode = _TransactionRepository.GetTransEnquiryById(notification.EntityCode.GetValueOrDefault()).TransactionCode;
                ViewBag.TransactionSerial = _TransactionRepository.GetById(transactionCode).TransactionSerial;
            }

            return View();
        }

        /// <summary>
        /// Any ownership filters the client posts are overwritten below with values from the
        /// current user before the repository search runs.
        /// </summary>
        public ActionResult TransactionEnquiry_Read([DataSourceRequest] DataSourceRequest request, TransactionSearch search)
        {
            TransactionRepository _TransactionRepository = new TransactionRepository(ConnectionString, CurrentLanguage);
            // The CEO user code and the current user code are both passed to the search alongside
            // the filter.
            int CEOUserCode = _TransactionRepository.GetCeoUserCode();
            // The codes are cast to int? to match the element type of MyAuthoritiesIdz.
            search.MyAuthoritiesIdz = CurrentUser.UserAuthorities.Select(p => (int?)p.AuthorityCode);
            search.IsAcAuthority = CurrentUser.UserAuthorities.Any(p => p.AuthorityKind == (int)AuthorityKinds.ACAuthority);

            search.LocationCode = (byte?)CurrentUser.LocationCode;
            PagingResult<TransactionEnquiryModel> result = _TransactionRepository.GetSerchTransEnquiryForReply(search, CEOUserCode, CurrentUser.UserCode, ConvertDataSourceRequestToPagingRequest(request));

            // Items become the grid data and Count becomes the total, so the Kendo pager can work
            // out the page count for the full result.
            var DataSourceResult = new DataSourceResult { Data = result.Items, Total = result.Count };
            return Json(DataSourceResult, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Lists all enquiries of one transaction for the reply grid, and a null transactionCode is
        /// passed through unchanged.
        /// </summary>
        public ActionResult TransEnquiryByAuthority_Read([DataSourceRequest] DataSourceRequest request, int? transactionCode)
        {
            TransactionRepository _TransactionRepository = new TransactionRepository(ConnectionString, CurrentLanguage);
            TransactionAuthorityRepository _TransactionAuthorityRepository = new TransactionAuthorityRepository(ConnectionString, CurrentLanguage);

            PagingResult<TransactionEnquiryModel> result =
                _TransactionRepository.GetAllTransEnquiryForReply(
                     transactionCode,
                     ConvertDataSourceRequestToPagingRequest(request));

            var DataSourceResult = new DataSourceResult { Data = result.Items, Total = result.Count };
            return Json(DataSourceResult, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds the reply form for one enquiry. It loads the enquiry, assembles the existing
        /// reply thread unless the status is still New, and stamps the creation fields that the
        /// POST Save later receives back.
        /// </summary>
        public ActionResult Save(int? transactionEnquiryId)
        {
            // This screen code is the same one the POST Save checks.
            if (!CheckAuthorization(2137))
                return View(UnAuthorized);
            // The client-local time is derived from UTC and feeds both the Gregorian and Hijri
            // creation stamps.
            DateTime clientTime = GetClientDateTime(DateTime.UtcNow);

            TransactionEnquiryReplyModel model = new TransactionEnquiryReplyModel();
            TransactionRepository _TransactionRepository = new TransactionRepository(ConnectionString, CurrentLanguage);
            TransEnquiryReplyRepository _TransEnquiryReplyRepository = new TransEnquiryReplyRepository(ConnectionString, CurrentLanguage);
            // A missing id becomes 0 through GetValueOrDefault.
            TransactionEnquiryModel enquiryModel = _TransactionRepository.GetTransEnquiryById(transactionEnquiryId.GetValueOrDefault());
            var authorityCode = enquiryModel.AuthorityCode;
            AuthorityRepository _AuthorityRepository = new AuthorityRepository(ConnectionString, CurrentLanguage);
            // IsCEO stays false unless the raw stored status equals 2.
            ViewBag.IsCEO = false;

            if (enquiryModel.Status == 2)
            {
                ViewBag.IsCEO = true;

            }
           
            // Enquiries in the New status have no replies yet, so the thread is built only for
            // later statuses.
            if (enquiryModel.Status != (byte)EnquiryStatusKinds.New)
            {
                List<Reply> reply = new List<Reply>();

                // The first thread entry is the authority's own reply, which is stored on the
                // enquiry record itself. It is added only once an authority user has been
                // recorded.
                if (enquiryModel.AuthorityUserCode != null)
                {
                    Reply reply1 = new Reply();
                    var secModel = _TransEnquiryReplyRepository.GetSecurityUser(enquiryModel.AuthorityUserCode.GetValueOrDefault());
                    reply1.ReplyContent = enquiryModel.ReplyContent;
                    // The display name comes from Arabic_Name when the UI language is Arabic, and
                    // from Name otherwise.
                    reply1.SecurityUserName = CurrentLanguage == Languages.Arabic ?
                       secModel.Arabic_Name : secModel.Name;
                    // The date shows the last edit when there is one and the creation time
                    // otherwise. Placeholder rows are created empty and filled later by an edit,
                    // so their date is when they were answered.
                    reply1.ReplyDate = enquiryModel.ModificationDate.HasValue
                 ? enquiryModel.ModificationDate
                 : enquiryModel.CreationDate;
                    reply.Add(reply1);
                }

                // The separate reply rows are appended after the enquiry's own reply, in the order
                // the repository returns them.
                var notes = _TransEnquiryReplyRepository.GetByEnquiryId(transactionEnquiryId.GetValueOrDefault());
                if (notes.Count > 0)
                {
                    foreach (var item in notes)
                    {
                        Reply reply1 = new Reply();
                        var secModel = _TransEnquiryReplyRepository.GetSecurityUser(item.UserCode.GetValueOrDefault());
                        reply1.ReplyContent = item.ReplyContent;
                        reply1.SecurityUserName = CurrentLanguage == Languages.Arabic ?
                           secModel.Arabic_Name : secModel.Name;
                        reply1.ReplyDate = item.ModificationDate.HasValue
                         ? item.ModificationDate
                         : item.CreationDate;
                        reply.Add(reply1);

                    }
                }
                // When the thread is empty, ReplyList is left at the model's default instead of
                // being set to an empty list.
                if (reply.Count > 0)
                {
                    model.ReplyList = new List<Reply>();
                    model.ReplyList.AddRange(reply);
                }

            }

            // These values travel with the form to the POST Save, where model.CreatedBy becomes
            // the addressee of the final row once the enquiry is finished.
            model.TransactionEnquiryId = transactionEnquiryId.GetValueOrDefault();
            model.CreationDate = clientTime;
            model.CreatedBy = CurrentUser.UserCode;
            model.CreationDateHijri = DateUtilities.ConvertDateToHijri(clientTime);
            // The stored status is posted back, and in the POST its value decides the notification
            // entity code.
            model.Status = enquiryModel.Status;
            // Ajax requests get the partial view for a popup, and all other requests get the full
            // page.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }

        /// <summary>
        /// Returns the user who should receive the next reply slot, based on the enquiry status as
        /// currently stored and the level of its authority. It returns 0 when neither rule applies,
        /// for example for a Manager-level authority whose enquiry is still New.
        /// </summary>
        private int GetReplayUserCode(int transactionEnquiryId)
        {
            TransactionRepository _TransactionRepository = new TransactionRepository(ConnectionString, CurrentLanguage);
            TransactionEnquiryModel enquiryModel = _TransactionRepository.GetTransEnquiryById(transactionEnquiryId);
            var authorityCode = enquiryModel.AuthorityCode;
            AuthorityRepository _AuthorityRepository = new AuthorityRepository(ConnectionString, CurrentLanguage);
            AuthorityModel authorityModel = _AuthorityRepository.GetById(authorityCode.GetValueOrDefault());
            int replayUserCode = 0;

            // A null AuthorityLevel is treated as 1 for the comparisons below.
            if (authorityModel.AuthorityLevel == null)
                authorityModel.AuthorityLevel = 1;

            // When a Manager-level authority has replied, the next user is the manager of that
            // authority's department, resolved to a security user code.
            if (enquiryModel.Status == (byte)EnquiryStatusKinds.Replied && authorityModel.AuthorityLevel == (int)AuthorityLevels.Manager)
            {
                SecurityUserRepository _SecurityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
                DepartmentRepository _DepartmentRepository = new DepartmentRepository(ConnectionString, CurrentLanguage);

                int? managerCode = _DepartmentRepository.GetDepartmentByCode(authorityModel.DepartmentCode).ManagerCode;
                // A department without ManagerCode yields 0, and that 0 is what goes to
                // GetSecurityUsersCode.
                int parentId = managerCode.GetValueOrDefault();
                replayUserCode = _SecurityUserRepository.GetSecurityUsersCode(parentId);
            }
            else if (enquiryModel.Status == (byte)EnquiryStatusKinds.ToCEO ||
                (authorityModel.AuthorityLevel == (int)AuthorityLevels.ACMangerOrCommitee && enquiryModel.Status == (byte)EnquiryStatusKinds.Replied)
              )
            {
                // Once the enquiry is ToCEO, or an ACMangerOrCommitee-level authority has replied,
                // the next user is drawn from the authority found for the main location with kind
                // 1.
                SecurityUserAuthorityRepository _SecurityUserAuthorityRepository = new SecurityUserAuthorityRepository(ConnectionString, CurrentLanguage);
                LocationRepository _LocationRepository = new LocationRepository(ConnectionString, CurrentLanguage);
                byte mainLocationCode = _LocationRepository.GetMainLocation();
                int acAuthorityCode = _AuthorityRepository.GetAuthorityByLocationAndKind(mainLocationCode, 1);

                List<SecurityUserModel> userAuthorityModel =
               _SecurityUserAuthorityRepository.GetAuthoritiesUsers(new List<int> { acAuthorityCode });
                // Only the first user of that authority is taken, even when it has several users.
                replayUserCode = userAuthorityModel.FirstOrDefault().SecurityUserCode.GetValueOrDefault();
            }

            return replayUserCode;


        }
        /// <summary>
        /// Moves the enquiry one step based on its stored status. The steps are New to Replied (or
        /// ToCEO for an ACMangerOrCommitee authority), Replied to ToCEO, ToCEO to Rejected or
        /// ForwardToPenalityManger, ForwardToPenalityManger to ResSentToCEO, and Rejected or
        /// ResSentToCEO to Finished. Each step fills the current user's pending row and usually
        /// adds an empty row addressed to the next user.
        /// </summary>
        [HttpPost]
        public ActionResult Save(TransactionEnquiryReplyModel model)
        {
            if (!CheckAuthorization(2137))
                return View(UnAuthorized);

            // Validation failures come back as JSON with success false and the model error text,
            // so no repository is touched.
            if (!ModelState.IsValid)
                return Json(new { success = false, m = GetModelError() });

            try
            {
                TransactionRepository _TransactionRepository = new TransactionRepository(ConnectionString, CurrentLanguage);
                // The branch is chosen from the stored status, not the posted one. The posted
                // model.Status only picks reject versus forward in the ToCEO branch and decides
                // the notification entity code.
                TransactionEnquiryModel transactionEnquiryModel = _TransactionRepository.GetTransEnquiryById(model.TransactionEnquiryId);
                TransEnquiryReplyRepository _TransEnquiryReplyRepository = new TransEnquiryReplyRepository(ConnectionString, CurrentLanguage);
               
                var clientTime = GetClientDateTime(DateTime.UtcNow);
                EmailTemplateModel templateModel = new EmailTemplateModel();
                // This list collects the users to notify, and when it is empty no notification
                // record is created.
                List<int?> notifiedUsersCodeList = new List<int?>();
                // For a New enquiry the authority's answer is stored on the enquiry record itself,
                // and only an empty placeholder row goes to the reply table for the next user.
                if (transactionEnquiryModel.Status == (byte)EnquiryStatusKinds.New)
                {
                   
                    transactionEnquiryModel.ReplyContent = model.ReplyContent;
                    transactionEnquiryModel.AuthorityUserCode = CurrentUser.UserCode;
                    transactionEnquiryModel.Status = (byte)EnquiryStatusKinds.Replied;

                    int? authorityCode = transactionEnquiryModel.AuthorityCode;
                    AuthorityRepository _AuthorityRepository = new AuthorityRepository(ConnectionString, CurrentLanguage);
                    AuthorityModel authorityModel = _AuthorityRepository.GetById(authorityCode.GetValueOrDefault());
                    if (authorityModel.AuthorityLevel == null)
                        authorityModel.AuthorityLevel = 1;

                    // An ACMangerOrCommitee-level authority skips Replied, so GetReplayUserCode
                    // routes the placeholder straight to the user drawn from the main-location
                    // authority.
                    if (authorityModel.AuthorityLevel == (int)AuthorityLevels.ACMangerOrCommitee)
                    {
                        transactionEnquiryModel.Status = (byte)EnquiryStatusKinds.ToCEO;
                    }

                    transactionEnquiryModel.ModificationDate = clientTime;
                    transactionEnquiryModel.ModifiedBy = CurrentUser.UserCode;
                    transactionEnquiryModel.ModificationDateHijri = DateUtilities.ConvertDateToHijri(clientTime);
                    // This save must happen before GetReplayUserCode runs, because that method
                    // reads the status from the repository and not from this object.
                    _TransactionRepository.SaveTransactionEnquiry(transactionEnquiryModel);
                    // ReplyContent is cleared so the added row is an empty slot that its addressee
                    // fills later through GetByUserCode and Edit.
                    model.ReplyContent = null;

                    model.UserCode = GetReplayUserCode(model.TransactionEnquiryId);
                    // If the computed next user is the current user, the status is advanced to
                    // ToCEO and the recipient recomputed. For example, a Manager-level authority
                    // whose department manager is the current user gets Replied, then ToCEO, and
                    // the slot goes to the main-location authority's first user.
                    if (model.UserCode == CurrentUser.UserCode)
                    {
                        transactionEnquiryModel.Status = (byte)EnquiryStatusKinds.ToCEO;
                        _TransactionRepository.SaveTransactionEnquiry(transactionEnquiryModel);

                        model.UserCode = GetReplayUserCode(model.TransactionEnquiryId);
                    }

                    _TransEnquiryReplyRepository.Add(model);

                    notifiedUsersCodeList.Add(model.UserCode.GetValueOrDefault());
                }
                else if (transactionEnquiryModel.Status == (byte)EnquiryStatusKinds.Replied)
                {
                    transactionEnquiryModel.Status = (byte)EnquiryStatusKinds.ToCEO;
                    _TransactionRepository.SaveTransactionEnquiry(transactionEnquiryModel);
                    // This finds the placeholder row created earlier for the current user on this
                    // enquiry and overwrites its content with the posted reply.
                    var transactionEnquiryReplyModel = _TransEnquiryReplyRepository.GetByUserCode(CurrentUser.UserCode, model.TransactionEnquiryId);
                    transactionEnquiryReplyModel.ReplyContent = model.ReplyContent;

                    transactionEnquiryReplyModel.ModificationDate = clientTime;
                    transactionEnquiryReplyModel.ModifiedBy = CurrentUser.UserCode;
                    transactionEnquiryReplyModel.ModificationDateHijri = DateUtilities.ConvertDateToHijri(clientTime);
                    _TransEnquiryReplyRepository.Edit(transactionEnquiryReplyModel);
                    model.ReplyContent = null;

                    model.UserCode = GetReplayUserCode(model.TransactionEnquiryId);
                    _TransEnquiryReplyRepository.Add(model);
                    notifiedUsersCodeList.Add(model.UserCode.GetValueOrDefault());

                }
                else if (transactionEnquiryModel.Status == (byte)EnquiryStatusKinds.ToCEO)
                {
                    var transactionEnquiryReplyModel = _TransEnquiryReplyRepository.GetByUserCode(CurrentUser.UserCode, model.TransactionEnquiryId);
                    transactionEnquiryReplyModel.ReplyContent = model.ReplyContent;

                    transactionEnquiryReplyModel.ModificationDate = clientTime;
                    transactionEnquiryReplyModel.ModifiedBy = CurrentUser.UserCode;
                    transactionEnquiryReplyModel.ModificationDateHijri = DateUtilities.ConvertDateToHijri(clientTime);
                    _TransEnquiryReplyRepository.Edit(transactionEnquiryReplyModel);


                    if (model.Status == (byte)EnquiryStatusKinds.Rejected)
                    {
                        transactionEnquiryModel.Status = (byte)EnquiryStatusKinds.Rejected;
                        _TransactionRepository.SaveTransactionEnquiry(transactionEnquiryModel);
                        SecurityUserAuthorityRepository _SecurityUserAuthorityRepository =
                            new SecurityUserAuthorityRepository(ConnectionString, CurrentLanguage);
                        // A rejection adds no new slot and notifies every user of the current
                        // user's AC authority.
                        notifiedUsersCodeList = _SecurityUserAuthorityRepository.GetAuthorityUsers(CurrentUser.ACAuthorityCode)
                            .Select(x => x.SecurityUserCode).ToList();

                    }
                    else if (model.Status == (byte)EnquiryStatusKinds.ForwardToPenalityManger)
                    {
                        transactionEnquiryModel.Status = (byte)EnquiryStatusKinds.ForwardToPenalityManger;
                        _TransactionRepository.SaveTransactionEnquiry(transactionEnquiryModel);
                        SecurityUserRepository _SecurityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
                        DepartmentRepository _DepartmentRepository = new DepartmentRepository(ConnectionString, CurrentLanguage);
                        // Forwarding sends the slot to the manager of the enquiry's
                        // PenaltyDepartmentCode. If that lookup yields 0 or less, no row is added
                        // and nobody is notified.
                        int? managerCode = _DepartmentRepository.GetDepartmentByCode(transactionEnquiryModel.PenaltyDepartmentCode).ManagerCode;
                        int parentId = managerCode.GetValueOrDefault();
                        model.UserCode = _SecurityUserRepository.GetSecurityUsersCode(parentId);
                        model.ReplyContent = null;
                        if (model.UserCode > 0)
                        {
                            _TransEnquiryReplyRepository.Add(model);
                            notifiedUsersCodeList.Add(model.UserCode.GetValueOrDefault());
                        }



                    }
                }
                else if (transactionEnquiryModel.Status == (byte)EnquiryStatusKinds.ForwardToPenalityManger)
                {
                    // The penalty manager's answer moves the enquiry to ResSentToCEO, and the
                    // users of the current user's AC authority are notified instead of getting a
                    // new slot.
                    transactionEnquiryModel.Status = (byte)EnquiryStatusKinds.ResSentToCEO;
                    _TransactionRepository.SaveTransactionEnquiry(transactionEnquiryModel);
                    var transactionEnquiryReplyModel = _TransEnquiryReplyRepository.GetByUserCode(CurrentUser.UserCode, model.TransactionEnquiryId);
                    transactionEnquiryReplyModel.ReplyContent = model.ReplyContent;

                    transactionEnquiryReplyModel.ModificationDate = clientTime;
                    transactionEnquiryReplyModel.ModifiedBy = CurrentUser.UserCode;
                    transactionEnquiryReplyModel.ModificationDateHijri = DateUtilities.ConvertDateToHijri(clientTime);
                    _TransEnquiryReplyRepository.Edit(transactionEnquiryReplyModel);

                    SecurityUserAuthorityRepository _SecurityUserAuthorityRepository =
                            new SecurityUserAuthorityRepository(ConnectionString, CurrentLanguage);
                    notifiedUsersCodeList = _SecurityUserAuthorityRepository.GetAuthorityUsers(CurrentUser.ACAuthorityCode)
                        .Select(x => x.SecurityUserCode).ToList();
                }
                else if (transactionEnquiryModel.Status == (byte)EnquiryStatusKinds.Rejected
                    || transactionEnquiryModel.Status == (byte)EnquiryStatusKinds.ResSentToCEO)
                {
                    // This closes the enquiry and adds a row carrying the posted content,
                    // addressed to model.CreatedBy. Nobody is added to the notification list, so
                    // this step notifies no one.
                    transactionEnquiryModel.Status = (byte)EnquiryStatusKinds.Finished;
                    _TransactionRepository.SaveTransactionEnquiry(transactionEnquiryModel);
                    model.UserCode = model.CreatedBy;
                    if (model.UserCode > 0)
                    _TransEnquiryReplyRepository.Add(model);
                }

                // Success depends on the reply repository's OperationResult being greater than
                // zero. Notifications and hub pushes are sent only in that case.
                if (_TransEnquiryReplyRepository.OperationResult > 0)
                {
                    // When the posted status is New, the transaction code is used as the entity;
                    // otherwise the enquiry id is. Transaction-enquiry notifications of the
                    // current user's authority for that entity are then marked as acted on.
                    int entityCode =
                                (model.Status == (byte)EnquiryStatusKinds.New)
                                ? transactionEnquiryModel.TransactionCode
                                : model.TransactionEnquiryId;
                    NotificationRepository _NotificationRepository = new NotificationRepository(ConnectionString, CurrentLanguage);
                    _NotificationRepository.UpdateNotificationActionTaken(entityCode, CurrentUser.UserAuthorityCode, (int)NotificationTypeKinds.TransactionEnquiry);
                    if (notifiedUsersCodeList.Count > 0)
                    {
                        // The email template supplies the notification subject and rendered body,
                        // and one notification record carries one unread entry per recipient. A
                        // null recipient code becomes 0.
                        templateModel = GetEmailTemplate(transactionEnquiryModel.TransactionCode, EmailTemplateCodes.TransactionEnquiry);
                      
                        NotificationModel notificationModel = new NotificationModel
                        {
                            NotificationTypeCode = (int)global::Models.Common.Constants.TypesConstants.NotificationTypes.TransactionEnquiry,
                            EntityCode = model.TransactionEnquiryId,
                            Subject = templateModel.Subject,
                            Body = templateModel.Body,
                            CreatedBy = CurrentUser.UserCode,
                            CreationDate = clientTime,
                            NotificationUrl = Url.Action("Index", "TransactionEnquiryReply", new { area = "AdminComm" })

                        };
                        foreach (int? notificationUserCode in notifiedUsersCodeList)
                        {
                            notificationModel.NotificationUsers.Add(new NotificationUserModel
                            {
                                UserCode = notificationUserCode.GetValueOrDefault(),
                                IsReaded = false
                            });
                        }
                        _NotificationRepository.Add(notificationModel);
                        // Connected clients receive the refreshed enquiry notification list only
                        // when recipients existed, while the active-transactions push below runs
                        // on every successful save.
                        AdminCommHub.GetEnquiryNotification(CommonHelper.GetEnquiryTransactionNotifications());
                    }

                    AdminCommHub.GetActiveInOutTransactions(true);
                    return Json(new { success = true, m = ValidationMessageRes.SaveSuccess }, JsonRequestBehavior.AllowGet);
                }
                else
                    return Json(new { success = false, m = ValidationMessageRes.SaveFailed }, JsonRequestBehavior.AllowGet);

            }

            catch (Exception ex)
            {
                // Any exception is logged, and control falls through to the GeneralError JSON
                // response.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Transaction Enquiry Reply  Error", false);
            }
            return Json(new { success = false, m = ValidationMessageRes.GeneralError }, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Loads the template by its code, fills TransactionFields from the transaction's minimal
        /// details, and renders the template body with RazorParse. The subject is returned as
        /// stored.
        /// </summary>
        private EmailTemplateModel GetEmailTemplate(int transactionCode, EmailTemplateCodes emailTemplateCode)
        {
            TransactionRepository _TransactionRepository = new TransactionRepository(ConnectionString, CurrentLanguage);
            TransactionModel transactionModel = _TransactionRepository.GetTransactionMinDetail(transactionCode);
            EmailTemplateRepository _EmailTemplateRepository = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            EmailTemplateModel templateModel = _EmailTemplateRepository.GetEmailTemplate((int)emailTemplateCode);
            TransactionFields emailFieldsModel = new TransactionFields();
            emailFieldsModel.TransactionEncode = transactionModel.TransactionEncode;
            emailFieldsModel.ReleaseAuthority = transactionModel.AuthorityName;
            // The transaction date is formatted as yyyy-MM-dd regardless of the current language.
            emailFieldsModel.TransactionDate = transactionModel.TransactionDate.ToString("yyyy-MM-dd");
            emailFieldsModel.PriorityDegree = transactionModel.PriorityDegreeName;
            // The transaction kind text is the external label when IsExternal is true and the
            // internal label otherwise.
            emailFieldsModel.TransactionKind = transactionModel.IsExternal ? CommonRes.MsgExternal : CommonRes.MsgInternal;
            emailFieldsModel.Subject = transactionModel.Subject;
            emailFieldsModel.Body = transactionModel.Body;
            templateModel.Body = templateModel.Body.RazorParse(emailFieldsModel);
            return templateModel;
        }

        /// <summary>
        /// Shows the read-only reply thread for one enquiry. Unlike the GET Save, it adds the
        /// enquiry's own reply entry whatever the status is, then appends every reply row.
        /// </summary>
        public ActionResult TransactionReplyDetails(int? transactionEnquiryId)
        {
           
            TransactionEnquiryReplyModel model = new TransactionEnquiryReplyModel();
            TransEnquiryReplyRepository _TransEnquiryReplyRepository = new TransEnquiryReplyRepository(ConnectionString, CurrentLanguage);
            TransactionRepository _TransactionRepository = new TransactionRepository(ConnectionString, CurrentLanguage);
          
            List<Reply> reply = new List<Reply>();
            TransactionEnquiryModel enquiryModel = _TransactionRepository.GetTransEnquiryById(transactionEnquiryId.GetValueOrDefault());
            

            Reply reply1 = new Reply();
            // A null AuthorityUserCode is looked up as user 0.
            var secModel = _TransEnquiryReplyRepository.GetSecurityUser(enquiryModel.AuthorityUserCode.GetValueOrDefault());
            reply1.ReplyContent = enquiryModel.ReplyContent;
            reply1.SecurityUserName = CurrentLanguage == Languages.Arabic ?
               secModel.Arabic_Name : secModel.Name;
            reply1.ReplyDate = enquiryModel.ModificationDate.HasValue
         ? enquiryModel.ModificationDate
         : enquiryModel.CreationDate;
            reply.Add(reply1);
            var notes = _TransEnquiryReplyRepository.GetByEnquiryId(transactionEnquiryId.GetValueOrDefault());

            foreach (var item in notes)
            {
                reply1 = new Reply();
                secModel = _TransEnquiryReplyRepository.GetSecurityUser(item.UserCode.GetValueOrDefault());
                reply1.ReplyContent = item.ReplyContent;
                reply1.SecurityUserName = CurrentLanguage == Languages.Arabic ?
                   secModel.Arabic_Name : secModel.Name;
                reply1.ReplyDate = item.ModificationDate.HasValue
                 ? item.ModificationDate
                 : item.CreationDate;
                reply.Add(reply1);

            }
            // ReplyList is assigned only when the list has entries, and here the enquiry's own
            // entry always makes it non-empty.
            if (reply.Count > 0)
            {
                model.ReplyList = new List<Reply>();
                model.ReplyList.AddRange(reply);
            }

            // Ajax callers get the partial view and others get the full page, as in the GET Save.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }

    }
}
