using Models.Base;

namespace BLL.WorkFlow
{
    public partial class ChangeDayoffRequestSignatureRepository : WorkFlowSignatureRepositoryBase
    {
        public ChangeDayoffRequestSignatureRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        protected override string SignatureTable => "WF_ChangeDayoffRequestSignature";
    }
}
