/*
 * Serves the notification template screens: it lists templates for a Kendo grid, shows and saves
 * an add/edit form, deletes templates by id, and supplies the placeholder fields a template editor
 * can insert for a chosen template type. Every action builds a fresh
 * NotificationTemplateRepository from the base controller's ConnectionString and CurrentLanguage
 * and calls one operation on it. Write actions then read the repository's OperationResult to
 * decide success. Save and Delete answer with a Json object holding Success and a resource-string
 * Message, so the client never receives exception text. GetDynamicFieldsByType maps a numeric type
 * to a fields class and reflects over its Display-annotated properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Resources;
using System.Web.Mvc;
using BLL.NotificationService;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base.Resources;
using Models.NotificationService;
using Models.NotificationService.Resources;

namespace ERPWeb.Areas.NotificationService.Controllers
{
    /// <summary>
    /// Notification Management Controller
    /// </summary>
    public class NotificationTemplateController : BaseController
    {
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public ActionResult NotificationTemplate_Read([DataSourceRequest] DataSourceRequest request)
        {
            NotificationTemplateRepository notificationTemplateRepository = new NotificationTemplateRepository(ConnectionString, CurrentLanguage);
            // ToDataSourceResult applies the grid request's paging, sorting and filtering to the
            // full list returned by GetAll; AllowGet is required because this action answers a
            // GET.
            return Json(notificationTemplateRepository.GetAll().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        #region Save, Delete Notification
        
        /// <summary>
        /// Return the add / edit view of the notification template (partial view for ajax requests)
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Save(int? id)
        {
            NotificationTemplateModel model;

            NotificationTemplateRepository notificationTemplateRepository = new NotificationTemplateRepository(ConnectionString, CurrentLanguage);
            // A null id means a new template is being created; any value loads the existing record
            // with that id.
            if (id != null)
            {
                     model = notificationTemplateRepository.GetById(id.Value);
            }
            else
            {
                     model = new NotificationTemplateModel();
                     // New templates always start as non-default.
                     model.IsDefault = false;                   
            }


            // Ajax requests get only the partial view, without the layout, while a normal
            // navigation gets the full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);
        }

        /// <summary>
        /// Add Or Update the same model <br />
        /// -- Return Json Object to popup in the kendo grid (Success, message )
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Save(NotificationTemplateModel model)
        {
            // Validation failures return before any repository is created, and the message comes
            // from GetModelError.
            if (!ModelState.IsValid)
            { return Json(new { Success = false, Message = GetModelError() }); }

            // operation varribles
            bool operationSuccess;
            string message;

            try
            {
                NotificationTemplateRepository notificationTemplateRepository = new NotificationTemplateRepository(ConnectionString, CurrentLanguage);

                // A non-null NotificationTemplateCode selects Edit and a null one selects Add, so
                // the form must post the code back for existing records or the save goes through
                // Add instead.
                if (model.NotificationTemplateCode != null)
                {
                    notificationTemplateRepository.Edit(model);
                }
                else
                {
                    notificationTemplateRepository.Add(model);
                }

                // OperationResult is read only after the call: any value above zero counts as
                // success, while zero or a negative value counts as failure.
                if (notificationTemplateRepository.OperationResult > 0)
                {
                    operationSuccess = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    operationSuccess = false;
                    message = ValidationMessageRes.SaveFailed;
                }
            }
            catch (Exception)
            {
                // Any exception from the repository is caught here and reported only as the
                // general error message; nothing is logged in this action.
                operationSuccess = false;
                message = ValidationMessageRes.GeneralError;
            }

            return Json(new { Success = operationSuccess, Message = message });
        }

        /// <summary>
        /// Delete The notification type from DB and return Json Object contains (value of operation Success if +ve, message )
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Delete(int id)
        {
            // operation varribles
            bool operationSuccess;
            string message;

            try
            {
                NotificationTemplateRepository notificationTemplateRepository = new NotificationTemplateRepository(ConnectionString, CurrentLanguage);
                notificationTemplateRepository.Delete(id);

                // As in Save, a positive OperationResult means the delete took effect.
                if (notificationTemplateRepository.OperationResult > 0)
                {
                    operationSuccess = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else 
                {
                    operationSuccess = false;
                    switch (notificationTemplateRepository.OperationResult)
                    {
                        // A result of -1 is answered with
                        // EmailTemplateRes.MsgEmailTemplateRelatedToLevel so the client sees that
                        // specific reason; every other non-positive value falls to the generic
                        // DeleteFailed text.
                        case -1:
                            message = EmailTemplateRes.MsgEmailTemplateRelatedToLevel;
                            break;
                        default:
                            message = ValidationMessageRes.DeleteFailed;
                            break;
                    }
                }
            }
            catch (Exception)
            {
                operationSuccess = false;
                message = ValidationMessageRes.GeneralError;
            }

            return Json(new { Success = operationSuccess, Message = message });
        }
        #endregion
        
        #region Dynamic Fields

        public JsonResult GetEmailTemplateTypes()
        {
            // Passes the repository's template types to the client unchanged as JSON, readable by
            // GET.
            var templateTypes = new NotificationTemplateRepository(ConnectionString, CurrentLanguage).GetNotificationTemplateTypes();
            return Json(templateTypes, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetDynamicFieldsByType(int templateType)
        {
            object templateDynamicFiles;
            // Several type numbers share one fields class: 1 and 2 use MissingInOutFields, 3 and 4
            // use LateShortTimeFields, and 14 through 24 all use ExpireDateFields. Types 26 and 27
            // are matched out of numeric order, so switch order does not matter here.
            switch (templateType)
            {
                case 1:
                case 2:
                    templateDynamicFiles = new MissingInOutFields();
                    break;
                case 3:
                case 4:
                    templateDynamicFiles = new LateShortTimeFields();
                    break;
                case 5:
                    templateDynamicFiles = new TimePermissionFields();
                    break;
                case 6:
                    templateDynamicFiles = new NewHireFields();
                    break;
                case 26:
                    templateDynamicFiles = new AnniversaryHiringEmployeeFields();
                    break;
                case 7:
                    templateDynamicFiles = new ProbationPeriodFields();
                    break;
                case 8:
                    templateDynamicFiles = new ResignationFields();
                    break;
                case 9:
                    templateDynamicFiles = new DepartmentalChangeFields();
                    break;
                case 10:
                    templateDynamicFiles = new BirthDayFields();
                    break;
                case 11:
                    templateDynamicFiles = new VacationFields();
                    break;
                case 12:
                    templateDynamicFiles = new ContractExpirationFields();
                    break;
                case 13:
                    templateDynamicFiles = new PaySlipFields();
                    break;
                case 14:
                case 15:
                case 16:
                case 17:
                case 18:
                case 19:
                case 20:
                case 21:
                case 22:
                case 23:
                case 24:
                    templateDynamicFiles = new ExpireDateFields();
                    break;
                case 25:
                    templateDynamicFiles = new RetirementFields();
                    break;
                case 27:
                    templateDynamicFiles = new VactionDueFields();
                    break;
                default:
                    // An unlisted type yields a plain object, which has no public properties, so
                    // the response is an empty list rather than an error.
                    templateDynamicFiles = new object();
                    break;
            }

            List<object> fields = new List<object>();
            // Only public properties carrying a DisplayAttribute are offered; any other property
            // is skipped.
            foreach (var field in templateDynamicFiles.GetType().GetProperties())
            {
                DisplayAttribute displayAttribute = field.GetCustomAttribute(typeof(DisplayAttribute)) as DisplayAttribute;
                if (displayAttribute != null)
                {
                    // The display text is looked up by the attribute's Name in its ResourceType,
                    // so it follows the current UI culture; a Display attribute without a
                    // ResourceType would make this constructor throw.
                    ResourceManager rmDisplayName = new ResourceManager(displayAttribute.ResourceType);
                    // For a property named Foo, the entry's Value is "<span
                    // contenteditable='false'>@Model.Foo</span>", a non-editable token that the
                    // editor inserts whole into the template body.
                    fields.Add(new
                    {
                        Text = rmDisplayName.GetString(displayAttribute.Name),
                        Value = "<span contenteditable='false'>@Model." + field.Name + "</span>"
                    });
                }
            }
            // The list keeps the property order that reflection returns, and AllowGet is needed
            // for a GET request.
            return Json(fields, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
