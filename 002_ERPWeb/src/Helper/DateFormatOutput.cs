namespace ERPWeb.Helper
{
    /// <summary>The format argument of DateUtilities.ConvertDateToHijri: the date alone, or the date with its time.</summary>
    public enum DateFormatOutput
    {
        String = 0,
        WithTime = 1
    }
}
