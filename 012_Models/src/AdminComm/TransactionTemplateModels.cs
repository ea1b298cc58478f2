using System.Collections.Generic;

namespace Models.AdminComm
{
    /// <summary>A text template of a transaction (table AC_TransactionTemplate) of an e-mail template type (TransactionCode); one template of a type is the default.</summary>
    public class TransactionTemplateModel
    {
        public int? TransactionTemplateCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string DisplayName { get; set; }
        public int EmailTemplateTypeCode { get; set; }
        public bool IsDefault { get; set; }
        public string Body { get; set; }
    }

    /// <summary>A template given to a user (table AC_SecurityUserTemplate); with a user's code and its templates for the audit log.</summary>
    public class SecurityUserTemplateModel
    {
        public int SecurityUserCode { get; set; }
        public string UserName { get; set; }
        public int TransactionTemplateCode { get; set; }
        public string DisplayName { get; set; }
        public int EmailTemplateTypeCode { get; set; }
        public bool IsSelected { get; set; }
        public List<int> TransactionTemplateCodes { get; set; } = new List<int>();
    }

    /// <summary>The e-mail template types of the transaction templates: the transactions' content (Request) and the replies (SelfService).</summary>
    public enum TransactionCode
    {
        Request = 1,
        SelfService = 2
    }

    /// <summary>The templates given to the users of a group, for the audit log.</summary>
    public class SecurityGroupTemplateModel
    {
        public int SecurityGroupCode { get; set; }
        public List<SecurityUserTemplateModel> UsersTemplates { get; set; } = new List<SecurityUserTemplateModel>();
    }
}
