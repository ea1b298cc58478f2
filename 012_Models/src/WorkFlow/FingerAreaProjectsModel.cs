using Models.Base;

namespace Models.WorkFlow
{
    /// <summary>A project of a fingerprint area, as the attendance API sends and takes it.</summary>
    public partial class FingerAreaProjectsModel
    {
        public int? FingerAreaProjectsCode { get; set; }
        public int? FingerAreaCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    /// <summary>The search of the fingerprint-area projects list.</summary>
    public partial class FingerAreaProjectsSerchModel : QuickSearchModel
    {
        public int? FingerAreaCode { get; set; }
    }
}
