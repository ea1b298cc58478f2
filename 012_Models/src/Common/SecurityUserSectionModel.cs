namespace Models.Common
{
    /// <summary>
    /// A section of a location as the user-sections screen and the section drop-downs show it: Text is the
    /// name as the drop-down asks for it, IsSelected marks the sections the user is given.
    /// </summary>
    public class SecurityUserSectionModel
    {
        public int? SecurityUserCode { get; set; }

        public string UserName { get; set; }

        public string SectionCode { get; set; }

        public string SectionName { get; set; }

        public string Text { get; set; }

        public string DepartmentCode { get; set; }

        public string DivisionCode { get; set; }

        public byte LocationCode { get; set; }

        public int? Status { get; set; }

        public bool IsSelected { get; set; }
    }
}
