/*
 * Serves the document-types screen of the Personal area: Index renders the page,
 * DocumentsTypes_Read feeds a Kendo grid with paged rows, the GET Save returns the create or edit
 * partial, and the POST Save and Delete change records and reply with a success/message JSON
 * object. Every data call goes through the injected IApiPersonalService, whose WebApiResponse
 * results carry IsSucceded, Message, StatusCode and Response. Each action checks its own
 * PersonalPrivileges code first, so reading, creating, updating, writing and deleting are granted
 * separately. GetDocuments returns the whole list for lookups and is output-cached.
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
    public class DocumentsTypesController : BaseController
    {


        /// <summary>
        /// Shared by every action; assigned once in the constructor and never replaced.
        /// </summary>
        private readonly IApiPersonalService _apiPersonlaService;


        /// <summary>
        /// ctor
        /// </summary>
        public DocumentsTypesController(IApiPersonalService apiPersonlaService)
        {
            _apiPersonlaService = apiPersonlaService;
        }

        #region DocumentsTypes




        #region Index
        /// <summary>
        /// read all 
        /// </summary>
        /// <returns>index page</returns>
        [SSTAuthorizationActionFilterBefore()]
        [Audit]
        public ActionResult Index()
        {
            // Uses the base controller's CheckAuthorization with the read privilege; a denied user
            // gets the UnAuthorized view instead of the page.
            if (!CheckAuthorization((int)PersonalPrivileges.ReadIDDocumentG))
                return View(UnAuthorized);



            return View();
        }
        #endregion

        #region DocumentsTypes_Read
        [SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> DocumentsTypes_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel searchModel)
        {
            // Turns the Kendo paging, sorting and filter request into the service's paging form
            // and attaches it to the quick-search model, so one object carries both the search
            // text and the page window.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiPersonlaService.DocumentsTypes_Read(searchModel);
            // A null Response becomes an empty PagingResult, so the grid receives an empty page
            // rather than null.
            var result = response.Response ?? new PagingResult<DocumentsTypesModel>();
            // AllowGet is required because MVC refuses to return JSON to a GET request without it.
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
            // An id means editing an existing type and no id means creating one; for example
            // Save(5) needs UpdateIDDocumentG while Save() needs CreateIDDocumentG.
            PersonalPrivileges privilegeCode = id.HasValue ?
                              PersonalPrivileges.UpdateIDDocumentG
                            : PersonalPrivileges.CreateIDDocumentG;

            if (!CommonHelper.CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);


            if (!id.HasValue)
            {
                // A new record is pre-filled with the next serial from the service, so the form
                // shows the number before anything is saved.
                var Serial = await _apiPersonlaService.GetDocumentsTypesNextSerial();
                DocumentsTypesModel documentsTypesModel = new DocumentsTypesModel();
                documentsTypesModel.Serial = Serial.Response.ToString();
                return PartialView(documentsTypesModel);
            }
            var response = await _apiPersonlaService.GetDocumentsTypes(id);
            // On failure the service message and status code become an error result worded through
            // CommonRes resources, instead of the partial.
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
        public async Task<ActionResult> Save(DocumentsTypesModel model)
        {
            // The post checks one write privilege for both insert and update, whereas the GET form
            // chooses between create and update.
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.WriteIDDocumentG))
                return View(UnAuthorized);

            try
            {
                // Validation errors come back as JSON with success false, so the client form can
                // show them without reloading.
                if (!ModelState.IsValid)
                    return Json(new { success = false, message = GetModelError() });

                var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                WebApiResponse<DocumentsTypesModel> response;
                // A non-null DocumentTypeCode routes to edit with that code as the key; null
                // routes to add. The form must therefore post the code back for existing rows, or
                // the save creates a new record.
                if (model.DocumentTypeCode != null)
                {
                    response = await _apiPersonlaService.EditDocumentsType(model, model.DocumentTypeCode);
                }
                else
                {
                    response = await _apiPersonlaService.AddDocumentsType(model);
                }


                // The priorityExist message is handled on its own: it is looked up as a CommonRes
                // resource and returned as JSON, while every other failure goes through
                // ResponseFailedMessage.
                if (!response.IsSucceded && response.Message == "priorityExist")
                {
                    return Json(new { success = false, message = ResourceMessage<CommonRes>(response.Message) }, JsonRequestBehavior.AllowGet);
                }
                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess })
                    : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception exp)
            {
                // The exception is logged and control falls through to the generic error JSON
                // below, so the client always gets a success/message object.
                BLL.Base.LogInterface.WriteLog(exp.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Save Documnents Type Error");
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
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.DeleteIDDocumentG))
                return View(UnAuthorized);
            try
            {
                // Delete is keyed by the integer id sent by the grid.
                var response = await _apiPersonlaService.RemoveDocumentsType(id);

                // Failure messages here are worded through OrganizationCategoryRes resources, not
                // CommonRes.
                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.DeleteSuccess })
                        : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception exp)
            {
                BLL.Base.LogInterface.WriteLog(exp.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Delete Documents Type Error");
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }
        #endregion

        #endregion


        #region GetDocumentsTypes
        /// <summary>
        /// get all GetDocumentsTypes
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetDocuments()
        {
            // OutputCache keeps this response for 60 seconds, so document types added or removed
            // within that window may not show up for callers yet.
            var response = await _apiPersonlaService.GetDocumentsTypesList();
            IList<DocumentsTypesModel> result = response.Response;
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion

    }
}
