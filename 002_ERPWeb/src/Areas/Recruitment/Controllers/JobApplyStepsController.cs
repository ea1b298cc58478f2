/*
 * Manages personal interview stages through the recruitment API service. The Kendo grid pages
 * through InterviewStages_Read. The GET Save opens an add or edit partial view, and the POST Save
 * and Delete write changes back, each answering with a JSON status and message. GetjobApplySteps
 * returns the full stage list. GetDynamicFields lists localized field labels, each paired with
 * placeholder markup that can be inserted into editable content as a single non-editable token.
 */
using BLL.Recruitment.Services;
using ERPWeb.Areas.Recruitment.IServices;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Recruitment;
using Models.Recruitment.Resources;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Resources;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.Recruitment.Controllers
{
    public class JobApplyStepsController : BaseController
    {
        /// <summary>
        /// Injected API client through which every stage read and write in this controller passes.
        /// </summary>
        private readonly IApiRecruitmentService _apiRecruitmentService;
        public JobApplyStepsController(IApiRecruitmentService apiRecruitmentService)
        {
            this._apiRecruitmentService = apiRecruitmentService;
        }

        #region Index
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }


        #endregion

        #region InterviewStages Crud

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> InterviewStages_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // The grid's request is converted into the service's paging request and carried inside
            // the search model, so the API side does the paging.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var pagedResult = await _apiRecruitmentService.GetPersonalInterviewStages_Read(search);
            var result = pagedResult.Response;

            // When the service gives no result, whether from a failed call or an empty payload, an
            // empty paging result is sent instead. The grid then shows no rows rather than failing
            // on null.
            if (result == null)
            {
                result = new SSTArchitectureBase.Paging.PagingResult<PersonalInterviewStagesModel>();
            }

            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            PersonalInterviewStagesModel model;

            // With an id, the stored stage is loaded for editing, and a failed load returns the
            // API error instead of a form. Without an id, a blank model drives the add form.
            if (id.HasValue)
            {
                WebApiResponse<PersonalInterviewStagesModel> response = await _apiRecruitmentService.GetPersonalInterviewStages(id.Value);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<CompanyDomainRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
            {
                model = new PersonalInterviewStagesModel();
            }

            return PartialView(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(PersonalInterviewStagesModel model)
        {
            // Invalid input is answered with the model errors and is never sent to the API.
            if (!ModelState.IsValid)
            {
                return Json(new { status = false, message = GetModelError() });
            }
            bool status = false;
            string message = ValidationMessageRes.GeneralError;
            try
            {
                // A set PersonalInterviewStageCode means the existing stage is updated under that
                // code. A null code means a new stage is added.
                if (model.PersonalInterviewStageCode != null && model.PersonalInterviewStageCode.HasValue)
                {
                    var response = await _apiRecruitmentService.EditPersonalInterviewStage(model, model.PersonalInterviewStageCode);
                    return response.IsSucceded ? Json(new { status = true, message = ValidationMessageRes.SaveSuccess })
                                               : ResponseFailedMessage<CompanyDomainRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiRecruitmentService.AddPersonalInterviewStage(model);
                    return response.IsSucceded ? Json(new { status = true, message = ValidationMessageRes.SaveSuccess }) :
                                                 ResponseFailedMessage<CompanyDomainRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, and the method falls through to return status false with
                // the general error message.
                status = false;
                message = ValidationMessageRes.GeneralError;
                 BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save job Apply Steps Error");
            }

            return Json(new { status = status, message = message });
        }


        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // On failure, the API's own message and status code are passed back, so a delete
                // the service refuses is reported as the service described it.
                var response = await _apiRecruitmentService.RemovePersonalInterviewStage(id);
                return response.IsSucceded ? Json(new { status = true, message = ValidationMessageRes.DeleteSuccess })
                                           : ResponseFailedMessage<CompanyDomainRes>(response.Message, response.StatusCode);
            }catch(Exception ex)
            {
              BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete job Apply Steps Error");
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }
        #endregion

        /// <summary>
        /// The output is cached for 60 seconds, so stages added or edited in the meantime may not
        /// appear here until the cache expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetjobApplySteps(int recruitJobCode)
        {
            var response = await _apiRecruitmentService.GetPersonalInterviewStages();
            // The payload is null when the call fails, and that null is what gets serialized.
            IList<PersonalInterviewStagesModel> result = response.Response;
            return Json(result, JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Cached for 120 seconds. The list depends only on the attributes of the type and the
        /// resource strings behind them.
        /// </summary>
        [OutputCache(Duration = 120)]
        public JsonResult GetDynamicFields()
        {
            // The entries come from the properties of jobApplyStepsFields. Only properties with a
            // DisplayAttribute are listed; the rest are skipped.
            var model = new jobApplyStepsFields();
            var propertyValues = new List<object>();           

            foreach (var property in model.GetType().GetProperties())
            {
                var displayAttribute = (property.GetCustomAttribute(typeof(DisplayAttribute))) as DisplayAttribute;
                if (displayAttribute != null)
                {
                    // The attribute's ResourceType selects the resource class and its Name is the
                    // key. The text is therefore the label localized for the current UI culture.
                    var resourceManager = new ResourceManager(displayAttribute.ResourceType);
                    // For a property named X, the entry pairs its localized label with a span
                    // wrapping @Raw(Model.X). The contenteditable='false' setting keeps the
                    // placeholder as one unit inside an editable region.
                    propertyValues.Add(new { text = resourceManager.GetString(displayAttribute.Name), value = "<span contenteditable='false'>@Raw(Model." + property.Name + ")</span>" });
                }
            }
            return Json(propertyValues, JsonRequestBehavior.AllowGet);
        }

    }
}
