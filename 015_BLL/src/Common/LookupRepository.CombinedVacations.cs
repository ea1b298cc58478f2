using System.Collections.Generic;
using Models.Personal;

namespace BLL.Common
{
    /// <summary>The vacation types as the combined vacation signature screen reads them through the common lookups.</summary>
    public partial class LookupRepository
    {
        public List<VacationTypeModel> GetAllVacationTypes() => new WorkFlow.LookupRepository(ConnectionString, LanguageId).GetAllVacationTypes();

        public byte GetVacationCollectCode(byte vacationTypeId) => new WorkFlow.LookupRepository(ConnectionString, LanguageId).GetVacationCollectCode(vacationTypeId);
    }
}
