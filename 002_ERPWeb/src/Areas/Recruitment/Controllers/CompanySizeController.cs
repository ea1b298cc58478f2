/*
 * Manages company size records through the recruitment API, following the same pattern as the
 * company domain screen. Index renders the page, and CompanySize_Read returns a paged grid result.
 * GET Save builds the editor model, and POST Save adds or edits depending on whether
 * CompanySizeCode is set. Delete removes by id. IsFromToExist answers a range check for a fromSize
 * and toSize pair. Write actions return JSON with Success and a message, and exceptions are logged
 * and answered with a generic error.
 */
using BLL.Base;
using ERPWeb.Areas.Recruitment.IServices;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.Base.Resources;
using Models.Recruitment;
using Models.Recruitment.Resources;
using SST.Integration.Dto;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using Models.Base;

namespace ERPWeb.Areas.Recruitment.Controllers
{
    public class CompanySizeController : BaseController
    {
        private readonly IApiRecruitmentService _apiRecruitmentService;

        public CompanySizeController(IApiRecruitmentService apiRecruitmentService)
        {
            _apiRecruitmentService = apiRecruitmentService;
        }
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        { return View(); }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> CompanySize_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // The grid's paging replaces whatever paging the bound QuickSearchModel carried.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            WebApiResponse<SSTArchitectureBase.Paging.PagingResult<CompanySizeModel>> pagedResult = await _apiRecruitmentService.GetCompanySizes_Read(search);
            var result = pagedResult.Response;
            // A missing Response is swapped for an empty paging result, so
            // ConvertPagingResultToDataSourceResult always receives an object and the grid gets
            // zero rows.
            if (result == null)
            {
                result = new SSTArchitectureBase.Paging.PagingResult<CompanySizeModel>();
            }
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            CompanySizeModel model; 
            // A supplied id loads the existing record; a null id gives a new blank model for the
            // same partial.
            if (id.HasValue)
            {
                var response = await _apiRecruitmentService.GetCompanySizes(id);
                // Stops on a failed load, so the editor never opens with a null model for an
                // existing id.
                if (!response.IsSucceded) return ResponseFailedMessage<CompanyDomainRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
            {
                model = new CompanySizeModel();
            }

            return PartialView(model);

        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public async Task<ActionResult> Save(CompanySizeModel model)
        {
            // Model validation runs first; an invalid post returns the errors without reaching the
            // API.
            if (!ModelState.IsValid) return Json(new { Success = false, Error = GetModelError() });
            try
            {
                // A set CompanySizeCode means the record exists and is edited; a null code means a
                // new record is added.
                if (model.CompanySizeCode.HasValue)
                {
                    WebApiResponse<CompanySizeModel> response =
                        await _apiRecruitmentService.EditCompanySize(model, model.CompanySizeCode);
                    if (!response.IsSucceded)
                        return ResponseFailedMessage<CompanyDomainRes>(response.Message, response.StatusCode);
                    return Json(new { Success = true, Message = ValidationMessageRes.SaveSuccess });
                }
                else
                {
                    WebApiResponse<CompanySizeModel> response = await _apiRecruitmentService.AddCompanySize(model);
                    if (!response.IsSucceded)
                        return ResponseFailedMessage<CompanyDomainRes>(response.Message, response.StatusCode);
                    return Json(new { Success = true, Message = ValidationMessageRes.SaveSuccess });
                }
            }
            catch (Exception ex)
            {
                // Any exception from the add or edit branch is logged with its full text and
                // hidden behind the generic error message.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Company Size Error");
                return Json(new { Success = false, Error = ValidationMessageRes.GeneralError });
            }
        }


        [Audit]
        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Success gives DeleteSuccess; otherwise the API's message and status code are
                // returned as they came.
                var response = await _apiRecruitmentService.RemoveCompanySize(id);
                if (!response.IsSucceded) return ResponseFailedMessage<CompanyDomainRes>(response.Message, response.StatusCode);
                return Json(new { Success = true, Message = ValidationMessageRes.DeleteSuccess });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete Company Size Error");
                return Json(new { Success = false, Error = ValidationMessageRes.GeneralError });
            }
        }

        /// <summary>
        /// Output caching is turned off and nothing is stored, so every check reaches the API and
        /// reflects the current records instead of an earlier answer.
        /// </summary>
        [OutputCache(Location = System.Web.UI.OutputCacheLocation.None, NoStore = true)]
        public async Task<JsonResult> IsFromToExist(int fromSize, int toSize, int? companySizeCode)
        {
            // companySizeCode is passed through unchanged and is null when the request does not
            // supply it; the API's answer is returned as JSON to GET requests.
            var isExist =  await _apiRecruitmentService.IsFromToExist(fromSize, toSize, companySizeCode);
            return Json(isExist, JsonRequestBehavior.AllowGet);
        }
    }
}
