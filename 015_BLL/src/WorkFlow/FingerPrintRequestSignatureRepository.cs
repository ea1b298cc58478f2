using Models.Base;

namespace BLL.WorkFlow
{
    public partial class FingerPrintRequestSignatureRepository : WorkFlowSignatureRepositoryBase
    {
        public FingerPrintRequestSignatureRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        protected override string SignatureTable => "WF_FingerPrintRequestSignature";
    }
}
