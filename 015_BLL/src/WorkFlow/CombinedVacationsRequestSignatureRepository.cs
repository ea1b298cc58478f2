using System.Linq;
using Models.Base;
using SSTWebClients;

namespace BLL.WorkFlow
{
    public partial class CombinedVacationsRequestSignatureRepository : WorkFlowSignatureRepositoryBase
    {
        public CombinedVacationsRequestSignatureRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        protected override string SignatureTable => "WF_CombinedVacationsRequestSignature";

        /// <summary>
        /// For a general user: the signatures waiting for the user in the client's other branches
        /// (the branches come from the fixed application database, each is counted in its own database).
        /// </summary>
        public int GetCountByUser(int userCode, string clientCode, int selectedBranchId, string appConnectionString)
        {
            var branches = new ErpClientRepository(appConnectionString).GetBranchListByClientCode(clientCode);
            return branches.Where(b => b.BranchId != selectedBranchId && !string.IsNullOrEmpty(b.BranchAppConnection))
                .Sum(b => new CombinedVacationsRequestSignatureRepository(b.BranchAppConnection, LanguageId).GetCountByUser(userCode, 0));
        }
    }
}
