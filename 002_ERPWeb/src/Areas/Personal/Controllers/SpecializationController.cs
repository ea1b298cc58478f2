/*
 * Provides the specialization reference-data screen: the index page, a Kendo grid data source, a
 * partial form that adds or edits a record, save and delete posts, and a cached list used by other
 * forms. Each action passes its work to the personal API service and converts the WebApiResponse
 * into a view, partial view or JSON reply. Privilege checks run before anything else in every
 * action except GetSpecialization. A new record's form is seeded with the next serial from the
 * service.
 */
using ERPWeb.Areas.Personal.IServices;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using BLL.Base;
using SSTArchitectureBase.Paging;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.BasicData.Resources;
using Models.Personal.BasicData.Educational;
using System;
using System.Web.Mvc;
using Models.Common;
using System.Threading.Tasks;
using SST.Integration.Dto;

namespace ERPWeb.Areas.Personal.Controllers
{
    public class SpecializationController : BaseController
    {
        /// <summary>
        /// Holds the personal API service given to the constructor; all specialization reads and
        /// writes go through it.
        /// </summary>
        private readonly IApiPersonalService _apiPersonlaService;
        public SpecializationController(IApiPersonalService apiPersonlaService)
        {
            _apiPersonlaService = apiPersonlaService;
        }
        #region "اقسام مرجع"

        #region Views


        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // The page is replaced by the UnAuthorized view when SpecializationView is missing;
            // this uses the base controller's check.
            if (!CheckAuthorization((int)PersonalPrivileges.SpecializationView)) return View(UnAuthorized);
            return View();
        }
        #endregion

        #region Create ,Edit , Remove, Read
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Specialization_Read([DataSourceRequest]DataSourceRequest request, QuickSearchModel searchModel)
        {
            // Paging, sort and filter settings from the Kendo grid are translated and placed on
            // searchModel, so a single object carries both the criteria and the page request to
            // the service.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiPersonlaService.Specialization_Read(searchModel);
            // When the service returns no payload, an empty PagingResult is substituted so the
            // grid still receives a valid, empty result.
            PagingResult<SpecializationModel> result = response.Response ?? new PagingResult<SpecializationModel>();
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {

            // The presence of id selects the privilege: SpecializationEdit for an existing record,
            // SpecializationAdd for a new one.
            PersonalPrivileges privilegeCode = id.HasValue ? PersonalPrivileges.SpecializationEdit : PersonalPrivileges.SpecializationAdd;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode)) return View(UnAuthorized);
            if (id == null)
            {

                // For a new specialization the next serial is fetched first and placed, as a
                // string, in the blank model shown on the form.
                var Serial = await _apiPersonlaService.GetNextSerialSpecialization();
                return PartialView(new SpecializationModel { Serial = Serial.Response.ToString() });
            }
            else
            {
                var response = await _apiPersonlaService.GetSpecialization(id);
                // Loading an existing record either returns the service's failure message and
                // status code through CommonRes, or fills the partial form with the fetched
                // specialization.
                return !response.IsSucceded
                    ? ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode)
                    : PartialView(response.Response);

            }

        }



        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public async Task<ActionResult> Save(SpecializationModel model)
        {
            // Saving requires SpecializationSave whether the post adds or edits a record.
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.SpecializationSave)) return View(UnAuthorized);
            try
            {
                // Model-state errors go back as JSON with status false, and the service is not
                // called.
                if (!ModelState.IsValid) return Json(new { status = false, msg = GetModelError() });
                DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

                  WebApiResponse<SpecializationModel> response;
                  // SpecializationCode chooses the operation: a value means edit under that code,
                  // for example 12 calls EditSpecialization(model, 12), and null means add.
                  if (model.SpecializationCode.HasValue)
                  {
                      response = await _apiPersonlaService.EditSpecialization(model, model.SpecializationCode);
                  }
                  else
                  {
                      response = await _apiPersonlaService.AddSpecialization(model);
                  }
                  // The "priorityExist" failure gets its own reply: the text is used as a
                  // CommonRes resource key and returned as status false, bypassing
                  // ResponseFailedMessage.
                  if (!response.IsSucceded && response.Message == "priorityExist")
                  {
                       return Json(new { status = false, msg = this.ResourceMessage<CommonRes>(response.Message) }, JsonRequestBehavior.AllowGet);

                  }
                // Any other result is a success message, or the service's message and status code
                // formatted through CommonRes.
                return response.IsSucceded
                        ? Json(new { status = true, msg = ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                // Exceptions from validation or the service are logged in full, and only the
                // generic error message is returned to the client.
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Save  Specialization Error");
                return Json(new { status = false, msg = ValidationMessageRes.GeneralError });
            }

        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.SpecializationRemove)) return View(UnAuthorized);
            try
            {
                var response = await _apiPersonlaService.RemoveSpecialization(id);
                // A failed removal formats the service's message through OrganizationCategoryRes
                // resources.
                return response.IsSucceded
                        ? Json(new { status = true, msg = ValidationMessageRes.DeleteSuccess })
                        : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);

            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Delete Specialization  Error");
                return Json(new { status = false, msg = ValidationMessageRes.GeneralError });
            }
        }
        #endregion Create ,Edit , Remove, Read
        #endregion
        #region Apis
        /// <summary>
        /// Responses are cached for 60 seconds, so a newly added specialization may not be listed
        /// until the cache entry expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetSpecialization()
        {
            var response = await _apiPersonlaService.GetSpecializationList();
            // The response payload is serialized unchanged, with no empty fallback.
            var result = response.Response;
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
