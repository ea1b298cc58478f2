using Models.Base;

namespace BLL.WorkFlow
{
    public class CasualRequestSignatureRepository : WorkFlowSignatureRepositoryBase
    {
        public CasualRequestSignatureRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        protected override string SignatureTable => "WF_CasualRequestSignature";
    }
}
