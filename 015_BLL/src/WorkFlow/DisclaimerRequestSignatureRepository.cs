using Models.Base;

namespace BLL.WorkFlow
{
    public partial class DisclaimerRequestSignatureRepository : WorkFlowSignatureRepositoryBase
    {
        public DisclaimerRequestSignatureRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        protected override string SignatureTable => "WF_DisclaimerRequestSignature";
    }
}
