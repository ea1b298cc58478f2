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
    /// The lookup lists of the drop-downs, read with Dapper. The class is partial: an area that needs more
    /// lists adds its own part.
    /// </summary>
    public partial class LookupRepository : BaseRepository, IDisposable
    {
        public LookupRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The job levels (table Level), their text written as the kind asks.</summary>
        public List<LookupModel> GetLevels(Languages language, DropDownTextKinds textKind)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<LookupModel>("SELECT LevelCode AS LookupCode, Name AS LookupName, Arabic_Name AS LookupNameAr FROM Level ORDER BY LevelCode")
                    .Select(p => new LookupModel { LookupCode = p.LookupCode, LookupNameAr = p.LookupNameAr, LookupName = Text(p, language, textKind) })
                    .ToList();
            }
        }

        /// <summary>
        /// The text of a lookup item: its code; its code and name; both names; or its name in the language
        /// (the default).
        /// </summary>
        private static string Text(LookupModel item, Languages language, DropDownTextKinds textKind)
        {
            var name = language == Languages.Arabic ? item.LookupNameAr : item.LookupName;
            switch (textKind)
            {
                case DropDownTextKinds.Code:
                case DropDownTextKinds.Codes:
                    return item.LookupCode.ToString();
                case DropDownTextKinds.TextWithCode:
                case DropDownTextKinds.NameWithCode:
                case DropDownTextKinds.NameAndCode:
                case DropDownTextKinds.NameCode:
                case DropDownTextKinds.IdAndName:
                case DropDownTextKinds.FullTextId:
                case DropDownTextKinds.ARWithCode:
                    return item.LookupCode + " - " + name;
                case DropDownTextKinds.ArabicAndEnglish:
                    return item.LookupNameAr + " / " + item.LookupName;
                default:
                    return name;
            }
        }

        public void Dispose()
        {
        }
    }
}
