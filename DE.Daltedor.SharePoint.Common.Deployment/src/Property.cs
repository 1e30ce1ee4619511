using System;
using System.Xml.Serialization;

namespace DE.Daltedor.SharePoint.Common.Deployment {
    /// <summary>
    /// A named value set on a SharePoint object.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://daltedor/2009/07/Deployment/1.0/ContentStructure")]
    public class Property {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }

    /// <summary>
    /// The roles (separated by ";" or ",") given to one user.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://daltedor/2009/07/Deployment/1.0/ContentStructure")]
    public class Permission {
        [XmlAttribute]
        public string User { get; set; }

        [XmlAttribute]
        public string Roles { get; set; }
    }
}
