using System.Collections.Generic;
using Models.Common;

namespace Models.Personal
{
    public partial class ContractModel
    {
        /// <summary>The projects the contract kind is shown for (the contract show configuration screen).</summary>
        public List<ProjectContractModel> ProjectContracts { get; set; } = new List<ProjectContractModel>();
    }
}
