using Models.Base;

namespace BLL.WorkFlow
{
    public partial class OverTimeSymphonyRequestSignatureRepository : WorkFlowSignatureRepositoryBase
    {
        public OverTimeSymphonyRequestSignatureRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        protected override string SignatureTable => "WF_OverTimeSymphonyRequestSignature";
    }
}
