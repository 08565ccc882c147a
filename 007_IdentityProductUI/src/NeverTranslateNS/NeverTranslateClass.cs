/*
 * Returns each string or formattable string unchanged, so wrapped literals keep their exact text.
 */
using System;

namespace NeverTranslateNS
{
    internal static class NeverTranslateClass
    {
        public static string NeverTranslate(string s)
        {
            return s;
        }

        public static FormattableString NeverTranslateFmt(FormattableString s)
        {
            return s;
        }
    }
}
