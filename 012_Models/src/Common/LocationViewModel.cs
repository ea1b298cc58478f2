namespace Models.Common
{
    /// <summary>
    /// A location in the employee filtering screen's list, IsSelected when the saved filter holds it.
    /// </summary>
    public class LocationViewModel
    {
        public int LocationCode { get; set; }

        public string LocationName { get; set; }

        public bool IsSelected { get; set; }
    }
}
