namespace Models.Common
{
    /// <summary>
    /// A department in the employee filtering screen's list, IsSelected when the saved filter holds it.
    /// </summary>
    public class DepartmentViewModel
    {
        public string DepartmentCode { get; set; }

        public string DepartmentName { get; set; }

        public bool IsSelected { get; set; }
    }
}
