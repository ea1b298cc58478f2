using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Personal;

namespace BLL.Personal
{
    public partial class EmployeeRepository
    {
        /// <summary>Every salary item (table Basis) a request may give an amount, named in the repository's language.</summary>
        public List<SalaryItemDetailModel> GetAllSalaryDetails()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SalaryItemDetailModel>(
                    "SELECT BandCode, " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") + " AS BandName, IsDeduction FROM Basis ORDER BY BandCode").ToList();
            }
        }
    }
}
