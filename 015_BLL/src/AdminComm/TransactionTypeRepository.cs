using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.AdminComm;
using Models.Base;

namespace BLL.AdminComm
{
    /// <summary>The types of the transactions (table AC_TransactionType); the users and groups are given the types they may handle.</summary>
    public class TransactionTypeRepository : AdminCommTableRepository<TransactionTypeModel>
    {
        public TransactionTypeRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        protected override string Table => "AC_TransactionType";

        protected override string CodeColumn => "TransactionTypeCode";

        /// <summary>-1 given to a group, -2 to a user, -4 used by an employee's track.</summary>
        protected override (string Table, string Column, int Result)[] UsedBy => new[]
        {
            ("AC_SecurityGroupTransType", "TransactionTypeCode", -1),
            ("AC_SecurityUserTransType", "TransactionTypeCode", -2),
            ("AC_EmployeeTrack", "TransactionTypeCode", -4)
        };

        public List<TransactionTypeModel> GetTransactionTypes() => GetAllByName();

        /// <summary>The types the employee's user is given.</summary>
        public List<TransactionTypeModel> GetTransactionTypes(int employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TransactionTypeModel>(Select + "WHERE " + CodeColumn + " IN (SELECT t.TransactionTypeCode FROM AC_SecurityUserTransType t " +
                    "INNER JOIN SecurityUser u ON u.SecurityUserCode = t.SecurityUserCode WHERE u.EmployeeCode = @employeeCode) ORDER BY " + NameColumn, new { employeeCode }).ToList();
            }
        }
    }
}
