using System.Collections.Generic;

namespace Models.WorkFlow
{
    public partial class RequestSearch
    {
        /// <summary>The sections the user may see (LoggedUser.UserSections).</summary>
        public List<string> SrchUserSections { get; set; }
    }
}
