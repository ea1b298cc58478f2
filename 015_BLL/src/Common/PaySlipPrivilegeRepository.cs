using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    /// <summary>
    /// The pay slip privileges of the users (tables PaySlipPrivilege and PaySlipPrivilegeLevels) on SQL Server,
    /// with Dapper.
    /// </summary>
    public class PaySlipPrivilegeRepository : BaseRepository
    {
        public PaySlipPrivilegeRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>
        /// The salary types a privilege covers, named in the language of the current thread's culture.
        /// </summary>
        public static List<SalaryTypeModel> GetSalaryTypes()
        {
            bool arabic = Thread.CurrentThread.CurrentCulture.Name == "ar";
            return new List<SalaryTypeModel>
            {
                new SalaryTypeModel { SalaryTypeCode = 1, Name = arabic ? "الكل" : "All" },
                new SalaryTypeModel { SalaryTypeCode = 2, Name = arabic ? "نقدي" : "Cash" },
                new SalaryTypeModel { SalaryTypeCode = 3, Name = arabic ? "بنكي" : "Bank" }
            };
        }

        /// <summary>
        /// The user's privilege with its levels, or null when the user has none.
        /// </summary>
        public PaySlipPrivilegeModel GetByUserCode(int securityUserCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var model = connection.QueryFirstOrDefault<PaySlipPrivilegeModel>(
                    "SELECT PaySlipPrivilegeId, SecurityUserCode, SalaryTypeCode, CreationDate, CreatedBy, ModifyDate, ModifyBy FROM PaySlipPrivilege WHERE SecurityUserCode = @securityUserCode",
                    new { securityUserCode });
                if (model != null)
                {
                    model.PaySlipPrivilegeLevels = connection.Query<PaySlipPrivilegeLevelsModel>(
                        "SELECT PaySlipPrivilegeId, LevelCode FROM PaySlipPrivilegeLevels WHERE PaySlipPrivilegeId = @PaySlipPrivilegeId",
                        new { model.PaySlipPrivilegeId }).ToList();
                }
                return model;
            }
        }

        /// <summary>
        /// Adds the privilege with the given levels in one transaction; returns the rows written.
        /// </summary>
        public int SavePaySlipPrivilege(List<PaySlipPrivilegeLevelsModel> levels, PaySlipPrivilegeModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    int id = connection.ExecuteScalar<int>(
                        "INSERT INTO PaySlipPrivilege (SecurityUserCode, SalaryTypeCode, CreationDate, CreatedBy) VALUES (@SecurityUserCode, @SalaryTypeCode, @CreationDate, @CreatedBy); " +
                        "SELECT CAST(SCOPE_IDENTITY() AS int);", model, transaction);
                    int written = 1 + InsertLevels(connection, transaction, id, levels);
                    transaction.Commit();
                    model.PaySlipPrivilegeId = id;
                    OperationResult = written;
                    return written;
                }
            }
        }

        /// <summary>
        /// Updates the privilege and replaces its levels in one transaction; returns the rows written.
        /// </summary>
        public int EditPaySlipPrivilege(PaySlipPrivilegeModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    int written = connection.Execute(
                        "UPDATE PaySlipPrivilege SET SalaryTypeCode = @SalaryTypeCode, ModifyDate = @ModifyDate, ModifyBy = @ModifyBy WHERE PaySlipPrivilegeId = @PaySlipPrivilegeId",
                        model, transaction);
                    connection.Execute("DELETE FROM PaySlipPrivilegeLevels WHERE PaySlipPrivilegeId = @PaySlipPrivilegeId", model, transaction);
                    written += InsertLevels(connection, transaction, model.PaySlipPrivilegeId, model.PaySlipPrivilegeLevels);
                    transaction.Commit();
                    OperationResult = written;
                    return written;
                }
            }
        }

        private static int InsertLevels(SqlConnection connection, SqlTransaction transaction, int paySlipPrivilegeId, List<PaySlipPrivilegeLevelsModel> levels)
        {
            int written = 0;
            foreach (var level in levels ?? new List<PaySlipPrivilegeLevelsModel>())
            {
                written += connection.Execute("INSERT INTO PaySlipPrivilegeLevels (PaySlipPrivilegeId, LevelCode) VALUES (@paySlipPrivilegeId, @LevelCode)",
                    new { paySlipPrivilegeId, level.LevelCode }, transaction);
            }
            return written;
        }
    }
}
