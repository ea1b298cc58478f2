using System.Collections.Generic;
using System.Data.SqlClient;
using Dapper;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    public partial class NewHireRequestSignatureRepository
    {
        /// <summary>Inserts a request's signatories as the request screen writes them (OperationResult: rows inserted).</summary>
        public void AddRange(List<NewHireRequestSignatureModel> signatures)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "INSERT INTO WF_NewHireRequestSignature (NewHireRequestCode, StepNumber, UserCode, UserTypeCode, Approved, Turn) " +
                    "VALUES (@NewHireRequestCode, @StepNumber, @UserCode, @UserTypeCode, @Approved, @Turn)", signatures);
            }
        }

        public List<NewHireRequestSignatureModel> GetNewHireRequestSignatures(int newHireRequestCode) => GetAllByIdz(new List<int> { newHireRequestCode });
    }
}
