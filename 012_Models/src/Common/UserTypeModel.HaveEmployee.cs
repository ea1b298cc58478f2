using System;
using System.Collections.Generic;

namespace Models.Common
{
    /// <summary>The members the workflow screens read and set.</summary>
    public partial class UserTypeModel
    {
        public bool HaveEmployee { get; set; }
    }
}
