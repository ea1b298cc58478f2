/*
 * Serves the employee document type screens by passing each request to the archive API service and
 * turning its reply into views or JSON for Kendo grids and AJAX forms. Every service call returns
 * an object with IsSucceded, Message and Response. On failure the API message goes back to the
 * client instead of an exception being thrown. Index renders the page and the read action feeds
 * the paged grid. The GET Save loads the edit form, while the POST Save and Delete submit changes.
 * GetArcEmpDocumentType supplies a lookup list filtered by the caller's privileges.
 */
using BLL.Base;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.Archive;
using Models.Base.Resources;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using ERPWeb.Helper;
using Models.Archive.Resources;
using Models.Base;


namespace ERPWeb.Areas.Archive.Controllers
{
    public class ArcEmpDocumentTypeController : BaseController
    {
        /// <summary>
        /// Archive API client injected through the constructor; it is the only data source these
        /// actions use.
        /// </summary>
        private readonly IApiArchiveService _apiArchiveService;

        public ArcEmpDocumentTypeController(IApiArchiveService apiArchiveService)
        {
            _apiArchiveService = apiArchiveService;
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> ArcEmpDocumentType_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // Kendo's paging, sorting and filtering request is converted and attached to the
            // search model, so the API returns one page. That page is converted back into a Kendo
            // DataSourceResult below.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiArchiveService.GetArcEmpDocumentType_Read(search);

            if (!response.IsSucceded)
                return ResponseFailedMessage<ArchiveCommonRes>(response.Message, response.StatusCode);

            return Json(ConvertPagingResultToDataSourceResult(response.Response),
                JsonRequestBehavior.AllowGet);
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            EmpDocumentTypeModel model;
            // A null id opens an empty model for adding; any value loads the existing record. A
            // failed load returns JSON with success false rather than a form.
            if (id != null)
            {
                var response = await _apiArchiveService.GetArcEmpDocumentType(id);
                if (!response.IsSucceded)
                    return Json(new { success = false, msg = response.Message });

                model = response.Response;
            }
            else
            {
                model = new EmpDocumentTypeModel();
            }
            // AJAX requests get only the partial form, such as for a popup, while direct
            // navigation gets the full page.
            return Request.IsAjaxRequest() ? PartialView(model) : View(model);
        }


        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(EmpDocumentTypeModel model)
        {
            if (!ModelState.IsValid)
                return Json(new { success = false, msg = GetModelError() });

            try
            {
                // DocumentTypeCode decides the path: a value means the record exists and is edited
                // under that code, and null means a new record is added.
                if (model.DocumentTypeCode != null)
                {
                    var response = await _apiArchiveService.EditArcEmpDocumentType(model, model.DocumentTypeCode);

                    return response.IsSucceded
                        ? Json(new { success = true, msg = ValidationMessageRes.SaveSuccess })
                        : Json(new { success = false, msg = response.Message });

                }

                {
                    var response = await _apiArchiveService.AddArcEmpDocumentType(model);

                    return response.IsSucceded
                        ? Json(new { success = true, msg = ValidationMessageRes.SaveSuccess })
                        : Json(new { success = false, msg = response.Message });
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the API call are logged and then fall through to the general
                // error response below, so the client always gets the same success/msg JSON shape.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Employee Document Type Error", false);

            }

            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }


        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _apiArchiveService.RemoveArcEmpDocumentType(id);
                return response.IsSucceded
                    ? Json(new { success = true, msg = ValidationMessageRes.DeleteSuccess })
                    : Json(new { success = false, msg = response.Message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Employee Document Type Error", false);
            }

            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// The browser may cache this list for 60 seconds, so a change in privileges or
        /// availability can take up to a minute to show for that client.
        /// </summary>
        [OutputCache(Duration = 60, Location = System.Web.UI.OutputCacheLocation.Client)]
        public async Task<ActionResult> GetArcEmpDocumentType()
        {
            var response = await _apiArchiveService.GetArcEmpDocumentType();
            if (!response.IsSucceded)
                return ResponseFailedMessage<ArchiveCommonRes>(response.Message, response.StatusCode);
            // Callers without the ShowDocumentNotAvailable privilege receive only types flagged
            // IsAvailableToEmployee. For example, of five types with two unflagged, they get
            // three.
            var showDocumentNotAvailable = CommonHelper.CheckAuthorization((int)ArchivePrivileges.ShowDocumentNotAvailable);
            if (!showDocumentNotAvailable)
            {
                var result = response.Response.Where(x => x.IsAvailableToEmployee).ToList();
                return Json(result, JsonRequestBehavior.AllowGet);
            }
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
