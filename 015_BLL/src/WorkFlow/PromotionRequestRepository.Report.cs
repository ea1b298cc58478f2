using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    public partial class PromotionRequestRepository
    {
        private string ReportSelect =>
            "SELECT p.PromotionRequestCode, p.EmployeeCode, " + (LanguageId == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName, " +
            "p.LocationCode, p.EffectDate, p.EffectDateHijri, p.Closed ";

        /// <summary>The promotion request as its printed report shows it: one row.</summary>
        public List<ReportPromotionRequestModel> GetPromotionReportDetails(int promotionRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ReportPromotionRequestModel>(ReportSelect +
                    "FROM WF_PromotionRequest p INNER JOIN Employee e ON e.EmployeeCode = p.EmployeeCode WHERE p.PromotionRequestCode = @promotionRequestCode",
                    new { promotionRequestCode }).DefaultIfEmpty(new ReportPromotionRequestModel { PromotionRequestCode = promotionRequestCode }).ToList();
            }
        }

        /// <summary>The promotion request with its salary items, old and new amount: one row an item.</summary>
        public List<ReportPromotionRequestModel> GetPromotionReportSalaryDetails(int promotionRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ReportPromotionRequestModel>(ReportSelect +
                    ", " + (LanguageId == Languages.Arabic ? "s.Arabic_Name" : "s.Name") + " AS SalaryItemName, d.OldAmount, d.NewAmount " +
                    "FROM WF_PromotionRequest p INNER JOIN Employee e ON e.EmployeeCode = p.EmployeeCode " +
                    "LEFT JOIN WF_PromotionRequestDetail d ON d.PromotionRequestCode = p.PromotionRequestCode LEFT JOIN Basis s ON s.BandCode = d.BandCode " +
                    "WHERE p.PromotionRequestCode = @promotionRequestCode ORDER BY d.BandCode",
                    new { promotionRequestCode }).DefaultIfEmpty(new ReportPromotionRequestModel { PromotionRequestCode = promotionRequestCode }).ToList();
            }
        }
    }
}
