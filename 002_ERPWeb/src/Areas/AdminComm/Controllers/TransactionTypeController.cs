/*
 * MVC controller for the transaction type admin screen. It renders the index and edit views,
 * serves the Kendo grid, saves and deletes records through TransactionTypeRepository, and returns
 * lookup lists as JSON. Each write checks its privilege, calls the repository, then reads
 * OperationResult, where a positive value means success, to pick the message. When
 * AppSettings.AuditingDataEnabled is on, the prior record is loaded before the write and an audit
 * entry is written afterwards on a background thread, so the JSON response does not wait for
 * logging.
 */
namespace ERPWeb.Areas.AdminComm.Controllers
{
    using Models = global::Models;
    #region Using

    using System.Threading;
    using System.Web;
    using System.Web.Mvc;
    using ERPWeb.Controllers;

    using BLL.AdminComm;
    using BLL.Base;

    using global::Models.Base;
    using global::Models.AdminComm;
    using SSTArchitectureBase.Paging;
    using Kendo.Mvc.UI;
    using System.Collections.Generic;
    using global::Models.Base.Resources;
    using global::Models.AdminComm.Resources;

    #endregion

    public class TransactionTypeController : BaseController
    {
        #region Action Function

        #region Index

        [Audit]
        public ActionResult Index()
        {
            // Without the read privilege the UnAuthorized view is returned rather than an HTTP
            // error status.
            if (!CheckAuthorization((int)AdminCommPrivileges.AdminCommTransactionTypeRead))
            {
                return View(UnAuthorized);
            }
            else
            {
                return View();
            }
        }
        #endregion Index

        /// <summary>
        /// Turns the Kendo DataSourceRequest into a paging request so the repository does the
        /// paging; Total carries the full row count for the grid's pager, not the page length.
        /// </summary>
        public ActionResult TransactionType_Read([DataSourceRequest] DataSourceRequest request)
        {
            TransactionTypeRepository oTransactionTypeRepository = new TransactionTypeRepository(ConnectionString, CurrentLanguage);

            PagingResult<TransactionTypeModel> oTransactionTypeModels = oTransactionTypeRepository.GetAll(ConvertDataSourceRequestToPagingRequest(request));
            DataSourceResult dataSourceResult = new DataSourceResult()
            {
                Data = oTransactionTypeModels.Items,
                Total = oTransactionTypeModels.Count
            };

            return Json(dataSourceResult, JsonRequestBehavior.AllowGet);
        }

        #region Save Function

        public ActionResult Save(int? id)
        {
            // A present id means an edit, so the edit privilege is needed; no id means an add.
            // Posting the form checks the separate Save privilege.
            var privilege = id.HasValue ? AdminCommPrivileges.AdminCommTransactionTypeEdit : AdminCommPrivileges.AdminCommTransactionTypeAdd;
            if (!CheckAuthorization((int)privilege))
            {
                return View(UnAuthorized);
            }
            TransactionTypeModel oTransactionTypeModel;
            TransactionTypeRepository oTransactionTypeRepository = new TransactionTypeRepository(ConnectionString, CurrentLanguage);

            if (id.HasValue)
            {
                oTransactionTypeModel = oTransactionTypeRepository.GetById(id.Value);
            }
            else
            {
                oTransactionTypeModel = new TransactionTypeModel();
            }

            // AJAX callers get the form as a partial, such as for a popup; a direct navigation
            // gets the full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView(oTransactionTypeModel);
            }

            return View(oTransactionTypeModel);

        }

        [HttpPost]
        public ActionResult Save(TransactionTypeModel model)
        {
            if (!CheckAuthorization((int)AdminCommPrivileges.AdminCommTransactionTypeSave))
            {
                return View(UnAuthorized);
            }
            // Validation errors come back as JSON with result false, not as a redisplayed view.
            if (!ModelState.IsValid)
            {
                return Json(new { result = false, message = GetModelError() });
            }

            try
            {
                TransactionTypeRepository oTransactionTypeRepository = new TransactionTypeRepository(ConnectionString, CurrentLanguage);

                TransactionTypeModel oldEntity = null;
                // The old record is loaded only for an edit with auditing on, so the audit can
                // show the record before and after.
                if (model.TransactionTypeCode.HasValue && AppSettings.AuditingDataEnabled)
                {
                    oldEntity = oTransactionTypeRepository.GetById(model.TransactionTypeCode.Value);
                }

                // A null TransactionTypeCode means an insert; Add's return value becomes the code,
                // which LogDataSave then needs.
                if (model.TransactionTypeCode.HasValue)
                {
                    oTransactionTypeRepository.Edit(model);
                }
                else
                {
                    model.TransactionTypeCode = oTransactionTypeRepository.Add(model);
                }

                bool isSuccess;
                string strMessage;
                // OperationResult is set by the Add or Edit just called; zero or below is treated
                // as failure.
                if (oTransactionTypeRepository.OperationResult > 0)
                {
                    isSuccess = true;
                    strMessage = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    isSuccess = false;
                    strMessage = ValidationMessageRes.SaveFailed;
                }

                if (isSuccess && AppSettings.AuditingDataEnabled)
                {
                    // The code passed is either the one that came with the model or the one Add
                    // just returned.
                    LogDataSave(model.TransactionTypeCode.Value, oldEntity);
                }

                return Json(new { result = isSuccess, message = strMessage });
            }
            catch (System.Exception exp)
            {

                // The exception is logged and control falls through to the generic error JSON
                // below.
                LogInterface.WriteLog(exp.ToString(), LogInterface.LogCategory.Error, "Save Transaction Type Error");

            }
            return Json(new { result = false, message = ValidationMessageRes.GeneralError });
        }


