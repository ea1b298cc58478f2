using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    /// <summary>
    /// The EmployeeSkill table on SQL Server, read and written with Dapper. An employee holds each skill
    /// type once.
    /// </summary>
    public class EmployeeSkillRepository : BaseRepository, IRepository<EmployeeSkillModel, int>
    {
        public EmployeeSkillRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string Select
        {
            get
            {
                string name = LanguageId == Languages.Arabic ? "Arabic_Name" : "Name";
                return "SELECT s.EmployeeSkillCode, s.EmployeeCode, e." + (name == "Name" ? "English_Name" : name) + " AS EmployeeName, s.SkillTypeCode, t." + name + " AS SkillTypeName, s.Notes, " +
                    "s.CreatedBy, s.CreationDate, s.ModifiedBy, s.ModificationDate FROM EmployeeSkill s " +
                    "INNER JOIN SkillType t ON t.SkillTypeCode = s.SkillTypeCode LEFT JOIN Employee e ON e.EmployeeCode = s.EmployeeCode ";
            }
        }

        private List<EmployeeSkillModel> Query(string where, object param)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeSkillModel>(Select + where, param).ToList();
            }
        }

        public List<EmployeeSkillModel> GetAll()
        {
            return Query("ORDER BY s.EmployeeSkillCode DESC", null);
        }

        /// <summary>
        /// The employee's skills, as the employee's profile shows them.
        /// </summary>
        public List<EmployeeSkillModel> GetEmployeeSkillByEmployeeCode(int employeeCode)
        {
            return Query("WHERE s.EmployeeCode = @employeeCode ORDER BY s.EmployeeSkillCode DESC", new { employeeCode });
        }

        /// <summary>
        /// The skills the user recorded.
        /// </summary>
        public List<EmployeeSkillModel> GetAllBycurentUser(int userCode)
        {
            return Query("WHERE s.CreatedBy = @userCode ORDER BY s.EmployeeSkillCode DESC", new { userCode });
        }

        /// <summary>
        /// The employee's skills that the user recorded (what the audit log records after an add).
        /// </summary>
        public List<EmployeeSkillModel> GetAllEmployeeLog(int createdBy, int employeeCode)
        {
            return Query("WHERE s.CreatedBy = @createdBy AND s.EmployeeCode = @employeeCode ORDER BY s.EmployeeSkillCode", new { createdBy, employeeCode });
        }

        public EmployeeSkillModel GetById(int id)
        {
            return Query("WHERE s.EmployeeSkillCode = @id", new { id }).FirstOrDefault();
        }

        /// <summary>
        /// -1 when the employee already holds this skill type (another row than this one), else 1. Fills
        /// the skill type's name for the message.
        /// </summary>
        public int ValidateAddEmployeeSkills(EmployeeSkillModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return Validate(connection, model);
            }
        }

        private int Validate(SqlConnection connection, EmployeeSkillModel model)
        {
            int same = connection.ExecuteScalar<int>(
                "SELECT COUNT(1) FROM EmployeeSkill WHERE EmployeeCode = @EmployeeCode AND SkillTypeCode = @SkillTypeCode " +
                "AND EmployeeSkillCode <> ISNULL(@EmployeeSkillCode, 0)", model);
            if (same == 0) return 1;
            model.SkillTypeName = connection.ExecuteScalar<string>(
                "SELECT " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") + " FROM SkillType WHERE SkillTypeCode = @SkillTypeCode", model);
            return -1;
        }

        public int Add(EmployeeSkillModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>(
                    "INSERT INTO EmployeeSkill (EmployeeCode, SkillTypeCode, Notes, CreatedBy, CreationDate) " +
                    "VALUES (@EmployeeCode, @SkillTypeCode, @Notes, @CreatedBy, @CreationDate); SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        /// <summary>
        /// Saves the skill; OperationResult is -1 when the employee already holds the new skill type.
        /// </summary>
        public void Edit(EmployeeSkillModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                if (Validate(connection, model) == -1)
                {
                    OperationResult = -1;
                    return;
                }
                OperationResult = connection.Execute(
                    "UPDATE EmployeeSkill SET EmployeeCode = @EmployeeCode, SkillTypeCode = @SkillTypeCode, Notes = @Notes, " +
                    "ModifiedBy = @ModifiedBy, ModificationDate = @ModificationDate WHERE EmployeeSkillCode = @EmployeeSkillCode", model);
            }
        }

        public void Delete(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("DELETE FROM EmployeeSkill WHERE EmployeeSkillCode = @id", new { id });
            }
        }

        public void Dispose()
        {
        }
    }
}
