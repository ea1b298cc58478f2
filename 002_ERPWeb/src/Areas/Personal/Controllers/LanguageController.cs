/*
 * Serves the language screen: index view, paged grid read, add/edit form, save, delete and a
 * cached lookup list. All data comes from the injected personal API service. Each action first
 * checks its own Language privilege and returns the UnAuthorized view when the check fails. The
 * read endpoint converts between the grid's request and the service's paging types. Save edits
 * when LanguageCode is set and adds otherwise, and it reports the outcome as JSON with a success
 * flag.
 */
using BLL.Base;
using ERPWeb.Areas.Personal.IServices;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.BasicData.Resources;
using Models.Personal.BasicData.Educational;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.Personal.Controllers
{
    public class LanguageController : BaseController
    {
        /// <summary>
        /// The single service used by every action, set once in the constructor.
        /// </summary>
        private readonly IApiPersonalService _apiPersonlaService;

        public LanguageController(IApiPersonalService apiPersonlaService)
        {
            _apiPersonlaService = apiPersonlaService;
        }

        #region Index 

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // Viewing the screen needs the Language_View privilege; without it the UnAuthorized
            // view is shown instead.
            if (!CheckAuthorization((int)PersonalPrivileges.Language_View)) return View(UnAuthorized);

            return View();
        }

        #endregion

        #region Read

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Language_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel searchModel)
        {
            // The grid request is translated into the service's paging request and carried inside
            // the search model.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiPersonlaService.Language_Read(searchModel);
            var result = response.Response;
            // A missing page is replaced by an empty PagingResult so the grid still receives a
            // valid, empty result.
            if (result == null)
            {
                result = new SSTArchitectureBase.Paging.PagingResult<LanguageModel>();
            }
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Add Partial && Edit Partial

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // The privilege depends on the mode: Save(5) needs Language_Edit, while Save() with no
            // id needs Language_Add.
            var privilegeCode = id.HasValue ? PersonalPrivileges.Language_Edit : PersonalPrivileges.Language_Add;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode)) return View(UnAuthorized);
            if (!id.HasValue)
            {
                // For a new language the service supplies the next serial, which is written into a
                // fresh model so the form opens pre-filled.
                var Serial = await _apiPersonlaService.GetNextSerialLanguage();
                var languageModel = new LanguageModel();
                languageModel.Serial = Serial.Response.ToString();
                return PartialView(languageModel);
            }
            var response = await _apiPersonlaService.GetLanguage(id);
            // A failed lookup of an existing language returns the service's message and status
            // code instead of a form.
            if (!response.IsSucceded) return ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            return PartialView(response.Response);
        }

        #endregion

        #region Save

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(LanguageModel model)
        {
            // Posting a save is gated by a separate Language_Save privilege, whatever privilege
            // opened the form.
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.Language_Save)) return View(UnAuthorized);
            try
            {
                // Model validation runs before any service call; on failure the model errors are
                // returned with success false.
                if (!ModelState.IsValid) return Json(new { success = false, error = GetModelError() });
                var date = GetClientDateTime(DateTime.UtcNow);
                SST.Integration.Dto.WebApiResponse<LanguageModel> response;
                // A set LanguageCode identifies the row being edited; a null code sends the model
                // to AddLanguage.
                if (model.LanguageCode != null)
                {
                    response = await _apiPersonlaService.EditLanguage(model, model.LanguageCode);
                }
                else
                {
                    response = await _apiPersonlaService.AddLanguage(model);
                }

                // The "priorityExist" failure gets a resource-translated message from CommonRes;
                // any other failure goes through ResponseFailedMessage below.
                if (!response.IsSucceded && response.Message == "priorityExist")
                {
                    return Json(new { success = false, error = ResourceMessage<CommonRes>(response.Message) }, JsonRequestBehavior.AllowGet);
                }

                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // Exceptions are logged with their full text and then fall through to the general
                // error JSON.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save  Language Error");
            }
            return Json(new { success = false, error = ValidationMessageRes.GeneralError });
        }

        #endregion

        #region Delete

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            // Deleting needs the Language_Delete privilege, checked before the try block, so a
            // refused caller gets a view rather than JSON.
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.Language_Delete)) return View(UnAuthorized);
            try
            {
                var response = await _apiPersonlaService.RemoveLanguage(id);
                // Failure messages from the delete are resolved against the
                // OrganizationCategoryRes resources.
                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete Language  Error");
            }

            return Json(new { success = false, error = ValidationMessageRes.GeneralError });
        }

        #endregion

        #region GetLanguage
        /// <summary>
        /// The response is cached for 60 seconds, so the list can lag behind recent saves or
        /// deletes by up to that long.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetLanguage()
        {
            var response = await _apiPersonlaService.GetLanguageList();
            var result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
