using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public enum CommonStatus
    {
        Yes = 1,
        No = 2,
    }
}
