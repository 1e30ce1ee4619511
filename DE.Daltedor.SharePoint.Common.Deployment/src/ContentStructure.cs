/*
 * Root XML element of a content structure document: a Web that also carries a list of file
 * extension actions, each serialized as a FileExtensionAction element.
 */
using System;
using System.Xml.Serialization;

namespace DE.Daltedor.SharePoint.Common.Deployment
{
    [Serializable]
    [XmlRoot(ElementName = "Root", Namespace = "http://daltedor/2009/07/Deployment/1.0/ContentStructure", IsNullable = false)]
    [XmlType(AnonymousType = true, Namespace = "http://daltedor/2009/07/Deployment/1.0/ContentStructure")]
    public class ContentStructure : Web
    {
        [XmlArrayItem("FileExtensionAction", typeof(string))]
        public string[] FileExtensionActions { get; set; }
    }
}
