/*
 * Builds a Crystal Reports document for a web request. GetReportDocument reads the query string,
 * turns its selection formula into readable condition text, and applies the stored report
 * definition's grouping, sorting and month/year settings. It then resolves the .rpt file path and
 * passes everything to ConfigureCrystalReport. ConfigureCrystalReport logs the report onto the
 * branch or payroll database, points period tables at their year/month copies, overwrites named
 * formula fields through GetFormulaField, and adds a filter limiting rows to the current user's
 * permitted employees. Several steps read CommonHelper's current user and branch and
 * HttpContext.Current, so the code needs a live request.
 */
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using SharedKernel;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

using BLL.Common;
using BLL.Personal;
using Models.Base;
using Models.Common;
using Models.Personal;
using DAL.Base45;
using System.IO;

namespace ERPWeb.Helper
{
    /// <summary>
    /// Stateless helper with only static members. The formula-name properties below must match
    /// formula field names inside the .rpt files for GetFormulaField to override them.
    /// </summary>
    public static class CrystalReportHelper
    {
        #region Predefined Variables Formula Name

        /// <summary>
        /// Each name is compared exactly, case-sensitively, with FormulaFieldDefinition.Name. A
        /// report without a field of that name is left unchanged for it.
        /// </summary>
        public static string FormulaCompany { get { return "Company"; } }
        public static string FormulaCond { get { return "Cond"; } }
        public static string FormulaGroupBy { get { return "GroupBy"; } }
        public static string FormulaMyGroup { get { return "MyGroup"; } }
        public static string FormulaMyGroupName { get { return "MyGroupName"; } }
        public static string FormulaMyName { get { return "MyName"; } }
        public static string FormulaMySort { get { return "MySort"; } }
        public static string FormulaNotes { get { return "Notes"; } }
        public static string FormulaSeparatePage { get { return "SeparatePage"; } }
        /// <summary>
        /// The name contains a space, so the report's formula field must be called "User Name" with
        /// the space.
        /// </summary>
        public static string FormulaUserName { get { return "User Name"; } }
        public static string FormulaImageLogo { get { return "ImageLogo"; } }

        //parameterized reports
        public static string FormulaBirthMonth { get { return "BirthMonth"; } }
        /// <summary>
        /// GetReportDocument handles StartDate and EndDate in one branch: a report linked to either
        /// key gets both values filled.
        /// </summary>
        public static string FormulaStartDate { get { return "StartDate"; } }
        public static string FormulaEndDate { get { return "EndDate"; } }
        public static string FormulaMyMonth { get { return "MyMonth"; } }
        public static string FormulaMyYear { get { return "MyYear"; } }
        /// <summary>
        /// Month2 and Year2 are filled only when the report definition has ShowMonthAndYear2 set.
        /// </summary>
        public static string FormulaMonth2 { get { return "Month2"; } }
        public static string FormulaYear2 { get { return "Year2"; } }


        #endregion Predefined Variables Formula Name

