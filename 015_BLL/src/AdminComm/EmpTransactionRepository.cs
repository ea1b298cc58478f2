using System;
using System.Data.SqlClient;
using BLL.Base;
using Dapper;
using Models.AdminComm;
using Models.Base;
using SSTArchitectureBase.Paging;

namespace BLL.AdminComm
{
    /// <summary>The employees' transactions (table AC_EmpTransaction, statuses AC_EmpTransactionStatus) with Dapper. Partial: each screen's members may live in a file of their own.</summary>
    public partial class EmpTransactionRepository : BaseRepository, IDisposable
    {
        /// <summary>The status of a closed employee's transaction.</summary>
        private const int ClosedStatus = 3;

        public EmpTransactionRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string Select =>
            "SELECT t.EmpTransactionCode, t.EmployeeCode, " + (LanguageId == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName, t.TransactionTypeCode, " +
            (LanguageId == Languages.Arabic ? "y.Arabic_Name" : "y.Name") + " AS TransactionTypeName, t.Subject, t.Details, t.TransactionDate, t.TransactionStatusCode, " +
            (LanguageId == Languages.Arabic ? "s.Arabic_Name" : "s.Name") + " AS TransactionStatusName, t.LocationCode, t.CreatedBy, " +
            "t.Details AS Body, t.TransactionDateHijri, t.TransactionStatusCode AS EmpTransactionStatusCode, t.PriorityDegreeCode, " + (LanguageId == Languages.Arabic ? "p.Arabic_Name" : "p.Name") +
            " AS PriorityDegreeName, t.RoutingType, t.TrackCode, t.UserTypeCode, t.CreationDate, t.CreationDateHijri, t.ModifiedBy, t.ModificationDate, t.ModificationDateHijri " +
            "FROM AC_EmpTransaction t LEFT JOIN Employee e ON e.EmployeeCode = t.EmployeeCode LEFT JOIN AC_TransactionType y ON y.TransactionTypeCode = t.TransactionTypeCode " +
            "LEFT JOIN AC_EmpTransactionStatus s ON s.TransactionStatusCode = t.TransactionStatusCode LEFT JOIN AC_PriorityDegree p ON p.PriorityDegreeCode = t.PriorityDegreeCode ";

        /// <summary>
        /// The closed employees' transactions of the location whose type the user is given (AC_SecurityUserTransType), filtered by
        /// the search; newest first.
        /// </summary>
        public PagingResult<EmpTransactionModel> GetEmpArchievedTransactions(EmpTransactionSearch search, PagingRequest paging)
        {
            string query = Select + "WHERE t.TransactionStatusCode = @closed AND (@locationCode IS NULL OR t.LocationCode = @locationCode) " +
                "AND t.TransactionTypeCode IN (SELECT TransactionTypeCode FROM AC_SecurityUserTransType WHERE SecurityUserCode = @userCode) " +
                "AND (@employeeCode IS NULL OR t.EmployeeCode = @employeeCode) AND (@typeCode IS NULL OR t.TransactionTypeCode = @typeCode) " +
                "AND (@fromDate IS NULL OR t.TransactionDate >= @fromDate) AND (@toDate IS NULL OR t.TransactionDate <= @toDate)";
            return AdminCommPaging.Page<EmpTransactionModel>(ConnectionString, query, "TransactionDate DESC", new
            {
                closed = ClosedStatus,
                locationCode = search.SrchLocationCode,
                userCode = search.SrchUserCode,
                employeeCode = search.SrchEmployeeCode,
                typeCode = search.SrchTransactionTypeCode,
                fromDate = search.SrchFromDate,
                toDate = search.SrchToDate
            }, paging);
        }

        /// <summary>The transaction with its files; null when there is none.</summary>
        public EmpTransactionModel GetTransactionDetail(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var model = connection.QueryFirstOrDefault<EmpTransactionModel>(Select + "WHERE t.EmpTransactionCode = @id", new { id });
                if (model != null)
                    model.TransactionFiles = connection.Query<EmpTransactionFileModel>("SELECT EmpTransactionCode, FilePath FROM AC_EmpTransactionFile WHERE EmpTransactionCode = @id ORDER BY FilePath", new { id }).AsList();
                return model;
            }
        }

        public void Dispose()
        {
        }
    }
}
