using Models.Base;

namespace BLL.WorkFlow
{
    public partial class CompensationRequestFinalDayRestSignatureRepository : WorkFlowSignatureRepositoryBase
    {
        public CompensationRequestFinalDayRestSignatureRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        protected override string SignatureTable => "WF_CompensationRequestFinalDayRestSignature";
    }
}
