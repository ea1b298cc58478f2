/*
 * Serves the web pages and JSON endpoints for user request tracks by passing each request to the
 * injected workflow API service. Index and the GET Save load lookup data into ViewBag for their
 * views. UserRequestTrack_Read feeds a Kendo grid. The POST Save and Delete answer with a JSON
 * object holding Status and Message. Every action awaits the service and reads its Response or
 * IsSucceded result. Save and Delete log any exception and then reply with the general error
 * message.
 */
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.WorkFlow.ApiDto;
using System;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class UserRequestTrackApiController : BaseController
    {
        /// <summary>
        /// Set once in the constructor and shared by every action; the controller keeps no other
        /// state between requests.
        /// </summary>
        private readonly IApiWorkFlowService _apiWfService;

        public UserRequestTrackApiController(IApiWorkFlowService apiWfService)
        {
            _apiWfService = apiWfService;
        }

        [SSTAuthorizationActionFilterBefore]
        public async System.Threading.Tasks.Task<ActionResult> Index()
        {
            var response = await _apiWfService.GetAllSecGroups(CurrentUser.UserCode);
            var lstGroups = response.Response;
            ViewBag.Groups = lstGroups;
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async System.Threading.Tasks.Task<ActionResult> UserRequestTrack_Read([DataSourceRequest] DataSourceRequest request, int? userId)
        {
            // The nullable userId goes to the service unchanged, so the shape of the grid's data
            // depends on the service.
            var response = await _apiWfService.GetAllUserTrack(userId);
            var empTracks = response.Response;
            // ToDataSourceResult applies the grid's paging, sorting and filtering from the request
            // to the returned list. AllowGet is required because MVC refuses JSON for GET requests
            // without it.
            return Json(empTracks.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async System.Threading.Tasks.Task<ActionResult> Save(int? id)
        {
            var response = await _apiWfService.GetForSaveUserRequestTrack(id, CurrentUser.UserCode);
            var result = response.Response;

            ViewBag.Groups = result.Groups;
            ViewBag.StoreTrackRequest = result.StoreTrackRequest;
            var obj = result.UserTrack;
            // Ajax callers get a partial view without the layout, while a normal navigation gets
            // the full page.
            return (Request.IsAjaxRequest()) ? PartialView(obj) : (ActionResult)View(obj);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async System.Threading.Tasks.Task<ActionResult> Save(ApiEmployeeTrackModel userTrack)
        {
            try
            {
                var response = await _apiWfService.AddUserRequestTrack(userTrack);
                bool status; string message;
                // Save uses only the success flag from the service and replaces any service
                // message with a fixed resource text.
                if (response.IsSucceded)
                {
                    status = true;
                    message = Models.Base.Resources.ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    status = false;
                    message = Models.Base.Resources.ValidationMessageRes.SaveFailed;
                }
                return Json(new
                {
                    Status = status,
                    Message = message
                });
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save User Track Error", false);
            }
            // This line is reached only after an exception has been caught and logged.
            return Json(new { Status = false, Message = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async System.Threading.Tasks.Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _apiWfService.RemoveUserRequestTrack(id);
                bool status = response.IsSucceded;
                string message = response.Message;
                if (status)
                {
                    status = true;
                    // A non-empty service message takes precedence, and the resource text is used
                    // only when it is null or empty.
                    message = string.IsNullOrEmpty(message) ? Models.Base.Resources.ValidationMessageRes.DeleteSuccess : message;
                }
                else
                {
                    status = false;
                    message = string.IsNullOrEmpty(message) ? Models.Base.Resources.ValidationMessageRes.DeleteFailed : message;
                }
                return Json(new
                {
                    Status = status,
                    Message = message
                });
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete User Track Error", false);
            }
            return Json(new { Status = false, Message = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }
    }
}
