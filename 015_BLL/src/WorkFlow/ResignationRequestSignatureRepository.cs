using Models.Base;

namespace BLL.WorkFlow
{
    public partial class ResignationRequestSignatureRepository : WorkFlowSignatureRepositoryBase
    {
        public ResignationRequestSignatureRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        protected override string SignatureTable => "WF_ResignationRequestSignature";
    }
}
