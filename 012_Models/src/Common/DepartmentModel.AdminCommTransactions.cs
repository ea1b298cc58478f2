namespace Models.Common
{
    public partial class DepartmentModel
    {
        /// <summary>Department.ManagerCode: the employee code of the department's manager.</summary>
        public int? ManagerCode { get; set; }
    }
}
