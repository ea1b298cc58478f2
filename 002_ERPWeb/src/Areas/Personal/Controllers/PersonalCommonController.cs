/*
 * Exposes the read-only lookup lists of the personal module as JSON for client dropdowns. Each
 * action awaits one IApiPersonalService list call and returns its Response payload unchanged, with
 * GET allowed. All the actions are output-cached for 60 seconds, so repeated requests within that
 * window reuse the first result. IsSucceded is not inspected, so a failed call returns whatever
 * Response holds.
 */
using ERPWeb.Areas.Personal.IServices;
using ERPWeb.Controllers;
using Models.Base;
using Models.Base.Resources;
using Models.Personal;
using BasisModel = Models.Common.BasisModel;
using Models.Personal.BasicData.Educational;
using SST.Integration.Dto;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.Personal.Controllers
{

    public class PersonalCommonController : BaseController
    {

        /// <summary>
        /// Service client injected through the constructor; every lookup action below reads through
        /// it.
        /// </summary>
        private readonly IApiPersonalService _apiPersonlaService;

        public PersonalCommonController(IApiPersonalService apiPersonlaService)
        {
            _apiPersonlaService = apiPersonlaService;
        }

        #region Lookup

        #region MainGrade
        /// <summary>
        /// Get Main Grade List
        /// </summary>
        /// <returns></returns>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetMainGrade()
        {
            // Cached for 60 seconds, so a main grade added elsewhere appears here only after the
            // cache expires.
            WebApiResponse<IList<LookupModel>> response = await _apiPersonlaService.GetMainGrade();
            var result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion


        #region EducationTypeList
        /// <summary>
        /// Get Education Type List
        /// </summary>
        /// <returns></returns>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetEducationTypeList()
        {
            // Returns the education types exactly as the service supplied them; no filtering or
            // sorting is done here.
            WebApiResponse<IList<EducationTypeModel>> response = await _apiPersonlaService.GetEducationTypeList();
            var result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion


        #region Basis

        /// <summary>
        /// Get Basis List
        /// </summary>
        /// <returns></returns>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetBasis()
        {
            // Uses the aliased common BasisModel as the list element type.
            WebApiResponse<IList<BasisModel>> response = await _apiPersonlaService.GetBasis();
            var result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region DayRate

        /// <summary>
        /// Get DayRate List
        /// </summary>
        /// <returns></returns>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetDayRate()
        {
            // Day rates are passed straight through; the 60-second cache applies to them as to the
            // other lookups.
            WebApiResponse<IList<DayRateModel>> response = await _apiPersonlaService.GetDayRateList();
            var result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region VacationCollectType

        /// <summary>
        /// Get VacationCollectType List
        /// </summary>
        /// <returns></returns>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetVacationCollectType()
        {
            // Vacation collect types come from their own service call and are not combined with
            // the other lookups.
            WebApiResponse<IList<VacationCollectTypeModel>> response = await _apiPersonlaService.GetVacationCollectTypeList();
            var result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        #endregion
        #region CentralVacationType

        /// <summary>
        /// Get Central VacationType List
        /// </summary>
        /// <returns></returns>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetCentralVacationType()
        {
            // Central vacation types are returned the same way, including null if the service
            // gives no payload.
            WebApiResponse<IList<CentralVacationTypeModel>> response = await _apiPersonlaService.GetCentralVacationTypeList();
            var result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        #endregion
        #endregion
    }
}
