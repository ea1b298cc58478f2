/*
 * Serves the bus-direction screens of the Personal area. It provides an authorization-checked
 * index page, a paged grid read, an add/edit form, save and delete endpoints, and a cached list
 * for lookups. Every data operation is delegated to the injected IApiPersonalService. Each action
 * turns the service's WebApiResponse into a view, a partial view or a JSON object with success and
 * msg fields. The GET Save prepares the form that the POST Save later submits, and that POST adds
 * or edits depending only on whether the model carries a DirectionCode.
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
    public class BusDirectionsController : ERPWeb.Controllers.BaseController
    {
        /// <summary>
        /// The only dependency, supplied through the constructor; all reads and writes go through
        /// it.
        /// </summary>
        private readonly IApiPersonalService _apiPersonlaService;

        public BusDirectionsController(IApiPersonalService apiPersonlaService)
        {
            _apiPersonlaService = apiPersonlaService;
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // Uses the inherited check, while the other actions call
            // Helper.CommonHelper.CheckAuthorization with their own privilege codes.
            if (!CheckAuthorization((int)PersonalPrivileges.BusDirection))
                return View(UnAuthorized);
            return View();
        }

        #region BusDirections

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> BusDirections_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel searchModel)
        {
            // Kendo grid paging, sorting and filtering are translated into the paging request
            // inside the search model, so the service receives one object.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiPersonlaService.BusDirections_Read(searchModel);

            // A null payload becomes an empty page, so the grid shows no rows instead of failing
            // on null.
            var result = response.Response ?? new PagingResult<BusDirectionsModel>();
            // AllowGet is needed because MVC refuses to return JSON to GET requests otherwise.
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // A missing id means a new record and needs the add privilege; any id, such as 7,
            // needs the edit privilege and loads record 7.
            PersonalPrivileges privilegeCode = id == null ? PersonalPrivileges.BusDirection_Add : PersonalPrivileges.BusDirection_Edit;
            if (!Helper.CommonHelper.CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);

            if (id == null)
                return PartialView(new BusDirectionsModel());

            var response = await _apiPersonlaService.GetBusDirections(id);
            // On failure, the service message and status code go to ResponseFailedMessage, with
            // CommonRes as the resource class for the text.
            return response.IsSucceded ? PartialView(response.Response) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(BusDirectionsModel model)
        {
            // Posting needs the save privilege, whichever privilege opened the form.
            if (!Helper.CommonHelper.CheckAuthorization((int)PersonalPrivileges.BusDirection_Save))
                return View(UnAuthorized);

            try
            {
                // Validation errors are returned as JSON before any service call is made.
                if (ModelState.IsValid == false)
                    return Json(new { success = false, msg = GetModelError() });

                var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                WebApiResponse<BusDirectionsModel> response;

                // A non-null DirectionCode marks an existing record to edit under that code; a
                // null code adds a new one.
                if (model.DirectionCode != null)
                {
                    response = await _apiPersonlaService.EditBusDirections(model, model.DirectionCode);
                }
                else
                {
                    response = await _apiPersonlaService.AddBusDirections(model);
                }
                // The message "priorityExist" is used as a CommonRes resource key and returned as
                // a plain failure with localized text, bypassing ResponseFailedMessage.
                if (!response.IsSucceded && response.Message == "priorityExist")
                {
                    return Json(new { success = false, msg = this.ResourceMessage<CommonRes>(response.Message) }, JsonRequestBehavior.AllowGet);

                }


                return response.IsSucceded ? Json(new { success = true, msg = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                // Exceptions from the service calls are logged with their full text and fall
                // through to the generic error below; the authorization check sits outside the
                // try.
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.General, "Save BusDirections  Error");
            }
            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            if (!Helper.CommonHelper.CheckAuthorization((int)PersonalPrivileges.BusDirection_Delete))
                return View(UnAuthorized);

            try
            {
                var response = await _apiPersonlaService.RemoveBusDirections(id);

                // Failure text is looked up with OrganizationCategoryRes as the resource class.
                return response.IsSucceded ? Json(new { success = true, msg = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.General, "Delete BusDirections   Error");
            }
            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Output caching keeps this result for 60 seconds, so saved or deleted directions may take
        /// up to a minute to show in the list.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetBusDirectionss()
        {
            var response = await _apiPersonlaService.GetBusDirectionsList();
            var result = response.Response;
            // The payload is serialized as is; when Response is null the result carries no list.
            return Json(result, JsonRequestBehavior.AllowGet);
        }


        #endregion

    }
}
