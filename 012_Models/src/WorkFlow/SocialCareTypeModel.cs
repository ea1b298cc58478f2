using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>SocialCareTypeModel, as the workflow screens and reports use it.</summary>
    public partial class SocialCareTypeModel
    {
        public int? SocialCareTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public List<SocialCareTypeDetialsModel> SocialCareTypeDetialsNavigation { get; set; }
    }
}
