using System.Collections.Generic;
using System.Linq;
using Models.Appraisal;
using Models.Base;

namespace BLL.Appraisal
{
    public partial interface ICalculationAnnualWorkIncentiveAppService
    {
        bool CheckIfCalForEvaluationTypeIsSaved(int evaluationTypeCode, int evaluationPeriodCode, int curveCode);
        bool CheckIfAddRequestBefor(int evaluationTypeCode, int evaluationPeriodCode, int curveCode);
        List<CalculationAnnualWorkIncentiveModel> GetSavedCalculationAnnualWorkIncentive(Languages language, int evaluationTypeCode, int evaluationPeriodCode, int curveCode);
        List<CalculationAnnualWorkIncentiveModel> GetCalculationAnnualWorkIncentive(string connectionString, Languages language, int evaluationTypeCode, int evaluationPeriodCode, int curveCode, int maxDecPlaces);
        List<CalculationAnnualWorkIncentiveModel> GetCalcAnnualWorkByEvaluationType(int evaluationTypeCode, int evaluationPeriodCode, int curveCode);
        int Save(List<CalculationAnnualWorkIncentiveModel> rows, bool isUpdate);
    }

    /// <summary>The annual work incentive of the evaluated employees (table CalculationAnnualWorkIncentive), by the levels' IncentivePercentage.</summary>
    public partial class CalculationAnnualWorkIncentiveAppService : CurveCalculationService<CalculationAnnualWorkIncentiveModel>, ICalculationAnnualWorkIncentiveAppService
    {
        public CalculationAnnualWorkIncentiveAppService() : base("CalculationAnnualWorkIncentive", "CalculationAnnualWorkIncentiveCode", "IncentivePercentage")
        {
        }

        public List<CalculationAnnualWorkIncentiveModel> GetSavedCalculationAnnualWorkIncentive(Languages language, int evaluationTypeCode, int evaluationPeriodCode, int curveCode) =>
            GetSaved(language, evaluationTypeCode, evaluationPeriodCode, curveCode);

        public List<CalculationAnnualWorkIncentiveModel> GetCalculationAnnualWorkIncentive(string connectionString, Languages language, int evaluationTypeCode, int evaluationPeriodCode, int curveCode, int maxDecPlaces)
        {
            var employees = Calculate(connectionString, language, evaluationTypeCode, evaluationPeriodCode, curveCode, maxDecPlaces, out var amount);
            return employees.Select(e => new CalculationAnnualWorkIncentiveModel
            {
                EvaluationTypeCode = evaluationTypeCode, EvaluationPeriodCode = evaluationPeriodCode, CurveCode = curveCode, EmployeeCode = e.EmployeeCode, EmployeeName = e.EmployeeName,
                EvaluationPercentage = e.EvaluationPercentage, BasicSalary = e.BasicSalary, AppraisallevelCode = e.AppraisallevelCode, AppraisallevelName = e.AppraisallevelName,
                Percentage = e.LevelPercentage, Amount = amount(e)
            }).ToList();
        }

        public int Save(List<CalculationAnnualWorkIncentiveModel> rows, bool isUpdate) =>
            SaveRows(rows, isUpdate, new[] { "EvaluationTypeCode", "EvaluationPeriodCode", "CurveCode", "EmployeeCode", "EvaluationPercentage", "BasicSalary", "AppraisallevelCode",
                "Percentage", "Amount", "AddRequest", "CreatedBy", "CreationDate", "ModifiedBy", "ModificationDate" });
    }
}