        /// <summary>
        /// Returns a loaded ReportDocument with its record selection and formulas set. It returns
        /// an unloaded document when a single-employee selection is outside the user's rights or
        /// the selection cannot be wrapped. Query-string numbers are parsed with Convert, which
        /// throws on non-numeric text.
        /// </summary>
        public static ReportDocument GetReportDocument(ReportQueryString queryString)
        {
            FormulaFieldModel formulaField = new FormulaFieldModel();
            bool financialReport = false;

            // Language id 2 is treated as English here and in GetDisplayCondtion; any other value
            // picks the Arabic names.
            int langId = 2;
            if (!String.IsNullOrEmpty(queryString.LangId)) langId = Convert.ToInt32(queryString.LangId);

            #region Selection Formula

            if (!String.IsNullOrEmpty(queryString.SelectionFormula))
            {
                //with choosing dependcy the employees in this report, take from the employee privilage 
                bool dependOnWorkForce = false;

                // The ReportValidation lookup runs only for reports opened by file name without a
                // ReportCode. Its result both enables the employee check below and marks the
                // report as financial for ConfigureCrystalReport.
                if (String.IsNullOrEmpty(queryString.ReportCode)) dependOnWorkForce = financialReport = CheckIsFinancialReport(queryString.ReportName);

                int? empCode;
                // Cond becomes a quoted, readable version of the selection printed on the report.
                // empCode is set only when the selection holds an equality on EmployeeCode.
                formulaField.Cond = GetDisplayCondtion(queryString.SelectionFormula, langId, out empCode);

                // Blocks a report filtered to one employee unless that employee is the current
                // user or is in the user's full-option list. For example, selection
                // "{Employees.EmployeeCode} = 15" from a user whose own code is 7 and whose list
                // lacks 15 gets a blank document.
                if (dependOnWorkForce && empCode.HasValue && CommonHelper.CurrentUser.EmployeeCode != empCode &&
                    !CommonHelper.CurrentUser.UserEmployeesFullOption.Contains(empCode.Value))
                {
                    return new ReportDocument();
                }
            }

            #endregion Selection Formula

            #region Report Code

            if (!String.IsNullOrEmpty(queryString.ReportCode))
            {
                ReportsRepository repository = new ReportsRepository(CommonHelper.BranchAppConnection);

                // Reports with a code take their settings from the stored definition. The
                // financial flag read here replaces any value computed from ReportValidation
                // above.
                var model = repository.GetById(Convert.ToInt32(queryString.ReportCode));

                financialReport = model.DependOnFinancialPrivilege;

                // The name is filled only when the caller sent none, because it is used later as
                // the .rpt file name.
                if (String.IsNullOrEmpty(queryString.ReportName))
                    queryString.ReportName = (langId == 2 ? model.ReportNameEn : model.ReportName);

                #region Report Parameter Formula

                #region Report Group Formula

                // Grouping needs both a report that allows it and a group column chosen by the
                // caller. A null DefaultTableGroupPrefix falls back to id 0.
                if (model.ShowGroup && !String.IsNullOrEmpty(queryString.DefaultGroupCode))
                {
                    int prefixVal = model.DefaultTableGroupPrefix ?? default(int);
                    ReportGroupTableModel reportGroupTable = repository.GetGroupTableById(prefixVal);
                    ReportGroupColumnModel reportGroupColumn = repository.GetGroupColumnById(Convert.ToInt32(queryString.DefaultGroupCode));

                    // GroupBy and MyName are Crystal string literals in single quotes, while
                    // MyGroup and MyGroupName are field references in braces. For example, table
                    // "Emp" with column "DeptCode" gives MyGroup "{Emp.DeptCode}".
                    formulaField.GroupBy = (langId == 2 ? "'Group By " + reportGroupColumn.Name + "'" : "'يقسم ب" + reportGroupColumn.Arabic_Name + "'");
                    formulaField.MyGroup = "{" + reportGroupTable.Name + "." + reportGroupColumn.ColumnName + "}";
                    formulaField.MyGroupName = langId == 2 ? "{" + reportGroupColumn.TableName + ".Name}" : "{" + reportGroupColumn.TableName + ".Arabic_Name}";
                    formulaField.MyName = (langId == 2 ? "'" + reportGroupColumn.Name + "'" : "'" + reportGroupColumn.Arabic_Name + "'");
                    // SeparatePage is passed through as sent; GetFormulaField writes it into the
                    // report even when it is null.
                    formulaField.SeparatePage = queryString.SeparatePage;
                }

                #endregion Report Group Formula

                #region Report Sortable Formula

                // Sorting defaults to employee code and is replaced only when the report is
                // sortable and a sort option was chosen.
                formulaField.MySort = "{Employees.EmployeeCode}";

                if (model.Sortable && !String.IsNullOrEmpty(queryString.SortableByCode))
                {
                    ReportSortTableModel sortTable = repository.GetReportSortTableById(Convert.ToInt32(queryString.SortableByCode));
                    // The sort column follows the language: English uses ColumnNameEn, otherwise
                    // ColumnNameAr is used.
                    formulaField.MySort = "{" + (langId == 2 ? sortTable.TableName + "." + sortTable.ColumnNameEn : sortTable.TableName + "." + sortTable.ColumnNameAr) + "}";
                }

                #endregion Report Sortable Formula

                #region Report Month Year Formula

                // Branch setting giving the day of the month on which a pay period starts; it is
                // used as the day part of the period start date.
                int payStartPeriod = Convert.ToInt32(AppBranchProperties.GetConfigParameter("WFStartPeriodTransaction").ConfigValue);

                // Parameterized formulas are filled only for reports that show month and year and
                // have linked formula codes.
                if (model.ReportsFormulas != null && model.ReportsFormulas.Count > 0 && model.ShowMonthAndYear)
                {
                    List<int> codeList = model.ReportsFormulas.Select(x => x.ReportVariableFormulaCode).ToList();
                    List<ReportVariableFormulaModel> formulas = repository.GetReportVariableFormulaByCodes(codeList);

                    foreach (var item in formulas)
                    {
                        //first report present birthday emplyoees
                        if (item.FormulaKey == FormulaBirthMonth)
                        {
                            formulaField.BirthMonth = "'" + queryString.SrchMonth + "'";
                        }
                        else if (item.FormulaKey == FormulaStartDate || item.FormulaKey == FormulaEndDate)
                        {
                            // The period starts on the start day in the chosen month, or in the
                            // previous month when the start day is not 1, and ends one day before
                            // the next start. Month 3 with start day 21 gives day 21 of month 2 to
                            // day 20 of month 3; start day 1 gives the whole of month 3.
                            DateTime sDate = new DateTime(Convert.ToInt32(queryString.SrchYear), Convert.ToInt32(queryString.SrchMonth), payStartPeriod);
                            if (payStartPeriod != 1) sDate = new DateTime(Convert.ToInt32(queryString.SrchYear), Convert.ToInt32(queryString.SrchMonth), payStartPeriod).AddMonths(-1);
                            DateTime eDate = sDate.AddMonths(1).AddDays(-1);

                            // Dates are written as Crystal cdate(year,month,day) expressions so
                            // report formulas can compare fields against them.
                            formulaField.StartDate = String.Format("cdate ({0},{1},{2})", sDate.Year, sDate.Month, sDate.Day);
                            formulaField.EndDate = String.Format("cdate ({0},{1},{2})", eDate.Year, eDate.Month, eDate.Day);
                        }
                        else if (item.FormulaKey == FormulaMyMonth)
                        {
                            formulaField.MyMonth = "'" + queryString.SrchMonth + "'";
                        }
                        else if (item.FormulaKey == FormulaMyYear)
                        {
                            formulaField.MyYear = "'" + queryString.SrchYear + "'";
                        }
                        else if (model.ShowMonthAndYear2 && item.FormulaKey == FormulaMonth2)
                        {
                            // The second month and year are copied as quoted strings, like MyMonth
                            // and MyYear above.
                            formulaField.Month2 = "'" + queryString.SrchMonth2 + "'";
                        }
                        else if (model.ShowMonthAndYear2 && item.FormulaKey == FormulaYear2)
                        {
                            formulaField.Year2 = "'" + queryString.SrchYear2 + "'";
                        }
                    }
                }

                // The fixed formula is a stored selection template. Its placeholder words are
                // replaced with the period dates, month, year and calculation number, and the
                // result is ANDed onto the caller's selection. It applies only to month/year
                // reports.
                if (!String.IsNullOrEmpty(model.FixedFormula) && model.ShowMonthAndYear)
                {
                    // Same period calculation as in the loop above; the two must stay in step so
                    // the formula fields and the selection cover the same days.
                    DateTime sDate = new DateTime(Convert.ToInt32(queryString.SrchYear), Convert.ToInt32(queryString.SrchMonth), payStartPeriod);
                    if (payStartPeriod != 1) sDate = new DateTime(Convert.ToInt32(queryString.SrchYear), Convert.ToInt32(queryString.SrchMonth), payStartPeriod).AddMonths(-1);
                    DateTime eDate = sDate.AddMonths(1).AddDays(-1);

                    string startDateFormula = String.Format("cdate ({0},{1},{2})", sDate.Year, sDate.Month, sDate.Day);
                    string endDateFormula = String.Format("cdate ({0},{1},{2})", eDate.Year, eDate.Month, eDate.Day);

                    // Replacements are plain text, so every occurrence of each placeholder word in
                    // the stored formula is substituted.
                    string fixFormula = model.FixedFormula.Replace("FixStartDate", startDateFormula).Replace("FixEndDate", endDateFormula).Replace("FixMonth", queryString.SrchMonth).Replace("FixYear", queryString.SrchYear).Replace("FixCalcNo", queryString.CalcNo);

                    // With no caller selection, the fixed formula becomes the whole selection, so
                    // no leading " and " appears.
                    if (String.IsNullOrEmpty(queryString.SelectionFormula))
                        queryString.SelectionFormula = queryString.SelectionFormula + fixFormula;
                    else
                        queryString.SelectionFormula = queryString.SelectionFormula + " and " + fixFormula;
                }

                #endregion Report Month Year Formula

                #endregion Report Parameter Formula
            }

            #endregion Report Code

            #region Report Data

            // Month stays 0 when none was sent and is later formatted as "00". That text is not
            // empty, so the month-suffixed table renaming in ConfigureCrystalReport still runs
            // whenever a year is given.
            int month = 0;
            if (!String.IsNullOrEmpty(queryString.SrchMonth)) month = Convert.ToInt32(queryString.SrchMonth);
            bool readFromPayRoll = false;
            if (!String.IsNullOrEmpty(queryString.ReadPayRoll))
            {
                // The payroll database is used only when the request asks for it and the branch
                // setting is true. Convert.ToBoolean throws on text other than true or false.
                bool readFromPayRollInSetUp = Convert.ToBoolean(CommonHelper.GetConfigParameter("ReadTimeAttandancePayRoll").ConfigValue);
                readFromPayRoll = Convert.ToBoolean(queryString.ReadPayRoll) && readFromPayRollInSetUp;
            }
            #endregion Report Data

            // The report name from the query string or the stored definition selects the file,
            // searched first in the branch's custom folder.
            string reportpath = GetReportPath(queryString.ReportName, queryString.ReportArea, queryString.IsConsolidatedReport, queryString.LangId);

            formulaField.Company = "'" + CommonHelper.BranchNameAr + "'";
            // Remove drops the last four characters of the report name, so "Salary.rpt" prints as
            // "Salary". It throws when the name is shorter than four characters.
            formulaField.UserName = "'DALTATO System. Print by (" + CommonHelper.CurrentUser.UserName + ") RPT=(" + queryString.ReportName.Remove(queryString.ReportName.Length - 4) + ")'";
            formulaField.Notes = "'" + queryString.Notes + "'";
            // Maps the branch's virtual logo path to a physical file path for the report's image
            // formula.
            string pathLogo = HttpContext.Current.Server.MapPath(CommonHelper.SelectedBranch.BranchLogo);
            formulaField.ImageLogo = "'" + pathLogo + "'";

            // The month is passed as two digits, so 3 becomes "03", which is needed to build
            // period table names.
            return ConfigureCrystalReport(reportpath, queryString.SelectionFormula, formulaField, queryString.SrchYear, month.ToString("00"), readFromPayRoll, financialReport, queryString.IsEmployeePrivilege);
        }

