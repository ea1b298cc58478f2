using Models.Base;

namespace BLL.WorkFlow
{
    public partial class AirTicketRequestSignatureRepository : WorkFlowSignatureRepositoryBase
    {
        public AirTicketRequestSignatureRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        protected override string SignatureTable => "WF_AirTicketRequestSignature";
    }
}
