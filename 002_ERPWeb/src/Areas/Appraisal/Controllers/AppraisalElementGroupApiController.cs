/*
 * Handles appraisal element groups: an index view, a paged grid read, a full group list, and add,
 * edit and delete actions, all backed by IApiAppraisalService. The GET Save checks the add or edit
 * privilege depending on whether an id is given, and loads the group when one is. The POST Save
 * checks a separate save privilege, then edits when AppraisalElementGroupCode is set and adds when
 * it is null. Save and Delete log any exception and return a general error as JSON.
 */
using BLL.Base;
using ERPWeb.Areas.Appraisal.IServices;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.Appraisal;
using Models.Base;
using Models.Base.Resources;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    public class AppraisalElementGroupApiController : BaseController
    {
        #region Objects

        private readonly IApiAppraisalService _apiAppraisalService;

        #endregion Objects

        #region Constructor

        public AppraisalElementGroupApiController(IApiAppraisalService apiAppraisalService)
        {
            _apiAppraisalService = apiAppraisalService;
        }

        #endregion Constructor

        #region Index

        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.SearchAppraisalElementGroup))
                return View(UnAuthorized);

            return View();
        }

        #endregion Index

        #region Methods

        public async Task<ActionResult> AppraisalElementGroup_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // Only the paging state is taken from the Kendo request; the quick-search fields pass
            // through as posted.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiAppraisalService.GetAppraisalElementGroupsSearch(search);

            return GetJsonResultFromResponsePagingResult(response);
        }

        public async Task<ActionResult> Save(int? id)
        {
            // A null id asks for the add privilege, and any id asks for the edit privilege.
            var privilegeCode = id == null ? AppraisalPrivileges.AddAppraisalElementGroup : AppraisalPrivileges.EditAppraisalElementGroup;

            if (!CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);

            var model = new AppraisalElementGroupModel();
            if (id != null)
            {

                var response = await _apiAppraisalService.GetAppraisalElementGroup(id.GetValueOrDefault());
                // If the lookup fails, the form opens blank instead of reporting the failure.
                model = response.IsSucceded ? response.Response : new AppraisalElementGroupModel();                
            }

            if (Request.IsAjaxRequest())
                return PartialView(model);

            return View(model);
        }

        [HttpPost]
        public async Task<ActionResult> Save(AppraisalElementGroupModel model)
        {
            // Saving is gated by SaveAppraisalElementGroup whether the posted model is new or
            // existing.
            if (!CheckAuthorization((int)AppraisalPrivileges.SaveAppraisalElementGroup))
                return View(UnAuthorized);

            if (!ModelState.IsValid)
                return Json(new { IsSucceded = false, Exception = GetModelError() });

            try
            {         
                // A non-null group code selects edit; a null code selects add.
                if (model.AppraisalElementGroupCode != null)
                {
                    var response = await _apiAppraisalService.EditAppraisalElementGroup(model, model.AppraisalElementGroupCode);

                    return GetJsonResultFromResponse(response, false);

                }
                else
                {
                    var response = await _apiAppraisalService.AddAppraisalElementGroup(model);

                    return GetJsonResultFromResponse(response, false);              
                }
            }
            catch (Exception ex)
            {
                // The error is logged and control reaches the general error result at the end of
                // the method.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Appraisal Element Group Error", false);
            }

            return Json(new { IsSucceded = false, Exception = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.DeleteAppraisalElementGroup))
                return View(UnAuthorized);

            try
            {
                // Needs DeleteAppraisalElementGroup. A thrown exception is logged under the
                // category-error label and answered with the general error.
                var response = await _apiAppraisalService.RemoveAppraisalElementGroup(id);

                return GetJsonResultFromResponse(response, true);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Appraisal Category Error", false);
            }

            return Json(new { IsSucceded = false, Exception = ValidationMessageRes.GeneralError });
        }

        public async Task<JsonResult> GetAppraisalElementGroup()
        {
            var response = await _apiAppraisalService.GetAllAppraisalElementGroup();
            // Returns the full group list when the service succeeds and JSON null otherwise, so
            // callers must handle a null body. AllowGet permits plain GET requests.
            return Json(response.IsSucceded ? response.Response : null, JsonRequestBehavior.AllowGet);
        }        

        #endregion Methods
    }
}