        /// <summary>
        /// Splits the selection on "and" and translates each clause. Field references become
        /// parameter display names and codes become entity names; operators are then turned into
        /// words and the result is wrapped in single quotes. Any exception returns an empty string,
        /// which GetFormulaField treats as a signal to keep the report's own Cond text.
        /// </summary>
        private static string GetDisplayCondtion(string selectionFormula, int languageId, out int? empCode)
        {
            empCode = null;
            try
            {
                bool isEn = languageId == 2;
                var repository = new ReportsRepository(CommonHelper.BranchAppConnection);
                var parameters = repository.GetAllParameters();

                // Captures the text inside the first pair of braces, such as
                // "Employees.LocationCode".
                string pattern = @"\{([^}]*)\}";

                // The split is on the plain letters "and", not on whole words. Each piece is
                // handled as one clause and later swapped back into the text by exact match.
                string[] project = selectionFormula.Split(new string[] { "and" }, StringSplitOptions.None);

                //change and to Ward ( and = and)
                selectionFormula = selectionFormula.Replace("and", " و ");

                foreach (string column in project)
                {
                    MatchCollection matches = Regex.Matches(column, pattern);
                    // A clause without braces makes matches[0] throw, which reaches the catch and
                    // empties the whole condition.
                    string columnName = matches[0].Groups[1].Value;
                    // Only the part after the first dot is the parameter name, so the table name
                    // does not affect the lookup.
                    var parameterName = columnName.Split('.')[1];

                    var param = parameters.Where(x => x.ParameterName == parameterName).FirstOrDefault();
                    // When no parameter matches, the field reference stays as written.
                    string newFormula = (param == null) ? column : column.Replace("{" + columnName + "}", (isEn ? param.Name : param.Arabic_Name));

                    //apply cond to the order from and to is {column name} _valuefrom _valueto
                    if (newFormula.Contains("in") && newFormula.Contains("to"))
                    {
                        // Splits the original clause rather than newFormula, so the bounds are the
                        // raw codes: " in 10 to 20" yields " 10 " and " 20".
                        string[] condAndValue = column.Split(new string[] { "in" }, StringSplitOptions.None)[1].Split(new string[] { "to" }, StringSplitOptions.None);

                        foreach (var item in condAndValue)
                        {
                            newFormula = GetCondFormula(isEn, parameterName, newFormula, item);
                        }

                        newFormula = newFormula.Replace("in", (isEn ? " From " : " من ")).Replace("to", (isEn ? " to " : " الى "));
                    }
                    //apply cond to the order of = is {column name} _value
                    else if (newFormula.Contains("="))
                    {

                        // The value after "=" keeps its spaces. Convert.ToInt32 accepts
                        // surrounding whitespace, so " 15" gives employee code 15.
                        string splits = column.Split(new string[] { "=" }, StringSplitOptions.None)[1];

                        newFormula = GetCondFormula(isEn, parameterName, newFormula, splits);

                        // Records the single employee for the access check in GetReportDocument.
                        if (parameterName == "EmployeeCode")
                        {
                            empCode = Convert.ToInt32(splits);
                        }
                    }
                    else if (newFormula.Contains("in"))
                    {
                        //apply cond to the order of = is {column name} [value1, value2]
                        string splits = column.Split(new string[] { "in" }, StringSplitOptions.None)[1];
                        // Strips the list brackets and the closing "])": " [3, 4])" becomes " 3,
                        // 4", which splits and trims to "3" and "4".
                        string value = splits.Replace("[", "").Replace("])", ""); ;
                        var items = value.Split(',');

                        foreach (var item in items)
                        {
                            newFormula = GetCondFormula(isEn, parameterName, newFormula, item.Trim());
                        }

                        // Parentheses are blanked after the keyword swap so the list reads as
                        // plain text.
                        newFormula = newFormula.Replace("in", (isEn ? " Contain " : " يحتوى على ")).Replace("(", " ").Replace(")", " ");
                    }

                    // Puts the translated clause in place of its original text in the display
                    // string.
                    selectionFormula = selectionFormula.Replace(column, newFormula);
                }

                //change cond for these tags
                selectionFormula = selectionFormula.Replace("<=", (isEn ? " Less Than Or Equal " : " أقل من او يساوى "));
                selectionFormula = selectionFormula.Replace(">=", (isEn ? " More Than Or Equal " : " أكبر من او يساوى "));
                selectionFormula = selectionFormula.Replace("=", (isEn ? "  Equal " : "  يساوى "));

                // The single quotes make the text a Crystal string literal for the Cond formula
                // field.
                return "'" + selectionFormula + "'";
            }
            catch (Exception)
            {

            }
            return String.Empty;
        }

