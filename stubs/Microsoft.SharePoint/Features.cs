// Stand-in for SharePoint's feature classes, written for this project. SharePoint builds these
// from a feature's Feature.xml when it activates the feature; here the host's part (the example
// under examples/ or a test) builds them through the setters.
using System.Collections.Generic;

namespace Microsoft.SharePoint
{
    public abstract class SPFeatureReceiver
    {
        public virtual void FeatureActivated(SPFeatureReceiverProperties properties)
        {
        }

        public virtual void FeatureInstalled(SPFeatureReceiverProperties properties)
        {
        }
    }

    public class SPFeatureReceiverProperties
    {
        public SPFeature Feature { get; set; }

        public SPFeatureDefinition Definition { get; set; }
    }

    public class SPFeature
    {
        private readonly SPFeaturePropertyCollection _properties = new SPFeaturePropertyCollection();

        /// <summary>The SPWeb or SPSite that the feature is activated on.</summary>
        public object Parent { get; set; }

        public SPFeaturePropertyCollection Properties { get { return _properties; } }
    }

    public class SPFeatureDefinition
    {
        private readonly SPFeaturePropertyCollection _properties = new SPFeaturePropertyCollection();

        /// <summary>The feature's folder.</summary>
        public string RootDirectory { get; set; }

        public SPFeaturePropertyCollection Properties { get { return _properties; } }
    }

    public class SPFeatureProperty
    {
        public SPFeatureProperty(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; set; }
    }

    public class SPFeaturePropertyCollection
    {
        private readonly Dictionary<string, SPFeatureProperty> _properties = new Dictionary<string, SPFeatureProperty>();

        /// <summary>The property of that name, or null.</summary>
        public SPFeatureProperty this[string name]
        {
            get
            {
                SPFeatureProperty property;
                return _properties.TryGetValue(name, out property) ? property : null;
            }
        }

        /// <summary>Adds the property, in place of one of the same name.</summary>
        public void Add(SPFeatureProperty property)
        {
            _properties[property.Name] = property;
        }
    }
}
