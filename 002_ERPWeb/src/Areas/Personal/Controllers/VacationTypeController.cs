/*
 * Serves the vacation type maintenance screens over MVC and forwards every data operation to the
 * injected IApiPersonalService. VacationType_Read feeds a Kendo grid through the base paging
 * conversions. The GET Save first loads three lookup lists into ViewBag for the form, then renders
 * a full view with either a new model carrying the next serial or an existing model loaded by its
 * byte id. The POST Save adds or edits depending on VacationCode, Delete removes by id, and
 * GetVacationTypes returns the full list as cached JSON.
 */
using Models.Base.Resources;
using Models.BasicData.Resources;
using Models.Personal;
using SST.Integration.Dto;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using BLL.Base;
using Models.Base;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using System;
using SSTArchitectureBase.Paging;
using Kendo.Mvc.UI;
using ERPWeb.Areas.Personal.IServices;

namespace ERPWeb.Areas.Personal.Controllers
{
    public class VacationTypeController : BaseController
    {

        /// <summary>
        /// Service client injected once per controller instance; the read, save, delete and list
        /// actions all go through it.
        /// </summary>
        private readonly IApiPersonalService _apiPersonlaService;

        public VacationTypeController(IApiPersonalService apiPersonlaService)
        {
            _apiPersonlaService = apiPersonlaService;
        }

        #region Action

        #region Index
        /// <summary>
        /// Index Action
        /// </summary>
        /// <returns></returns>
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // Renders the page directly; the action itself calls no privilege check.
            return View();
        }
        #endregion


        #region VacationType_Read

        /// <summary>
        /// Get Data from VacationType to display 
        /// </summary>
        /// <param name="request"></param>
        /// <param name="searchModel"></param>
        /// <returns></returns>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> VacationType_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel searchModel)
        {
            // The grid request is converted onto the search model before the call, so the service
            // receives paging and search terms together.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiPersonlaService.VacationType_Read(searchModel);
            var listOfRecords = response.Response;
            // If the service returns no payload, an empty PagingResult takes its place, so the
            // grid gets an empty page rather than null.
            listOfRecords ??= new PagingResult<VacationTypeModel>();
            return Json(ConvertPagingResultToDataSourceResult(listOfRecords), JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Edit
        /// <summary>
        /// Get VacationType Model By Id to Edit
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(byte? id)
        {
            //get Gender Model 
            WebApiResponse<IList<LookupModel>> GetGender = await _apiPersonlaService.GetGender();

            //get Repeat Vacation Type Model 
            WebApiResponse<IList<LookupModel>> GetRepeatVacationType = await _apiPersonlaService.GetRepeatVacationType();

            //get Calc Vacation Yearly From  Model 
            WebApiResponse<IList<LookupModel>> GetCalcVacationYearlyFrom = await _apiPersonlaService.GetCalcVacationYearlyFrom();

            // The gender, repeat type and yearly calculation lookups are placed in ViewBag before
            // the branch, so both the new and the edit form can bind their dropdowns. Their
            // Response values are used without checking IsSucceded.
            ViewBag.Gender = GetGender.Response;
            ViewBag.RepeatVacationType = GetRepeatVacationType.Response;
            ViewBag.CalcVacationYearlyFrom = GetCalcVacationYearlyFrom.Response;

            // A missing id means a new vacation type, which is given the next serial from the
            // service before it is shown.
            if (id == null)
            {
                WebApiResponse<string> Serial = await _apiPersonlaService.GetNextSerialVacationType();
                VacationTypeModel VacationTypeModel = new VacationTypeModel();
                VacationTypeModel.Serial = Serial.Response.ToString();
                // Unlike the partial views used elsewhere, this action returns a full View.
                return View(VacationTypeModel);
            }

            // An existing record is loaded by its byte id, so only codes 0 to 255 can be
            // addressed; a failed load returns the service message and status.
            WebApiResponse<VacationTypeModel> response = await _apiPersonlaService.GetVacationType(id);
            if (!response.IsSucceded)
                return ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);

            return View(response.Response);
        }

        #endregion

        #region Save
        /// <summary>
        /// Add or Edit VacationType Model 
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(VacationTypeModel model)
        {
            try
            {
                // Posting goes straight to model validation; an invalid model returns its errors
                // as JSON before any service call.
                if (!ModelState.IsValid)
                    return Json(new { Success = false, message = GetModelError() });
                DateTime todayUTC = DateTime.UtcNow;
                DateTime clientDateTime = GetClientDateTime(todayUTC);
                WebApiResponse<VacationTypeModel> response = new WebApiResponse<VacationTypeModel>();

                // A non-null VacationCode selects edit: a code of 4 calls EditVacationType(model,
                // 4), and a null code calls AddVacationType.
                if (model.VacationCode!=null)
                {
                    response = await _apiPersonlaService.EditVacationType(model,model.VacationCode);
                }
                else
                {
                    response = await _apiPersonlaService.AddVacationType(model);
                }
                // A priorityExist failure is translated through CommonRes; any other failure is
                // passed on with its status code.
                if (!response.IsSucceded && response.Message == "priorityExist")
                {
                    return Json(new
                    {
                        Success = false,
                        message = ResourceMessage<CommonRes>(response.Message)
                    }, JsonRequestBehavior.AllowGet);
                }
                return response.IsSucceded ? Json(new { Success = true, message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and fall through to the general error JSON below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Vacation Type  Error", false);
            }

            return Json(new { Success = false, message = ValidationMessageRes.GeneralError });
        }

        #endregion

        #region Delete
        /// <summary>
        /// Delete VacationType Model 
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(byte id)
        {
            try
            {
                WebApiResponse<bool> response = await _apiPersonlaService.RemoveVacationType(id);
                // Delete failures are resolved against OrganizationCategoryRes, and success
                // returns the DeleteSuccess message.
                return response.IsSucceded ? Json(new { Success = true, message = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Vacation Type   Error", false);
            }

            return Json(new { Success = false, message = ValidationMessageRes.GeneralError });
        }
        #endregion
        #region GetVacationType
        /// <summary>
        /// Get Vacation Types List
        /// </summary>
        /// <returns></returns>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetVacationTypes()
        {
            // Cached for 60 seconds, so changes from Save or Delete may not appear in this list
            // until the cache expires.
            WebApiResponse<IList<VacationTypeModel>> response = await _apiPersonlaService.GetVacationTypeList();
            var result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #endregion

    }
}
