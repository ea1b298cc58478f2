using System.Data.SqlClient;
using Dapper;
using Models.Base;

namespace BLL.ConsolidatedDashboard
{
    /// <summary>The branch screen's part: the rooms count a hotel client keeps on each branch.</summary>
    public partial class BranchRepository
    {
        /// <summary>The rows the last save touched.</summary>
        public int OperationResult { get; set; }

        /// <summary>True when the client is a hotel (column IsHotel of table Client), so its branches have rooms.</summary>
        public bool IsHotel()
        {
            using (var connection = new SqlConnection(_appConnectionString))
            {
                return connection.ExecuteScalar<bool?>("SELECT IsHotel FROM Client WHERE ClientCode = @clientCode", new { clientCode = _clientCode }) ?? false;
            }
        }

        /// <summary>Saves the branch's rooms count; the number of rows saved.</summary>
        public int EditRoomsCount(BranchModel model)
        {
            using (var connection = new SqlConnection(_appConnectionString))
            {
                OperationResult = connection.Execute("UPDATE Branch SET RoomsCount = @RoomsCount WHERE BranchId = @BranchId AND ClientCode = @clientCode",
                    new { model.RoomsCount, model.BranchId, clientCode = _clientCode });
                return OperationResult;
            }
        }
    }
}
