/*
 * Maintains the list of job roles through the recruitment API service. The Index view hosts a
 * Kendo grid that pages through JobRole_Read. The GET Save returns an add or edit partial view,
 * and the POST Save and Delete send changes to the API and reply with a JSON status and message.
 * GetJobRoles returns the full list and is output-cached.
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
    public class JobRoleController : BaseController
    {
        /// <summary>
        /// Injected API client. Every action here reads or writes job roles only through it.
        /// </summary>
        private readonly IApiRecruitmentService _recruitmentService;
        public JobRoleController(IApiRecruitmentService recruitmentService)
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

        #region JobRoleTypeCrud
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> JobRole_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // The grid's request is converted into the service's paging request and attached to
            // the search model, so paging is done by the API.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _recruitmentService.GetJobRoles_Read(search);
            // A failed read returns the API's message and status code instead of grid data.
            return response.IsSucceded ? Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet)
                                       : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            JobRoleModel model;

            // An id loads the existing role for editing and stops with the API error if the role
            // cannot be loaded. No id gives an empty model for the add form.
            if (id.HasValue)
            {
                WebApiResponse<JobRoleModel> response = await _recruitmentService.GetJobRoles(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
            {
                model = new JobRoleModel();
            }

            return PartialView(model);
        }

        [Audit]
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(JobRoleModel model)
        {
            // Invalid input is answered with the collected model errors and is never sent to the
            // API.
            if (!ModelState.IsValid)
            {
                return Json(new { status = false, message = GetModelError() });
            }
            try
            {
                // A JobRoleCode marks an existing role, which is updated under that code. Without
                // a code, the role is added as new.
                if (model.JobRoleCode != null && model.JobRoleCode.HasValue)
                {
                    var response = await _recruitmentService.EditJobRole(model, model.JobRoleCode);
                    return response.IsSucceded ? Json(new { status = true, message = ValidationMessageRes.SaveSuccess })
                                               : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _recruitmentService.AddJobRole(model);
                    return response.IsSucceded ? Json(new { status = true, message = ValidationMessageRes.SaveSuccess }) :
                                                 ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
                }
            }catch(Exception ex)
            {
              // Exceptions are logged and swallowed, so control falls through to the general error
              // JSON after the block.
              BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Job Role  Error");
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
                // On failure, the API's message and status code are passed back, so a delete the
                // service refuses is reported with its reason.
                var response = await _recruitmentService.RemoveJobRole(id);
                return response.IsSucceded ? Json(new { status = true, message = ValidationMessageRes.DeleteSuccess })
                                           : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }catch(Exception ex)
            {
              BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete  Job Role Error");
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }

        #endregion
        #region Additional Functions
        /// <summary>
        /// Output is cached for 60 seconds, so roles added or changed in that time may not show
        /// until the cache expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetJobRoles()
        {
            var response = await _recruitmentService.GetJobRoles();
            // On success only the payload list is serialized. On failure, the API error result is
            // returned in its place.
            return response.IsSucceded ? Json(response.Response, JsonRequestBehavior.AllowGet)
                                       : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
        }





        #endregion 
    }
}
