using Kendo.Mvc.UI;
using Models.WorkFlow;
using Models.Attendance.Shifts;
using Models.Personal;
using System.Collections.Generic;

namespace ERPWeb.Areas.Attendance.Controllers
{
    /// <summary>
    /// Used to send spreadsheet sheets and MonthDaysCount configuration from the action method.
    /// </summary>
    public class SpreadsheetSheetsModel
    {
        public IEnumerable<SpreadsheetSheet> SpreadsheetSheets { get; set; }
        public IEnumerable<ShiftTypeModel> ShiftTypes { get; set; }
        public IEnumerable<VacationTypeModel> VacationTypes { get; set; }
        public int MonthDaysCount { get; set; }
        public bool AttandanceClosed { get; set; }
    }
}
