using System.Text;

namespace Mob
{
    /// <summary>
    /// Search-box matching that ignores full/half width, case, and katakana vs hiragana.
    /// </summary>
    public static class SearchNormalizer
    {
        /// <summary>
        /// True when the normalised keyword is a substring of the normalised text. A null text
        /// never matches; a keyword that normalises to "" matches everything.
        /// </summary>
        public static bool IsFuzzyMatch(string text, string keyword)
        {
            if (text == null) return false;

            string key = Normalize(keyword);
            return key.Length == 0 || Normalize(text).Contains(key);
        }

        // NFKC → 小文字化 → カタカナ(U+30A1-U+30F6)をひらがなへ
        private static string Normalize(string s)
        {
            char[] chars = s.Normalize(NormalizationForm.FormKC).ToLowerInvariant().ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (chars[i] >= '\u30A1' && chars[i] <= '\u30F6')
                {
                    chars[i] = (char)(chars[i] - 0x60);
                }
            }
            return new string(chars);
        }
    }
}
