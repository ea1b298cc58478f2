using System;
using Models.Base;
using Models.Personal;

namespace BLL.Personal
{
    public partial class EmployeeDelegationRepositry
    {
        /// <summary>Who signs instead of the employee on the date for the request type (the request is nobody's own: new hire).</summary>
        public EmployeeModel GetDelegatorId(DateTime? date, int employeeCode, RequestType requestType) =>
            GetDelegatorId(date.GetValueOrDefault(), employeeCode, requestType, 0);
    }
}
