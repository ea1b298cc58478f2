using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class OnlineRecruitmentModel
    {
        public string linkUrl { get; set; }
        public string QRCodeImage { get; set; }
    }
}
