/*
 * Lets users browse, edit and create mobile notification templates tied to request types. Each
 * screen action is gated by its own permission code. Saving adds or edits through the repository,
 * and when data auditing is on it logs before and after snapshots on a background thread. It also
 * builds the list of placeholder fields a template may insert for a request type, pairing each
 * translated label with a Razor-style token.
 */
using BLL.WorkFlow;
using BLL.Base;
using BLL.Common;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Common;
using Models.Base;
using Models.WorkFlow;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Controllers
{
    public class MobileNotificationTemplateController : BaseController
    {

        [Audit]
        public ActionResult Index()
        {
            // Users without this permission get the UnAuthorized view instead of the page.
            if (!CheckAuthorization(1372))
                return View(UnAuthorized);


            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            ViewBag.RequestTypes = requestTypeRepository.GetAllActiveTypes();


            MobileNotificationTemplateRepository mobileNotificationTemplateRepository = new MobileNotificationTemplateRepository(ConnectionString, CurrentLanguage);
            ViewBag.MobileNotificationTypes = mobileNotificationTemplateRepository.GetMobileNotificationTypes();

            return View();
        }

        


        public ActionResult MobileNotificationTemplate_Read([DataSourceRequest] DataSourceRequest request, int? requestTypeCode)
        {
            MobileNotificationTemplateRepository mobileNotificationTemplateRepository = new MobileNotificationTemplateRepository(ConnectionString, CurrentLanguage);

            // The Kendo grid request is converted to the repository's paging request and the paged
            // result is converted back for the grid.
            var result = mobileNotificationTemplateRepository.GetAll(ConvertDataSourceRequestToPagingRequest(request), requestTypeCode);


            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// With no id the form opens on an empty model for a new template; otherwise the existing
        /// template is loaded.
        /// </summary>
        public ActionResult Save(int? id)
        {
            if (!CheckAuthorization(1373))
            {
                return View(UnAuthorized);
            }
            MobileNotificationTemplateModel model = new MobileNotificationTemplateModel();
            MobileNotificationTemplateRepository mobileNotificationTemplateRepository = new MobileNotificationTemplateRepository(ConnectionString, CurrentLanguage);
            if (id != null)
            {
                model = mobileNotificationTemplateRepository.GetById((int)id);
            }


            if (Request.IsAjaxRequest())
            {
               
                // Ajax callers get the partial view, and a full navigation gets the complete view.
                return PartialView(model);
            }
            return View(model);
        }


        [HttpPost]
        public ActionResult Save(MobileNotificationTemplateModel model)
        {

            if (!CheckAuthorization(1374))
                return View(UnAuthorized);
                
            if (!ModelState.IsValid)
            {
                // An invalid model returns error=false with the model errors; in this controller a
                // true error flag means success.
                return Json(new { error = false, msg = GetModelError() });
            }
            var error = false;
            var msg = "";
            try
            {

                MobileNotificationTemplateRepository mobileNotificationTemplateRepository = new MobileNotificationTemplateRepository(ConnectionString, CurrentLanguage);


                // A present template code means an edit. The stored record is read before the
                // edit, and only when auditing is on, so the log can compare old and new values.
                var IsEdit = model.MobileNotificationTemplateCode != null;
                MobileNotificationTemplateModel oldEntity = null;
                if (IsEdit && AppSettings.AuditingDataEnabled)
                {
                    oldEntity = mobileNotificationTemplateRepository.GetById(model.MobileNotificationTemplateCode.Value);

                }

                if (model.MobileNotificationTemplateCode != null)
                    mobileNotificationTemplateRepository.Edit(model);
                else
                    model.MobileNotificationTemplateCode = mobileNotificationTemplateRepository.Add(model);

                // Success is judged only by the repository's OperationResult being positive.
                if (mobileNotificationTemplateRepository.OperationResult > 0)
                {
                    error = true;
                    msg = global::Models.Base.Resources.ValidationMessageRes.SaveSuccess;

                    if (AppSettings.AuditingDataEnabled)
                    {
                        
                        // The saved row is reloaded from the repository instead of logging the
                        // posted model.
                        var newEntity = mobileNotificationTemplateRepository.GetById(model.MobileNotificationTemplateCode.Value);

                        LogDataSave(newEntity, oldEntity);
                    }

                }
                else
                {
                    error = false;
                    msg = global::Models.Base.Resources.ValidationMessageRes.SaveFailed;

                }
            }
            catch (Exception ex)
            {
                error = false;
                msg = global::Models.Base.Resources.ValidationMessageRes.GeneralError;
                // The exception is written to the database log category and the user gets only the
                // generic error message.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Database, "Save Mobile Real Time Notifications Error", false);
            }

            return Json(new { error = error, msg = msg });

        }

        /// <summary>
        /// The request, user code and connection strings are captured into locals before the thread
        /// starts, so the thread does not read controller state after the action returns.
        /// </summary>
        private void LogDataSave(MobileNotificationTemplateModel newEntity, MobileNotificationTemplateModel oldEntity)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;

            var connectionString = this.ConnectionString;
            var loggingConnectionString = this.LoggingConnectionString;

            var th = new Thread(delegate (object t)
            {
                var log = new LoggingModel();
                log.OldEntity = oldEntity;
                log.NewEntity = newEntity;
                // A null old entity marks an insert: it selects the insert remarks in both
                // languages and the insert audit type.
                log.Remarks = oldEntity == null ? "Inserting Mobile Real Time Notifications " : "Updating Mobile Real Time Notifications";
                log.RemarksAr = oldEntity == null ? "إضافة الاشعارات اللحظية للموبايل " : "تعديل الاشعارات اللحظية للموبايل";
                log.AuditType= oldEntity == null ?AuditTypes.Insert: AuditTypes.Update;




                LogAsync(request, userCode, SystemMenus.Mobile_Notification_Template_Screen, new List<LoggingModel> { log }, connectionString, loggingConnectionString, null);
            });

            // As a background thread it does not keep the process alive. Logging failures are
            // never reported back to the save response.
            th.IsBackground = true;
            th.Start();
        }

        /// <summary>
        /// The response is output-cached for 60 seconds, so type changes may take up to a minute to
        /// appear.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetMobileNotificationTypes()
        {
            MobileNotificationTemplateRepository mobileNotificationTemplateRepository = new MobileNotificationTemplateRepository(ConnectionString, CurrentLanguage);
            var mobileNotificationTypes = mobileNotificationTemplateRepository.GetMobileNotificationTypes();
            return Json(mobileNotificationTypes, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetDynamicFieldsForMobileNotifByReqType(int requestType)
        {
            var mobileNotificationTemplateRepository = new MobileNotificationTemplateRepository(ConnectionString, CurrentLanguage);
            var dynamicObject = mobileNotificationTemplateRepository.GetDynamicFieldsByRequestType(requestType);
            var resultObjList = new List<dynamic>();
            // The fields come from reflection over the returned object's public properties, and
            // only properties carrying a DisplayAttribute produce an entry.
            Type myType = dynamicObject.GetType();
            var props = myType.GetProperties();
            foreach (PropertyInfo prop in props)
            {
                DisplayAttribute myAttribute = prop.GetCustomAttribute(typeof(DisplayAttribute)) as DisplayAttribute;
                string translatedResult = "";

                if (myAttribute != null)
                {

                    ResourceManager RMan = new ResourceManager(myAttribute.ResourceType);
                    // The four department and section labels come from CommonHelper.GetLabelName,
                    // using Name for English and Arabic_Name otherwise, instead of the resource
                    // file.
                    switch (myAttribute.Name)
                    {

                        case "DepartmentNameLabel":
                            translatedResult = (CurrentLanguage == Languages.English ? CommonHelper.GetLabelName("DepartmentNameEn").Name : CommonHelper.GetLabelName("DepartmentNameEn").Arabic_Name);
                            break;
                        case "DepartmentNameLabelAr":
                            translatedResult = (CurrentLanguage == Languages.English ? CommonHelper.GetLabelName("DepartmentNameAr").Name : CommonHelper.GetLabelName("DepartmentNameAr").Arabic_Name);
                            break;
                        case "SectionNameLabel":
                            translatedResult = (CurrentLanguage == Languages.English ? CommonHelper.GetLabelName("SectionNameEn").Name : CommonHelper.GetLabelName("SectionNameEn").Arabic_Name);
                            break;
                        case "SectionNameLabelAr":
                            translatedResult = (CurrentLanguage == Languages.English ? CommonHelper.GetLabelName("SectionNameAr").Name : CommonHelper.GetLabelName("SectionNameAr").Arabic_Name);
                            break;


                    }
                    // Any other label is looked up in the attribute's resource type by its Display
                    // name.
                    translatedResult = translatedResult != "" ? translatedResult : RMan.GetString(myAttribute.Name);
                    // The token sits in a non-editable span so the template editor keeps it as one
                    // unit. A property EmployeeName gives "<span
                    // contenteditable='false'>@Raw(Model.EmployeeName)</span>".
                    var subObject = new { FieldName = translatedResult, Value = "<span contenteditable='false'>@Raw(Model." + prop.Name + ")</span>" };
                    resultObjList.Add(subObject);

                }
            }
            // The result is a list of FieldName and Value pairs, one per displayed property, in
            // reflection order.
            return Json(resultObjList, JsonRequestBehavior.AllowGet);
        }

    }
}
