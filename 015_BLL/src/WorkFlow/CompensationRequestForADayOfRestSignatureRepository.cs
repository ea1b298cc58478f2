using Models.Base;

namespace BLL.WorkFlow
{
    public class CompensationRequestForADayOfRestSignatureRepository : WorkFlowSignatureRepositoryBase
    {
        public CompensationRequestForADayOfRestSignatureRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        protected override string SignatureTable => "WF_CompensationRequestForADayOfRestSignature";
    }
}
