using System;
using System.ComponentModel.DataAnnotations;

namespace Models.AdminComm
{
    /// <summary>A user's note on a transaction (table AC_TransactionNotes); SourcePage is the list it was written from (UserSourcePages.SourcePage).</summary>
    public class TransactionNotesModel
    {
        public int? TransactionNoteCode { get; set; }

        public int TransactionCode { get; set; }

        public int SourcePage { get; set; }

        [Required]
        public string Note { get; set; }

        public int CreatedBy { get; set; }

        public string CreatedByName { get; set; }

        public DateTime CreationDate { get; set; }

        public string CreationDateHijri { get; set; }
    }
}
