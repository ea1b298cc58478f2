using System.Collections.Generic;
using System.Linq;

namespace BLL.Common
{
    /// <summary>The users of a group as the administrative communications' privilege screens take them.</summary>
    public partial class SecurityUserRepository
    {
        /// <summary>The codes of the active users of the location in the group.</summary>
        public List<int> GetUsersByGroup(int? locationCode, int groupCode) =>
            GetUsersByGroup(locationCode, (int?)groupCode).Where(u => u.SecurityUserCode.HasValue).Select(u => u.SecurityUserCode.Value).ToList();

        /// <summary>The codes of the active users of the location in the groups.</summary>
        public List<int> GetUsersByGroupIdz(int? locationCode, List<int> groups) =>
            (groups ?? new List<int>()).SelectMany(g => GetUsersByGroup(locationCode, g)).Distinct().ToList();
    }
}
