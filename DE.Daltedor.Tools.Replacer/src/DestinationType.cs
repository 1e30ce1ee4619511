using System;
using System.Xml.Serialization;

namespace DE.Daltedor.Tools.Replacer
{
    /// <summary>
    /// Gibt an, wo das Ziel der Ersetzung liegt.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://daltedor/2009/07/Deployment/1.0/ReplacerConfiguration")]
    public enum DestinationType
    {
        /// <summary>
        /// TargeDirectory oder TargetFile sind ein Verzeichnis oder Datei im Dateisystem
        /// </summary>
        FileSystem = 0,
        /// <summary>
        /// TargeDirectory oder TargetFile sind ein URI-termierter Ausdruck wird intern als String behandelt
        /// </summary>
        InMemory = 1,
    }
}
