namespace Models.Common
{
    /// <summary>
    /// Keys of configuration parameters that the code names by enum member (nameof or ToString gives the key).
    /// </summary>
    public enum ConfigParametersNames
    {
        SendEmailAfterChangePrivilage,
        MailSendAfterPrivilage,
        AlternateReceiveEmail
    }
}
