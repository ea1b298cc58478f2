/*
 * Serves the authority records screen in this ASP.NET MVC app: a paged Kendo grid feed, a
 * create/edit form, save and delete actions, cached lookup lists and uniqueness checks, all
 * returning views or JSON. Every gated action calls CheckAuthorization with a privilege code first
 * and returns the UnAuthorized view when it fails. Each action builds its own AuthorityRepository
 * and, after Add, Edit or Delete, reads the repository's OperationResult to decide success. When
 * AppSettings.AuditingDataEnabled is on, Save and Delete read the record before changing it and
 * pass that snapshot to a background thread that writes the audit entry through LogAsync.
 */
using BLL.AdminComm;
using ERPWeb.Helper;
using Models.AdminComm;
using Models.Base;
using Models.SSTWebClients;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using BaseController = ERPWeb.Controllers.BaseController;
using BLL.Base;

using Kendo.Mvc.UI;
using Models.Base.Resources;
using System.Threading;
using System.Transactions;
using System.Web.UI;

namespace ERPWeb.Areas.AdminComm.Controllers
{
    /// <summary>
    /// CheckAuthorization, CurrentUser, ConnectionString, CurrentLanguage and LogAsync are not
    /// declared here and are used as inherited members.
    /// </summary>
    public class AuthorityController : BaseController
    {
        #region Views
        [Audit]
        public ActionResult Index()
        {
            // A denied user gets the UnAuthorized view rather than an HTTP error status.
            if (!CheckAuthorization((int)AdminCommPrivileges.ViewAuthorities))
                return View(UnAuthorized);

            // Authority kinds are placed in ViewBag so the page has them on first render.
            ViewBag.AuthorityKinds = ERPWeb.Helper.CommonHelper.GetAuthorityKinds();

            return View();
        }
        public ActionResult Authority_Read([DataSourceRequest] DataSourceRequest request)
        {
            // The incoming transactions screen fills its authorities list from here too.
            if (!CheckAuthorization((int)AdminCommPrivileges.ViewAuthorities) && !CheckAuthorization((int)global::Models.Base.SystemMenus.AdminCommIncomingTranasction))
                return View(UnAuthorized);

            AuthorityRepository authorityRepository = new AuthorityRepository(ConnectionString, CurrentLanguage);
            // Rows are limited to the current user's location code, and the Kendo request's
            // paging, sorting and filter state is converted to the repository's paging request.
            PagingResult<AuthorityModel> results = authorityRepository.GetAuthoritySearch
                (CurrentUser.LocationCode, ConvertDataSourceRequestToPagingRequest(request));

            // Total carries the full match count from PagingResult, not the page size, so the grid
            // can work out its page count.
            var result = new DataSourceResult
            {
                Data = results.Items,
                Total = results.Count
            };
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public ActionResult Save(int? id)
        {
            // A null id means a new record, so the Add privilege is checked; any id means editing,
            // so the Edit privilege is checked.
            AdminCommPrivileges privileges = id == null ? AdminCommPrivileges.AddAuthorities : AdminCommPrivileges.EditAuthorities;

            if (!CheckAuthorization((int)privileges))
                return View(UnAuthorized);

            AuthorityModel model;
            AuthorityRepository authorityRepository = new AuthorityRepository(ConnectionString, CurrentLanguage);
            if (id != null)
            {
                model = authorityRepository.GetById((int)id);
            }
            else
            {
                model = new AuthorityModel();
                // New records start with the current user's location code.
                model.LocationCode = CurrentUser.LocationCode;
            }
            // Script-issued requests get only the partial view; a normal navigation gets the full
            // page.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }

            return View(model);
        }

        [HttpPost]
        public ActionResult Save(AuthorityModel model)
        {
            // Posting is gated by SaveAuthorities alone, separate from the Add and Edit privileges
            // checked when the form was opened.
            if (!CheckAuthorization((int)AdminCommPrivileges.SaveAuthorities))
                return View(UnAuthorized);


            // Validation errors return as JSON with Success false, so the caller always receives
            // the same response shape.
            if (!ModelState.IsValid)
            {
                return Json(new { Success = false, Message = GetModelError() });
            }
            try
            {
                AuthorityRepository authorityRepository = new AuthorityRepository(ConnectionString, CurrentLanguage);
                AuthorityModel before = null;
                bool recordCreated = false;

                // The old record must be read before Edit runs, or the audit entry would hold the
                // already-updated values. It is read only for edits, and only when auditing is on.
                if (model.AuthorityCode != null && AppSettings.AuditingDataEnabled)
                {
                    before = authorityRepository.GetById((int)model.AuthorityCode);
                }

                // A null AuthorityCode means an insert; any value means an update of that record.
                if (model.AuthorityCode != null)
                {
                    authorityRepository.Edit(model);
                }
                else
                {
                    // The code returned by Add is written back onto the model, so the response and
                    // the audit entry refer to the new record.
                    model.AuthorityCode = authorityRepository.Add(model);
                    recordCreated = true;
                }
                bool success;
                string message;
                // Only a positive OperationResult counts as success; zero or a negative value
                // returns SaveFailed.
                if (authorityRepository.OperationResult > 0)
                {
                    success = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    success = false;
                    message = ValidationMessageRes.SaveFailed;
                }

                if (success && AppSettings.AuditingDataEnabled)
                {
                    LogDataSave((int)model.AuthorityCode,
                     before);
                }
                // Returning AuthorityCode and recordCreated tells the client which record was
                // saved and whether it was new.
                return Json(new { Success = success, Message = message, model.AuthorityCode, recordCreated });

            }
            catch (Exception ex)
            {
                // The exception is logged and control falls through to the generic error response
                // below.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Authority Error");
            }
            return Json(new { Success = false, Message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// The request, user code and both connection strings are copied into locals on the request
        /// thread, so the background thread uses values captured while the request was live.
        /// </summary>
        private void LogDataSave(int authorityCode, AuthorityModel oldEntity)
        {

            HttpRequestBase request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;
            Thread backgroundThread = new Thread(new ParameterizedThreadStart((_) =>
            {
                AuthorityRepository authorityRepository = new AuthorityRepository(connectionString, CurrentLanguage);
                // The record is reloaded by code, so the log stores what the database now holds
                // rather than the posted model. A null oldEntity marks the entry as an insert.
                var newEntity = authorityRepository.GetById(authorityCode);
                var logging = new LoggingModel()
                {
                    NewEntity = newEntity,
                    OldEntity = oldEntity,
                    Remarks = oldEntity == null ? "Inserting new Authority" : "Updating Authority",
                    RemarksAr = oldEntity == null ? "إضافة جهة جديدة" : "تعديل جهة",
                    AuditType = oldEntity == null ? AuditTypes.Inserting : AuditTypes.Editing
                };
                LogAsync(request, userCode, SystemMenus.Authority, new List<LoggingModel>() { logging }, connectionString, loggingConnectionString);

            }));
            // As a background thread it does not keep the process alive, and the save response is
            // returned without waiting for the log write.
            backgroundThread.IsBackground = true;
            backgroundThread.Start();
        }



        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)AdminCommPrivileges.DeleteAuthorities))
                return View(UnAuthorized);

            try
            {
                AuthorityRepository authorityRepository = new AuthorityRepository(ConnectionString, CurrentLanguage);
                AuthorityModel before = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    // The snapshot must be taken before Delete, since the row can no longer be
                    // read afterwards.
                    before = authorityRepository.GetById(id);
                }

                authorityRepository.Delete(id);

                bool success;
                string message;
                if (authorityRepository.OperationResult > 0)
                {
                    success = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    success = false;
                    // An OperationResult of -1 is reported with the related-to-system message; any
                    // other non-positive value returns DeleteFailed.
                    switch (authorityRepository.OperationResult)
                    {
                        case -1:
                            message = global::Models.AdminComm.Resources.AuthorityRes.MsgAuthorityRelatedToSystem;
                            break;
                        default:
                            message = ValidationMessageRes.DeleteFailed;
                            break;
                    }
                }

                if (success && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(before);
                }

                return Json(new { Success = success, Message = message });


            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Authority Error");
            }
            return Json(new { Success = false, Message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// A delete entry carries only OldEntity, because there is no new state to record.
        /// </summary>
        private void LogDataDelete(AuthorityModel oldEntity)
        {

            HttpRequestBase request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;
            Thread backgroundThread = new Thread(new ParameterizedThreadStart((_) =>
            {
                var logging = new LoggingModel()
                {
                    OldEntity = oldEntity,
                    Remarks = "Removing Authority",
                    RemarksAr = "حذف الجهة",
                    AuditType = AuditTypes.Deleting,
                };
                LogAsync(request, userCode, SystemMenus.Authority, new List<LoggingModel>() { logging }, connectionString, loggingConnectionString);
            }));
            backgroundThread.IsBackground = true;
            backgroundThread.Start();
        }
        #endregion

        #region Methods
        /// <summary>
        /// The response is output-cached for 60 seconds, so changes to authority kinds can take up
        /// to a minute to appear.
        /// </summary>
        [System.Web.Mvc.OutputCache(Duration = 60)]
        public JsonResult GetAuthorityKind()
        {
            var authorityKinds = ERPWeb.Helper.CommonHelper.GetAuthorityKinds();
            return Json(authorityKinds, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// This list is also cached for 60 seconds, so recently saved or deleted authorities may
        /// not show up right away.
        /// </summary>
        [System.Web.Mvc.OutputCache(Duration = 60)]
        public JsonResult GetAllAuthorities()
        {
            AuthorityRepository authorityRepository = new AuthorityRepository(ConnectionString, CurrentLanguage);
            var Authorities = authorityRepository.GetAllAuthorities();

            return Json(Authorities, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Caching is turned off so every check reaches the repository and sees current data.
        /// </summary>
        [System.Web.Mvc.OutputCache(Location = OutputCacheLocation.None, NoStore = true)]
        public JsonResult IsAuthoritySerialExist(int? authorityCode, string authoritySerial)
        {
            AuthorityRepository authorityRepository = new AuthorityRepository(ConnectionString, CurrentLanguage);
            var isAuthoritySerialExist = authorityRepository.IsAuthoritySerialExist(authorityCode, authoritySerial);

            // The repository result is negated: the JSON value is true when the repository reports
            // no existing serial.
            return Json(!isAuthoritySerialExist, JsonRequestBehavior.AllowGet);
        }

        [System.Web.Mvc.OutputCache(Location = OutputCacheLocation.None, NoStore = true)]
        public JsonResult IsExternalAuthoritySerialExist(int? authorityCode, string externalAuthoritySerial)
        {
            AuthorityRepository authorityRepository = new AuthorityRepository(ConnectionString, CurrentLanguage);
            // Same inverted result for the external serial, passed with the authorityCode of the
            // record being edited.
            var isAuthoritySerialExist = authorityRepository.IsExternalAuthoritySerialExist(authorityCode, externalAuthoritySerial);

            return Json(!isAuthoritySerialExist, JsonRequestBehavior.AllowGet);
        }
        [System.Web.Mvc.OutputCache(Location = OutputCacheLocation.None, NoStore = true)]
        public JsonResult IsEnglishNameExist(int? authorityCode, string name)
        {
            AuthorityRepository authorityRepository = new AuthorityRepository(ConnectionString, CurrentLanguage);
            var isEnglishNameAvavilable = authorityRepository.IsEnglishNameAvailableExist(authorityCode, name);

            // The response is the negation of what IsEnglishNameAvailableExist returns.
            return Json(!isEnglishNameAvavilable, JsonRequestBehavior.AllowGet);
        }
        [System.Web.Mvc.OutputCache(Location = OutputCacheLocation.None, NoStore = true)]
        public JsonResult IsArabicNameExist(int? authorityCode, string arabic_name)
        {
            AuthorityRepository authorityRepository = new AuthorityRepository(ConnectionString, CurrentLanguage);
            var isArabicNameAvavilable = authorityRepository.IsArabicNameAvailableExist(authorityCode, arabic_name);

            // The response is the negation of what IsArabicNameAvailableExist returns. The
            // parameter is named arabic_name, so the request field must use that exact name to
            // bind.
            return Json(!isArabicNameAvavilable, JsonRequestBehavior.AllowGet);
        }

        #endregion
    }
}
