/*
 * Sets the values of XML nodes selected by an XPath expression. Search parses the content into a
 * whitespace-preserving XmlDocument and returns the selected nodes. Each Replace call changes one
 * node in that shared document and returns the whole document's text. The content passed to
 * Replace is returned only when an error is ignored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;

namespace DE.Daltedor.Tools.Replacer
{
    /// <summary>
    /// Sucht Elemente und Attribute mit Pfadausdrücken und setzt deren Wert
    /// </summary>
    public class XPathReplacer : IReplacer
    {
        #region Implementation of IReplacer
        public object[] Search(string searchExpression, string content, string filePath, bool ignoreExceptions)
        {
            try
            {
                // PreserveWhitespace keeps the file's layout when OuterXml writes the document
                // back.
                var document = new XmlDocument { PreserveWhitespace = true };
                document.LoadXml(content);
                XmlNodeList nodes = document.SelectNodes(searchExpression);
                var items = new object[nodes.Count];
                for (int i = 0; i < nodes.Count; i++)
                    items[i] = nodes[i];
                return items;
            }
            catch (Exception e)
            {
                if (!ignoreExceptions)
                    throw new ReplacerException(string.Concat("XPath: Fehler beim Suchen des Ausdrucks ", searchExpression, " in der Datei \"", filePath, "\" \n", e));
                return new object[0];
            }
        }

        public string Replace(object replacementItem, string replacementValue, string content, string filePath, bool ignoreExceptions, Dictionary<string, object> contextDictionary)
        {
            var node = (XmlNode) replacementItem;
            try
            {
                // Attributes take the value, elements the replacement as their text.
                if (node.NodeType == XmlNodeType.Attribute)
                    node.Value = replacementValue;
                else
                    node.InnerText = replacementValue;
                Trace.WriteLine(string.Concat("Knoten ", node.Name, " ersetzt mit ", replacementValue));
                // All selected nodes belong to the one document, so the text returned by the last
                // call holds every earlier change.
                return node.OwnerDocument.OuterXml;
            }
            catch (Exception e)
            {
                if (!ignoreExceptions)
                    throw new ReplacerException(string.Concat("XPath: Fehler beim Ersetzen des Knotens ", node.Name, " in der Datei \"", filePath, "\" \n", e));
            }
            return content;
        }

        /// <summary>
        /// Keeps no state between calls, because each Search builds a fresh document.
        /// </summary>
        public void Reset()
        {
        }
        #endregion
    }
}
