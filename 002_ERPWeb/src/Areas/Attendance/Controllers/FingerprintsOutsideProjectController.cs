/*
 * Shows fingerprints recorded outside projects and lets a single finger area log be corrected. The
 * grid read fetches the full list from the workflow API service for an employee and a start date,
 * and Kendo pages it in memory. Save has a GET that loads the log into a partial form and a POST
 * that sends the edited log back.
 */
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.WorkFlow;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.Attendance.Controllers
{
    using Models = global::Models;
    public class FingerprintsOutsideProjectController : BaseController
    {
        private readonly IApiWorkFlowService _apiWorkFlowService;
        public FingerprintsOutsideProjectController(IApiWorkFlowService apiWorkFlowService)
        {
            _apiWorkFlowService = apiWorkFlowService;
        }
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)global::Models.Base.SecurityPrivilegeIDs.FingerprintsOutsideProjects))
                return View(UnAuthorized);

            return View();
        }

        public async Task<ActionResult> FingerprintsOutsideProject_Read([DataSourceRequest] DataSourceRequest request, int? srchEmployeeId, DateTime? SrcFromDate)
        {

            WebApiResponse<List<EmployeeFingerAreaPointModel>> response = await _apiWorkFlowService.GetFingerprintsOutsideProject(srchEmployeeId, SrcFromDate);
            // The list is copied and then paged, sorted and filtered in memory for the grid.
            var employeesList = response.Response.ToList();
            return Json(employeesList.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        public async Task<ActionResult> Save(int id , int fingerAreaCode , string positionCode)
        {
            var fingerAreaLogsModel = new FingerAreaLogsModel();
            WebApiResponse<FingerAreaLogsModel> fingerAreaLog = await _apiWorkFlowService.GetFingerAreaLogById(id);
            fingerAreaLogsModel=fingerAreaLog.Response;
            // The finger area code and position code from the request reach the partial view
            // through ViewBag, not through the loaded log model.
            ViewBag.fingerAreaCode = fingerAreaCode;
            ViewBag.positionCode = positionCode;
            return PartialView(fingerAreaLogsModel);
        }

        [HttpPost]
        public async Task<ActionResult> Save(FingerAreaLogsModel fingerAreaLogs)
        {
            bool success = false;
            string message = string.Empty;
            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() });

            try
            {
                // The service answers with the updated log, but only its success flag and message
                // are read here.
                WebApiResponse<FingerAreaLogsModel> response = await _apiWorkFlowService.UpdateFingerAreaLogInProjects(fingerAreaLogs);
                success=response.IsSucceded;
                message=response.Message;
            }
            catch (Exception)
            {
                success = false;
            }

            // A service failure and an exception both give the general error; the service's own
            // message is not returned.
            if(success == false)
            {
                return Json(new { success, message = Models.Base.Resources.ValidationMessageRes.GeneralError });
            }
            return Json(new { success, message = Models.Base.Resources.ValidationMessageRes.SaveSuccess });
        }
    }
}
