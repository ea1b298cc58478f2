/*
 * Handles member types with the same flow as member categories: a page, a paged grid feed, a
 * two-step Save, delete, and a cached list. All of them call the shared meeting API service. The
 * grid action writes the grid's paging into the search model before the read call. The Save GET
 * prepares the model that the POST later sends. The POST chooses edit or add from MemberTypeCode.
 * Outcomes return as JSON carrying Result and Message, and exceptions are logged and turned into
 * the general error.
 */
#region Using

using System.Threading.Tasks;
using System.Web.Mvc;
using BLL.Base;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Meeting;

#endregion

namespace ERPWeb.Areas.Meeting.Controllers
{
    public class MemberTypeController : BaseController
    {
        #region Fields

        /// <summary>
        /// Assigned only in the constructor; every action goes through this one service.
        /// </summary>
        private readonly IApiMeetingService _apiMeetingService;

        #endregion

        #region Constructors and Destructors

        public MemberTypeController(IApiMeetingService apiWorkFlowAcademicService)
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
        public async Task<ActionResult> MemberType_Read([DataSourceRequest] DataSourceRequest request,
            QuickSearchModel search)
        {
            // Paging must be on the search model before the read, because that model is all the
            // API call gets.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiMeetingService.MemberType_Read(search);
            // A failed read is handed to the base helper with the API's message and status code.
            if (!response.IsSucceded)
                return ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);

            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            MemberTypeModel model;
            // With no id the form starts from an empty MemberTypeModel; with an id the record is
            // fetched, and a failed fetch returns JSON rather than a view.
            if (id != null)
            {
                var response = await _apiMeetingService.GetMemberType(id);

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
                model = new MemberTypeModel();
            }

            // The partial view has no layout, which lets the form be loaded by Ajax; a normal
            // request gets the full page.
            return Request.IsAjaxRequest() ? PartialView(model) : View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(MemberTypeModel model)
        {
            // Invalid input never reaches the API; the model errors are returned as the message.
            if (!ModelState.IsValid)
            {
                return Json(new {Result = false, Message = GetModelError()});
            }

            try
            {
                // A non-null code means edit: code 12 calls EditMemberType(model, 12). A null code
                // adds a new type.
                if (model.MemberTypeCode != null)
                {
                    var response = await _apiMeetingService.EditMemberType(model, model.MemberTypeCode);
                    return response.IsSucceded
                        ? Json(new {Result = true, Message = ValidationMessageRes.SaveSuccess})
                        : Json(new {Result = false, Message = response.Message});
                }

                var responseAdd = await _apiMeetingService.AddMemberType(model);
                return responseAdd.IsSucceded
                    ? Json(new {Result = true, Message = ValidationMessageRes.SaveSuccess})
                    : Json(new {Result = false, Message = responseAdd.Message});
            }
            catch (System.Exception ex)
            {
                // Exceptions are logged here and execution continues to the general error reply
                // below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save  Member Type Error");
            }

            return Json(new {Result = false, Message = ValidationMessageRes.GeneralError});
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // The API's own message is returned when removal is refused; only exceptions lead
                // to the general error.
                var response = await _apiMeetingService.RemoveMemberType(id);
                return response.IsSucceded
                    ? Json(new {Result = true, Message = ValidationMessageRes.DeleteSuccess})
                    : Json(new {Result = false, Message = response.Message});
            }
            catch (System.Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete  Member Type Error");
            }

            return Json(new {Result = false, Message = ValidationMessageRes.GeneralError});
        }

        /// <summary>
        /// Cached for 60 seconds, so recent saves or deletes can be missing from this list until
        /// the cache entry expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetMemberType()
        {
            var response = await _apiMeetingService.GetMemberType();
            // A GET that fails here gets the message too, because this Json is built with AllowGet.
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
