/*
 * Handles meeting places: an Index page, a paged grid read, a create/edit form, delete, and a
 * cached list of all places. Every data operation goes through the meeting API service. The POST
 * actions answer with JSON holding Status and either a resource message or an error text.
 * Exceptions are logged and answered with the generic error message.
 */
using Models.Base;
using Models.Base.Resources;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using System.Web.WebPages;
using BLL.Base;
using ERPWeb.Controllers;
using Models.Meeting;
using Kendo.Mvc.UI;


namespace ERPWeb.Areas.Meeting.Controllers
{
    using Models = global::Models;
    /// <summary>
    /// Only the service reference is stored, so each request depends on the API alone and keeps no
    /// state between requests.
    /// </summary>
    public class PlaceController : BaseController
    {
        private readonly IApiMeetingService _apiMeetingService;
        public PlaceController(IApiMeetingService apiWorkFlowAcademicService)
        {
            _apiMeetingService = apiWorkFlowAcademicService;
        }


        [Audit, SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {

            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Place_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // Converts the Kendo grid request into the API's paging request before the search is
            // sent.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiMeetingService.GetPlace_read(search);
            // A failure carries the API's status code through ResponseFailedMessage. A success is
            // turned back into a Kendo result.
            if (!response.IsSucceded)
                return ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            PlaceModel model;
            // With an id the stored place is loaded; without one an empty model is shown for a new
            // place.
            if (id.HasValue)
            {
                var response = await _apiMeetingService.GetPlace(id);
                if (!response.IsSucceded)
                    return Json(new { status = false, message = response.Message }, JsonRequestBehavior.AllowGet);
                model = response.Response;

            }
            else
            {

                model = new PlaceModel();


            }

            // AJAX calls get only the partial form, for example inside a dialog, while normal
            // navigation gets the full view.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(PlaceModel model)
        {
            // Validation errors return at once, with no call to the API.
            if (!ModelState.IsValid)
            {
                return Json(new { Status = false, Error = GetModelError() });
            }
            try
            {
                // A PlaceCode means the place is edited; no code means a new place is added.
                if (model.PlaceCode.HasValue)
                {
                    var response = await _apiMeetingService.EditPlace(model, model.PlaceCode);

                    return response.IsSucceded ? Json(new { Status = true, Message = Models.Base.Resources.ValidationMessageRes.SaveSuccess }) : Json(new { Status = false, Error = response.Message });
                }
                else
                {
                    var response = await _apiMeetingService.AddPlace (model);
                    return response.IsSucceded ? Json(new { Status=true,Message=Models.Base.Resources.ValidationMessageRes.SaveSuccess})
                        :Json(new { Status = false, Error = response.Message});

                    }
            }
            catch (Exception ex)
            {
                // The full exception goes to the error log, and the client sees only GeneralError.
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save  Place Error", false);
                return Json(new { Status = false, Error = Models.Base.Resources.ValidationMessageRes.GeneralError});
            }

        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _apiMeetingService.RemovePlace(id);
                // A failed removal passes the API's message to the client.
                return response.IsSucceded ? Json(new { Status = true, Message = Models.Base.Resources.ValidationMessageRes.DeleteSuccess }) : Json(new { Status = false, Error = response.Message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete  Place Error", false);
                return Json(new { Status = false, Error = Models.Base.Resources.ValidationMessageRes.GeneralError });
            }
        }
        /// <summary>
        /// Cached for 60 seconds, so added or removed places may not appear in the list for up to
        /// that long.
        /// </summary>
        [OutputCacheAttribute(Duration = 60)]
        public async Task<ActionResult> GetPlace()
        {
            var response = await _apiMeetingService.GetPlace();
            if (!response.IsSucceded)
                return Json(new { status = false, message = response.Message }, JsonRequestBehavior.AllowGet);

            return Json(response.Response, JsonRequestBehavior.AllowGet);

        }

    }
}
