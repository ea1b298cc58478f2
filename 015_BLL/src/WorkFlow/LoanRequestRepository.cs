using System;
using Models.Base;
using BLL.Base;

namespace BLL.WorkFlow
{
    public partial class LoanRequestRepository : BaseRepository, IDisposable
    {
        public LoanRequestRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public void Dispose()
        {
        }
    }
}
