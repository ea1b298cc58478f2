using System;

namespace ERPWeb.Controllers
{
    public partial class BaseController
    {
        /// <summary>The whole months from one date to a later one (a month counts once its day of month is reached); 0 when to is earlier.</summary>
        protected static int GetMonthsBetween(DateTime from, DateTime to)
        {
            if (to < from)
                return 0;
            int months = (to.Year - from.Year) * 12 + to.Month - from.Month;
            if (to.Day < from.Day)
                months--;
            return Math.Max(months, 0);
        }
    }
}
