using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Appraisal;
using Models.Base;

namespace BLL.Appraisal
{
    public partial interface IAppraisalCategoryDepartmentAppService
    {
        List<AppraisalCategoryDepartmentModel> GetAllByDepartment(Languages language, string departmentCode);
        List<AppraisalCategoryDepartmentModel> GetAppraisalCategoryDepartmentLst(string departmentCode);
        int SaveRange(List<AppraisalCategoryDepartmentModel> categoryDepartments);
    }

    /// <summary>
    /// The appraisal categories a department's employees are evaluated in, each with its share of the result
    /// (table AppraisalCategoryDepartment).
    /// </summary>
    public partial class AppraisalCategoryDepartmentAppService : IAppraisalCategoryDepartmentAppService
    {
        protected static SqlConnection OpenConnection() => new SqlConnection(AppBranchProperties.BranchAppConnection);

        /// <summary>Every appraisal category, marked selected (with its percentage) when the department has it.</summary>
        public List<AppraisalCategoryDepartmentModel> GetAllByDepartment(Languages language, string departmentCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<AppraisalCategoryDepartmentModel>("SELECT d.AppraisalCategoryDepartmentCode, @departmentCode AS DepartmentCode, c.AppraisalCategoryCode, " +
                    (language == Languages.Arabic ? "c.Arabic_Name" : "c.Name") + " AS AppraisalCategoryName, d.Percentage, " +
                    "CAST(CASE WHEN d.AppraisalCategoryDepartmentCode IS NULL THEN 0 ELSE 1 END AS bit) AS IsSelected " +
                    "FROM AppraisalCategory c LEFT JOIN AppraisalCategoryDepartment d ON d.AppraisalCategoryCode = c.AppraisalCategoryCode AND d.DepartmentCode = @departmentCode " +
                    "ORDER BY c.AppraisalCategoryCode", new { departmentCode }).ToList();
            }
        }

        public List<AppraisalCategoryDepartmentModel> GetAppraisalCategoryDepartmentLst(string departmentCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<AppraisalCategoryDepartmentModel>("SELECT AppraisalCategoryDepartmentCode, DepartmentCode, AppraisalCategoryCode, Percentage, CAST(1 AS bit) AS IsSelected " +
                    "FROM AppraisalCategoryDepartment WHERE DepartmentCode = @departmentCode ORDER BY AppraisalCategoryCode", new { departmentCode }).ToList();
            }
        }

        /// <summary>Replaces the department's categories (the department of the list's rows) with the selected ones; the rows written.</summary>
        public int SaveRange(List<AppraisalCategoryDepartmentModel> categoryDepartments)
        {
            if (categoryDepartments == null || categoryDepartments.Count == 0)
                return 0;
            var departmentCode = categoryDepartments[0].DepartmentCode;
            int rows = 0;
            using (var connection = OpenConnection())
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    connection.Execute("DELETE FROM AppraisalCategoryDepartment WHERE DepartmentCode = @departmentCode", new { departmentCode }, transaction);
                    foreach (var category in categoryDepartments.Where(c => c.IsSelected))
                        rows += connection.Execute("INSERT INTO AppraisalCategoryDepartment (DepartmentCode, AppraisalCategoryCode, Percentage) VALUES (@departmentCode, @AppraisalCategoryCode, @Percentage)",
                            new { departmentCode, category.AppraisalCategoryCode, category.Percentage }, transaction);
                    transaction.Commit();
                }
            }
            return rows;
        }
    }
}
