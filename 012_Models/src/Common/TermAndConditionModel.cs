namespace Models.Common
{
    /// <summary>
    /// The terms and conditions users accept (the foreigner portal's registration, the archive), in
    /// English and Arabic.
    /// </summary>
    public class TermAndConditionModel
    {
        public int? TermAndConditionCode { get; set; }

        public string Description { get; set; }

        public string Arabic_Description { get; set; }

        public string DisplayDescription { get; set; }
    }
}
