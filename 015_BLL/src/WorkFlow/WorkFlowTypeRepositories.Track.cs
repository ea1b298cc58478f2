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
    /// The workflow's type tables that may have a track of their own (HaveDifferentTrack): WF_GeneralRequestType
    /// (GeneralRequestTypeCode), WF_ResidenceType (ResidenceTypeCode), WF_FinancialPaymentType (FinancialPaymentTypeCode),
    /// WF_MonthlyEffectType (MonthlyEffectTypeCode, RelatedRequestId), each with Name and Arabic_Name.
    /// </summary>
    public abstract class WorkFlowTypeRepositoryBase : BaseRepository, IDisposable
    {
        protected WorkFlowTypeRepositoryBase(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        protected List<LookUpModel> TypesWithTrack(string table, string codeColumn, bool haveDifferentTrack)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<LookUpModel>(
                    "SELECT " + codeColumn + " AS LookupCode, Name, Arabic_Name FROM " + table + " WHERE ISNULL(HaveDifferentTrack, 0) = @haveDifferentTrack ORDER BY " + codeColumn,
                    new { haveDifferentTrack }).ToList();
        }

        public void Dispose()
        {
        }
    }

    public partial class GeneralRequestTypeRepository : WorkFlowTypeRepositoryBase
    {
        public GeneralRequestTypeRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The general request types that have a track of their own.</summary>
        public List<LookUpModel> GetRequestTypeTrack() => TypesWithTrack("WF_GeneralRequestType", "GeneralRequestTypeCode", true);
    }

    public partial class ResidenceTypeRepository : WorkFlowTypeRepositoryBase
    {
        public ResidenceTypeRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public List<LookUpModel> GetResidenceTypesThatHaveDifferentTrack(bool haveDifferentTrack) => TypesWithTrack("WF_ResidenceType", "ResidenceTypeCode", haveDifferentTrack);
    }

    public partial class FinancialPaymentTypeRepository : WorkFlowTypeRepositoryBase
    {
        public FinancialPaymentTypeRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public List<LookUpModel> GetFinancialPaymentTypeThatHaveDifferentTrack(bool haveDifferentTrack) => TypesWithTrack("WF_FinancialPaymentType", "FinancialPaymentTypeCode", haveDifferentTrack);
    }

    public partial class MonthlyEffectTypeRepository : WorkFlowTypeRepositoryBase
    {
        public MonthlyEffectTypeRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The monthly effect types that have (or have not) a track of their own.</summary>
        public List<MonthlyEffectTypeApiModel> GetMonthlyEffectType(bool haveDifferentTrack)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<MonthlyEffectTypeApiModel>(
                    "SELECT MonthlyEffectTypeCode, Name, Arabic_Name, RelatedRequestId FROM WF_MonthlyEffectType WHERE ISNULL(HaveDifferentTrack, 0) = @haveDifferentTrack ORDER BY MonthlyEffectTypeCode",
                    new { haveDifferentTrack }).ToList();
        }
    }
}
