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
    /// The SkillType table on SQL Server, read and written with Dapper. DisplayName is the name in the
    /// repository's language.
    /// </summary>
    public class SkillTypeRepository : BaseRepository, IRepository<SkillTypeModel, int>
    {
        public SkillTypeRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string Select
        {
            get
            {
                return "SELECT SkillTypeCode, Name, Arabic_Name, " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") +
                    " AS DisplayName, CreatedBy, CreationDate, ModifiedBy, ModificationDate FROM SkillType ";
            }
        }

        public List<SkillTypeModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SkillTypeModel>(Select + "ORDER BY SkillTypeCode").ToList();
            }
        }

        /// <summary>
        /// The skill types for a drop-down list, ordered by their name in the repository's language.
        /// </summary>
        public List<SkillTypeModel> GetSkillType()
        {
            return GetAll().OrderBy(p => p.DisplayName).ToList();
        }

        /// <summary>
        /// The code and the name in the repository's language of every skill type.
        /// </summary>
        public List<SkillTypeModel> GetAllDisplyName()
        {
            return GetAll().Select(p => new SkillTypeModel { SkillTypeCode = p.SkillTypeCode, DisplayName = p.DisplayName }).ToList();
        }

        /// <summary>
        /// True when an employee's skill is recorded under this type, so it may not be deleted.
        /// </summary>
        public bool CheckIfUseInEmployeeSkill(int skillTypeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM EmployeeSkill WHERE SkillTypeCode = @skillTypeCode", new { skillTypeCode }) > 0;
            }
        }

        public SkillTypeModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<SkillTypeModel>(Select + "WHERE SkillTypeCode = @id", new { id });
            }
        }

        public int Add(SkillTypeModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>(
                    "INSERT INTO SkillType (Name, Arabic_Name, CreatedBy, CreationDate) VALUES (@Name, @Arabic_Name, @CreatedBy, @CreationDate); " +
                    "SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        public void Edit(SkillTypeModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE SkillType SET Name = @Name, Arabic_Name = @Arabic_Name, ModifiedBy = @ModifiedBy, ModificationDate = @ModificationDate " +
                    "WHERE SkillTypeCode = @SkillTypeCode", model);
            }
        }

        public void Delete(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("DELETE FROM SkillType WHERE SkillTypeCode = @id", new { id });
            }
        }

        public void Dispose()
        {
        }
    }
}
