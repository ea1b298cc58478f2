namespace Models.Common
{
    /// <summary>
    /// A type of e-mail template (table EmailTemplateType): its names, whether users may edit it, and its module.
    /// </summary>
    public class EmailTemplateTypeModel
    {
        public int EmailTemplateTypeCode { get; set; }

        public string Name { get; set; }

        public string Arabic_Name { get; set; }

        public bool IsEditable { get; set; }

        public int? AppModuleCode { get; set; }

        public int? RequestTypeCode { get; set; }
    }
}
