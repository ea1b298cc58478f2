using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class ForgotPasswordApiModel
    {
        public int ForeignerUserCode { get; set; }
        public string PasswordPlain { get; set; }
        public string PasswordHashed { get; set; }
    }
}
