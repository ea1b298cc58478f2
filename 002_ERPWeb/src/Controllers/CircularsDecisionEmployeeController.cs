/*
 * Lets the signed-in employee list the circulars and decisions addressed to them and open one,
 * through the workflow API service. The list is always filtered by the current user's employee
 * code, and opening a circular marks it as read before its details load.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;

using ERPWeb.Helper;
using Microsoft.AspNet.SignalR.Messaging;

using Models.Base.Resources;
using Models.Common;
using ERPWeb.Areas.WorkFlow;

namespace ERPWeb.Controllers
{
    public class CircularsDecisionEmployeeController: BaseController
    {
        private readonly IApiWorkFlowService _apiWorkFlowService;
        public CircularsDecisionEmployeeController(IApiWorkFlowService apiWorkFlowService)
        {
            _apiWorkFlowService = apiWorkFlowService;
        }

         [Audit]
        
        
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)CommonPrivileges.SearchMyCircularsDecisions })]
        public ActionResult Index()
        {
            return View();
        }




        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)CommonPrivileges.SearchMyCircularsDecisions })]
        public async Task<ActionResult> CircularsDecisionEmployee_Read([DataSourceRequest] DataSourceRequest request, CircularsDecisionEmployee search)
        {
            // Users with no employee code get an empty grid, and the API is not called.
            if (CurrentUser.EmployeeCode == null)
                return Json(new List<CircularsDecisionModel>().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);

            // Overwrites any EmployeeCode sent by the client with the current user's code.
            search.EmployeeCode = CurrentUser.EmployeeCode.Value;
            var response = await _apiWorkFlowService.CircularsDecisionEmployee_Read(search);
            var result = response.Response ?? new List<CircularsDecisionModel>();
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

         
        public async Task<ActionResult> CircularsDecisionDetails(int id) 
        {
            // Marks the circular as read first, so the details loaded next already reflect that
            // state; the reply from the mark call is not checked.
            await _apiWorkFlowService.MarkIsRead(id);
            var response = await _apiWorkFlowService.GetCircularsDecision(id);
            var model = response.Response;
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);
        }

    }
    
}
