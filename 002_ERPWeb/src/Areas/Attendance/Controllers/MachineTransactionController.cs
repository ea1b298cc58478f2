/*
 * Transfers attendance transactions from fingerprint machines and shows their raw check-in/out
 * data. Each action creates a MachineTransactionRepository with the controller's connection string
 * and language and calls one operation. It then reads the repository's OperationResult to choose
 * the reply: a positive value means success, -1 a connection failure and -2 a wrong password. The
 * transfer actions answer success with the MachineTransactionGrid partial view and every other
 * outcome with JSON, so the caller has to handle both kinds of reply.
 */
using BLL.Machine;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Attendance;
using Models.Personal.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.Attendance.Controllers
{
    using Models = global::Models;
    public class MachineTransactionController : BaseController
    {
        /// <summary>
        /// Stored in TempData under "MachineModeList". Peek reads it without marking it for
        /// removal, so it is kept for the next request. When it is absent, a new empty dictionary
        /// is returned but not stored.
        /// </summary>
        private Dictionary<int, MachineModel> MachineModeList
        {
            get
            {
                return (Dictionary<int, MachineModel>)(TempData.Peek("MachineModeList") ?? new Dictionary<int, MachineModel>());
            }
            set
            {
                TempData["MachineModeList"] = value;
            }
        }
        /// <summary>
        /// Uses the same TempData pattern as MachineModeList, under "MachineCodes".
        /// </summary>
        private List<int> MachineCodes
        {
            get
            {
                return (List<int>)(TempData.Peek("MachineCodes") ?? new List<int>());
            }
            set
            {
                TempData["MachineCodes"] = value;
            }
        }
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {            
            return View();
        }

        [HttpPost]
        public ActionResult ProcessTransferMachineTransactionToday(int machineCode)
        {
            bool success = false;
            string message = "";            
            try
            {
                var repository = new MachineTransactionRepository(ConnectionString, CurrentLanguage);
                repository.ProcessTransferMachineTransactionToday(machineCode);
                // The transfer's outcome is read from the repository's OperationResult after the
                // call, not from a return value.
                if (repository.OperationResult > 0)
                {
                    success = true;
                    message = MachineTransactionRes.SavedSuccessMsg;
                    // Success returns the refreshed grid as HTML instead of JSON, so the success
                    // and message set above are not sent.
                    return PartialView("MachineTransactionGrid");
                }
                else if (repository.OperationResult == -1)
                {
                    success = false;
                    message = MachineTransactionRes.CanNotConnectMsg;
                }
                else if (repository.OperationResult == -2)
                {
                    success = false;
                    message = MachineTransactionRes.ThePasswordIncorrectMsg;
                }
            }
            catch (Exception ex)
            {
                success = false;
                message = Models.Base.Resources.ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Casual Request Error", false);
            }

            // A result of 0 or below -2 reaches this line with success false and an empty message.
            return Json(new { success, message }); ;
        }

        public ActionResult GetTimeCheckInOutPureData_Read([DataSourceRequest]DataSourceRequest request)
        {
            var repository = new MachineTransactionRepository(ConnectionString, CurrentLanguage);
            // Returns every row from the repository; the grid's paging, sorting and filtering are
            // applied in memory.
            var items = repository.GetTimeCheckInOutPureData();

            return Json(items.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        public ActionResult MachineContact(int machineCode, string password)
        {
            bool success = false;
            string message = "";
            try
            {
                var repository = new MachineTransactionRepository(ConnectionString, CurrentLanguage);
                // Tests the connection to the machine with the given password. Unlike the transfer
                // actions, it always answers with JSON.
                repository.MachineContact(machineCode, password);
                if (repository.OperationResult > 0)
                {
                    success = true;
                    message = MachineTransactionRes.ConnectedLabel;
                }
                
                // Only -1 is mapped to a message here; -2 and 0 leave success false and the
                // message empty.
                if (repository.OperationResult == -1)
                {
                    success = false;
                    message = MachineTransactionRes.CanNotConnectMsg;
                }
            }
            catch (Exception ex)
            {
                success = false;
                message = Models.Base.Resources.ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Casual Request Error", false);
            }

            return Json(new { success, message }); ;
        }
        public ActionResult ProcessTransferMachineTransactionAll(int machineCode)
        {
            bool success = false;
            string message = "";
            try
            {
                var repository = new MachineTransactionRepository(ConnectionString, CurrentLanguage);
                // Works like ProcessTransferMachineTransactionToday except for the repository
                // operation it calls, including the partial-view reply on success.
                repository.ProcessTransferMachineTransactionAll(machineCode);
                if (repository.OperationResult > 0)
                {
                    success = true;
                    message = MachineTransactionRes.SavedSuccessMsg;
                    return PartialView("MachineTransactionGrid");
                }
                else if (repository.OperationResult == -1)
                {
                    success = false;
                    message = MachineTransactionRes.CanNotConnectMsg;
                }
                else if (repository.OperationResult == -2)
                {
                    success = false;
                    message = MachineTransactionRes.ThePasswordIncorrectMsg;
                }
            }
            catch (Exception ex)
            {
                success = false;
                message = Models.Base.Resources.ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Casual Request Error", false);
            }

            return Json(new { success, message }); ;
        }
    }
}
