using Models.Base;

namespace BLL.WorkFlow
{
    public partial class CompensationRequestForADayOfRestSignatureRepository : WorkFlowSignatureRepositoryBase
    {
        public CompensationRequestForADayOfRestSignatureRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        protected override string SignatureTable => "WF_CompensationRequestForADayOfRestSignature";
    }
}
