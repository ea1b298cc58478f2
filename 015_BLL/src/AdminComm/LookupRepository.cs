using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.AdminComm;

namespace BLL.AdminComm
{
    /// <summary>The lookup lists of the administrative communications (action types, transaction statuses), read with Dapper.</summary>
    public partial class LookupRepository : BaseRepository, IDisposable
    {
        public LookupRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string NameColumn => LanguageId == Languages.Arabic ? "Arabic_Name" : "Name";

        /// <summary>The kinds of action taken on a transaction (table AC_ActionType).</summary>
        public List<LookupModel> GetActionTypes()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<LookupModel>("SELECT ActionTypeCode AS LookupCode, " + NameColumn + " AS LookupName, Arabic_Name AS LookupNameAr FROM AC_ActionType ORDER BY ActionTypeCode").ToList();
            }
        }

        /// <summary>The statuses of a transaction (table AC_TransactionStatus).</summary>
        public List<TransactionStatusModel> GetTransactionStatuses()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TransactionStatusModel>("SELECT TransactionStatusCode, Name, Arabic_Name, " + NameColumn +
                    " AS DisplayName FROM AC_TransactionStatus ORDER BY TransactionStatusCode").ToList();
            }
        }

        /// <summary>The statuses of an employee's transaction (table AC_EmpTransactionStatus).</summary>
        public List<TransactionStatusModel> GetEmpTransactionStatuses()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TransactionStatusModel>("SELECT TransactionStatusCode, Name, Arabic_Name, " + NameColumn +
                    " AS DisplayName FROM AC_EmpTransactionStatus ORDER BY TransactionStatusCode").ToList();
            }
        }

        public void Dispose()
        {
        }
    }
}
