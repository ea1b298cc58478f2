using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Common;
using SSTArchitectureBase.Paging;

namespace BLL.Common
{
    /// <summary>The location screen's part: the user's locations with their logos a page at a time, and the logo's update.</summary>
    public partial class LocationRepository
    {
        /// <summary>The locations of these codes (the user's), or those whose names hold the quick search, a page at a time.</summary>
        public PagingResult<LocationModel> GetLocationsAccessWithLogo(QuickSearchModel search, PagingRequest paging, List<int> locationCodes)
        {
            bool quick = search != null && search.IsQuickSearch && !string.IsNullOrWhiteSpace(search.SrchQuickSearch);
            string where = "WHERE LocationCode IN @locationCodes " + (quick ? "AND (Name LIKE @text OR Arabic_Name LIKE @text) " : string.Empty);
            int take = paging != null && paging.PageSize > 0 ? paging.PageSize : int.MaxValue;
            int skip = paging != null && paging.PageSize > 0 ? (Math.Max(paging.Page, 1) - 1) * paging.PageSize : 0;
            var parameters = new { locationCodes = locationCodes ?? new List<int>(), text = "%" + (quick ? search.SrchQuickSearch.Trim() : string.Empty) + "%", skip, take };
            using (var connection = new SqlConnection(ConnectionString))
            {
                return new PagingResult<LocationModel>
                {
                    Count = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM Location " + where, parameters),
                    Items = connection.Query<LocationModel>("SELECT LocationCode, Name, Arabic_Name, LocationLogo FROM Location " + where +
                        "ORDER BY LocationCode OFFSET @skip ROWS FETCH NEXT @take ROWS ONLY", parameters).ToList()
                };
            }
        }

        public void UpdateLocationLogo(byte locationCode, string locationLogo)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE Location SET LocationLogo = @locationLogo WHERE LocationCode = @locationCode", new { locationCode, locationLogo });
            }
        }
    }
}