        /// <summary>
        /// For known code parameters, replaces the code value in one clause with the entity's name,
        /// then rewrites boolean and Date literals. Each known parameter costs one database lookup
        /// per value, so list and range clauses query once per item. Exceptions propagate to
        /// GetDisplayCondtion's catch.
        /// </summary>
        private static string GetCondFormula(bool isEn, string parameterName, string newFormula, string valueCode)
        {
            if (parameterName == "LocationCode")
            {
                //get locations to replace cod to text
                var repository = new LocationRepository(CommonHelper.BranchAppConnection);
                var model = repository.GetById(Convert.ToInt32(valueCode));
                // Replace uses the raw valueCode, including its spaces, so the name takes the
                // place of exactly the text that was split out.
                newFormula = newFormula.Replace(valueCode, (isEn ? model.Name : model.Arabic_Name));
            }
            else if (parameterName == "EmployeeCode")
            {
                //get employee name ino replace code
                var repository = new EmployeeRepository(CommonHelper.BranchAppConnection);
                var model = repository.GetById(Convert.ToInt32(valueCode));
                newFormula = newFormula.Replace(valueCode, (isEn ? model.Name : model.Arabic_Name));
            }
            else if (parameterName == "DivisionCode")
            {
                //get Division name ino replace code
                var repository = new DivisionRepository(CommonHelper.BranchAppConnection);
                // Division, department, section and position codes are strings. Spaces and single
                // quotes are stripped before the lookup, so " '05'" looks up "05".
                var model = repository.GetDivisionByDivCode(valueCode.Trim().Replace("'", ""));
                newFormula = newFormula.Replace(valueCode, (isEn ? model.Name : model.Arabic_Name));
            }
            else if (parameterName == "DepartmentCode")
            {
                //get Department name ino replace code
                var repository = new DepartmentRepository(CommonHelper.BranchAppConnection);
                var model = repository.GetDepartmentByCode(valueCode.Trim().Replace("'", ""));
                newFormula = newFormula.Replace(valueCode, (isEn ? model.Name : model.Arabic_Name));
            }
            else if (parameterName == "SectionCode")
            {
                //get Section name ino replace code
                var repository = new SectionRepository(CommonHelper.BranchAppConnection);
                var model = repository.GetSectionByCode(valueCode.Trim().Replace("'", ""));
                newFormula = newFormula.Replace(valueCode, (isEn ? model.Name : model.Arabic_Name));
            }
            else if (parameterName == "PositionCode")
            {
                //get Position name ino replace code
                var repository = new PositionRepository(CommonHelper.BranchAppConnection);
                var model = repository.GetById(valueCode.Trim().Replace("'", ""));
                newFormula = newFormula.Replace(valueCode, (isEn ? model.Name : model.Arabic_Name));
            }
            else if (parameterName == "GeneralTypeCode")
            {
                var repository = new LookupRepository(CommonHelper.BranchAppConnection);

                // General type and level codes must fit in a byte, 0 to 255; Convert.ToByte throws
                // otherwise.
                var model = repository.GetGeneralTypeById(Convert.ToByte(valueCode));
                newFormula = newFormula.Replace(valueCode, (isEn ? model.Name : model.Arabic_Name));
            }
            else if (parameterName == "LevelCode")
            {
                var repository = new LookupRepository(CommonHelper.BranchAppConnection);

                var model = repository.GetLevelById(Convert.ToByte(valueCode));
                newFormula = newFormula.Replace(valueCode, (isEn ? model.Name : model.Arabic_Name));
            }

            // Runs for every parameter, so boolean clauses show Yes/No words.
            if (newFormula.Contains("true"))
            {
                newFormula = newFormula.Replace("true", (isEn ? " Yes " : "نعم "));
            }
            if (newFormula.Contains("false"))
            {
                newFormula = newFormula.Replace("false", (isEn ? " No " : "لا "));
            }

            // Turns a Crystal Date call into dashed text: "Date(Y,M,D)" reads "Y-M-D". Any other
            // comma in the clause also becomes a dash.
            if (newFormula.Contains("Date"))
            {
                newFormula = newFormula.Replace("Date", "").Replace(",", "-").Replace(")", "").Replace("(", "");
            }

            return newFormula;
        }

