/*
 * Serves the email-template-level screens: a grid of levels, an editor that pairs each email
 * template type with the template chosen for one level, and a cached level list. Every action
 * builds its own EmailTemplateRepository from the base controller's ConnectionString and
 * CurrentLanguage, so requests share no state. The GET Save renders the edit form, which posts
 * back as a flat string dictionary to the POST Save; that action answers with a Success/Message
 * JSON object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using NotificationServiceBLL;
using NotificationServiceModels;
using NotificationServiceModels.Resources;
using Kendo.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;

namespace NotificationServiceWeb.Controllers
{
    public class EmailTemplateLevelController : BaseController
    {
        //
        // GET: /EmailTemplateLevel/

        public ActionResult Index()
        {
            return View();
        }

        #region Methods
        /// <summary>
        /// Kendo grid read action: ToDataSourceResult applies the grid's paging, sorting and
        /// filtering from the request to the full level list before it is serialised.
        /// </summary>
        public ActionResult Levels_Read([DataSourceRequest] DataSourceRequest request)
        {
            var emailTemplateLevelBll = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var dataBase = emailTemplateLevelBll.GetLevels().ToDataSourceResult(request);
            return Json(dataBase, JsonRequestBehavior.AllowGet);
        }

        //
        // GET: /EmailTemplateLevel/Save/id
        public ActionResult Save(byte id)
        {
            var bll = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var emailTemplatesOfLevel = bll.GetEmailTemplatesByLevel(id);
            var emailTemplateSelected = new List<EmailTemplateLevelModel>();

            EmailTemplateLevelModel item;
            // Yields one row per template type, so a type with nothing assigned still appears,
            // with an EmailTemplateCode of 0. SingleOrDefault throws if the level holds two
            // templates of the same type.
            foreach (var emailTemplateType in bll.GetEmailTemplateTypes())
            {
                item = emailTemplatesOfLevel.SingleOrDefault(p => p.EmailTemplateTypeCode == emailTemplateType.EmailTemplateTypeCode);
                    emailTemplateSelected.Add(new EmailTemplateLevelModel
                    {
                        EmailTemplateTypeName = emailTemplateType.Name,
                        EmailTemplateTypeCode = emailTemplateType.EmailTemplateTypeCode,
                        EmailTemplateCode = (item != null) ? item.EmailTemplateCode : 0
                    });

                
            }
            // The view reads the rows, the template drop-down items and the level code from
            // ViewBag rather than from a model.
            ViewBag.EmailTemplatesOfLevel = emailTemplateSelected;
            ViewBag.EmailTemplates = bll.GetEmailTemplatesDropDown();
            ViewBag.LevelCode = id;
         

            return IsAjaxRequest() ? PartialView() : View();
        }

        //
        // POST: /EmailTemplateLevel/Save
        [HttpPost]
        public ActionResult Save(Dictionary<string, string> model)
        {
            string successMsg;
            bool success;
            try
            {
                using (var bll = new EmailTemplateRepository(ConnectionString, CurrentLanguage))
                {
                    // Only a positive OperationResult counts as saved. Zero or negative gives
                    // SaveFailed, and any exception gives GeneralError.
                    bll.Save(model);

                    if (bll.OperationResult > 0)
                    {
                        success = true;
                        successMsg = ValidationMessages.SaveSuccess;
                    }
                    else
                    {
                        success = false;
                        successMsg = ValidationMessages.SaveFailed;
                    }
                }
            }
            catch (Exception)
            {
                success = false;
                successMsg = ValidationMessages.GeneralError;
            }
            return Json(new CommonMessageGeneric<bool, string> { Success = success, Message = successMsg });
        }

        /// <summary>
        /// The list is output-cached for 60 seconds, so level changes can take up to a minute to
        /// appear in this response.
        /// </summary>
        [OutputCache(Duration=60)]
        public JsonResult GetLevels()
        {
            var bll = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var list = bll.GetLevels();
            return Json(list, JsonRequestBehavior.AllowGet);
        }
       

        #endregion
    }
}
