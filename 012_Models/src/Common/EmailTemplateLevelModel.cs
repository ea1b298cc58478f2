namespace Models.Common
{
    /// <summary>
    /// The e-mail template a level uses for a template type (EmailTemplateCode 0 = none assigned).
    /// </summary>
    public class EmailTemplateLevelModel
    {
        public int EmailTemplateLevelCode { get; set; }

        public byte LevelCode { get; set; }

        public int EmailTemplateTypeCode { get; set; }

        public string EmailTemplateTypeName { get; set; }

        public int EmailTemplateCode { get; set; }
    }
}
