/*
 * Serves the member category screens: a page, a paged grid feed, a load-and-edit form, delete, and
 * a cached full list. Each action forwards to the injected meeting API service. The grid action
 * copies the grid's paging into the search model before calling the API, then converts the paged
 * result back for the grid. Save runs in two steps: the GET loads a record by id or builds an
 * empty one, and the POST edits or adds depending on whether the model carries a code. Write and
 * delete failures come back as JSON with Result false and a message.
 */
#region Using

using System.Threading.Tasks;
using System.Web.Mvc;
using BLL.Base;
using ERPWeb.Controllers;
using Models.Base;
using Models.Base.Resources;
using Models.Meeting;
using Kendo.Mvc.UI;

#endregion

namespace ERPWeb.Areas.Meeting.Controllers
{
    public class MemberCategoryController : BaseController
    {
        #region Fields

        /// <summary>
        /// Set once by the constructor and read by every action; the controller keeps no other
        /// state between requests.
        /// </summary>
        private readonly IApiMeetingService _apiMeetingService;

        #endregion

        #region Constructors and Destructors

        public MemberCategoryController(IApiMeetingService apiWorkFlowAcademicService)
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
        public async Task<ActionResult> MemberCategory_Read([DataSourceRequest] DataSourceRequest request,
            QuickSearchModel search)
        {
            // The API receives only the search model, so the grid's paging has to be copied into
            // it before the call.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiMeetingService.MemberCategory_Read(search);
            // On failure the API's message and status code go to the base helper instead of a grid
            // result.
            if (!response.IsSucceded)
                return ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);

            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            MemberCategoryModel model;
            // A null id opens an empty form for a new category. Any value loads that record, and a
            // failed load answers with JSON instead of a view.
            if (id != null)
            {
                var response = await _apiMeetingService.GetMemberCategory(id);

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
                model = new MemberCategoryModel();
            }

            // Ajax requests get the partial view, which renders without a layout, so one action
            // serves both an embedded form and a full page.
            return Request.IsAjaxRequest() ? PartialView(model) : View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(MemberCategoryModel model)
        {
            // Validation failures return before any API call, with the collected model errors as
            // the message.
            if (!ModelState.IsValid)
            {
                return Json(new {Result = false, Message = GetModelError()});
            }

            try
            {
                // The code picks the operation: a posted code of 5 calls EditMemberCategory(model,
                // 5), while a null code calls AddMemberCategory.
                if (model.MemberCategoryCode != null)
                {
                    var response = await _apiMeetingService.EditMemberCategory(model, model.MemberCategoryCode);
                    return response.IsSucceded
                        ? Json(new {Result = true, Message = ValidationMessageRes.SaveSuccess})
                        : Json(new {Result = false, Message = response.Message});
                }

                var responseAdd = await _apiMeetingService.AddMemberCategory(model);
                return responseAdd.IsSucceded
                    ? Json(new {Result = true, Message = ValidationMessageRes.SaveSuccess})
                    : Json(new {Result = false, Message = responseAdd.Message});
            }
            catch (System.Exception ex)
            {
                // Only thrown exceptions reach here. They are logged and fall through to the
                // general error below, while unsuccessful responses were already answered with the
                // API's own message.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save  Member Category Error");
            }

            return Json(new {Result = false, Message = ValidationMessageRes.GeneralError});
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // An unsuccessful response returns the API's message; only an exception ends in
                // the general error.
                var response = await _apiMeetingService.RemoveMemberCategory(id);
                return response.IsSucceded
                    ? Json(new {Result = true, Message = ValidationMessageRes.DeleteSuccess})
                    : Json(new {Result = false, Message = response.Message});
            }
            catch (System.Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete  Member Category Error");
            }

            return Json(new {Result = false, Message = ValidationMessageRes.GeneralError});
        }

        /// <summary>
        /// The response is cached for 60 seconds, so a category saved or deleted here may not
        /// appear in this list until the entry expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetMemberCategory()
        {
            var response = await _apiMeetingService.GetMemberCategory();
            // This failure Json is sent with AllowGet, so a GET request that fails here still
            // receives the message.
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
