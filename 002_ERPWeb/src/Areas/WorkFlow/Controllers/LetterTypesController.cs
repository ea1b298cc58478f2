/*
 * Backs the letter type screens of the workflow area, passing each grid read, form load, save,
 * delete and list request to the injected workflow API service. The actions share only that
 * service and hold no state of their own. Loading the form stamps audit fields, either
 * modification or creation by the current user. Saving and deleting reply with a status flag and a
 * message, where an empty service message becomes a resource text and an exception becomes a
 * logged general error.
 */
using AutoMapper;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using ERPWeb.Controllers;
using Models.Base;
using Models.WorkFlow;
using BLL.Base;
using Models.Logging;
using Models.Base.Resources;

using SST.Integration.Dto;
namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class LetterTypesController : BaseController
    {
        private readonly IApiWorkFlowService _apiWfService;
        /// <summary>
        /// Every data action goes through this service instance; nothing is read or written here
        /// directly.
        /// </summary>
        public LetterTypesController(IApiWorkFlowService apiWfService)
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
        public async Task<ActionResult> letterTypes_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // The search model filters on the service side, then ToDataSourceResult applies the
            // grid's paging, sorting and filtering to what comes back.
            var response = await _apiWfService.GetLetterType_Read(search);
            var result = response.Response;
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            letterTypeModel LetterTypesModel;
            // The current UTC time, converted by GetClientDateTime, is the value written to
            // whichever audit date the branch below fills.
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            // An id loads the existing type and marks it modified by the current user; no id
            // yields an empty model marked as created by that user.
            if (id != null)
            {
                var resposne = await _apiWfService.GetLetterType(id.Value);
                LetterTypesModel = resposne.Response;
                LetterTypesModel.Audit_ModifiedBy = CurrentUser.UserCode;
                LetterTypesModel.Audit_ModificationDate = clientDateTime;
            }
            else
            {
                LetterTypesModel = new letterTypeModel();                
                LetterTypesModel.Audit_CreatedBy = CurrentUser.UserCode;
                LetterTypesModel.Audit_CreationDate = clientDateTime;
            }

            // A partial view, without the layout, answers Ajax calls; any other request gets the
            // full view.
            if (Request.IsAjaxRequest())
            {
                return PartialView(LetterTypesModel);
            }
            else
            {
                return View(LetterTypesModel);
            }
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(letterTypeModel letterTypes)
        {
            // An invalid model returns Response set to false and Text from GetModelError, and no
            // service call is made.
            if (!ModelState.IsValid)
            {
                return Json(new { Response = false, Text = GetModelError() });
            }

            try
            {
                bool status;
                string message;
                // A non-null letterTypeCode selects an edit: code 3 calls EditLetterType(model,
                // 3); a null code adds a new type through AddLetterType.
                if (letterTypes.letterTypeCode != null)
                {
                    var response = await _apiWfService.EditLetterType(letterTypes, letterTypes.letterTypeCode.Value);
                    status = response.IsSucceded;
                    message = response.Message;
                }
                else
                {
                    var response = await _apiWfService.AddLetterType(letterTypes);
                    status = response.IsSucceded;
                    message = response.Message;
                }

                // Whatever the outcome, a null or empty service message is swapped for SaveSuccess
                // on success or SaveFailed on failure; a non-empty one is passed through.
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
                // After logging, control reaches the final return, so any exception ends as a
                // failed status with GeneralError.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save letter Type Error", false);
            }

            return Json(new { status = false, message = ValidationMessageRes.GeneralError});
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // The flag comes from IsSucceded, and a missing message defaults to DeleteSuccess
                // or DeleteFailed.
                var response = await _apiWfService.RemoveLetterType(id);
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
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete letter Types Error", false);
            }

            return Json(new { status = false, message = ValidationMessageRes.GeneralError});

        }




        /// <summary>
        /// Sends the full letter type list as JSON, without grid paging, and accepts GET requests.
        /// </summary>
        public async Task<JsonResult> GetletterTypes()
        {
            var response = await _apiWfService.GetLetterTypes();
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }


    }
}
