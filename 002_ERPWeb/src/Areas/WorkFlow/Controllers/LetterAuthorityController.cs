/*
 * Serves the letter authority screens of the workflow area by forwarding each request to the
 * injected workflow API service and shaping its reply for the browser. The grid read, edit form,
 * save, delete and list actions share only that service and keep no state between requests. Save
 * and delete answer with a JSON object holding a status flag and a message. An empty service
 * message is replaced by a resource text, and a thrown exception is logged and reported as a
 * general error.
 */
using AutoMapper;
using BLL.Base;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.WorkFlow;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using Models.Base.Resources;

using SST.Integration.Dto;
namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class LetterAuthorityController : BaseController
    {
        private readonly IApiWorkFlowService _apiWfService;
        /// <summary>
        /// The workflow API service comes in through the constructor and is used by every data
        /// action; the controller does no data access of its own.
        /// </summary>
        public LetterAuthorityController(IApiWorkFlowService apiWfService)
        {
            _apiWfService = apiWfService;
        }
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> LetterAuthority_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // The quick search model is passed to the service, and the Kendo paging, sorting and
            // filtering in request are then applied to the returned collection by
            // ToDataSourceResult.
            var response = await _apiWfService.GetLetterAuthority_Read(search);
            var result = response.Response;
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // One value, converted by GetClientDateTime from the current UTC time, serves
            // whichever audit stamp the branch below sets.
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            LetterAuthorityModel letterAuthority;
            // With an id the stored record is loaded and stamped as modified by the current user;
            // without one a blank model is stamped as created, so the form gets audit fields in
            // both cases.
            if (id.HasValue)
            {
                var response = await _apiWfService.GetLetterAuthority(id.Value);
                letterAuthority = response.Response;
                letterAuthority.Audit_ModifiedBy = CurrentUser.UserCode;
                letterAuthority.Audit_ModificationDate = clientDateTime;
            }
            else
            {
                letterAuthority = new LetterAuthorityModel();                
                letterAuthority.Audit_CreatedBy = CurrentUser.UserCode;
                letterAuthority.Audit_CreationDate = clientDateTime;
            }

            // Ajax requests get the form as a partial view without the layout; other requests get
            // the full view.
            if (Request.IsAjaxRequest())
            {
                return PartialView(letterAuthority);
            }
            else
            {
                return View(letterAuthority);
            }
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(LetterAuthorityModel LetterAuthority)
        {
            // Validation failures skip the service call and return an object with Response and
            // Text, the text coming from GetModelError.
            if (!ModelState.IsValid)
            {
                return Json(new { Response = false, Text = GetModelError() });
            }

            try
            {
                bool status;
                string message;
                // A non-null LetterAuthorityCode marks an existing record: code 7 calls
                // EditLetterAuthority(model, 7), while a null code creates a new record through
                // AddLetterAuthority.
                if (LetterAuthority.LetterAuthorityCode != null)
                {
                    var response = await _apiWfService.EditLetterAuthority(LetterAuthority, LetterAuthority.LetterAuthorityCode.Value);
                    status = response.IsSucceded;
                    message = response.Message;
                }
                else
                {
                    var response = await _apiWfService.AddLetterAuthority(LetterAuthority);
                    status = response.IsSucceded;
                    message = response.Message;
                }

                // The service message is kept when present; if it is null or empty a resource text
                // is used, so a success with no message reports SaveSuccess and a failure reports
                // SaveFailed.
                if (status)
                {
                    status = true;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveSuccess : message;
                }
                else
                {
                    status = false;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message;
                }

                return Json(new { status, message});
            }
            catch (Exception ex)
            {
                // The exception is logged and execution falls through to the general error reply
                // below, so the client gets GeneralError and not the exception text.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Letter Authority Error", false);
            }

            return Json(new { status = false, message = ValidationMessageRes.GeneralError});
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // The service result sets the flag, and an empty message falls back to
                // DeleteSuccess or DeleteFailed in the same way as in save.
                var response = await _apiWfService.RemoveLetterAuthority(id);
                bool status = response.IsSucceded;
                string message = response.Message;
                if (status)
                {
                    status = true;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.DeleteSuccess : message;
                }
                else
                {
                    status = false;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.DeleteFailed : message;
                }

                return Json(new { status, message});
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Letter Authority Error", false);
            }

            return Json(new { status = false, message = ValidationMessageRes.GeneralError});

        }




        /// <summary>
        /// Returns the whole list from the service as JSON without Kendo paging, with GET requests
        /// allowed.
        /// </summary>
        public async Task<JsonResult> GetLetterAuthority()
        {
            var response = await _apiWfService.GetLetterAuthorities();
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }


    }
}
