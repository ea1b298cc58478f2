namespace Models.WorkFlow
{
    public partial class PenaltiesListModel
    {
        /// <summary>The serial the personnel API proposes for a new penalty.</summary>
        public string PenaltiesListSerial { get; set; }
    }
}
