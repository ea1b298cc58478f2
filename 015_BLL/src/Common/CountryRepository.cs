using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;

namespace BLL.Common
{
    /// <summary>
    /// The countries (table Country), read with Dapper. The class is partial: an area that needs more of it
    /// adds its own part.
    /// </summary>
    public partial class CountryRepository : BaseRepository, IDisposable
    {
        public CountryRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>Every country, its name in the repository's language, for a drop-down list.</summary>
        public List<LookupModel> GetCountries()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<LookupModel>("SELECT CountryCode AS LookupCode, " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") +
                    " AS LookupName FROM Country ORDER BY LookupName").ToList();
            }
        }

        public void Dispose()
        {
        }
    }
}
