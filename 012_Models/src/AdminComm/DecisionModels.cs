using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models.AdminComm
{
    /// <summary>
    /// An administrative decision (table AC_Decision) of a type, issued by an authority of a location and sent to the authorities
    /// of the chosen locations (AC_DecisionLocation, AC_DecisionAuthority), with its files (AC_DecisionFile). A draft has no serial;
    /// DecisionEncode is the type's serial prefix, the serial and the two-digit year.
    /// </summary>
    public class DecisionModel
    {
        public int? DecisionCode { get; set; }

        [Required]
        public int? DecisionTypeCode { get; set; }

        public string DecisionTypeName { get; set; }
        public string DecisionSerial { get; set; }
        public byte DecisionYear { get; set; }
        public string DecisionEncode { get; set; }

        [Required]
        public string Subject { get; set; }

        public string Details { get; set; }
        public DateTime DecisionDate { get; set; }
        public string DecisionDateHijri { get; set; }
        public int? LocationCode { get; set; }

        [Required]
        public int? AuthorityCode { get; set; }

        public string AuthorityName { get; set; }
        public bool IsDraft { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        public List<DecisionLocationModel> DecisionLocations { get; set; } = new List<DecisionLocationModel>();
        public List<DecisionAuthorityModel> DecisionAuthorities { get; set; } = new List<DecisionAuthorityModel>();
        public List<DecisionFileModel> DecisionFiles { get; set; } = new List<DecisionFileModel>();
    }

    /// <summary>A location a decision goes to (AC_DecisionLocation); Selected when the decision goes there.</summary>
    public class DecisionLocationModel
    {
        public int? DecisionCode { get; set; }
        public int LocationCode { get; set; }
        public string LocationName { get; set; }
        public bool Selected { get; set; }
    }

    /// <summary>An authority a decision goes to (AC_DecisionAuthority); Selected when the decision goes to it.</summary>
    public class DecisionAuthorityModel
    {
        public int? DecisionCode { get; set; }
        public int AuthorityCode { get; set; }
        public string AuthorityName { get; set; }
        public int? LocationCode { get; set; }
        public string LocationName { get; set; }
        public bool Selected { get; set; }
    }

    /// <summary>A file of a decision (AC_DecisionFile): FilePath names the upload in the user's temporary folder and the decision's folder.</summary>
    public class DecisionFileModel
    {
        public int? DecisionCode { get; set; }
        public string FilePath { get; set; }
    }
}
