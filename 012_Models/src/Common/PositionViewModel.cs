namespace Models.Common
{
    /// <summary>
    /// A position in the employee filtering screen's list, IsSelected when the saved filter holds it.
    /// </summary>
    public class PositionViewModel
    {
        public string PositionCode { get; set; }

        public string PositionName { get; set; }

        public bool IsSelected { get; set; }
    }
}
