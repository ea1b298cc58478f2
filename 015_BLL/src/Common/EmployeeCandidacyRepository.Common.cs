using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Personal;
using Dapper;
using Models.Common;
using Models.Personal;

namespace BLL.Common
{
    public partial class EmployeeCandidacyRepository
    {
        /// <summary>
        /// The active employees of the search that the section may still put forward in the candidacy setup:
        /// none once the section holds the candidacy type's most candidates, else those not yet put forward in the setup.
        /// </summary>
        public List<EmployeeModel> GetEmployeeForCandidacy(EmployeeSearch search, CandidacyTypeModel candidacyType, int candidacySetupCode, string section, string country)
        {
            List<int> putForward;
            int sectionCount;
            using (var connection = new SqlConnection(ConnectionString))
            {
                putForward = connection.Query<int>(
                    "SELECT EmpCode FROM EmployeeCandidacy WHERE CandidacySetupCode = @candidacySetupCode", new { candidacySetupCode }).ToList();
                sectionCount = connection.ExecuteScalar<int>(
                    "SELECT COUNT(1) FROM EmployeeCandidacy WHERE CandidacySetupCode = @candidacySetupCode " +
                    "AND (@section IS NULL OR @section = '' OR SectionCode = @section)", new { candidacySetupCode, section });
            }
            if (candidacyType != null && candidacyType.MaxCandidatesCount > 0 && sectionCount >= candidacyType.MaxCandidatesCount)
                return new List<EmployeeModel>();

            return new EmployeeRepository(ConnectionString, LanguageId).GetEmployees(search, country)
                .Where(p => !putForward.Contains(p.EmployeeCode)).ToList();
        }
    }
}
