using System;
using System.Collections.Generic;
using System.Threading;
using System.Web.Mvc;
using BLL.Recruitment.Services;
using Models.Base;
using Models.Base.Resources;

namespace ERPWeb.Controllers
{
    public partial class BaseController
    {
        /// <summary>
        /// Saves the row through its service and answers { Success, Message }; with data auditing on, the row as it was and as it is
        /// now are logged for the screen (in the background). Any error is logged and answered as the general error.
        /// </summary>
        protected ActionResult ManageLogForSave<TModel>(ISaveService<TModel> service, TModel model, string key, SystemMenus systemMenu, string errorTitle) where TModel : class
        {
            try
            {
                bool audit = AppSettings != null && AppSettings.AuditingDataEnabled;
                TModel oldEntity = audit ? service.GetById(key, CurrentLanguage) : null;
                service.Save(model);
                if (service.OperationResult <= 0)
                    return Json(new { Success = false, Message = ValidationMessageRes.SaveFailed });
                if (audit)
                {
                    TModel newEntity = service.GetById(key, CurrentLanguage);
                    var request = Request;
                    int userCode = CurrentUser.UserCode;
                    string connectionString = ConnectionString, loggingConnectionString = Helper.CommonHelper.SelectedBranch.BranchLogConnection;
                    var thread = new Thread(() => LogAsync(request, userCode, systemMenu, new List<LoggingModel>
                    {
                        new LoggingModel { OldEntity = oldEntity, NewEntity = newEntity, Remarks = errorTitle.Replace("Error", "").Trim(), AuditType = oldEntity == null ? AuditTypes.Add : AuditTypes.Update }
                    }, connectionString, loggingConnectionString)) { IsBackground = true };
                    thread.Start();
                }
                return Json(new { Success = true, Message = ValidationMessageRes.SaveSuccess });
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, errorTitle);
            }
            return Json(new { Success = false, Message = ValidationMessageRes.GeneralError });
        }
    }
}
