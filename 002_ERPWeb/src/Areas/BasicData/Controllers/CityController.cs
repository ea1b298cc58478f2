/*
 * Serves the city maintenance screens: an index page, a paged grid read, a get/post pair for
 * adding or editing one city, a delete, and two JSON lookups. Every page and write action first
 * checks a privilege with CheckAuthorization and returns the UnAuthorized view when that check
 * fails. Data access goes through a CityRepository built per call from ConnectionString and
 * CurrentLanguage. After Add, Edit or Delete the controller reads repository.OperationResult, and
 * any value above zero counts as success. When AppSettings.AuditingDataEnabled is on, the record
 * is read before and after the write, and the pair goes to a background thread that writes the
 * audit entry.
 */
using BLL.Base;
using BLL.Common;
using Kendo.Mvc.UI;
using ERPWeb.Controllers;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.BasicData.Controllers
{
    public class CityController : BaseController
    {
        /// <summary>
        ///  Index Page
        /// </summary>
        /// <returns></returns>
        [Audit()]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)CommonPrivileges.ViewCities))
            {
                return View(UnAuthorized);
            }
            return View();
        }



        /// <summary>
        /// Read Cities List Action [Infinit Scroll]
        /// </summary>
        /// <param name="request"></param>
        /// <param name="quickSearch"></param>
        /// <returns></returns>
        public ActionResult City_Read([DataSourceRequest] DataSourceRequest request, CommonQuickSearchModel quickSearch)
        {
            // The Kendo DataSourceRequest is converted into the repository's paging request, and
            // the paged result is converted back into a DataSourceResult the grid can read. The
            // quick-search model narrows the rows.
            CityRepository repository = new CityRepository(ConnectionString, CurrentLanguage);

            var data = repository.GetCitiesquickSearch(quickSearch, ConvertDataSourceRequestToPagingRequest(request));
            return Json(ConvertPagingResultToDataSourceResult(data), JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Save Action Get
        /// </summary>
        /// <param name="id">City Id</param>
        /// <returns>View</returns>
        public ActionResult Save(int? id)
        {
            //setting user priviliage according to the operation
            var privilegeCode = id.HasValue ? CommonPrivileges.EditCity : CommonPrivileges.AddCity;

            if (!CheckAuthorization((int)privilegeCode))
            {
                return View(UnAuthorized);
            }
            CityModel model;

            var repository = new CityRepository(ConnectionString, CurrentLanguage);

            // A present id loads the stored city for editing, and a missing id gives an empty
            // model, so one view serves both add and edit.
            if (id.HasValue)
            {
                model = repository.GetById(id.Value);
            }
            else
            {
                model = new CityModel();
            }

            // Ajax requests get only the partial form, and a normal navigation gets the full page
            // around it.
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
        /// Save City 
        /// </summary>
        /// <param name="model">City Model</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Save(CityModel model)
        {
            // The post checks SaveCity rather than AddCity or EditCity, so the right to submit is
            // granted apart from the right to open the form.
            if (!CheckAuthorization((int)CommonPrivileges.SaveCity))
            {
                return View(UnAuthorized);
            }
            // Invalid input returns JSON with the model errors instead of a view, in the same
            // shape as every other outcome of this action.
            if (!ModelState.IsValid)
            {
                return Json(BuildFailedJsonResult(GetModelError()));
            }


            var repository = new CityRepository(ConnectionString, CurrentLanguage);

            // A null CityCode marks an add. For example, a posted model with CityCode 12 is an
            // edit of city 12.
            var isAddOperation = !model.CityCode.HasValue;

            // Get old entity to log its data.
            CityModel oldEntity = null;
            // The snapshot is taken before the write so the audit can compare old and new values.
            // For an add it stays null, and LogDataSave reads that null as an insert.
            if (!isAddOperation && AppSettings.AuditingDataEnabled)
                oldEntity = repository.GetById(model.CityCode.Value);

            try
            {
                //"add" operation
                if (!model.CityCode.HasValue)
                {
                    // Add returns the new key, and storing it on the model lets the GetById after
                    // the save reload the inserted row.
                    model.CityCode = repository.Add(model);
                }
                //"edit" operation
                else
                {
                    repository.Edit(model);
                }

                // Success rests only on OperationResult being greater than zero. Zero or a
                // negative value gives SaveFailed while still returning a normal JSON result.
                var sucsess = repository.OperationResult > 0;
                var msg = sucsess ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed;
                // check if save operation succeeds then log the minimum changed fields.
                if (sucsess && AppSettings.AuditingDataEnabled)
                {
                    // Reloading from the store logs what was actually saved, not the posted model.
                    var newEntity = repository.GetById(model.CityCode.Value);
                    LogDataSave(newEntity, oldEntity);
                }
                return Json(BuildJsonResult(sucsess, msg));
            }
            catch (Exception ex)
            {
                // An exception from the write or from starting the audit is logged here, and
                // control falls through to the general error JSON below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save City Error");
            }

            return Json(BuildFailedJsonResult(ValidationMessageRes.GeneralError));
        }

        /// <summary>
        /// Reads the request, user code and both connection strings on the request thread, then
        /// hands these locals to the worker lambda. A null oldEntity selects the insert remarks and
        /// AuditTypes.Insert, and anything else selects update. Because it is a background thread,
        /// the action returns without waiting for the log to be written.
        /// </summary>
        private void LogDataSave(CityModel newEntity, CityModel oldEntity)
        {
            var request = HttpContext.Request;
            var userId = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            Thread thread = new Thread(t =>
            {
                var loggingData = new LoggingModel
                {
                    OldEntity = oldEntity,
                    NewEntity = newEntity,
                    Remarks = oldEntity == null ? "Inserting City" : "Updating City",
                    RemarksAr = oldEntity == null ? "إضافة بيانات مدينة " : "تعديل بيانات المدينة",
                    AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update
                };

                LogAsync(request, userId, SystemMenus.Cities, new List<LoggingModel> { loggingData }, connectionString, loggingConnectionString);
            }
            );

            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Delete City 
        /// </summary>
        /// <param name="id">City Id</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)CommonPrivileges.DeleteCity))
            {
                return View(UnAuthorized);
            }

            var repository = new CityRepository(ConnectionString, CurrentLanguage);

            // Get old entity to log its data.
            CityModel oldEntity = null;
            // The snapshot must be taken before Delete runs, because only the values from before
            // the delete can describe the removed row.
            if (AppSettings.AuditingDataEnabled)
                oldEntity = repository.GetById(id);
            try
            {
                repository.Delete(id);

                // This uses the same success rule as Save: OperationResult above zero.
                var success = repository.OperationResult > 0;

                var message = success ? ValidationMessageRes.DeleteSuccess : ValidationMessageRes.DeleteFailed;
                if (success && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity);
                }
                return Json(BuildJsonResult(success, message));
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete City Error");
            }

            return Json(BuildFailedJsonResult(ValidationMessageRes.GeneralError));
        }


        /// <summary>
        /// Builds a single delete entry that carries only the old entity, with no new entity. It
        /// captures the request data first and logs on a background thread, as LogDataSave does.
        /// </summary>
        private void LogDataDelete(CityModel oldEntity)
        {
            var request = HttpContext.Request;
            var userId = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            Thread thread = new Thread(t =>
            {
                string remarks = "Removing City";
                string remarksAr = "حذف بيانات المدينة ";
                var loggingData = new List<LoggingModel>{ new LoggingModel { OldEntity = oldEntity, Remarks = remarks,RemarksAr=remarksAr,
                         AuditType = AuditTypes.Delete} };

                LogAsync(request, userId, SystemMenus.Cities, loggingData, connectionString, loggingConnectionString);
            }
         );

            thread.IsBackground = true;
            thread.Start();
        }


        /// <summary>
        /// Get Cities
        /// </summary>
        /// <returns>JsonResult of cities</returns>
        [OutputCache(Duration = 60)]
        public JsonResult GetCities()
        {
            var repository = new CityRepository(ConnectionString, CurrentLanguage);

            var cities = repository.GetCities();
            return Json(cities, JsonRequestBehavior.AllowGet);

        }


        /// <summary>
        /// Load CitiesList By Country Action
        /// </summary>
        /// <param name="countryId"></param>
        /// <returns></returns>
        public JsonResult GetCitiesByCountry(int? countryId)
        {
            // countryId may be null. It is passed on unchanged, and the repository decides what a
            // null country returns.
            var repository = new CityRepository(ConnectionString, CurrentLanguage);

            var cities = repository.GetCitiesByCountry(countryId);
            return Json(cities, JsonRequestBehavior.AllowGet);

        }
    }
}
