using System.Linq;
using Models.Common;

namespace BLL.Common
{
    public partial class LookupRepository
    {
        /// <summary>The promotion reason the appraisal's annual increases are saved under (the first marked ForAppraisal); an empty reason when none is.</summary>
        public PromotionReasonModel GetPromotionResonForApparisal()
        {
            return Lookup<PromotionReasonModel>("PromotionReasonCode", "PromotionReason", "ForAppraisal = 1").FirstOrDefault() ?? new PromotionReasonModel();
        }
    }
}
