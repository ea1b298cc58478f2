namespace Models.Common
{
    /// <summary>A location the user may work on.</summary>
    public class UserLocationModel
    {
        public int LocationCode { get; set; }
        public string LocationName { get; set; }
    }
}
