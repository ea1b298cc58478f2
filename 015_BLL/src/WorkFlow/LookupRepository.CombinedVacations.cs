using System.Data.SqlClient;
using Dapper;
using Models.Personal;

namespace BLL.WorkFlow
{
    public partial class LookupRepository
    {
        /// <summary>The vacation type's kind (VacationCollectCode: 1 annual, 2 day off, 3 holiday, 4 fourth); 0 when it has none.</summary>
        public byte GetVacationCollectCode(byte vacationTypeId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return (byte)connection.ExecuteScalar<int>("SELECT ISNULL(MAX(VacationCollectCode), 0) FROM VacationType WHERE VacationCode = @vacationTypeId", new { vacationTypeId = (int)vacationTypeId });
            }
        }

        public VacationTypeModel GetVacationType(byte vacationTypeId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<VacationTypeModel>("SELECT VacationCode, Name, Arabic_Name, VacationCollectCode FROM VacationType WHERE VacationCode = @vacationTypeId",
                    new { vacationTypeId = (int)vacationTypeId });
            }
        }
    }
}
