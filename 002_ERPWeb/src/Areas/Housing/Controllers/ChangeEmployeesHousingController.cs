/*
 * Serves a housing screen where the user moves from buildings to rooms to the employees living in
 * a room, and moves one employee to another room. The Kendo read actions chain together: a
 * building code picks its rooms, and a room code picks transactions limited to the user's own
 * sections. ChangeEmployeeRoom saves the move through the transaction service and only then reads
 * the service's OperationResult, so Save must run before that value is checked. With data auditing
 * on, room snapshots taken before the save are paired with fresh reads taken after it and logged
 * on a background thread.
 */
using BLL.Base;
using BLL.Housing.Services;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Housing;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using BLL.Housing;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Housing.Resources;
using BLL.Logging;

namespace ERPWeb.Areas.Housing.Controllers
{
    public class ChangeEmployeesHousingController : BaseController
    {
        /// <summary>
        /// Gives transaction reads by id or by search model, the save, and the OperationResult code
        /// that each save leaves behind.
        /// </summary>
        private readonly IHousingTransactionService _housingTransactionService;
        private readonly IHousingLookupService _housingLookupService;
        public ChangeEmployeesHousingController(
            IHousingTransactionService housingTransactionService,
            IHousingLookupService housingLookupService)
        {
            _housingTransactionService = housingTransactionService;
            _housingLookupService = housingLookupService;
        }
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization(8008))
            {
                return View(UnAuthorized);
            }
            return View();
        }
        /// <summary>
        /// Returns every housing building. ToDataSourceResult applies the grid's paging, sorting
        /// and filtering in memory, and AllowGet lets the grid fetch the JSON with GET.
        /// </summary>
        public ActionResult Buildings_Read([DataSourceRequest]DataSourceRequest request)
        {
            var buildings = _housingLookupService.GetHousingBuildings();

            return Json(buildings.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// An empty or null buildingCode returns an empty list without calling the service, so the
        /// rooms grid stays empty until a building is chosen. The room-number argument is null so
        /// that all rooms of the building are returned.
        /// </summary>
        public ActionResult BuildingRooms_Read([DataSourceRequest]DataSourceRequest request, string buildingCode)
        {
            var rooms = !string.IsNullOrEmpty(buildingCode) ? _housingLookupService.GetStaffRooms(buildingCode, null) : new List<StaffRoomModel>();

            return Json(rooms.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        public ActionResult RoomEmployees_Read([DataSourceRequest]DataSourceRequest request, string roomCode)
        {
            // The search is limited to the user's sections, passed as one comma-separated string;
            // for example, sections 3 and 7 become "3,7".
            var searchModel = new HousingTransactionModel
            {
                RoomNumber = roomCode,
                SectionCode = string.Join(",", CurrentUser.UserSections),
            };


            // With no room code the service is skipped and an empty list is returned.
            var result = !string.IsNullOrEmpty(roomCode) ? _housingTransactionService.GetAll(searchModel, CurrentLanguage) : new List<HousingTransactionModel>();

            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Expects a posted model that carries the transaction Serial and the target RoomNumber.
        /// Once past the privilege check, the answer is always a JSON tuple of success flag and
        /// message.
        /// </summary>
        [HttpPost]
        public ActionResult ChangeEmployeeRoom(HousingTransactionModel model)
        {
            if (!CheckAuthorization(8006))
            {
                return View(UnAuthorized);
            }
            try
            {
                // Get Old Entity for Audit
                HousingTransactionModel oldEntity = _housingTransactionService.GetById(model.Serial.GetValueOrDefault(),CurrentLanguage);
                // Housing type and position come from the stored record, not the posted model, so
                // a move changes only the room and the date. HousingDate is the current UTC time
                // converted to the client's clock.
                model.HousingTypeCode = oldEntity.HousingTypeCode;
                model.Position = oldEntity.Position;
                model.HousingDate = GetClientDateTime(DateTime.UtcNow);
                // Get Old Room Data
                StaffRoomModel oldRoom = null;
                StaffRoomModel newRoom = null;
                // Rooms are read only when auditing is on and the room really changes. Both reads
                // happen before Save so they hold the rooms as they were. Otherwise they stay
                // null, and the audit then holds only the transaction entry.
                if (AppSettings.AuditingDataEnabled && oldEntity.RoomNumber != model.RoomNumber)
                {
                    oldRoom = _housingLookupService.GetStaffRooms(null, oldEntity.RoomNumber).FirstOrDefault();
                    newRoom = _housingLookupService.GetStaffRooms(null, model.RoomNumber).FirstOrDefault();
                }

                _housingTransactionService.Save(model);

                bool result;
                string message;
                // OperationResult is set by the Save call above. A positive value means success;
                // -2 and -1 map to the assigned-employee and full-room messages; any other value,
                // including zero, gives the general save-failed message.
                if (_housingTransactionService.OperationResult > 0)
                {
                    result = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    result = false;
                    switch (_housingTransactionService.OperationResult)
                    {
                        case -2: // Employee assigned to room
                            message = HousingTransactionRes.MsgEmployeeIsAssignedToRoom;
                            break;
                        case -1: // Room is full
                            message = HousingTransactionRes.MsgRoomIsFull;
                            break;
                        default:
                            message = ValidationMessageRes.SaveFailed;
                            break;
                    }
                }

                // Audit entries are written only for saves that succeeded.
                if (result && AppSettings.AuditingDataEnabled)
                {
                    LogDataSave(oldEntity, model, oldRoom, newRoom);
                }

                return Json(new Tuple<bool, string>(result, message));
            }
            catch (Exception ex)
            {
                // Any exception thrown in the try block, including from the reads before the save,
                // is logged and falls through to the general error tuple below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Web, "Save Housing Transaction Error");
            }
            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
        }

        /// <summary>
        /// Builds up to three update entries. The first is the transaction before and after the
        /// change. Then, for each room read earlier, that snapshot is paired with a new read of the
        /// same room taken after the save. A room entry is skipped when its earlier snapshot is
        /// null or the new read finds nothing.
        /// </summary>
        private void LogDataSave(HousingTransactionModel oldEntity, HousingTransactionModel newEntity, StaffRoomModel oldRoom, StaffRoomModel newRoom)
        {
            // Capturing any web request related values
            var httpRequest = HttpContext.Request;
            // The request, the user code and the connection strings are copied into locals here.
            // The thread below runs apart from the request and must not reach back into controller
            // state, which may be gone by the time it runs.
            int currentUser = CurrentUser.UserCode;
            var mainConnectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            StaffRoomModel oldRoom2 = null;
            StaffRoomModel newRoom2 = null;

            if (oldRoom != null)
            {
                // Fetch clean roome for audit
                oldRoom2 = _housingLookupService.GetStaffRooms(null, oldRoom.RoomNumber).FirstOrDefault();
            }
            if (newRoom != null)
            {
                // Fetch clean roome for audit
                newRoom2 = _housingLookupService.GetStaffRooms(null, newRoom.RoomNumber).FirstOrDefault();
            }

            // Creates a child thread, to detach data logging from request
            new Thread(t =>
            {
                // Both remark texts use the employee code of the stored record, and every entry in
                // this batch shares them.
                string remarkEn = $"Change Housing for Employee {oldEntity.EmployeeCode}";
                string remarkAr = $"تغيير السكن للموظف {oldEntity.EmployeeCode}";
                // Creates models list
                List<LoggingModel> logs = new List<LoggingModel>();

                logs.Add(new LoggingModel()
                {
                    NewEntity = newEntity,
                    OldEntity = oldEntity,
                    Remarks = remarkEn,
                    RemarksAr = remarkAr,
                    AuditType = AuditTypes.Update
                });

                // Check If Room Changed
                if (oldRoom != null && oldRoom2 != null)
                {
                    logs.Add(new LoggingModel()
                    {
                        NewEntity = oldRoom2,
                        OldEntity = oldRoom,
                        Remarks = remarkEn,
                        RemarksAr = remarkAr,
                        AuditType = AuditTypes.Update
                    });
                }

                if (newRoom != null && newRoom2 != null)
                {
                    logs.Add(new LoggingModel()
                    {
                        NewEntity = newRoom2,
                        OldEntity = newRoom,
                        Remarks = remarkEn,
                        RemarksAr = remarkAr,
                        AuditType = AuditTypes.Update
                    });
                }
                // Log All related entities
                LogAsync(httpRequest, currentUser, SystemMenus.HousingTransaction, logs, mainConnectionString, loggingConnectionString);

            })
            {
                // A background thread does not keep the process alive, so log writes still pending
                // can be lost if the application shuts down.
                IsBackground = true
            }.Start();
        }

        public ActionResult RoomDetails(string roomNumber)
        {
            // Looks the room up by number alone. If nothing matches, FirstOrDefault gives null and
            // the partial view is rendered without a model.
            var staffRoom = _housingLookupService.GetStaffRooms(null, roomNumber).FirstOrDefault();

            return PartialView(staffRoom);
        }
        /// <summary>
        /// Besides privilege 8008, the record's section must be one of the user's sections. A null
        /// result skips that section check and renders the partial view with no model.
        /// </summary>
        public ActionResult EmployeeDetails(int serial)
        {
            if (!CheckAuthorization(8008))
            {
                return View(UnAuthorized);
            }
            HousingTransactionModel searchModel = new HousingTransactionModel
            {
                Serial = serial,
                SectionCode = string.Join(",", CurrentUser.UserSections),
            };
            var result = _housingTransactionService.GetById(searchModel, CurrentLanguage);
            if (result != null && !CurrentUser.UserSections.Contains(result.SectionCode))
            {
                return View(UnAuthorized);
            }


            return PartialView(result);
        }
    }
}