        /// <summary>
        /// Tries a branch-specific copy in a Custom folder named after the selected branch
        /// database, then falls back to the shared folder. The fallback path is returned without
        /// checking that it exists. Area reports use the area's folders, and consolidated reports
        /// add an Arabic or English subfolder.
        /// </summary>
        private static string GetReportPath(string reportName, string reportArea, string isConsolidatedReport, string langId)
        {
            string reportpath = string.Empty;
            string filePath = string.Empty;

            if (!String.IsNullOrEmpty(reportArea))
            {
                filePath = "Areas/" + reportArea + "/Reports/Rpt/Custom/" + CommonHelper.SelectedBranch.DatabaseName + "/" + reportName;
                reportpath = Path.Combine(HttpContext.Current.Server.MapPath(@"~/"), filePath);
                if (!System.IO.File.Exists(reportpath))
                {
                    filePath = "Areas/" + reportArea + "/Reports/Rpt/" + reportName;
                    reportpath = Path.Combine(HttpContext.Current.Server.MapPath(@"~/"), filePath);
                }
            }
            else if (!String.IsNullOrEmpty(isConsolidatedReport) && Convert.ToBoolean(isConsolidatedReport))
            {
                // Consolidated reports default to the Arabic folder; only Languages.English
                // selects "English".
                int lnagId = 1;
                string lang = "Arabic";

                if (!String.IsNullOrEmpty(langId)) lnagId = Convert.ToInt32(langId);
                if (lnagId == (int)Languages.English) lang = "English";

                filePath = "Reports/Rpt/Custom/" + CommonHelper.SelectedBranch.DatabaseName + "/" + lang + "/" + reportName;
                reportpath = Path.Combine(HttpContext.Current.Server.MapPath(@"~/"), filePath);
                if (!System.IO.File.Exists(reportpath))
                {
                    filePath = "Reports/Rpt/" + lang + "/" + reportName;
                    reportpath = Path.Combine(HttpContext.Current.Server.MapPath(@"~/"), filePath);
                }
            }
            else
            {
                filePath = "Reports/Rpt/Custom/" + CommonHelper.SelectedBranch.DatabaseName + "/" + reportName;
                reportpath = Path.Combine(HttpContext.Current.Server.MapPath(@"~/"), filePath);
                if (!System.IO.File.Exists(reportpath))
                {
                    filePath = "Reports/Rpt/" + reportName;
                    reportpath = Path.Combine(HttpContext.Current.Server.MapPath(@"~/"), filePath);
                }
            }

            return reportpath;
        }

