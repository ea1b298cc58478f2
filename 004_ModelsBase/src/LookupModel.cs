namespace Models.Base
{
    /// <summary>A code and its name, for drop-down lists and lookups.</summary>
    public class LookupModel
    {
        public int LookupCode { get; set; }
        /// <summary>The code when it is text rather than a number.</summary>
        public string LookUpCodeStr { get; set; }
        public string LookupName { get; set; }
        public string LookupNameAr { get; set; }
        public int? EmployeeCode { get; set; }
    }
}
