/*
 * Manages guest records through the basic data API service. Index shows the page and Guest_Read
 * feeds a Kendo grid. The GET Save renders an add or edit dialog, and the POST Save and Delete
 * write changes. The constructor stores this screen's menu code in session, and each write checks
 * an extra privilege code before calling the service. Responses are JSON with a status and
 * message, and service failures go through ResponseFailedMessage.
 */
using BLL.Base;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base.Resources;
using Models.BasicData;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using System.Threading.Tasks;
using static ERPWeb.Helper.CommonHelper;

namespace ERPWeb.Areas.BasicData.Controllers
{
    public class GuestController : BaseController
    {
        #region Fields
        private readonly IApiBasicDataService _apiBasicDataService;

        #endregion

        #region Ctor

        public GuestController(IApiBasicDataService apiBasicDataService)
        {
            _apiBasicDataService = apiBasicDataService;
            // Needs a live request session, because HttpContext.Current is null outside a request.
            System.Web.HttpContext.Current.Session["CurrentMenuCode"] = ((int)global::Models.WorkFlow.WorkFlowMenuIdsEnum.ManageGuestMenuId).ToString();
        }
        #endregion

        #region Methods

        /// <returns>Page</returns>
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Method to read all  Guest from the respective table.
        /// </summary>
        /// <param name="request">Data source request coming from the grid request of latest telrik library.</param>
        /// <returns>Json with record to show on views</returns>>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Guest_Read([DataSourceRequest] DataSourceRequest request)
        {
            WebApiResponse<IList<GuestModel>> response = await _apiBasicDataService.GetGuest();
            // A failed read returns the service's message and status code through
            // ResponseFailedMessage with CommonRes, instead of grid data.
            if (!response.IsSucceded)
            {
                return ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }

            var result = response.Response;

            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Action method responsible for rendering the modal/dialog box
        /// for the Add/Edit operation of Guest, via AJAX call.
        /// It is also being invoked from view edit button of Guest.
        /// </summary>
        /// <param name="id">Id may of value or not.</param>
        /// <returns>Model and view</returns>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            GuestModel model;
            // A supplied id loads the existing guest for editing, and a missing id gives an empty
            // model for adding. A failed load returns before any view is rendered.
            if (id.HasValue)
            {

                WebApiResponse<GuestModel> response = await _apiBasicDataService.GetGuest((int)id);
                if (!response.IsSucceded)
                {
                    return ResponseFailedMessage(response.Message, response.StatusCode);
                }
                model = response.Response;
            }
            else
            {
                model = new GuestModel();
            }
            return PartialView(model);
        }


        /// <summary>
        /// Method save/update the data on Save event.
        /// </summary>
        /// <param name="model">Param of type GuestModel.</param>
        /// <returns>Json result with success or error.</returns>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(GuestModel model)
        {
            // When CheckAuthorization(4029) fails, the caller gets the UnAuthorized view instead
            // of the JSON the dialog otherwise receives.
            if (!CheckAuthorization(4029))
            {
                return View(UnAuthorized);
            }
            try
            {
                // Validation errors are returned in the JSON message before any service call.
                if (!ModelState.IsValid)
                    return Json(new { status = false, message = GetModelError() });

                var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                WebApiResponse<GuestModel> response;
                // A GuestCode value means an existing guest and selects EditGuest, while a null
                // GuestCode adds a new guest. The dialog must therefore carry GuestCode through to
                // the post for an edit to happen.
                if (model.GuestCode.HasValue)
                {
                    response = await _apiBasicDataService.EditGuest(model, model.GuestCode);
                }
                else
                {
                    response = await _apiBasicDataService.AddGuest(model);
                }

                // The service's priorityExist message is looked up as a CommonRes resource key and
                // returned as a localized message. It does not go through ResponseFailedMessage
                // with the status code.
                if (!response.IsSucceded && response.Message == "priorityExist")
                {
                    return Json(new { status = false, message = ResourceMessage<CommonRes>(response.Message) }, JsonRequestBehavior.AllowGet);
                }

                return response.IsSucceded ? Json(new { status = true, message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Database, "Save Guest 12% Error");
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Method to delete the Guest
        /// </summary>
        /// <param name="id">Param of type int.</param>
        /// <returns>Json with success or error.</returns>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            // Deletion checks privilege code 4028, which is separate from the code checked for
            // saving.
            if (!CheckAuthorization(4028))
            {
                return View(UnAuthorized);
            }


            try
            {
                WebApiResponse<bool> response = await _apiBasicDataService.RemoveGuest(id);

                // Only a successful response yields DeleteSuccess. Failures carry the service's
                // message and status code.
                return response.IsSucceded ? Json(new { status = true, message = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Database, "Delete Guest 12%  Error");
            }

            // Reached only after an exception is logged.
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }


        #endregion
    }
}
