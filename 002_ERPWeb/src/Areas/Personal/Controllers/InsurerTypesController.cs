/*
 * Maintains insurer types in the Personal area with the same flow as the other lookup controllers:
 * a page, a paged Kendo grid read, a create or edit partial, and save and delete actions that
 * return JSON. All data goes through IApiPersonalService. These actions call no CheckAuthorization
 * with a privilege code and rely only on the SSTAuthorizationActionFilterBefore and Audit
 * attributes. GetInsurers returns the full list for lookups, cached for 60 seconds.
 */
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Personal;
using SSTArchitectureBase.Paging;
using AutoMapper;
using ERPWeb.Areas.Personal.IServices;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using System.Web.SessionState;
using Kendo.Mvc.Extensions;
using BLL.Common;
using ERPWeb.Helper;
using ERPWeb.Controllers;
using Models.Base.Resources;
using Models.Personal.Resources;
using System.Drawing.Printing;
using Models.Common;
using BLL.Personal;
using Models.Common.Resources;
using Models.BasicData.Resources;

namespace ERPWeb.Areas.Personal.Controllers
{
    public class InsurerTypesController : BaseController
    {


        /// <summary>
        /// Injected once through the constructor and used by every action.
        /// </summary>
        private readonly IApiPersonalService _apiPersonlaService;


        /// <summary>
        /// ctor
        /// </summary>
        public InsurerTypesController(IApiPersonalService apiPersonlaService)
        {
            _apiPersonlaService = apiPersonlaService;
        }

        #region InsurerTypes




        #region Index
        /// <summary>
        /// read all 
        /// </summary>
        /// <returns>index page</returns>
        [SSTAuthorizationActionFilterBefore()]
        [Audit]
        public ActionResult Index()
        {
            // Renders the page directly, with no privilege check inside the method.
            return View();
        }
        #endregion

        #region InsurerTypes_Read
        [SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> InsurerTypes_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel searchModel)
        {
            // Stores the converted Kendo paging request on the search model, so the service
            // returns only the requested page.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiPersonlaService.InsurerTypes_Read(searchModel);
            // A null Response is replaced by an empty PagingResult, so the grid gets zero rows
            // instead of null.
            var result = response.Response ?? new PagingResult<InsurerTypesModel>();
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }
        #endregion


        #region Save
        /// <summary>
        ///  view save page
        /// </summary>
        /// <returns>save page</returns>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // With no id, an empty model is shown; its null InsurerCode makes the later POST add a
            // new record.
            if (!id.HasValue)
            {
                return PartialView(new InsurerTypesModel());
            }
            var response = await _apiPersonlaService.GetInsurerType(id);
            // On failure the service message and status code are turned into an error result
            // through CommonRes.
            return response.IsSucceded ? PartialView(response.Response) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
        }
        #endregion

        #region Save

        /// <summary>
        /// save model
        /// </summary>
        /// <param name="model">Save Model</param>
        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public async Task<ActionResult> Save(InsurerTypesModel model)
        {
            // Validation runs before the try block, so invalid input returns success false with
            // the model errors and never reaches the service.
            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() });
            try
            {
                var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                WebApiResponse<InsurerTypesModel> response;
                // A non-null InsurerCode edits the record under that code; a null code adds a new
                // insurer type.
                if (model.InsurerCode != null)
                {
                    response = await _apiPersonlaService.EditInsurerType(model, model.InsurerCode);
                }
                else
                {
                    response = await _apiPersonlaService.AddInsurerType(model);
                }


                // The priorityExist failure is translated through CommonRes and returned as JSON;
                // any other failure goes to ResponseFailedMessage.
                if (!response.IsSucceded && response.Message == "priorityExist")
                {
                    return Json(new { success = false, message = ResourceMessage<CommonRes>(response.Message) }, JsonRequestBehavior.AllowGet);
                }
                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess })
                    : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception exp)
            {
                // After logging, control continues to the GeneralError JSON, so the client always
                // receives a success/message object.
                BLL.Base.LogInterface.WriteLog(exp.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Save Insurer Type Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }
        #endregion

        #region Delete     

        /// <summary>
        ///  delete entity
        /// </summary>
        /// <returns>true when delete with success </returns>
        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Deletes by the integer id posted from the grid.
                var response = await _apiPersonlaService.RemoveInsurerType(id);

                // A failed delete is worded through OrganizationCategoryRes resources.
                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.DeleteSuccess })
                        : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception exp)
            {
                // Logs the exception, then falls through to the generic error reply below.
                BLL.Base.LogInterface.WriteLog(exp.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Delete Insurer Type Error");
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }
        #endregion

        #endregion

        #region GetInsurerType
        /// <summary>
        /// get all GetInsurerType
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetInsurers()
        {
            // OutputCache holds this result for 60 seconds, so new or removed insurer types may
            // not appear within that window.
            var response = await _apiPersonlaService.GetInsurerTypesList();
            IList<InsurerTypesModel> result = response.Response;
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
