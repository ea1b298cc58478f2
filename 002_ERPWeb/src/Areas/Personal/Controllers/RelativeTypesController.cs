/*
 * Serves the relative types screen: index view, paged grid read, add/edit form, save, delete and a
 * cached lookup list. Each action checks its RelativeTypes privilege first, then calls the
 * injected personal API service. The read endpoint maps the grid's request to a paging request and
 * maps the paging result back. Save picks edit or add from whether RelativeTypeCode is set, then
 * replies with JSON holding a success flag and a message or error that the page script reads.
 */
using ERPWeb.Areas.Personal.IServices;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.BasicData.Resources;
using Models.Personal;
using System;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.Personal.Controllers
{
    public class RelativeTypesController : BaseController
    {
        /// <summary>
        /// Injected once and shared by all actions; every read and write for relative types goes
        /// through it.
        /// </summary>
        private readonly IApiPersonalService _apiPersonlaService;

        public RelativeTypesController(IApiPersonalService apiPersonlaService)
        {
            _apiPersonlaService = apiPersonlaService;
        }

        #region Index

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // Opening the screen needs RelativeTypes_View; otherwise the UnAuthorized view is
            // returned.
            if (!CheckAuthorization((int)PersonalPrivileges.RelativeTypes_View)) return View(UnAuthorized);

            return View();
        }

        #endregion

        #region Read

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> RelativeTypes_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel searchModel)
        {
            // Paging, sorting and filtering from the grid are converted into the service's paging
            // request inside the search model.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiPersonlaService.RelativeTypes_Read(searchModel);
            var result = response.Response;
            // If the service returns no page, an empty PagingResult stands in so the grid shows no
            // rows instead of failing.
            if (result == null)
            {
                result = new SSTArchitectureBase.Paging.PagingResult<RelativeTypesModel>();
            }
            // AllowGet is required for MVC to return JSON to a GET request from the grid.
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Add || Edit Partial

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // Editing and adding are gated separately: an id requires RelativeTypes_Edit, and no
            // id requires RelativeTypes_Add.
            var privilegeCode = id.HasValue ? PersonalPrivileges.RelativeTypes_Edit : PersonalPrivileges.RelativeTypes_Add;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode)) return View(UnAuthorized);
            if (!id.HasValue)
            {
                // New relative types start with the next serial from the service, copied into a
                // fresh model as text.
                var Serial = await _apiPersonlaService.GetRelativeTypeNextSerial();
                var relativeTypesModel = new RelativeTypesModel();
                relativeTypesModel.Serial = Serial.Response.ToString();
                return PartialView(relativeTypesModel);
            }
            var response = await _apiPersonlaService.GetRelativeTypes(id);
            // If the existing record cannot be fetched, the service's message and status code are
            // returned instead of the form.
            if (!response.IsSucceded) return ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            return PartialView(response.Response);
        }

        #endregion

        #region Save

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(RelativeTypesModel model)
        {
            // Saving requires RelativeTypes_Save regardless of which privilege opened the form.
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.RelativeTypes_Save)) return View(UnAuthorized);
            try
            {
                // Validation errors return at once with success false, and no service call is
                // made.
                if (!ModelState.IsValid) return Json(new { success = false, error = GetModelError() });
                var date = GetClientDateTime(DateTime.UtcNow);
                SST.Integration.Dto.WebApiResponse<RelativeTypesModel> response;
                // The code decides the operation: when present, it is both part of the model and
                // the key passed to EditRelativeType; when null, AddRelativeType is called.
                if (model.RelativeTypeCode != null)
                {
                    response = await _apiPersonlaService.EditRelativeType(model, model.RelativeTypeCode);
                }
                else
                {
                    response = await _apiPersonlaService.AddRelativeType(model);
                }

                // A "priorityExist" failure is answered with its CommonRes translation; other
                // failures go through ResponseFailedMessage with the status code.
                if (!response.IsSucceded && response.Message == "priorityExist")
                {
                    return Json(new { success = false, error = ResourceMessage<CommonRes>(response.Message) }, JsonRequestBehavior.AllowGet);
                }

                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // The logger is called through its full namespace here; the exception text is
                // stored and the action falls through to the general error.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Save  Relative Types Error");
            }
            return Json(new { success = false, error = ValidationMessageRes.GeneralError });
        }

        #endregion

        #region Delete

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            // RelativeTypes_Delete is checked before the service call, and a refused caller
            // receives the UnAuthorized view.
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.RelativeTypes_Delete)) return View(UnAuthorized);
            try
            {
                var response = await _apiPersonlaService.RemoveRelativeType(id);
                // Failure text for deletes is looked up in the OrganizationCategoryRes resources.
                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Delete Relative Types  Error");
            }

            return Json(new { success = false, error = ValidationMessageRes.GeneralError });
        }

        #endregion

        #region GetRelativeTypes

        /// <summary>
        /// Cached for 60 seconds, so the list may still hold removed or outdated entries until the
        /// entry expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetRelativeTypes()
        {
            var response = await _apiPersonlaService.GetRelativeTypesList();
            var result = response.Response;
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
