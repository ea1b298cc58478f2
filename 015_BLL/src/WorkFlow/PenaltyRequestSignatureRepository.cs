using Models.Base;

namespace BLL.WorkFlow
{
    public partial class PenaltyRequestSignatureRepository : WorkFlowSignatureRepositoryBase
    {
        public PenaltyRequestSignatureRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        protected override string SignatureTable => "WF_PenaltyRequestSignature";
    }
}
