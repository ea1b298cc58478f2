namespace Models.Attendance
{
    /// <summary>A Wi-Fi network from which the mobile app may register attendance.</summary>
    public partial class WifiNetworkModel
    {
        public int? WifiNetworkCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
