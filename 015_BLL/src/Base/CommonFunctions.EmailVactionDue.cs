using System.Globalization;
using System.Threading;
using Models.NotificationService;

namespace BLL.Base
{
    public static partial class CommonFunctions
    {
        /// <summary>The calling request's culture, for a report thread started from it (a new thread starts in the machine's culture).</summary>
        public static CrystalReportThreadModel GetCrystalReportThreadData()
        {
            return new CrystalReportThreadModel
            {
                CultureName = Thread.CurrentThread.CurrentCulture.Name,
                UICultureName = Thread.CurrentThread.CurrentUICulture.Name
            };
        }

        /// <summary>Puts the culture read by GetCrystalReportThreadData on the current (report) thread.</summary>
        public static void SetCrystalReportThreadData(CrystalReportThreadModel threadModel)
        {
            if (threadModel == null)
                return;
            if (!string.IsNullOrEmpty(threadModel.CultureName))
                Thread.CurrentThread.CurrentCulture = new CultureInfo(threadModel.CultureName);
            if (!string.IsNullOrEmpty(threadModel.UICultureName))
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(threadModel.UICultureName);
        }
    }
}
