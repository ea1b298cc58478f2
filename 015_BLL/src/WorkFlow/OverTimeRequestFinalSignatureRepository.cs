using Models.Base;

namespace BLL.WorkFlow
{
    public partial class OverTimeRequestFinalSignatureRepository : WorkFlowSignatureRepositoryBase
    {
        public OverTimeRequestFinalSignatureRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        protected override string SignatureTable => "WF_OverTimeRequestFinalSignature";
    }
}
