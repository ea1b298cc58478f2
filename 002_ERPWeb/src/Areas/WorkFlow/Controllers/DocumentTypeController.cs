/*
 * Serves workflow document types to a Kendo grid and saves edits back through the injected
 * workflow API service. Index renders the page, and DocumentType_Read fetches the whole list and
 * shapes it for the grid. Save posts the complete edited list in a single call, and
 * GetDocumentTypes returns the list as plain JSON. Every action reads and writes only through that
 * service, and the controller keeps no state of its own between requests.
 */
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using BLL.Base;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using SST.Integration.Dto;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class DocumentTypeController : BaseController
    {
        #region Services
        /// <summary>
        /// Sole dependency, assigned once by the constructor and used by every action that reads or
        /// writes document types.
        /// </summary>
        private readonly IApiWorkFlowService _apiWFService;

        #endregion

        #region Constructors

        public DocumentTypeController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
        }

        #endregion
        #region Actions
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> DocumentType_Read(
          [DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // The service call takes no filter, so the whole list comes back and
            // ToDataSourceResult then applies the grid's paging, sorting and filtering in memory.
            var response = await _apiWFService.GetDocumentType_Read();
            var result = response.Response; // List<DocumentsTypeModel>

            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "documentTypes", JsonDataType = typeof(System.Collections.Generic.List<DocumentsTypeModel>))]
        public async Task<ActionResult> Save(System.Collections.Generic.List<DocumentsTypeModel> documentTypes)
        {
            try
            {
                // The whole edited list goes in one call, so the service reports a single success
                // or failure for the batch.
                var response = await _apiWFService.EditDocumentType(documentTypes);

                bool status;
                string message;

                // Only IsSucceded is read here; any message from the service is dropped and
                // replaced by a resource text.
                if (response.IsSucceded)
                {
                    status = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    status = false;
                    message = ValidationMessageRes.SaveFailed;
                }

                return Json(new
                {
                    success = status,
                    message = message
                });
            }
            catch (Exception ex)
            {
                // After logging, control falls through to the general-error JSON below, so the
                // client always gets a success/message pair.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Documents Type Error");
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }
        #endregion
        public async Task<JsonResult> GetDocumentTypes()
        {
            var response = await _apiWFService.GetDocumentType();
            var result = response.Response; // IList<DocumentsTypeModel>

            // MVC's Json blocks GET responses unless AllowGet is given, which is why every read
            // action in this controller passes it.
            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
