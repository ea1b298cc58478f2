using System.Collections.Generic;
using Models.Personal;

namespace BLL.Common
{
    public partial class LookupRepository
    {
        /// <summary>The open vacation types a vacation's disclaimer shows (BLL.WorkFlow.LookupRepository's list).</summary>
        public List<VacationTypeModel> GetVacationTypeSearch(bool addEmployees, bool showInRequest, bool showVacationTime) =>
            new BLL.WorkFlow.LookupRepository(ConnectionString, LanguageId).GetVacationTypeSearch(addEmployees, showInRequest, showVacationTime);
    }
}