        /// <summary>
        /// Loads the .rpt, points it at the branch or payroll database, retargets period tables,
        /// applies formula overrides and sets the record selection. Tables named Employees or
        /// EmployeesAndExtend switch on the employee filter when either privilege flag is set.
        /// </summary>
        public static ReportDocument ConfigureCrystalReport(string reportPath, string SelectionFormula, FormulaFieldModel formulaField, string year = "", string month = "", bool readFromPayRoll = false, bool isFinancialPrivilege = false, bool isEmployeePrivilege = true)
        {
            #region Connection Info

            // The same user id serves both databases, while the password is looked up by server
            // name.
            ConnectionInfo connectionInfo = new ConnectionInfo();
            connectionInfo.UserID = ConnectionStringData.UserID;

            if (readFromPayRoll)
            {
                connectionInfo.ServerName = CommonHelper.PayrollServerName;
                connectionInfo.DatabaseName = CommonHelper.PayrollDataBaseName;
                connectionInfo.Password = ConnectionStringData.GetPassword(CommonHelper.PayrollServerName);
            }
            else
            {
                connectionInfo.ServerName = CommonHelper.BranchServerName;
                connectionInfo.DatabaseName = CommonHelper.BranchDatabaseName;
                connectionInfo.Password = ConnectionStringData.GetPassword(CommonHelper.BranchServerName);
            }

            #endregion Connection Info

            #region Report Document

            ReportDocument reportFile = new ReportDocument();

            reportFile.Load(reportPath);

            // Sets the document-level logon; each table still gets its connection applied in the
            // loop below.
            reportFile.SetDatabaseLogon(connectionInfo.UserID, connectionInfo.Password, connectionInfo.ServerName, connectionInfo.DatabaseName);

            #endregion Report Document

            #region Data File
            //  result shoud be return with clear employee view only
            //so we get the appropriate employees and show only them.

            bool isRequierEmployeeCode = false;
            TableLogOnInfo logOnInfo = new TableLogOnInfo();
            var tables = reportFile.Database.Tables;
            // Any exception while handling a table skips to the next table and leaves that table
            // as it was loaded.
            foreach (CrystalDecisions.CrystalReports.Engine.Table table in tables)
            {
                try
                {
                    if (logOnInfo.TableName.StartsWith("ResultNet") && !String.IsNullOrEmpty(year))
                    {
                        logOnInfo.TableName = "ResultNet" + year;
                    }
                    if (logOnInfo.TableName.StartsWith("Results") && !String.IsNullOrEmpty(year) && !String.IsNullOrEmpty(month))
                    {
                        logOnInfo.TableName = "Results" + year + month;
                    }
                    if (logOnInfo.TableName.StartsWith("TimeAttendance") && !String.IsNullOrEmpty(year) && !String.IsNullOrEmpty(month))
                    {
                        logOnInfo.TableName = "TimeAttendance" + year + month;
                    }
                    else if (logOnInfo.TableName.StartsWith("TimeAttend") && !String.IsNullOrEmpty(year) && !String.IsNullOrEmpty(month))
                    {
                        logOnInfo.TableName = "TimeAttend" + year + month;
                    }

                    // Takes the table's own logon info, puts the chosen connection on it and
                    // applies it, so every table reads from the same server as the document.
                    logOnInfo = table.LogOnInfo;
                    logOnInfo.ConnectionInfo = connectionInfo;
                    table.LogOnInfo.ConnectionInfo = connectionInfo;

                    table.ApplyLogOnInfo(logOnInfo);

                    // Period tables are stored per year, or per year and month. With year text Y
                    // and month "03", a Results table is pointed at dbo.ResultsY03.
                    if (table.Location.StartsWith("ResultNet") && !String.IsNullOrEmpty(year))
                    {
                        table.Location = "dbo.ResultNet" + year;
                    }
                    if (table.Location.StartsWith("Results") && !String.IsNullOrEmpty(year) && !String.IsNullOrEmpty(month))
                    {
                        table.Location = "dbo.Results" + year + month;
                    }
                    // TimeAttendance is tested before TimeAttend, and chained with else. Reversing
                    // the order would let a TimeAttendance table match the shorter prefix and
                    // become dbo.TimeAttend plus the period.
                    if (table.Location.StartsWith("TimeAttendance") && !String.IsNullOrEmpty(year) && !String.IsNullOrEmpty(month))
                    {
                        table.Location = "dbo.TimeAttendance" + year + month;
                    }
                    else if (table.Location.StartsWith("TimeAttend") && !String.IsNullOrEmpty(year) && !String.IsNullOrEmpty(month))
                    {
                        table.Location = "dbo.TimeAttend" + year + month;
                    }

                    // Compared after renaming; only these two exact locations mark the report as
                    // employee-based.
                    if (table.Location == "Employees" || table.Location == "EmployeesAndExtend")
                    {
                        isRequierEmployeeCode = true;
                    }
                }
                catch (Exception)
                {
                    continue;
                }
            }


            var formulaFields = reportFile.DataDefinition.FormulaFields;
            // Every formula in the report is offered to GetFormulaField, and only the names it
            // recognises with a value are overwritten.
            foreach (FormulaFieldDefinition formulaFieldDefinition in formulaFields)
            {
                string formulaName = formulaFieldDefinition.Name;
                bool isValueOverride;
                string overrideValue = GetFormulaField(formulaField, formulaName, formulaFieldDefinition.Text, out isValueOverride);

                if (isValueOverride) formulaFieldDefinition.Text = overrideValue;
            }

            /*
              employeid: 1000 -> the max id  
              2016 employee among 13 thousands
              take the report with employee code
              take user right employees >> {x in y}
              value of y count/1000
              we make y one time only 
             */
            if (isRequierEmployeeCode && (isEmployeePrivilege | isFinancialPrivilege))
            {
                List<int> emps = new List<int>();

                // The extra 1 makes room for the current user's own code, which is appended below.
                // 999 permitted employees give 1.0 and one block; 1000 give 1.001 and two blocks.
                int empCount = CommonHelper.CurrentUser.UserEmployees.Count + 1;
                double countY = Math.Round(((double)empCount / 1000), 3);
                emps = CommonHelper.CurrentUser.UserEmployees;

                // Financial reports filter by the full-option employee list instead of the regular
                // one.
                if (isFinancialPrivilege)
                {
                    countY = Math.Round(((double)CommonHelper.CurrentUser.UserEmployeesFullOption.Count / 1000), 3);
                    emps = CommonHelper.CurrentUser.UserEmployeesFullOption;
                }

                emps.Add(CommonHelper.CurrentUser.EmployeeCode.GetValueOrDefault());

                string empCodeQuery = " ( ";
                // The loop runs once for each started block of 1000 codes, with i as the block
                // index, and joins the block tests with "or". For example, 2499 permitted
                // employees plus the user's own code give 2.5, so three tests of 1000, 1000 and
                // 500 codes.
                for (int i = 0; i < countY; i++)
                {
                    if (i != 0) empCodeQuery += " or ";
                    List<int> emp = emps.Skip(i * 1000).Take(1000).ToList();
                    string empParam = string.Join(",", emp);
                    string tempQuery = " {Employees.EmployeeCode} in [" + empParam + "]";
                    empCodeQuery += tempQuery;
                }
                empCodeQuery += "  )";

                // An empty selection becomes just the employee filter.
                if (String.IsNullOrEmpty(SelectionFormula))
                    SelectionFormula += empCodeQuery;
                else if (!IsEnclosedFormula(SelectionFormula))
                {
                    reportFile.Close();
                    return new ReportDocument();
                }
                else
                    SelectionFormula = "(" + Environment.NewLine + SelectionFormula + Environment.NewLine + ") and " + empCodeQuery;
            }

            // Crystal applies this formula when the report reads its data, so it is the only row
            // filter the document carries.
            reportFile.RecordSelectionFormula = SelectionFormula;

            #endregion Data File

            return reportFile;
        }

