/*
 * Serves a monthly attendance grid, one row per employee, as a Kendo spreadsheet, and writes
 * edited grids and period closures back through the attendance repository. AttendanceSheet_Read
 * reads the period start day from configuration and fetches the time-sheet rows. CreateWorkbook
 * then lays out column widths and a dated header row, and FillWorkbook adds one row per employee
 * plus three summary rows built from COUNTIF formulas. Each day cell takes its date from the
 * header cell above it through that cell's Comment, so the header row must be built first and in
 * the same column order as the employee rows. The Arabic layout mirrors everything right to left,
 * and Save reads cells back by those same positions before calling EditTimeSheet, while Close
 * marks the same filtered employees closed, section by section.
 */
namespace ERPWeb.Areas.Attendance.Controllers
{
    using ERPWeb.Controllers;
    using ERPWeb.Helper;
    using BLL.Base;
    using BLL.Common;
    using BLL.WorkFlow;
    using global::Models.Base;
    using global::Models.Common;
    using global::Models.WorkFlow;
    using Kendo.Mvc.UI;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.Mvc;
    using BLL.Personal;
    using global::Models.Personal;
    using global::Models.Attendance.Shifts;
    using BLL.Archive;
    using LookupRepository = BLL.Common.LookupRepository;
    using Kendo.Mvc.Extensions;

    /// <summary>
    /// Controller for AttandanceSheet.
    /// </summary>
    public class AttendanceSheetController : BaseController
    {
        #region Actions 

        /// <summary>
        ///  Gets the Time Sheet view.
        /// </summary>
        /// <returns>Time Sheet list view.</returns>
        [Audit]

        public ActionResult Index()
        {
            // Check authorization: If the user is not authorized then he is redierected to the unauthorized view. 
            if (!CheckAuthorization((int)Actions.ViewAttendanceSheet))
            {
                return View(UnAuthorized);
            }

            // Built per request with the connection string and the current language. The vacation
            // type list it returns reaches the view only through ViewBag.vacationTypes, since this
            // action passes no model.
            LookupRepository repository = new LookupRepository(ConnectionString, CurrentLanguage);

            ViewBag.vacationTypes = repository.GetVacationTypesAttendance(true);
            return View();
        }

        /// <summary>
        /// Retrieve grid data.
        /// </summary>        
        /// <param name="sectionCode">atendance Code.</param>
        /// <param name="year">Year.</param>
        /// <param name="month">month.</param>
        /// <param name="employeeCode">ِEmployee Code.</param>
        /// <param name="departmentCode">Department Code.</param>
        /// <param name="divisionCode">Division Code.</param>
        /// <param name="isCasual">is Casual.</param>
        /// <returns>Json.</returns>
        [HttpPost]
        public ActionResult AttendanceSheet_Read(List<string> sectionCodes, int year, int month, int? employeeCode, string departmentCode, string divisionCode, bool isCasual)
        {
            //Check authorization: If the user is not authorized then he is redierected to the unauthorized view.
            if (!CheckAuthorization((int)Actions.ViewAttendanceSheet))
            {
                return View(UnAuthorized);
            }

            // Casual and regular employees can have different period start days, read from two
            // separate configuration entries chosen by isCasual. ConfigValue must parse as an
            // integer, or int.Parse throws before any data is read.
            ConfigParameterModel configParameter = isCasual ? CommonHelper.GetConfigParameter("WFStartPeriodCasual") : CommonHelper.GetConfigParameter("WFStartPeriodTransaction");
            // Font size shared by every header, day and formula cell in the sheet. The name,
            // position and code cells use their own fixed size of 14 instead.
            double fontSize = 11;
            int startDayOfMonth = int.Parse(configParameter.ConfigValue);
            // A period that starts on day 1 covers the requested month; otherwise it begins in the
            // previous month, so the day count is that month's length. Example: start day 21 with
            // month 3 counts the days of month 2. Month 1 wraps to month 12, checked against the
            // same year, which gives 31 either way.
            int monthDaysCount = DateTime.DaysInMonth(year, startDayOfMonth == 1 ? month : month == 1 ? 12 : month - 1);
            bool isArabic = CurrentLanguage == Languages.Arabic;
            LookupRepository repository = new LookupRepository(ConnectionString, CurrentLanguage);
            AttandanceRepository attandanceRepository = new AttandanceRepository(ConnectionString, CurrentLanguage);

            List<string> selectedSectionCodes;
            // An empty or missing section selection falls back to every section the current user
            // holds, so the query always gets the user's own sections when none are chosen.
            if (sectionCodes != null && sectionCodes.Any())
                selectedSectionCodes = sectionCodes;
            else
                selectedSectionCodes = CurrentUser.UserSections;

            // The repository applies the period, employee, department, division and casual filters
            // and also receives the user's employee list. Each returned TimeSheetModel becomes one
            // sheet row, and its C01 to C31 are the period's day slots in order, with C01 on the
            // period's first day.
            var result = attandanceRepository.GetTimeSheet(selectedSectionCodes, year, month, employeeCode, CurrentUser.UserEmployees, departmentCode, divisionCode, isCasual);

            // Both lists are loaded even when no rows come back. FillRowCell uses the full
            // vacation list for abbreviations and colors, and the full shift list for text colors
            // and for the present-count formulas.
            List<VacationTypeModel> vacationTypes = repository.GetVacationTypesAttendance(true);
            List<ShiftTypeModel> shiftTypes = repository.GetShiftTypesAttendance();

            // With no rows, no workbook is built and the client receives an empty JSON string
            // instead of the partial view.
            if (result.Count > 0)
            {
                // Only the shift types of the selected sections go to the view model, while the
                // formulas below count every shift code returned by GetShiftTypesAttendance.
                List<ShiftTypeModel> shiftTypesBySection = repository.GetShiftTypesBySections(selectedSectionCodes);

                // Types flagged ForShowOnlyInAttendanceSystem are left out of the list handed to
                // the view. The flag is read with .Value, so every vacation type must carry it.
                List<VacationTypeModel> vacationTypesList = vacationTypes.Where(x => !x.ForShowOnlyInAttendanceSystem.Value).ToList();

                List<int> empClosedattandanceList = new List<int>();

                // Section codes are taken from every row, one per employee, so repeated codes go
                // to the closed-attendance query as they stand.
                List<string> resultDistinctStr = result.Select(p => p.SectionCode).ToList();

                // Employees whose attendance for this period is already closed. FillWorkbook locks
                // every day cell on their rows, and the same list decides the AttandanceClosed
                // flag below.
                empClosedattandanceList.AddRange(attandanceRepository.GetEmployeeClosedAttandance(resultDistinctStr, year, month));

                // Builds the columns and the dated header row first. FillWorkbook reads each day's
                // date from Rows[0], so these two calls cannot swap order.
                SpreadsheetSheet workbook = CreateWorkbook(year, month, startDayOfMonth, monthDaysCount, fontSize, isArabic);

                // Appends one row per employee in result order and then the three summary rows, so
                // employee i ends up on sheet row i + 2.
                FillWorkbook(result, vacationTypes, shiftTypes, workbook, monthDaysCount, fontSize, isArabic, empClosedattandanceList, startDayOfMonth);

                List<int> employeeCodeList = result.Select(p => p.EmployeeCode).ToList();

                bool attandanceClosed = false;

                // The sheet counts as closed only when both lists have the same length and every
                // shown employee is in the closed list. Example: shown [5, 7] and closed [7, 5]
                // give true; shown [5, 7] and closed [7] give false.
                if (employeeCodeList.Count == empClosedattandanceList.Count && !employeeCodeList.Except(empClosedattandanceList).Any())
                    attandanceClosed = true;

                // The partial view receives the single sheet plus the day count, the section shift
                // types, the closed flag and the filtered vacation types.
                return PartialView("_SpreadSheet", new SpreadsheetSheetsModel()
                {
                    SpreadsheetSheets = new List<SpreadsheetSheet> { workbook },
                    MonthDaysCount = monthDaysCount,
                    ShiftTypes = shiftTypesBySection,
                    AttandanceClosed = attandanceClosed,
                    VacationTypes = vacationTypesList
                });
            }
            else
            {
                return Json("", JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Fill Workbook with Att List.
        /// </summary>
        /// <param name="result">Result List.</param>
        /// <param name="workbook">Workbook.</param>
        /// <param name="monthDaysCount">monthDaysCount.</param>
        /// <param name="fontSize">font Size.</param>
        /// <param name="isArabic">is arabic.</param>
        /// <param name="empClosedAttandanceList">Closed Att EmpList.</param>
        private void FillWorkbook(List<TimeSheetModel> result, List<VacationTypeModel> vacationTypes, List<ShiftTypeModel> shiftTypes, SpreadsheetSheet workbook, int monthDaysCount, double fontSize, bool isArabic, List<int> empClosedAttandanceList, int startDayOfMonth)
        {
            // Holds the letter of the last day column for the row's present-count formula. It is
            // set on every row, in either branch, before use.
            string calcEmpli = "";

            // Both display switches come from configuration through Convert.ToBoolean, so their
            // values must read as True or False; anything else throws a FormatException and ends
            // the request.
            ConfigParameterModel configParameter = CommonHelper.GetConfigParameter("DisplayHolidaysAutomaticInAttendance");
            bool dsplayHolidays = Convert.ToBoolean(configParameter.ConfigValue);

            ConfigParameterModel configParameter2 = CommonHelper.GetConfigParameter("DisplayDayOffAutomaticInAttendance");
            bool displayDayOff = Convert.ToBoolean(configParameter2.ConfigValue);

            EmployeeRepository repositoryEmp = new EmployeeRepository(ConnectionString, CurrentLanguage);

            // Holidays and day-off schedules are loaded once here and passed to every FillRowCell
            // call instead of being queried per cell.
            List<DateTime> holidays = repositoryEmp.GetHolidays();

            List<TimeScheduleTypesModel> dayOffList = repositoryEmp.GetAllDayOff();

            AttandanceRepository attandanceRepository = new AttandanceRepository(ConnectionString, CurrentLanguage);

            // Holds this user's limits on how far before and after today a day may be edited. When
            // the repository returns null, FillRowCell skips the edit-window check entirely.
            UserModifyAttendanceModel userModifyAttendance = new UserModifyAttendanceModel();
            userModifyAttendance = attandanceRepository.GetUserModifyAttendance(CurrentUser.UserCode);

            // Loop index i drives both the formula row number and the header lookup, so rows must
            // be added strictly in result order.
            for (int i = 0; i < result.Count; i++)
            {
                TimeSheetModel value = result[i];
                bool isEnable = true;
                // Every row starts editable and is locked only when closed attendance exists and
                // includes this employee. FillRowCell can still lock single cells later.
                if (empClosedAttandanceList.Count > 0)
                {
                    isEnable = !empClosedAttandanceList.Contains(value.EmployeeCode);
                }

                // Employee rows and summary rows are 25 high; the header row is 30.
                SpreadsheetSheetRow row = new SpreadsheetSheetRow
                {
                    Cells = new List<SpreadsheetSheetRowCell>(),
                    Height = 25
                };

                // The Arabic row runs right to left: the total formula, then the days from the
                // last slot down to C01, then three spacer cells, position, name and code. This
                // matches the Arabic header cell for cell.
                if (isArabic)
                {
                    // Letter of the last day column in the Arabic layout, where the days start at
                    // column B (index 1). Example: 28 days end at index 28, which is AC; 31 days
                    // end at index 31, which is AF.
                    if (monthDaysCount == 28)
                        calcEmpli = "AC";
                    else if (monthDaysCount == 29)
                        calcEmpli = "AD";
                    else if (monthDaysCount == 30)
                        calcEmpli = "AE";
                    else
                        calcEmpli = "AF";

                    
                        // Sheet rows are 1-based and row 1 is the header, so employee i sits on
                        // row i + 2 and the first employee is on row 2.
                        int rowString = i + 2;
                    // Counts the row's day cells holding P or left blank, then adds one COUNTIF
                    // per shift code, so a shift code also counts as a present day. Example for
                    // row 2 of a 30-day period with a single shift code 1:
                    // COUNTIF(B2:AE2,"P")+COUNTIF(B2:AE2,"")+COUNTIF(B2:AE2,"1").
                    string numberOfDaysPresent = string.Format("COUNTIF(B{0}:{1}{2},\"P\")+COUNTIF(B{3}:{4}{5},\"\")", rowString, calcEmpli, rowString, rowString, calcEmpli, rowString);
                    foreach (var shiftCodeItem in shiftTypes)
                    {
                        numberOfDaysPresent = numberOfDaysPresent + string.Format("+COUNTIF(B{0}:{1}{2},\"{3}\")", rowString, calcEmpli, rowString, shiftCodeItem.ShiftCode);
                    }

                    // The formula cell is added first so it occupies column A, which the Arabic
                    // header labels with the total-present caption.
                    row.Cells.Add(FillRowFormulaCell(numberOfDaysPresent, fontSize, "#fff", "#515967"));

                    // Slots 31, 30 and 29 are added only when the period has that many days, which
                    // keeps the number of day columns equal to the header's.
                    if (monthDaysCount > 30)
                    {
                        // row.Cells.Count at call time is the index this cell will take, so
                        // Rows[0].Cells at that index is the header above it, and that header's
                        // Comment holds the day's date string.
                        row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C31, fontSize, isEnable, value, 31, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));
                    }

                    if (monthDaysCount > 29)
                    {
                        row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C30, fontSize, isEnable, value, 30, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));
                    }

                    if (monthDaysCount > 28)
                    {
                        row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C29, fontSize, isEnable, value, 29, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));
                    }

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C28, fontSize, isEnable, value, 28, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C27, fontSize, isEnable, value, 27, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C26, fontSize, isEnable, value, 26, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C25, fontSize, isEnable, value, 25, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C24, fontSize, isEnable, value, 24, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C23, fontSize, isEnable, value, 23, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C22, fontSize, isEnable, value, 22, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C21, fontSize, isEnable, value, 21, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C20, fontSize, isEnable, value, 20, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C19, fontSize, isEnable, value, 19, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C18, fontSize, isEnable, value, 18, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C17, fontSize, isEnable, value, 17, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C16, fontSize, isEnable, value, 16, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C15, fontSize, isEnable, value, 15, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C14, fontSize, isEnable, value, 14, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C13, fontSize, isEnable, value, 13, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C12, fontSize, isEnable, value, 12, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C11, fontSize, isEnable, value, 11, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C10, fontSize, isEnable, value, 10, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C09, fontSize, isEnable, value, 9, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C08, fontSize, isEnable, value, 8, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C07, fontSize, isEnable, value, 7, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C06, fontSize, isEnable, value, 6, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C05, fontSize, isEnable, value, 5, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C04, fontSize, isEnable, value, 4, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C03, fontSize, isEnable, value, 3, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C02, fontSize, isEnable, value, 2, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    // C01 lands last among the days, just before the spacer cells, mirroring the
                    // English layout.
                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C01, fontSize, isEnable, value, 1, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    // These three empty cells sit under the narrow, width-2 spacer columns set in
                    // SetColumns.
                    row.Cells.Add(FillRowStaticCell(string.Empty, isArabic, "#fff", "#515967"));

