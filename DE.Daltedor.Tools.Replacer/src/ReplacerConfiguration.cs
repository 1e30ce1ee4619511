/*
 * Defines the XML shape of the replacer's two input files, which XmlSerializer reads. The
 * configuration file holds Replacement elements, which the engine runs in document order. The
 * constants file holds Constant elements whose name/value pairs are substituted for $(Name) in the
 * replacements. Both roots use the same XML namespace, and every setting is an attribute except
 * the repeated child elements.
 */
using System;
using System.Xml.Serialization;

namespace DE.Daltedor.Tools.Replacer
{
    /// <summary>
    /// Konfiguration der Ersetzungen, die nacheinander ausgeführt werden
    /// </summary>
    [Serializable]
    [XmlRoot(Namespace = "http://daltedor/2009/07/Deployment/1.0/ReplacerConfiguration", IsNullable = false)]
    [XmlType(AnonymousType = true, Namespace = "http://daltedor/2009/07/Deployment/1.0/ReplacerConfiguration")]
    public class ReplacerConfiguration
    {
        /// <summary>
        /// When this is null, the engine returns without doing anything.
        /// </summary>
        [XmlElement("Replacement")]
        public Replacement[] Replacements { get; set; }
    }

    /// <summary>
    /// Eine Ersetzung: Ziel, Suchausdruck und neuer Wert
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://daltedor/2009/07/Deployment/1.0/ReplacerConfiguration")]
    public class Replacement
    {
        /// <summary>
        /// Defaults to "*", so a replacement that names only TargetDirectory covers every file in
        /// that folder and its subfolders; an attribute value overrides the default.
        /// </summary>
        private string _fileFilter = "*";

        /// <summary>
        /// InMemory treats TargetFile as the text itself and prints the result; any other value
        /// rewrites files.
        /// </summary>
        [XmlAttribute]
        public DestinationType DestinationType { get; set; }

        [XmlAttribute]
        public string TargetFile { get; set; }

        /// <summary>
        /// When set, it takes precedence over TargetFile, and every file below it that matches
        /// FileFilter is processed.
        /// </summary>
        [XmlAttribute]
        public string TargetDirectory { get; set; }

        [XmlAttribute]
        public string FileFilter
        {
            get { return _fileFilter; }
            set { _fileFilter = value; }
        }

        [XmlAttribute]
        public SearchType SearchType { get; set; }

        [XmlAttribute]
        public string SearchExpression { get; set; }

        [XmlAttribute]
        public string ReplacementValue { get; set; }

        /// <summary>
        /// ReplaceFirst or ReplaceLast limits the change to a single match; any other value
        /// replaces all matches.
        /// </summary>
        [XmlAttribute]
        public ReplacementOptions ReplacementOptions { get; set; }

        /// <summary>
        /// When true, search or replace failures are swallowed and leave the content as it was.
        /// </summary>
        [XmlAttribute]
        public bool IgnoreExceptions { get; set; }
    }

    /// <summary>
    /// Konstanten, die als $(Name) in den Ersetzungen verwendet werden
    /// </summary>
    [Serializable]
    [XmlRoot(Namespace = "http://daltedor/2009/07/Deployment/1.0/ReplacerConfiguration", IsNullable = false)]
    [XmlType(AnonymousType = true, Namespace = "http://daltedor/2009/07/Deployment/1.0/ReplacerConfiguration")]
    public class ReplacerConstants
    {
        [XmlElement("Constant")]
        public Constant[] Constants { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://daltedor/2009/07/Deployment/1.0/ReplacerConfiguration")]
    public class Constant
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }
}
