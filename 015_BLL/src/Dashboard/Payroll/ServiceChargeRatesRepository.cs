using System.Collections.Generic;
using Models.Base;
using Models.Dashboard.Payroll;

namespace BLL.Dashboard.Payroll
{
    /// <summary>The service charge shared out each payroll month (table ServiceChargeRate: PYear, Period, Rate, Amount).</summary>
    public class ServiceChargeRatesRepository : PayrollDashboardRepository
    {
        public ServiceChargeRatesRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The year's periods with their rate and amount.</summary>
        public List<ServiceChargeRatesModel> GetServiceChargeRates(int year) =>
            Query<ServiceChargeRatesModel>("SELECT PYear, Period, Rate, Amount FROM ServiceChargeRate WHERE PYear = @year ORDER BY Period", new { year });
    }
}
