/*
 * Lists employee fingerprints recorded outside their finger areas and lets a batch of them be
 * edited through the workflow API service. It also builds map links that show a finger area's
 * boundary points together with a given point. Index and the map helpers read finger areas
 * directly through FingerAreaRepository, using the controller's connection string and language.
 * The grid read and the batch edit go through the API service instead.
 */
using BLL.Base;
using BLL.WorkFlow;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Attendance;
using Models.WorkFlow;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;

namespace ERPWeb.Areas.Attendance.Controllers
{
    using Models = global::Models;
    public class FingerPrintsOutsideAreaController : BaseController
    {
        private readonly IApiWorkFlowService _apiWorkFlowService;
        public FingerPrintsOutsideAreaController(IApiWorkFlowService apiWorkFlowService)
        {
            _apiWorkFlowService = apiWorkFlowService;
        }
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)global::Models.Base.SecurityPrivilegeIDs.EditEmployeesOutsideProject))
                return View(UnAuthorized);

            // All finger areas are put in ViewBag so the view can offer area codes from them.
            var fingerAreaRepository = new FingerAreaRepository(ConnectionString, CurrentLanguage);
            ViewBag.FingerAreaCodes = fingerAreaRepository.GetAll();
            return View();
        }

        public async Task<ActionResult> FingerPrintsOutsideArea_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // Paging is prepared as in the other grid reads: it comes from the grid request, the
            // search dates are copied to the request-date fields, and a null employee id becomes
            // 0.
            searchModel.PagingRequest = this.ConvertDataSourceRequestToPagingRequest(request);
            searchModel.FromRequestDate = searchModel.SrchFromDate;
            searchModel.ToRequestDate = searchModel.SrchToDate;
            searchModel.SrchEmployeeId = searchModel.SrchEmployeeId.GetValueOrDefault();
            request.Page = searchModel.PagingRequest.Page;
            request.PageSize = searchModel.PagingRequest.PageSize;
            WebApiResponse<PagingResult<EmployeeFingerAreaPointModel>> Response = await _apiWorkFlowService.GetEmployeeFingerPrintOutSideArea(searchModel);
            var result = Response.Response;
            if (result == null)
            {
                result = new PagingResult<EmployeeFingerAreaPointModel>();
            }
            // Every returned row leaves with FingerAreaCode set to 0, whatever the service sent. A
            // null Items list is left as it is.
            if (result.Items != null)
            {
                result.Items.ForEach(x => x.FingerAreaCode = 0);
            }
            return Json(this.ConvertPagingResultToDataSourceResult<EmployeeFingerAreaPointModel>(result), JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public async Task<ActionResult> AddFingerAreaEmployee(List<EmployeeFingerAreaPointModel> model)
        {
            bool success = false;
            string message = string.Empty;
            // Invalid input returns the model errors before the list is sent.
            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() });

            try
            {
                var response = await _apiWorkFlowService.EditEmployeeFingerPrintOutSideAreaList(model);
                success = response.IsSucceded;
                message = response.Message;
            }
            catch (Exception)
            {
                success = false;
            }

            // Any failure, whether reported by the service or thrown, yields the general error
            // message. The service's message is kept in a variable but not sent back.
            if (success == false)
            {
                return Json(new { success, message = Models.Base.Resources.ValidationMessageRes.GeneralError });
            }
            return Json(new { success, message = Models.Base.Resources.ValidationMessageRes.SaveSuccess });
        }

        public ActionResult GetFingerAreaCoordinates(int id, double longitude, double latitude)
        {
            // Returns an HTML anchor, with the localized link label and a map-marker icon, that
            // opens the map URL in a new tab.
            var url = GetFingerAreaPointUrl(id, longitude, latitude);
            var linkContent = "<a class='btn btn-sm btn-primary shadow rounded' style='display: block;' target='_blank' href='" + url + "'>"
                                +Models.Base.Resources.CommonRes.LinkLabel+" <i class=\"fa fa-map-marker\" aria-hidden=\"true\"></i></a>";            
            return Json(linkContent, JsonRequestBehavior.AllowGet);
        }

        public ActionResult GetFingerAreaUrl(int id, double longitude, double latitude)
        {
            var url = GetFingerAreaPointUrl(id, longitude, latitude);
            return Json(url, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds the map URL from the area's stored points followed by the given point, one
        /// "longitude, latitude" line each. For example, an area with points (1,2) and (3,4) plus
        /// the point (5,6) gives the lines "1, 2", "3, 4" and "5, 6". string.Join with a single
        /// StringBuilder argument simply yields its text, which is then URL-encoded into the
        /// coordinates query parameter.
        /// </summary>
        private string GetFingerAreaPointUrl(int id, double longitude, double latitude)
        {
            var fingerAreaRepository = new FingerAreaRepository(ConnectionString, CurrentLanguage);
            var area = fingerAreaRepository.GetById(id);
            StringBuilder sb = new StringBuilder();
            area.FingerAreaPoints.ForEach(p =>{ 
                sb.AppendLine($"{p.Longitude}, {p.Latitude}");
            });
            sb.AppendLine($"{longitude}, {latitude}");
            string coordinates = HttpUtility.UrlEncode(string.Join(",", sb));
            string url = $"https://www.keene.edu/campus/maps/tool/?coordinates=" + coordinates;
            return url;
        }
    }
}
