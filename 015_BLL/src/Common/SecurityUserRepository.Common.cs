using System.Collections.Generic;
using Models.Common;

namespace BLL.Common
{
    public partial class SecurityUserRepository
    {
        /// <summary>The user with this code, as a one-item list for the drop-downs (empty when there is none).</summary>
        public List<SecurityUserModel> GetCurrentUser(int userCode)
        {
            var user = GetById(userCode);
            return user == null ? new List<SecurityUserModel>() : new List<SecurityUserModel> { user };
        }
    }
}
