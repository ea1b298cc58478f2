using System.Collections.Generic;

namespace Models.AdminComm
{
    /// <summary>A text template of a transaction's content or of a reply (table AC_TransactionTemplate), TemplateTypeCode 1 content, 2 reply.</summary>
    public class TransactionTemplateModel
    {
        public int? TransactionTemplateCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string DisplayName { get; set; }
        public int? TemplateTypeCode { get; set; }
        public string Body { get; set; }
    }

    /// <summary>A template given to a user (table AC_SecurityUserTemplate); with a user's code and its templates for the audit log.</summary>
    public class SecurityUserTemplateModel
    {
        public int? SecurityUserCode { get; set; }
        public int TransactionTemplateCode { get; set; }
        public string DisplayName { get; set; }
        public int? TemplateTypeCode { get; set; }
        public bool IsSelected { get; set; }
        public List<int> TransactionTemplateCodes { get; set; } = new List<int>();
    }

    /// <summary>The templates given to the users of a group, for the audit log.</summary>
    public class SecurityGroupTemplateModel
    {
        public int SecurityGroupCode { get; set; }
        public List<SecurityUserTemplateModel> UsersTemplates { get; set; } = new List<SecurityUserTemplateModel>();
    }
}
