using System;
using BLL.Base;
using Models.Base;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The workflow's loan types (the loan type and loan request screens open it). Partial: the loan request screen adds
    /// its reads in its own file.
    /// </summary>
    public partial class LoanTypeRepository : BaseRepository, IDisposable
    {
        public LoanTypeRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public void Dispose()
        {
        }
    }
}
