namespace Models.Common
{
    /// <summary>
    /// A division in the employee filtering screen's list, IsSelected when the saved filter holds it.
    /// </summary>
    public class DivisionViewModel
    {
        public string DivisionCode { get; set; }

        public string DivisionName { get; set; }

        public bool IsSelected { get; set; }
    }
}
