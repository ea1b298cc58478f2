/*
 * Serves the WorkFlow vacation type screen with an index page, a Kendo grid read, bulk and single
 * saves, and lookups of one type as JSON or as a partial view. Each action builds its own
 * VacationTypeRepository from ConnectionString and CurrentLanguage, so no repository instance is
 * shared between requests. Saves call the repository and then read its OperationResult to pick the
 * message. Index and GetVacationType fill the same three ViewBag lookup lists before rendering.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using ERPWeb.Helper;
using System.Data.SqlClient;
using ERPWeb.Controllers;
using BLL.Common;
using Models.WorkFlow;
using Models.Base.Resources;
using Models.Base;
using BLL.Base;
using BLL.WorkFlow;
using Models.Personal;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class VacationTypeController : BaseController
    {
        [Audit]
        public ActionResult Index()
        {
            // Permission code 3545 gates the page; without it the UnAuthorized view is returned
            // and nothing else runs.
            if (!CommonHelper.CheckAuthorization(3545))
                return View(UnAuthorized);

            // Lookup lists for the view's choices, read from CommonHelper on each request.
            ViewBag.Gender = CommonHelper.GetGender();
            ViewBag.RepeatVacationType = CommonHelper.GetRepeatVacationType();
            ViewBag.CalcVacationYearlyFrom = CommonHelper.GetCalcVacationYearlyFrom();
            return View();
        }

        public ActionResult VacationType_Read([DataSourceRequest] DataSourceRequest request)
        {
            VacationTypeRepository _VacationTypeRepository = new VacationTypeRepository(ConnectionString, CurrentLanguage);
            var query = _VacationTypeRepository.GetAll();
            // ToDataSourceResult applies the grid request's paging, sorting and filtering to the
            // query; AllowGet is required because MVC refuses JSON on GET otherwise.
            return Json(query.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// JsonFilter binds the posted JSON field VacationTypeList into the list parameter, so the
        /// whole grid batch arrives in one call.
        /// </summary>
        [HttpPost()]
        [JsonFilter(Param = "VacationTypeList", JsonDataType = typeof(List<VacationTypeModel>))]
        public ActionResult Edit(List<VacationTypeModel> VacationTypeList)
        {
            if (!CommonHelper.CheckAuthorization(3545))
                return View(UnAuthorized);

            VacationTypeRepository _VacationTypeRepository = new VacationTypeRepository(ConnectionString, CurrentLanguage);
            bool Success;
            string Message;
            try
            {
                _VacationTypeRepository.Edit(VacationTypeList);
                // Edit returns nothing, so the outcome is read from OperationResult afterwards;
                // zero or a negative value reports SaveFailed rather than an error.
                if (_VacationTypeRepository.OperationResult > 0)
                {
                    Success = true;
                    Message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    Success = false;
                    Message = ValidationMessageRes.SaveFailed;
                }

            }
            catch (Exception ex)
            {
                // Any exception becomes a GeneralError reply with Success false, and the full
                // exception text goes to the error log instead of the client.
                Success = false;
                Message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Vacation Type Error");
            }

            // The reply is always the pair Success and Message, whether the save worked, failed or
            // threw.
            return Json(new { Success, Message });
        }

        [HttpPost()]
        public ActionResult EditSingle(VacationTypeSettingModel vacationType)
        {
            if (!CommonHelper.CheckAuthorization(3545))
                return View(UnAuthorized);

            VacationTypeRepository _VacationTypeRepository = new VacationTypeRepository(ConnectionString, CurrentLanguage);
            bool Success;
            string Message;
            try
            {
                // Saves one settings model, with the same OperationResult rule as the bulk Edit
                // above.
                _VacationTypeRepository.EditSingle(vacationType);
                if (_VacationTypeRepository.OperationResult > 0)
                {
                    Success = true;
                    Message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    Success = false;
                    Message = ValidationMessageRes.SaveFailed;
                }

            }
            catch (Exception ex)
            {
                Success = false;
                Message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Vacation Type Error");
            }

            return Json(new { Success, Message });
        }


        public JsonResult GetVacationTypeInfo(int vacationTypeId)
        {
            VacationTypeRepository _VacationTypeRepository = new VacationTypeRepository(ConnectionString, CurrentLanguage);
            var result = _VacationTypeRepository.GetById(vacationTypeId);

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Fills the same ViewBag lists as Index so the _VacationType partial gets the same lookup
        /// data when one type is loaded for editing.
        /// </summary>
        public ActionResult GetVacationType(int vacationTypeId)
        {
            ViewBag.Gender = CommonHelper.GetGender();
            ViewBag.RepeatVacationType = CommonHelper.GetRepeatVacationType();
            ViewBag.CalcVacationYearlyFrom = CommonHelper.GetCalcVacationYearlyFrom();
            VacationTypeRepository _VacationTypeRepository = new VacationTypeRepository(ConnectionString, CurrentLanguage);
            var query = _VacationTypeRepository.GetById(vacationTypeId);
            return PartialView("_VacationType", query);
        }

        /// <summary>
        /// Replies are cached for 60 seconds, so names saved through Edit or EditSingle may not
        /// appear here until the cache expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetAllVacationTypesName()
        {

            VacationTypeRepository _VacationTypesRepository = new VacationTypeRepository(ConnectionString, CurrentLanguage);

            var result = _VacationTypesRepository.GetAllVacationTypesName();

            return Json(result, JsonRequestBehavior.AllowGet);
        }

    }
}
