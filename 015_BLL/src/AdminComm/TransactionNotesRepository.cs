using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.AdminComm;
using Models.Base;

namespace BLL.AdminComm
{
    /// <summary>The users' notes on the transactions (table AC_TransactionNotes), with Dapper. A user reads only the notes the user wrote.</summary>
    public class TransactionNotesRepository : BaseRepository, IDisposable
    {
        public TransactionNotesRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string Select => "SELECT n.TransactionNoteCode, n.TransactionCode, n.SourcePage, n.Note, n.CreatedBy, " +
            (LanguageId == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " AS CreatedByName, n.CreationDate, n.CreationDateHijri " +
            "FROM AC_TransactionNotes n LEFT JOIN SecurityUser u ON u.SecurityUserCode = n.CreatedBy LEFT JOIN Employee e ON e.EmployeeCode = u.EmployeeCode ";

        public List<TransactionNotesModel> GetTransactionNotes(int transactionCode, int userCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TransactionNotesModel>(Select + "WHERE n.TransactionCode = @transactionCode AND n.CreatedBy = @userCode ORDER BY n.CreationDate DESC",
                    new { transactionCode, userCode }).ToList();
            }
        }

        public TransactionNotesModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<TransactionNotesModel>(Select + "WHERE n.TransactionNoteCode = @id", new { id });
            }
        }

        public int Add(TransactionNotesModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>("INSERT INTO AC_TransactionNotes (TransactionCode, SourcePage, Note, CreatedBy, CreationDate, CreationDateHijri) " +
                    "VALUES (@TransactionCode, @SourcePage, @Note, @CreatedBy, @CreationDate, @CreationDateHijri); SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        /// <summary>Changes the note's text; only its writer's note is changed.</summary>
        public void Edit(TransactionNotesModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE AC_TransactionNotes SET Note = @Note WHERE TransactionNoteCode = @TransactionNoteCode AND CreatedBy = @CreatedBy", model);
            }
        }

        public void Dispose()
        {
        }
    }
}
