/*
 * Carries an element's common identity (identifier and its type, action, title, id, name and url).
 * XmlSerializer reads and writes each of these properties as an attribute of the element.
 */
namespace DE.Daltedor.SharePoint.SPContentStructure.Common
{
    using System.Xml.Serialization;

    /// <summary>
    /// Element with the common identity of IIdentifiedElement, bound to XML attributes.
    /// </summary>
    public class IdentifiedElement : IIdentifiedElement
    {
        [XmlAttribute]
        public string Identifier { get; set; }

        [XmlAttribute]
        public IdentifierType IdentifierType { get; set; }

        /// <summary>
        /// Virtual, so a derived element can override how its action is stored or computed.
        /// </summary>
        [XmlAttribute]
        public virtual ActionType Action { get; set; }

        [XmlAttribute]
        public string Title { get; set; }

        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Url { get; set; }
    }
}
