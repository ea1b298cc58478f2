using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>The fingerprint areas (table FingerArea) and their corners (table FingerAreaPoint: FingerAreaCode, Longitude, Latitude).</summary>
    public partial class FingerAreaRepository
    {
        private const string SelectArea = "SELECT FingerAreaCode, Name, Arabic_Name, FingerAreaRegionCode, SerialNo, AreaCode, ShortName, CostCenter, IsVisible, " +
            "CreatedBy, CreationDate, ModifiedBy, ModificationDate FROM FingerArea ";

        public List<FingerAreaModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<FingerAreaModel>(SelectArea + "ORDER BY FingerAreaCode").ToList();
            }
        }

        /// <summary>The area with its corners in their order; null when there is none.</summary>
        public FingerAreaModel GetById(int fingerAreaCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var area = connection.QueryFirstOrDefault<FingerAreaModel>(SelectArea + "WHERE FingerAreaCode = @fingerAreaCode", new { fingerAreaCode });
                if (area != null)
                    area.FingerAreaPoints = connection.Query<FingerAreaPointModel>("SELECT FingerAreaPointCode, FingerAreaCode, Longitude, Latitude FROM FingerAreaPoint " +
                        "WHERE FingerAreaCode = @fingerAreaCode ORDER BY FingerAreaPointCode", new { fingerAreaCode }).ToList();
                if (area != null)
                    area.FingerAreaProjectDetails = connection.Query<FingerAreaProjectDetailModel>("SELECT FingerAreaCode, FingerAreaProjectsCode FROM FingerAreaProjectDetail " +
                        "WHERE FingerAreaCode = @fingerAreaCode ORDER BY FingerAreaProjectDetailCode", new { fingerAreaCode }).ToList();
                return area;
            }
        }
    }
}
