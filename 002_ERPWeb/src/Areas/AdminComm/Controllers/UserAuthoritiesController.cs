/*
 * Handles the administration of which authorities are assigned to which security users: a search
 * page and its grid data, a create/edit form, saving, deleting, and JSON lookups for dropdowns.
 * Every action creates a fresh repository from the controller's connection string and language.
 * Add, Edit and Delete report their outcome through the repository's OperationResult: a positive
 * value means success, and negative values are mapped to specific messages. After a successful
 * save or delete, and only when data auditing is enabled, an audit record is written on a
 * background thread so the JSON response does not wait for it.
 */
using BLL.AdminComm;
using BLL.Base;
using Kendo.Mvc.UI;
using Microsoft.CSharp.RuntimeBinder;
using Models.AdminComm;
using Models.AdminComm.Resources;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web.Mvc;
using ERPWeb.Controllers;

namespace ERPWeb.Areas.AdminComm.Controllers
{
    public class UserAuthoritiesController : BaseController
    {
        #region Index

        /// <summary>
        /// Takes an optional encrypted record key, which is decrypted and expected to be an
        /// integer. The stored record then prefills the page's search fields.
        /// </summary>
        [Audit]
        public ActionResult Index(string SrchSecurityUserAuthorityCode)
        {
            if (!CheckAuthorization((int)AdminCommPrivileges.ViewUserAuthority))
            {
                return View(UnAuthorized);
            }
            
            // The page gets empty strings rather than missing values when no search key is given.
            // ViewBag.LocationCode is set only inside the branch below.
            ViewBag.SecurityUserCode = string.Empty;
            ViewBag.AuthorityCode = string.Empty;

            if (!string.IsNullOrEmpty(SrchSecurityUserAuthorityCode)) {
                var srchSecUserAuthCodeStr = EncryptionManager.Decrypt(SrchSecurityUserAuthorityCode);
                var srchSecUserAuthCodeInt = Convert.ToInt32(srchSecUserAuthCodeStr);
                var authorityRepo = new SecurityUserAuthorityRepository(ConnectionString, CurrentLanguage);
                var authority = authorityRepo.GetById(srchSecUserAuthCodeInt);
                ViewBag.SecurityUserCode = authority.SecurityUserCode.ToString();
                ViewBag.AuthorityCode = authority.AuthorityCode.ToString();
                ViewBag.LocationCode = authority.LocationCode.ToString();
            }
            return View();
        }

        /// <summary>
        /// Supplies grid data. The Kendo request is converted to the repository's paging request,
        /// and the page's Items and total Count are returned as a DataSourceResult.
        /// </summary>
        public ActionResult UserAuthorities_Read([DataSourceRequest] DataSourceRequest request,
            UserAuthoritySearch search)
        {
            if (!CheckAuthorization((int)AdminCommPrivileges.ViewUserAuthority))
            {
                return View(UnAuthorized);
            }
            if (search is null)
                search = new UserAuthoritySearch();

            // With no location filter, results are scoped to the caller's own location. For
            // example, a request with no SrcLocationCode from a user at location 3 searches
            // location 3.
            if (!search.SrcLocationCode.HasValue)
                search.SrcLocationCode = CurrentUser.LocationCode;
            
            var userAuthoritiesRepository = new SecurityUserAuthorityRepository(ConnectionString, CurrentLanguage);
            var result = userAuthoritiesRepository.GetAllUserAuthorities(search,
                ConvertDataSourceRequestToPagingRequest(request));

            var gridModel = new DataSourceResult
            {
                Data = result.Items,
                Total = result.Count
            };

            // AllowGet is required because the grid reads this action with GET.
            return Json(gridModel, JsonRequestBehavior.AllowGet);
        }
        #endregion
        #region Save
        /// <summary>
        /// Builds the form model. With an id, the stored record is loaded and authorityCode is
        /// ignored. Without one, a new model is prefilled with the current user as owner and
        /// creator, the user's location, the current time and the optional authority.
        /// </summary>
        public ActionResult Save(int? id, int? authorityCode = null)
        {
            var privilege = AdminCommPrivileges.CreateUserAuthority;
            if (!CheckAuthorization((int)privilege))
            {
                return View(UnAuthorized);
            }

            var model = new SecurityUserAuthorityModel();
            if (id is not null)
            {
                var userAuthoritiesRepository = new SecurityUserAuthorityRepository(ConnectionString, CurrentLanguage);
                model = userAuthoritiesRepository.GetById(id.GetValueOrDefault());
            }
            else   //new User Authority
            {
                var creationDate = GetClientDateTime(DateTime.UtcNow);
                if (authorityCode.HasValue)
                    model.AuthorityCode = authorityCode.GetValueOrDefault();
                model.LocationCode = CurrentUser.LocationCode;
                model.SecurityUserCode = CurrentUser.UserCode;
                model.CreatedBy = CurrentUser.UserCode;
                model.CreationDate = creationDate;
            }

           
            // The flag is true only for a new record opened with an authority. For example,
            // Save(null, 7) gives true, while Save(5, 7) and Save(null, null) give false.
            if (id is null && authorityCode.HasValue)
            {
                ViewBag.IsFromAuthority = true;
            }
            else
            {
                ViewBag.IsFromAuthority = false;
            }
            
            // AJAX callers get the form as a partial view, and normal navigation gets the full
            // page.
            if (Request.IsAjaxRequest())
            {   
                return PartialView(model);
            }
            else
            {
                return View(model);
            }
            
        }

