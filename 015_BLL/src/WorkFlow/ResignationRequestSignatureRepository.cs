using Models.Base;

namespace BLL.WorkFlow
{
    public class ResignationRequestSignatureRepository : WorkFlowSignatureRepositoryBase
    {
        public ResignationRequestSignatureRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        protected override string SignatureTable => "WF_ResignationRequestSignature";
    }
}
