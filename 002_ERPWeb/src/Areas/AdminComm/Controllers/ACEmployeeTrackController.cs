/*
 * Serves the pages and JSON endpoints that assign a track to each transaction type for an
 * employee, either one employee at a time or for every employee in a section. Each action builds
 * its own EmployeeTrackRepository from the controller's connection string and language, checks a
 * permission code first, and replies with a Tuple of success flag and message. Save (POST) and
 * Delete read the prior rows before changing them. When data auditing is on, LogDataSave and
 * LogDataDelete then record the before and after states on a background thread.
 * GetEmployeesInSection is shared by the section save path and CheckEmployeesHaveTrack.
 */
using ERPWeb.Controllers;
using BLL.AdminComm;
using BLL.AdminComm.Tracks;
using Models.AdminComm.Tracks;
using BLL.Base;
using BLL.Common;
using BLL.Personal;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using SSTWebClients;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Models.AdminComm;

using Models.AdminComm.Resources;


namespace ERPWeb.Areas.AdminComm.Controllers
{
    public class ACEmployeeTrackController : BaseController
    {
        #region Index

        /// <summary>
        /// Shows the UnAuthorized view when the permission check for code 2084 fails, otherwise the
        /// default view with no model.
        /// </summary>
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization(2084))
            {
                return View(UnAuthorized);
            }

