/*
 * Serves the screens that assign employees to staff rooms: a grid read limited to the caller's
 * sections, a create/edit form, save, delete and a free-place count for a room. Most actions first
 * check a housing privilege through the base controller, then call the transaction service and
 * read its OperationResult to pick the success flag and message returned as JSON. When data
 * auditing is on, save and delete take snapshots of the transaction and affected rooms before the
 * change and read them again afterwards. They then hand old/new pairs to a background thread that
 * writes the audit records.
 */
using BLL.Base;
using BLL.Housing.Services;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Housing;
using Models.Housing.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web.Mvc;

namespace ERPWeb.Areas.Housing.Controllers
{
    public class EmployeesHousingController : BaseController
    {
        /// <summary>
        /// Loads, saves and removes housing transactions; after Save or Remove, its OperationResult
        /// holds the outcome code that the actions read.
        /// </summary>
        private readonly IHousingTransactionService _housingTransactionService;
        /// <summary>
        /// Used here only to look up staff rooms by room number, for the before and after room
        /// snapshots written to the audit log.
        /// </summary>
        private readonly IHousingLookupService _housingLookupService;

        public EmployeesHousingController(IHousingTransactionService housingTransactionService, IHousingLookupService housingLookupService)
        {
            _housingTransactionService = housingTransactionService;
            _housingLookupService = housingLookupService;
        }

        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)HousingPrivileges.Search))
                return View(UnAuthorized);

            return View();
        }

        /// <summary>
        /// Data source for the grid; the search's SectionCode is replaced by the sections the user
        /// holds that the request also names, so the service only ever gets sections the user owns.
        /// </summary>
        public ActionResult EmployeesHousing_Read([DataSourceRequest]DataSourceRequest request, HousingTransactionModel search)
        {
            if (!CheckAuthorization((int)HousingPrivileges.Search))
                return View(UnAuthorized);

            //Get employee belong to one of user accessible section to security purpose and to enhance performance
            var userSections = CurrentUser.UserSections.Select(s => s.ToString()).ToList();
            // Example: user sections 10 and 20 with a requested "20, 30" are split and trimmed to
            // [20, 30], leaving userSections [20]; a null or empty request keeps all of the user's
            // sections.
            if (!string.IsNullOrEmpty(search.SectionCode))
            {
                var requestedSections = search.SectionCode.Split(',').Select(s => s.Trim()).ToList();
                userSections = userSections.Where(s => requestedSections.Contains(s)).ToList();
            }
            // With no overlap, or a user with no sections, an empty grid result is returned and
            // the service is never queried.
            if (userSections.Count == 0)
                return Json(new List<HousingTransactionModel>().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            search.SectionCode = string.Join(",", userSections);
            return Json(_housingTransactionService.GetAll(search, CurrentLanguage).ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Form for create or edit: an id means edit, which needs the Edit privilege and loads the
        /// record; no id means add, which needs Add and starts a new record dated to the client's
        /// today. Ajax requests get a partial view, others the full page.
        /// </summary>
        public ActionResult Save(int? id)
        {
            var authorizationCode = (int)(id.HasValue ? HousingPrivileges.Edit : HousingPrivileges.Add);
            if (!CheckAuthorization(authorizationCode))
                return View(UnAuthorized);

            // The base controller turns UTC into client-local time; here it serves only as the
            // default HousingDate of a new record.
            var toDay = GetClientDateTime(DateTime.UtcNow);
            HousingTransactionModel model;
            if (id.HasValue)
                model = _housingTransactionService.GetById(id.Value, CurrentLanguage);
            else
            {
                model = new HousingTransactionModel();
                model.HousingDate = toDay;
            }
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }

        /// <summary>
        /// Handles both insert and update, telling them apart by Serial, and requires the Save
        /// privilege in either case; it always answers with JSON {success, message}.
        /// </summary>
        [HttpPost]
        public ActionResult Save(HousingTransactionModel model)
        {
            if (!CheckAuthorization((int)HousingPrivileges.Save))
                return View(UnAuthorized);
            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() });
            try
            {
                HousingTransactionModel oldModelWhenUpdate = null;
                StaffRoomModel oldRoomWhenUpdate = null;
                StaffRoomModel newRoomWhenUpdate = null;
                // A missing employee code is sent to the service as 0.
                if (!model.EmployeeCode.HasValue)
                {
                    model.EmployeeCode = 0;
                }
                // Snapshots have to be taken before Save changes the rows. Room snapshots are
                // taken only on insert or when an update moves to another room number; an update
                // that keeps the same room leaves both null, so no room entries get logged.
                if (AppSettings.AuditingDataEnabled)
                {
                    if (model.Serial.HasValue)
                    {
                        oldModelWhenUpdate = _housingTransactionService.GetById(model.Serial.Value, CurrentLanguage);
                        if (oldModelWhenUpdate.RoomNumber != model.RoomNumber)
                        {
                            oldRoomWhenUpdate = _housingLookupService.GetStaffRooms(null, oldModelWhenUpdate.RoomNumber).FirstOrDefault();
                            newRoomWhenUpdate = _housingLookupService.GetStaffRooms(null, model.RoomNumber).FirstOrDefault();
                        }
                    }
                    else
                    {
                        newRoomWhenUpdate = _housingLookupService.GetStaffRooms(null, model.RoomNumber).FirstOrDefault();
                    }
                }
                // Save gives no return value; its outcome is read from OperationResult, so that
                // property must be checked right after this call.
                _housingTransactionService.Save(model);
                bool isSuccessOperation;
                string operationMessage;
                // A positive result means success; zero or any negative code other than -1 and -2
                // gets the generic SaveFailed message.
                if (_housingTransactionService.OperationResult > 0)
                {
                    isSuccessOperation = true;
                    operationMessage = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    isSuccessOperation = false;
                    switch (_housingTransactionService.OperationResult)
                    {
                        case -2: // Emp Is AssignedTo Other Room
                            operationMessage = HousingTransactionRes.MsgEmployeeIsAssignedToRoom;
                            break;
                        case -1: // Room Is Full
                            operationMessage = HousingTransactionRes.MsgRoomIsFull;
                            break;
                        default:
                            operationMessage = ValidationMessageRes.SaveFailed;
                            break;
                    }
                }
                // Only successful saves are audited. For an insert, Serial is passed as 0 unless
                // Save has filled it in on the model, and LogDataSave re-reads the record by that
                // value.
                if (isSuccessOperation && AppSettings.AuditingDataEnabled)
                {
                    LogDataSave(model.Serial.GetValueOrDefault(), oldModelWhenUpdate, oldRoomWhenUpdate, newRoomWhenUpdate);
                }
                return Json(new { success = isSuccessOperation, message = operationMessage });
            }
            catch (Exception ex)
            {
                // Any exception is written to the database log category and answered with a
                // GeneralError message; the exception text is not sent to the client.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Database, "Save Housing Transaction Error", false);
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Builds the audit entries for a successful save. The after-images (the re-read
        /// transaction and rooms) are fetched on the request thread, and the request, user code and
        /// connection strings are copied into locals. The background thread then works only with
        /// these captured values, not with the controller's request-bound properties.
        /// </summary>
        private void LogDataSave(int serial, HousingTransactionModel oldEntity, StaffRoomModel oldRoom, StaffRoomModel newRoom)
        {
            var currentRequest = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var cs = ConnectionString;
            var lcs = LoggingConnectionString;
            var newEntity = _housingTransactionService.GetById(serial, CurrentLanguage);
            StaffRoomModel oldRoom2 = null;
            StaffRoomModel newRoom2 = null;
            // Rooms are re-read by number to get their state after the save; a room that cannot be
            // found at either moment adds no room entry.
            if (oldRoom != null)
            {
                oldRoom2 = _housingLookupService.GetStaffRooms(null, oldRoom.RoomNumber).FirstOrDefault();
            }
            if (newRoom != null)
            {
                newRoom2 = _housingLookupService.GetStaffRooms(null, newRoom.RoomNumber).FirstOrDefault();
            }
            // The audit write runs on its own thread, so the JSON reply does not wait for it. As a
            // background thread it does not keep the process alive, so entries still pending at
            // shutdown can be lost.
            var loggingThread = new Thread(t =>
            {
                //insert change Housing Transaction Log
                var remarks = string.Format("Change Housing for Employee {0}", newEntity.EmployeeCode);
                var remarksAr = string.Format("تغيير السكن للموظف {0}", newEntity.EmployeeCode);
                var list = new List<LoggingModel>();
                // The AuditType is Insert when no old snapshot was taken (a new record) and Update
                // otherwise.
                list.Add(new LoggingModel
                {
                    NewEntity = newEntity,
                    OldEntity = oldEntity,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update
                });
                //insert change Room Capacity  from old Room to new Room

                if (oldRoom != null && oldRoom2 != null)
                {
                    // On a room change, this entry holds the room being left, before and after the
                    // save.
                    list.Add(new LoggingModel
                    {
                        NewEntity = oldRoom2,
                        OldEntity = oldRoom,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Update
                    });
                }
                if (newRoom != null && newRoom2 != null)
                {
                    // The room being entered; on insert this is the only room entry.
                    list.Add(new LoggingModel
                    {
                        NewEntity = newRoom2,
                        OldEntity = newRoom,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Update
                    });
                }
                // All entries for one save go to LogAsync together under the HousingTransaction
                // menu.
                LogAsync(currentRequest, userCode, SystemMenus.HousingTransaction, list, cs, lcs);
            });
            loggingThread.IsBackground = true;
            loggingThread.Start();
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)HousingPrivileges.Delete))
                return View(UnAuthorized);
            try
            {
                HousingTransactionModel model = null;
                StaffRoomModel room = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    model = _housingTransactionService.GetById(id, CurrentLanguage);
                    room = _housingLookupService.GetStaffRooms(null, model.RoomNumber).FirstOrDefault();
                }
                _housingTransactionService.Remove(id);
                bool isSuccessOperation;
                string operationMessage;
                // Follows the same OperationResult rule as Save, but with no special codes:
                // anything not positive is DeleteFailed.
                if (_housingTransactionService.OperationResult > 0)
                {
                    isSuccessOperation = true;
                    operationMessage = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    isSuccessOperation = false;
                    operationMessage = ValidationMessageRes.DeleteFailed;
                }
                if (isSuccessOperation && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(model, room);
                }
                return Json(new { success = isSuccessOperation, message = operationMessage });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Database, "Delete Housing Transaction Error", false);
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Audit entries for a deletion: the removed transaction with only OldEntity set, plus the
        /// room's before and after state if the room can still be read now.
        /// </summary>
        private void LogDataDelete(HousingTransactionModel oldEntity, StaffRoomModel oldRoom)
        {
            var currentRequest = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var cs = ConnectionString;
            var lcs = LoggingConnectionString;
            StaffRoomModel oldRoom2 = null;
            if (oldRoom != null)
            {
                oldRoom2 = _housingLookupService.GetStaffRooms(null, oldRoom.RoomNumber).FirstOrDefault();
            }
            var loggingThread = new Thread(t =>
            {
                //insert Delete Housing Transaction Log
                var remarks = string.Format("Removing Housing for Employee {0}", oldEntity.EmployeeCode);
                var remarksAr = string.Format("حذف التسكين للموظف {0}", oldEntity.EmployeeCode);
                var list = new List<LoggingModel>();
                list.Add(new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Delete
                });
                //insert change Room Capacity of the old Room

                if (oldRoom != null && oldRoom2 != null)
                {
                    list.Add(new LoggingModel
                    {
                        NewEntity = oldRoom2,
                        OldEntity = oldRoom,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Update
                    });
                }
                LogAsync(currentRequest, userCode, SystemMenus.HousingTransaction, list, cs, lcs);
            });
            loggingThread.IsBackground = true;
            loggingThread.Start();
        }

        public int GetNumberOfAvailablePlacesOfRoom(string roomNumber)
        {
            int freeRoomPlaces = _housingTransactionService.GetNumberOfAvailablePlacesOfRoom(roomNumber);
            return freeRoomPlaces;
        }


    }
}
