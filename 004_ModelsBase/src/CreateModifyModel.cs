using System;

namespace Models.Base
{
    /// <summary>
    /// Who created and who last changed a record, and when (Gregorian and Hijri dates): the Audit part of the
    /// models that the APIs store.
    /// </summary>
    public class CreateModifyModel
    {
        /// <summary>Which half of the record FillAuditProperty fills.</summary>
        public enum FillOptions
        {
            Creation,
            Modify
        }

        public DateTime? CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        public int? ModifiedBy { get; set; }

        /// <summary>
        /// The audit record of an add (the creation half) or of an edit (the modification half, on top of the
        /// record given, so its creation half stays).
        /// </summary>
        public static CreateModifyModel FillAuditProperty(DateTime date, string dateHijri, int userCode,
            FillOptions option = FillOptions.Creation, CreateModifyModel audit = null)
        {
            var result = audit ?? new CreateModifyModel();
            if (option == FillOptions.Creation)
            {
                result.CreationDate = date;
                result.CreationDateHijri = dateHijri;
                result.CreatedBy = userCode;
            }
            else
            {
                result.ModificationDate = date;
                result.ModificationDateHijri = dateHijri;
                result.ModifiedBy = userCode;
            }
            return result;
        }
    }
}
