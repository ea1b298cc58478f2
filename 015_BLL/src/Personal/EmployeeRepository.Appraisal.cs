using System.Collections.Generic;
using Models.Personal;

namespace BLL.Personal
{
    public partial class EmployeeRepository
    {
        /// <summary>
        /// The active employees of the sections in a location (the appraisal supervisors' employee lists). The
        /// branch's country is taken for the callers' sake; the list is the same in every country.
        /// </summary>
        public List<EmployeeModel> GetEmployeesBySectionList(byte locationCode, List<string> sectionCodes, string countryCode)
        {
            if (sectionCodes == null || sectionCodes.Count == 0)
                return new List<EmployeeModel>();
            return GetActive("e.LocationCode = @locationCode AND e.SectionCode IN @sectionCodes", new { locationCode, sectionCodes });
        }
    }
}
