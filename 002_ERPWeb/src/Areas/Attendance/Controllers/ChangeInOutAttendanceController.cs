/*
 * Serves a page and a Kendo grid for viewing and editing raw check-in/check-out attendance
 * records, reading and saving them through the injected workflow API service. Index seeds the view
 * with the in/out option values and the current date. The read action returns filtered records in
 * Kendo data source form, and the update action posts a batch of edited records and replies with a
 * JSON success flag and message.
 */
using BLL.Base;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Attendance;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.Attendance.Controllers
{
    public class ChangeInOutAttendanceController : BaseController
    {
        #region Index
        /// <summary>
        /// Workflow API client supplied by dependency injection; every data read and write in this
        /// controller goes through it.
        /// </summary>
        private readonly IApiWorkFlowService _apiWFService;
        public ChangeInOutAttendanceController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
        }
        [Audit, SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            ViewBag.InOutValues = CommonHelper.GetInOutValue();
            ViewBag.Date = DateTime.Now;
            return View();
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> ChangeInOutAttendance_Read([DataSourceRequest] DataSourceRequest request, string sectionCode, int? employeeCode, DateTime? srchFromDate, DateTime? srchToDate)
        {
            // A missing employee code is sent as 0, while null dates are passed on unchanged.
            var response = await _apiWFService.GetSearchChangeInOutAttendance(sectionCode, employeeCode ?? 0, srchFromDate, srchToDate);
            // A null payload becomes an empty list, so the grid gets an empty result.
            var result = response.Response ?? new List<TimeCheckInOutPureDataModel>();
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> UpdateTimeCheckInOutPureData(List<TimeCheckInOutPureDataModel> listModel)
        {
            try
            {
                var response = await _apiWFService.UpdateTimeCheckInOutPureData(listModel);
                return response.IsSucceded ? Json(new { success = true, content = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // An exception is logged and answered with the generic save-failed message rather
                // than propagating.
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Update Time Check In Out Pure Data Error", false);
                return Json(new { success = false, content = ValidationMessageRes.SaveFailed });
            }
        }

        #endregion Index
    }
}
