using System.Collections.Generic;
using Models.Personal;

namespace BLL.WorkFlow
{
    /// <summary>The vacation and time permission types that count in the attendance points of the appraisal.</summary>
    public partial class LookupRepository
    {
        public List<VacationTypeModel> GetVacationTypesEffectInAppraisal() =>
            Lookup<VacationTypeModel>("VacationCode", "VacationType", "EffectInAppraisal = 1");

        public List<TimePermissionsTypeModel> GetTimePermissionsTypeEffectInAppraisal() =>
            Lookup<TimePermissionsTypeModel>("TimePermissionTypeCode", "TimePermissionsType", "EffectInAppraisal = 1");
    }
}
