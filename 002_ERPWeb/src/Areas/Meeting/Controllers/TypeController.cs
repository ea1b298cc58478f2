/*
 * Handles meeting types: a page, a paged grid feed, a two-step Save, delete, and cached lists for
 * dropdowns. Every API action goes through the injected meeting service. The Save GET builds or
 * loads the model, and the POST edits when TypeCode is set and adds otherwise. Results return as
 * JSON with Result and Message, and exceptions are logged and replaced by the general error. The
 * repetition period list comes from CommonHelper without any API call.
 */
#region Using

using System.Threading.Tasks;
using System.Web.Mvc;
using BLL.Base;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Meeting;
using System.Collections.Generic;

#endregion

namespace ERPWeb.Areas.Meeting.Controllers
{
    public class TypeController : BaseController
    {
        #region Fields

        /// <summary>
        /// Written once by the constructor and shared by all actions.
        /// </summary>
        private readonly IApiMeetingService _apiMeetingService;

        #endregion

        #region Constructors and Destructors

        public TypeController(IApiMeetingService apiWorkFlowAcademicService)
        {
            _apiMeetingService = apiWorkFlowAcademicService;
        }

        #endregion

        #region Public Methods and Operators

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Type_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // Paging has to be placed on the search model before the read, because the API call
            // receives only that model.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiMeetingService.GetType_read(search);
            // Failed reads pass the API's message and status code to the base helper.
            if (!response.IsSucceded)
                return ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);

            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            TypeModel model;
            // A null id yields an empty TypeModel for a new type. Otherwise the record is fetched,
            // and a failed fetch returns JSON in place of a view.
            if (id != null)
            {
                var response = await _apiMeetingService.GetType(id);

                if (!response.IsSucceded)
                    return Json(new
                    {
                        Result = false,
                        Message = response.Message
                    }, JsonRequestBehavior.AllowGet);

                model = response.Response;
            }
            else
            {
                model = new TypeModel();
            }

            // Ajax loads get the partial view without a layout; direct navigation gets the full
            // page.
            return Request.IsAjaxRequest() ? PartialView(model) : View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(TypeModel model)
        {
            // Model errors are returned before any API call is made.
            if (!ModelState.IsValid)
            {
                return Json(new {Result = false, Message = GetModelError()});
            }

            try
            {
                // With TypeCode 3 the call is EditType(model, 3); a null TypeCode adds a new type
                // instead.
                if (model.TypeCode != null)
                {
                    var response = await _apiMeetingService.EditType(model, model.TypeCode);
                    return response.IsSucceded
                        ? Json(new {Result = true, Message = ValidationMessageRes.SaveSuccess})
                        : Json(new {Result = false, Message = response.Message});
                }

                var responseAdd = await _apiMeetingService.AddType(model);
                return responseAdd.IsSucceded
                    ? Json(new {Result = true, Message = ValidationMessageRes.SaveSuccess})
                    : Json(new {Result = false, Message = responseAdd.Message});
            }
            catch (System.Exception ex)
            {
                // Only exceptions land here; after logging, the general error below is returned.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Meeting Type Error");
            }

            return Json(new {Result = false, Message = ValidationMessageRes.GeneralError});
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // A refused removal comes back with the API's message, and a thrown exception ends
                // in the general error.
                var response = await _apiMeetingService.RemoveType(id);
                return response.IsSucceded
                    ? Json(new {Result = true, Message = ValidationMessageRes.DeleteSuccess})
                    : Json(new {Result = false, Message = response.Message});
            }
            catch (System.Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete Meeting Type Error");
            }

            return Json(new {Result = false, Message = ValidationMessageRes.GeneralError});
        }

        /// <summary>
        /// The whole response is cached for 60 seconds, so saves and deletes may not show here
        /// until it expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetType()
        {
            var response = await _apiMeetingService.GetType();
            // A failed GET gets the message too, because this Json is built with AllowGet.
            if (!response.IsSucceded)
                return Json(new
                {
                    Result = false,
                    Message = response.Message
                }, JsonRequestBehavior.AllowGet);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Built by CommonHelper with no API call, and cached for 60 seconds like the other lists.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetRepetitionPeriod()
        {
            List<LookupModel> list = CommonHelper.GetRepetitionPeriod();
            return Json(list, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Makes the same service call as GetType, but it sits at its own URL, so the output cache
        /// keeps a separate 60-second entry for it.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetTypeList()
        {
            var response = await _apiMeetingService.GetType();
            if (!response.IsSucceded)
                return Json(new
                {
                    Result = false,
                    Message = response.Message
                }, JsonRequestBehavior.AllowGet);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        #endregion
    }
}
