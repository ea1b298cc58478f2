/*
 * Runs the university reference-data screen: the page view, a Kendo grid read endpoint, a partial
 * form used for both adding and editing, save and delete posts, and a cached list for selection
 * controls elsewhere. Each action delegates to the personal API service and turns its
 * WebApiResponse into a view or JSON. Every action except GetUniversity checks a privilege at its
 * start. Adding opens the form with the next serial already filled in.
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
    public class UniversityController : BaseController
    {
        /// <summary>
        /// Set by the constructor and used by every action to call the university endpoints of the
        /// API service.
        /// </summary>
        private readonly IApiPersonalService _apiPersonlaService;
        public UniversityController(IApiPersonalService apiPersonlaService)
        {
            _apiPersonlaService = apiPersonlaService;
        }
        #region "اقسام مرجع"

        #region Views


        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // The UnAuthorized view replaces the page when UniversityView is missing; this check
            // comes from the base controller, not CommonHelper.
            if (!CheckAuthorization((int)PersonalPrivileges.UniversityView)) return View(UnAuthorized);
            return View();
        }
        #endregion

        #region Create ,Edit , Remove, Read
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> University_Read([DataSourceRequest]DataSourceRequest request, QuickSearchModel searchModel)
        {
            // The grid's request is turned into a paging request and stored on searchModel, so the
            // service receives the search and the page window together.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiPersonlaService.University_Read(searchModel);
            // An absent payload becomes an empty PagingResult, which keeps the grid response well
            // formed when the service call fails.
            PagingResult<UniversityModel> result = response.Response ?? new PagingResult<UniversityModel>();
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {

            // GET Save opens both forms, so the privilege depends on id: UniversityEdit when it
            // has a value, UniversityAdd when it is null.
            PersonalPrivileges privilegeCode = id.HasValue ? PersonalPrivileges.UniversityEdit : PersonalPrivileges.UniversityAdd;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode)) return View(UnAuthorized);
            if (id == null)
            {
                // Before the add form opens, the service supplies the next serial, which the model
                // stores as a string.
                var Serial = await _apiPersonlaService.GetNextSerialUniversity();
                return PartialView(new UniversityModel { Serial = Serial.Response.ToString() });
            }
            else
            {
                var response = await _apiPersonlaService.GetUniversity(id);
                // When loading an existing university fails, the service's message and status code
                // are returned through CommonRes; otherwise the partial form shows the record.
                return !response.IsSucceded
                    ? ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode)
                    : PartialView(response.Response);

            }

        }



        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public async Task<ActionResult> Save(UniversityModel model)
        {
            // UniversitySave is the only privilege checked on submit, for both new and edited
            // records.
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.UniversitySave)) return View(UnAuthorized);
            try
            {
                // Failed validation returns the model errors as JSON with status false, before any
                // service call.
                if (!ModelState.IsValid) return Json(new { status = false, msg = GetModelError() });
                DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

                WebApiResponse<UniversityModel> response;
                // UniversityCode separates the two operations: with a value, for example 7,
                // EditUniversity(model, 7) is called; without one, AddUniversity(model) creates
                // the record.
                if (model.UniversityCode.HasValue)
                {
                    response = await _apiPersonlaService.EditUniversity(model, model.UniversityCode);
                }
                else
                {
                    response = await _apiPersonlaService.AddUniversity(model);
                }
                // The "priorityExist" failure is returned as status false JSON, with its text
                // looked up as a CommonRes resource key, instead of going through
                // ResponseFailedMessage.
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
                // Exceptions are written to the log with their full details, and the client
                // receives only the generic error message.
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Save  University Error");
                return Json(new { status = false, msg = ValidationMessageRes.GeneralError });
            }

        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.UniversityRemove)) return View(UnAuthorized);
            try
            {
                var response = await _apiPersonlaService.RemoveUniversity(id);
                // A failed removal is reported through OrganizationCategoryRes resources; a
                // successful one returns status true with the delete message.
                return response.IsSucceded
                    ? Json(new { status = true, msg = ValidationMessageRes.DeleteSuccess })
                    : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Delete University  Error");
                return Json(new { status = false, msg = ValidationMessageRes.GeneralError });
            }
        }
        #endregion Create ,Edit , Remove, Read
        #endregion
        #region Apis
        /// <summary>
        /// The result is output-cached for 60 seconds, so changes to universities may appear in
        /// this list up to a minute late.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetUniversity()
        {
            var response = await _apiPersonlaService.GetUniversityList();
            // The payload is serialized as returned, so a failed call yields null JSON rather than
            // an empty list.
            var result = response.Response;
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
