using System;
using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>A fingerprint area: a polygon of points (longitude, latitude) inside which a mobile check-in counts. PARTIAL: the
    /// finger area screen adds its members in its own file.</summary>
    public partial class FingerAreaModel
    {
        public int? FingerAreaCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int? FingerAreaRegionCode { get; set; }
        public List<FingerAreaPointModel> FingerAreaPoints { get; set; } = new List<FingerAreaPointModel>();
    }

    /// <summary>A corner of a fingerprint area.</summary>
    public partial class FingerAreaPointModel
    {
        public int FingerAreaPointCode { get; set; }
        public int FingerAreaCode { get; set; }
        public double Longitude { get; set; }
        public double Latitude { get; set; }
    }

    /// <summary>A region grouping fingerprint areas.</summary>
    public partial class FingerAreaRegionModel
    {
        public int? FingerAreaRegionCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
    }

    /// <summary>A unit (numbered place) of a fingerprint-area project; its number is unique in the project.</summary>
    public partial class FingerAreaUnitModel
    {
        public int? FingerAreaUnitCode { get; set; }
        public int FingerAreaProjectCode { get; set; }
        public string FingerAreaProjectName { get; set; }
        public string UnitNumber { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
    }
}
