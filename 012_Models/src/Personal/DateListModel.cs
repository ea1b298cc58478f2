namespace Models.Personal
{
    /// <summary>One day of a period, for a date picker list.</summary>
    public class DateListModel
    {
        public int Id { get; set; }
        public string StringDate { get; set; }
    }
}
