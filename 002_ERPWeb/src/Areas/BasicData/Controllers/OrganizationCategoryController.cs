/*
 * Serves organization category maintenance through an injected IApiBasicDataService rather than a
 * repository, awaiting each call and checking IsSucceded on the returned wrapper. Failed calls go
 * through ResponseFailedMessage with the service's message and status code, resolved against
 * OrganizationCategoryRes. Privileges are checked through CommonHelper.CheckAuthorization. Before
 * calling the service, saves stamp the model's Audit property with the client time, its Hijri form
 * and the current user.
 */
using BLL.Base;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Models.Base;
using Models.Base.Resources;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using Models.BasicData;
using Models.BasicData.Resources;
using SSTArchitectureBase.Paging;
using SST.Integration.Dto;

namespace ERPWeb.Areas.BasicData.Controllers
{
    public class OrganizationCategoryController : BaseController
    {
        private readonly IApiBasicDataService _apiBasicDataService;
        /// <summary>
        /// Besides keeping the service, the constructor writes this screen's menu code as a string
        /// into the CurrentMenuCode session entry. This runs each time the controller is
        /// constructed, and it depends on HttpContext.Current being available at that point.
        /// </summary>
        public OrganizationCategoryController(IApiBasicDataService apiBasicDataService)
        {
            _apiBasicDataService = apiBasicDataService;
            System.Web.HttpContext.Current.Session["CurrentMenuCode"] = ((int)SystemMenus.OrganizationCategory).ToString();
        }
        [Audit()]
        public ActionResult Index()
        {
            if (!CommonHelper.CheckAuthorization((int)CommonPrivileges.ViewOrganizationCategory))
                return View(UnAuthorized);

            return View();
        }
        public async Task<ActionResult> OrganizationCategory_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // The grid's paging request is stored on the search model itself, so the service
            // receives both filters and paging in one object.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiBasicDataService.SearchOrganizationCategory(search);
            if (!response.IsSucceded)
                return ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);

            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }
        public async Task<ActionResult> Save(int? id)
        {
            var privilegeCode = id.HasValue ? CommonPrivileges.EditOrganizationCategory : CommonPrivileges.AddOrganizationCategory;

            if (!CommonHelper.CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);

            // No id returns an empty form without calling the service. With an id the record is
            // fetched, and a failed fetch returns the failure message instead of the form.
            if (!id.HasValue)
                return PartialView(new OrganizationCategoryModel());
            else
            {
                var response = await _apiBasicDataService.GetOrganizationCategory(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);

                // Both paths return a partial view, whatever kind of request it is.
                return PartialView(response.Response);
            }
        }

        [HttpPost()]
        public async Task<ActionResult> Save(OrganizationCategoryModel model)
        {
            if (!CommonHelper.CheckAuthorization((int)CommonPrivileges.SaveOrganizationCategory))
                return View(UnAuthorized);

            try
            {
                // Validation sits inside the try here, and a failure returns JSON with the model
                // errors.
                if (!ModelState.IsValid)
                    return Json(BuildFailedJsonResult(GetModelError()));

                // The current UTC time is converted to the client's time, and that one value is
                // stored both as-is and converted to Hijri.
                var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                WebApiResponse<OrganizationCategoryModel> response;

                // A non-null OrganizationCategoryCode means edit, with Modify audit fields.
                // Otherwise the save is an add, with Creation audit fields.
                if (model.OrganizationCategoryCode != null)
                {
                    model.Audit = CreateModifyModel.FillAuditProperty(clientDateTime,
                        DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, CreateModifyModel.FillOptions.Modify);
                    response = await _apiBasicDataService.EditOrganizationCategory(model, model.OrganizationCategoryCode);

                }
                else
                {
                    model.Audit = CreateModifyModel.FillAuditProperty(clientDateTime,
                        DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, CreateModifyModel.FillOptions.Creation);
                    response = await _apiBasicDataService.AddOrganizationCategory(model);
                }
                // The service message priorityExist gets its own handling: it goes to
                // ResourceMessage<OrganizationCategoryRes> and is returned in a failed JSON
                // result, not through ResponseFailedMessage with the status code.
                if (!response.IsSucceded && response.Message== "priorityExist")
                {
                    return Json(BuildFailedJsonResult(this.ResourceMessage<OrganizationCategoryRes>(response.Message)), JsonRequestBehavior.AllowGet);
                }
                return response.IsSucceded ?
                    Json(BuildJsonResult(true, ValidationMessageRes.SaveSuccess)) : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);

            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Organization Category Error");
            }

            return Json(BuildFailedJsonResult(ValidationMessageRes.GeneralError));
        }
        [HttpPost()]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CommonHelper.CheckAuthorization((int)CommonPrivileges.DeleteOrganizationCategory))
                return View(UnAuthorized);

            try
            {
                var response = await _apiBasicDataService.RemoveOrganizationCategory(id);

                // Success returns the DeleteSuccess JSON. A failure passes the service's message
                // and status code to ResponseFailedMessage.
                return response.IsSucceded ?
                    Json(BuildJsonResult(true, ValidationMessageRes.DeleteSuccess)) : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Organization Category Error");
            }

            return Json(BuildFailedJsonResult(ValidationMessageRes.GeneralError));
        }

        /// <summary>
        /// The list is cached for 60 seconds, so saves or deletes can take up to a minute to
        /// appear. A failed service call returns the failure message instead of data.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetOrganizationCategorys()
        {
            var response = await _apiBasicDataService.GetOrganizationCategory();

            if (!response.IsSucceded)
                return ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
