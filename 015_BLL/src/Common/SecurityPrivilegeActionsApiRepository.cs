using BLL.Base;
using Models.Base;

namespace BLL.Common
{
    /// <summary>
    /// The actions of the web APIs that privileges open (table SecurityPrivilegeActionsApi). The system menu
    /// screen opens it while it generates their script.
    /// </summary>
    public class SecurityPrivilegeActionsApiRepository : BaseRepository
    {
        public SecurityPrivilegeActionsApiRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }
    }
}
