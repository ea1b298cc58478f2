using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Personal;

namespace BLL.Common
{
    public partial class VacationTypeRepository
    {
        /// <summary>The most days of the type an employee may take in a payroll month (column MaxDaysPerMonth); null for no limit.</summary>
        public int? GetMaxDaysPerMonth(int vacationTypeId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>("SELECT MaxDaysPerMonth FROM VacationType WHERE VacationCode = @vacationTypeId", new { vacationTypeId });
            }
        }

        public List<VacationTypeModel> GetVacationTypesByIdz(List<byte> vacationTypeIds)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<VacationTypeModel>("SELECT VacationCode, Name, Arabic_Name, VacationCollectCode FROM VacationType WHERE VacationCode IN @ids",
                    new { ids = vacationTypeIds.Select(v => (int)v).DefaultIfEmpty(-1).ToList() }).ToList();
            }
        }
    }
}
