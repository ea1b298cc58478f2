namespace ERPWeb.Helper
{
    /// <summary>The formats of DateUtilities.ConvertDateToHijri: the date alone ("yyyy/MM/dd").</summary>
    public enum HijriDateDisplayFormats
    {
        HMDmY = 0
    }
}
