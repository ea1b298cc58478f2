/*
 * Serves the employee finger-area point page and its grid data. Both actions first check the
 * ViewEmployeeDistance privilege. The read action then passes the search filters straight to the
 * workflow API service, and the returned list is paged, sorted and filtered in memory for the
 * Kendo grid.
 */
using BLL.Base;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.WorkFlow;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.Attendance.Controllers
{
    public class FingerAreaPointController : BaseController
    {
        private readonly IApiWorkFlowService _apiWorkFlowService;
        public FingerAreaPointController(IApiWorkFlowService apiWorkFlowService)
        {
            _apiWorkFlowService = apiWorkFlowService;
        }
        // GET: Attendance/FingerAreaPoint
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)global::Models.Base.SecurityPrivilegeIDs.ViewEmployeeDistance))
                return View(UnAuthorized);
            return View();
        }

        public async Task<ActionResult> EmployeeFingerArea_Read([DataSourceRequest]DataSourceRequest request, int? srchEmployeeId, string srchSection, DateTime? SrcFromDate, DateTime? SrcToDate, string srchDepartment, int? srchFingerAreaCode)
        {
            // The grid read repeats the privilege check because it can be requested on its own. On
            // failure it returns the UnAuthorized view, not JSON.
            if (!CheckAuthorization((int)global::Models.Base.SecurityPrivilegeIDs.ViewEmployeeDistance))
                return View(UnAuthorized);

            WebApiResponse<List<EmployeeFingerAreaPointModel>> response = await _apiWorkFlowService.GetEmployeeFingerAreaPoint(srchEmployeeId, srchSection, SrcFromDate, SrcToDate, srchDepartment, srchFingerAreaCode);
            var result = response.Response;

            // ToDataSourceResult applies the grid's paging, sorting and filtering to the whole
            // list fetched from the service.
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }




    }
}
