using Models.Base;

namespace BLL.WorkFlow
{
    public partial class PermissionRequestSignatureRepository : WorkFlowSignatureRepositoryBase
    {
        public PermissionRequestSignatureRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        protected override string SignatureTable => "WF_PermissionRequestSignature";
    }
}
