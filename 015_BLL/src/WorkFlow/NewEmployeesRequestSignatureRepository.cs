using Models.Base;

namespace BLL.WorkFlow
{
    public partial class NewEmployeesRequestSignatureRepository : WorkFlowSignatureRepositoryBase
    {
        public NewEmployeesRequestSignatureRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        protected override string SignatureTable => "WF_NewEmployeesRequestSignature";
    }
}
