using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Common;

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

        /// <summary>
        /// The job levels (table Level). Name holds the text the kind asks for: the code; the code and the name;
        /// both names; or (the default) the name in the language. Arabic_Name is the Arabic name as stored.
        /// </summary>
        public List<LevelModel> GetLevels(Languages language, DropDownTextKinds textKind = DropDownTextKinds.None)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<LevelModel>("SELECT LevelCode, Name, Arabic_Name FROM Level ORDER BY LevelCode")
                    .Select(p => new LevelModel { LevelCode = p.LevelCode, Arabic_Name = p.Arabic_Name, Name = Text(p, language, textKind) })
                    .ToList();
            }
        }

        private static string Text(LevelModel level, Languages language, DropDownTextKinds textKind)
        {
            var name = language == Languages.Arabic ? level.Arabic_Name : level.Name;
            switch (textKind)
            {
                case DropDownTextKinds.Code:
                case DropDownTextKinds.Codes:
                    return level.LevelCode.ToString();
                case DropDownTextKinds.TextWithCode:
                case DropDownTextKinds.NameWithCode:
                case DropDownTextKinds.NameAndCode:
                case DropDownTextKinds.NameCode:
                case DropDownTextKinds.IdAndName:
                case DropDownTextKinds.FullTextId:
                case DropDownTextKinds.ARWithCode:
                    return level.LevelCode + " - " + name;
                case DropDownTextKinds.ArabicAndEnglish:
                    return level.Arabic_Name + " / " + level.Name;
                default:
                    return name;
            }
        }

        public void Dispose()
        {
        }
    }
}
