namespace Models.Common
{
    /// <summary>
    /// The fields the candidate's new-password e-mail template may show (@Model.CandidateName, ...).
    /// </summary>
    public class ResetPasswordFields
    {
        public string CandidateName { get; set; }

        public string CandidateNameAr { get; set; }

        public string Password { get; set; }
    }
}
