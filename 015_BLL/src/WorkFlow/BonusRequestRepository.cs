using System;
using Models.Base;
using BLL.Base;

namespace BLL.WorkFlow
{
    public partial class BonusRequestRepository : BaseRepository, IDisposable
    {
        public BonusRequestRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public void Dispose()
        {
        }
    }
}