        /// <summary>
        /// Checks whether a Crystal formula's parentheses balance, ignoring characters inside
        /// quotes, {field} references and // line comments. "({A} = ')') or {B} = 2" ends at depth
        /// 0 with no open quote and returns true. "{A} = 1) or (true" drops below zero at the first
        /// ")" and returns false.
        /// </summary>
        private static bool IsEnclosedFormula(string formula)
        {
            int depth = 0;
            char quote = '\0';
            for (int i = 0; i < formula.Length; i++)
            {
                char c = formula[i];
                if (quote != '\0')
                {
                    if (c == quote) quote = '\0';
                    continue;
                }
                if (c == '\'' || c == '"') quote = c;
                else if (c == '{')
                {
                    // Field names may hold parentheses or quotes, so the scan jumps to the closing
                    // brace; a missing brace returns false.
                    int end = formula.IndexOf('}', i);
                    if (end < 0) return false;
                    i = end;
                }
                else if (c == '/' && i + 1 < formula.Length && formula[i + 1] == '/')
                {
                    // A // comment runs to the end of the line; with no newline after it, the rest
                    // of the text is ignored.
                    int end = formula.IndexOf('\n', i);
                    if (end < 0) break;
                    i = end;
                }
                else if (c == '(') depth++;
                else if (c == ')' && --depth < 0) return false;
            }
            // An unclosed quote or an unclosed "(" both make the result false.
            return depth == 0 && quote == '\0';
        }

