using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using Dapper;
using Models.Appraisal;
using Models.Base;

namespace BLL.Appraisal
{
    /// <summary>
    /// The evaluation status screen's calculation of the evaluations' calculated parts before they are closed: the
    /// staff's (subordinates') part of the managers' evaluations and the attendance points.
    /// </summary>
    public class EvaluationRepositry
    {
        private readonly string _connectionString;

        public EvaluationRepositry(string connectionString, Languages language, TimeZoneInfo timeZoneInfo, string userName)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// For each of the evaluations (EmployeeEvaluationCode) of the period of the type, the evaluated employee's
        /// staff's average result in the period becomes the result of the evaluation's calculated categories (the
        /// category's share of it); an employee with no evaluated staff keeps what he has.
        /// </summary>
        public void CalcStaffIncentiveByEvaluationPeriodCode(List<int> employeeEvaluationCodes, int evaluationTypeCode, int evaluationPeriodCode)
        {
            if (employeeEvaluationCodes == null || employeeEvaluationCodes.Count == 0)
                return;
            using (var connection = new SqlConnection(_connectionString))
            {
                foreach (var code in employeeEvaluationCodes)
                {
                    var staffAverage = connection.ExecuteScalar<decimal?>("SELECT AVG(s.Percentage) FROM EmployeeEvaluation s INNER JOIN Employee e ON e.EmployeeCode = s.EmployeeCode " +
                        "INNER JOIN EmployeeEvaluation m ON m.EmployeeEvaluationCode = @code WHERE e.DirectManger = m.EmployeeCode AND s.EvaluationTypeCode = @evaluationTypeCode " +
                        "AND s.EvaluationPeriodCode = @evaluationPeriodCode AND s.Percentage IS NOT NULL", new { code, evaluationTypeCode, evaluationPeriodCode });
                    if (staffAverage == null)
                        continue;
                    connection.Execute("UPDATE ec SET ec.ActualPercentage = ROUND(@staffAverage * ISNULL(ec.TargetPercentage, 100) / 100, 4) FROM EmployeeEvaluationCategory ec " +
                        "INNER JOIN AppraisalCategory ac ON ac.AppraisalCategoryCode = ec.AppraisalCategoryCode WHERE ec.EmployeeEvaluationCode = @code AND ISNULL(ac.IsCalculated, 0) = 1",
                        new { staffAverage, code });
                }
            }
        }

        /// <summary>Calculates again the attendance points of the period of the type (CalculateAttendancePointAppService).</summary>
        public void ProcessAttendanceByEvaluationPeriodCode(List<int> employeeEvaluationCodes, int evaluationTypeCode, int evaluationPeriodCode)
        {
            if (employeeEvaluationCodes == null || employeeEvaluationCodes.Count == 0)
                return;
            new CalculateAttendancePointAppService().CalculateAttendancePoint(_connectionString,
                new TimeAttendanceEvaluationModel { EvaluationTypeCode = evaluationTypeCode, EvaluationPeriodCode = evaluationPeriodCode });
        }
    }
}
