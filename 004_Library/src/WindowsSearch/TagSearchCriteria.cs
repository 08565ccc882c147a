/*
 * Matches indexed items whose keyword list contains the tag with its prefix. Single quotes in the
 * tag are doubled, so "it's" becomes 'it''s' inside the SQL string literal.
 */
using System;

namespace Library.WindowsSearch
{
    internal sealed class TagSearchCriteria : ISearchCriteria
    {
        public TagSearchCriteria(TagPrefix tagPrefix, string tag)
        {
            _tagPrefix = tagPrefix;
            _tag = tag;
        }

        public string GetWhereSql()
        {
            string tagWithPrefix = _tagPrefix.PrefixWithColon + _tag;
            string searchString = Properties.Keywords + " = SOME ARRAY['" + tagWithPrefix.Replace("'", "''") + "']";
            return searchString;
        }

        private TagPrefix _tagPrefix;
        private string _tag;
    }
}
