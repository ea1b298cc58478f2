/*
 * Serves the guest screens of the Personal area. It provides an authorization-checked index page,
 * a paged grid read, an add/edit form, save and delete endpoints, and a cached list for lookups.
 * All data access is delegated to the injected IApiPersonalService, and each WebApiResponse
 * becomes a view, a partial view or a JSON object with success and msg fields. The GET Save
 * prepares the form, and the POST Save adds or edits depending only on whether GuestCode is set.
 */
using System;
using BLL.Base;
using Kendo.Mvc.UI;
using ERPWeb.Helper;
using System.Web.Mvc;
using Models.Base.Resources;
using Models.Base;
using Models.BasicData;
using SSTArchitectureBase.Paging;
using Models.BasicData.Resources;
using System.Threading.Tasks;
using Models.Personal;
using ERPWeb.Areas.Personal.IServices;
using SST.Integration.Dto;


namespace ERPWeb.Areas.Personal.Controllers
{
    public class GuestController : ERPWeb.Controllers.BaseController
    {
        /// <summary>
        /// The only dependency, supplied through the constructor; all reads and writes go through
        /// it.
        /// </summary>
        private readonly IApiPersonalService _apiPersonlaService;

        public GuestController(IApiPersonalService apiPersonlaService)
        {
            _apiPersonlaService = apiPersonlaService;
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // Uses the inherited check, while the other actions call
            // Helper.CommonHelper.CheckAuthorization with specific privilege codes.
            if (!CheckAuthorization((int)PersonalPrivileges.Guest))
                return View(UnAuthorized);
            return View();
        }


        #region Guest

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Guest_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel searchModel)
        {
            // Grid paging, sorting and filtering are carried into the search model so the service
            // receives one request object.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiPersonlaService.Guest_Read(searchModel);

            // A null payload is replaced by an empty page so the grid renders zero rows.
            var result = response.Response ?? new PagingResult<GuestModel>();
            // AllowGet is needed because the grid reads with GET and MVC blocks JSON on GET
            // otherwise.
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // No id means add and needs the add privilege; an id such as 4 means editing guest 4
            // and needs the edit privilege.
            PersonalPrivileges privilegeCode = id == null ? PersonalPrivileges.Guest_Add : PersonalPrivileges.Guest_Edit;
            if (!Helper.CommonHelper.CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);

            if (id == null)
                return PartialView(new GuestModel());

            var response = await _apiPersonlaService.GetGuest(id);
            // A failed load is answered by ResponseFailedMessage with CommonRes as the resource
            // class.
            return response.IsSucceded ? PartialView(response.Response) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(GuestModel model)
        {
            // Submitting needs the save privilege, independent of how the form was opened.
            if (!Helper.CommonHelper.CheckAuthorization((int)PersonalPrivileges.Guest_Save))
                return View(UnAuthorized);

            try
            {
                // Invalid input is reported as JSON before the service is called.
                if (ModelState.IsValid == false)
                    return Json(new { success = false, msg = GetModelError() });

                var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                WebApiResponse<GuestModel> response;

                // A non-null GuestCode edits the existing guest under that code; null adds a new
                // guest.
                if (model.GuestCode != null)
                {
                    response = await _apiPersonlaService.EditGuest(model, model.GuestCode);
                }
                else
                {
                    response = await _apiPersonlaService.AddGuest(model);
                }
                // The failure message "priorityExist" is turned into localized CommonRes text and
                // returned directly, skipping ResponseFailedMessage.
                if (!response.IsSucceded && response.Message == "priorityExist")
                {
                    return Json(new { success = false, msg = this.ResourceMessage<CommonRes>(response.Message) }, JsonRequestBehavior.AllowGet);

                }


                return response.IsSucceded ? Json(new { success = true, msg = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                // Exceptions from the service calls are logged in full and answered by the generic
                // error JSON below.
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.General, "Save Guest 12% Error");
            }
            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            if (!Helper.CommonHelper.CheckAuthorization((int)PersonalPrivileges.Guest_Delete))
                return View(UnAuthorized);

            try
            {
                var response = await _apiPersonlaService.RemoveGuest(id);

                // Failure text is looked up with OrganizationCategoryRes as the resource class.
                return response.IsSucceded ? Json(new { success = true, msg = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.General, "Delete Guest 12%  Error");
            }
            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Output caching keeps this list for 60 seconds, so guest changes may take up to a minute
        /// to appear.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetGuests()
        {
            var response = await _apiPersonlaService.GetGuestList();
            var result = response.Response;
            // The payload is returned unchanged; a null Response produces a result with no list.
            return Json(result, JsonRequestBehavior.AllowGet);
        }


        #endregion

    }
}
