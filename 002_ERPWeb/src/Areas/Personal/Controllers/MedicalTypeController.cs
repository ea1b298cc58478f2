/*
 * Handles the medical-type reference list: a page view, a Kendo grid read endpoint, an add/edit
 * partial form, save and delete posts, and a cached list for other screens. Each action hands its
 * work to the personal API service and maps the WebApiResponse to a view or JSON result. Every
 * action except GetMedicalTypes checks a privilege before doing anything. Unlike the other
 * educational lists, a new medical type starts from an empty model with no serial fetched.
 */
using BLL.Base;
using ERPWeb.Areas.Personal.IServices;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.BasicData.Resources;
using Models.Common;
using Models.Personal;
using SSTArchitectureBase.Paging;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using SST.Integration.Dto;
namespace ERPWeb.Areas.Personal.Controllers
{
    public class MedicalTypeController : BaseController
    {
        /// <summary>
        /// Assigned only in the constructor; every action uses it to reach the medical-type API
        /// calls.
        /// </summary>
        private readonly IApiPersonalService _apiPersonlaService;
        public MedicalTypeController(IApiPersonalService apiPersonlaService)
        {
            _apiPersonlaService = apiPersonlaService;
        }
        #region "اقسام مرجع"

        #region Views


        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // Without MedicalTypeView the UnAuthorized view is shown; this goes through the base
            // controller's check, not CommonHelper.
            if (!CheckAuthorization((int)PersonalPrivileges.MedicalTypeView)) return View(UnAuthorized);
            return View();
        }
        #endregion

        #region Create ,Edit , Remove, Read
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> MedicalType_Read([DataSourceRequest]DataSourceRequest request, QuickSearchModel searchModel)
        {
            // The grid request's paging and sorting are converted and attached to the search model
            // before it is sent to the service.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiPersonlaService.MedicalType_Read(searchModel);
            // A missing response payload is replaced by an empty PagingResult, so the grid shows
            // no rows instead of failing on null.
            PagingResult<MedicalTypeModel> result = response.Response ?? new PagingResult<MedicalTypeModel>();
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {

            // Whether an id is present chooses the privilege: MedicalTypeEdit to open an existing
            // record, MedicalTypeAdd for a new one.
            PersonalPrivileges privilegeCode = id.HasValue ? PersonalPrivileges.MedicalTypeEdit : PersonalPrivileges.MedicalTypeAdd;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode)) return View(UnAuthorized);

            // With no id the form opens on a blank model, and no service call is made.
            if (!id.HasValue) return PartialView(new MedicalTypeModel());
            var response = await _apiPersonlaService.GetMedicalType(id);
            // A failed load returns the service's message and status code through CommonRes;
            // otherwise the fetched record fills the partial form.
            return !response.IsSucceded
                     ? ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode)
                     : PartialView(response.Response);

        }



        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public async Task<ActionResult> Save(MedicalTypeModel model)
        {
            // MedicalTypeSave guards both add and edit, so a user with only add or edit rights
            // from GET Save may still be refused here.
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.MedicalTypeSave)) return View(UnAuthorized);
            try
            {
                // Invalid input is reported as JSON with status false and the collected model
                // errors, and nothing is sent to the service.
                if (!ModelState.IsValid) return Json(new { status = false, msg = GetModelError() });
                DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

                WebApiResponse<MedicalTypeModel> response;
                // MedicalTypeCode decides between edit and add. For example, code 3 calls
                // EditMedicalType(model, 3), while a null code calls AddMedicalType(model).
                if (model.MedicalTypeCode.HasValue)
                {
                    response = await _apiPersonlaService.EditMedicalType(model, model.MedicalTypeCode);
                }
                else
                {
                    response = await _apiPersonlaService.AddMedicalType(model);
                }
                // A "priorityExist" failure is answered with that text looked up as a CommonRes
                // resource key, in the same status/msg JSON form as a success, instead of the
                // general failure response.
                if (!response.IsSucceded && response.Message == "priorityExist")
                {
                    return Json(new { status = false, msg = this.ResourceMessage<CommonRes>(response.Message) }, JsonRequestBehavior.AllowGet);

                }
                return response.IsSucceded
                        ? Json(new { status = true, msg = ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                // Exceptions are logged with their full text under the error category, and the
                // client sees only the generic error message.
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Save MedicalType  Error");
                return Json(new { status = false, msg = ValidationMessageRes.GeneralError });
            }

        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.MedicalTypeRemove)) return View(UnAuthorized);
            try
            {
                var response = await _apiPersonlaService.RemoveMedicalType(id);
                // A failed removal is reported with the service's message resolved through
                // OrganizationCategoryRes resources.
                return response.IsSucceded
                        ? Json(new { status = true, msg = ValidationMessageRes.DeleteSuccess })
                        : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);

            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Delete MedicalType   Error");
                return Json(new { status = false, msg = ValidationMessageRes.GeneralError });
            }
        }
        #endregion Create ,Edit , Remove, Read
        #endregion
        #region Apis
        /// <summary>
        /// The list is cached for 60 seconds, so changes to medical types can take up to a minute
        /// to reach callers of this endpoint.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetMedicalTypes()
        {
            var response = await _apiPersonlaService.GetMedicalTypeList();
            // The service payload is returned directly, so an unsuccessful call gives null JSON
            // rather than an empty list.
            var result = response.Response;
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
