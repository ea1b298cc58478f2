/*
 * Serves the academic partner screens: a Kendo grid read, an add/edit form, save and delete posts,
 * and a cached JSON list, each forwarding to the injected workflow academic API service. Every API
 * call returns a response whose IsSucceded flag chooses between using the payload and returning
 * ResponseFailedMessage with the API's message and status code. The form is loaded by the GET
 * Save(int?) and posted back to Save(model), where PartnerCode decides whether the API adds or
 * edits.
 */
using BLL.Base;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.AcademicResources;
using SST.Integration;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    public class PartenerController : BaseController
    {
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;
        public PartenerController(IApiWFAcademicService apiWorkFlowAcademicService)
        {
            _apiWorkFlowAcademicService = apiWorkFlowAcademicService;
        }
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        ///  Bind Partener Grid
        /// </summary>

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> AcademicPartener_Read([DataSourceRequest] DataSourceRequest request)
        {
            // The whole partner list is fetched, and ToDataSourceResult then applies the grid's
            // paging, sorting and filtering to it in memory. AllowGet is needed because the grid
            // reads with GET and MVC refuses JSON for GET otherwise.
            var response = await _apiWorkFlowAcademicService.GetAcademicPartener();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        ///  To Save New Partener or Update 
        /// </summary>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            AcademicPartenerModel model;
            // A null id opens an empty model for adding. A value loads the existing partner, and a
            // failed load returns the failure response instead of a form.
            if (id.HasValue)
            {
                var response = await _apiWorkFlowAcademicService.GetAcademicPartener(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
            {
                model = new AcademicPartenerModel();
            }

            // Ajax callers get only the partial markup for a dialog. A normal navigation gets the
            // full view with layout.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            else
                return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AcademicPartenerModel model)
        {
            if (!ModelState.IsValid)
                return Json(new { status = false, message = GetModelError() });

            try
            {
                // A non-null PartnerCode means the partner already exists and becomes the edit
                // key. For example, a post with PartnerCode 5 calls EditAcademicPartener with key
                // 5, while a null code calls AddAcademicPartener.
                if (model.PartnerCode != null)
                {
                    var response = await _apiWorkFlowAcademicService.EditAcademicPartener(model, model.PartnerCode);
                    return response.IsSucceded ?
                      Json(new { status = true, message = ValidationMessageRes.SaveSuccess })
                      : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }

                else
                {
                    var response = await _apiWorkFlowAcademicService.AddAcademicPartener(model);
                    return response.IsSucceded ?
                        Json(new { status = true, message = ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }

            }
            catch (Exception ex)
            {
                // Thrown exceptions are logged and fall through to the general-error JSON below.
                // Failures the API reports itself return ResponseFailedMessage inside the try
                // instead.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Application, "Save  Partener Error", false);
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _apiWorkFlowAcademicService.RemoveAcademicPartener(id);
                return response.IsSucceded ? Json(new { status = true, message = ValidationMessageRes.DeleteSuccess }) :
                    ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Application, "Delete Partener Error", false);
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Output is cached for 60 seconds, so a partner added, edited or deleted through this
        /// controller may not appear in this list for up to a minute.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicPartener()
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicPartener();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
