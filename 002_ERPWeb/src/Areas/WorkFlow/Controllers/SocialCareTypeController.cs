/*
 * Manages social care types through the workflow API: a grid listing, a create/edit form, delete,
 * and a cached full list. The grid read converts Kendo's request into the service's paging request
 * and converts the paged result back. GET Save either loads an existing type or builds a new one
 * with one detail row per level. POST Save edits when a code is present and adds otherwise. Failed
 * API responses go through ResponseFailedMessage, and exceptions are logged and turned into a
 * general-error JSON reply.
 */
using BLL.Base;
using BLL.Personal;
using ERPWeb.Controllers;
using Kendo.Mvc;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Personal;
using Models.WorkFlow;
using Models.Common;
using Models.WorkFlow.ApiDto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class SocialCareTypeController : BaseController
    {
        #region Properties

        private readonly IApiWorkFlowService _apiWorkFlowService;

        #endregion
        #region Constructors
        public SocialCareTypeController(IApiWorkFlowService apiWorkFlowAcademicService)
        {
            _apiWorkFlowService = apiWorkFlowAcademicService;
        }
        #endregion

        #region Index
        // GET: /WorkFlow/SocialCareType/

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> SocialCareType_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel searchModel)
        {
            // The grid's paging, sorting and filtering state is converted for the service, and the
            // paged result is converted back to a DataSourceResult.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var pagedResult = await _apiWorkFlowService.GetSocialCareType_Read(searchModel);
            var result = pagedResult.Response;

            // A null result becomes an empty PagingResult, so the grid shows no rows instead of
            // failing.
            if (result == null)
            {
                result = new SSTArchitectureBase.Paging.PagingResult<SocialCareTypeModel>();
            }

            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        #endregion
        #region Save
        // GET: /WorkFlow/SocialCareType/Save

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // Levels are fetched even when editing; on failure the list is empty, so a new model
            // gets no detail rows.
            var levelesResponse = await _apiWorkFlowService.GetLeveles();
            var levelesList = levelesResponse.IsSucceded ? levelesResponse.Response : new List<LevelModel>();

            SocialCareTypeModel model;
            if (id != null)
            {
                var response = await _apiWorkFlowService.GetSocialCareType(id);
                // When loading an existing type fails, the failure reply is returned and no form
                // is rendered.
                if (!response.IsSucceded)
                    return ResponseFailedMessage(response.Message, response.StatusCode);

                model = response.Response;
            }
            else
            {
                model = new SocialCareTypeModel();
                // Builds one detail row per level, named from Arabic_Name when the current
                // language is Arabic and from Name otherwise; three levels give three rows.
                model.SocialCareTypeDetialsNavigation = levelesList.Select(x => new SocialCareTypeDetialsModel { LevelCode = (int)x.LevelCode, LevelName = CurrentLanguage == Languages.Arabic ? x.Arabic_Name : x.Name }).ToList();
            }
            // Ajax calls get the form as a partial view; normal navigation gets the full page.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }


        // Post: /WorkFlow/SocialCareType/Save

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(SocialCareTypeModel model)
        {
            // An invalid model returns its validation errors as JSON without calling the service.
            if (!ModelState.IsValid) return Json(new { status = false, message = GetModelError() });
            try
            {
                // A non-null SocialCareTypeCode means the type already exists and is edited; a
                // null code adds a new one.
                if (model.SocialCareTypeCode != null)
                {
                    var response = await _apiWorkFlowService.EditSocialCareType(model, model.SocialCareTypeCode);
                    return response.IsSucceded ? 
                        Json(new { status = true, message = Models.Base.Resources.ValidationMessageRes.SaveSuccess }) : 
                        ResponseFailedMessage(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiWorkFlowService.AddSocialCareType(model);
                    return response.IsSucceded ?
                        Json(new { status = true, message = Models.Base.Resources.ValidationMessageRes.SaveSuccess }) :
                        ResponseFailedMessage(response.Message, response.StatusCode);
                    
                }
            }
            catch (Exception ex)
            {
                // After logging, execution falls through to the general-error reply below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Social Care Type Error");
            }
            return Json(new { status = false, message = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }
        #endregion
        #region Delete

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Follows the same reply pattern as Save: success message, passed-through API
                // failure, or a logged exception ending in the general error.
                var response = await _apiWorkFlowService.RemoveSocialCareType(id);

                return response.IsSucceded ?
                    Json(new { status = true, message = Models.Base.Resources.ValidationMessageRes.DeleteSuccess }) :
                    ResponseFailedMessage(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Social Care Type Error");
            }
            return Json(new { status = false, message = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }
        #endregion

        #region GetSocialCareType
        /// <summary>
        /// Output is cached for 60 seconds, so additions or deletions may not show in this list
        /// until the cache expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetSocialCareType()
        {
            var response = await _apiWorkFlowService.GetSocialCareType();

            if (!response.IsSucceded)
                return ResponseFailedMessage(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
        #endregion

    }
}
