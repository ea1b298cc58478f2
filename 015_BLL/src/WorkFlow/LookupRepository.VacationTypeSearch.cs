using System.Collections.Generic;
using Models.Personal;

namespace BLL.WorkFlow
{
    public partial class LookupRepository
    {
        /// <summary>
        /// The open vacation types a vacation request screen offers: those shown when adding a request for several
        /// employees (addEmployees), those shown on the request screen (showInRequest), those for a vacation by the hour
        /// (showVacationTime); a flag that is false doesn't filter. Columns ShowInAddEmployees, ShowInWorkFlow and
        /// ShowInVacationTime of VacationType are assumed.
        /// </summary>
        public List<VacationTypeModel> GetVacationTypeSearch(bool addEmployees, bool showInRequest, bool showVacationTime) =>
            Lookup<VacationTypeModel>("VacationCode", "VacationType",
                "ISNULL(IsClosed, 0) = 0 AND (@addEmployees = 0 OR ShowInAddEmployees = 1) AND (@showInRequest = 0 OR ShowInWorkFlow = 1)" +
                " AND (@showVacationTime = 0 OR ShowInVacationTime = 1)",
                new { addEmployees, showInRequest, showVacationTime }, VacationColumns);
    }
}
