using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class AttendancePointSetupModel
    {
        public List<AttendancePointPenaltyModel> AttendancePointPenalties { get; set; }
        public int? AttendancePointSetupCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public string DisplayName { get; set; }
        public List<AttendancePointMissingFingerprintModel> AttendancePointMissingFingerprints { get; set; }
        public List<AttendancePointShortAndLateModel> AttendancePointShortAndLate { get; set; }
        public List<AttendancePointShortAndLateModel> AttendancePointShortList { get; set; }
        public List<AttendancePointShortAndLateModel> AttendancePointLateList { get; set; }
        public List<AttendancePointVacationModel> AttendancePointVacations { get; set; }
        public List<AttendancePointTimePermissionModel> AttendancePointTimePermissions { get; set; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public double? PointMissingFingerEntry { get; set; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public int? ExemptionMissingFingerEntry { get; set; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public double? PointMissingFingerExit { get; set; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public int? ExemptionMissingFingerExit { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
    }
}
