using System.Collections.Generic;
using System.Linq;
using Dapper;
using Models.Appraisal;
using Models.Base;
using SSTArchitectureBase.Paging;

namespace BLL.Appraisal
{
    public interface ICurvelevelAppService
    {
        PagingResult<AppraisallevelModel> GetAll(QuickSearchModel search, Languages language, PagingRequest paging);
        List<AppraisallevelModel> GetAll(Languages language);
        List<AppraisallevelModel> GetAllByCodes(List<int> codes);
        AppraisallevelModel GetById(int id);
        int CheckOverlapAndPercentage(List<int> appraisallevelCodes);
        int Save(AppraisallevelModel model);
        int Remove(int id);
    }

    /// <summary>
    /// The levels of the evaluation curve (table Appraisallevel): each level covers a range of the evaluation
    /// percentage (MinValuePercentage..MaxValuePercentage) and takes at most MaxEmployeePercentage of the employees.
    /// </summary>
    public class CurvelevelAppService : AppraisalTableService<AppraisallevelModel>, ICurvelevelAppService
    {
        public CurvelevelAppService() : base("Appraisallevel", "AppraisallevelCode")
        {
        }

        public List<AppraisallevelModel> GetAll(Languages language)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<AppraisallevelModel>(Select(language) + "ORDER BY MinValuePercentage").ToList();
            }
        }

        public List<AppraisallevelModel> GetAllByCodes(List<int> codes)
        {
            if (codes == null || codes.Count == 0)
                return new List<AppraisallevelModel>();
            return GetList("AppraisallevelCode IN @codes", new { codes }, "MinValuePercentage");
        }

        /// <summary>
        /// Checks the levels chosen for one curve: 0 when they are right; -1 a range outside 1..100 (or reversed),
        /// -2 two ranges overlap, -3 the employees' shares do not add up to 100, -4 the ranges leave part of 1..100 uncovered.
        /// </summary>
        public int CheckOverlapAndPercentage(List<int> appraisallevelCodes)
        {
            var levels = GetAllByCodes(appraisallevelCodes).OrderBy(l => l.MinValuePercentage).ToList();
            if (levels.Any(l => l.MinValuePercentage < 1 || l.MaxValuePercentage > 100 || l.MinValuePercentage > l.MaxValuePercentage))
                return -1;
            for (int i = 1; i < levels.Count; i++)
                if (levels[i].MinValuePercentage <= levels[i - 1].MaxValuePercentage)
                    return -2;
            if (levels.Sum(l => l.MaxEmployeePercentage ?? 0) != 100)
                return -3;
            if (levels.Count == 0 || levels[0].MinValuePercentage > 1 || levels[levels.Count - 1].MaxValuePercentage < 100)
                return -4;
            for (int i = 1; i < levels.Count; i++)
                if (levels[i].MinValuePercentage > levels[i - 1].MaxValuePercentage + 1)
                    return -4;
            return 0;
        }
    }
}
