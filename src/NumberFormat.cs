using System;
using System.Globalization;

namespace Drarelin
{
    /// <summary>
    /// Short texts for coin amounts: 1234567 gives "1.23M".
    /// </summary>
    public static class NumberFormat
    {
        #region Variables
        private static readonly string[] suffixes = { "", "K", "M", "B", "T", "q", "Q", "s", "S" };
        #endregion Variables

        #region Functions
        /// <summary>
        /// Divides by 1000 per suffix while the number has more than three integer digits, then
        /// shows at most maxDecimals decimals and at most maxDigits significant digits.
        /// </summary>
        public static string formatBigNumber(double number, int maxDecimals, int maxDigits)
        {
            int suffix = 0;
            while (Math.Abs(number) >= 1000 && suffix < suffixes.Length - 1)
            {
                number /= 1000;
                suffix++;
            }
            int integerDigits = Math.Abs(number) < 1 ? 1 : (int)Math.Floor(Math.Log10(Math.Abs(number))) + 1;
            int decimals = Math.Max(0, Math.Min(maxDecimals, maxDigits - integerDigits));
            return number.ToString("0." + new string('#', decimals), CultureInfo.InvariantCulture) + suffixes[suffix];
        }
        #endregion Functions
    }
}
