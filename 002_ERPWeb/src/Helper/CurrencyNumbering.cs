using System;
using System.Collections.Generic;
using System.Linq;

namespace SST.Utilities
{
    /// <summary>The language CurrencyNumbering writes an amount in (as Languages: Arabic 1, English 2).</summary>
    public enum Currency
    {
        Arabic = 1,
        English = 2
    }

    /// <summary>
    /// Writes an amount in words (Arabic or English) with the currency of the branch's country: the whole part in the main unit and
    /// the two decimals in the sub-unit, as the loan request prints its amount.
    /// </summary>
    public static class CurrencyNumbering
    {
        private class CurrencyNames
        {
            public string Ar, ArSub, En, EnSub;
        }

        private static readonly Dictionary<string, CurrencyNames> Currencies = new Dictionary<string, CurrencyNames>(StringComparer.OrdinalIgnoreCase)
        {
            { "SA", new CurrencyNames { Ar = "ريال سعودي", ArSub = "هللة", En = "Saudi Riyal", EnSub = "Halala" } },
            { "EG", new CurrencyNames { Ar = "جنيه مصري", ArSub = "قرش", En = "Egyptian Pound", EnSub = "Piastre" } },
            { "AE", new CurrencyNames { Ar = "درهم إماراتي", ArSub = "فلس", En = "UAE Dirham", EnSub = "Fils" } },
            { "KW", new CurrencyNames { Ar = "دينار كويتي", ArSub = "فلس", En = "Kuwaiti Dinar", EnSub = "Fils" } },
            { "JO", new CurrencyNames { Ar = "دينار أردني", ArSub = "قرش", En = "Jordanian Dinar", EnSub = "Piastre" } }
        };

        /// <summary>The amount in words; language is a Currency value; country an ISO code or name (unknown: Saudi Riyal).</summary>
        public static string Convert(decimal amount, int language, string country)
        {
            var names = Currencies.FirstOrDefault(c => string.Equals(c.Key, country, StringComparison.OrdinalIgnoreCase) ||
                (country ?? string.Empty).IndexOf(c.Value.En.Split(' ')[0], StringComparison.OrdinalIgnoreCase) >= 0).Value ?? Currencies["SA"];
            amount = Math.Abs(Math.Round(amount, 2));
            long whole = (long)Math.Truncate(amount);
            int fraction = (int)((amount - whole) * 100);
            if (language == (int)Currency.Arabic)
            {
                string text = ArabicWords(whole) + " " + names.Ar;
                return fraction > 0 ? text + " و" + ArabicWords(fraction) + " " + names.ArSub : text;
            }
            string english = EnglishWords(whole) + " " + names.En;
            return fraction > 0 ? english + " and " + EnglishWords(fraction) + " " + names.EnSub : english;
        }

        private static readonly string[] EnOnes = { "Zero", "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten", "Eleven", "Twelve",
            "Thirteen", "Fourteen", "Fifteen", "Sixteen", "Seventeen", "Eighteen", "Nineteen" };
        private static readonly string[] EnTens = { "", "", "Twenty", "Thirty", "Forty", "Fifty", "Sixty", "Seventy", "Eighty", "Ninety" };
        private static readonly string[] EnGroups = { "", "Thousand", "Million", "Billion", "Trillion" };

        private static string EnglishWords(long number)
        {
            if (number == 0)
                return EnOnes[0];
            var parts = new List<string>();
            for (int group = 0; number > 0; group++, number /= 1000)
            {
                int chunk = (int)(number % 1000);
                if (chunk == 0)
                    continue;
                var words = new List<string>();
                if (chunk >= 100)
                    words.Add(EnOnes[chunk / 100] + " Hundred");
                int rest = chunk % 100;
                if (rest >= 20)
                    words.Add(EnTens[rest / 10] + (rest % 10 > 0 ? "-" + EnOnes[rest % 10] : string.Empty));
                else if (rest > 0)
                    words.Add(EnOnes[rest]);
                parts.Insert(0, string.Join(" ", words) + (group > 0 ? " " + EnGroups[group] : string.Empty));
            }
            return string.Join(" ", parts);
        }

        private static readonly string[] ArOnes = { "", "واحد", "اثنان", "ثلاثة", "أربعة", "خمسة", "ستة", "سبعة", "ثمانية", "تسعة", "عشرة",
            "أحد عشر", "اثنا عشر", "ثلاثة عشر", "أربعة عشر", "خمسة عشر", "ستة عشر", "سبعة عشر", "ثمانية عشر", "تسعة عشر" };
        private static readonly string[] ArTens = { "", "", "عشرون", "ثلاثون", "أربعون", "خمسون", "ستون", "سبعون", "ثمانون", "تسعون" };
        private static readonly string[] ArHundreds = { "", "مائة", "مائتان", "ثلاثمائة", "أربعمائة", "خمسمائة", "ستمائة", "سبعمائة", "ثمانمائة", "تسعمائة" };
        // One, two, three to ten, eleven and more of each group.
        private static readonly string[][] ArGroups =
        {
            null,
            new[] { "ألف", "ألفان", "آلاف", "ألف" },
            new[] { "مليون", "مليونان", "ملايين", "مليون" },
            new[] { "مليار", "ملياران", "مليارات", "مليار" },
            new[] { "تريليون", "تريليونان", "تريليونات", "تريليون" }
        };

        private static string ArabicChunk(int chunk)
        {
            var words = new List<string>();
            if (chunk >= 100)
                words.Add(ArHundreds[chunk / 100]);
            int rest = chunk % 100;
            if (rest >= 20)
                words.Add(rest % 10 > 0 ? ArOnes[rest % 10] + " و" + ArTens[rest / 10] : ArTens[rest / 10]);
            else if (rest > 0)
                words.Add(ArOnes[rest]);
            return string.Join(" و", words);
        }

        private static string ArabicWords(long number)
        {
            if (number == 0)
                return "صفر";
            var parts = new List<string>();
            for (int group = 0; number > 0; group++, number /= 1000)
            {
                int chunk = (int)(number % 1000);
                if (chunk == 0)
                    continue;
                if (group == 0)
                    parts.Insert(0, ArabicChunk(chunk));
                else if (chunk == 1)
                    parts.Insert(0, ArGroups[group][0]);
                else if (chunk == 2)
                    parts.Insert(0, ArGroups[group][1]);
                else if (chunk <= 10)
                    parts.Insert(0, ArabicChunk(chunk) + " " + ArGroups[group][2]);
                else
                    parts.Insert(0, ArabicChunk(chunk) + " " + ArGroups[group][3]);
            }
            return string.Join(" و", parts);
        }
    }
}
