/*
 * Serves the recruitment screens that list, create, edit, delete and reorder job offer parameters,
 * passing every data operation to the injected recruitment API service and turning its responses
 * into views or JSON. The grid read actions convert the Kendo DataSourceRequest into a paging
 * request and substitute an empty PagingResult when the service returns no payload, so the grid
 * still gets a result. Write actions answer with a JSON object carrying success and msg. Service
 * failures go through ResponseFailedMessage, while exceptions are logged and reduced to a generic
 * error message. Sorting is a separate flow: a partial view, a read of parameters filtered by
 * group, and a post of the reordered list.
 */
using ERPWeb.Areas.Recruitment.IServices;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Recruitment;
using Models.Recruitment.Resources;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using static BLL.Base.LogInterface;

namespace ERPWeb.Areas.Recruitment.Controllers
{
    public class JobOfferParameterController : BaseController
    {
        /// <summary>
        /// The only dependency; every action below reaches data through this service, supplied by
        /// constructor injection.
        /// </summary>
        private readonly IApiRecruitmentService _apiRecruitmentService;
        public JobOfferParameterController(IApiRecruitmentService apiRecruitmentService)
        {
            _apiRecruitmentService = apiRecruitmentService;
        }

        [Audit, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            var response = await _apiRecruitmentService.GetParameterTypes();
            // When the service gives no payload, an empty list is put in ViewBag so the view can
            // iterate ParameterTypes without a null check.
            if (response.Response != null)
            { ViewBag.ParameterTypes = response.Response; }
            else ViewBag.ParameterTypes = new List<ParameterTypeModel>();
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> JobOfferParameter_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // The converted grid request is attached to the search model, so one call carries both
            // the quick-search terms and the paging details.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var pagedResult = await _apiRecruitmentService.GetJobOfferParameters_Read(search);
            var result = pagedResult.Response ?? new PagingResult<JobOfferParameterModel>();
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [Audit, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // Client-local time is computed up front but only used to stamp a new record's
            // CreationDate.
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            JobOfferParameterModel model;
            // With an id, the existing record is loaded for editing, and a failed lookup returns
            // the error response instead of the partial view. Without one, a blank model is
            // pre-filled with the current user and creation time.
            if (id.HasValue)
            {
                var response = await _apiRecruitmentService.GetJobOfferParameters(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<CompanyDomainRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
            {
                model = new JobOfferParameterModel
                {
                    CreatedBy = CurrentUser.UserCode,
                    CreationDate = clientDateTime,
                };
            }
            return PartialView(model);
        }

        [Audit, HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(JobOfferParameterModel model)
        {

            // Check if ModelState is valid
            if (!ModelState.IsValid)
                return Json(new { success = false, msg = GetModelError() });
            try
            {
                // Validate against special characters
                var chartlist = new char[] { ',', '+', '@', '?', '&', '*' };
                // The name is rejected if it contains any of the six listed characters; for
                // example 'A&B' passes the first four checks and fails on '&'. A null Arabic_Name
                // raises an exception here, which the catch below turns into the general error.
                for (int i = 0; i < chartlist.Length; i++)
                {
                    if (model.Arabic_Name.Contains(chartlist[i]))
                    {
                        return Json(new { success = false, msg = JobOfferParameterRes.CantUsingSpecialCharactersAndNum });
                    }
                }



                // The presence of JobOfferParameterCode decides between edit and add: a posted
                // model carrying a code updates that record, otherwise a new one is created.
                if (model.JobOfferParameterCode.HasValue)
                {
                    // Edit existing record
                    var response = await _apiRecruitmentService.EditJobOfferParameter(model, model.JobOfferParameterCode);
                    return response.IsSucceded ? Json(new { success = true, msg = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<CompanyDomainRes>(response.Message, response.StatusCode);
                }
                else
                {
                    // Add new record
                    var response = await _apiRecruitmentService.AddJobOfferParameter(model);
                    return response.IsSucceded ? Json(new { success = true, msg = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<CompanyDomainRes>(response.Message, response.StatusCode);

                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so control falls through to the
                // generic error JSON below.
                WriteLog(ex.ToString(), LogCategory.Error, "Save Job Offer Parameter Error");
            }

            // Return a generic error message in case of an exception
            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }

        [Audit, HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Same response shape as Save: success with the delete message, the service's own
                // failure message, or the generic error if the call throws.
                var response = await _apiRecruitmentService.RemoveJobOfferParameter(id);
                return response.IsSucceded ? Json(new { success = true, msg = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<CompanyDomainRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                WriteLog(ex.ToString(), LogCategory.Error, "Delete Job Offer Parameter Error");
            }
            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }

        public async Task<JsonResult> GetMaxOrderNo(int jobOfferParameterGroupCode)
        {
            // The service payload is returned as bare JSON with no success or msg wrapper, unlike
            // the write actions.
            var response = await _apiRecruitmentService.GetMaxOrderNo(jobOfferParameterGroupCode);
            var maxTotalGrade = response.Response;
            return Json(maxTotalGrade, JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public ActionResult SortingJobGroupParameter(int? id)
        {
            return PartialView();
        }


        public async Task<ActionResult> SortingJobGroupParameter_Read([DataSourceRequest] DataSourceRequest request, int? searchJobOfferParameterGroupCode)
        {
            var searchSortingJobOfferParameterGroup = new SearchSortingJobOfferParameterGroup();
            searchSortingJobOfferParameterGroup.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            // A missing group code becomes 0 through GetValueOrDefault, so the service is queried
            // with group 0.
            searchSortingJobOfferParameterGroup.jobOfferParameterGroupCode = searchJobOfferParameterGroupCode.GetValueOrDefault();

            var pagedResult = await _apiRecruitmentService.SortingJobGroupParameter_Read(searchSortingJobOfferParameterGroup);
            // As in JobOfferParameter_Read, an empty PagingResult stands in when the service
            // returns no payload.
            var result = pagedResult.Response ?? new PagingResult<JobOfferParameterModel>();

            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }




        [HttpPost]
        [JsonFilter(Param = "lstJobOfferParameter", JsonDataType = typeof(List<JobOfferParameterModel>))]
        public async Task<ActionResult> UpdateSorting(List<JobOfferParameterModel> lstJobOfferParameter)
        {
            try
            {
                // The whole reordered list is sent in one call, and the outcome is reported in the
                // same success and msg shape as Save.
                var response = await _apiRecruitmentService.UpdateJobParameterSort(lstJobOfferParameter);
                return response.IsSucceded ? Json(new { success = true, msg = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<CompanyDomainRes>(response.Message, response.StatusCode);

            }
            catch (Exception ex)
            {
                WriteLog(ex.ToString(), LogCategory.Error, "Save Job Offer Parameter Error");
            }

            // Return a generic error message in case of an exception
            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }
    }
}
