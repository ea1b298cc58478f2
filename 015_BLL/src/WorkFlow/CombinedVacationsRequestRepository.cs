using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>The rows of the vacation requests (table WF_CombinedVacationsRequest). Partial: an area adds its own members in its own file.</summary>
    public partial class CombinedVacationsRequestRepository : BaseRepository, IDisposable
    {
        public CombinedVacationsRequestRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private const string Select = "SELECT CombinedVacationsRequestId, UnitNumber, EmployeeId, FileName FROM WF_CombinedVacationsRequest ";

        public List<CombinedVacationsRequestModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<CombinedVacationsRequestModel>(Select + "ORDER BY UnitNumber, CombinedVacationsRequestId").ToList();
            }
        }

        public List<CombinedVacationsRequestModel> GetVacationsByUnitNumber(double unitNumber)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<CombinedVacationsRequestModel>(Select + "WHERE UnitNumber = @unitNumber ORDER BY CombinedVacationsRequestId", new { unitNumber }).ToList();
            }
        }

        public List<CombinedVacationsRequestModel> GetVacationsByUnitNumberLst(List<double> unitNumbers)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<CombinedVacationsRequestModel>(Select + "WHERE UnitNumber IN @unitNumbers ORDER BY UnitNumber, CombinedVacationsRequestId", new { unitNumbers }).ToList();
            }
        }

        /// <summary>Writes a row's unit number and file back; an edited vacation (the filing screen's edit) also its type, dates and days.</summary>
        public void Edit(CombinedVacationsRequestModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE WF_CombinedVacationsRequest SET UnitNumber = @UnitNumber, FileName = @FileName, " +
                    "VacationTypeId = CASE WHEN @VacationTypeId > 0 THEN @VacationTypeId ELSE VacationTypeId END, FromDate = ISNULL(@FromDate, FromDate), ToDate = ISNULL(@ToDate, ToDate), " +
                    "FromDateHijri = ISNULL(@FromDateHijri, FromDateHijri), ToDateHijri = ISNULL(@ToDateHijri, ToDateHijri), DaysCount = CASE WHEN @DaysCount > 0 THEN @DaysCount ELSE DaysCount END, " +
                    "EffectDaysCount = ISNULL(@EffectDaysCount, EffectDaysCount), Reason = ISNULL(@Reason, Reason) " +
                    "WHERE CombinedVacationsRequestId = ISNULL(@VacationRequestId, @CombinedVacationsRequestId)",
                    new { model.UnitNumber, model.FileName, model.VacationTypeId, model.FromDate, model.ToDate, model.FromDateHijri, model.ToDateHijri, DaysCount = (int)model.DaysCount,
                          model.EffectDaysCount, model.Reason, model.VacationRequestId, model.CombinedVacationsRequestId });
            }
        }

        /// <summary>Clears the file of a request whose file was not found when the files were moved to the request's folder.</summary>
        public void TempUpdateToFixIssues(double unitNumber)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE WF_CombinedVacationsRequest SET FileName = NULL WHERE UnitNumber = @unitNumber", new { unitNumber });
            }
        }

        public void Dispose()
        {
        }
    }
}
