using Models.Base;

namespace BLL.WorkFlow
{
    /// <summary>The signatures of the vacation requests (one row a vacation, WF_VacationRequest). Partial: each screen adds its members.</summary>
    public partial class VacationRequestSignatureRepository : WorkFlowSignatureRepositoryBase
    {
        public VacationRequestSignatureRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        protected override string SignatureTable => "WF_VacationRequestSignature";
    }
}
