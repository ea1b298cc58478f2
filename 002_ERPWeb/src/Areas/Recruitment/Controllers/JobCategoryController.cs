/*
 * Handles the job-category screens: a Kendo grid read, an add/edit form, save and delete posts,
 * and a cached list for lookups, all backed by the injected IApiRecruitmentService. Grid requests
 * are converted from Kendo's DataSourceRequest into a PagingRequest, and the service's
 * PagingResult is converted back into a DataSourceResult. Each service reply carries IsSucceded,
 * Message, StatusCode and a Response payload. A failed reply is turned into ResponseFailedMessage,
 * and a successful save or delete returns JSON with a success flag and a message.
 */
using BLL.Base;
using ERPWeb.Areas.Recruitment.IServices;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using Models.Base.Resources;
using Models.Recruitment;
using Models.Recruitment.Resources;
using Models.Base;


namespace ERPWeb.Areas.Recruitment.Controllers
{
    public class JobCategoryController : BaseController
    {
        /// <summary>
        /// Assigned once in the constructor and used by every action that reads or writes job
        /// categories.
        /// </summary>
        private readonly IApiRecruitmentService _apiRecruitmentService;

        public JobCategoryController(IApiRecruitmentService apiRecruitmentService)
        {
            _apiRecruitmentService = apiRecruitmentService;
        }

        // GET: Recruitment/JobCategory
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> JobCategory_Read([DataSourceRequest]DataSourceRequest request, QuickSearchModel searchModel)
        {
            // Kendo's paging, sorting and filtering state is copied onto the search model, so the
            // service gets the quick-search fields and the page request in one object.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var pagedResult = await _apiRecruitmentService.GetJobCategorys_Read(searchModel);
            var result = pagedResult.Response;

            // If the reply has no payload, an empty PagingResult is used instead, so the
            // conversion below always gets an object and the grid shows zero rows.
            if (result == null)
            {
                result = new PagingResult<JobCategoryModel>();
            }

            return Json(
                ConvertPagingResultToDataSourceResult<JobCategoryModel>(result),
                JsonRequestBehavior.AllowGet);
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            JobCategoryModel model;
            // A null id opens a blank form for a new category. Inside this branch id has a value,
            // so "id ?? 0" never falls back to 0.
            if (id != null)
            {
                var response = await _apiRecruitmentService.GetJobCategorys(id ?? 0);

                // A failed lookup returns the service's message and status code, and the form is
                // not rendered.
                if (!response.IsSucceded) return ResponseFailedMessage<CompanyDomainRes>(response.Message, response.StatusCode);

                model = response.Response;
            }
            else
            {
                model = new JobCategoryModel();
            }

            return PartialView(model);
        }


        [Audit]
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(JobCategoryModel model)
        {
            // Validation errors return before the try block, so the client sees the field errors
            // rather than the general error message.
            if (!ModelState.IsValid)
            {
                return Json(new { success = false, errors = GetModelError() });
            }

            try
            {
                // ویرایش
                if (model.JobCategoryCode != null)
                {
                    // A non-null JobCategoryCode marks an existing record, which is edited under
                    // that code. Otherwise control reaches the add block below, whose braces only
                    // scope its own response variable.
                    var response = await _apiRecruitmentService.EditJobCategory(model, model.JobCategoryCode);

                    return response.IsSucceded
                        ? Json(new
                        {
                            success = true,
                            SuccessMessage = ValidationMessageRes.SaveSuccess
                        })
                        : ResponseFailedMessage<CompanyDomainRes>(response.Message, response.StatusCode);
                }

                // افزودن
                {
                    var response = await _apiRecruitmentService.AddJobCategory(model);

                    return response.IsSucceded
                        ? Json(new
                        {
                            success = true,
                            SuccessMessage = ValidationMessageRes.SaveSuccess
                        })
                        : ResponseFailedMessage<CompanyDomainRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception e)
            {
                // An exception from either service call is logged here, and control falls through
                // to the generic failure JSON below.
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.General, "Save Job Category Error", false);
            }

            return Json(new { success = false, errors = ValidationMessageRes.GeneralError });
        }


        [Audit]
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _apiRecruitmentService.RemoveJobCategory(id);

                return response.IsSucceded
                    ? Json(new
                    {
                        success = true,
                        SuccessMessage = ValidationMessageRes.DeleteSuccess
                    })
                    : ResponseFailedMessage<CompanyDomainRes>(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.General, "Delete Job Category Error", false);
            }

            return Json(new { success = false, errors = ValidationMessageRes.GeneralError });
        }


        /// <summary>
        /// Output caching keeps the response for 60 seconds, so an added or deleted category can
        /// take up to a minute to show in this list.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetJobCategories()
        {
            var response = await _apiRecruitmentService.GetJobCategoryList();
            var result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }

    }
}
