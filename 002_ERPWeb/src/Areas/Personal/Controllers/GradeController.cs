/*
 * Serves the grade reference-data screen: an index view, a Kendo grid read endpoint, a partial
 * form for adding or editing, post handlers for save and delete, and a cached list for dropdowns.
 * Each action forwards to the injected personal API service and turns its WebApiResponse into a
 * view, partial view or JSON. Every action except GetGrade checks a privilege first. The form is
 * opened by GET Save, submitted to POST Save, and the grid reloads its rows through Grade_Read.
 */
using ERPWeb.Areas.Personal.Controllers;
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
    public class GradeController : BaseController
    {
        /// <summary>
        /// Set once by the constructor and shared by every action; all reads and writes for grades
        /// go through it.
        /// </summary>
        private readonly IApiPersonalService _apiPersonlaService;
        public GradeController(IApiPersonalService apiPersonlaService)
        {
            _apiPersonlaService = apiPersonlaService;
        }
        #region "اقسام مرجع"

        #region Views


        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // Users without GradeView get the UnAuthorized view instead of the page; this uses the
            // base controller's check rather than CommonHelper.
            if (!CheckAuthorization((int)PersonalPrivileges.GradeView)) return View(UnAuthorized);
            return View();
        }
        #endregion

        #region Create ,Edit , Remove, Read
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Grade_Read([DataSourceRequest]DataSourceRequest request, QuickSearchModel searchModel)
        {
            // The grid's paging state is converted and carried on searchModel, so the service
            // receives the search criteria and the paging in one object.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            WebApiResponse<PagingResult<GradeModel>> response = await _apiPersonlaService.Grade_Read(searchModel);
            // A call that returns no payload becomes an empty PagingResult, so the grid gets an
            // empty data set rather than null.
            PagingResult<GradeModel> result = response.Response ?? new PagingResult<GradeModel>();
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {

            // One action serves both modes: a supplied id means editing and needs GradeEdit, while
            // no id means adding and needs GradeAdd.
            PersonalPrivileges privilegeCode = id.HasValue ? PersonalPrivileges.GradeEdit : PersonalPrivileges.GradeAdd;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode)) return View(UnAuthorized);
            if (id == null)
            {
                // A new grade's form is prefilled with the next serial from the service, converted
                // to text because the model's Serial is a string.
                var Serial = await _apiPersonlaService.GetNextSerialGrade();
                return PartialView(new GradeModel { Serial = Serial.Response.ToString() });
            }
            else
            {
                var response = await _apiPersonlaService.GetGrade(id);
                // On failure, the service's message and status code become an error response
                // through CommonRes resources; on success the loaded grade fills the form.
                return !response.IsSucceded
                    ? ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode)
                    : PartialView(response.Response);

            }

        }



        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public async Task<ActionResult> Save(GradeModel model)
        {
            // A single GradeSave privilege covers both add and edit, unlike GET Save, which checks
            // them separately.
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.GradeSave)) return View(UnAuthorized);
            try
            {
                // Validation errors return as JSON with status false, so the form's script can
                // show them without a page reload.
                if (!ModelState.IsValid) return Json(new { status = false, msg = GetModelError() });
                DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

                WebApiResponse<GradeModel> response;
                // GradeCode picks the operation: when present the grade is edited under that code,
                // and when absent a new grade is added. Example: a post with GradeCode 5 calls
                // EditGrade(model, 5).
                if (model.GradeCode.HasValue)
                {
                    response = await _apiPersonlaService.EditGrade(model, model.GradeCode);
                }
                else
                {
                    response = await _apiPersonlaService.AddGrade(model);
                }
                // The "priorityExist" failure skips ResponseFailedMessage; its text is used as a
                // CommonRes resource key and returned in the same status/msg JSON shape as a
                // success.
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
                // Any exception from validation or the service call is logged in full, and the
                // client receives only the generic error message.
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Save  Grade Error");
                return Json(new { status = false, msg = ValidationMessageRes.GeneralError });
            }

        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.GradeRemove)) return View(UnAuthorized);
            try
            {
                var response = await _apiPersonlaService.RemoveGrade(id);
                // A failed delete formats the service's message with OrganizationCategoryRes
                // resources rather than CommonRes.
                return response.IsSucceded
                        ? Json(new { status = true, msg = ValidationMessageRes.DeleteSuccess })
                        : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);

            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Delete Grade  Error");
                return Json(new { status = false, msg = ValidationMessageRes.GeneralError });
            }
        }
        #endregion Create ,Edit , Remove, Read
        #endregion
        #region Apis
        /// <summary>
        /// Output caching holds the list for 60 seconds, so grades added or removed in that window
        /// may not appear in dropdowns until the cache expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetGrade()
        {
            var response = await _apiPersonlaService.GetGradeList();
            // The payload is passed through as is, without the empty fallback that Grade_Read
            // applies.
            var result = response.Response ;
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
