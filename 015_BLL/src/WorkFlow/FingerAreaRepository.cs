using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Personal;

namespace BLL.WorkFlow
{
    /// <summary>Employees chosen by organisation unit for the fingerprint areas and the closing exceptions screens.
    /// Partial: an area adds its own members in its own file.</summary>
    public partial class FingerAreaRepository : BaseRepository, IDisposable
    {
        public FingerAreaRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public void Dispose()
        {
        }
    }
}
