/*
 * Serves the admin screens for transaction categories: a paged grid read, a create/edit form,
 * delete, and a cached list for dropdowns. Every action builds its own
 * TransactionCategoryRepository from the connection string and current language, calls one
 * operation on it, and reads the repository's OperationResult to decide between success and
 * failure messages. When data auditing is on, Save and Delete first read the entity as it was
 * before the change. After a successful change they pass it to a logging helper, which writes the
 * audit record on a background thread so the JSON reply is not held up.
 */
using BLL.AdminComm;
using BLL.Base;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.AdminComm;
using Models.AdminComm.Resources;
using Models.Base.Resources;
using Models.Base;
using SSTArchitectureBase;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using AutoMapper;
using Models.Common;
using BLL.Common;
using Models.Common.Resources;
using CrystalDecisions.Shared;
using Models.Logging;
using Kendo.Mvc.Extensions;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.ReportSource;
using SSTArchitectureBase.Paging;
using System.Threading;

namespace ERPWeb.Areas.AdminComm.Controllers
{
    /// <summary>
    /// Each action checks its own privilege code before touching data, so adding an action means
    /// choosing and checking a privilege as well.
    /// </summary>
    public class TransactionCategoryController : BaseController
    {
        #region Page Actions

        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)AdminCommPrivileges.TransactionCategoryMenu))
            {
                return View(UnAuthorized);
            }

            return View();
        }

        #endregion

        #region Transaction Category

        /// <summary>
        /// The grid's Kendo request is turned into a PagingRequest, so paging happens in the
        /// repository rather than in memory; Total carries the full row count so the grid can draw
        /// its pager while Data holds only the current page.
        /// </summary>
        public ActionResult TransactionCategory_Read([DataSourceRequest] DataSourceRequest request)
        {
            TransactionCategoryRepository _repo = new TransactionCategoryRepository(ConnectionString, CurrentLanguage);
            PagingResult<TransactionCategoryModel> pg = _repo.GetAll(ConvertDataSourceRequestToPagingRequest(request));
            DataSourceResult result = new DataSourceResult
            {
                Data = pg.Items,
                Total = pg.Count
            };

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// One action serves both create and edit: a value in id means edit and needs the Edit
        /// privilege, no id means a blank model and the New privilege. Ajax callers get only the
        /// partial form, for example for a popup, while normal requests get the full page.
        /// </summary>
        public ActionResult Save(int? id)
        {
            AdminCommPrivileges p = id.HasValue ? AdminCommPrivileges.TransactionCategoryEdit : AdminCommPrivileges.TransactionCategoryNew;
            if (!CheckAuthorization((int)p))
            {
                return View(UnAuthorized);
            }

            TransactionCategoryModel model;
            TransactionCategoryRepository _repo = new TransactionCategoryRepository(ConnectionString, CurrentLanguage);
            if (id.HasValue)
            {
                model = _repo.GetById(id.Value);
            }
            else
            {
                model = new TransactionCategoryModel();
            }
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);
        }

        /// <summary>
        /// The save privilege is checked on its own, whatever the GET form required. Invalid model
        /// state is answered with JSON before any database work.
        /// </summary>
        [HttpPost]
        public ActionResult Save(TransactionCategoryModel model)
        {
            if (!CheckAuthorization((int)AdminCommPrivileges.TransactionCategorySave))
            {
                return View(UnAuthorized);
            }

            if (!ModelState.IsValid)
                return Json(new
                {
                    Success = false,
                    Error = GetModelError()
                });
            try
            {
                TransactionCategoryRepository _repo = new TransactionCategoryRepository(ConnectionString, CurrentLanguage);
                TransactionCategoryModel oldEntity = null;

                // The old row is read before Edit runs; read afterwards it would already hold the
                // new values, and the audit log would show no difference.
                if (model.TransactionCategoryCode.HasValue && AppSettings.AuditingDataEnabled)
                {
                    oldEntity = _repo.GetById(model.TransactionCategoryCode.Value);
                }
                // A null TransactionCategoryCode means insert; Add returns the new code, and it is
                // stored back on the model so the audit log below can read the saved row by that
                // code.
                if (model.TransactionCategoryCode.HasValue)
                {
                    _repo.Edit(model);
                }
                else
                {
                    model.TransactionCategoryCode = _repo.Add(model);

                }
                bool Success;
                string Error;
                // Only a positive OperationResult counts as success; zero or any negative value
                // reports SaveFailed.
                if (_repo.OperationResult > 0)
                {
                    Success = true;
                    Error = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    Success = false;
                    Error = ValidationMessageRes.SaveFailed;
                }
                if (Success && AppSettings.AuditingDataEnabled)
                {
                    LogDataSave(model.TransactionCategoryCode.Value, oldEntity);
                }
                return Json(new
                {
                    Success = Success,
                    Error = Error
                });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Database,
                    "Save Transaction Category Error");
            }
            return Json(new
            {
                Success = false,
                Error = ValidationMessageRes.GeneralError
            });
        }

        /// <summary>
        /// Request, user code and both connection strings are copied into locals before the thread
        /// starts, so the lambda uses values read on the request thread. The new state is read from
        /// the database inside the thread, and a null oldEntity makes the record an Insert rather
        /// than an Update.
        /// </summary>
        private void LogDataSave(int transactionCategoryCode, TransactionCategoryModel oldEntity)
        {
            var request = HttpContext.Request;
            int user = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var thread = new System.Threading.Thread((t) =>
            {
                TransactionCategoryRepository repo = new TransactionCategoryRepository(connectionString, CurrentLanguage);
                TransactionCategoryModel newEntity = repo.GetById(transactionCategoryCode);

                LoggingModel log = new LoggingModel
                {
                    NewEntity = newEntity,
                    OldEntity = oldEntity,
                    Remarks = oldEntity == null ? "Inserting new Category for Transaction" : "Updating Transaction Category",
                    RemarksAr = oldEntity == null ? "إضافة فئة جديد للمعاملة" : "تعديل فئة المعاملة",
                    AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update,
                };
                LogAsync(request, user, SystemMenus.TransactionCategory, new List<LoggingModel> { log }, connectionString, loggingConnectionString);
            });
            // A background thread does not keep the process alive, so an audit write still running
            // at shutdown can be lost.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// OperationResult picks the message: positive means deleted; -1 gives the
        /// category-specific message from TransactionCategoryRes; 0 or any other value gives the
        /// generic DeleteFailed.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)AdminCommPrivileges.TransactionCategoryDelete))
            {
                return View(UnAuthorized);
            }

            try
            {
                TransactionCategoryRepository _repo = new TransactionCategoryRepository(ConnectionString, CurrentLanguage);
                TransactionCategoryModel oldEntity = null;
                // The row must be captured before Delete runs, because afterwards there is nothing
                // left to read for the audit record.
                if (AppSettings.AuditingDataEnabled)
                {
                    oldEntity = _repo.GetById(id);
                }
                _repo.Delete(id);
                bool Success;
                string Error;
                if (_repo.OperationResult > 0)
                {
                    Success = true;
                    Error = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    Success = false;
                    if (_repo.OperationResult == -1)
                    {
                        Error = TransactionCategoryRes.MsgTransactionCategoryRelatedToTransactions;
                    }
                    else
                    {
                        Error = ValidationMessageRes.DeleteFailed;
                    }
                }
                if(Success && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity);
                }
                return Json(new
                {
                    Success = Success,
                    Error = Error
                });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Database,
                    "Delete Transaction Category Error");
            }
            return Json(new
            {
                Success = false,
                Error = ValidationMessageRes.GeneralError
            });
        }

        /// <summary>
        /// A delete record carries only OldEntity, because there is no new state to re-read.
        /// </summary>
        private void LogDataDelete(TransactionCategoryModel oldEntity)
        {
            var request = HttpContext.Request;
            int user = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var thread = new System.Threading.Thread((t) =>
            {
                LoggingModel log = new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = "Removing Transaction Category",
                    RemarksAr = "حذف فئة المعاملة",
                    AuditType = AuditTypes.Delete,
                };
                LogAsync(request, user, SystemMenus.TransactionCategory, new List<LoggingModel> { log }, connectionString, loggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Responses are cached for 60 seconds, so a category added or edited can take up to a
        /// minute to show up in lists filled from this action.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetTransactionCategories()
        {
            TransactionCategoryRepository _repo = new TransactionCategoryRepository(ConnectionString, CurrentLanguage);
            List<TransactionCategoryModel> items = _repo.GetTransactionCategories();
            return Json(items, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
