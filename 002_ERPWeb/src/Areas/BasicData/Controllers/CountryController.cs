/*
 * Serves the country master-data screens: an authorized index page, a paged grid read, a
 * create/edit form with its post handler, a delete action and a cached list for dropdowns. Each
 * action builds its own CountryRepository with the current connection string and language, makes
 * one call, and then reads the repository's OperationResult to decide whether it succeeded. When
 * data auditing is on, save and delete take a snapshot of the row before the change, and save also
 * re-reads it afterwards. These snapshots go to a background thread that writes the audit entry,
 * so the JSON reply does not wait for logging.
 */
using BLL.Base;
using BLL.Common;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Common.Resources;
using System;
using System.Collections.Generic;
using System.Web.Mvc;

namespace ERPWeb.Areas.BasicData.Controllers
{
    public class CountryController : BaseController
    {
        [Audit]
        public ActionResult Index()
        {
            // A failed privilege check renders the UnAuthorized view rather than returning an HTTP
            // error status.
            if (!CheckAuthorization((int)CommonPrivileges.Country))
            {
                return View(UnAuthorized);
            }

            return View();
        }
        
        /// <summary>
        /// The Kendo paging and sorting request is converted into the repository's paging request,
        /// and the paged result is converted back into a DataSourceResult. quickSearch carries the
        /// search text through unchanged. AllowGet is required because the grid reads with GET.
        /// </summary>
        public ActionResult Country_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel quickSearch)
        {
            CountryRepository countryRepo = new CountryRepository(ConnectionString, CurrentLanguage);
            var countries = countryRepo.GetAll(quickSearch, ConvertDataSourceRequestToPagingRequest(request));
            return Json(ConvertPagingResultToDataSourceResult(countries), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The presence of id picks the mode. Save(5) requires the Edit privilege and loads country
        /// 5. Save() requires the Add privilege and starts from an empty model.
        /// </summary>
        public ActionResult Save(int? id)
        {
            CommonPrivileges privilegeCode = id.HasValue ? CommonPrivileges.Edit : CommonPrivileges.Add;
            if (!CheckAuthorization((int)privilegeCode))
            {
                return View(UnAuthorized);
            }

            CountryModel model;

            CountryRepository countryRepo = new CountryRepository(ConnectionString, CurrentLanguage);

            if (id != null)
            {
                model = countryRepo.GetById((int)id);
            }
            else
            {
                model = new CountryModel();
            }

            // Ajax callers get only the form markup so it can be placed into an existing page; a
            // normal request gets the full view.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }

            return View(model);
        }
        
        [HttpPost]
        public ActionResult Save(CountryModel model)
        {
            // The post checks the general Save privilege. The Add/Edit distinction was already
            // checked by the GET action.
            if (!CheckAuthorization((int)CommonPrivileges.Save))
            {
                return View(UnAuthorized);
            }

            // Validation errors come back as JSON with success false, not as a re-rendered form,
            // so the client shows GetModelError's text.
            if (!ModelState.IsValid)
            {
                return Json(new { success = false, message = GetModelError() });
            }

            CountryRepository countryRepo = new CountryRepository(ConnectionString, CurrentLanguage);
            // A null CountryCode means a new country; any value means an edit of that code.
            bool isEditing = model.CountryCode != null;
            CountryModel oldEntity = null;
            // The old snapshot is read before Edit runs; read afterwards, it would already hold
            // the new values. On insert, oldEntity stays null, and LogDataSave relies on that null
            // to record an insert.
            if (isEditing && AppSettings.AuditingDataEnabled)
            {
                oldEntity = countryRepo.GetById((int)model.CountryCode);
            }
            try
            {
                if (model.CountryCode != null)
                {
                    countryRepo.Edit(model);
                }
                else
                {
                    // Add returns the generated code, and it is stored back on the model so the
                    // audit re-read below can find the new row.
                    model.CountryCode = countryRepo.Add(model);
                }

                // Success is judged only by a positive OperationResult from the last repository
                // call. Zero or negative values are reported as SaveFailed.
                if (countryRepo.OperationResult > 0)
                {
                    bool isSuccess = true;
                    string message = ValidationMessageRes.SaveSuccess;
                    if (AppSettings.AuditingDataEnabled)
                    {
                        // The row is re-read after saving so the audit records what was actually
                        // stored, not the posted values.
                        CountryModel newEntity = countryRepo.GetById((int)model.CountryCode);
                        LogDataSave(newEntity, oldEntity);
                    }

                    return Json(new { success = isSuccess, message = message });
                }
                else
                {
                    bool isSuccess = false;
                    string message = ValidationMessageRes.SaveFailed;
                    return Json(new { success = isSuccess, message = message });
                }
            }
            catch (Exception ex)
            {
                // After logging, control falls through to the GeneralError reply, so the client
                // always receives a JSON body.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Service, "Save Country Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }
        /// <summary>
        /// The request, user code and both connection strings are copied into locals on the request
        /// thread, so the thread works with values captured while the request is still being
        /// handled.
        /// </summary>
        private void LogDataSave(CountryModel newEntity, CountryModel oldEntity)
        {
            System.Web.HttpRequestBase request = this.HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;

            System.Threading.Thread t = new System.Threading.Thread(delegate (Object data)
            {
                // A null oldEntity marks the entry as an insert, with insert remarks in English
                // and Arabic; otherwise it is recorded as an update carrying both snapshots.
                var logModel = new LoggingModel
                {
                    OldEntity = oldEntity,
                    NewEntity = newEntity,
                    Remarks = oldEntity == null ? "Inserting Country" : "Updating Country",
                    RemarksAr = oldEntity == null ? "إضافة بيانات الدولة " : "تعديل بيانات الدولة",
                    AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update
                };
                LogAsync(request, userCode, SystemMenus.Country, new List<LoggingModel> { logModel }, connectionString, loggingConnectionString);
            });
            // As a background thread it does not keep the process alive. The action returns
            // without waiting, and an error inside the thread never reaches the client.
            t.IsBackground = true;
            t.Start();
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)CommonPrivileges.Delete))
            {
                return View(UnAuthorized);
            }

            CountryRepository countryRepo = new CountryRepository(ConnectionString, CurrentLanguage);
            CountryModel oldEntity = null;
            // The snapshot has to be taken before Delete, because the row can no longer be read
            // once it is removed.
            if (AppSettings.AuditingDataEnabled)
            {
                oldEntity = countryRepo.GetById(id);
            }
            try
            {
                countryRepo.Delete(id);
                bool isSuccess;
                string message;

                if (countryRepo.OperationResult > 0)
                {
                    isSuccess = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    isSuccess = false;
                    // An OperationResult of -1 is reported with the message about the country
                    // being related to cities; any other non-positive value gets the generic
                    // DeleteFailed.
                    switch (countryRepo.OperationResult)
                    {
                        case (-1):
                            message = CountryRes.MsgCountryRelatedToCities;
                            break;
                        default:
                            message = ValidationMessageRes.DeleteFailed;
                            break;
                    }
                }

                // Only successful deletes are audited, so a refused delete leaves no log entry.
                if (isSuccess && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity);
                }
                return Json(new { success = isSuccess, message = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Service, "Delete Country Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }
        /// <summary>
        /// Uses the same capture-then-thread pattern as LogDataSave, writing a single Delete entry
        /// that carries only the old snapshot.
        /// </summary>
        private void LogDataDelete(CountryModel oldEntity)
        {
            System.Web.HttpRequestBase request = this.HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;

            System.Threading.Thread t = new System.Threading.Thread(delegate (Object data)
            {
                string remarksARB = "حذف بيانات الدولة ";
                string remarksEN = "Removing Country";

                List<LoggingModel> logModelList = new List<LoggingModel> {
                    new LoggingModel
                    {
                        OldEntity = oldEntity,
                        Remarks = remarksEN,
                        RemarksAr = remarksARB,
                        AuditType = AuditTypes.Delete
                    }
                };
                LogAsync(request, userCode, SystemMenus.Country, logModelList, connectionString, loggingConnectionString);
            });
            t.IsBackground = true;
            t.Start();
        }
        /// <summary>
        /// The response is cached for 60 seconds, so a country added or deleted through this
        /// controller can take up to a minute to appear here.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetCountries()
        {
            CountryRepository countryRepo = new CountryRepository(ConnectionString, CurrentLanguage);
            var lstCountryModel = countryRepo.GetCountries();
            return Json(lstCountryModel, JsonRequestBehavior.AllowGet);
        }
    }
}
