using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    public partial class LoanRequestSignatureRepository
    {
        /// <summary>The loan requests waiting for the user's signature (the user's turn, not closed), newest first.</summary>
        public List<LoanRequestModel> GetLoanRequestByUser(RequestSearch searchModel)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<LoanRequestModel>(
                    "SELECT s.LoanRequestSignatureId, l.LoanRequestId, l.EmployeeId, " + (LanguageId == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName, " +
                    "l.LoanTypeCode, " + (LanguageId == Languages.Arabic ? "t.Arabic_Name" : "t.Name") + " AS LoanType, l.LoanAmount, l.NumberOfInstallments, l.RequestDate, " +
                    "l.RequestDateHijri, l.RecordAddDate, l.MainType, l.DepartmentApproval, l.TrackCode " +
                    "FROM WF_LoanRequestSignature s INNER JOIN WF_LoanRequest l ON l.LoanRequestId = s.LoanRequestId " +
                    "INNER JOIN Employee e ON e.EmployeeCode = l.EmployeeId LEFT JOIN WF_LoanType t ON t.LoanTypeCode = l.LoanTypeCode " +
                    "WHERE s.UserId = @SrchUserId AND s.Turn = 0 AND ISNULL(s.Closed, 0) = 0 " +
                    "AND (@SrchEmployeeId IS NULL OR l.EmployeeId = @SrchEmployeeId) ORDER BY l.RecordAddDate DESC",
                    new { searchModel.SrchUserId, searchModel.SrchEmployeeId }).ToList();
            }
        }
    }
}
