namespace Models.SSTWebClients
{
    /// <summary>An application module's licence for a client or branch (the licence number is encrypted).</summary>
    public class AppModuleClientModel
    {
        public int AppModuleCode { get; set; }
        public int? ClientCode { get; set; }
        public bool IsLicensed { get; set; }
        public string LicenseNumber { get; set; }
    }
}
