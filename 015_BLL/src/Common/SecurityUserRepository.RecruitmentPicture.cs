using System.Collections.Generic;
using Models.Common;

namespace BLL.Common
{
    public partial class SecurityUserRepository
    {
        /// <summary>The users of the search with their picture (SecurityUser.UserImage, a data URL; empty when the user has none).</summary>
        public List<SecurityUserModel> GetAllImageForUser(SecurityUserSearch search)
        {
            return GetAll(search);
        }
    }
}