            return View();
        }


        #endregion

        #region Read
        /// <summary>
        /// Grid data source: the Kendo request is turned into a paging request, and rows are
        /// limited by the current user's employee code and sections. Items become the page data and
        /// Count the total, so the grid can page over all matching rows.
        /// </summary>
        public ActionResult EmployeeTrack_Read([DataSourceRequest] DataSourceRequest request)
        {
            EmployeeTrackRepository repository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
            var employeeTracks = repository.GetAll(CurrentUser.EmployeeCode, CurrentUser.UserSections, ConvertDataSourceRequestToPagingRequest(request));
            
            DataSourceResult dataSourceResult = new DataSourceResult
            {
                Data = employeeTracks.Items,
                Total = employeeTracks.Count
            };

            return Json(dataSourceResult, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the repository's track for one employee and one transaction type as JSON; GET is
        /// allowed so a plain AJAX get can call it.
        /// </summary>
        public JsonResult GetEmployeeTrack(int employeeCode,int transactionTypeCode)
        {
            EmployeeTrackRepository repository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
            return Json(repository.GetEmployeeTrack(employeeCode, transactionTypeCode), JsonRequestBehavior.AllowGet);
        }


        #endregion



        #region Save

        /// <summary>
        /// Builds the add or edit form. A null id means add and is checked against permission code
        /// 2085; any other id means edit and is checked against 2086. Either way one detail row is
        /// produced per transaction type, so the form lists every type even when the employee has
        /// no row for some of them.
        /// </summary>
        public ActionResult Save(int? id)
        {
            int systemTransactionType = id == null ? 2085 : 2086;

            if (!CheckAuthorization(systemTransactionType))
            {
                return View(UnAuthorized);
            }

            TransactionTypeRepository transTypeRep = new TransactionTypeRepository(ConnectionString, CurrentLanguage);
            var transTypesLst = transTypeRep.GetAll();

            EmployeeTrackRepository repository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
            List<EmployeeTrackModel> employeeTrackDetails = new List<EmployeeTrackModel>();

            EmployeeTrackModel model;
            if (id != null)
            {
                // The id is passed to GetByEmployeeId, which returns the employee's track rows.
                // The first row becomes the header model and supplies the EmployeeCode used below
                // for the section lookup.
                var employeeTrackLst = repository.GetByEmployeeId((int)id);
                model = employeeTrackLst.First();

                foreach (var item in transTypesLst)
                {
                    // For each transaction type, the existing track for that type is picked from
                    // the employee's rows; FirstOrDefault yields null when there is no row for it,
                    // so that type shows as unassigned. The name follows the current language:
                    // Arabic_Name for Arabic, Name otherwise.
                    employeeTrackDetails.Add(new EmployeeTrackModel()
                    {
                        TrackCode = employeeTrackLst
                        .Where(p => p.TransactionTypeCode == item.TransactionTypeCode)
                        .Select(p => p.TrackCode)
                        .FirstOrDefault(),
                        TransactionTypeCode = item.TransactionTypeCode.GetValueOrDefault(),

                        TransactionTypeName = CurrentLanguage == Languages.Arabic ? item.Arabic_Name : item.Name,
                    });
                }

                // The employee's section code reaches the view through ViewBag.SectionCode in edit
                // mode only.
                EmployeeRepository empRep = new EmployeeRepository(ConnectionString, CurrentLanguage);
                ViewBag.SectionCode = empRep.GetEmployeeSectionCode(model.EmployeeCode.GetValueOrDefault());

            }
            else
            {
                // Add mode: an empty model and one row per transaction type, each with no track.
                model = new EmployeeTrackModel();
                foreach (var item in transTypesLst)
                {
                    employeeTrackDetails.Add(new EmployeeTrackModel()
                    {
                        TrackCode = null,
                        TransactionTypeCode = item.TransactionTypeCode.GetValueOrDefault(),
                        TransactionTypeName = CurrentLanguage == Languages.Arabic ? item.Arabic_Name : item.Name,
                    });
                }
            }


            ViewBag.employeeTrackDetails = employeeTrackDetails;


            // The full track list is passed to the view for the per-type choices.
            TrackRepository trackRep = new TrackRepository(ConnectionString, CurrentLanguage);

            ViewBag.Tracks = trackRep.GetAll();


            // AJAX callers get a partial view so the form can load into an existing page; other
            // callers get the full view.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            else
            {
                return View(model);
            }
        }

        /// <summary>
        /// Saves the per-type track choices, where a track code of -1 means no track and is stored
        /// as null. When a section code is sent without an employee id, the same choices are
        /// written for every employee in that section, and statusId picks the mode. Otherwise they
        /// are written for the single employee named in the rows, and isAdd chooses between a plain
        /// add and add-or-edit. Each row's outcome goes into results, which decides the reply
        /// message.
        /// </summary>
        [HttpPost]
        public ActionResult Save(List<EmployeeTrackModel> employeeTrack,int statusId, bool isAdd,string sectionCode,int? employeeId)
        {
            if (!CheckAuthorization(2088))
            {
                return View(UnAuthorized);
            }

            if (!ModelState.IsValid)
            {
                return Json(new Tuple<bool, string>(false, GetModelError()));
            }

            // Rejected when every row is -1, meaning nothing was chosen. An empty list also lands
            // here, because All is true for no items.
            if (employeeTrack.All(c=>c.TrackCode == -1))
            {
                return Json(new Tuple<bool,string>(false,EmployeeTrackRes.EnterTrack));
            }

            try
            {
                var results = new List<bool>();

                

                // Section mode. Example: a section with 3 employees and 4 transaction types gives
                // 12 saves and 12 entries in results.
                if (!string.IsNullOrEmpty(sectionCode) && !employeeId.HasValue)
                {
                    var employees = GetEmployeesInSection(sectionCode);
                    if (employees.Count == 0)
                    {
                        return Json(new Tuple<bool, string>(false, EmployeeTrackRes.NoEmployeesInSection));
                    }

                    EmployeeTrackRepository repository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
                    foreach (var employee in employees)
                    {
                        foreach (var item in employeeTrack)
                        {



                            EmployeeTrackModel objectToBeSaved = new EmployeeTrackModel
                            {
                                EmployeeCode = employee.EmployeeCode,
                                TransactionTypeCode = item.TransactionTypeCode,

                                TrackCode = item.TrackCode == -1 ? null : item.TrackCode,
                            };

                            var success = true;
                            EmployeeTrackModel oldEntity = null;

                            // statusId 0 always adds. statusId 1 adds when the employee has no row
                            // for the type and otherwise overwrites it. statusId 2 adds when the
                            // row is missing and edits an existing row only when its TrackCode is
                            // null, leaving rows that already have a track as they are.
                            if (statusId == 0)
                            {
                                repository.Add(objectToBeSaved);
                                success = repository.OperationResult > 0;
                            }
                            else if(statusId == 1)
                            {
                                // The current row is read before writing so it can both choose add
                                // or edit and serve as the old state in the audit log.
                                oldEntity = repository.GetEmployeeTrackForLog(employee.EmployeeCode, item.TransactionTypeCode);

                                //add mode
                                if (oldEntity == null)
                                {
                                    repository.Add(objectToBeSaved);
                                    success = repository.OperationResult > 0;
                                }
                                else
                                {
                                    repository.Edit(objectToBeSaved);
                                    success = repository.OperationResult > 0;
                                }
                            }
                            else if (statusId == 2)
                            {
                                oldEntity = repository.GetEmployeeTrackForLog(employee.EmployeeCode, item.TransactionTypeCode);

                                //add mode
                                if (oldEntity == null)
                                {
                                    repository.Add(objectToBeSaved);
                                    success = repository.OperationResult > 0;
                                }
                                else
                                {
                                    if (!oldEntity.TrackCode.HasValue)
                                    {
                                        repository.Edit(objectToBeSaved);
                                        success = repository.OperationResult > 0;
                                    }
                                }
                             }

                            // With auditing on, each successful row is logged with oldEntity null
                            // for inserts, so the log records a create rather than an update.
                            if (success)
                            {
                                results.Add(true);

                                if (AppSettings.AuditingDataEnabled)
                                {
                                    LogDataSave(employee.EmployeeCode,item.TransactionTypeCode,oldEntity);

                                }

                            }
                            else
                            {
                                results.Add(false);
                            }

                        }

                    }
                }
                else
                {
                    // Single-employee mode: the employee code comes from the first row (a null
                    // code becomes 0), and every row is saved for that employee whatever code the
                    // other rows carry.
                    var employeeCode = employeeTrack.Select(s => s.EmployeeCode.GetValueOrDefault()).First();
                    EmployeeTrackRepository repository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);

                    if(isAdd)
                    {
                        // In add mode the save is refused when the repository reports this
                        // employee as already assigned to a track; edit mode skips the check.
                        if(repository.AreSectionEmployeesAssignedToTrack(new List<int> { employeeCode}))
                        {
                            return Json(new Tuple<bool, string>(false, EmployeeTrackRes.EmployeeHasTrack));
                        }
                    }

                    foreach (var item in employeeTrack)
                    {
                        EmployeeTrackModel objectToBeSaved = new EmployeeTrackModel
                        {
                            EmployeeCode = employeeCode,
                            TransactionTypeCode = item.TransactionTypeCode,

                            TrackCode = item.TrackCode == -1 ? null : item.TrackCode,
                        };


                        EmployeeTrackModel oldEntity = null;
                        // isAdd inserts every row without reading first, so oldEntity stays null
                        // and each log entry is a create. Otherwise each type is inserted or
                        // edited depending on whether a row already exists.
                        if (isAdd)
                        {
                            repository.Add(objectToBeSaved);
                        }
                        else
                        {
                            oldEntity = repository.GetEmployeeTrackForLog(employeeCode, item.TransactionTypeCode);

                            //add mode
                            if (oldEntity == null)
                            {
                                repository.Add(objectToBeSaved);
                            }
                            else
                            {
                                repository.Edit(objectToBeSaved);
                            }
                        }

                        // Here success always comes from the OperationResult of the Add or Edit
                        // just performed.
                        if (repository.OperationResult > 0)
                        {
                            results.Add(true);

                            if (AppSettings.AuditingDataEnabled)
                            {
                                LogDataSave(employeeCode, item.TransactionTypeCode,oldEntity);
                            }
                        }
                        else
                        {
                            results.Add(false);
                        }
                    }
                }

                

                bool isSuccess;
                string message;
                // Example: results [true, false, true] gives a true flag with the partial-success
                // message, [false, false] gives failure, and an empty list counts as all true.
                if (results.All(p => p))
                {
                    isSuccess = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else if (results.Any(p => p))
                {
                    isSuccess = true;
                    message = ValidationMessageRes.SaveSuccessWithErrorinSomeRows;
                }
                else
                {
                    isSuccess = false;
                    message = ValidationMessageRes.SaveFailed;
                }

                return Json(new Tuple<bool, string>(isSuccess, message));
            }
            catch (Exception ex)
            {
                // Any exception is written to the error log, and the client receives the general
                // error message with a false flag.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Employee Tracks Error");
            }

            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
        }



        #endregion

        #region LogData

        /// <summary>
        /// Records one audit entry for a saved employee and type pair. The request, user code and
        /// both connection strings are read here on the request thread and captured by the worker,
        /// which runs separately so the response does not wait for logging.
        /// </summary>
        private void LogDataSave(int employeeCode, int transTypeCode, EmployeeTrackModel oldEntity)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string conString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;

            var thread = new System.Threading.Thread(t =>
            {
                EmployeeTrackRepository repository = new EmployeeTrackRepository(conString, CurrentLanguage);
                // The new state is re-read after the save and compared in the log with the
                // oldEntity captured before the write. A null oldEntity makes the entry a Create
                // with insert remarks; otherwise it is an Update.
                var newEntity = repository.GetEmployeeTrackForLog(employeeCode,transTypeCode);

                var logs = new List<LoggingModel>
                {
                    new LoggingModel
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = oldEntity == null
                            ? $"Inserting new Transaction Track for Employee {employeeCode}"
                            : $"Updating Transaction Track for Employee {employeeCode}",
                        RemarksAr = oldEntity == null
                            ? $"إضافة مسار معاملة جديد للموظف {employeeCode}"
                            : $"تعديل مسار معاملة للموظف {employeeCode}",
                        AuditType = oldEntity == null ? AuditTypes.Create : AuditTypes.Update
                    }
                };

              
                LogAsync(request, userCode, SystemMenus.EmployeeTrack, logs, conString, loggingConnectionString);
            });

            // A background thread does not keep the process alive, so an entry still being written
            // at shutdown is lost.
            thread.IsBackground = true;
            thread.Start();

        }

        /// <summary>
        /// Audits a delete. When the repository reports an updated record, it is logged as an
        /// Update against the prior row. Each deleted record gets its own Delete entry, and all
        /// entries share the same English and Arabic remarks built from the prior row's employee
        /// code.
        /// </summary>
        private void LogDataDelete(EmployeeTrackModel oldEntity, EmployeeTrackModel  updatedRecord,List<EmployeeTrackModel> deletedRecords)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string conString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;

            var thread = new System.Threading.Thread(t =>
            {
                
                var remarks =  $"Removing Transaction Track for Employee {oldEntity.EmployeeCode}";
                var remarksAr = $"حذف مسار معاملة للموظف {oldEntity.EmployeeCode}";

                var logs = new List<LoggingModel>();

                if (updatedRecord != null)
                {
                    logs.Add(new LoggingModel
                    {
                        NewEntity = updatedRecord,
                        OldEntity = oldEntity,
                        Remarks = remarks,
                        RemarksAr =remarksAr,
                        AuditType = AuditTypes.Update
                    });
                }

                foreach (var item in deletedRecords)
                {
                    logs.Add(new LoggingModel
                    {
                        OldEntity = item,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Delete
                    });
                }

                LogAsync(request, userCode, SystemMenus.EmployeeTrack, logs, conString, loggingConnectionString);
            });

            thread.IsBackground = true;
            thread.Start();

        }


        #endregion

        #region Delete

        /// <summary>
        /// Deletes by id after a permission check for code 2087. With auditing on, the row is read
        /// first, because it no longer exists afterward. Delete fills updatedRecord and
        /// deletedRecords through ref so the log can show everything the repository changed, and
        /// logging happens only when OperationResult is above zero.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization(2087))
            {
                return View(UnAuthorized);
            }

            try
            {
                EmployeeTrackRepository repository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);

                EmployeeTrackModel oldEntity = null;
                if(AppSettings.AuditingDataEnabled)
                {
                    oldEntity = repository.GetById(id);
                }

                EmployeeTrackModel updatedRecord = null;
                List<EmployeeTrackModel> deletedRecords = new List<EmployeeTrackModel>();

                
                repository.Delete(id,ref updatedRecord,ref deletedRecords);

                bool success;
                string message;
                if (repository.OperationResult > 0)
                {
                    success = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    success = false;
                    message = ValidationMessageRes.DeleteFailed;
                }

                if (success && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity, updatedRecord, deletedRecords);
                }

                return Json(new Tuple<bool, string>(success, message));
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Employee Tracks Error");
            }

            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
        }

        #endregion

        #region Map

        /// <summary>
        /// Tells the client whether any employee in the section is already assigned to a track; a
        /// section with no employees returns false.
        /// </summary>
        [HttpPost]
        public ActionResult CheckEmployeesHaveTrack(string sectionCode)
        {
            var employees = GetEmployeesInSection(sectionCode);
            if(employees != null && employees.Any())
            {
                EmployeeTrackRepository repository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
                var hasTrack = repository.AreSectionEmployeesAssignedToTrack(employees.Select(p => p.EmployeeCode).ToList());

                return Json(new SSTValue<bool>(hasTrack));
            }

            return Json(new SSTValue<bool>(false));
        }

        /// <summary>
        /// Finds the section's employees with the search scoped to the current user's employees,
        /// location and allowed locations. Section saves therefore touch only employees this search
        /// returns.
        /// </summary>
        private List<EmployeeModel> GetEmployeesInSection(string sectionCode)
        {
            var search = new EmployeeSearch(true);
            search.SectionCode = new List<string>() { sectionCode };
            search.UserEmployees = CurrentUser.UserEmployees;
            search.LocationCode = CurrentUser.LocationCode;
            search.SrchUserLocations = CurrentUser.UserLocations.Select(x => x.LocationCode).ToList();

            EmployeeRepository empRep = new EmployeeRepository(ConnectionString, CurrentLanguage);
            return empRep.GetEmployees(search, this.CurrentCountry, null, "", 0, 0);
        }

        #endregion
    }
}
