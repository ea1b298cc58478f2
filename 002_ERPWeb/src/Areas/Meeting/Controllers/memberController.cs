/*
 * Manages meeting members: an Index page, a paged grid read, a create/edit form, delete, and
 * lookups for members and meeting secretaries, all through the meeting API service. The GET form
 * can be opened with isFromMeeting. The flag goes into a new model and comes back in the create
 * reply and in the error reply. When a member is edited, its code is copied onto each related
 * category-secretary, branch and category-member row before the edit is sent. Failed API calls
 * become JSON with a false status, and exceptions are logged and answered with a generic message.
 */
using Models.Base;
using Models.Base.Resources;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;
using System.Web.WebPages;
using BLL.Base;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.Meeting;

using System.ComponentModel.DataAnnotations;

namespace ERPWeb.Areas.Meeting.Controllers
{
    using Models = global::Models;
    public class MemberController : BaseController
    {

        private readonly IApiMeetingService _apiMeetingService;
        public MemberController(IApiMeetingService apiWorkFlowAcademicService)
        {
            _apiMeetingService = apiWorkFlowAcademicService;
        }

        [Audit, SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {

            return View();
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Member_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // Converts the grid request into the API's paging request before the search is sent.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiMeetingService.Member_Read(search);
            // A failure keeps the API's status code; a success becomes a Kendo DataSourceResult.
            if (!response.IsSucceded)
                return ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id ,bool isFromMeeting=false)
        {
            MemberModel model;
            if (id.HasValue)
            {
                var response = await _apiMeetingService.GetMember(id);
                if (!response.IsSucceded)
                    return Json(new { status = false, message = response.Message }, JsonRequestBehavior.AllowGet);
                model = response.Response;

            }
            else
            {
                var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                model = new MemberModel();
                // Only a new member carries the flag. A member loaded by id keeps whatever the API
                // returned.
                model.IsFromMeeting = isFromMeeting;
            }

            // AJAX callers get the partial form and other callers get the full page.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }
      
        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(MemberModel model)
        {
            // An invalid model returns its errors without calling the API.
            if (!ModelState.IsValid)
            {
                return Json(new { Status = false, Error = GetModelError() });
            }
            try
            {
                if (model.MemberCode.HasValue)
                {
                    // Copies the member's code onto every related row so each row points at this
                    // member. For member 42, every CategoryRelatedSecretaries entry gets
                    // MemberCode 42. A null list throws here, and the catch turns that into
                    // GeneralError.
                    model.CategoryRelatedSecretaries.ForEach(p => p.MemberCode = model.MemberCode.GetValueOrDefault());
                    model.BranchRelatedMembers.ForEach(p => p.MemberCode = model.MemberCode.GetValueOrDefault());
                    model.CategoryRelatedMembers.ForEach(p => p.MemberCode = model.MemberCode.GetValueOrDefault());
                    var response = await _apiMeetingService.EditMember(model, model.MemberCode);

                    return response.IsSucceded ? Json(new { Status = true, Message = Models.Base.Resources.ValidationMessageRes.SaveSuccess }) : Json(new { Status = false, Error = response.Message });
                }
                else
                {
                    // A new member has no code yet, so the related rows go to the API unchanged.
                    var response = await _apiMeetingService.AddMember(model);
                    // The create reply returns the posted IsFromMeeting flag alongside the status.
                    return response.IsSucceded ? Json(new { Status = true, isFromMeeting=model.IsFromMeeting , Message = Models.Base.Resources.ValidationMessageRes.SaveSuccess })
                        : Json(new { Status = false, Error = response.Message });

                }
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save  Member Error", false);
                // The error reply also carries IsFromMeeting. The model is the bound action
                // argument, so it can be read here.
                return Json(new { Status = false,isFromMeeting = model.IsFromMeeting, Error = Models.Base.Resources.ValidationMessageRes.GeneralError });
            }

        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _apiMeetingService.RemoveMember(id);
                // A failed removal sends the API's message back to the client.
                return response.IsSucceded ? Json(new { Status = true, Message = Models.Base.Resources.ValidationMessageRes.DeleteSuccess }) : Json(new { Status = false, Error = response.Message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete  Member Error", false);
                return Json(new { Status = false, Error = Models.Base.Resources.ValidationMessageRes.GeneralError });
            }
        }

        /// <summary>
        /// Not output-cached, so each call fetches the current member list.
        /// </summary>
        public async Task<ActionResult> GetMeetingMember()
        {
            var response = await _apiMeetingService.GetMember();
            if (!response.IsSucceded)
                return Json(new { status = false, message = response.Message }, JsonRequestBehavior.AllowGet);

            return Json(response.Response, JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Cached for 60 seconds, so changes to secretaries can take up to that long to appear.
        /// </summary>
        [OutputCacheAttribute(Duration = 60)]
        public async Task<ActionResult> GetAllMeetingSecretaries()
        {
            var response = await _apiMeetingService.GetAllMeetingSecretaries();
            if (!response.IsSucceded)
                return Json(new { status = false, message = response.Message }, JsonRequestBehavior.AllowGet);

            return Json(response.Response, JsonRequestBehavior.AllowGet);

        }
    }
}
