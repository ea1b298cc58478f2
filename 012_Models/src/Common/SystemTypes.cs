namespace Models.Common
{
    /// <summary>
    /// The e-mail template types of the foreigner (candidate) portal, by their template type code: they
    /// follow the codes of <see cref="Models.Base.EmailTemplateCodes"/>.
    /// </summary>
    public enum SystemTypes
    {
        CandidateCreationAccount = 119,
        CandidateRestForgottenPassword = 120
    }
}
