using Models.Base;

namespace BLL.WorkFlow
{
    public partial class NewHireRequestSignatureRepository : WorkFlowSignatureRepositoryBase
    {
        public NewHireRequestSignatureRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        protected override string SignatureTable => "WF_NewHireRequestSignature";
    }
}
