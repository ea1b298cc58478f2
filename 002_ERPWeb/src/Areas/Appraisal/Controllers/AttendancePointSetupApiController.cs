/*
 * Maintains attendance point setups through a remote appraisal API client rather than local
 * repositories. Dropdown lookups and default penalty rows still come from the local lookup
 * repository. Grid reads, adds, edits and removes all await the API and turn its response into the
 * grid data or JSON tuple that the views expect. The GET Save always supplies a model: when there
 * is no id or the API fetch fails, it falls back to a fresh setup with one zero-point row per
 * penalty type.
 */
using BLL.Base;
using ERPWeb.Areas.Appraisal.IServices;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using ERPWeb.Models;
using Kendo.Mvc.UI;
using Models.Appraisal;
using Models.Appraisal.Resources;
using Models.Base;
using Models.Base.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    using Models = global::Models;
    public class AttendancePointSetupApiController : BaseController
    {
        /// <summary>
        /// All setup data is read and written through this API client; this controller never writes
        /// to the database itself.
        /// </summary>
        private readonly IApiAppraisalService _apiAppraisalService;

        public AttendancePointSetupApiController(IApiAppraisalService apiAppraisalService)
        {
            _apiAppraisalService = apiAppraisalService;
        }

        [Audit]
        public ActionResult Index()
        {
            if (!CommonHelper.CheckAuthorization((int)AppraisalPrivileges.ViewAttendancePointSetup)) return View(UnAuthorized);

            return View();
        }

        public async Task<ActionResult> AttendancePointSetup_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // Grid paging travels to the API inside the search model, and the paged response is
            // turned back into grid JSON.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiAppraisalService.GetAttendancePointSetupSearch(search);
            return GetJsonResultFromResponsePagingResult(response);

        }

        public async Task<ActionResult> Save(int? id)
        {
            var privilegeCode = (id.HasValue) ? AppraisalPrivileges.EditAttendancePointSetup : AppraisalPrivileges.AddAttendancePointSetup;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode)) return View(UnAuthorized);

            BLL.WorkFlow.LookupRepository typesRepository = new BLL.WorkFlow.LookupRepository(this.ConnectionString, this.CurrentLanguage);
            AttendancePointSetupModel model = new AttendancePointSetupModel();
            if (id.HasValue)
            {
                var response = await _apiAppraisalService.GetAttendancePointSetup(id.Value);
                // A failed fetch raises no error; the form opens as a blank setup with default
                // penalty rows instead.
                model = response.IsSucceded ? response.Response : new AttendancePointSetupModel { AttendancePointPenalties = GetPointPenalties() };
            }
            else
                model = new AttendancePointSetupModel
                {
                    AttendancePointPenalties = GetPointPenalties()
                };
            // The dropdown lookups are loaded whatever happened above, including when the fetch
            // failed.
            ViewBag.VacationTypes = typesRepository.GetVacationTypesEffectInAppraisal();
            ViewBag.TimePermissionsTypes = typesRepository.GetTimePermissionsTypeEffectInAppraisal();
            ViewBag.PenaltyTypes = typesRepository.GetPenalitiesList();
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);
        }

        [HttpPost]
        public async Task<ActionResult> Save(AttendancePointSetupModel model)
        {
            // Saving checks a single save privilege, whether the setup is being added or edited.
            if (!CommonHelper.CheckAuthorization((int)AppraisalPrivileges.SaveAttendancePointSetup)) return View(UnAuthorized);

            if (!ModelState.IsValid)
            {
                return Json(new Tuple<bool, string>(false, GetModelError()));
            }
            try
            {
                // A setup code means an edit, which is sent along with that code; without a code
                // the model is added.
                if (model.AttendancePointSetupCode.HasValue)
                {
                    var result = await _apiAppraisalService.EditAttendancePointSetup(model, model.AttendancePointSetupCode);
                    return GetJsonResultFromResponse(result);
                }
                else
                {
                    var result = await _apiAppraisalService.AddAttendancePointSetup(model);
                    return GetJsonResultFromResponse(result);
                }
            }
            catch (Exception ex)
            {
                // After logging, the exception falls through to the general error JSON below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Attendance Point Setup Error");
            }

            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
        }


        [HttpPost]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CommonHelper.CheckAuthorization((int)AppraisalPrivileges.DeleteAttendancePointSetup)) return View(UnAuthorized);
            try
            {
                var response = await _apiAppraisalService.RemoveAttendancePointSetup(id);
                return GetJsonResultFromResponse(response,true);

            }
            catch (Exception ex)
            {
                // As in Save, a logged exception ends in the general error tuple rather than in
                // the API's own response.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Attendance Point Setup Error");
            }
            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
        }

        /// <summary>
        /// Builds one row per penalty type with zero points and zero exemption, so a new setup
        /// lists every penalty ready to fill in. For example, three penalty types give three rows,
        /// each with Points 0 and Exemption 0, keyed by the penalty code cast to int.
        /// </summary>
        public List<AttendancePointPenaltyModel> GetPointPenalties()
        {
            BLL.WorkFlow.LookupRepository typesRepository = new BLL.WorkFlow.LookupRepository(this.ConnectionString, this.CurrentLanguage);
            var penalties = typesRepository.GetPenalitiesList();
            var result = penalties.Select(x => new Models.Appraisal.AttendancePointPenaltyModel
            {
                PenaltyCode = (int)x.PenaltyCode,
                Points = 0,
                Exemption = 0
            }).ToList();
            return result;
        }


    }
}
