using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    public partial class NewHireRequestRepository
    {
        /// <summary>The request with its signatures in step order; null when there is no such request.</summary>
        public NewHireRequestModel GetNewHireRequestWithSig(int newHireRequestCode)
        {
            return GetNewHireRequestByRequestIdz(new List<int> { newHireRequestCode }).FirstOrDefault();
        }

        /// <summary>The requests with their signatures in step order.</summary>
        public List<NewHireRequestModel> GetNewHireRequestByRequestIdz(List<int> newHireRequestCodes)
        {
            newHireRequestCodes = newHireRequestCodes ?? new List<int>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                var requests = connection.Query<NewHireRequestModel>(
                    Select.Replace("r.Closed,", "r.Closed, r.DepartmentApproval,") + "WHERE r.NewHireRequestCode IN @newHireRequestCodes", new { newHireRequestCodes }).ToList();
                var signatures = connection.Query<NewHireRequestSignatureModel>(
                    "SELECT * FROM WF_NewHireRequestSignature WHERE NewHireRequestCode IN @newHireRequestCodes ORDER BY StepNumber", new { newHireRequestCodes }).ToList();
                requests.ForEach(r => r.NewHireRequestSignatures = signatures.Where(s => s.NewHireRequestCode == r.NewHireRequestCode).ToList());
                return requests;
            }
        }
    }
}
