using System.Text.RegularExpressions;

namespace DE.Daltedor.Tools.Replacer
{
    /// <summary>
    /// Sucht den Ausdruck als wörtlichen Text (Ersetzungstoken)
    /// </summary>
    public class TokenReplacer : RegExReplacer
    {
        public override object[] Search(string searchExpression, string content, string filePath, bool ignoreExceptions)
        {
            return base.Search(Regex.Escape(searchExpression), content, filePath, ignoreExceptions);
        }
    }
}
