using System.Collections.Generic;
using System.Linq;
using BLL.Common;
using Models.BasicData;

namespace BLL.WorkFlow
{
    public partial class NewHireRequestRepository
    {
        /// <summary>The conditions the position asks of its candidates (PositionCondition), as the job's details page shows them.</summary>
        public List<PositionConditionModel> GetNewHirePositionCondition(string positionCode, int? newHireRequestCode)
        {
            return new ConditionRepository(ConnectionString, LanguageId).GetPositionConditionToJob(positionCode).Where(p => p.IsSelected).ToList();
        }
    }
}