        /// <summary>
        /// Reads the request, user code and connection strings into locals first, so the thread
        /// body works on those captured values.
        /// </summary>
        private void LogDataSave(int transactionTypeCode, TransactionTypeModel oldEntity)
        {
            HttpRequestBase request = HttpContext.Request;
            int cUserCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            Thread oThread = new Thread(t =>
            {
                TransactionTypeRepository oTransactionTypeRepository = new TransactionTypeRepository(connectionString, CurrentLanguage);
                // The saved record is read again on the thread, so the audit shows what was
                // actually stored.
                TransactionTypeModel newEntity = oTransactionTypeRepository.GetById(transactionTypeCode);

                LoggingModel oLoggingModel = new Models.Base.LoggingModel();
                oLoggingModel.NewEntity = newEntity;
                oLoggingModel.OldEntity = oldEntity;
                // A null oldEntity marks an insert and picks the Create remarks and audit type;
                // otherwise the entry is an Update.
                oLoggingModel.Remarks = oldEntity == null ? "Inserting new Type for Transaction" : "Updating Transaction Type";
                oLoggingModel.RemarksAr = oldEntity == null ? "إضافة نوع جديد للمعاملة" : "تعديل نوع المعاملة";
                oLoggingModel.AuditType = oldEntity == null ? AuditTypes.Create : AuditTypes.Update;

                LogAsync(request, cUserCode, SystemMenus.AdminCommTransactionType, new List<LoggingModel> { oLoggingModel }, connectionString, loggingConnectionString);

            });
            // As a background thread, a pending audit write does not keep the process from
            // shutting down.
            oThread.IsBackground = true;
            oThread.Start();

        }

        #endregion Save Function

        #region Delete Function

        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)AdminCommPrivileges.AdminCommTransactionTypeDelete))
            {
                return View(UnAuthorized);
            }
            try
            {
                TransactionTypeRepository oTransactionTypeRepository = new TransactionTypeRepository(ConnectionString, CurrentLanguage);

                TransactionTypeModel oldEntity = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    oldEntity = oTransactionTypeRepository.GetById(id);
                }

                // oldEntity was captured before this call, so the audit still holds the removed
                // record.
                oTransactionTypeRepository.Delete(id);
                bool isSuccess;
                string strMessage;
                if (oTransactionTypeRepository.OperationResult > 0)
                {
                    isSuccess = true;
                    strMessage = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    isSuccess = false;
                    // Negative codes name the related data that blocks deletion, for example -2
                    // gives the message about users; any other non-positive value gives the
                    // generic failure.
                    switch (oTransactionTypeRepository.OperationResult)
                    {
                        case -1:
                            strMessage = TransactionTypeRes.MsgTransactionTypeRelatedToGroups;
                            break;

                        case -2:
                            strMessage = TransactionTypeRes.MsgTransactionTypeRelatedToUsers;
                            break;

                        case -3:
                            strMessage = TransactionTypeRes.MsgTransactionTypeRelatedToTracks;
                            break;

                        case -4:
                            strMessage = TransactionTypeRes.MsgTransactionTypeRelatedToEmployeesTracks;
                            break;

                        default:
                            strMessage = ValidationMessageRes.DeleteFailed;
                            break;
                    }
                }

                if (isSuccess && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity);
                }

                return Json(new { result = isSuccess, message = strMessage });
            }

            catch (System.Exception exp)
            {
                LogInterface.WriteLog(exp.ToString(), LogInterface.LogCategory.Error, "Delete Transaction Type Error");

            }
            return Json(new { result = false, message = ValidationMessageRes.GeneralError });

        }

        /// <summary>
        /// Only the old entity is logged, since a delete has no new one.
        /// </summary>
        private void LogDataDelete(TransactionTypeModel oldEntity)
        {
            HttpRequestBase request = HttpContext.Request;
            int cUserCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            Thread oThread = new Thread(t =>
            {
                LoggingModel oLoggingModel = new LoggingModel();
                oLoggingModel.OldEntity = oldEntity;
                oLoggingModel.Remarks = "Removing Transaction Type";
                oLoggingModel.RemarksAr = "حذف نوع المعاملة";
                oLoggingModel.AuditType = AuditTypes.Delete;

                LogAsync(request, cUserCode, SystemMenus.AdminCommTransactionType, new List<LoggingModel> { oLoggingModel }, connectionString, loggingConnectionString);
            });

            oThread.IsBackground = true;
            oThread.Start();
        }

        #endregion Delete Function
        #endregion Action Function

        #region Json Result

        /// <summary>
        /// Output is cached for 60 seconds, so a change saved in that time may not show in this
        /// list at once.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetTransactionTypes()
        {
            TransactionTypeRepository oRepository = new TransactionTypeRepository(ConnectionString, CurrentLanguage);
            List<TransactionTypeModel> transactionTypeLst = oRepository.GetTransactionTypes();

            return Json(transactionTypeLst, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Same list shape as GetTransactionTypes, but uses the repository overload that takes
        /// employeeCode and is not cached.
        /// </summary>
        public JsonResult GetTransactionTypesByEmployee(int employeeCode)
        {
            TransactionTypeRepository oRepository = new TransactionTypeRepository(ConnectionString, CurrentLanguage);
            List<TransactionTypeModel> transactionTypeLst = oRepository.GetTransactionTypes(employeeCode);

            return Json(transactionTypeLst, JsonRequestBehavior.AllowGet);
        }

        #endregion Json result

    }
}
