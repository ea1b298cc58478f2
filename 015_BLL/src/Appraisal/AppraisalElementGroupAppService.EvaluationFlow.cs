using System.Collections.Generic;
using System.Linq;
using Dapper;
using Models.Appraisal;
using Models.Base;

namespace BLL.Appraisal
{
    public partial interface IAppraisalElementGroupAppService
    {
        List<AppraisalElementGroupModel> GetElementGroupByCodes(Languages language, List<int> appraisalElementGroupCodes);
    }

    public partial class AppraisalElementGroupAppService
    {
        /// <summary>The groups of the codes, each named in the language (AppraisalElementGroupName).</summary>
        public List<AppraisalElementGroupModel> GetElementGroupByCodes(Languages language, List<int> appraisalElementGroupCodes)
        {
            var codes = (appraisalElementGroupCodes ?? new List<int>()).Where(c => c > 0).Distinct().ToList();
            if (codes.Count == 0)
                return new List<AppraisalElementGroupModel>();
            using (var connection = OpenConnection())
            {
                return connection.Query<AppraisalElementGroupModel>("SELECT AppraisalElementGroupCode, Name, Arabic_Name, " + (language == Languages.Arabic ? "Arabic_Name" : "Name") +
                    " AS AppraisalElementGroupName FROM AppraisalElementGroup WHERE AppraisalElementGroupCode IN @codes ORDER BY AppraisalElementGroupCode", new { codes }).ToList();
            }
        }
    }
}
