using System;
using System.Xml.Serialization;

namespace DE.Daltedor.Tools.Replacer
{
    /// <summary>
    /// Gibt an wie die Suche nach einem Zielelement durchgeführt werden soll
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://daltedor/2009/07/Deployment/1.0/ReplacerConfiguration")]
    public enum SearchType
    {
        /// <summary>
        /// Suche mit Pfadausdrücken
        /// </summary>
        XPath = 0,
        /// <summary>
        /// Suche mit regulären Ausdrücken
        /// </summary>
        RegEx = 1,
        /// <summary>
        /// Suche mittels Ersetzungstoken
        /// </summary>
        Token = 2,
        /// <summary>
        /// Nutzt Objektkontexte bei der Ersetzung
        /// </summary>
        ObjectContext = 3,
    }
}
