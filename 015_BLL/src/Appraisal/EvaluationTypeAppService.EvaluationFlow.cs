using System.Collections.Generic;
using System.Linq;
using Models.Appraisal;
using Models.Base;

namespace BLL.Appraisal
{
    public partial interface IEvaluationTypeAppService
    {
        List<EvaluationPeriodModel> GetOpenEvaluationPeriod(Languages language);
    }

    public partial class EvaluationTypeAppService
    {
        /// <summary>The periods of every type not closed yet that have begun, with their type's name.</summary>
        public List<EvaluationPeriodModel> GetOpenEvaluationPeriod(Languages language)
        {
            var periods = Periods(language, "ISNULL(IsClosed, 0) = 0 AND (PeriodFromDate IS NULL OR PeriodFromDate <= GETDATE())", null);
            var types = GetEvaluationTypeByIdz(periods.Select(p => p.EvaluationTypeCode.GetValueOrDefault()).Distinct().ToList()).ToDictionary(t => t.EvaluationTypeCode.GetValueOrDefault());
            foreach (var period in periods)
                period.EvaluationTypeName = types.TryGetValue(period.EvaluationTypeCode.GetValueOrDefault(), out var type)
                    ? (language == Languages.Arabic ? type.Arabic_Name : type.Name) : null;
            return periods;
        }
    }
}
