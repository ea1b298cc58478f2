using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Base;

namespace BLL.Recruitment.Services
{
    public interface IRecruitmentLookupService
    {
        List<LookupModel> GetContactTypes();
        List<LookupModel> GetSkillLevels();
    }

    /// <summary>The recruitment drop-down lists of the signed-in branch's database, named in the user's language.</summary>
    public class RecruitmentLookupService : IRecruitmentLookupService
    {
        private static List<LookupModel> Query(string table, string code)
        {
            var name = AppBranchProperties.CurrentLanguage == Languages.Arabic ? "Arabic_Name" : "Name";
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                return connection.Query<LookupModel>("SELECT [" + code + "] AS LookupCode, [" + name + "] AS LookupName, Arabic_Name AS LookupNameAr FROM [" + table + "] ORDER BY [" + code + "]").ToList();
            }
        }

        public List<LookupModel> GetContactTypes() => Query("ContactType", "ContactTypeCode");

        public List<LookupModel> GetSkillLevels() => Query("SkillLevel", "SkillLevelCode");
    }
}
