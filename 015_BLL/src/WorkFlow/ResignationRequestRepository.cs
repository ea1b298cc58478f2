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
    /// <summary>
    /// The resignation requests (table WF_ResignationRequest, one row a request, its signatures in WF_ResignationRequestSignature),
    /// with Dapper. The class is partial: each screen adds the members it needs in its own part.
    /// </summary>
    public partial class ResignationRequestRepository : BaseRepository, IDisposable
    {
        public ResignationRequestRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The printed resignation request: the request with its employee, unit and location.</summary>
        public List<ResignationRequestReportModel> GetResignationRequestReportDetails(long resignationRequestCode, int sectionCode)
        {
            bool arabic = LanguageId == Languages.Arabic;
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ResignationRequestReportModel>(
                    "SELECT r.ResignationRequestCode, r.EmployeeCode, " + (arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName, " +
                    "e.LocationCode, e.SectionCode, r.ResignationDate, r.ResignationDateHijri, r.PostingDate, r.PostingDateHijri, r.Notes, " +
                    "r.CreationDate, r.CreationDateHijri, r.Closed " +
                    "FROM WF_ResignationRequest r INNER JOIN Employee e ON e.EmployeeCode = r.EmployeeCode " +
                    "WHERE r.ResignationRequestCode = @resignationRequestCode AND e.SectionCode = @sectionCode",
                    new { resignationRequestCode, sectionCode = sectionCode.ToString() }).ToList();
            }
        }

        public void Dispose()
        {
        }
    }
}
