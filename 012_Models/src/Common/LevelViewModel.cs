namespace Models.Common
{
    /// <summary>
    /// A level in the employee filtering screen's list, IsSelected when the saved filter holds it.
    /// </summary>
    public class LevelViewModel
    {
        public byte LevelCode { get; set; }

        public string LevelName { get; set; }

        public bool IsSelected { get; set; }
    }
}
