namespace Models.Common
{
    /// <summary>The colours the types keep (MYColor: a BGR number) as HTML colours.</summary>
    internal static class BgrColor
    {
        /// <summary>A BGR number as "#RRGGBB"; null when no colour is set.</summary>
        internal static string ToHex(double? bgrColor)
        {
            if (!bgrColor.HasValue)
                return null;
            int bgr = (int)bgrColor.Value;
            return string.Format("#{0:X2}{1:X2}{2:X2}", bgr & 0xFF, (bgr >> 8) & 0xFF, (bgr >> 16) & 0xFF);
        }
    }
}
