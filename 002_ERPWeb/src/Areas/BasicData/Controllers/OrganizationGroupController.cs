/*
 * Manages organization groups: an index page, a paged search grid, an add/edit form, deletion and
 * a cached lookup list, all forwarded to the basic-data API service. Each action checks its own
 * privilege first and shows the unauthorized view when it is missing. Save stamps audit data with
 * the client's local time and its Hijri equivalent before calling the API. It picks between edit
 * and add by whether the model already has a group code. Save and Delete log exceptions and return
 * a generic failure message as JSON. API failures are turned into error responses through
 * ResponseFailedMessage.
 */
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.BasicData;
using Models.BasicData.Resources;
using SST.Integration.Dto;

namespace ERPWeb.Areas.BasicData.Controllers
{
    public class OrganizationGroupController : BaseController
    {
        #region Init
        private readonly IApiBasicDataService _apiBasicDataService;

        public OrganizationGroupController(IApiBasicDataService apiBasicDataService)
        {
            _apiBasicDataService = apiBasicDataService;
            // Runs for every request, marking the organization group page as the current menu
            // entry in the session.
            System.Web.HttpContext.Current.Session["CurrentMenuCode"] = ((int)CommonPages.OrganizationGroup).ToString();
        }
        #endregion

        #region Actions

        [Audit]
        public ActionResult Index()
        {
            if (!CommonHelper.CheckAuthorization((int)CommonPrivileges.OrganizationGroupView))
                return View(UnAuthorized);

            return View();
        }

        public async Task<ActionResult> OrganizationGroup_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // Kendo grid paging and sorting are translated into the API's paging request before
            // searching, and the API's paged result is translated back for the grid.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiBasicDataService.SearchOrganizationGroup(search);
            if (!response.IsSucceded)
                return this.ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);

            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region Save
        /// <summary>
        /// Opens the form: no id means create and needs the add privilege, and an id means edit and
        /// needs the edit privilege.
        /// </summary>
        public async Task<ActionResult> Save(int? id)
        {
            var privilegeCode = id != null ? CommonPrivileges.OrganizationGroupEdit : CommonPrivileges.OrganizationGroupAdd;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);

            // Create Record
            if (id == null)
                return PartialView(new OrganizationGroupModel());

            // Edit Record
            var response = await _apiBasicDataService.GetOrganizationGroup(id);
            if (!response.IsSucceded)
                return this.ResponseFailedMessage<OrganizationGroupRes>(response.Message, response.StatusCode);

            return PartialView(response.Response);
        }

        [HttpPost]
        public async Task<ActionResult> Save(OrganizationGroupModel model)
        {
            // Posting the form checks a separate save privilege, independent of the add or edit
            // privilege checked when the form was opened.
            if (!CommonHelper.CheckAuthorization((int)CommonPrivileges.OrganizationGroupSave))
                return View(UnAuthorized);

            try
            {
                // Validation errors return success false with a message instead of an error
                // status, so the client reads the outcome from the JSON body.
                if (!ModelState.IsValid)
                    return Json(new { success = false, message = GetModelError() });

                // Audit timestamps use the client's clock derived from the current UTC time, and
                // the same instant is converted to Hijri.
                var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                WebApiResponse<OrganizationGroupModel> response;
                // Edit
                if (model.OrganizationGroupCode != null)
                {
                    // A non-null group code marks an existing record, so only the modify audit
                    // fields are filled and the code identifies the row to update.
                    model.Audit = CreateModifyModel.FillAuditProperty(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, CreateModifyModel.FillOptions.Modify);
                    response = await _apiBasicDataService.EditOrganizationGroup(model, model.OrganizationGroupCode);
                }
                else // Add
                {
                    // A new record gets creation audit fields and no code; the API is expected to
                    // assign one.
                    model.Audit = CreateModifyModel.FillAuditProperty(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, CreateModifyModel.FillOptions.Creation);
                    response = await _apiBasicDataService.AddOrganizationGroup(model);
                }

                return response.IsSucceded
                     ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess })
                     : this.ResponseFailedMessage<OrganizationGroupRes>(response.Message, response.StatusCode);
            }
            catch (Exception exp)
            {
                // The full exception is logged but the user only sees the general error text.
                BLL.Base.LogInterface.WriteLog(exp.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Save Organization Group Error", false);
                return Json(new { success = false, message = ValidationMessageRes.GeneralError });
            }
        }
        #endregion

        #region Delete
        [HttpPost]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CommonHelper.CheckAuthorization((int)CommonPrivileges.OrganizationGroupDelete))
                return View(UnAuthorized);

            try
            {
                // Delete failures from the API come back through ResponseFailedMessage, while
                // thrown exceptions fall to the catch below.
                var response = await _apiBasicDataService.RemoveOrganizationGroup(id);
                return response.IsSucceded
                    ? Json(new { success = true, message = ValidationMessageRes.DeleteSuccess })
                    : this.ResponseFailedMessage<OrganizationGroupRes>(response.Message, response.StatusCode);
            }
            catch (Exception exp)
            {
                BLL.Base.LogInterface.WriteLog(exp.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Delete Organization Group Error", false);
                return Json(new { success = false, message = ValidationMessageRes.GeneralError });
            }
        }
        #endregion

        #region Lookup
        /// <summary>
        /// The unfiltered group list for dropdowns is cached for 60 seconds, so new or deleted
        /// groups can take up to a minute to show.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetOrganizationGroups()
        {
            var response = await _apiBasicDataService.GetOrganizationGroup();
            if (!response.IsSucceded)
                return this.ResponseFailedMessage<OrganizationGroupRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
