namespace Models.Common
{
    /// <summary>
    /// A section in the employee filtering screen's list, IsSelected when the saved filter holds it.
    /// </summary>
    public class SectionViewModel
    {
        public string SectionCode { get; set; }

        public string SectionName { get; set; }

        public bool IsSelected { get; set; }
    }
}
