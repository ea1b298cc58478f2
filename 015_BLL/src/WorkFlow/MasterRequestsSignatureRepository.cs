using Models.Base;

namespace BLL.WorkFlow
{
    public partial class MasterRequestsSignatureRepository : MasterRequestsRepository
    {
        public MasterRequestsSignatureRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        protected override string SignatureTable => "WF_MasterRequestsSignature";
    }
}
