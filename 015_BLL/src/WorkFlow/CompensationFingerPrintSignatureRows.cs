using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The signature rows of the fingerprint and compensation requests, as their screens write them: one row a signer
    /// (StepNumber, UserId, also in UserCode for the waiting counts); Turn 0 the signer's turn, 2 a later step, 1 signed;
    /// Approved the reply (RequestSignatureReply). The models' keys carry the table's column names.
    /// </summary>
    internal sealed class CompensationFingerPrintSignatureRows
    {
        private readonly string table, key, requestKey, requestTable, statusColumn, extraColumns;

        /// <param name="statusColumn">The request's column the track's outcome goes to (1 approved, else the refusing reply).</param>
        /// <param name="extraColumns">Columns of the signature table beyond the common ones, read and saved with them.</param>
        internal CompensationFingerPrintSignatureRows(string table, string key, string requestKey, string requestTable, string statusColumn, string extraColumns = "")
        {
            this.table = table;
            this.key = key;
            this.requestKey = requestKey;
            this.requestTable = requestTable;
            this.statusColumn = statusColumn;
            this.extraColumns = extraColumns;
        }

        private string Select => "SELECT " + key + ", " + requestKey + ", StepNumber, UserId, ISNULL(Turn, 0) AS Turn, ISNULL(Approved, 0) AS Approved, SignatureComment, " +
                                 "SignatureDate, SignatureTime, SignatureDateHijri" + extraColumns + " FROM " + table + " ";

        internal T GetById<T>(string connectionString, long id)
        {
            using (var connection = new SqlConnection(connectionString))
                return connection.QueryFirstOrDefault<T>(Select + "WHERE " + key + " = @id", new { id });
        }

        internal List<T> GetAllByIdz<T>(string connectionString, IEnumerable<long> requestIds)
        {
            if (!requestIds.Any())
                return new List<T>();
            using (var connection = new SqlConnection(connectionString))
                return connection.Query<T>(Select + "WHERE " + requestKey + " IN @ids ORDER BY " + requestKey + ", StepNumber", new { ids = requestIds.Distinct().ToList() }).ToList();
        }

        /// <summary>Inserts a request's signers (rows: the request key, StepNumber, UserId, Turn, Approved); returns the rows inserted.</summary>
        internal int AddRange<T>(string connectionString, IEnumerable<T> rows)
        {
            using (var connection = new SqlConnection(connectionString))
                return connection.Execute("INSERT INTO " + table + " (" + requestKey + ", StepNumber, UserId, UserCode, Turn, Approved, Closed) " +
                                          "VALUES (@" + requestKey + ", @StepNumber, @UserId, @UserId, @Turn, @Approved, 0)", rows);
        }

        internal void DeleteByRequest(SqlConnection connection, long requestId) =>
            connection.Execute("DELETE FROM " + table + " WHERE " + requestKey + " = @requestId", new { requestId });

        /// <summary>The first row whose turn it is on the request (0 when none).</summary>
        internal long GetFirstSignId(string connectionString, long requestId)
        {
            using (var connection = new SqlConnection(connectionString))
                return connection.ExecuteScalar<long?>("SELECT TOP 1 " + key + " FROM " + table + " WHERE " + requestKey + " = @requestId AND Turn = 0 ORDER BY StepNumber, " + key,
                    new { requestId }) ?? 0;
        }

        internal int GetStepNumber(string connectionString, long id)
        {
            using (var connection = new SqlConnection(connectionString))
                return connection.ExecuteScalar<int?>("SELECT StepNumber FROM " + table + " WHERE " + key + " = @id", new { id }) ?? 0;
        }

        /// <summary>True when a signer of the request has replied.</summary>
        internal bool AnyApproval(SqlConnection connection, long requestId) =>
            connection.ExecuteScalar<int>("SELECT COUNT(1) FROM " + table + " WHERE " + requestKey + " = @requestId AND ISNULL(Approved, 0) <> 0", new { requestId }) > 0;

        /// <summary>
        /// Saves the reply on a row whose turn it is (the model's Approved, SignatureComment, SignatureDate, SignatureTime,
        /// SignatureDateHijri, Turn, UserId and extra columns). A refusal or a send-back closes the open rows and gives the
        /// request that reply; an approval, once no row of its step waits, hands the turn to the next step (its signer comes
        /// back, its row in nextSignId) or, after the last, approves the request. operationResult 0: not the row's turn.
        /// </summary>
        internal int SaveSignature(string connectionString, object model, long requestId, byte approved, out long nextSignId, out int operationResult)
        {
            nextSignId = 0;
            using (var connection = new SqlConnection(connectionString))
            {
                string extraSet = string.Concat(extraColumns.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries)
                    .Select(c => ", " + c.Trim() + " = @" + c.Trim()));
                operationResult = connection.Execute("UPDATE " + table + " SET Approved = @Approved, SignatureComment = @SignatureComment, SignatureDate = @SignatureDate, " +
                    "SignatureTime = @SignatureTime, SignatureDateHijri = @SignatureDateHijri, Turn = @Turn, UserId = @UserId, Closed = 1" + extraSet +
                    " WHERE " + key + " = @" + key + " AND Turn = 0 AND ISNULL(Closed, 0) = 0", model);
                if (operationResult == 0)
                    return 0;

                var ids = new { requestId };
                if (approved != (byte)RequestSignatureReply.Approved)
                {
                    connection.Execute("UPDATE " + table + " SET Closed = 1 WHERE " + requestKey + " = @requestId", ids);
                    connection.Execute("UPDATE " + requestTable + " SET " + statusColumn + " = @approved WHERE " + requestKey + " = @requestId", new { requestId, approved });
                    return 0;
                }

                if (connection.ExecuteScalar<int>("SELECT COUNT(1) FROM " + table + " WHERE " + requestKey + " = @requestId AND Turn = 0 AND ISNULL(Closed, 0) = 0", ids) > 0)
                    return 0;
                var next = connection.QueryFirstOrDefault("SELECT TOP 1 " + key + " AS Id, UserId, StepNumber FROM " + table +
                                                          " WHERE " + requestKey + " = @requestId AND Turn = 2 ORDER BY StepNumber, " + key, ids);
                if (next == null)
                {
                    connection.Execute("UPDATE " + requestTable + " SET " + statusColumn + " = @approved WHERE " + requestKey + " = @requestId", new { requestId, approved });
                    return 0;
                }

                connection.Execute("UPDATE " + table + " SET Turn = 0 WHERE " + requestKey + " = @requestId AND Turn = 2 AND StepNumber = @step", new { requestId, step = (int)next.StepNumber });
                nextSignId = (long)next.Id;
                return (int)next.UserId;
            }
        }
    }
}
