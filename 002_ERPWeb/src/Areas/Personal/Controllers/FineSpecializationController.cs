/*
 * Serves the fine specialization screen: an index view, a grid read endpoint, an add/edit form,
 * save and delete posts, and a cached lookup list. Every action forwards to the injected personal
 * API service. The read endpoint turns the grid's request into a paging request and turns the
 * service's paging result back into a grid result. Save and Delete answer with JSON carrying a
 * success flag and a message or error. Whether a save adds or edits depends on whether the model
 * carries a FineSpecializationCode.
 */
using ERPWeb.Areas.Personal.IServices;
using Models.Base.Resources;
using Models.Personal;
using System.Web.Mvc;
using System;
using BLL.Base;
using Kendo.Mvc.UI;
using Models.Base;
using ERPWeb.Helper;
using System.Threading.Tasks;
using ERPWeb.Controllers;
using Models.BasicData.Resources;

namespace ERPWeb.Areas.Personal.Controllers
{
    public class FineSpecializationController : BaseController
    {

        /// <summary>
        /// One service instance, supplied by the constructor and shared by every action; all reads
        /// and writes pass through it.
        /// </summary>
        private readonly IApiPersonalService _apiPersonlaService;


        public FineSpecializationController(IApiPersonalService apiPersonlaService)
        {
            _apiPersonlaService = apiPersonlaService;
        }
        #region Index 
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }


        #endregion




        #region Read
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> FineSpecialization_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel searchModel)
        {
            // The grid's request is converted to the service's paging form and attached to the
            // search model, so quick-search input and paging reach the service as one object.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiPersonlaService.FineSpecialization_Read(searchModel);
            var result = response.Response;
            // When the service returns no page, an empty PagingResult is used so the grid gets an
            // empty data set rather than a null.
            if (result == null)
            {
                result = new SSTArchitectureBase.Paging.PagingResult<FineSpecializationModel>();
            }
            // AllowGet lets MVC serialize JSON in answer to a GET; without it a GET read would be
            // refused.
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }


        #endregion


        #region Add Partial && Edit Partial
        [SSTAuthorizationActionFilterBefore]

        public async Task<ActionResult> Save(int? id)
        {
            // No id means a new record, so the form starts with the next serial the service
            // proposes.
            if (!id.HasValue)
            {
                var Serial = await _apiPersonlaService.GetNextSerialFineSpecialization();
                var fineSpecializationModel = new FineSpecializationModel();
                fineSpecializationModel.Serial = Serial.Response.ToString();
                return PartialView(fineSpecializationModel);
            }
            var response = await _apiPersonlaService.GetFineSpecialization(id);
            // If the fetch fails, the service's message and status code go back through
            // ResponseFailedMessage with the CommonRes resources instead of an empty form.
            if (!response.IsSucceded) return ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            return PartialView(response.Response);
        }

        #endregion


        #region Save
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]

        public async Task<ActionResult> Save(FineSpecializationModel model)
        {
            // The privilege is checked inside the action as well as by the filter attribute; a
            // refused caller gets the UnAuthorized view, not JSON.
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.FineSpecialization_Save)) return View(UnAuthorized);
            try
            {
                // Invalid input stops here, before any service call, and the collected model
                // errors are returned.
                if (!ModelState.IsValid) return Json(new { success = false, error = GetModelError() });
                var date = GetClientDateTime(DateTime.UtcNow);
                SST.Integration.Dto.WebApiResponse<FineSpecializationModel> response;

                // A non-null code marks an existing record and is passed as the key for the edit;
                // a null code means the record is added.
                if (model.FineSpecializationCode != null)
                {
                    response = await _apiPersonlaService.EditFineSpecialization(model, model.FineSpecializationCode);
                }
                else
                {
                    response = await _apiPersonlaService.AddFineSpecialization(model);
                }

                // Only the "priorityExist" failure is translated through the CommonRes resources
                // into a readable error here; other failures take the general path below.
                if (!response.IsSucceded && response.Message == "priorityExist")
                {
                    return Json(new { success = false, error = ResourceMessage<CommonRes>(response.Message) }, JsonRequestBehavior.AllowGet);
                }

                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // The exception is logged in full and control falls through to the general error
                // JSON, so the client still receives a JSON answer.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save  Fine Specialization Error");
            }
            return Json(new { success = false, error = ValidationMessageRes.GeneralError });
        }

        #endregion


        #region Delete
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]

        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _apiPersonlaService.RemoveFineSpecialization(id);
                // Failure messages for deletes are resolved against the OrganizationCategoryRes
                // resources, not CommonRes.
                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete Fine Specialization  Error");
            }

            return Json(new { success = false, error = ValidationMessageRes.GeneralError });
        }


        #endregion
        /// <summary>
        /// The list is cached for 60 seconds, so changes from Save or Delete may not appear here
        /// until the entry expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetFineSpecialization()
        {
            var response = await _apiPersonlaService.GetFineSpecializationList();
            var result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }

    }
}
