using Models.Base;

namespace BLL.WorkFlow
{
    public partial class LoanRequestSignatureRepository : WorkFlowSignatureRepositoryBase
    {
        public LoanRequestSignatureRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        protected override string SignatureTable => "WF_LoanRequestSignature";

        protected override string SignerColumn => "UserId";
    }
}
