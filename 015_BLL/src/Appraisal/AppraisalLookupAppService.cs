using System.Collections.Generic;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Appraisal;
using Models.Base;

namespace BLL.Appraisal
{
    public interface IAppraisalLookupAppService
    {
        List<CalculationMethodModel> GetCalculationMethods();
        List<CategoryTypeModel> GetCategoryTypes();
        List<LookupModel> GetElementTypes();
        List<LookupModel> GetEmployeeEvaluationStatus();
    }

    /// <summary>The fixed lists of the appraisal module (calculation methods, category and element types, evaluation statuses).</summary>
    public class AppraisalLookupAppService : IAppraisalLookupAppService
    {
        private static string ConnectionString => AppBranchProperties.BranchAppConnection;

        private static string NameColumn => AppBranchProperties.CurrentLanguage == Languages.Arabic ? "Arabic_Name" : "Name";

        private static List<T> Lookup<T>(string select)
        {
            using (var connection = new System.Data.SqlClient.SqlConnection(ConnectionString))
            {
                return connection.Query<T>(select).ToList();
            }
        }

        public List<CalculationMethodModel> GetCalculationMethods() =>
            Lookup<CalculationMethodModel>("SELECT CalculationMethodCode, Name, Arabic_Name, " + NameColumn + " AS DisplayName FROM CalculationMethod ORDER BY CalculationMethodCode");

        public List<CategoryTypeModel> GetCategoryTypes() =>
            Lookup<CategoryTypeModel>("SELECT CategoryTypeCode, Name, Arabic_Name, " + NameColumn + " AS DisplayName FROM CategoryType ORDER BY CategoryTypeCode");

        public List<LookupModel> GetElementTypes() =>
            Lookup<LookupModel>("SELECT ElementTypeCode AS LookupCode, " + NameColumn + " AS LookupName, Arabic_Name AS LookupNameAr FROM ElementType ORDER BY ElementTypeCode");

        public List<LookupModel> GetEmployeeEvaluationStatus() =>
            Lookup<LookupModel>("SELECT EmployeeEvaluationStatusCode AS LookupCode, " + NameColumn + " AS LookupName, Arabic_Name AS LookupNameAr FROM EmployeeEvaluationStatus ORDER BY EmployeeEvaluationStatusCode");
    }
}
