/*
 * Serves the maintenance screens for author order entries: a grid read, an add-or-edit form,
 * delete, and a cached plain list. Every action calls the injected academic service and passes its
 * result back. Each service reply is checked through IsSucceded. On failure the action returns
 * ResponseFailedMessage with the service's message and status code; otherwise it returns JSON or a
 * view. Save is split into a GET that loads or creates the model and a POST that chooses edit or
 * add depending on whether the model already carries a code.
 */
using BLL.Base;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.AcademicResources;
using SST.Integration.Dto;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;


namespace ERPWeb.Areas.WFAcademic.Controllers
{
    public class AuthorOrderController : BaseController
    {

        /// <summary>
        /// Set once through the constructor and only read afterwards. Every action except Index
        /// depends on it.
        /// </summary>
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;

        public AuthorOrderController(IApiWFAcademicService apiWorkFlowAcademicService)
        {
            _apiWorkFlowAcademicService = apiWorkFlowAcademicService;
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }


        #region Initialize DropDwons
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> AuthorOrder_Read([DataSourceRequest] DataSourceRequest request)
        {
            // The service returns the whole list, and ToDataSourceResult applies the grid's
            // paging, sorting and filtering to it here. AllowGet is needed because MVC refuses to
            // return JSON to a GET request without it.
            var response = await _apiWorkFlowAcademicService.GetAcademicAuthorOrder();
            return !response.IsSucceded ? ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode) :
                Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        #endregion
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            AcademicAuthorOrderModel model;
            // A null id means a new entry, so the form starts from an empty model. With an id, the
            // existing entry is loaded, and a failed load ends the action before any view is
            // built.
            if (id.HasValue)
            {
                var response = await _apiWorkFlowAcademicService.GetAcademicAuthorOrder(id);
                if (!response.IsSucceded) return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
            {
                model = new AcademicAuthorOrderModel();
            }

            // Ajax requests get only the partial form, while a normal navigation gets the full
            // page around it.
            if (Request.IsAjaxRequest()) return PartialView(model);

            return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AcademicAuthorOrderModel model)
        {
            // When validation fails, the action returns a JSON failure without calling the
            // service.
            if (!ModelState.IsValid) return Json(new { success = false, message = GetModelError() });
            try
            {
                // A code that is present means the entry already exists, so it is edited under
                // that code; for example, code 3 leads to EditAcademicAuthorOrder(model, 3). A
                // null code adds a new entry instead.
                if (model.AuthorOrderCode.HasValue)
                {
                    var response = await _apiWorkFlowAcademicService.EditAcademicAuthorOrder(model, model.AuthorOrderCode);
                    return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiWorkFlowAcademicService.AddAcademicAuthorOrder(model);
                    return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the service call are logged and then fall through to the generic
                // error reply below, so the client still receives JSON with success set to false.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Publication Type Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Returns JSON with the delete success message, or the service's failure reply.
                // Thrown errors are handled the same way as in Save.
                var response = await _apiWorkFlowAcademicService.RemoveAcademicAuthorOrder(id);
                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Publication Type Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }



        /// <summary>
        /// OutputCache keeps this response for 60 seconds, so entries added or removed through Save
        /// or Delete may not appear here until the cached copy expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicAuthorOrder()
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicAuthorOrder();
            if (!response.IsSucceded) return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