                    row.Cells.Add(FillRowStaticCell(string.Empty, isArabic, "#fff", "#515967"));

                    row.Cells.Add(FillRowStaticCell(string.Empty, isArabic, "#fff", "#515967"));

                    row.Cells.Add(FillRowStaticCell(value.PositionName, isArabic, "#fff", "#515967"));

                    row.Cells.Add(FillRowStaticCell(value.EmployeeName, isArabic, "#fff", "#515967"));

                    row.Cells.Add(FillRowStaticCell(value.EmployeeCode, isArabic, "#fff", "#515967"));

                    workbook.Rows.Add(row);
                }
                else
                {
                    // The English row starts with code, name and position, then three spacers, so
                    // C01 sits at index 6 (column G). This matches the header and the indexes Save
                    // reads back.
                    row.Cells.Add(FillRowStaticCell(value.EmployeeCode, isArabic, "#fff", "#515967"));

                    row.Cells.Add(FillRowStaticCell(value.EmployeeName, isArabic, "#fff", "#515967"));

                    row.Cells.Add(FillRowStaticCell(value.PositionName, isArabic, "#fff", "#515967"));

                    row.Cells.Add(FillRowStaticCell(string.Empty, isArabic, "#fff", "#515967"));

                    row.Cells.Add(FillRowStaticCell(string.Empty, isArabic, "#fff", "#515967"));

                    row.Cells.Add(FillRowStaticCell(string.Empty, isArabic, "#fff", "#515967"));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C01, fontSize, isEnable, value, 1, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C02, fontSize, isEnable, value, 2, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C03, fontSize, isEnable, value, 3, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C04, fontSize, isEnable, value, 4, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C05, fontSize, isEnable, value, 5, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C06, fontSize, isEnable, value, 6, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C07, fontSize, isEnable, value, 7, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C08, fontSize, isEnable, value, 8, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C09, fontSize, isEnable, value, 9, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C10, fontSize, isEnable, value, 10, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C11, fontSize, isEnable, value, 11, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C12, fontSize, isEnable, value, 12, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C13, fontSize, isEnable, value, 13, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C14, fontSize, isEnable, value, 14, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C15, fontSize, isEnable, value, 15, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C16, fontSize, isEnable, value, 16, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C17, fontSize, isEnable, value, 17, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C18, fontSize, isEnable, value, 18, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C19, fontSize, isEnable, value, 19, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C20, fontSize, isEnable, value, 20, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C21, fontSize, isEnable, value, 21, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C22, fontSize, isEnable, value, 22, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C23, fontSize, isEnable, value, 23, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C24, fontSize, isEnable, value, 24, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C25, fontSize, isEnable, value, 25, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C26, fontSize, isEnable, value, 26, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C27, fontSize, isEnable, value, 27, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C28, fontSize, isEnable, value, 28, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));

                    // The trailing slots appear only for periods long enough to have them, in
                    // ascending order here.
                    if (monthDaysCount > 28)
                    {
                        row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C29, fontSize, isEnable, value, 29, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));
                    }

                    if (monthDaysCount > 29)
                    {
                        row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C30, fontSize, isEnable, value, 30, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));
                    }

                    if (monthDaysCount > 30)
                    {
                        row.Cells.Add(FillRowCell(vacationTypes, shiftTypes, value.C31, fontSize, isEnable, value, 31, workbook.Rows[0].Cells[row.Cells.Count].Comment, dsplayHolidays, displayDayOff, holidays, dayOffList, userModifyAttendance));
                    }

                    // Letter of the last day column when the days start at G (index 6). Example:
                    // 28 days end at index 33, which is AH; 31 days end at index 36, which is AK.
                    if (monthDaysCount == 28)
                        calcEmpli = "AH";
                    else if (monthDaysCount == 29)
                        calcEmpli = "AI";
                    else if (monthDaysCount == 30)
                        calcEmpli = "AJ";
                    else
                        calcEmpli = "AK";

                    
                        int rowString = i + 2;
                    // Same count as the Arabic branch, but over G to the last day column. The
                    // formula cell is added after the days, so it lands in the column after them,
                    // under the header's total-present caption.
                    string numberOfDaysPresent = string.Format("COUNTIF(G{0}:{1}{2},\"P\")+COUNTIF(G{3}:{4}{5},\"\")", rowString, calcEmpli, rowString, rowString, calcEmpli, rowString);
                    foreach (var shiftCodeItem in shiftTypes)
                    {
                        numberOfDaysPresent = numberOfDaysPresent + string.Format("+COUNTIF(G{0}:{1}{2},\"{3}\")", rowString, calcEmpli, rowString, shiftCodeItem.ShiftCode);
                    }

                    row.Cells.Add(FillRowFormulaCell(numberOfDaysPresent, fontSize, "#fff", "#515967"));

                    workbook.Rows.Add(row);
                }
            }

            int startRowCount = result.Count + 2;
            // The summary rows go on sheet rows N + 2, N + 3 and N + 4 for N employees, in this
            // call order. Save drops exactly these three trailing rows, so adding or removing a
            // summary row means changing both places.
            SetRowEmployeeSummary(result, workbook, monthDaysCount, fontSize, "#fff", "#515967", isArabic);

            int startRowCount2 = result.Count + 3;
            SetRowPresentSummary(result, workbook, monthDaysCount, fontSize, "#fff", "#515967", isArabic, shiftTypes);

            int startRowCount3 = result.Count + 4;
            SetRowPercentageSummary(result, workbook, monthDaysCount, fontSize, "#fff", "#515967", isArabic, shiftTypes);

            // Freezing the first row keeps the dated header visible while scrolling through
            // employees.
            workbook.FrozenRows = 1;
        }

        /// <summary>
        /// Set Row Percentage Summary In workbook.
        /// </summary>
        /// <param name="result">Result List.</param>
        /// <param name="workbook">Work Book.</param>
        /// <param name="monthDaysCount">Month Days Count.</param>
        /// <param name="fontSize">Font Size.</param>
        /// <param name="backgroundColor">background Color.</param>
        /// <param name="color">Color.</param>
        /// <param name="isArabic">Is arabic.</param>
        private static void SetRowPercentageSummary(List<TimeSheetModel> result, SpreadsheetSheet workbook, int monthDaysCount, double fontSize, string backgroundColor, string color, bool isArabic, List<ShiftTypeModel> shiftTypes)
        {
            // Maps a zero-based column index to its spreadsheet letter. Index 1 is B, the first
            // Arabic day column, and index 6 is G, the first English one.
            string[] alphabet = { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z", "AA", "AB", "AC", "AD", "AE", "AF", "AG", "AH", "AI", "AJ", "AK", "AH", "AI", "AJ", "AK" };

            double countOfPresntSum = result.Count;

            SpreadsheetSheetRow row = new SpreadsheetSheetRow
            {
                Cells = new List<SpreadsheetSheetRowCell>(),
                Height = 25
            };

            // The caller builds the sheet only when result has rows, so this divisor is never
            // zero.
            double countofEmployee = result.Count;

            // The caption cell goes under the name column in either layout; its empty partner cell
            // goes under the code column.
            SpreadsheetSheetRowCell isArAtt = FillHeaderCell(global::Models.Base.Resources.CommonRes.PercentagePresent, fontSize, "#0011FF");
            SpreadsheetSheetRowCell isEnAtt = FillHeaderCell(string.Empty, fontSize, "#0011FF");
            // A zero-size white cell fills each spacer column and the position column, and the
            // same instance is added four times.
            SpreadsheetSheetRowCell cellNullWhite = FillHeaderCell(string.Empty, 0, "#FFFFFF");

            if (isArabic)
            {
                // The leading blank cell sits in column A, under the total-present header, so the
                // day formulas start at B.
                row.Cells.Add(FillHeaderCell(string.Empty, fontSize, ""));

                for (int i = 0; i < monthDaysCount; i++)
                {
                    int columnIndex = i + 1;

                    // Gives the percentage of employees counted present per day: P cells plus
                    // shift-code cells over rows 2 to N + 1, times 100, divided by N and floored.
                    // Example: 4 employees with 3 P cells in column B give FLOOR.MATH(100*(3)/4) =
                    // 75. Unlike the present-count row, blank cells are not counted here.
                    string formula = string.Format("FLOOR.MATH({0}*(COUNTIF({1}{2}:{3}{4},\"P\")", 100, alphabet[columnIndex], 2, alphabet[columnIndex], result.Count + 1);
                    foreach (var shiftCodeItem in shiftTypes)
                    {
                        formula = formula + string.Format("+COUNTIF({0}{1}:{2}{3},\"{4}\")", alphabet[columnIndex], 2, alphabet[columnIndex], result.Count + 1, shiftCodeItem.ShiftCode);
                    }
                    
                    // Closes the inner parenthesis and divides by the employee count. The count is
                    // a whole number, so its text has no decimal part.
                    formula = formula + string.Format(")/{0})", countofEmployee);
                    row.Cells.Add(FillRowFormulaCell(formula, fontSize, backgroundColor, color));
                }

                row.Cells.Add(cellNullWhite);

                row.Cells.Add(cellNullWhite);

                row.Cells.Add(cellNullWhite);

                row.Cells.Add(cellNullWhite);

                row.Cells.Add(isArAtt);

                row.Cells.Add(isEnAtt);
            }
            else
            {
                // The English order mirrors the Arabic one: an empty cell under the code column,
                // the caption under name, then four white spacers before the day formulas that
                // start at G.
                row.Cells.Add(isEnAtt);

                row.Cells.Add(isArAtt);

                row.Cells.Add(cellNullWhite);

                row.Cells.Add(cellNullWhite);

                row.Cells.Add(cellNullWhite);

                row.Cells.Add(cellNullWhite);

                for (int i = 0; i < monthDaysCount; i++)
                {
                    // The first English day column is index 6 (G); with 31 days the last is index
                    // 36 (AK).
                    int columnIndex = i + 6;

                    string formula = string.Format("FLOOR.MATH({0}*(COUNTIF({1}{2}:{3}{4},\"P\")", 100, alphabet[columnIndex], 2, alphabet[columnIndex], result.Count + 1);
                    foreach (var shiftCodeItem in shiftTypes)
                    {
                        formula = formula + string.Format("+ COUNTIF({0}{1}:{2}{3},\"{4}\")", alphabet[columnIndex], 2, alphabet[columnIndex], result.Count + 1, shiftCodeItem.ShiftCode);
                    }
                    
                    formula = formula + string.Format(")/{0})", countofEmployee);
                    row.Cells.Add(FillRowFormulaCell(formula, fontSize, backgroundColor, color));

                }
            }

            // Added after the present row, so this is the last sheet row, N + 4.
            workbook.Rows.Add(row);
        }

        /// <summary>
        /// Set Row Present Summary In workbook.
        /// </summary>
        /// <param name="result">Result List.</param>
        /// <param name="workbook">Work Book.</param>
        /// <param name="monthDaysCount">Month Days Count.</param>
        /// <param name="fontSize">Font Size.</param>
        /// <param name="backgroundColor">background Color.</param>
        /// <param name="color">Color.</param>
        /// <param name="isArabic">Is arabic.</param>
        private static void SetRowPresentSummary(List<TimeSheetModel> result, SpreadsheetSheet workbook, int monthDaysCount, double fontSize, string backgroundColor, string color, bool isArabic, List<ShiftTypeModel> shiftTypes)
        {
            // Column letters from index 0 (A) to 36 (AK), enough for the last day column of either
            // layout.
            string[] alphabet = { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z", "AA", "AB", "AC", "AD", "AE", "AF", "AG", "AH", "AI", "AJ", "AK" };

            SpreadsheetSheetRow row = new SpreadsheetSheetRow
            {
                Cells = new List<SpreadsheetSheetRowCell>(),
                Height = 25
            };

            // N + 2 is the sheet row of the employee-count summary, the first row after the
            // employees.
            double startRow = result.Count + 2;

            SpreadsheetSheetRowCell isArAtt = FillHeaderCell(global::Models.Base.Resources.CommonRes.MsgTotalPresent, fontSize, "#0011FF");
            SpreadsheetSheetRowCell isEnAtt = FillHeaderCell(string.Empty, fontSize, "#0011FF");
            SpreadsheetSheetRowCell cellNullWhite = FillHeaderCell(string.Empty, 0, "#FFFFFF");

            if (isArabic)
            {
                row.Cells.Add(FillHeaderCell(string.Empty, fontSize, ""));

                for (int i = 0; i < monthDaysCount; i++)
                {
                    int columnIndex = i + 1;

                    // For each day column: cells marked P plus cells holding any shift code, over
                    // employee rows 2 to N + 1.
                    string formula = string.Format("COUNTIF({0}{1}:{2}{3},\"P\")", alphabet[columnIndex], 2, alphabet[columnIndex], result.Count + 1);
                    foreach (var shiftCodeItem in shiftTypes)
                    {
                        formula = formula + string.Format("+COUNTIF({0}{1}:{2}{3},\"{4}\")", alphabet[columnIndex], 2, alphabet[columnIndex], result.Count + 1, shiftCodeItem.ShiftCode);
                    }
                    
                    // The blank count's range runs to row N + 2, the employee-count row. That
                    // row's day cells hold a number, so it adds no blanks and the total matches
                    // the per-employee formulas. Example: 3 employees with P, a shift code and a
                    // blank in column B give 1 + 1 + 1 = 3.
                    formula = formula + string.Format("+COUNTIF({0}{1}:{2}{3},\"\")", alphabet[columnIndex], 2, alphabet[columnIndex], startRow);

                    row.Cells.Add(FillRowFormulaCell(formula, fontSize, backgroundColor, color));
                }

                row.Cells.Add(cellNullWhite);

                row.Cells.Add(cellNullWhite);

                row.Cells.Add(cellNullWhite);

                row.Cells.Add(cellNullWhite);

                row.Cells.Add(isArAtt);

                row.Cells.Add(isEnAtt);
            }
            else
            {
                row.Cells.Add(isEnAtt);

                row.Cells.Add(isArAtt);

                row.Cells.Add(cellNullWhite);

                row.Cells.Add(cellNullWhite);

                row.Cells.Add(cellNullWhite);

                row.Cells.Add(cellNullWhite);

                for (int i = 0; i < monthDaysCount; i++)
                {
                    int columnIndex = i + 6;

                    string formula = string.Format("COUNTIF({0}{1}:{2}{3},\"P\")", alphabet[columnIndex], 2, alphabet[columnIndex], result.Count + 1);
                    foreach (var shiftCodeItem in shiftTypes)
                    {
                        formula = formula + string.Format("+COUNTIF({0}{1}:{2}{3},\"{4}\")", alphabet[columnIndex], 2, alphabet[columnIndex], result.Count + 1, shiftCodeItem.ShiftCode);
                    }

                    formula = formula + string.Format("+COUNTIF({0}{1}:{2}{3},\"\")", alphabet[columnIndex], 2, alphabet[columnIndex], startRow);

                    row.Cells.Add(FillRowFormulaCell(formula, fontSize, backgroundColor, color));
                }
            }

            workbook.Rows.Add(row);
        }

        /// <summary>
        /// Fill Row Formula Cell.
        /// </summary>
        /// <param name="formula">Value.</param>
        /// <param name="fontSize">Font Size.</param>
        /// <param name="backgroundColor">Background Color.</param>
        /// <param name="color">Color.</param>
        /// <returns>return formula cell.</returns>
        private static SpreadsheetSheetRowCell FillRowFormulaCell(string formula, double fontSize, string backgroundColor, string color)
        {
            // Formula cells are read-only and bold, and Save never reads their columns.
            return new SpreadsheetSheetRowCell
            {
                Formula = formula,
                TextAlign = SpreadsheetTextAlign.Center,
                VerticalAlign = SpreadsheetVerticalAlign.Center,
                FontSize = fontSize,
                Bold = true,
                Enable = false,
                Background = backgroundColor,
                Color = color,
            };
        }

        /// <summary>
        /// Set Row Employee Summary In workbook.
        /// </summary>
        /// <param name="result">Result List.</param>
        /// <param name="workbook">Work Book.</param>
        /// <param name="monthDaysCount">Month Days Count.</param>
        /// <param name="fontSize">Font Size.</param>
        /// <param name="backgroundColor">background Color.</param>
        /// <param name="color">Color.</param>
        /// <param name="isArabic">Is arabic.</param>
        private static void SetRowEmployeeSummary(List<TimeSheetModel> result, SpreadsheetSheet workbook, int monthDaysCount, double fontSize, string backgroundColor, string color, bool isArabic)
        {
            SpreadsheetSheetRow row = new SpreadsheetSheetRow
            {
                Cells = new List<SpreadsheetSheetRowCell>(),
                Height = 25
            };

            // Every day column shows the same number, the count of employee rows, which is also
            // the divisor the percentage formulas use.
            double countOfEmployee = result.Count;

            SpreadsheetSheetRowCell isArEmployeeCount = FillHeaderCell(global::Models.Base.Resources.CommonRes.EmployeeCount, fontSize, "#0011FF");
            SpreadsheetSheetRowCell isEnEmployeeCount = FillHeaderCell(string.Empty, fontSize, "#0011FF");
            SpreadsheetSheetRowCell cellNullWhite = FillHeaderCell(string.Empty, 0, "#FFFFFF");

            if (isArabic)
            {
                row.Cells.Add(FillHeaderCell(string.Empty, fontSize, ""));

                // This loop runs backwards, but every cell is identical, so only the count
                // matters: one cell per day.
                for (int i = monthDaysCount - 1; i >= 0; i--)
                {
                    row.Cells.Add(FillRowFormulaCell(countOfEmployee, fontSize, backgroundColor, color));
                }

                row.Cells.Add(cellNullWhite);

                row.Cells.Add(cellNullWhite);

                row.Cells.Add(cellNullWhite);

                row.Cells.Add(cellNullWhite);

                row.Cells.Add(isArEmployeeCount);

                row.Cells.Add(isEnEmployeeCount);
            }
            else
            {
                // Same placement as the other summaries: an empty cell under code, the caption
                // under name, four spacers, then one cell per day from column G.
                row.Cells.Add(isEnEmployeeCount);

                row.Cells.Add(isArEmployeeCount);

                row.Cells.Add(cellNullWhite);

                row.Cells.Add(cellNullWhite);

                row.Cells.Add(cellNullWhite);

                row.Cells.Add(cellNullWhite);

                for (int i = 0; i < monthDaysCount; i++)
                {
                    row.Cells.Add(FillRowFormulaCell(countOfEmployee, fontSize, backgroundColor, color));
                }
            }

            workbook.Rows.Add(row);
        }

        /// <summary>
        /// Fill Row Formula Cell.
        /// </summary>
        /// <param name="formula">Value.</param>
        /// <param name="fontSize">Font Size.</param>
        /// <param name="backgroundColor">Background Color.</param>
        /// <param name="color">Color.</param>
        /// <returns>return formula cell.</returns>
        private static SpreadsheetSheetRowCell FillRowFormulaCell(double formula, double fontSize, string backgroundColor, string color)
        {
            // The count is rounded to one decimal and stored as formula text, so a whole count
            // such as 12 becomes the formula 12. ToString uses the current culture.
            return new SpreadsheetSheetRowCell
            {
                Formula = Math.Round(formula, 1).ToString(),
                TextAlign = SpreadsheetTextAlign.Center,
                VerticalAlign = SpreadsheetVerticalAlign.Center,
                FontSize = fontSize,
                Bold = true,
                Enable = false,
                Background = backgroundColor,
                Color = color,
            };
        }

        /// <summary>
        /// Fill Row Static Cell.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="isArabic">Is Arabic.</param>
        /// <param name="backgroundColor">Background Color.</param>
        /// <param name="color">Color.</param>
        /// <returns>Return Cell.</returns>
        private static SpreadsheetSheetRowCell FillRowStaticCell(object value, bool isArabic, string backgroundColor, string color)
        {
            // Name, position and code cells use a fixed size of 14 and align right in Arabic, left
            // otherwise. They are read-only, though Save still reads the employee code from them.
            return new SpreadsheetSheetRowCell
            {
                Value = value,
                Enable = false,
                Bold = true,
                FontSize = 14,
                Background = backgroundColor,
                Color = color,
                TextAlign = isArabic ? SpreadsheetTextAlign.Right : SpreadsheetTextAlign.Left,
            };
        }

        /// <summary>
        /// Fill Row Cell.
        /// </summary>
        /// <param name="dayValue">Day Value.</param>
        /// <param name="fontSize">Font Size.</param>
        /// <param name="enable">Enable.</param>
        /// <param name="item">Att Time Sheet.</param>
        /// <param name="order">Order.</param>
        /// <param name="currentDateTime">Current DateTime.</param>
        /// <param name="dsplayHolidays">Display Holidays.</param>
        /// <param name="displayDayOff">Display Day off.</param>
        /// <param name="holidays">Holiday List.</param>
        /// <param name="dayOffList">day off List.</param>
        /// <param name="userModifyAttendanceModel">User Modify Attendance Model.</param>
        /// <returns>Return Cell.</returns>
        private SpreadsheetSheetRowCell FillRowCell(List<VacationTypeModel> vacationTypes, List<ShiftTypeModel> shiftTypes, string dayValue, double fontSize, bool enable, TimeSheetModel item, int order, string currentDateTime,
            bool dsplayHolidays, bool displayDayOff, List<DateTime> holidays, List<TimeScheduleTypesModel> dayOffList, UserModifyAttendanceModel userModifyAttendance)
        {
            // When TimeEmployeeCode is null, the slot gets a filled-in value. A holiday replaces
            // whatever value came in; a weekend day off and then the default shift each apply only
            // if the slot is still empty.
            if (!item.TimeEmployeeCode.HasValue)
            {
                // currentDateTime is the header cell's Comment. An empty one skips the holiday and
                // day-off lookups but still falls through to the default shift.
                if (currentDateTime != "")
                {
                    if (dsplayHolidays)
                    {
                        // The Comment was written with DateTime.ToString and is parsed back here
                        // with Convert.ToDateTime; both use the culture of the same request.
                        DateTime cellDate = Convert.ToDateTime(currentDateTime);
                        // Only the date part of each holiday is compared with the header date,
                        // which is at midnight, so a holiday stored with a time of day still
                        // matches.
                        bool isHoliday = holidays.Any(p => p.Date == cellDate);
                        if (isHoliday)
                        {
                            // The abbreviation comes from the vacation type whose code is
                            // VacationType.Holiday. The list must contain that type, or reading
                            // Abbreviation throws.
                            VacationTypeModel holidayVacationType = vacationTypes.Where(p => p.VacationCode == (int)global::Models.WorkFlow.VacationType.Holiday).FirstOrDefault();
                            dayValue = holidayVacationType.Abbreviation;
                        }
                    }

                    if (currentDateTime != "")
                    {
                        // Weekend marking needs the switch on, no value yet and a positive
                        // schedule type. Because the slot must still be empty, a holiday set above
                        // wins.
                        if (displayDayOff && string.IsNullOrEmpty(dayValue) && item.TimeScheduleTypeCode > 0)
                        {
                            DateTime cellDate = Convert.ToDateTime(currentDateTime);

                            // The first day-off entry for the employee's schedule type supplies up
                            // to two day numbers.
                            var daysOfTimeSchedule = dayOffList.Where(p => p.TimeScheduleTypeCode == item.TimeScheduleTypeCode).FirstOrDefault();

                            DayOfWeek day = cellDate.DayOfWeek;

                            // DayOfWeek.ToString gives the English day name, which GetDayNo turns
                            // into 1 for Saturday through 7 for Friday; the stored DayoffNumber
                            // values are compared on that scale. Example: a Friday cell gives 7,
                            // which matches a schedule with DayoffNumber1 of 7.
                            int dayNUmber = GetDayNo(day.ToString());

                            if (daysOfTimeSchedule.DayoffNumber1 == dayNUmber || daysOfTimeSchedule.DayoffNumber2 == dayNUmber)
                            {
                                VacationTypeModel dayoffVacationType = vacationTypes.Where(p => p.VacationCode == (int)global::Models.WorkFlow.VacationType.WeekEnd).FirstOrDefault();
                                dayValue = dayoffVacationType.Abbreviation;
                            }
                        }
                    }
                }

                if (string.IsNullOrEmpty(dayValue))
                {
                    // A slot that is still empty takes the employee's default shift code, or the
                    // text 1 when the employee has none.
                    dayValue = item.DefaultShiftCode == null ? "1" : item.DefaultShiftCode;
                }
            }

            string backgroundColor = string.Empty;
            string color = string.Empty;

            // Empty values get no color at all; otherwise the kind of color depends on whether the
            // value parses as an integer.
            if (!string.IsNullOrEmpty(dayValue))
            {
                int shiftCode;
                // Non-numeric values are vacation abbreviations and set the background from their
                // vacation type. Numeric values are shift codes and set the text color from their
                // shift type. A value that matches no type leaves that color null.
                bool parseResult = int.TryParse(dayValue, out shiftCode);
                if (!parseResult)
                {
                    // vacation type
                    backgroundColor = vacationTypes.FirstOrDefault(p => p.Abbreviation == dayValue)?.ConvertColorToHex();
                    var attExceededAbbreviation = vacationTypes.FirstOrDefault(p => p.Abbreviation == dayValue);
                    // An abbreviation of a type flagged ForShowOnlyInAttendanceSystem locks the
                    // cell, so the user cannot change it from this sheet.
                    if (attExceededAbbreviation?.ForShowOnlyInAttendanceSystem == true)
                    {
                        // disable input change for attendance-system-only types
                        enable = false;
                    }
                } 
                else
                {
                    // shift type
                    color = shiftTypes.FirstOrDefault(p => p.ShiftCode == shiftCode)?.ConvertColorToHex();
                }
            }

            // Disable when passed resignation date
            if (enable && item.EndDate > item.ResignationDate && item.ResignationDate > item.BeginDate)
            {
                // Slot numbers start at 1 on BeginDate, so the resignation day is slot
                // (ResignationDate - BeginDate) days + 1, and that slot and all later ones are
                // locked and shown as -. Example: resigning 4 days after BeginDate gives 5, so
                // slots 5 onward lock. This applies only when the resignation falls strictly
                // inside the period, and the text color is kept.
                double oreder = (item.ResignationDate.GetValueOrDefault() - item.BeginDate).TotalDays + 1;
                if (order >= oreder)
                {
                    enable = false;
                    dayValue = "-";
                    backgroundColor = string.Empty;
                }
            }

            // Disable when not hiring date
            if (enable && item.EndDate > item.HiringDate && item.HiringDate > item.BeginDate)
            {
                // Days before hiring are locked the same way. The hiring day is slot (HiringDate -
                // BeginDate) days + 1, so every slot up to that difference is locked. Example:
                // hired 3 days after BeginDate gives 3, so slots 1 to 3 show - and slot 4, the
                // hiring day, stays open.
                double oreder = (item.HiringDate.GetValueOrDefault() - item.BeginDate).TotalDays;
                if (oreder >= order)
                {
                    enable = false;
                    dayValue = "-";
                    backgroundColor = string.Empty;
                }
            }

            // The cell's own date, again parsed from the header Comment. Every day column's header
            // carries one.
            DateTime valueCurrentDateTime = Convert.ToDateTime(currentDateTime);

            int currentYear = DateTime.Now.Year;

            int currentMonth = DateTime.Now.Month;

            // The current period is rebuilt from today's month and year, with the period start day
            // taken from the day of the row's BeginDate.
            int currentDay = item.BeginDate.Day;

            // A period that starts on day 1 lies in this month; otherwise it starts in the
            // previous month, and month 1 wraps to month 12 of the previous year.
            int monthMainVal = currentDay == 1 ? currentMonth : currentMonth == 1 ? 12 : currentMonth - 1;

            int yearMainVal = (currentDay != 1 && currentMonth == 1) ? currentYear - 1 : currentYear;

            DateTime periodStart = new DateTime(yearMainVal, monthMainVal, currentDay);

            // Example: start day 21 with today in month 5 gives a period from day 21 of month 4 to
            // day 20 of month 5. Start day 1 gives day 1 of this month through day 1 of next
            // month. The check below treats both ends as inclusive.
            DateTime periodEnd = currentDay == 1 ? new DateTime(currentYear, currentMonth, currentDay).AddMonths(1) : new DateTime(currentYear, currentMonth, currentDay - 1);

            // Disable when outside the allowed modification period
            if (valueCurrentDateTime >= periodStart && periodEnd >= valueCurrentDateTime && enable && userModifyAttendance != null)
            {
                 // The window applies only to cells in the current period that are still editable,
                 // and only when the user has limits; other cells keep what the earlier rules
                 // decided. A positive before-limit locks a day once today is more than that many
                 // days past it. Example: a limit of 3 keeps a day-10 cell open through day 13 and
                 // locks it from day 14.
                 if (userModifyAttendance.PeriodAllowedModifiedBeforeTodayDate > 0)
                 {
                     if (DateTime.Now.Date > valueCurrentDateTime.AddDays(userModifyAttendance.PeriodAllowedModifiedBeforeTodayDate))
                     {
                         enable = false;
                         dayValue = "-";
                         backgroundColor = string.Empty;
                     }
                 }

                // A positive after-limit locks days more than that many days ahead of today.
                // Example: a limit of 2 with today on day 10 leaves days up to 12 open and locks
                // day 13 onward. A limit of zero turns either check off.
                if (userModifyAttendance.PeriodAllowedModifiedAfterTodayDate > 0)
                {
                    if (valueCurrentDateTime > DateTime.Now.Date.AddDays(userModifyAttendance.PeriodAllowedModifiedAfterTodayDate))
                    {
                        enable = false;
                        dayValue = "-";
                        backgroundColor = string.Empty;
                    }
                }
            }

            // Day cells are the only cells whose Enable can be true; the value, colors and lock
            // state decided above go straight into the cell.
            return new SpreadsheetSheetRowCell
            {
                Value = dayValue,
                Background = backgroundColor,
                Color = color,
                TextAlign = SpreadsheetTextAlign.Center,
                VerticalAlign = SpreadsheetVerticalAlign.Center,
                FontSize = fontSize,
                Enable = enable,
            };
        }

        /// <summary>
        /// Create Workbook.
        /// </summary>
        /// <param name="monthDaysCount">Month Day.</param>
        /// <param name="fontSize">Font Size.</param>
        /// <param name="isArabic">IS Arabic.</param>
        /// <returns>Retun Workbook.</returns>
        private SpreadsheetSheet CreateWorkbook(int year, int month, int startDayOfMonth, int monthDaysCount, double fontSize, bool isArabic)
        {
            // Columns and the header row are built on an empty sheet; FillWorkbook appends the
            // employee and summary rows later.
            SpreadsheetSheet workbook = new SpreadsheetSheet { };

            SetColumns(workbook, monthDaysCount, isArabic);

            SetRows(workbook, year, month, startDayOfMonth, monthDaysCount, fontSize, isArabic);

            return workbook;
        }

        /// <summary>
        /// Set Columns.
        /// </summary>
        /// <param name="workbook">workbook.</param>
        /// <param name="monthDaysCount">Month Days Count.</param>
        /// <param name="isArabic">is Arabic.</param>
        private static void SetColumns(SpreadsheetSheet workbook, int monthDaysCount, bool isArabic)
        {
            // Arabic column order: total (60), one 25-wide column per day, three 2-wide spacers,
            // position and name (200 each), and code (60). The English branch is the exact mirror.
            if (isArabic)
            {
                workbook.Columns.Add(new SpreadsheetSheetColumn
                {
                    Width = 60
                });
                for (int i = 0; i < monthDaysCount; i++)
                    workbook.Columns.Add(new SpreadsheetSheetColumn
                    {
                        Width = 25
                    });
                workbook.Columns.Add(new SpreadsheetSheetColumn
                {
                    Width = 2
                });
                workbook.Columns.Add(new SpreadsheetSheetColumn
                {
                    Width = 2
                });
                workbook.Columns.Add(new SpreadsheetSheetColumn
                {
                    Width = 2
                });
                workbook.Columns.Add(new SpreadsheetSheetColumn
                {
                    Width = 200
                });
                workbook.Columns.Add(new SpreadsheetSheetColumn
                {
                    Width = 200
                });
                workbook.Columns.Add(new SpreadsheetSheetColumn
                {
                    Width = 60
                });
            }
            else
            {
                // The English layout defines no column after the days, so the trailing
                // total-present cell uses the sheet's default width.
                workbook.Columns.Add(new SpreadsheetSheetColumn
                {
                    Width = 60
                });
                workbook.Columns.Add(new SpreadsheetSheetColumn
                {
                    Width = 200
                });
                workbook.Columns.Add(new SpreadsheetSheetColumn
                {
                    Width = 200
                });
                workbook.Columns.Add(new SpreadsheetSheetColumn
                {
                    Width = 2
                });
                workbook.Columns.Add(new SpreadsheetSheetColumn
                {
                    Width = 2
                });
                workbook.Columns.Add(new SpreadsheetSheetColumn
                {
                    Width = 2
                });

                for (int i = 0; i < monthDaysCount; i++)
                    workbook.Columns.Add(new SpreadsheetSheetColumn
                    {
                        Width = 25
                    });
            }
        }

        /// <summary>
        /// Set Rows.
        /// </summary>
        /// <param name="workbook">workbook.</param>
        /// <param name="year">Year.</param>
        /// <param name="month">Month.</param>
        /// <param name="startDayOfMonth">start Day Of Month.</param>
        /// <param name="monthDaysCount">Month Days Count.</param>
        /// <param name="fontSize">Font Size.</param>
        /// <param name="isArabic">IS Arabic.</param>
        private void SetRows(SpreadsheetSheet workbook, int year, int month, int startDayOfMonth, int monthDaysCount, double fontSize, bool isArabic)
        {
            //Background Color for setting holidays in diffrent Color
            string backgroundColor = "#0011FF";

            // Holiday dates tint their header cells with the color of the Holiday vacation type
            // setting, fetched once by its id.
            EmployeeRepository repositoryEmp = new EmployeeRepository(ConnectionString, CurrentLanguage);

            global::BLL.Common.VacationTypeRepository repositoryVacaType = new global::BLL.Common.VacationTypeRepository(ConnectionString, CurrentLanguage);;

            global::Models.WorkFlow.VacationTypeSettingModel vacationType = repositoryVacaType.GetById((int)global::Models.WorkFlow.VacationType.Holiday);

            List<DateTime> holidays = repositoryEmp.GetHolidays();

            if (isArabic)
            {
                workbook.Rows.Add(new SpreadsheetSheetRow
                {
                    Height = 30,
                });

                // The Arabic header starts with the total-present caption in column A, matching
                // the formula cell that each Arabic row starts with.
                workbook.Rows[0].Cells.Add(FillHeaderCell(global::Models.Base.Resources.CommonRes.MsgTotalPresent, fontSize, backgroundColor));

                // Days run from the highest slot down: first the current-month days before the
                // start day, descending, then the previous month from its last day down to the
                // start day. Reversing the whole header gives the English order, so slot C01 is
                // always the start day. Example: start 21 with a 30-day previous month gives 20
                // down to 1, then 30 down to 21.
                for (int i = startDayOfMonth - 1; i >= 1; i--)
                {
                    // The base blue is reset for each day, so a holiday tint does not carry over
                    // into the next day.
                    backgroundColor = "#0011FF";

                    DateTime dateTime = new DateTime(year, month, i);

                    bool isHoliday = holidays.Any(p => p.Date == dateTime);

                    if (isHoliday)
                    {
                        backgroundColor = vacationType.ConvertColorToHex();
                    }

                    // Each header shows the day number and the weekday name on two lines.
                    // actualDate stores the date in the cell's Comment, which FillRowCell reads
                    // for every employee cell below it.
                    workbook.Rows[0].Cells.Add(FillHeaderCell(string.Format("{0}\n{1}", i, DateUtilities.GetDayOfWeekName(year, month, i, true)), fontSize, backgroundColor, actualDate: dateTime));
                }

                // Same month and year shift as in AttendanceSheet_Read: a period that does not
                // start on day 1 begins in the previous month, and month 1 wraps to month 12 of
                // year - 1.
                int monthMainVal = startDayOfMonth == 1 ? month : month == 1 ? 12 : month - 1;

                int yearMainVal = (startDayOfMonth != 1 && month == 1) ? year - 1 : year;

                for (int i = monthDaysCount; i >= startDayOfMonth; i--)
                {
                    backgroundColor = "#0011FF";

                    DateTime dateTime = new DateTime(yearMainVal, monthMainVal, i);

                    bool isHoliday = holidays.Any(p => p.Date == dateTime);

                    if (isHoliday)
                    {
                        backgroundColor = vacationType.ConvertColorToHex();
                    }

                    workbook.Rows[0].Cells.Add(FillHeaderCell(string.Format("{0}\n{1}", i, DateUtilities.GetDayOfWeekName(yearMainVal, monthMainVal, i, true)), fontSize, backgroundColor,actualDate: dateTime));
                }

                // Three spacer captions come next, then position, name and code, so the Arabic
                // header ends with the code column.
                workbook.Rows[0].Cells.Add(FillHeaderCell(string.Empty, fontSize, backgroundColor));
                workbook.Rows[0].Cells.Add(FillHeaderCell(string.Empty, fontSize, backgroundColor));
                workbook.Rows[0].Cells.Add(FillHeaderCell(string.Empty, fontSize, backgroundColor));
                workbook.Rows[0].Cells.Add(FillHeaderCell(global::Models.WorkFlow.Resources.WFCommonRes.MsgPositionName, fontSize, backgroundColor));
                workbook.Rows[0].Cells.Add(FillHeaderCell(global::Models.Base.Resources.CommonRes.MsgEmployeeName, fontSize, backgroundColor));
                workbook.Rows[0].Cells.Add(FillHeaderCell(global::Models.WorkFlow.Resources.WFCommonRes.EmployeeCodeLabel, fontSize, backgroundColor));
            }
            else
            {
                // The English header starts with code, name, position and three spacer cells at
                // indexes 0 to 5, so the first day lands at index 6.
                workbook.Rows.Add(new SpreadsheetSheetRow
                {
                    Height = 30,
                    Cells = new List<SpreadsheetSheetRowCell>
                    {
                        FillHeaderCell(global::Models.WorkFlow.Resources.WFCommonRes.EmployeeCodeLabel, fontSize, backgroundColor),
                        FillHeaderCell(global::Models.Base.Resources.CommonRes.MsgEmployeeName, fontSize, backgroundColor),
                        FillHeaderCell(global::Models.WorkFlow.Resources.WFCommonRes.MsgPositionName, fontSize, backgroundColor),
                        FillHeaderCell(string.Empty, fontSize, backgroundColor),
                        FillHeaderCell(string.Empty, fontSize, backgroundColor),
                        FillHeaderCell(string.Empty, fontSize, backgroundColor),
                    }
                });

                int monthMainVal = startDayOfMonth == 1 ? month : month == 1 ? 12 : month - 1;
                int yearMainVal = (startDayOfMonth != 1 && month == 1) ? year - 1 : year;


                // Previous-month days from the start day to that month's last day come first, then
                // the current-month days before the start day. With start day 1, only this first
                // loop runs, over the requested month.
                for (int i = startDayOfMonth; i <= monthDaysCount; i++)
                {
                    backgroundColor = "#0011FF";

                    DateTime dateTime = new DateTime(yearMainVal, monthMainVal, i);

                    bool isHoliday = holidays.Any(p => p.Date == dateTime);

                    if (isHoliday)
                    {
                        backgroundColor = vacationType.ConvertColorToHex();
                    }

                    workbook.Rows[0].Cells.Add(FillHeaderCell(string.Format("{0}\n{1}", i, DateUtilities.GetDayOfWeekName(yearMainVal, monthMainVal, i, true)), fontSize, backgroundColor, actualDate: dateTime));
                }

                for (int i = 1; i < startDayOfMonth; i++)
                {
                    backgroundColor = "#0011FF";

                    DateTime dateTime = new DateTime(year, month, i);

                    bool isHoliday = holidays.Any(p => p.Date == dateTime);

                    if (isHoliday)
                    {
                        backgroundColor = vacationType.ConvertColorToHex();
                    }

                    workbook.Rows[0].Cells.Add(FillHeaderCell(string.Format("{0}\n{1}", i, DateUtilities.GetDayOfWeekName(year, month, i, true)), fontSize, backgroundColor, actualDate: dateTime));

                }

                // The total-present caption ends the English header, above the formula cell that
                // each English row ends with.
                workbook.Rows[0].Cells.Add(FillHeaderCell(global::Models.Base.Resources.CommonRes.MsgTotalPresent, fontSize, backgroundColor));
            }
        }

        /// <summary>
        /// Fill Header Cell.
        /// </summary>
        /// <param name="value">value.</param>
        /// <param name="fontSize">Font Size.</param>
        /// <param name="backgroundColor">background Color.</param>
        /// <returns>Returen Cell.</returns>
        private static SpreadsheetSheetRowCell FillHeaderCell(object value, double fontSize, string backgroundColor, DateTime? actualDate = null)
        {
            // Header cells are read-only. Comment holds date text only for day headers and is
            // empty for every other header cell.
            return new SpreadsheetSheetRowCell
            {
                Value = value,
                Wrap = true,
                TextAlign = SpreadsheetTextAlign.Center,
                Background = backgroundColor,
                Bold = true,
                Enable = false,
                VerticalAlign = SpreadsheetVerticalAlign.Center,
                FontSize = fontSize,
                Comment = actualDate.HasValue ? actualDate.ToString() : ""
            };
        }

        /// <summary>
        /// Save the TimeSheet.
        /// </summary>
        /// <param name="workbook">Work book.</param>
        /// <param name="month">month.</param>
        /// <param name="year">year.</param>
        /// <returns>Json Object.</returns>
        [HttpPost]
        public ActionResult Save(SpreadsheetSheet workbook, int month, int year)
        {
            //Check authorization: If the user is not authorized then he is redierected to the unauthorized view.
            if (!CheckAuthorization((int)Actions.EditAttendanceSheet))
            {
                return View(UnAuthorized);
            }
            // Any exception while trimming, reading or saving rows is logged and returned as a
            // failed save instead of an error page.
            try
            {
                LookupRepository repository = new LookupRepository(ConnectionString, CurrentLanguage);

                // Remove the hedder row.
                workbook.Rows.RemoveAt(0);

                // Remove the empty rows.
                workbook.Rows.RemoveAll(p => p.Cells.Any(x => x.Index == 0 && !x.Enable.HasValue));

                // Remove the last 3 rows.
                int iteration = 3;

                // The three trailing rows are the employee-count, present and percentage summaries
                // appended after the employees, so removing them leaves only employee rows in
                // sheet order. A sheet with too few rows throws, and the catch reports a failed
                // save.
                for (int i = 0; i < iteration; i++)
                {
                    workbook.Rows.RemoveAt(workbook.Rows.Count - 1);
                }

                bool isArabic = CurrentLanguage == Languages.Arabic;

                // The cell count of the first employee row fixes the layout: every row has the day
                // count plus 7 cells, such as 35 for 28 days and 38 for 31. An empty row list
                // throws here and ends as a failed save.
                int count = workbook.Rows[0].Cells.Count;

                // Cells are found by their Index property, not by list position, and each value
                // keeps only the text before its first underscore; a null value stays null. A row
                // missing one of the indexes read below throws and fails the save.
                List<TimeSheetModel> timeSheetModelTest = new List<TimeSheetModel>();

                // Arabic rows are read from the right end: the code at count - 1, and C01 at count
                // - 7, past the name, position and spacers. Each later slot sits one index further
                // left, ending at index 1. C29 to C31 are read only when count exceeds 35, 36 and
                // 37. Example: 30 days give a count of 37, so C29 and C30 are read and C31 stays
                // null.
                if (isArabic)
                {
                    // Get cell value.
                    timeSheetModelTest = workbook.Rows.Select(x => new TimeSheetModel
                    {
                        PYear = (short)year,
                        Period = (byte)month,
                        EmployeeCode = Convert.ToInt32(x.Cells.Find(y => y.Index == count - 1).Value),
                        C01 = x.Cells.Find(y => y.Index == count - 7).Value == null ? null : x.Cells.Find(y => y.Index == count - 7).Value.ToString().Split('_')[0],
                        C02 = x.Cells.Find(y => y.Index == count - 8).Value == null ? null : x.Cells.Find(y => y.Index == count - 8).Value.ToString().Split('_')[0],
                        C03 = x.Cells.Find(y => y.Index == count - 9).Value == null ? null : x.Cells.Find(y => y.Index == count - 9).Value.ToString().Split('_')[0],
                        C04 = x.Cells.Find(y => y.Index == count - 10).Value == null ? null : x.Cells.Find(y => y.Index == count - 10).Value.ToString().Split('_')[0],
                        C05 = x.Cells.Find(y => y.Index == count - 11).Value == null ? null : x.Cells.Find(y => y.Index == count - 11).Value.ToString().Split('_')[0],
                        C06 = x.Cells.Find(y => y.Index == count - 12).Value == null ? null : x.Cells.Find(y => y.Index == count - 12).Value.ToString().Split('_')[0],
                        C07 = x.Cells.Find(y => y.Index == count - 13).Value == null ? null : x.Cells.Find(y => y.Index == count - 13).Value.ToString().Split('_')[0],
                        C08 = x.Cells.Find(y => y.Index == count - 14).Value == null ? null : x.Cells.Find(y => y.Index == count - 14).Value.ToString().Split('_')[0],
                        C09 = x.Cells.Find(y => y.Index == count - 15).Value == null ? null : x.Cells.Find(y => y.Index == count - 15).Value.ToString().Split('_')[0],
                        C10 = x.Cells.Find(y => y.Index == count - 16).Value == null ? null : x.Cells.Find(y => y.Index == count - 16).Value.ToString().Split('_')[0],
                        C11 = x.Cells.Find(y => y.Index == count - 17).Value == null ? null : x.Cells.Find(y => y.Index == count - 17).Value.ToString().Split('_')[0],
                        C12 = x.Cells.Find(y => y.Index == count - 18).Value == null ? null : x.Cells.Find(y => y.Index == count - 18).Value.ToString().Split('_')[0],
                        C13 = x.Cells.Find(y => y.Index == count - 19).Value == null ? null : x.Cells.Find(y => y.Index == count - 19).Value.ToString().Split('_')[0],
                        C14 = x.Cells.Find(y => y.Index == count - 20).Value == null ? null : x.Cells.Find(y => y.Index == count - 20).Value.ToString().Split('_')[0],
                        C15 = x.Cells.Find(y => y.Index == count - 21).Value == null ? null : x.Cells.Find(y => y.Index == count - 21).Value.ToString().Split('_')[0],
                        C16 = x.Cells.Find(y => y.Index == count - 22).Value == null ? null : x.Cells.Find(y => y.Index == count - 22).Value.ToString().Split('_')[0],
                        C17 = x.Cells.Find(y => y.Index == count - 23).Value == null ? null : x.Cells.Find(y => y.Index == count - 23).Value.ToString().Split('_')[0],
                        C18 = x.Cells.Find(y => y.Index == count - 24).Value == null ? null : x.Cells.Find(y => y.Index == count - 24).Value.ToString().Split('_')[0],
                        C19 = x.Cells.Find(y => y.Index == count - 25).Value == null ? null : x.Cells.Find(y => y.Index == count - 25).Value.ToString().Split('_')[0],
                        C20 = x.Cells.Find(y => y.Index == count - 26).Value == null ? null : x.Cells.Find(y => y.Index == count - 26).Value.ToString().Split('_')[0],
                        C21 = x.Cells.Find(y => y.Index == count - 27).Value == null ? null : x.Cells.Find(y => y.Index == count - 27).Value.ToString().Split('_')[0],
                        C22 = x.Cells.Find(y => y.Index == count - 28).Value == null ? null : x.Cells.Find(y => y.Index == count - 28).Value.ToString().Split('_')[0],
                        C23 = x.Cells.Find(y => y.Index == count - 29).Value == null ? null : x.Cells.Find(y => y.Index == count - 29).Value.ToString().Split('_')[0],
                        C24 = x.Cells.Find(y => y.Index == count - 30).Value == null ? null : x.Cells.Find(y => y.Index == count - 30).Value.ToString().Split('_')[0],
                        C25 = x.Cells.Find(y => y.Index == count - 31).Value == null ? null : x.Cells.Find(y => y.Index == count - 31).Value.ToString().Split('_')[0],
                        C26 = x.Cells.Find(y => y.Index == count - 32).Value == null ? null : x.Cells.Find(y => y.Index == count - 32).Value.ToString().Split('_')[0],
                        C27 = x.Cells.Find(y => y.Index == count - 33).Value == null ? null : x.Cells.Find(y => y.Index == count - 33).Value.ToString().Split('_')[0],
                        C28 = x.Cells.Find(y => y.Index == count - 34).Value == null ? null : x.Cells.Find(y => y.Index == count - 34).Value.ToString().Split('_')[0],
                        C29 = (count - 35) <= 0 ? null : x.Cells.Find(y => y.Index == count - 35).Value == null ? null : x.Cells.Find(y => y.Index == count - 35).Value.ToString().Split('_')[0],
                        C30 = (count - 36) <= 0 ? null : x.Cells.Find(y => y.Index == count - 36).Value == null ? null : x.Cells.Find(y => y.Index == count - 36).Value.ToString().Split('_')[0],
                        C31 = (count - 37) <= 0 ? null : x.Cells.Find(y => y.Index == count - 37).Value == null ? null : x.Cells.Find(y => y.Index == count - 37).Value.ToString().Split('_')[0],
                    }).ToList();
                }
                else
                {
                    // English rows read the code at index 0 and C01 to C28 at indexes 6 to 33. C29
                    // to C31, at indexes 34 to 36, use the same count test as the Arabic branch,
                    // which fits because both layouts have the day count plus 7 cells.
                    timeSheetModelTest = workbook.Rows.Select(x => new TimeSheetModel
                    {
                        PYear = (short)year,
                        Period = (byte)month,
                        EmployeeCode = Convert.ToInt32(x.Cells.Find(y => y.Index == 0).Value),
                        C01 = x.Cells.Find(y => y.Index == 6).Value == null ? null : x.Cells.Find(y => y.Index == 6).Value.ToString().Split('_')[0],
                        C02 = x.Cells.Find(y => y.Index == 7).Value == null ? null : x.Cells.Find(y => y.Index == 7).Value.ToString().Split('_')[0],
                        C03 = x.Cells.Find(y => y.Index == 8).Value == null ? null : x.Cells.Find(y => y.Index == 8).Value.ToString().Split('_')[0],
                        C04 = x.Cells.Find(y => y.Index == 9).Value == null ? null : x.Cells.Find(y => y.Index == 9).Value.ToString().Split('_')[0],
                        C05 = x.Cells.Find(y => y.Index == 10).Value == null ? null : x.Cells.Find(y => y.Index == 10).Value.ToString().Split('_')[0],
                        C06 = x.Cells.Find(y => y.Index == 11).Value == null ? null : x.Cells.Find(y => y.Index == 11).Value.ToString().Split('_')[0],
                        C07 = x.Cells.Find(y => y.Index == 12).Value == null ? null : x.Cells.Find(y => y.Index == 12).Value.ToString().Split('_')[0],
                        C08 = x.Cells.Find(y => y.Index == 13).Value == null ? null : x.Cells.Find(y => y.Index == 13).Value.ToString().Split('_')[0],
                        C09 = x.Cells.Find(y => y.Index == 14).Value == null ? null : x.Cells.Find(y => y.Index == 14).Value.ToString().Split('_')[0],
                        C10 = x.Cells.Find(y => y.Index == 15).Value == null ? null : x.Cells.Find(y => y.Index == 15).Value.ToString().Split('_')[0],
                        C11 = x.Cells.Find(y => y.Index == 16).Value == null ? null : x.Cells.Find(y => y.Index == 16).Value.ToString().Split('_')[0],
                        C12 = x.Cells.Find(y => y.Index == 17).Value == null ? null : x.Cells.Find(y => y.Index == 17).Value.ToString().Split('_')[0],
                        C13 = x.Cells.Find(y => y.Index == 18).Value == null ? null : x.Cells.Find(y => y.Index == 18).Value.ToString().Split('_')[0],
                        C14 = x.Cells.Find(y => y.Index == 19).Value == null ? null : x.Cells.Find(y => y.Index == 19).Value.ToString().Split('_')[0],
                        C15 = x.Cells.Find(y => y.Index == 20).Value == null ? null : x.Cells.Find(y => y.Index == 20).Value.ToString().Split('_')[0],
                        C16 = x.Cells.Find(y => y.Index == 21).Value == null ? null : x.Cells.Find(y => y.Index == 21).Value.ToString().Split('_')[0],
                        C17 = x.Cells.Find(y => y.Index == 22).Value == null ? null : x.Cells.Find(y => y.Index == 22).Value.ToString().Split('_')[0],
                        C18 = x.Cells.Find(y => y.Index == 23).Value == null ? null : x.Cells.Find(y => y.Index == 23).Value.ToString().Split('_')[0],
                        C19 = x.Cells.Find(y => y.Index == 24).Value == null ? null : x.Cells.Find(y => y.Index == 24).Value.ToString().Split('_')[0],
                        C20 = x.Cells.Find(y => y.Index == 25).Value == null ? null : x.Cells.Find(y => y.Index == 25).Value.ToString().Split('_')[0],
                        C21 = x.Cells.Find(y => y.Index == 26).Value == null ? null : x.Cells.Find(y => y.Index == 26).Value.ToString().Split('_')[0],
                        C22 = x.Cells.Find(y => y.Index == 27).Value == null ? null : x.Cells.Find(y => y.Index == 27).Value.ToString().Split('_')[0],
                        C23 = x.Cells.Find(y => y.Index == 28).Value == null ? null : x.Cells.Find(y => y.Index == 28).Value.ToString().Split('_')[0],
                        C24 = x.Cells.Find(y => y.Index == 29).Value == null ? null : x.Cells.Find(y => y.Index == 29).Value.ToString().Split('_')[0],
                        C25 = x.Cells.Find(y => y.Index == 30).Value == null ? null : x.Cells.Find(y => y.Index == 30).Value.ToString().Split('_')[0],
                        C26 = x.Cells.Find(y => y.Index == 31).Value == null ? null : x.Cells.Find(y => y.Index == 31).Value.ToString().Split('_')[0],
                        C27 = x.Cells.Find(y => y.Index == 32).Value == null ? null : x.Cells.Find(y => y.Index == 32).Value.ToString().Split('_')[0],
                        C28 = x.Cells.Find(y => y.Index == 33).Value == null ? null : x.Cells.Find(y => y.Index == 33).Value.ToString().Split('_')[0],
                        C29 = (count - 35) <= 0 ? null : x.Cells.Find(y => y.Index == 34).Value == null ? null : x.Cells.Find(y => y.Index == 34).Value.ToString().Split('_')[0],
                        C30 = (count - 36) <= 0 ? null : x.Cells.Find(y => y.Index == 35).Value == null ? null : x.Cells.Find(y => y.Index == 35).Value.ToString().Split('_')[0],
                        C31 = (count - 37) <= 0 ? null : x.Cells.Find(y => y.Index == 36).Value == null ? null : x.Cells.Find(y => y.Index == 36).Value.ToString().Split('_')[0],
                    }).ToList();
                }

                // Save to database.
                AttandanceRepository attandanceRepository = new AttandanceRepository(ConnectionString, CurrentLanguage);
                // Each row is written with its own EditTimeSheet call. MDT is stamped in client
                // time only for rows with a nonzero employee code, but every row is passed on.
                foreach (TimeSheetModel item in timeSheetModelTest)
                {
                    if (item.EmployeeCode != 0)
                        item.MDT = GetClientDateTime(DateTime.UtcNow);
                    attandanceRepository.EditTimeSheet(item);
                }

                // Success is read from OperationResult once, after the last row, and selects the
                // standard save success or failure message.
                return Json(new
                {
                    success = attandanceRepository.OperationResult > 0,
                    msg = attandanceRepository.OperationResult > 0 ? global::Models.Base.Resources.ValidationMessageRes.SaveSuccess : global::Models.Base.Resources.ValidationMessageRes.SaveFailed
                });
            }
            catch (Exception exception)
            {
                // The full exception text goes to the error log under its own category text; the
                // client sees only the generic failure message.
                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Error, "Save Time Sheet Error");
                return Json(new
                {
                    success = false,
                    msg = global::Models.Base.Resources.ValidationMessageRes.SaveFailed
                });
            }
        }

        #endregion

        /// <summary>
        ///  Closes the attendance of the selected sections.
        /// </summary>
        /// <returns>Json Object.</returns>
        [HttpPost]

        public ActionResult Close(List<string> sectionCodes, int year, int month, int? employeeCode, string departmentCode, string divisionCode, bool isCasual)
        {
            //Check authorization: If the user is not authorized then he is redierected to the unauthorized view.
            if (!CheckAuthorization((int)Actions.EditAttendanceSheet))
            {
                return View(UnAuthorized);
            }

            try
            {

                LookupRepository repository = new LookupRepository(ConnectionString, CurrentLanguage);

                AttandanceRepository attandanceRepository = new AttandanceRepository(ConnectionString, CurrentLanguage);


                // Uses the same section fallback and filters as AttendanceSheet_Read, so the
                // employees closed are exactly those the sheet showed for the same inputs.
                List<string> selectedSectionCodes;
                if (sectionCodes != null && sectionCodes.Any())
                    selectedSectionCodes = sectionCodes;
                else
                    selectedSectionCodes = CurrentUser.UserSections;

                var result = attandanceRepository.GetTimeSheet(selectedSectionCodes, year, month, employeeCode, CurrentUser.UserEmployees, departmentCode, divisionCode, isCasual);

                // Distinct section codes give one close record per section present in the result.
                List<string> resultDistinctStr = result.Select(p => p.SectionCode).Distinct().ToList();

                foreach (var sectionCode in resultDistinctStr)
                {

                    List<CloseAttendanceDetailModel> finalRestultDetail = new List<CloseAttendanceDetailModel>();

                    // The detail lines list every employee of this section from the time-sheet
                    // result, one per row.
                    finalRestultDetail = result.Where(p => p.SectionCode == sectionCode)
                    .Select(x => new CloseAttendanceDetailModel
                    {
                        EmployeeCode = x.EmployeeCode
                    })
                    .ToList();



                    // The close record's header holds the creator, the client-time creation date,
                    // the section and the requested period and year.
                    CloseAttendanceModel closeAttendanceModel = new CloseAttendanceModel();

                    closeAttendanceModel.CreatedBy = CurrentUser.UserCode;

                    closeAttendanceModel.CreationDate = GetClientDateTime(DateTime.UtcNow);

                    closeAttendanceModel.SectionCode = sectionCode;

                    closeAttendanceModel.Period = (byte)month;

                    closeAttendanceModel.PYear = (short)year;

                    closeAttendanceModel.CloseAttendanceDetail = new List<CloseAttendanceDetailModel>();

                    // Each detail takes the client time at the moment it is set, so detail times
                    // can differ slightly from the header's creation time.
                    finalRestultDetail.ForEach(p => p.CreationDate = GetClientDateTime(DateTime.UtcNow));

                    closeAttendanceModel.CloseAttendanceDetail = finalRestultDetail;

                    // One CloseAttendance call per section. An exception from any call skips the
                    // remaining sections and is reported as a failed save.
                    attandanceRepository.CloseAttendance(closeAttendanceModel);
                }

                // Success is read from OperationResult once, after the loop over sections.
                return Json(new
                {
                    success = attandanceRepository.OperationResult > 0,
                    msg = attandanceRepository.OperationResult > 0 ? global::Models.Base.Resources.ValidationMessageRes.SaveSuccess : global::Models.Base.Resources.ValidationMessageRes.SaveFailed
                });
            }
            catch (Exception exception)
            {
                // Logged under its own category text, separate from the one Save uses.
                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Error, "Save Close Attendance Error");
                return Json(new
                {
                    success = false,
                    msg = global::Models.Base.Resources.ValidationMessageRes.SaveFailed
                });
            }


        }

        /// <summary>
        /// Get day Number.
        /// </summary>
        /// <param name="dayName">Day Name.</param>
        /// <returns>Dat Number.</returns>
        private int GetDayNo(string dayName)
        {
            // An unmatched name returns 0, which lies outside the 1 to 7 scale.
            int dayNo = 0;
            // English names and the Arabic names in the same case labels map to one scale, from
            // Saturday = 1 to Friday = 7.
            switch (dayName)
            {
                case "Saturday":
                case "السبت":
                    dayNo = 1;
                    break;

                case "Sunday":
                case "الأحَد":
                    dayNo = 2;
                    break;

                case "Monday":
                case "الإثنين":
                    dayNo = 3;
                    break;

                case "Tuesday":
                case "الثلاثاء":
                    dayNo = 4;
                    break;

                case "Wednesday":
                case "الأربعاء":
                    dayNo = 5;
                    break;

                case "Thursday":
                case "الخميس":
                    dayNo = 6;
                    break;

                case "Friday":
                case "الجمعة":
                    dayNo = 7;
                    break;
            }

            return dayNo;
        }
    }
}
