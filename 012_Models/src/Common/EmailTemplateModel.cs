namespace Models.Common
{
    /// <summary>
    /// An e-mail template (table EmailTemplate): subject and body with placeholders, and, when SubjectAppendCode
    /// is set, which request detail is added to the subject.
    /// </summary>
    public class EmailTemplateModel
    {
        public int? EmailTemplateCode { get; set; }
        public int EmailTemplateTypeCode { get; set; }
        public string EmailTemplateTypeName { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string Subject { get; set; }
        [System.Web.Mvc.AllowHtml]
        public string Body { get; set; }
        [System.Web.Mvc.AllowHtml]
        public string Arabic_Body { get; set; }
        /// <summary>The short text of the template, for mobile and WhatsApp messages.</summary>
        public string MessageTemplate { get; set; }
        public int? SubjectAppendCode { get; set; }
        public bool IsDefault { get; set; }
        public int? AppModuleCode { get; set; }
        public int? RequestTypeCode { get; set; }
        public int? JobTypeCode { get; set; }
        /// <summary>The template's type (module and request type), filled by GetById.</summary>
        public EmailTemplateTypeModel EmailTemplateType { get; set; }
    }
}
