/*
 * Defines XML-serializable deployment elements: an abstract base with title, path and action
 * attributes plus static helpers, and a root BulkImport element. ResolveResource replaces each
 * "$...;" token in a string with a localized value. It sets the thread UI culture first, then for
 * each token tries ASP.NET global resources, then a resx resource manager over the SharePoint
 * setup Resources folder, and finally reads the resx XML directly. GetFeatureRootedPath resolves
 * relative file names against
 * ContentStructureImporter.ReceiverProperties.Definition.RootDirectory.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Compilation;
using System.Xml;
using System.Xml.Serialization;

using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;

namespace DE.Daltedor.SharePoint.Common.Deployment {
    [Serializable]
    public abstract class NamedElement {
        private string titleField;

        private string pathField;

        private ActionType actionField;

        [XmlAttribute()]
        public string Title {
            get {
                return titleField;
            }
            set {
                titleField = value;
            }
        }

        [XmlAttribute()]
        public virtual string Path {
            get {
                return pathField;
            }
            set {
                pathField = value;
            }
        }

        [XmlAttribute()]
        public ActionType Action {
            get {
                return actionField;
            }
            set {
                actionField = value;
            }
        }

        /// <summary>
        /// The per-match callback reads the culture from the thread, so this method sets it, and it
        /// stays set after return. Null or empty input comes back unchanged and leaves the culture
        /// as it was.
        /// </summary>
        public static string ResolveResource(string input, CultureInfo culture) {
            if (string.IsNullOrEmpty(input))
                return input;
            else {
                Thread.CurrentThread.CurrentUICulture = culture;
                // The lazy match runs from a dollar sign to the nearest semicolon, so
                // "$Resources:core,Title; - $Resources:core,Url;" gives two tokens, each replaced
                // on its own.
                Regex regex = new Regex(@"\$.*?\;", RegexOptions.Multiline);
                return regex.Replace(input, ResolveResource);
            }
        }

        private static string ResolveResource(Match match) {
            try {
                // The lookarounds keep only the text between "$Resources:" and ";", e.g.
                // "core,Title" from "$Resources:core,Title;".
                Regex regex = new Regex(@"(?<=\$Resources:).*?(?=\;)", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                Match resourceMatch = regex.Match(match.Value);
                // For "core,Title" ParseExpression yields ClassKey "core" and ResourceKey "Title".
                ResourceExpressionFields fields = ResourceExpressionBuilder.ParseExpression(resourceMatch.Value);

                string result = null;
                if (fields != null) {
                    try {
                        // Lookup order: ASP.NET global resources first, then a resx manager over
                        // the setup Resources folder, then the resx XML itself. Global resources
                        // that do not hold the key go on to the resx files as well.
                        result = HttpContext.GetGlobalResourceObject(fields.ClassKey, fields.ResourceKey, Thread.CurrentThread.CurrentUICulture) as string;
                        // Turning a null result into an exception sends a missing key down the
                        // same fallback path as a lookup that throws.
                        if (result == null)
                            throw new MissingManifestResourceException(fields.ClassKey);
                    }
                    catch {
                        // Both fallbacks read resx files from the Resources folder under the
                        // SharePoint setup path.
                        string resourcesPath = SPUtility.GetGenericSetupPath("Resources");

                        try {
                            ResourceManager resources = new ResxResourceManager(fields.ClassKey, resourcesPath);

                            result = resources.GetString(fields.ResourceKey);
                        }
                        catch (Exception) {
                            // The culture-specific file comes first, e.g. core.de-DE.resx under
                            // culture de-DE, and the neutral core.resx is used when it does not
                            // exist.
                            string filePath = System.IO.Path.Combine(resourcesPath, fields.ClassKey + "." + Thread.CurrentThread.CurrentUICulture.Name + ".resx");
                            if (!File.Exists(filePath)) {
                                filePath = System.IO.Path.Combine(resourcesPath, fields.ClassKey + ".resx");
                            }

                            XmlDocument resourceDocument = new XmlDocument();
                            resourceDocument.Load(filePath);

                            if (resourceDocument.DocumentElement != null) {
                                string resourceKeyLiteral = ToXPathLiteral(fields.ResourceKey);
                                // The union matches both capitalized and lower-case resx element
                                // and attribute names. If neither form matches, reading InnerText
                                // throws, and the outer catch wraps that error.
                                XmlNode resourceNode = resourceDocument.DocumentElement.SelectSingleNode("//Data/Value [../@Name=" + resourceKeyLiteral + "] | //data/value [../@name=" + resourceKeyLiteral + "]");
                                result = resourceNode.InnerText;
                            }
                        }
                    }
                }

                // A "Culture" key with no stored value resolves to the current UI culture name,
                // e.g. "de-DE".
                if (string.IsNullOrEmpty(result) && fields != null && fields.ResourceKey == "Culture")
                    result = Thread.CurrentThread.CurrentUICulture.Name;

                return result;
            }
            catch (Exception caught) {
                // Failures from every stage are rethrown with the offending token text in the
                // message.
                throw new ArgumentException("Error while reading the resource " + match.Value, caught);
            }
        }

        /// <summary>
        /// Quotes the key so it can sit inside the XPath predicate. When the value holds both quote
        /// kinds it is split, e.g. a'b"c becomes concat('a', "'", 'b"c').
        /// </summary>
        private static string ToXPathLiteral(string value) {
            if (value == null)
                return "''";
            if (!value.Contains("'"))
                return "'" + value + "'";
            if (!value.Contains("\""))
                return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "', \"'\", '") + "')";
        }

        /// <summary>
        /// Rooted paths return unchanged. Relative ones such as "Files\a.xml" are joined to the
        /// root directory of the current receiver definition.
        /// </summary>
        protected internal static string GetFeatureRootedPath(string file) {
            if (System.IO.Path.IsPathRooted(file))
                return file;
            else
                return System.IO.Path.Combine(ContentStructureImporter.ReceiverProperties.Definition.RootDirectory, file);
        }
    }

    /// <summary>
    /// Root element of the ContentStructure namespace, carrying a path, an action and a flag for a
    /// path that does not exist.
    /// </summary>
    [Serializable()]
    [XmlRoot(Namespace = "http://daltedor/2009/07/Deployment/1.0/ContentStructure", IsNullable = false)]
    [XmlType(AnonymousType = true, Namespace = "http://daltedor/2009/07/Deployment/1.0/ContentStructure")]
    public class BulkImport {

        private string pathField;

        private ActionType actionField;

        private bool ignoreIfPathNotExists;

        [XmlAttribute()]
        public string Path {
            get {
                return this.pathField;
            }
            set {
                this.pathField = value;
            }
        }

        [XmlAttribute()]
        public ActionType Action {
            get {
                return this.actionField;
            }
            set {
                this.actionField = value;
            }
        }

        [XmlAttribute()]
        public bool IgnoreIfPathNotExists {
            get {
                return this.ignoreIfPathNotExists;
            }
            set {
                this.ignoreIfPathNotExists = value;
            }
        }
    }
}
