using System;
using Models.Base;
using BLL.Base;

namespace BLL.WorkFlow
{
    public partial class PromotionRequestRepository : BaseRepository, IDisposable
    {
        public PromotionRequestRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public void Dispose()
        {
        }
    }
}
