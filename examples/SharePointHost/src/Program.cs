/*
 * Command-line entry point that either activates a feature's receiver on a SharePoint web or
 * forwards one admin operation to AdminTasksWebService. Main selects the operation from the first
 * argument and the argument count. It prints usage and returns -1 when no operation fits, and
 * returns 0 otherwise. For activation, it builds the definition properties from the folder's
 * Feature.xml before opening the web, so the receiver gets both the properties and its parent web
 * in one call.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DE.Daltedor.SharePoint.Common.Deployment.Administration;
using DE.Daltedor.SharePoint.ContentStructureDemoReceiver;
using Microsoft.SharePoint;

namespace SharePointHost
{
    /// <summary>
    /// Does the SharePoint host's part for the hosted starts: activates a feature on a web, or
    /// turns the command line into one call of a web method of the admin web service.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            var service = new AdminTasksWebService();
            if (args.Length == 3 && args[0] == "activate")
                Activate(args[1], args[2]);
            else if (args.Length >= 7 && args[0] == "CreateJob")
                service.CreateJob(JobSettings(args));
            else if (args.Length == 3 && args[0] == "IsJobDefined")
                Console.WriteLine(service.IsJobDefined(args[1], args[2]));
            else if (args.Length == 3 && args[0] == "DeleteJob")
                service.DeleteJob(args[1], args[2]);
            else if (args.Length == 4 && args[0] == "ModifyWebConfig")
                service.ModifyWebConfig(args[1], args[2], bool.Parse(args[3]));
            else
            {
                Console.WriteLine("Usage: SharePointHost.exe activate <featureFolder> <webUrl>");
                Console.WriteLine("       SharePointHost.exe CreateJob <siteUrl> <jobName> <jobType> <Hourly|Daily|Weekly|Monthly|Yearly> <start> <end> [name=value ...]");
                Console.WriteLine("       SharePointHost.exe IsJobDefined <jobName> <siteId>");
                Console.WriteLine("       SharePointHost.exe DeleteJob <jobName> <siteId>");
                Console.WriteLine("       SharePointHost.exe ModifyWebConfig <configurationPath> <url> <true|false>");
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// The job settings that a web-service client sends for CreateJob.
        /// </summary>
        private static JobSettings JobSettings(string[] args)
        {
            var settings = new JobSettings { SiteUrl = args[1], JobName = args[2], JobType = args[3] };
            // The three scheduling values are passed as the strings given, under fixed names.
            settings.SchedulingInformation.Add(new Item { Name = "AutomaticSchedulingDuration", Value = args[4] });
            settings.SchedulingInformation.Add(new Item { Name = "AutomaticSchedulingStart", Value = args[5] });
            settings.SchedulingInformation.Add(new Item { Name = "AutomaticSchedulingEnd", Value = args[6] });
            foreach (string pair in args.Skip(7))
                settings.Parameters.Add(new Item { Name = pair.Substring(0, pair.IndexOf('=')), Value = pair.Substring(pair.IndexOf('=') + 1) });
            return settings;
        }

        /// <summary>
        /// Reads Feature.xml's properties and activates the feature's receiver on the web.
        /// </summary>
        private static void Activate(string featureFolder, string webUrl)
        {
            // The root folder is made absolute, so the receiver resolves files below it
            // independently of the working directory.
            var properties = new SPFeatureReceiverProperties
            {
                Feature = new SPFeature(),
                Definition = new SPFeatureDefinition { RootDirectory = Path.GetFullPath(featureFolder) }
            };
            XDocument feature = XDocument.Load(Path.Combine(featureFolder, "Feature.xml"));
            // Matches on the local name, so Property elements are found at any depth and in any
            // XML namespace.
            foreach (XElement property in feature.Descendants().Where(e => e.Name.LocalName == "Property"))
                properties.Definition.Properties.Add(new SPFeatureProperty((string)property.Attribute("Key"), (string)property.Attribute("Value")));
            // The web is opened from the site and set as the feature's parent, and the receiver
            // runs while the site is still open.
            using (var site = new SPSite(webUrl))
            {
                properties.Feature.Parent = site.OpenWeb();
                new FeatureReceiver().FeatureActivated(properties);
            }
            Console.WriteLine("Feature activated on " + webUrl);
        }
    }
}
