using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Base;

namespace BLL.Appraisal
{
    /// <summary>
    /// What the annual increase and the annual work incentive share: each employee evaluated in the period of the
    /// evaluation type gets the level of the curve his evaluation percentage falls in, and an amount of his basic
    /// salary at that level's percentage (IncreasePercentage or IncentivePercentage of Appraisallevel), rounded to
    /// the decimal places the branch set. The results are kept per type, period and curve in the service's table.
    /// </summary>
    public abstract class CurveCalculationService<TModel> where TModel : class
    {
        protected CurveCalculationService(string table, string key, string levelPercentageColumn)
        {
            Table = table;
            Key = key;
            LevelPercentageColumn = levelPercentageColumn;
        }

        protected string Table { get; }

        protected string Key { get; }

        protected string LevelPercentageColumn { get; }

        protected static SqlConnection OpenConnection(string connectionString = null) => new SqlConnection(connectionString ?? AppBranchProperties.BranchAppConnection);

        private const string Where = "EvaluationTypeCode = @evaluationTypeCode AND EvaluationPeriodCode = @evaluationPeriodCode AND CurveCode = @curveCode";

        public bool CheckIfCalForEvaluationTypeIsSaved(int evaluationTypeCode, int evaluationPeriodCode, int curveCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM " + Table + " WHERE " + Where, new { evaluationTypeCode, evaluationPeriodCode, curveCode }) > 0;
            }
        }

        /// <summary>Whether the saved results were already sent on as a request (AddRequest).</summary>
        public bool CheckIfAddRequestBefor(int evaluationTypeCode, int evaluationPeriodCode, int curveCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM " + Table + " WHERE " + Where + " AND AddRequest = 1", new { evaluationTypeCode, evaluationPeriodCode, curveCode }) > 0;
            }
        }

        public List<TModel> GetCalcAnnualWorkByEvaluationType(int evaluationTypeCode, int evaluationPeriodCode, int curveCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<TModel>("SELECT * FROM " + Table + " WHERE " + Where + " ORDER BY EmployeeCode", new { evaluationTypeCode, evaluationPeriodCode, curveCode }).ToList();
            }
        }

        /// <summary>The saved results, with the employees' and levels' names in the language.</summary>
        protected List<TModel> GetSaved(Languages language, int evaluationTypeCode, int evaluationPeriodCode, int curveCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<TModel>("SELECT r.*, " + (language == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName, " +
                    (language == Languages.Arabic ? "l.Arabic_Name" : "l.Name") + " AS AppraisallevelName FROM " + Table + " r " +
                    "INNER JOIN Employee e ON e.EmployeeCode = r.EmployeeCode LEFT JOIN Appraisallevel l ON l.AppraisallevelCode = r.AppraisallevelCode " +
                    "WHERE r.EvaluationTypeCode = @evaluationTypeCode AND r.EvaluationPeriodCode = @evaluationPeriodCode AND r.CurveCode = @curveCode ORDER BY r.EmployeeCode",
                    new { evaluationTypeCode, evaluationPeriodCode, curveCode }).ToList();
            }
        }

        /// <summary>One evaluated employee with his evaluation percentage, basic salary and the level of the curve he falls in.</summary>
        protected class EvaluatedEmployee
        {
            public int EmployeeCode { get; set; }
            public string EmployeeName { get; set; }
            public decimal EvaluationPercentage { get; set; }
            public decimal? BasicSalary { get; set; }
            public int? AppraisallevelCode { get; set; }
            public string AppraisallevelName { get; set; }
            public decimal? LevelPercentage { get; set; }
        }

        /// <summary>The employees evaluated in the period of the type, each placed on the curve; the amount is rounded to maxDecPlaces.</summary>
        protected List<EvaluatedEmployee> Calculate(string connectionString, Languages language, int evaluationTypeCode, int evaluationPeriodCode, int curveCode, int maxDecPlaces,
            out Func<EvaluatedEmployee, decimal?> amount)
        {
            var places = Math.Max(0, Math.Min(maxDecPlaces, 28));
            amount = e => e.BasicSalary == null || e.LevelPercentage == null ? (decimal?)null : Math.Round(e.BasicSalary.Value * e.LevelPercentage.Value / 100m, places);
            using (var connection = OpenConnection(connectionString))
            {
                return connection.Query<EvaluatedEmployee>("SELECT ee.EmployeeCode, " + (language == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName, " +
                    "ISNULL(SUM(ec.ActualPercentage), 0) AS EvaluationPercentage, e.BasicSalary, l.AppraisallevelCode, " +
                    (language == Languages.Arabic ? "l.Arabic_Name" : "l.Name") + " AS AppraisallevelName, l." + LevelPercentageColumn + " AS LevelPercentage " +
                    "FROM EmployeeEvaluation ee INNER JOIN Employee e ON e.EmployeeCode = ee.EmployeeCode " +
                    "LEFT JOIN EmployeeEvaluationCategory ec ON ec.EmployeeEvaluationCode = ee.EmployeeEvaluationCode " +
                    "OUTER APPLY (SELECT TOP 1 al.* FROM CurveDetail cd INNER JOIN Appraisallevel al ON al.AppraisallevelCode = cd.AppraisallevelCode " +
                    "    WHERE cd.CurveCode = @curveCode AND (SELECT ISNULL(SUM(x.ActualPercentage), 0) FROM EmployeeEvaluationCategory x WHERE x.EmployeeEvaluationCode = ee.EmployeeEvaluationCode) " +
                    "    BETWEEN al.MinValuePercentage AND al.MaxValuePercentage) l " +
                    "WHERE ee.EvaluationTypeCode = @evaluationTypeCode AND ee.EvaluationPeriodCode = @evaluationPeriodCode " +
                    "GROUP BY ee.EmployeeCode, e.English_Name, e.Arabic_Name, e.BasicSalary, l.AppraisallevelCode, l.Name, l.Arabic_Name, l." + LevelPercentageColumn + " ORDER BY ee.EmployeeCode",
                    new { evaluationTypeCode, evaluationPeriodCode, curveCode }).ToList();
            }
        }

        /// <summary>Adds the results (first save) or updates the saved ones by their key; the rows written.</summary>
        protected int SaveRows(List<TModel> rows, bool isUpdate, string[] columns)
        {
            using (var connection = OpenConnection())
            {
                if (isUpdate)
                    return rows.Sum(r => connection.Execute("UPDATE " + Table + " SET " + string.Join(", ", columns.Where(c => c != "CreatedBy" && c != "CreationDate").Select(c => c + " = @" + c)) +
                        " WHERE " + Key + " = @" + Key, r));
                return rows.Sum(r => connection.Execute("INSERT INTO " + Table + " (" + string.Join(", ", columns.Where(c => c != "ModifiedBy" && c != "ModificationDate")) + ") VALUES (" +
                    string.Join(", ", columns.Where(c => c != "ModifiedBy" && c != "ModificationDate").Select(c => "@" + c)) + ")", r));
            }
        }
    }
}
