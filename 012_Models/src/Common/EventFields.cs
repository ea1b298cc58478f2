namespace Models.Common
{
    /// <summary>
    /// The fields an event's e-mail template may show (@Model.Title, ...).
    /// </summary>
    public class EventFields
    {
        public string CoordinatorName { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Start { get; set; }

        public string End { get; set; }
    }
}
