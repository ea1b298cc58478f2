/*
 * Serves the holiday mapping screens through the injected attendance API service: grid reads, a
 * create or edit form, save and delete. Grid reads apply the search model only when the request
 * flags a search. Saving a record that has a code sends one edit. A new record spans a date range
 * and is expanded into one entry per day, then posted as a single list. Failed service responses
 * go through ResponseFailedMessage. Exceptions in save and delete are logged and answered with a
 * generic error JSON.
 */
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using Models.Attendance;
using Models.Attendance.Resources;
using ERPWeb.Areas.Attendance.IServices;
using ERPWeb.Controllers;
using BLL.Base;
using ERPWeb.Helper;
using System.Collections.Generic;
using Kendo.Mvc.Extensions;
using Models.Base;
using Models.Base.Resources;
using BLL.Common;

namespace ERPWeb.Areas.Attendance.Controllers
{
    public class HolidaysMapController : BaseController
    {
        private readonly IApiAttendanceService _apiAttendanceService;

        public HolidaysMapController(IApiAttendanceService apiAttendanceService)
        {
            _apiAttendanceService = apiAttendanceService;
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // Nationality and religion lookups are loaded in the current language for the form's
            // selection lists.
            var lookupService = new LookupRepository(ConnectionString, CurrentLanguage);
            ViewBag.Nationalities = lookupService.GetNationality();
            ViewBag.Religion = lookupService.GetReligion();
            
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> HolidaysMap_Read(
            [DataSourceRequest] DataSourceRequest request,
            SearchAttendance searchModel, 
            bool? isSearch)
        {
            // A null or false flag returns the unfiltered list, so searchModel only matters when
            // the flag is true.
            if (isSearch.GetValueOrDefault())
            {
                var searchResponse = await _apiAttendanceService.GetHolidaysMap(searchModel);
                // ToDataSourceResult applies the Kendo request's paging, sorting and filtering to
                // the collection the service returned.
                return !searchResponse.IsSucceded
                    ? ResponseFailedMessage<HolidaysMapRes>(searchResponse.Message, searchResponse.StatusCode)
                    : Json(searchResponse.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            var response = await _apiAttendanceService.GetHolidaysMap();
            return !response.IsSucceded
                ? ResponseFailedMessage<HolidaysMapRes>(response.Message, response.StatusCode)
                : Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet); 
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            HolidaysMapModel model;
            // With an id, the existing record is loaded, and a failed lookup returns the failure
            // message before any view is rendered.
            if (id.HasValue)
            {
                var response = await _apiAttendanceService.GetHolidaysMap(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<HolidaysMapRes>(response.Message, response.StatusCode);

                model = response.Response;
            }
            else
            {
                // A new record defaults both ends of the range to the client's current date.
                model = new HolidaysMapModel();
                model.FromDate = GetClientDateTime(DateTime.UtcNow);
                model.FromDateHijri = DateUtilities.ConvertDateToHijri(model.FromDate);
                model.ToDate = GetClientDateTime(DateTime.UtcNow);
                // ToDate equals FromDate at this point, so converting FromDate gives the Hijri
                // value for both ends.
                model.ToDateHijri = DateUtilities.ConvertDateToHijri(model.FromDate);
            }

            // AJAX requests get a partial view, for example for a popup, and other requests get
            // the full page.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(HolidaysMapModel model)
        {
            // Edits validate the single holiday date, so the range fields are dropped from
            // validation. Creates use the range, so the single-date fields, which are filled from
            // FromDate below, are dropped instead.
            if (model.HolidaysMapCode.HasValue)
            {
                ModelState.Remove("FromDate");
                ModelState.Remove("FromDateHijri");
                ModelState.Remove("ToDate");
                ModelState.Remove("ToDateHijri");
            }
            else
            {
                ModelState.Remove("HolidayDate");
                ModelState.Remove("HolidayDateHijri");
            }


            // Validation errors come back as a JSON body with status false, not as an HTTP error
            // status.
            if (!ModelState.IsValid)
                return Json(new
                {
                    status = false,
                    message = GetModelError()
                });

            try
            {
                if (model.HolidaysMapCode.HasValue)
                {
                    //edit
                    var response = await _apiAttendanceService.EditHolidaysMap(model, model.HolidaysMapCode);
                    return response.IsSucceded
                        ? Json(new
                        {
                            status = true,
                            message = ValidationMessageRes.SaveSuccess
                        })
                        : ResponseFailedMessage<HolidaysMapRes>(response.Message, response.StatusCode);
                }

                List<HolidaysMapModel> holidaysMapList = new List<HolidaysMapModel>();
                // The count is inclusive and uses whole days only. From the 1st 00:00 to the 3rd
                // 00:00 gives 2 + 1 = 3 entries. From the 1st 10:00 to the 3rd 09:00 gives 1 + 1 =
                // 2 entries. If ToDate precedes FromDate, the count is zero or less, the loop
                // below does not run and only the first day is sent.
                int daysCount = (model.ToDate - model.FromDate).Days + 1;
                // The posted model itself becomes the first day's entry, so it keeps every posted
                // field.
                model.HolidayDate = model.FromDate;
                model.HolidayDateHijri = model.FromDateHijri;
                if (daysCount == 1)
                {
                    holidaysMapList.Add(model);
                }
                else
                {
                    holidaysMapList.Add(model);
                    for (int i = 1; i < daysCount; i++)
                    {
                        // Later days copy only the names, year, nationality and religion, and each
                        // gets its own Hijri date computed from its Gregorian date.
                        holidaysMapList.Add(new HolidaysMapModel()
                        {
                            Arabic_Name = model.Arabic_Name,
                            Name = model.Name,
                            Year = model.Year,
                            HolidayDate = model.FromDate.AddDays(i),
                            HolidayDateHijri = DateUtilities.ConvertDateToHijri(model.FromDate.AddDays(i)),
                            NationalityCode = model.NationalityCode,
                            ReligionCode = model.ReligionCode
                        });
                    }
                }

                {
                    // All days are sent in one add call, so the whole range succeeds or fails as
                    // one response.
                    var response = await _apiAttendanceService.AddHolidaysMap(holidaysMapList);
                    return response.IsSucceded
                        ? Json(new
                        {
                            status = true,
                            message = ValidationMessageRes.SaveSuccess
                        })
                        : ResponseFailedMessage<HolidaysMapRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                // After logging, control falls through to the generic error response below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save HolidaysMap Error");
            }

            return Json(new
            {
                status = false,
                message = ValidationMessageRes.GeneralError
            });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // The service result decides between the delete-success message and the failure
                // response.
                var response = await _apiAttendanceService.RemoveHolidaysMap(id);
                return response.IsSucceded
                    ? Json(new
                    {
                        status = true,
                        message = ValidationMessageRes.DeleteSuccess
                    })
                    : ResponseFailedMessage<HolidaysMapRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete HolidaysMap Error");
            }

            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }
    }
}
