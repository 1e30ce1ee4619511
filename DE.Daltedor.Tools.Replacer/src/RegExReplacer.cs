/*
 * Finds regular-expression matches in a text and replaces them one at a time. Search returns the
 * matches of the unchanged content. Each later Replace call splices one match into the current
 * content, reading and updating the running offset in _offsetCounter. Because of that offset, the
 * calls must come in ascending match order on the same instance, and Reset must run before the
 * matches of a new content are replaced. Failures become a ReplacerException unless
 * ignoreExceptions is set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace DE.Daltedor.Tools.Replacer
{
    /// <summary>
    /// Sucht mit regulären Ausdrücken und ersetzt die gefundenen Stellen
    /// </summary>
    public class RegExReplacer : IReplacer
    {
        /// <summary>
        /// Sum of (replacement length minus match length) over the replacements made since the last
        /// Reset; for example, replacing "ab" with "xyz" adds 1.
        /// </summary>
        protected int _offsetCounter;

        #region Implementation of IReplacer
        public virtual object[] Search(string searchExpression, string content, string filePath, bool ignoreExceptions)
        {
            try
            {
                MatchCollection matches = Regex.Matches(content, searchExpression);
                var items = new object[matches.Count];
                matches.CopyTo(items, 0);
                return items;
            }
            catch (Exception e)
            {
                if (!ignoreExceptions)
                    throw new ReplacerException(string.Concat("RegEx: Fehler beim Suchen der RegEx ", searchExpression, " in der Datei \"", filePath, "\" \n", e));
                // With ignoreExceptions, an invalid pattern yields no matches, so the engine
                // returns the content unchanged.
                return new object[0];
            }
        }

        public virtual string Replace(object replacementItem, string replacementValue, string content, string filePath, bool ignoreExceptions, Dictionary<string, object> contextDictionary)
        {
            var regexItem = (Match) replacementItem;
            try
            {
                // Matches were found in the unmodified text, so each index is shifted by the total
                // length change of earlier replacements.
                int replacementPosition = regexItem.Index + _offsetCounter;
                content = content.Remove(replacementPosition, regexItem.Length);
                content = content.Insert(replacementPosition, replacementValue);
                // Example: in "x1y1", pattern "1" matches at 1 and 3. Replacing with "22" gives
                // "x22y1" and an offset of 1, so the second match is spliced at 3+1=4, giving
                // "x22y22".
                _offsetCounter += replacementValue.Length - regexItem.Value.Length;

                Trace.WriteLine(string.Concat("Eintrag ", regexItem.Value, " (Länge: ", regexItem.Length, ") an der Stelle ", regexItem.Index, " ersetzt mit ", replacementValue));
            }
            catch (Exception e)
            {
                if (!ignoreExceptions)
                    throw new ReplacerException(string.Concat("RegEx: Fehler beim Ersetzen der RegEx ", regexItem.Value, " in der Datei \"", filePath, "\" \n", e));
            }
            return content;
        }

        public void Reset()
        {
            _offsetCounter = 0;
        }
        #endregion
    }
}