        /// <summary>
        /// The required privilege depends on the key: a null SecurityUserAuthorityCode means
        /// create, and any value means edit.
        /// </summary>
        [HttpPost]
        public ActionResult Save(SecurityUserAuthorityModel model)
        {
            var savePrivilege = model.SecurityUserAuthorityCode == null
                ? AdminCommPrivileges.CreateUserAuthority
                : AdminCommPrivileges.EditUserAuthority;
            if (!CheckAuthorization((int)savePrivilege))
            {
                return View(UnAuthorized);
            }
            // Validation errors are returned as JSON with Data false instead of re-rendering the
            // form.
            if (!ModelState.IsValid)
            {
                return Json(new { Data = false, Message = GetModelError() });
            }

            try
            {
                var userAuthoritiesRepository = new SecurityUserAuthorityRepository(ConnectionString, CurrentLanguage);
                SecurityUserAuthorityModel oldEntity = null;
                bool operationResult;
                string operationMessage;

                if (model.SecurityUserAuthorityCode != null)   //Update User Authority
                {
                    // A record may be saved as non-default only when
                    // GetCheckAuthorityHaveDefaultForEdit returns true for the target user, the
                    // caller's location and this record.
                    var canAssignToAnotherUser = userAuthoritiesRepository.GetCheckAuthorityHaveDefaultForEdit(model.SecurityUserCode, CurrentUser.LocationCode, model.SecurityUserAuthorityCode.GetValueOrDefault());
                    if (model.IsDefault == false && !canAssignToAnotherUser)
                    {
                        return Json(new { Data = false, Message = UserAuthoritiesRes.MsgAssignUserShouldHaveDefaultAuthority });
                    }
                    // The previous state is loaded before Edit so it still holds the old values.
                    // It feeds both the history row and the audit log.
                    oldEntity = userAuthoritiesRepository.GetById(model.SecurityUserAuthorityCode.GetValueOrDefault());
                    var oldUserAuthorityCount = userAuthoritiesRepository.GetAuthorityCount(oldEntity.SecurityUserCode, CurrentUser.LocationCode);
                    // A default authority cannot move to another user while its old owner still
                    // has other authorities at this location. For example, moving it from user 10,
                    // who holds 3, is rejected; if user 10 holds only this one, the move is
                    // allowed.
                    if (oldEntity.SecurityUserCode != model.SecurityUserCode && oldEntity.IsDefault && oldUserAuthorityCount > 1)
                    {
                        return Json(new { Data = false, Message = UserAuthoritiesRes.MsgAssignToOldUserDefaultAuthority });
                    }
                    userAuthoritiesRepository.Edit(model);

                    // History is written only after a successful edit, and it records the old
                    // entity.
                    if (userAuthoritiesRepository.OperationResult > 0) //Edit UserAuthority History
                    {
                        userAuthoritiesRepository.AddSecurityUserAuthorityHistory(oldEntity, GetClientDateTime(DateTime.UtcNow), CurrentUser.UserCode);
                    }
                }
                else  //Add User Authority
                {
                    // A new non-default authority is rejected unless GetCheckAuthorityHaveDefault
                    // returns true for the user at the caller's location.
                    var haveAuthority = userAuthoritiesRepository.GetCheckAuthorityHaveDefault(model.SecurityUserCode, CurrentUser.LocationCode);
                    if (model.IsDefault == false && !haveAuthority)
                    {
                        return Json(new { Data = false, Message = UserAuthoritiesRes.MsgAssignUserShouldHaveDefaultAuthority });
                    }

                    // The key returned by Add is stored on the model so the audit step can reload
                    // the inserted record.
                    model.SecurityUserAuthorityCode = userAuthoritiesRepository.Add(model);
                }

                if (userAuthoritiesRepository.OperationResult > 0)
                {
                    operationResult = true;
                    operationMessage = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    operationResult = false;
                    // Negative codes -2 and -1 become specific assignment messages. Zero and any
                    // other value give the generic save failure.
                    switch (userAuthoritiesRepository.OperationResult)
                    {
                        case -2:
                            operationMessage = UserAuthoritiesRes.MsgCannotAssignUserToMultiAuthorityWithACorCEO;
                            break;
                        case -1:
                            operationMessage = UserAuthoritiesRes.MsgCannotAssignUserToMultiAuthorityinLocation;
                            break;
                        default:
                            operationMessage = ValidationMessageRes.SaveFailed;
                            break;
                    }
                }

                // Only successful saves are audited, and only when auditing is enabled.
                if (operationResult && AppSettings.AuditingDataEnabled)
                {
                    LogDataSave(model.SecurityUserAuthorityCode.GetValueOrDefault(), oldEntity);
                }
                return Json(new { Data = operationResult, Message = operationMessage });
            }
            catch (Exception ex)
            {
                // Any exception is logged, and control falls through to the general-error JSON
                // below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save User Authority Error", false);
            }
            return Json(new { Data = false, Message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Request, user code and connection strings are read into locals before the thread starts,
        /// so the thread works with this request's values. The thread reloads the saved record by
        /// key so the log holds the stored state. A null oldEntity marks an insert; otherwise the
        /// entry is an update.
        /// </summary>
        private void LogDataSave(int secUserAuthorityCode, SecurityUserAuthorityModel oldEntity)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var loggingConnectionString = ConnectionString;
            // The main connection string is used to read the entity, and the logging one is passed
            // to LogAsync for writing.
            var loggingDBConnectionString = LoggingConnectionString;
            var logger = new Thread(_ =>
            {
                var userAuthoritiesRepository =
                            new SecurityUserAuthorityRepository(loggingConnectionString, CurrentLanguage);
                var newEntity = userAuthoritiesRepository.GetById(secUserAuthorityCode);

                var loggingModel = new LoggingModel
                {
                    NewEntity = newEntity,
                    OldEntity = oldEntity,
                    Remarks = oldEntity == null ? "Inserting new Type for Transaction" : "Updating Transaction Type",
                    RemarksAr = oldEntity == null ? "إضافة نوع جديد للمعاملة" : "تعديل نوع المعاملة",
                    AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update
                };
                     
                LogAsync(request, userCode, SystemMenus.UserAuthorities, new List<LoggingModel>() { loggingModel },
                                            loggingConnectionString, loggingDBConnectionString);
            })
            {
                // As a background thread it does not keep the process alive, and the action
                // returns without waiting for it.
                IsBackground = true
            };
            logger.Start();
        }
        #endregion

        #region Delete
        /// <summary>
        /// Delete passes the client time and user code to the repository. Its OperationResult codes
        /// -1, -2 and -3 map to transaction, decision and default-authority blocks; any other
        /// non-positive value gives the generic failure.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)AdminCommPrivileges.DeleteUserAuthority))
            {
                return View(UnAuthorized);
            }
            try
            {
                var userAuthoritiesRepository = new SecurityUserAuthorityRepository(ConnectionString, CurrentLanguage);
                SecurityUserAuthorityModel oldEntity = null;
                // The record is read before deletion, and only when auditing is enabled, so the
                // audit entry captures it as it was.
                if (AppSettings.AuditingDataEnabled)
                {
                    oldEntity = userAuthoritiesRepository.GetById(id);
                }
                userAuthoritiesRepository.Delete(id, GetClientDateTime(DateTime.UtcNow), CurrentUser.UserCode);
                bool operationResult;
                string operationMessage; 
                if (userAuthoritiesRepository.OperationResult > 0)
                {
                    operationResult = true;
                    operationMessage = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    operationResult = false;
                    switch (userAuthoritiesRepository.OperationResult)
                    {
                        case -1:
                            operationMessage = UserAuthoritiesRes.MsgCannotDeleteAuthorityRelatedToTransactions;
                            break;
                        case -2:
                            operationMessage = UserAuthoritiesRes.MsgCannotDeleteAuthorityRelatedToDecisions;
                            break;
                        case -3:
                            operationMessage = UserAuthoritiesRes.MsgCannotDeleteDefaultAuthority;
                            break;
                        default:
                            operationMessage = ValidationMessageRes.DeleteFailed;
                            break;
                    }
                    
                }

                // oldEntity is non-null here because both this check and the earlier read depend
                // on the same setting.
                if (operationResult && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity);
                }
                return Json(new { Data = operationResult, Message = operationMessage });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete User Authority Error", false);
            }
            return Json(new { Data = false, Message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// A delete audit entry carries only the removed record, with no new entity. It is written
        /// on a background thread for the same reasons as LogDataSave.
        /// </summary>
        private void LogDataDelete(SecurityUserAuthorityModel oldEntity)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var loggingConnectionString = ConnectionString;
            var loggingDBConnectionString = LoggingConnectionString;
            var logger = new Thread(_ =>
            {
                var loggingModel = new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = "Removing Authority from User",
                    RemarksAr = "حذف جهة من المستخدم",
                    AuditType = AuditTypes.Delete
                };

                LogAsync(request, userCode, SystemMenus.UserAuthorities, new List<LoggingModel>() { loggingModel },
                                            loggingConnectionString, loggingDBConnectionString);
            })
            {
                IsBackground = true
            };
            logger.Start();
        }
        #endregion

        #region Json

        /// <summary>
        /// A null location falls back to the caller's own. The browser may reuse the response for
        /// 60 seconds.
        /// </summary>
        [OutputCache(Duration = 60, Location = System.Web.UI.OutputCacheLocation.Client)]
        public JsonResult GetAuthorities(byte? locationCode)
        {
            if (locationCode is null)
                locationCode = (byte?)CurrentUser.LocationCode;
            var userAuthoritiesRepository = new AuthorityRepository(ConnectionString, CurrentLanguage);
            var result = userAuthoritiesRepository.GetAuthoritiesByLocation(locationCode);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Lists authorities across every location assigned to the current user. The client caches
        /// the response for 120 seconds.
        /// </summary>
        [OutputCache(Duration = 120, Location = System.Web.UI.OutputCacheLocation.Client)]
        public JsonResult GetAuthoritiesUserLocations()
        {
            var srchLocations = new List<int>();
            srchLocations.AddRange(CurrentUser.UserLocations.Select(t => t.LocationCode));

            var userAuthoritiesRepository = new AuthorityRepository(ConnectionString, CurrentLanguage);
            var result = userAuthoritiesRepository.GetAuthoritiesUserLocations(srchLocations);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Uses the caller-supplied location list instead of the user's own. This is a POST, so no
        /// AllowGet is needed.
        /// </summary>
        [HttpPost]
        public JsonResult GetAuthoritiesByLocations(List<int> srchLocations)
        {
            var userAuthoritiesRepository = new AuthorityRepository(ConnectionString, CurrentLanguage);
            var result = userAuthoritiesRepository.GetAuthoritiesUserLocations(srchLocations);
            return Json(result);
        }

        /// <summary>
        /// Returns security users for the caller's current location only.
        /// </summary>
        public JsonResult GetSecurityUserByLocation()
        {
            var userAuthoritiesRepository = new SecurityUserAuthorityRepository(ConnectionString, CurrentLanguage);
            var result = userAuthoritiesRepository.GetSecurityUserByLocation(CurrentUser.LocationCode);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The lookup defaults to the current user's code, and only a positive securityUserCode
        /// replaces it. For example, null or 0 searches the caller, while 15 searches user 15,
        /// always within the caller's location.
        /// </summary>
        public JsonResult GetSecurityUserByLocationByFilter(int? securityUserCode)
        {
            var searchSecurityUserCode = CurrentUser.UserCode;
            if (securityUserCode.HasValue && securityUserCode.GetValueOrDefault() > 0)
            {
                searchSecurityUserCode = securityUserCode.GetValueOrDefault();
            }
            var userAuthoritiesRepository = new SecurityUserAuthorityRepository(ConnectionString, CurrentLanguage);
            var result = userAuthoritiesRepository.GetSecurityUserByLocation(CurrentUser.LocationCode, searchSecurityUserCode);
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion


    }
}
