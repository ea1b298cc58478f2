using System;
using BLL.Base;
using Models.Base;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The new-employees requests (table WF_NewEmployeesRequest). The screen reads and saves them through the workflow API;
    /// the class is partial: a screen adds the direct reads it needs in its own part.
    /// </summary>
    public partial class NewEmployeesRequestRepository : BaseRepository, IDisposable
    {
        public NewEmployeesRequestRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public void Dispose()
        {
        }
    }
}
