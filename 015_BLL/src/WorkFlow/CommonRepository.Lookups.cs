using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Personal;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    public partial class CommonRepository
    {
        private string LookupNameColumn => LanguageId == Languages.Arabic ? "Arabic_Name" : "Name";

        /// <summary>The classes of health insurance (table HealthInsuranceType).</summary>
        public List<HealthInsuranceTypeModel> GetHealthInsuranceTypes()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<HealthInsuranceTypeModel>("SELECT HealthInsuranceTypeCode, Name, Arabic_Name, " + LookupNameColumn +
                    " AS DisplayName FROM HealthInsuranceType ORDER BY HealthInsuranceTypeCode").ToList();
            }
        }

        /// <summary>The kinds of residence of the payroll database whose connection string is given (table ResidenceType).</summary>
        public List<ResidenceTypeFromPayrollModel> GetResidenceTypes(string payrollConnectionString)
        {
            using (var connection = new SqlConnection(payrollConnectionString))
            {
                return connection.Query<ResidenceTypeFromPayrollModel>("SELECT ResidenceTypeCode, Name, Arabic_Name, " + LookupNameColumn +
                    " AS DisplayName FROM ResidenceType ORDER BY ResidenceTypeCode").ToList();
            }
        }

        /// <summary>The establishments of the company (table Establishment).</summary>
        public List<LookupModel> GetEstablishment()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<LookupModel>("SELECT EstablishmentCode AS LookupCode, " + LookupNameColumn +
                    " AS LookupName, Arabic_Name AS LookupNameAr FROM Establishment ORDER BY EstablishmentCode").ToList();
            }
        }
    }
}
