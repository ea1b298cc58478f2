using System;
using System.ComponentModel.DataAnnotations;

namespace Models.Common
{
    /// <summary>
    /// The password policy of a security group: the least count of characters, and whether a password must
    /// hold a number, a letter and a symbol; with who wrote or last changed it.
    /// </summary>
    public class PasswordPolicyModel
    {
        public int? PasswordPolicyCode { get; set; }

        [Required]
        public int? SecurityGroupCode { get; set; }

        public string SecurityGroupName { get; set; }

        [Range(1, 128)]
        public int SecurityPasswordCount { get; set; }

        public bool SecurityPasswordNumber { get; set; }

        public bool SecurityPasswordCharacters { get; set; }

        public bool SecurityPasswordSymbols { get; set; }

        public int CreatedBy { get; set; }

        public DateTime CreationDate { get; set; }

        public int? ModifiedBy { get; set; }

        public DateTime? ModificationDate { get; set; }
    }
}
