using System;
using System.Data.SqlClient;
using BLL.Base;
using Dapper;
using Models.Base;

namespace BLL.WorkFlow
{
    /// <summary>The bonus types (table BonusType). Partial: an area adds its own members in its own file.</summary>
    public partial class BonusTypeRepository : BaseRepository, IDisposable
    {
        public BonusTypeRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The bonus type the annual appraisal's bonuses are saved under (the first marked RelatedToAppraisal), 0 when none is.</summary>
        public int GetBonusTypeCodeRelatedToAppraisal()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>("SELECT TOP 1 BonusTypeCode FROM BonusType WHERE RelatedToAppraisal = 1 ORDER BY BonusTypeCode") ?? 0;
            }
        }

        public void Dispose()
        {
        }
    }
}
