/*
 * Maintains the list of job types through the recruitment API service. The Index view hosts a
 * Kendo grid that pages through JobType_Read. The GET Save opens an add or edit partial view, and
 * the POST Save and Delete send changes to the API, answering with a JSON status and message.
 * GetJobTypes supplies the whole list, cached briefly, and tolerates a null service response.
 */
using ERPWeb.Areas.Recruitment.IServices;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Recruitment;
using SST.Integration.Dto;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.Recruitment.Controllers
{
    public class JobTypeController : BaseController
    {
        /// <summary>
        /// Injected API client. All job type reads and writes in this controller go through it.
        /// </summary>
        private readonly IApiRecruitmentService _recruitmentService;
        public JobTypeController(IApiRecruitmentService recruitmentService)
        {
            this._recruitmentService = recruitmentService;
        }
        #region Index

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }
        #endregion

        #region JobTypeCrud
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> JobType_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // The Kendo grid request becomes the service's paging request inside the search model,
            // so the API returns only the requested page.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _recruitmentService.GetJobTypes_Read(search);
            // A failed read answers with the API's message and status code rather than an empty
            // grid.
            return response.IsSucceded ? Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet)
                                       : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            JobTypeModel model;

            // With an id, the existing type is fetched for editing, and a failed fetch returns the
            // API error instead of a form. Without an id, an empty model serves the add form.
            if (id.HasValue)
            {
                WebApiResponse<JobTypeModel> response = await _recruitmentService.GetJobTypes(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
            {
                model = new JobTypeModel();
            }

            return PartialView(model);
        }

        [Audit]
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(JobTypeModel model)
        {
            // Model errors are returned as JSON, and nothing is sent to the API while the input is
            // invalid.
            if (!ModelState.IsValid)
            {
                return Json(new { status = false, message = GetModelError() });
            }
            try
            {
                // A JobTypeCode means the type already exists and is updated under that code. A
                // missing code adds a new type.
                if (model.JobTypeCode != null && model.JobTypeCode.HasValue)
                {
                    var response = await _recruitmentService.EditJobType(model, model.JobTypeCode);
                    return response.IsSucceded ? Json(new { status = true, message = ValidationMessageRes.SaveSuccess })
                                               : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _recruitmentService.AddJobType(model);
                    return response.IsSucceded ? Json(new { status = true, message = ValidationMessageRes.SaveSuccess }) :
                                                 ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
                }
            }catch(Exception ex)
            {
              // Any exception is logged and swallowed, and the method then returns the general
              // error JSON below.
              BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Job Type  Error");
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }

        [Audit]
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // A failed delete passes the API's message and status code through, so the user
                // sees the reason the service gave.
                var response = await _recruitmentService.RemoveJobType(id);
                return response.IsSucceded ? Json(new { status = true, message = ValidationMessageRes.DeleteSuccess })
                                           : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }catch(Exception ex)
            {
              BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete  Job Type Error");
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }

        #endregion
        #region Additional Functions
        /// <summary>
        /// Output is cached for 60 seconds, so a new or edited type may take up to a minute to
        /// appear here.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetJobTypes()
        {
            var response = await _recruitmentService.GetJobTypes();
            // A null response object is answered with a JSON null, so the client gets an empty
            // value instead of an exception on the success check.
            if (response == null)
                return Json(null, JsonRequestBehavior.AllowGet);
            return response.IsSucceded ? Json(response.Response, JsonRequestBehavior.AllowGet)
                                       : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
        }


        #endregion 
    }
}
