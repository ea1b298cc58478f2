namespace DALTATO.Utilities
{
    /// <summary>The amount in words under its other name (SST.Utilities.CurrencyNumbering), with the language as Language.</summary>
    public static class CurrencyNumbering
    {
        public enum Language : byte
        {
            Ar = 1,
            En = 2
        }

        public static string Convert(decimal amount, int language, string country) => SST.Utilities.CurrencyNumbering.Convert(amount, language, country);
    }
}
