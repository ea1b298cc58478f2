/*
 * Serves the health ID type screens: an index page, paged grid data, a create/edit form, save,
 * delete and a plain list. Each action forwards to the injected personal API service and turns its
 * WebApiResponse into a view, partial view or JSON result. Actions that change or show records
 * check a privilege first and return the unauthorized view when it is missing. Save and Delete
 * catch exceptions, log them and answer with a general error JSON.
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
    public class HealthIDTypeController : BaseController
    {


        /// <summary>
        /// Injected service that carries all reads and writes; the controller keeps no other state
        /// between requests.
        /// </summary>
        private readonly IApiPersonalService _apiPersonlaService;


        /// <summary>
        /// ctor
        /// </summary>
        public HealthIDTypeController(IApiPersonalService apiPersonlaService)
        {
            _apiPersonlaService = apiPersonlaService;
        }

        #region HealthIDType




        #region Index
        /// <summary>
        /// read all 
        /// </summary>
        /// <returns>index page</returns>
        [SSTAuthorizationActionFilterBefore()]
        [Audit]
        public ActionResult Index()
        {
            // Only the read privilege is checked here; the grid rows arrive later through
            // HealthIDType_Read.
            if (!CheckAuthorization((int)PersonalPrivileges.ReadHealthIDType))
                return View(UnAuthorized);

            return View();
        }
        #endregion

        #region HealthIDType_Read
        [SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> HealthIDType_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel searchModel)
        {
            // Maps the Kendo grid request (page, size, sort, filters) onto the search model, so it
            // must happen before the service call.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiPersonlaService.HealthIDType_Read(searchModel);
            // A null payload becomes an empty paging result, so the grid receives an empty page
            // instead of null.
            var result = response.Response ?? new PagingResult<HealthIDTypeModel>();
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
            // The presence of an id chooses the privilege: Save(5) needs the update privilege,
            // while Save() needs the create privilege.
            PersonalPrivileges privilegeCode = id.HasValue ?
                              PersonalPrivileges.UpdateHealthIDType
                            : PersonalPrivileges.CreateHealthIDType;

            if (!CommonHelper.CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);

            if (!id.HasValue)
            {
                // With no id, the form gets a blank model and the service is not called.
                return PartialView(new HealthIDTypeModel());
            }
            var response = await _apiPersonlaService.GetHealthIDType(id);
            // On failure, the service message and status code are passed to ResponseFailedMessage
            // instead of rendering the form.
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
        public async Task<ActionResult> Save(HealthIDTypeModel model)
        {
            // The posted save checks one write privilege, whether it adds or edits.
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.WriteHealthIDType))
                return View(UnAuthorized);

            try
            {
                // Validation errors return as JSON with success false before any service call.
                if (!ModelState.IsValid)
                    return Json(new { success = false, message = GetModelError() });

                var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                WebApiResponse<HealthIDTypeModel> response;
                // A non-null HealthIDTypeCode marks an existing record and is also passed as its
                // key; null means a new record.
                if (model.HealthIDTypeCode != null)
                {
                    response = await _apiPersonlaService.EditHealthIDType(model, model.HealthIDTypeCode);
                }
                else
                {
                    response = await _apiPersonlaService.AddHealthIDType(model);
                }


                // The "priorityExist" failure is looked up in CommonRes resources and returned as
                // success false; every other failure takes the general ResponseFailedMessage path
                // below.
                if (!response.IsSucceded && response.Message == "priorityExist")
                {
                    return Json(new { success = false, message = ResourceMessage<CommonRes>(response.Message) }, JsonRequestBehavior.AllowGet);
                }
                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess })
                    : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception exp)
            {
                // The exception is logged and not rethrown, so control falls through to the
                // general error response.
                BLL.Base.LogInterface.WriteLog(exp.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Save HealthIDType  Error");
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
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.DeleteHealthIDType))
                return View(UnAuthorized);
            try
            {
                // The service result decides between the success message and a failed message
                // built from the service message and status code.
                var response = await _apiPersonlaService.RemoveHealthIDType(id);

                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.DeleteSuccess })
                        : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception exp)
            {
                // As in Save, the exception is logged and the general error JSON below is
                // returned.
                BLL.Base.LogInterface.WriteLog(exp.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Delete HealthIDType   Error");
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }
        #endregion

        #endregion
        #region GetHealthIDType
        /// <summary>
        /// get all HealthIDType
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetHealthIDType()
        {
            // Because of the OutputCache attribute, this list can stay cached for 60 seconds, so
            // recent changes may not show until the cache expires.
            var response = await _apiPersonlaService.GetHealthIDTypeList();
            // The service payload is serialized as is, without the empty fallback used by the grid
            // read.
            IList<HealthIDTypeModel> result = response.Response;
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
