/*
 * Manages company domain records through the recruitment API. Index renders the page, and
 * CompanyDomain_Read feeds a paged grid. GET Save returns the editor partial, either loaded by id
 * or blank. POST Save edits when the posted model carries a code and adds otherwise. Delete
 * removes a record by id. Write actions answer with JSON holding Success plus Message or Error.
 * API failures go through ResponseFailedMessage, and thrown exceptions are logged and replaced by
 * a generic error.
 */
using BLL.Base;
using ERPWeb.Areas.Recruitment.IServices;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Recruitment;
using Models.Recruitment.Resources;
using SST.Integration.Dto;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.Recruitment.Controllers
{
    public class CompanyDomainController : BaseController
    {
        private readonly IApiRecruitmentService _apiRecruitmentService;

        public CompanyDomainController(IApiRecruitmentService apiRecruitmentService)
        {
            _apiRecruitmentService = apiRecruitmentService;
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        { return View(); }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> CompanyDomain_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // Any paging on the bound search is overwritten with the grid's own request before the
            // API call.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            WebApiResponse<SSTArchitectureBase.Paging.PagingResult<CompanyDomainModel>> pagedResult = await _apiRecruitmentService.GetCompanyDomains_Read(search);
            var result = pagedResult.Response;
            // A null Response, for example from a failed call, becomes an empty paging result, so
            // the grid shows no rows instead of failing on null.
            if (result == null)
            {
                result = new SSTArchitectureBase.Paging.PagingResult<CompanyDomainModel>();
            }
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            CompanyDomainModel model;
            // With an id the record is loaded for editing; without one a blank model is used, and
            // both cases render the same partial view.
            if (id.HasValue)
            {
                var response = await _apiRecruitmentService.GetCompanyDomains(id);
                // A failed load returns the failure message at once instead of showing an empty
                // form for an existing id.
                if (!response.IsSucceded) return ResponseFailedMessage<CompanyDomainRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
            {
                model = new CompanyDomainModel();
            }

            return PartialView(model);
        }

        [Audit]
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(CompanyDomainModel model)
        {
            // Invalid input is rejected with the model errors before any API call is made.
            if (!ModelState.IsValid) return Json(new { Success = false, Error = GetModelError() });
            try
            {
                // The presence of CompanyDomainCode chooses between edit and add: a form opened
                // without an id posts no code, so it goes to AddCompanyDomain.
                if (model.CompanyDomainCode.HasValue)
                {
                    WebApiResponse<CompanyDomainModel> response =
                        await _apiRecruitmentService.EditCompanyDomain(model, model.CompanyDomainCode);
                    if (!response.IsSucceded)
                        return ResponseFailedMessage<CompanyDomainRes>(response.Message, response.StatusCode);
                    return Json(new { Success = true, Message = ValidationMessageRes.SaveSuccess });
                }
                else
                {
                    WebApiResponse<CompanyDomainModel> response = await _apiRecruitmentService.AddCompanyDomain(model);
                    if (!response.IsSucceded)
                        return ResponseFailedMessage<CompanyDomainRes>(response.Message, response.StatusCode);
                    return Json(new { Success = true, Message = ValidationMessageRes.SaveSuccess });
                }
            }
            catch (Exception ex)
            {
                // Exceptions from either branch land here and are logged with the full exception
                // text.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Company Domain Error");
                return Json(new { Success = false, Error = ValidationMessageRes.GeneralError });
            }
        }


        [Audit]
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // The API's failure message and status code are passed back unchanged; only
                // success produces the DeleteSuccess message.
                var response = await _apiRecruitmentService.RemoveCompanyDomain(id);
                if (!response.IsSucceded) return ResponseFailedMessage<CompanyDomainRes>(response.Message, response.StatusCode);
                return Json(new { Success = true, Message = ValidationMessageRes.DeleteSuccess });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete Company Domain Error");
                return Json(new { Success = false, Error = ValidationMessageRes.GeneralError });
            }
        }
    }
}
