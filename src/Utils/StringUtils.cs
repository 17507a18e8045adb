using System.Linq;

namespace PrettySpeech.Common.Utils
{
    public static class StringUtils
    {
        /// <summary>
        /// indicates whether the specified array is null or all of its strings are null or empty
        /// </summary>
        /// <param name="strings">The strings.</param>
        public static bool IsAllNullOrEmpty(params string[] strings)
        {
            // True for a null array, an empty array, or an array whose every item is null or
            // empty.
            return strings == null || strings.All(string.IsNullOrEmpty);
        }

        /// <summary>
        /// Only the first char is upper-cased and the rest is left as is; null gives an empty
        /// string.
        /// </summary>
        public static string GetWithCapitalLetter(this string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }

            return char.ToUpper(s[0]) + s.Substring(1);
        }

    }
}