        /// <summary>
        /// Returns the replacement text for a report formula name and sets isValueOverride.
        /// Company, Cond, MySort, Notes, UserName, ImageLogo and the parameterized fields override
        /// only when the model value is non-empty. GroupBy, MyGroup, MyGroupName, MyName and
        /// SeparatePage are returned as they stand, even when null or empty.
        /// </summary>
        private static string GetFormulaField(FormulaFieldModel formulaField, string formulaName, string oldValue, out bool isValueOverride)
        {
            isValueOverride = true;

            if (formulaName == FormulaCompany && !String.IsNullOrEmpty(formulaField.Company))
            {
                return formulaField.Company;
            }
            else if (formulaName == FormulaGroupBy)
            {
                return formulaField.GroupBy;
            }
            else if (formulaName == FormulaMyGroup)
            {
                return formulaField.MyGroup;
            }
            else if (formulaName == FormulaMyGroupName)
            {
                return formulaField.MyGroupName;
            }
            else if (formulaName == FormulaMyName)
            {
                return formulaField.MyName;
            }
            else if (formulaName == FormulaCond && !String.IsNullOrEmpty(formulaField.Cond))
            {
                return formulaField.Cond;
            }
            else if (formulaName == FormulaMySort && !String.IsNullOrEmpty(formulaField.MySort))
            {
                return formulaField.MySort;
            }
            else if (formulaName == FormulaNotes && !String.IsNullOrEmpty(formulaField.Notes))
            {
                return formulaField.Notes;
            }
            else if (formulaName == FormulaSeparatePage)
            {
                return formulaField.SeparatePage;
            }
            else if (formulaName == FormulaUserName && !String.IsNullOrEmpty(formulaField.UserName))
            {
                return formulaField.UserName;
            }
            else if (formulaName == FormulaImageLogo && !String.IsNullOrEmpty(formulaField.ImageLogo))
            {
                return formulaField.ImageLogo;
            }
            //used on parameterized reports
            else if (formulaName == FormulaBirthMonth && !String.IsNullOrEmpty(formulaField.BirthMonth))
            {
                return formulaField.BirthMonth;
            }
            else if (formulaName == FormulaStartDate && !String.IsNullOrEmpty(formulaField.StartDate))
            {
                return formulaField.StartDate;
            }
            else if (formulaName == FormulaEndDate && !String.IsNullOrEmpty(formulaField.EndDate))
            {
                return formulaField.EndDate;
            }
            else if (formulaName == FormulaMyMonth && !String.IsNullOrEmpty(formulaField.MyMonth))
            {
                return formulaField.MyMonth;
            }
            else if (formulaName == FormulaMyYear && !String.IsNullOrEmpty(formulaField.MyYear))
            {
                return formulaField.MyYear;
            }
            else if (formulaName == FormulaMonth2 && !String.IsNullOrEmpty(formulaField.Month2))
            {
                return formulaField.Month2;
            }
            else if (formulaName == FormulaYear2 && !String.IsNullOrEmpty(formulaField.Year2))
            {
                return formulaField.Year2;
            }

            // Reached only when no name matched with a usable value, so the report keeps its own
            // formula text.
            isValueOverride = false;
            return oldValue;

        }

        /// <summary>
        /// Looks up the report by name through a query parameter. No row, or a NULL IsFinancial,
        /// yields false.
        /// </summary>
        public static bool CheckIsFinancialReport(string reportName)
        {
            string query = "SELECT IsFinancial FROM ReportValidation WHERE ReportName = @ReportName";
            var parameters = new Dictionary<string, object> { { "ReportName", reportName } };
            var result = DapperDataLayer.Query<bool?>(AppBranchProperties.BranchAppConnection, query, parameters).FirstOrDefault();

            return result.GetValueOrDefault();
        }
    }
}
