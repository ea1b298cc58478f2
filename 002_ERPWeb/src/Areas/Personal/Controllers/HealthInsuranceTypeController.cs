/*
 * Manages health insurance types in the Personal area: a page, a paged Kendo grid read, a create
 * or edit partial, and save and delete actions that answer in JSON. Every read and write passes
 * through IApiPersonalService, and each action first checks a NormalStopG-named PersonalPrivileges
 * code. The form partial also receives a family list through ViewBag from CommonHelper, needed
 * whether the form creates or edits. GetHealthInsuranceType provides the full list for lookups,
 * output-cached for 60 seconds.
 */
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Personal;
using SSTArchitectureBase.Paging;
using AutoMapper;
using ERPWeb.Areas.Personal.IServices;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using System.Web.SessionState;
using Kendo.Mvc.Extensions;
using BLL.Common;
using ERPWeb.Helper;
using ERPWeb.Controllers;
using Models.Base.Resources;
using Models.Personal.Resources;
using System.Drawing.Printing;
using Models.Common;
using BLL.Personal;
using Models.Common.Resources;
using Models.BasicData.Resources;

namespace ERPWeb.Areas.Personal.Controllers
{
    public class HealthInsuranceTypeController : BaseController
    {


        /// <summary>
        /// The only state the controller holds; injected once and read by every action.
        /// </summary>
        private readonly IApiPersonalService _apiPersonlaService;


        /// <summary>
        /// ctor
        /// </summary>
        public HealthInsuranceTypeController(IApiPersonalService apiPersonlaService)
        {
            _apiPersonlaService = apiPersonlaService;
        }

        #region HealthInsuranceType




        #region Index
        /// <summary>
        /// read all 
        /// </summary>
        /// <returns>index page</returns>
        [SSTAuthorizationActionFilterBefore()]
        [Audit]
        public ActionResult Index()
        {
            // The page is shown only to users holding ReadNormalStopG; others receive the
            // UnAuthorized view.
            if (!CheckAuthorization((int)PersonalPrivileges.ReadNormalStopG))
                return View(UnAuthorized);



            return View();
        }
        #endregion

        #region HealthInsuranceType_Read
        [SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> HealthInsuranceType_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel searchModel)
        {
            // Kendo's paging, sorting and filter request is converted and stored on the search
            // model so the service can return only the requested page.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiPersonlaService.HealthInsuranceType_Read(searchModel);
            // A missing Response becomes an empty paging result, so the grid still gets a
            // well-formed reply.
            var result = response.Response ?? new PagingResult<HealthInsuranceTypeModel>();
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }
        #endregion


        #region Save
        /// <summary>
        ///  view save page
        /// </summary>
        /// <returns>save page</returns>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // Editing, when an id is given, needs UpdateNormalStopG; creating, with no id, needs
            // CreateNormalStopG.
            PersonalPrivileges privilegeCode = id.HasValue ?
                              PersonalPrivileges.UpdateNormalStopG
                            : PersonalPrivileges.CreateNormalStopG;

            if (!CommonHelper.CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);


            // The family list is loaded before the id branch, so the partial has it for both new
            // and existing records.
            var healthInsuranceTypeFamily = ERPWeb.Helper.CommonHelper.GetHealthInsuranceTypeFamily();
            ViewBag.healthInsuranceTypeFamily = healthInsuranceTypeFamily;
            if (!id.HasValue)
            {
                // A new, empty model has no HealthInsuranceTypeCode, which steers the later POST
                // to the add path.
                return PartialView(new HealthInsuranceTypeModel());
            }
            var response = await _apiPersonlaService.GetHealthInsuranceType(id);
            // If loading fails, the service's message and status code become an error result
            // worded through CommonRes.
            return response.IsSucceded ? PartialView(response.Response) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
        }
        #endregion

        #region Save

        /// <summary>
        /// save model
        /// </summary>
        /// <param name="model">Save Model</param>
        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public async Task<ActionResult> Save(HealthInsuranceTypeModel model)
        {
            // A single WriteNormalStopG privilege covers both insert and update on post.
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.WriteNormalStopG))
                return View(UnAuthorized);

            try
            {
                // Model errors are returned as JSON with success false before the service is
                // called.
                if (!ModelState.IsValid)
                    return Json(new { success = false, message = GetModelError() });

                var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                WebApiResponse<HealthInsuranceTypeModel> response;
                // With a HealthInsuranceTypeCode the record is edited under that code; without one
                // a new record is added. An edit form that omits the code would therefore add a
                // duplicate.
                if (model.HealthInsuranceTypeCode != null)
                {
                    response = await _apiPersonlaService.EditHealthInsuranceType(model, model.HealthInsuranceTypeCode);
                }
                else
                {
                    response = await _apiPersonlaService.AddHealthInsuranceType(model);
                }


                // The priorityExist failure gets its own CommonRes-resourced JSON reply; other
                // failures go to ResponseFailedMessage.
                if (!response.IsSucceded && response.Message == "priorityExist")
                {
                    return Json(new { success = false, message = ResourceMessage<CommonRes>(response.Message) }, JsonRequestBehavior.AllowGet);
                }
                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess })
                    : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception exp)
            {
                // The exception is logged, then the method continues to the GeneralError reply
                // below.
                BLL.Base.LogInterface.WriteLog(exp.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Save Health Insurance Type  Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }
        #endregion

        #region Delete     

        /// <summary>
        ///  delete entity
        /// </summary>
        /// <returns>true when delete with success </returns>
        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.DeleteNormalStopG))
                return View(UnAuthorized);
            try
            {
                // Removal is keyed by the grid row's integer id.
                var response = await _apiPersonlaService.RemoveHealthInsuranceType(id);

                // A failed delete is worded through OrganizationCategoryRes resources.
                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.DeleteSuccess })
                        : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception exp)
            {
                // Logs the failure and continues to the generic error JSON so the client still
                // gets a success/message object.
                BLL.Base.LogInterface.WriteLog(exp.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Delete Health Insurance Type   Error");
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }
        #endregion

        #endregion


        #region GetHealthInsuranceType
        /// <summary>
        /// get all HealthInsuranceType
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetHealthInsuranceType()
        {
            // With OutputCache at 60 seconds, changes to insurance types can take up to a minute
            // to appear in this list.
            var response = await _apiPersonlaService.GetHealthInsuranceTypeList();
            IList<HealthInsuranceTypeModel> result = response.Response;
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion

    }
}
