using System;
using System.Xml.Serialization;

namespace DE.Daltedor.Tools.Replacer
{
    /// <summary>
    /// Gibt an welcher Ausdruck ersetzt werden soll
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://daltedor/2009/07/Deployment/1.0/ReplacerConfiguration")]
    public enum ReplacementOptions
    {
        /// <summary>
        /// Ersetze den ersten Ausdruck
        /// </summary>
        ReplaceFirst = 0,
        /// <summary>
        /// Ersetze alle gefundenen Ausdrücke
        /// </summary>
        ReplaceAll = 1,
        /// <summary>
        /// Ersetze den letzten Ausdruck
        /// </summary>
        ReplaceLast = 2
    }
}
