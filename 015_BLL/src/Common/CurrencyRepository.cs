using System;
using System.Data.SqlClient;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    /// <summary>The currencies (table Currency), read with Dapper. PARTIAL: other screens add their members in their own part.</summary>
    public partial class CurrencyRepository : BaseRepository, IDisposable
    {
        public CurrencyRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>One currency by its code; an empty one when there is none.</summary>
        public CurrencyModel GetById(int currencyCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<CurrencyModel>("SELECT CurrencyCode, Name, Arabic_Name, " +
                    (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") + " AS DisplayName FROM Currency WHERE CurrencyCode = @currencyCode",
                    new { currencyCode }) ?? new CurrencyModel();
            }
        }

        public void Dispose()
        {
        }
    }
}
