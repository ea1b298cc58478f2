using System;
using System.ComponentModel.DataAnnotations;

namespace Models.Common
{
    /// <summary>
    /// A news item of the News screen: its Arabic and English title and text, and who wrote or last changed it.
    /// </summary>
    public class NewsModel
    {
        public int? NewsCode { get; set; }

        [Required]
        public string Title { get; set; }

        [Required]
        public string Arabic_Title { get; set; }

        public string Details { get; set; }

        public string Arabic_Details { get; set; }

        public DateTime? NewsDate { get; set; }

        public bool IsActive { get; set; }

        public int CreatedBy { get; set; }

        public DateTime CreationDate { get; set; }

        public string CreationDateHijri { get; set; }

        public int? ModifiedBy { get; set; }

        public DateTime? ModificationDate { get; set; }

        public string ModificationDateHijri { get; set; }
    }
}
