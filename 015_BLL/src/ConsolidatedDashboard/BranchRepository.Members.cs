using System.Collections.Generic;
using System.Linq;
using Models.Base;

namespace BLL.ConsolidatedDashboard
{
    /// <summary>The client's branches as the consolidated reports and the branch screens ask for them.</summary>
    public partial class BranchRepository
    {
        /// <summary>The codes of all the client's branches: the branches a consolidated report covers when none are chosen.</summary>
        public List<int> GetBranchCodes()
        {
            return GetAll().Where(p => p.BranchCode.HasValue).Select(p => p.BranchCode.Value).ToList();
        }

        /// <summary>The branch with this branch code, or null.</summary>
        public BranchModel GetById(int branchCode)
        {
            return GetAll().FirstOrDefault(p => p.BranchCode == branchCode);
        }

        /// <summary>The client's branches for a drop-down list: code and name in the repository's language.</summary>
        public List<BranchModel> GetBranches()
        {
            return GetAll().Select(p => new BranchModel { BranchId = p.BranchId, BranchCode = p.BranchCode, Name = p.Name }).ToList();
        }

        /// <summary>The client's branches but the one with this branch code.</summary>
        public List<BranchModel> GetBranchesNotEquelCurrent(int branchCode)
        {
            return GetBranches().Where(p => p.BranchCode != branchCode).ToList();
        }
    }
}
