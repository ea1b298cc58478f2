/*
 * Serves the appraisal category pages and their grid data. Each action first checks a privilege
 * through CheckAuthorization and, on failure, returns the UnAuthorized view. Data work is passed
 * to the injected IApiAppraisalService, and its response is turned into a view or JSON. Index
 * renders the page, and AppraisalCategory_Read feeds the Kendo grid. The two Save actions load and
 * then submit the form, and Delete removes a category by id. The three lookup actions return JSON
 * lists and are output-cached for 60 seconds.
 */
using ERPWeb.Areas.Appraisal.IServices;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.Appraisal;
using Models.Base;
using SST.Integration.Dto;
using System;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using BLL.Base;


namespace ERPWeb.Areas.Appraisal.Controllers
{
    using Models = global::Models;
    public class AppraisalCategoryApiController : BaseController
    {
        /// <summary>
        /// Set once by the constructor and shared by every action; the controller keeps no other
        /// state of its own.
        /// </summary>
        private readonly IApiAppraisalService _apiAppraisalService;
        public AppraisalCategoryApiController(IApiAppraisalService apiAppraisalService)
        {
            _apiAppraisalService = apiAppraisalService;
        }


        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.View)) return View(UnAuthorized);
            return View();
        }
        public async Task<ActionResult> AppraisalCategory_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel searchModel)
        {
            // Kendo's paging and sorting request is converted into the search model's
            // PagingRequest, so one object carries both the quick-search filter and the page
            // wanted.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiAppraisalService.GetAppraisalCategoriesSearch(searchModel);

            return this.GetJsonResultFromResponsePagingResult(response);
        }
        public async Task<ActionResult> Save(int? id)
        {
            // The privilege depends on the route: Save(5) needs Edit, while Save() with no id
            // needs Add.
            var privilegeCode = id.HasValue ? AppraisalPrivileges.Edit : AppraisalPrivileges.Add;

            if (!CheckAuthorization((int)privilegeCode)) return View(UnAuthorized);

            AppraisalCategoryModel model;
            if (id.HasValue)
            {
                var response = await _apiAppraisalService.GetAppraisalCategory(id.Value);
                // A failed lookup falls back to an empty model, so the form opens blank instead of
                // reporting the error.
                model = response.IsSucceded ? response.Response : new AppraisalCategoryModel();
            }
            else model = new AppraisalCategoryModel() { MinPerformanceIndicatorElements = 0, MinCompetencyElements = 0 };

            // Ajax requests get only the partial view without the layout; normal navigation gets
            // the full page.
            if (Request.IsAjaxRequest()) return PartialView(model);
            return View(model);
        }
        [HttpPost]
        public async Task<ActionResult> Save(AppraisalCategoryModel model)
        {
            // The POST checks the single Save privilege for both add and edit, unlike the GET,
            // which splits Add from Edit.
            if (!CheckAuthorization((int)AppraisalPrivileges.Save)) return View(UnAuthorized);

            // Invalid input is answered as JSON with success false, not by redisplaying the form.
            if (!ModelState.IsValid)
                return Json(new { success = false, error = GetModelError() });

            try
            {
                // A non-null AppraisalCategoryCode selects an edit of that record; null means a
                // new category is added.
                if (model.AppraisalCategoryCode != null)
                {
                    var response = await _apiAppraisalService.EditAppraisalCategory(model, model.AppraisalCategoryCode);
                    return GetJsonResultFromResponse(response);
                }


                else
                {
                    var response = await _apiAppraisalService.AddAppraisalCategory(model);
                    return GetJsonResultFromResponse(response);
                }

            }
            catch (Exception ex)
            {
                // The exception is logged and control falls through to the generic error JSON
                // below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Appraisal Category Error");
            }
            return Json(new { success = false, error = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }



        [HttpPost]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.Delete)) return View(UnAuthorized);

            try
            {
                var response = await _apiAppraisalService.RemoveAppraisalCategory(id);
                return GetJsonResultFromResponse(response, true);

            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Appraisal Category Error");
            }
            return Json(new { success = false, error = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetAppraisalCategoriesThatNotCalculated()
        {
            var response = await _apiAppraisalService.GetAppraisalCategories(false);

            // A failed service call sends null to the client; AllowGet is needed because MVC
            // refuses JSON on GET requests by default.
            return Json(response.IsSucceded ? response.Response : null, JsonRequestBehavior.AllowGet);
        }


        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetCategoryType(int appraisalCategoryCode)
        {
            var response = await _apiAppraisalService.GetCategoryType(appraisalCategoryCode);


            // As above, a failed call returns null rather than an error object.
            return Json(response.IsSucceded ? response.Response : null, JsonRequestBehavior.AllowGet);
        }


        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetAppraisalCategoriesForManagers()
        {
            var response = await _apiAppraisalService.GetAppraisalCategoriesForManagers();

            return Json(response.IsSucceded ? response.Response : null, JsonRequestBehavior.AllowGet);
        }
    }

}
