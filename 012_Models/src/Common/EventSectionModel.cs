namespace Models.Common
{
    /// <summary>
    /// A section whose employees may be invited to an event; IsChecked when some of them are.
    /// </summary>
    public class EventSectionModel
    {
        public string SectionCode { get; set; }

        public string SectionName { get; set; }

        public bool IsChecked { get; set; }
    }
}
