using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DE.Daltedor.SharePoint.ContentStructureDemoReceiver;
using Microsoft.SharePoint;

namespace SharePointHost
{
    /// <summary>
    /// Does the SharePoint host's part for the hosted starts: activates a feature on a web.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length == 3 && args[0] == "activate")
            {
                Activate(args[1], args[2]);
                return 0;
            }
            Console.WriteLine("Usage: SharePointHost.exe activate <featureFolder> <webUrl>");
            return -1;
        }

        /// <summary>
        /// Reads Feature.xml's properties and activates the feature's receiver on the web.
        /// </summary>
        private static void Activate(string featureFolder, string webUrl)
        {
            var properties = new SPFeatureReceiverProperties
            {
                Feature = new SPFeature(),
                Definition = new SPFeatureDefinition { RootDirectory = Path.GetFullPath(featureFolder) }
            };
            XDocument feature = XDocument.Load(Path.Combine(featureFolder, "Feature.xml"));
            foreach (XElement property in feature.Descendants().Where(e => e.Name.LocalName == "Property"))
                properties.Definition.Properties.Add(new SPFeatureProperty((string)property.Attribute("Key"), (string)property.Attribute("Value")));
            using (var site = new SPSite(webUrl))
            {
                properties.Feature.Parent = site.OpenWeb();
                new FeatureReceiver().FeatureActivated(properties);
            }
            Console.WriteLine("Feature activated on " + webUrl);
        }
    }
}
