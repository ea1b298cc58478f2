namespace Models.Common
{
    /// <summary>A vendor (table Inv.Vendor), as the store request screen offers it.</summary>
    public class VendorModel
    {
        public int VendorCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
