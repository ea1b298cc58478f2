/*
 * Lets users view and edit the interview stages of a foreign candidate for a recruitment job, with
 * all data loaded and saved through the injected recruitment API service. Index prepares the
 * screen by filling a user list for the current user's location and passing the optional job and
 * candidate codes to the view. ForeignerJobStage_Read feeds the Kendo grid from a search call.
 * Save posts the edited stage list back to the API. Index returns a partial view when both codes
 * are given and a full page otherwise.
 */
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using Models.Base;
using Models.Common;
using BLL.Base;
using Models.Recruitment;
using ERPWeb.Areas.Recruitment.IServices;

namespace ERPWeb.Areas.Recruitment.Controllers
{
    public class ForeignerJobStageController : BaseController
    {
        #region Constructor

        /// <summary>
        /// Recruitment API client supplied by the constructor; every data action in this controller
        /// goes through it.
        /// </summary>
        private readonly IApiRecruitmentService _recruitmentService; 

        public ForeignerJobStageController(IApiRecruitmentService recruitmentService)
        {
            _recruitmentService = recruitmentService;
        }

        #endregion

        #region Index

        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index(int? foreignerUserCode, int? recruitJobCode)
        {
            // Fill Users Dropdown
            BLL.Common.SecurityUserRepository oSecurityUserRepository =
                new BLL.Common.SecurityUserRepository(ConnectionString, CurrentLanguage);
            // The user list is limited to the logged-in user's location code.
            ViewBag.Users = oSecurityUserRepository.GetUsersForRecruitMent(CurrentUser.LocationCode);

            // Pass codes if provided
            ViewBag.ForeignerUserCode = foreignerUserCode.GetValueOrDefault().ToString();
            ViewBag.RecruitJobCode = recruitJobCode.GetValueOrDefault().ToString();


            // Only when both codes are supplied is the screen rendered without the layout, as a
            // partial view.
            if (foreignerUserCode.HasValue && recruitJobCode.HasValue)
            {
                return PartialView();
            }
            return View();
        }

        #endregion

        #region Data Source

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> ForeignerJobStage_Read(
            [DataSourceRequest] DataSourceRequest request,
            int? srchRecruitJobCodes, 
            int? srchForeignerUserCodes)
        {
            // Missing filters are sent as 0.
            var response = await _recruitmentService.GetForeignerJobStagesSearch(srchRecruitJobCodes.GetValueOrDefault(), srchForeignerUserCodes.GetValueOrDefault());

            // On API failure the grid receives an error response instead of data.
            if (!response.IsSucceded)
                return ResponseFailedMessage<global::Models.Base.Resources.CommonRes>(response.Message, response.StatusCode);

            // ToDataSourceResult applies the grid's paging, sorting and filtering in memory to the
            // whole list returned by the API.
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region Save

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstInterviewStages", JsonDataType = typeof(List<ForeignerJobStagesModel>))]
        public async Task<ActionResult> Save(List<ForeignerJobStagesModel> lstInterviewStages)
        {
            try
            {
                var response = await _recruitmentService.UpdateForeignerJobStages(lstInterviewStages);
                return GetJsonResultFromResponse(response, false);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.General, "Save Foreigner Job Stages Error");
            }
            // Reached only when the API call throws; the exception is logged first.
            return Json(new { success = false, message = global::Models.Base.Resources.ValidationMessageRes.GeneralError });
        }
        #endregion
    }
}
