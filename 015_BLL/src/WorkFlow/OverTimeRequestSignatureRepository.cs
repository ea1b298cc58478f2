using Models.Base;

namespace BLL.WorkFlow
{
    public partial class OverTimeRequestSignatureRepository : WorkFlowSignatureRepositoryBase
    {
        public OverTimeRequestSignatureRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        protected override string SignatureTable => "WF_OverTimeRequestSignature";
    }
}
