using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    public partial class NewEmployeesRequestSignatureRepository
    {
        /// <summary>The signatures of a new-employees request, in step order.</summary>
        public List<NewEmployeesRequestSignatureModel> GetNewEmployeesRequestSignatures(int newEmployeesRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<NewEmployeesRequestSignatureModel>(
                    "SELECT * FROM " + SignatureTable + " WHERE NewEmployeesRequestCode = @newEmployeesRequestCode ORDER BY StepNumber",
                    new { newEmployeesRequestCode }).ToList();
            }
        }
    }
}
