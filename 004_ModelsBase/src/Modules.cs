namespace Models.Base
{
    /// <summary>
    /// Modules that e-mail template types are filed under (EmailTemplateType's module, read by
    /// EmailTemplateRepository.GetEmailTemplateTypesByModule); the codes follow AppModule, with Communication and
    /// Emailing taking the next free code.
    /// </summary>
    public enum Modules : byte
    {
        CommunicationAndEmailing = 34
    }
}
