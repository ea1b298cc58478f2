/*
 * Lets authorised users list, assign, edit and delete the workflow track that each employee uses
 * for each kind of request, either for one employee or for every employee in a set of sections.
 * The GET Save action loads several lookup lists and builds one row per lookup code, carrying that
 * code's saved track id when an employee is being edited. It puts those rows in ViewBag for the
 * form. The POST Save action writes the posted rows through OtherEmployeeTrackRepository, once per
 * employee, and gathers a success flag per row into a single result message. When data auditing is
 * enabled, Save and Delete read the record states before and after each change and hand them to
 * background threads that write the audit log, so the response does not wait for logging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web.Mvc;
using BLL.Base;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Resources = Models.WorkFlow.Resources.EmployeeTrackRes;
using ValidationResources = Models.Base.Resources.ValidationMessageRes;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    /// <summary>
    /// Handle requests for other employee track
    /// </summary>
    public class OtherEmployeeTrackController : BaseController
    {
        #region Actions
        /// <summary>
        /// GET: OtherEmployeeTrack
        /// Index View For Vacation Track screen to show all Employees with their Vacation Track codes
        /// </summary>
        /// <returns>Index view</returns>
        [Audit]
        public ActionResult Index()
        {
            // The view privilege is checked before anything is rendered; a user without it gets
            // the UnAuthorized view instead of the screen.
            if (!CheckAuthorization((int)WorkFlowPrivileges.ViewEmployeeTrack))
                return View(UnAuthorized);

            return View();
        }

        #region Ajax Requests

        /// <summary>
        /// Get Saved Employees Track list
        /// </summary>
        /// <param name="request">Kendo DataSourceRequest</param>
        /// <param name="employeeSearch">Search Parameters</param>
        /// <returns>Json result</returns>
        public ActionResult EmployeeTrack_Read([DataSourceRequest] DataSourceRequest request, SerchEmpTrackModel employeeSearch)
        {
            // The grid may post no search fields at all, so a null model becomes an empty one
            // before the current-user fields are set on it.
            employeeSearch = employeeSearch ?? new SerchEmpTrackModel();
            // These three fields are always overwritten with the logged-in user's sections,
            // employee code and permitted employees, whatever the client sent, so the repository
            // can limit the rows to that user's scope.
            employeeSearch.CurrentEmpSectionCode = CurrentUser.UserSections;
            employeeSearch.CurrentEmployeeCode = CurrentUser.EmployeeCode;
            employeeSearch.CurrentEmpUserEmployees = CurrentUser.UserEmployees;

            var repository = new OtherEmployeeTrackRepository(ConnectionString, CurrentLanguage);
            // The Kendo request is turned into the repository's paging request and the paged
            // result is turned back into a DataSourceResult, so the repository does not depend on
            // Kendo types.
            var result = repository.GetAll(employeeSearch, ConvertDataSourceRequestToPagingRequest(request));
            var dataSourceResult = ConvertPagingResultToDataSourceResult(result);

            return Json(dataSourceResult, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Save

        /// <summary>
        /// Action For Saving Employee track.
        /// </summary>
        /// <param name="id">Nullable employee id</param>
        /// <returns>Partial View</returns>
        public ActionResult Save(int? id)
        {
            // A non-null id means an existing employee's tracks are being opened for editing, so
            // the edit privilege is checked; otherwise the add privilege is checked.
            var privilege = id != null ? WorkFlowPrivileges.EditEmployeeTrack : WorkFlowPrivileges.AddEmployeeTrack;
            if (!CheckAuthorization((int)privilege))
                return View(UnAuthorized);

            #region get data for dropdowns

            // Each lookup below supplies the codes that get one form row each. The vacation and
            // time-permission lists come from LookupRepository, and the other lists come from
            // their own repositories.
            var  vacRepo = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            var vacationTypeList = vacRepo.GetVacationTypesNotMultiSelect();
            var generalRepo = new GeneralRequestTypeRepository(ConnectionString, CurrentLanguage);
            var generalRequestTypesList = generalRepo.GetRequestTypeTrack();

            var residenceRepo = new ResidenceTypeRepository(ConnectionString, CurrentLanguage);
            var ResidenceTypesLst = residenceRepo.GetResidenceTypesThatHaveDifferentTrack(true);

            var financialRepo = new FinancialPaymentTypeRepository(ConnectionString, CurrentLanguage);
            var financialPaymentTypesLst = financialRepo.GetFinancialPaymentTypeThatHaveDifferentTrack(true);

            var timePermRepo = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            var timePremissionTypesLst = timePermRepo.GetPermissionTypes(true);

            var monthlyEffectRepo = new MonthlyEffectTypeRepository(ConnectionString, CurrentLanguage);
            var monthlyEffectTypeList = monthlyEffectRepo.GetMonthlyEffectType(true);

            var repository = new OtherEmployeeTrackRepository(ConnectionString, CurrentLanguage);
            // One list per request family is filled in both branches below, so the view can always
            // read every ViewBag list, even one left empty.
            var vacationTrackList = new List<OtherEmployeeTrackModel>();
            var generalRequestTrackList = new List<OtherEmployeeTrackModel>();
            var residenceTrackList = new List<OtherEmployeeTrackModel>();
            var financialPaymentTrackList = new List<OtherEmployeeTrackModel>();
            var permissionEmployeeTrackDetails = new List<OtherEmployeeTrackModel>();
            var MonthlyEffectTrackDetails = new List<OtherEmployeeTrackModel>();
            var TimeSheetTrackDetails = new List<OtherEmployeeTrackModel>();
            #endregion

            OtherEmployeeTrackModel employeeTrackModel;

            // Both branches build the same rows from the same lookups. The edit branch fills
            // TrackId from the employee's saved rows, and the add branch leaves it null so that no
            // track is preselected.
            if (id != null)
            {
                // Every saved track row for this employee, across all request types, is loaded
                // once and then searched in memory for each lookup code.
                var employeeTrackLst = repository.GetByEmployeeId(id.Value);

                #region Vacation
                // The first saved row supplies EmployeeId for the section and name lookups further
                // down. First() throws when the list is empty, which leaves the catch-free GET
                // action without a result.
                employeeTrackModel = employeeTrackLst.First();
                foreach (var item in vacationTypeList)
                {
                    // A saved track matches only when both OtherCode and the request type agree,
                    // because the same code can appear under different request types.
                    // FirstOrDefault gives null when the code has no saved track; for example,
                    // vacation code 4 with no CombinedVacationsRequest row yields TrackId null.
                    vacationTrackList.Add(new OtherEmployeeTrackModel
                    {
                        TrackId = employeeTrackLst.Where(p => p.OtherCode == item.VacationCode && p.RequestTypeId == (int)RequestType.CombinedVacationsRequest).Select(p => p.TrackId).FirstOrDefault(),
                        OtherCode = item.VacationCode,
                        VacationName = CurrentLanguage == Languages.Arabic ? item.Arabic_Name : item.Name
                    });
                }
                #endregion

                #region GeneralRequestTypes

                // General request types are matched on LookupCode against GeneralRequest rows,
                // using the same code-plus-request-type rule as the vacation rows.
                foreach (var item in generalRequestTypesList)
                {
                    generalRequestTrackList.Add(new OtherEmployeeTrackModel
                    {
                        TrackId = employeeTrackLst.Where(p => p.OtherCode == item.LookupCode && p.RequestTypeId == (int)RequestType.GeneralRequest).Select(p => p.TrackId).FirstOrDefault(),
                        OtherCode = item.LookupCode,
                        GeneralRequestName = CurrentLanguage == Languages.Arabic ? item.Arabic_Name : item.Name

                    });
                }
                #endregion

                #region Residence Types

                // Residence and financial payment rows also store their display name in
                // GeneralRequestName, so the view reads the same property for all three of these
                // lists.
                foreach (var item in ResidenceTypesLst)
                {
                    residenceTrackList.Add(new OtherEmployeeTrackModel
                    {
                        TrackId = employeeTrackLst.Where(p => p.OtherCode == item.LookupCode && p.RequestTypeId == (int)RequestType.ResidenceRequest).Select(p => p.TrackId).FirstOrDefault(),
                        OtherCode = item.LookupCode,
                        GeneralRequestName = CurrentLanguage == Languages.Arabic ? item.Arabic_Name : item.Name

                    });
                }
                #endregion

                #region Financial Payment Types

                foreach (var item in financialPaymentTypesLst)
                {
                    financialPaymentTrackList.Add(new OtherEmployeeTrackModel
                    {
                        TrackId = employeeTrackLst.Where(p => p.OtherCode == item.LookupCode && p.RequestTypeId == (int)RequestType.FinancialPaymentRequest).Select(p => p.TrackId).FirstOrDefault(),
                        OtherCode = item.LookupCode,
                        GeneralRequestName = CurrentLanguage == Languages.Arabic ? item.Arabic_Name : item.Name

                    });
                }
                #endregion

                #region Time Permission Types

                foreach (var item in timePremissionTypesLst)
                {
                    permissionEmployeeTrackDetails.Add(new OtherEmployeeTrackModel
                    {
                        TrackId = employeeTrackLst.Where(p => p.OtherCode == item.TimePermissionCode && p.RequestTypeId == (int)RequestType.PermissionRequest).Select(p => p.TrackId).FirstOrDefault(),
                        OtherCode = item.TimePermissionCode,
                        PermissionName = CurrentLanguage == Languages.Arabic ? item.Arabic_Name : item.Name
                    });
                }

                #endregion

                #region Monthly Effect
                // The monthly-effect lookup is split in two. Types with RelatedRequestId 3 are
                // matched against MonthlyEffectsRequest rows, and types with RelatedRequestId 2
                // are matched against TimeSheetRequest rows. Types with any other value get no
                // row.
                foreach (var item in monthlyEffectTypeList.Where(p => p.RelatedRequestId == 3).ToList())
                {
                    MonthlyEffectTrackDetails.Add(new OtherEmployeeTrackModel
                    {
                        TrackId = employeeTrackLst.Where(p => p.OtherCode == item.MonthlyEffectTypeCode && p.RequestTypeId == (int)RequestType.MonthlyEffectsRequest).Select(p => p.TrackId).FirstOrDefault(),
                        OtherCode = item.MonthlyEffectTypeCode,
                        MonthlyEffectTypeName = CurrentLanguage == Languages.Arabic ? item.Arabic_Name : item.Name
                    });
                }


                // Timesheet rows reuse the monthly-effect type codes but look up TimeSheetRequest
                // tracks, so one type code can carry two separate tracks.
                foreach (var item in monthlyEffectTypeList.Where(p => p.RelatedRequestId == 2).ToList())
                {
                    TimeSheetTrackDetails.Add(new OtherEmployeeTrackModel
                    {
                        TrackId = employeeTrackLst.Where(p => p.OtherCode == item.MonthlyEffectTypeCode && p.RequestTypeId == (int)RequestType.TimeSheetRequest).Select(p => p.TrackId).FirstOrDefault(),
                        OtherCode = item.MonthlyEffectTypeCode,
                        MonthlyEffectTypeName = CurrentLanguage == Languages.Arabic ? item.Arabic_Name : item.Name
                    });
                }

                #endregion


                var employeeRepo = new EmployeeRepository(ConnectionString, CurrentLanguage);
                // A null EmployeeId is passed as 0 to the section lookup instead of failing.
                ViewBag.SectionCode = employeeRepo.GetEmployeeSectionCode(employeeTrackModel.EmployeeId ?? 0);
                // Request types that have no sub-code each keep a single track per employee, so
                // they are found by request type alone rather than by OtherCode.
                var newHireEmployeeTrackLst = employeeTrackLst.Where(p => p.RequestTypeId == (int)RequestType.NewHireRequest).Select(p => p.TrackId).FirstOrDefault();
                // Each single track id goes to the view as a string, with an empty string when
                // none is saved, so the view can tell "no track" apart from a real id.
                ViewBag.OverloadNewHire = newHireEmployeeTrackLst == null ? "" : newHireEmployeeTrackLst.ToString();
                var overloadPromotionEmployeeTrackLst = employeeTrackLst.Where(p => p.RequestTypeId == (int)RequestType.PromotionRequest).Select(p => p.TrackId).FirstOrDefault();
                ViewBag.OverloadPromotion = overloadPromotionEmployeeTrackLst == null ? "" : overloadPromotionEmployeeTrackLst.ToString();
                var overtimeHoursEmployeeTrackLst = employeeTrackLst.Where(p => p.RequestTypeId == (int)RequestType.OverTimeRequest).Select(p => p.TrackId).FirstOrDefault();
                ViewBag.OverTimeHoursTrack = overtimeHoursEmployeeTrackLst == null ? "" : overtimeHoursEmployeeTrackLst.ToString();
                var finalOvertimeHoursEmployeeTrackLst = employeeTrackLst.Where(p => p.RequestTypeId == (int)RequestType.OvertimeRequestFinal).Select(p => p.TrackId).FirstOrDefault();
                ViewBag.FinalOverTimeHoursTrack = finalOvertimeHoursEmployeeTrackLst == null ? "" : finalOvertimeHoursEmployeeTrackLst.ToString();

                // Hierarchy info is read only to show the employee's name in the current language.
                var hierEmployee = employeeRepo.GetHirarchyEmployeeInfo(employeeTrackModel.EmployeeId.GetValueOrDefault());

                ViewBag.EmployeeName = CurrentLanguage == Languages.Arabic ? hierEmployee.Arabic_Name : hierEmployee.Name;
            }
            else
            {
                // In add mode, the model is an empty instance, so the form opens with no employee
                // chosen.
                employeeTrackModel = new OtherEmployeeTrackModel();

                #region Vacation
                // The add branch repeats the edit branch's row building but sets TrackId to null
                // everywhere, so every dropdown starts unselected.
                foreach (var item in vacationTypeList)
                {
                    vacationTrackList.Add(new OtherEmployeeTrackModel
                    {
                        TrackId = null,
                        OtherCode = item.VacationCode,
                        VacationName = CurrentLanguage == Languages.Arabic ? item.Arabic_Name : item.Name
                    });
                }
                #endregion

                #region General Request Types

                foreach (var item in generalRequestTypesList)
                {
                    generalRequestTrackList.Add(new OtherEmployeeTrackModel
                    {
                        TrackId = null,
                        OtherCode = item.LookupCode,
                        GeneralRequestName = CurrentLanguage == Languages.Arabic ? item.Arabic_Name : item.Name
                    });
                }

                #endregion

                #region Residence Types

                foreach (var item in ResidenceTypesLst)
                {
                    residenceTrackList.Add(new OtherEmployeeTrackModel
                    {
                        TrackId = null,
                        OtherCode = item.LookupCode,
                        GeneralRequestName = CurrentLanguage == Languages.Arabic ? item.Arabic_Name : item.Name
                    });
                }

                #endregion

                #region Financial Payment Types

                foreach (var item in financialPaymentTypesLst)
                {
                    financialPaymentTrackList.Add(new OtherEmployeeTrackModel
                    {
                        TrackId = null,
                        OtherCode = item.LookupCode,
                        GeneralRequestName = CurrentLanguage == Languages.Arabic ? item.Arabic_Name : item.Name
                    });
                }
                #endregion

                #region Time Permission Types

                foreach (var item in timePremissionTypesLst)
                {
                    permissionEmployeeTrackDetails.Add(new OtherEmployeeTrackModel
                    {
                        TrackId = null,
                        OtherCode = item.TimePermissionCode,
                        PermissionName = CurrentLanguage == Languages.Arabic ? item.Arabic_Name : item.Name
                    });
                }

                #endregion

                #region Monthly Effect
                foreach (var item in monthlyEffectTypeList.Where(p => p.RelatedRequestId == 3).ToList())
                {
                    MonthlyEffectTrackDetails.Add(new OtherEmployeeTrackModel
                    {
                        TrackId = null,
                        OtherCode = item.MonthlyEffectTypeCode,
                        MonthlyEffectTypeName = CurrentLanguage == Languages.Arabic ? item.Arabic_Name : item.Name
                    });
                }


                foreach (var item in monthlyEffectTypeList.Where(p => p.RelatedRequestId == 2).ToList())
                {
                    TimeSheetTrackDetails.Add(new OtherEmployeeTrackModel
                    {
                        TrackId = null,
                        OtherCode = item.MonthlyEffectTypeCode,
                        MonthlyEffectTypeName = CurrentLanguage == Languages.Arabic ? item.Arabic_Name : item.Name
                    });
                }

                #endregion

                // The single-track ViewBag values are set to empty strings so that the view finds
                // the same keys in add mode as in edit mode.
                ViewBag.OverloadNewHire = "";
                ViewBag.OverloadPromotion = "";
                ViewBag.OverTimeHoursTrack = "";
                ViewBag.FinalOverTimeHoursTrack = "";
            }

            // The vacation rows are published under the key employeeTrackDetails, not under a name
            // that matches the local variable.
            ViewBag.employeeTrackDetails = vacationTrackList;
            ViewBag.generalRequestTrackList = generalRequestTrackList;
            ViewBag.residenceTrackList = residenceTrackList;
            ViewBag.financialPaymentTrackList = financialPaymentTrackList;
            ViewBag.permissionEmployeeTrackDetails = permissionEmployeeTrackDetails;
            ViewBag.MonthlyEffectTrackDetails = MonthlyEffectTrackDetails;
            ViewBag.TimeSheetTrackDetails = TimeSheetTrackDetails;

            // The form comes back as a partial view when it is loaded by Ajax, for example into a
            // popup window, and as a full view otherwise.
            if (Request.IsAjaxRequest())
                return PartialView(employeeTrackModel);
            return View(employeeTrackModel);
        }

        /// <summary>
        /// Post Action For Saving Track.
        /// </summary>
        /// <param name="employeeTrack">List of track codes</param>
        /// <param name="statusId">0 Save Selected Tracks, 1 Save Selected Overloading Only,2 Save Tracks Overriding Only</param>
        /// <param name="isAdd">True : Create New Track, False: Edit Existing Track</param>
        /// <param name="sectionCodes">Section codes as comma seperated string to save by sections</param>
        /// <param name="employeeId">Employee id</param>
        /// <returns>Json Result</returns>
        [HttpPost]
        public ActionResult Save(List<OtherEmployeeTrackModel> employeeTrack, int statusId, bool isAdd, string sectionCodes, int? employeeId)
        {
            // Saving uses its own privilege, separate from the add and edit privileges that guard
            // opening the form.
            if (!CheckAuthorization((int)WorkFlowPrivileges.SaveEmployeeTrack))
                return View(UnAuthorized);

            // When binding fails, the model errors go back in the same Result/Message JSON shape
            // that the client reads on success.
            if (!ModelState.IsValid)
            {
                return Json(new { Result = false, Message = GetModelError() });
            }

            // Any exception in the body is logged and falls through to the GeneralError response
            // at the end of the method, so the client always gets JSON.
            try
            {

                #region Valid
                // A TrackId of -1 marks a row where no track was picked. The save is refused only
                // when every row is -1. An empty list also passes All() and is refused, while a
                // null list throws and ends in the GeneralError response.
                if (employeeTrack.All(c => c.TrackId == -1))
                {
                    return Json(new { Result = false, Message = Resources.EnterTrack });
                }
                #endregion

                // One flag is collected per attempted row write, and the flags are folded into the
                // final message after both branches.
                var operationResult = new List<bool>();
                bool result;

                string message;
                // Section codes are used only when no single employee is given; when employeeId is
                // present, the single-employee branch runs even if sections were also sent.
                if (!string.IsNullOrEmpty(sectionCodes) && employeeId == null)
                {
                    //save for all employees in sections
                    var sectionCodeLst = sectionCodes.Split(',').ToList();
                    // Section codes arrive comma-separated; for example, "10,12" becomes the list
                    // ["10","12"]. The employees are then looked up within the current user's
                    // allowed employees and locations.
                    var sectionEmployeeLst = GetEmployeesInSection(sectionCodeLst);

                    // When the chosen sections contain no employees the user may see, the request
                    // is rejected instead of reporting a save of nothing.
                    if (sectionEmployeeLst.Count == 0)
                    {
                        return Json(new { Result = false, Message = Resources.NoEmployeesInSection });
                    }
                    #region Save Data
                    var repository = new OtherEmployeeTrackRepository(ConnectionString, CurrentLanguage);
                    // Every posted row is written for every employee in the sections. With 20
                    // employees and 6 rows, up to 120 writes are made, and each one adds its own
                    // flag.
                    foreach (var sectionEmployee in sectionEmployeeLst)
                    {
                        foreach (var track in employeeTrack)
                        {
                            // A fresh model is built for each employee, so the posted rows are
                            // never changed. A -1 TrackId becomes null, so the row is stored with
                            // no track.
                            var newTrack = new OtherEmployeeTrackModel
                            {
                                EmployeeId = sectionEmployee.EmployeeCode,
                                RequestTypeId = track.RequestTypeId,
                                OtherCode = track.OtherCode,
                                TrackId = track.TrackId == -1 ? null : track.TrackId
                            };

                            OtherEmployeeTrackModel model = null;
                            bool success = true;

                            // statusId chooses the write mode. In mode 0, every row is added
                            // without checking for an existing row. In mode 1, an existing row is
                            // edited and a missing one is added. In mode 2, a missing row is added
                            // and an existing row is changed only when its track is still null.
                            if (statusId == 0) //Save Selected Tracks
                            {
                                repository.Add(newTrack);
                                success = repository.OperationResult > 0;
                            }
                            else if (statusId == 1) //Save Selected Overloading Only
                            {
                                // The current row is loaded before any write. It decides between
                                // add and edit, and it is passed to the audit log as the old
                                // state.
                                model = repository.GetOtherEmployeeTrack(sectionEmployee.EmployeeCode, track.OtherCode, track.RequestTypeId);
                                if (model is null)
                                {
                                    repository.Add(newTrack);
                                    success = repository.OperationResult > 0;
                                }
                                else
                                {
                                    repository.Edit(newTrack);
                                    success = repository.OperationResult > 0;
                                }

                            }
                            else if (statusId == 2)  //Save Tracks Overriding Only
                            {
                                // Mode 2 also reads the current row first, so that a track an
                                // employee already has is left as it is.
                                model = repository.GetOtherEmployeeTrack(sectionEmployee.EmployeeCode, track.OtherCode, track.RequestTypeId);
                                if (model is null)
                                {
                                    repository.Add(newTrack);
                                    success = repository.OperationResult > 0;
                                }
                                else
                                {
                                    // When the existing row already has a track, nothing is
                                    // written. success stays true, so the row counts as saved and
                                    // is audited with its unchanged state as both the old and the
                                    // new record.
                                    if (model.TrackId == null)
                                    {
                                        repository.Edit(newTrack);
                                        success = repository.OperationResult > 0;
                                    }
                                }
                            }

                            // OperationResult is read straight after each Add or Edit, because the
                            // repository reports only its most recent operation.
                            if (success)
                            {
                                operationResult.Add(true);

                                #region Logging
                                // Audit logging runs only for rows that succeeded. The model read
                                // before the write, or null for an add, tells the logger whether
                                // to record an Add or an Edit.
                                if (AppSettings.AuditingDataEnabled)
                                {
                                    LogDataSave(sectionEmployee.EmployeeCode, track.OtherCode, track.RequestTypeId, model);
                                }
                                #endregion
                            }
                            else
                            {
                                operationResult.Add(false);
                            }
                        }
                    }
                    #endregion
                }
                else
                {
                    // In the single-employee branch, every row is saved under the EmployeeId of
                    // the first posted row. A null EmployeeId becomes 0.
                    var selectedEmployeeId = employeeTrack.Select(s => s.EmployeeId.GetValueOrDefault()).First();
                    var repository = new OtherEmployeeTrackRepository(ConnectionString, CurrentLanguage);
                    if (isAdd)
                    {//New Item
                        // Adding is refused when the employee already has any track, so the add
                        // path never creates a second set of rows for the same employee.
                        if (repository.AreSectionEmployeesAssignedToTrack(new List<int>
                        {
                            selectedEmployeeId
                        }))
                        {
                            return Json(new { Result = false, Message = Resources.EmployeeHasTrack });
                        }
                    }

                    #region Save Data
                    // Each posted row is saved one at a time, so one failed row does not stop the
                    // rows after it.
                    foreach (var item in employeeTrack)
                    {
                        // As in the section branch, a -1 track id is stored as null. The employee
                        // id always comes from selectedEmployeeId, not from each row.
                        var employeeTrackModel = new OtherEmployeeTrackModel
                        {
                            EmployeeId = selectedEmployeeId,
                            RequestTypeId = item.RequestTypeId,
                            OtherCode = item.OtherCode,
                            TrackId = item.TrackId == -1 ? null : item.TrackId
                        };

                        OtherEmployeeTrackModel oldRecord = null;

                        if (isAdd)
                            repository.Add(employeeTrackModel);
                        else
                        {
                            // Rows with an OtherCode are looked up by employee, code and request
                            // type. Rows without one, such as the single tracks per request type,
                            // are looked up by employee and request type only.
                            if (item.OtherCode != null)
                            {

                                oldRecord = repository.GetOtherEmployeeTrack(selectedEmployeeId, item.OtherCode, item.RequestTypeId);
                            }
                            else
                            {
                                oldRecord = repository.GetEmployeeTrack(selectedEmployeeId, item.RequestTypeId);
                            }


                            // An edit can still add rows: a code that had no saved row before, for
                            // example a lookup type created after the employee was set up, is
                            // inserted rather than updated.
                            if (oldRecord == null)
                            {
                                repository.Add(employeeTrackModel);
                            }
                            else
                            {
                                repository.Edit(employeeTrackModel);
                            }
                        }
                        // The same OperationResult check covers both Add and Edit, since exactly
                        // one of them ran for this row.
                        if (repository.OperationResult > 0)
                        {
                            operationResult.Add(true);

                            #region Logging
                            if (AppSettings.AuditingDataEnabled)
                            {
                                LogDataSave(selectedEmployeeId, item.OtherCode, item.RequestTypeId, oldRecord);
                            }
                            #endregion
                        }
                        else
                        {
                            operationResult.Add(false);
                        }
                    }
                    #endregion
                }


                // All flags true gives full success. A mix of true and false still returns Result
                // true, but with the partial-success message. All false gives SaveFailed. For
                // example, flags [true, false, true] report success with errors in some rows.
                if (operationResult.All(p => p))
                {
                    result = true;
                    message = ValidationResources.SaveSuccess;
                }
                else if (operationResult.Any(p => p))
                {
                    result = true;
                    message = ValidationResources.SaveSuccessWithErrorinSomeRows;
                }
                else
                {
                    result = false;
                    message = ValidationResources.SaveFailed;
                }

                return Json(new { Result = result, Message = message });
            }
            catch (Exception ex)
            {
                // The full exception text is written to the error log; the client only receives
                // the general error message below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Employee Tracks Error");
            }

            return Json(new { Result = false, Message = ValidationResources.GeneralError });
        }

        /// <summary>
        /// Logs one saved row on a background thread. The new state is read again from the database
        /// and paired with the state captured before the write. A null oldEntity means the row was
        /// inserted.
        /// </summary>
        private void LogDataSave(int employeeCode, int? vacationCode, int requestTypeId, OtherEmployeeTrackModel oldEntity)
        {
            // The request, user code and connection strings are read on the request thread and
            // held in locals, which the thread's lambda then uses instead of reaching into the
            // controller's request context.
            var request = HttpContext.Request;
            var loggedUserID = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnection = LoggingConnectionString;

            //start on a new thread in the background
            var loggingThread = new Thread(t =>
            {
                // The thread creates its own repository, so it shares no connection or
                // OperationResult with the request's repository.
                var repository = new OtherEmployeeTrackRepository(connectionString, CurrentLanguage);
                // Reading the row after the save gives the stored values, including any values the
                // database set, as the new entity of the audit entry.
                var updatedRecord = repository.GetOtherEmployeeTrack(employeeCode, vacationCode, requestTypeId);

                // The remark text and the audit type both depend on whether an old record existed.
                // The Arabic remark mirrors the English one.
                var loggingModel = new LoggingModel
                {
                    NewEntity = updatedRecord,
                    OldEntity = oldEntity,
                    Remarks = oldEntity == null ? $"Inserting new Vacation Track for Employee {employeeCode}" : $"Updating Vacation Track for Employee {employeeCode}",
                    RemarksAr = oldEntity == null ? $"إضافة مسار أجازة جديد للموظف {employeeCode}" : $"تعديل مسار أجازة للموظف {employeeCode}",
                    AuditType = oldEntity == null ? AuditTypes.Add : AuditTypes.Edit
                };

                LogAsync(request, loggedUserID, SystemMenus.EmployeeTrack, new List<LoggingModel> { loggingModel }, connectionString, loggingConnection);
            });

            // As a background thread, it does not keep the process alive at shutdown, so a log
            // entry that is still pending can be dropped.
            loggingThread.IsBackground = true;
            loggingThread.Start();
        }
        #endregion

        #region Delete
        /// <summary>
        /// Delete Action For employee track
        /// </summary>
        /// <param name="id">Employee Code</param>
        /// <returns>Json Result</returns>
        [HttpPost]
        public ActionResult Delete(int id)
        {
            // The delete privilege is checked before anything is read or removed.
            if (!CheckAuthorization((int)WorkFlowPrivileges.DeleteEmployeeTrack))
                return View(UnAuthorized);

            try
            {
                var repository = new OtherEmployeeTrackRepository(ConnectionString, CurrentLanguage);

                #region Logging
                // The record is read before deleting only when auditing is on, because after the
                // delete it can no longer be loaded for the log.
                OtherEmployeeTrackModel deletedRecord = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    deletedRecord = repository.GetById(id);
                }
                #endregion

                OtherEmployeeTrackModel updatedRecord = null;
                var deletedRecords = new List<OtherEmployeeTrackModel>();

                // Through the ref parameters, the repository can return one record that the delete
                // changed and a list of records that it removed; both are passed on to the audit
                // log.
                repository.Delete(id, ref updatedRecord, ref deletedRecords);

                bool result;
                string message;

                // As in Save, OperationResult above zero is taken as success. The id given is
                // described as the employee code.
                if (repository.OperationResult > 0)
                {
                    result = true;
                    message = ValidationResources.DeleteSuccess;
                }
                else
                {
                    result = false;
                    message = ValidationResources.DeleteFailed;
                }

                #region Logging
                // Logging needs both a successful delete and auditing. Because the same setting
                // controls the read above, deletedRecord has been loaded whenever LogDataDelete is
                // called.
                if (result && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(deletedRecord, updatedRecord, deletedRecords);
                }
                #endregion

                return Json(new { Result = result, Message = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Employee Tracks Error");
            }

            return Json(new { Result = false, Message = ValidationResources.GeneralError });
        }

        /// <summary>
        /// Builds the delete audit entries on a background thread: at most one Edit entry for the
        /// changed record, and one Delete entry per removed record, all sent in a single LogAsync
        /// call.
        /// </summary>
        private void LogDataDelete(OtherEmployeeTrackModel oldEntity, OtherEmployeeTrackModel updatedRecord, List<OtherEmployeeTrackModel> deletedRecords)
        {
            var request = HttpContext.Request;
            var loggedUserID = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnection = LoggingConnectionString;

            //start on a new thread in the background
            var loggingThread = new Thread(t =>
            {
                // The remarks use oldEntity.EmployeeId, so oldEntity must not be null here; the
                // caller provides that by fetching it whenever auditing is enabled.
                string remarks = $"Removing Vacation Track for Employee {oldEntity.EmployeeId}";
                string remarksAr = $"حذف مسار أجازة للموظف {oldEntity.EmployeeId}";
                var loggingModels = new List<LoggingModel>();

                // The Edit entry is added only when the repository reported a changed record, with
                // the pre-delete record as its old state.
                if (updatedRecord != null)
                {
                    loggingModels.Add(new LoggingModel
                    {
                        NewEntity = updatedRecord,
                        OldEntity = oldEntity,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Edit
                    });
                }

                // Removed records have no new state, so each Delete entry sets only OldEntity.
                foreach (var record in deletedRecords)
                {
                    loggingModels.Add(new LoggingModel
                    {
                        OldEntity = record,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Delete
                    });
                }

                LogAsync(request, loggedUserID, SystemMenus.EmployeeTrack, loggingModels, connectionString, loggingConnection);
            });

            // The thread is marked as background before it starts, as in LogDataSave.
            loggingThread.IsBackground = true;
            loggingThread.Start();
        }
        #endregion

        #region CheckEmployeesHaveTrack

        /// <summary>
        /// Check If section employees have assigned track or not
        /// </summary>
        /// <param name="sectionCodes">Section codes as comma seperated string</param>
        /// <returns>Json result true:Employee have track, else false</returns>
        [HttpPost]
        public ActionResult CheckEmployeesHaveTrack(string sectionCodes)
        {
            // sectionCodes must be non-null; a null value throws here, because this action has no
            // try/catch.
            var sectionCodeLst = sectionCodes.Split(',').ToList();
            var sectionEmployeeLst = GetEmployeesInSection(sectionCodeLst);
            // A null or empty employee list returns Result false, the same answer as "no employee
            // has a track".
            if (sectionEmployeeLst != null && sectionEmployeeLst.Any())
            {
                var repository = new OtherEmployeeTrackRepository(ConnectionString, CurrentLanguage);
                // Result is true when the repository finds a track for any of the section
                // employees; the client can use it to warn before saving by section.
                var result = repository.AreSectionEmployeesAssignedToTrack(sectionEmployeeLst.Select(p => p.EmployeeCode).ToList());
                return Json(new { Result = result });
            }

            // No employees means nothing can already be assigned, so false is returned.
            return Json(new { Result = false });
        }
        #endregion
        #region Helpers

        /// <summary>
        /// Finds the employees in the given sections, limited to the current user's allowed
        /// employees and locations. Section-wide saves and the track check both use it.
        /// </summary>
        private List<EmployeeModel> GetEmployeesInSection(List<string> sectionCodeLst)
        {
            // The search is restricted by the user's permitted employees, the user's current
            // location and the list of locations the user may see.
            var empSearch = new EmployeeSearch(true) { SectionCode = sectionCodeLst };
            empSearch.UserEmployees = CurrentUser.UserEmployees;
            empSearch.LocationCode = CurrentUser.LocationCode;
            empSearch.SrchUserLocations = CurrentUser.UserLocations.Select(x => x.LocationCode).ToList();

            var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // The current country is passed along with the search so that the repository can apply
            // it to the employee query.
            return employeeRepository.GetEmployees(empSearch, CurrentCountry);
        }

        /// <summary>
        /// Get vacation employee track
        /// </summary>
        /// <param name="employeeId">Employee id</param>
        /// <param name="requestTypeId">Request type id</param>
        /// <param name="vacationCode">Vacation type code</param>
        /// <returns>Json employee track mode</returns>
        public JsonResult GetVacationEmployeeTrack(int employeeId, int requestTypeId, byte vacationCode)
        {
            // Vacation tracks are looked up only when the WFWorkByVacationTracks configuration
            // value converts to true.
            var configParameter = CommonHelper.GetConfigParameter("WFWorkByVacationTracks");
            // Convert.ToBoolean parses the stored value, so the parameter needs to hold a value it
            // accepts, such as "True" or "False".
            if (Convert.ToBoolean(configParameter.ConfigValue))
            {
                var repository = new OtherEmployeeTrackRepository(ConnectionString, CurrentLanguage);

                var result = repository.GetVacationEmployeeTrack(employeeId, requestTypeId, vacationCode);
                return Json(result, JsonRequestBehavior.AllowGet);
            }


            // When the setting is off, an empty model is returned instead of null, so the client
            // always gets an object and sees no track in it.
            return Json(new OtherEmployeeTrackModel(), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Get Other employee track
        /// </summary>
        /// <param name="employeeId">Employee id</param>
        /// <param name="otherCode">Other code</param>
        /// <param name="requestTypeCode">Request type code</param>
        /// <returns>Json employee track mode</returns>
        public JsonResult GetOtherEmployeeTrack(int employeeId, int otherCode, int requestTypeCode)
        {
            // This lookup is not gated by configuration, unlike the vacation lookup above.
            var repository = new OtherEmployeeTrackRepository(ConnectionString, CurrentLanguage);

            var result = repository.GetOtherEmployeeTrack(employeeId, otherCode, requestTypeCode);

            // Only the track id and name are sent. The null-conditional operators turn a missing
            // record into nulls for both fields rather than an error.
            return Json(new
            {
                TrackId = result?.TrackId,
                TrackName = result?.TrackName
            }, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #endregion
    }
}
