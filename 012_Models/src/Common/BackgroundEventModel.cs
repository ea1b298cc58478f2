using System;
using System.ComponentModel.DataAnnotations;

namespace Models.Common
{
    /// <summary>
    /// A background picture shown from DateFtom to DateTo (an occasion), its file kept under the event's
    /// own folder.
    /// </summary>
    public class BackgroundEventModel
    {
        public int? Code { get; set; }

        public int ClientCode { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public string Arabic_Name { get; set; }

        public string DisplayName { get; set; }

        [Required]
        public DateTime DateFtom { get; set; }

        [Required]
        public DateTime DateTo { get; set; }

        public string FileName { get; set; }
    }
}
