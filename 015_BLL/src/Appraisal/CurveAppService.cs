using System.Collections.Generic;
using System.Linq;
using Dapper;
using Models.Appraisal;
using Models.Base;
using SSTArchitectureBase.Paging;

namespace BLL.Appraisal
{
    public interface ICurveAppService
    {
        PagingResult<CurveModel> GetAll(QuickSearchModel search, Languages language, PagingRequest paging);
        List<CurveModel> GetAllCurve();
        CurveModel GetById(int id);
        List<CurveDetailModel> GetCurvedlevels(int curveCode);
        bool levelExistInCurve(int appraisallevelCode);
        int Save(CurveModel model);
        int Remove(int id);
    }

    /// <summary>The evaluation curves (table Curve) and the levels each is made of (table CurveDetail).</summary>
    public class CurveAppService : AppraisalTableService<CurveModel>, ICurveAppService
    {
        public CurveAppService() : base("Curve", "CurveCode")
        {
        }

        public List<CurveModel> GetAllCurve() => GetList();

        public List<CurveDetailModel> GetCurvedlevels(int curveCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.Query<CurveDetailModel>("SELECT CurveDetailCode, CurveCode, AppraisallevelCode FROM CurveDetail WHERE CurveCode = @curveCode ORDER BY CurveDetailCode",
                    new { curveCode }).ToList();
            }
        }

        public bool levelExistInCurve(int appraisallevelCode)
        {
            using (var connection = OpenConnection())
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM CurveDetail WHERE AppraisallevelCode = @appraisallevelCode", new { appraisallevelCode }) > 0;
            }
        }

        /// <summary>Saves the curve, then replaces its levels with the model's Curvedlevels.</summary>
        public override int Save(CurveModel model)
        {
            var result = base.Save(model);
            if (result > 0 && model.Curvedlevels != null)
            {
                using (var connection = OpenConnection())
                {
                    connection.Execute("DELETE FROM CurveDetail WHERE CurveCode = @CurveCode", new { model.CurveCode });
                    foreach (var level in model.Curvedlevels)
                        connection.Execute("INSERT INTO CurveDetail (CurveCode, AppraisallevelCode) VALUES (@CurveCode, @AppraisallevelCode)",
                            new { model.CurveCode, level.AppraisallevelCode });
                }
            }
            return result;
        }

        public override int Remove(int id)
        {
            using (var connection = OpenConnection())
            {
                connection.Execute("DELETE FROM CurveDetail WHERE CurveCode = @id", new { id });
            }
            return base.Remove(id);
        }
    }
}
