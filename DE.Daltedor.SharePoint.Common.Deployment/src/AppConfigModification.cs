using System;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.SharePoint.Administration;

namespace DE.Daltedor.SharePoint.Common.Deployment
{
	/// <summary>
	/// One web.config modification: the child element is the value of a node modification, the
	/// text that of an attribute or section.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://daltedor/2009/07/Deployment/1.0/AppConfigModifications")]
	public class AppConfigModification
	{
		[XmlAttribute]
		public string Name { get; set; }

		[XmlAttribute]
		public string XPath { get; set; }

		[XmlAttribute]
		public string Owner { get; set; }

		[XmlAttribute]
		public uint Sequence { get; set; }

		[XmlAttribute]
		public SPWebConfigModificationType Type { get; set; }

		[XmlAnyElement]
		public XmlElement XmlValue { get; set; }

		[XmlText]
		public string TextValue { get; set; }
	}
}
