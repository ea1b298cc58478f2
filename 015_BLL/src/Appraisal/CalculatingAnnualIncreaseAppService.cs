using System.Collections.Generic;
using System.Linq;
using Models.Appraisal;
using Models.Base;

namespace BLL.Appraisal
{
    public partial interface ICalculatingAnnualIncreaseAppService
    {
        bool CheckIfCalForEvaluationTypeIsSaved(int evaluationTypeCode, int evaluationPeriodCode, int curveCode);
        bool CheckIfAddRequestBefor(int evaluationTypeCode, int evaluationPeriodCode, int curveCode);
        List<CalculatingAnnualIncreaseModel> GetSaveCalculatingAnnualIncrease(Languages language, int evaluationTypeCode, int evaluationPeriodCode, int curveCode);
        List<CalculatingAnnualIncreaseModel> GetCalculatingAnnualIncrease(string connectionString, Languages language, int evaluationTypeCode, int evaluationPeriodCode, int curveCode, int maxDecPlaces);
        List<CalculatingAnnualIncreaseModel> GetCalcAnnualWorkByEvaluationType(int evaluationTypeCode, int evaluationPeriodCode, int curveCode);
        int Save(List<CalculatingAnnualIncreaseModel> rows, bool isUpdate);
    }

    /// <summary>The annual increase of the evaluated employees (table CalculatingAnnualIncrease), by the levels' IncreasePercentage.</summary>
    public partial class CalculatingAnnualIncreaseAppService : CurveCalculationService<CalculatingAnnualIncreaseModel>, ICalculatingAnnualIncreaseAppService
    {
        public CalculatingAnnualIncreaseAppService() : base("CalculatingAnnualIncrease", "CalculatingAnnualIncreaseCode", "IncreasePercentage")
        {
        }

        public List<CalculatingAnnualIncreaseModel> GetSaveCalculatingAnnualIncrease(Languages language, int evaluationTypeCode, int evaluationPeriodCode, int curveCode) =>
            GetSaved(language, evaluationTypeCode, evaluationPeriodCode, curveCode);

        public List<CalculatingAnnualIncreaseModel> GetCalculatingAnnualIncrease(string connectionString, Languages language, int evaluationTypeCode, int evaluationPeriodCode, int curveCode, int maxDecPlaces)
        {
            var employees = Calculate(connectionString, language, evaluationTypeCode, evaluationPeriodCode, curveCode, maxDecPlaces, out var amount);
            return employees.Select(e => new CalculatingAnnualIncreaseModel
            {
                EvaluationTypeCode = evaluationTypeCode, EvaluationPeriodCode = evaluationPeriodCode, CurveCode = curveCode, EmployeeCode = e.EmployeeCode, EmployeeName = e.EmployeeName,
                EvaluationPercentage = e.EvaluationPercentage, BasicSalary = e.BasicSalary, AppraisallevelCode = e.AppraisallevelCode, AppraisallevelName = e.AppraisallevelName,
                Percentage = e.LevelPercentage, Amount = amount(e)
            }).ToList();
        }

        public int Save(List<CalculatingAnnualIncreaseModel> rows, bool isUpdate) =>
            SaveRows(rows, isUpdate, new[] { "EvaluationTypeCode", "EvaluationPeriodCode", "CurveCode", "EmployeeCode", "EvaluationPercentage", "BasicSalary", "AppraisallevelCode",
                "Percentage", "Amount", "AddRequest", "CreatedBy", "CreationDate", "ModifiedBy", "ModificationDate" });
    }
}
