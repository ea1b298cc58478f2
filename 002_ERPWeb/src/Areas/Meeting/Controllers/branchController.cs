/*
 * Manages branches: an Index page, a paged grid read, a create/edit form, delete, and a cached
 * list of all branches, each routed through the meeting API service. The GET form loads a stored
 * branch when given an id and otherwise starts a new one. The POST form chooses between edit and
 * add by whether BranchCode is set. Errors from the API are passed to the client, and exceptions
 * are logged and replaced by a generic message.
 */
using Models.Base;
using Models.Base.Resources;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using System.Web.WebPages;
using BLL.Base;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;


namespace ERPWeb.Areas.Meeting.Controllers
{
    using Models = global::Models;
    public class BranchController : BaseController
    {
        private readonly IApiMeetingService _apiMeetingService;
        public BranchController(IApiMeetingService apiWorkFlowAcademicService)
        {
            _apiMeetingService = apiWorkFlowAcademicService;
        }


        [Audit, SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {

            return View();
        }



        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Branch_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // Turns the grid's paging, sort and filter settings into the API's paging request.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiMeetingService.Branch_Read(search);
            // The failed reply keeps the API's status code. The success reply is converted back to
            // a Kendo DataSourceResult.
            if (!response.IsSucceded)
                return ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }



        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            Models.Meeting.BranchModel model;
            // An id loads the existing branch; no id gives an empty model for a new branch.
            if (id.HasValue)
            {
                var response = await _apiMeetingService.GetBranch(id);
                if (!response.IsSucceded)
                    return Json(new { status = false, message = response.Message }, JsonRequestBehavior.AllowGet);
                model = response.Response;

            }
            else
            {

                model = new Models.Meeting.BranchModel();


            }

            // An AJAX request gets only the partial form, and any other request gets the full
            // page.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(Models.Meeting.BranchModel model)
        {
            // An invalid model returns its errors before any API call is made.
            if (!ModelState.IsValid)
            {
                return Json(new { Status = false, Error = GetModelError() });
            }
            try
            {
                // A BranchCode means the branch is edited under that code; no code means it is
                // added as a new branch.
                if (model.BranchCode.HasValue)
                {
                    var response = await _apiMeetingService.EditBranch(model, model.BranchCode);

                    return response.IsSucceded ? Json(new { Status = true, Message = Models.Base.Resources.ValidationMessageRes.SaveSuccess }) : Json(new { Status = false, Error = response.Message });
                }
                else
                {
                    var response = await _apiMeetingService.AddBranch(model);
                    return response.IsSucceded ? Json(new { Status = true, Message = Models.Base.Resources.ValidationMessageRes.SaveSuccess })
                        : Json(new { Status = false, Error = response.Message });

                }
            }
            catch (Exception ex)
            {
                // The exception text is logged, and the client receives only GeneralError.
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save   Branch Error", false);
                return Json(new { Status = false, Error = Models.Base.Resources.ValidationMessageRes.GeneralError });
            }

        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _apiMeetingService.RemoveBranch(id);
                // A failed removal sends the API's message back to the client.
                return response.IsSucceded ? Json(new { Status = true, Message = Models.Base.Resources.ValidationMessageRes.DeleteSuccess }) : Json(new { Status = false, Error = response.Message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete  Branch Error", false);
                return Json(new { Status = false, Error = Models.Base.Resources.ValidationMessageRes.GeneralError });
            }
        }

        /// <summary>
        /// The branch list is cached for 60 seconds, so a new or deleted branch can take that long
        /// to appear.
        /// </summary>
        [OutputCacheAttribute(Duration = 60)]
        public async Task<ActionResult> GetBranch()
        {
            var response = await _apiMeetingService.GetBranch();
            if (!response.IsSucceded)
                return Json(new { status = false, message = response.Message }, JsonRequestBehavior.AllowGet);

            return Json(response.Response, JsonRequestBehavior.AllowGet);

        }
    }
}
