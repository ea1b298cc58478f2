/*
 * Reads and saves the recruitment endorsement record through the recruitment API service. Index
 * and GetEndorsement both read the first endorsement the service returns. The Index view posts
 * back to Save, which edits when the model carries an EndorsementCode and adds a new record
 * otherwise. Every result of Save goes back to the browser as JSON with a status flag and a
 * message.
 */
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
    using Models = global::Models;
    public class EndorsementController : BaseController
    {
        /// <summary>
        /// Injected API client. Every read and write in this controller goes through it.
        /// </summary>
        private readonly IApiRecruitmentService _apiRecruitmentService;
        public EndorsementController(IApiRecruitmentService apiRecruitmentService)
        {
            this._apiRecruitmentService = apiRecruitmentService;
        }


        #region Index
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            var model = new Models.Recruitment.EndorsementModel();
            // A failed call keeps the blank model created above, so the default stamping below
            // does not run for it. Only a successful call that returns no record reaches that
            // branch.
            var response = await _apiRecruitmentService.GetFirstEndorsement();
            if (response.IsSucceded)
                model = response.Response;
            if (model == null)
            {
                model = new Models.Recruitment.EndorsementModel();
                // A new record gets the current UTC time converted to the client's time, along
                // with the signed-in user's code. The form therefore shows who created it and when
                // before the first save.
                var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                model.CreationDate = clientDateTime;
                model.CreatedBy = CurrentUser.UserCode;
            }
            return View(model);
        }
        #endregion

            #region Endorsement CRUD
       
        [Audit]
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(EndorsementModel model)
        {
            // Invalid input stops here and never reaches the API. The collected model errors go
            // back in the message field.
            if (!ModelState.IsValid)
            {
                return Json(new { status = false, message = GetModelError() });
            }
            try
            {
                // A code means the endorsement already exists and is updated under that code.
                // Without a code, a new endorsement is added.
                if (model.EndorsementCode != null && model.EndorsementCode.HasValue)
                {
                    var response = await _apiRecruitmentService.EditEndorsement(model, model.EndorsementCode);
                    return response.IsSucceded ? Json(new { status = true, message = ValidationMessageRes.SaveSuccess })
                                               : ResponseFailedMessage<CompanyDomainRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiRecruitmentService.AddEndorsement(model);
                    return response.IsSucceded ? Json(new { status = true, message = ValidationMessageRes.SaveSuccess }) :
                                                 ResponseFailedMessage<CompanyDomainRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the service call are logged and swallowed, so control falls
                // through to the general error JSON below.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Endorsement Error");
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }

        #endregion

        #region Endorsement functions
        /// <summary>
        /// Get Endorsement
        /// </summary>
        /// <returns></returns>
        public async Task<JsonResult> GetEndorsement()
        {
            // The whole service response wrapper is serialized, including its success flag and
            // message, not only the model. AllowGet lets script fetch it with a plain GET.
            var result = await _apiRecruitmentService.GetFirstEndorsement();
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
