using Models.Personal;
using Models.WorkFlow;

namespace BLL.Personal
{
    public partial class EmployeeRepository
    {
        /// <summary>The signer of a track step for a request of the given unit: the user type's holder in the request's section and department.</summary>
        public EmployeeModel GetEmployeeByUserTypeByHirirarcyTrack(int employeeCode, int? userTypeId, int? userId, HierarchyRequestTrackModel requestStructure) =>
            GetEmployeeByUserType(employeeCode, userTypeId, userId, requestStructure?.SectionCode ?? "", requestStructure?.DepartmentCode ?? "");
    }
}
