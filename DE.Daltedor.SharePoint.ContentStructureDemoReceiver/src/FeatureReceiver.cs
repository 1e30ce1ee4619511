/*
 * On activation of a site- or web-scoped feature, reads the feature property
 * ContentStructureXmlPath, splits it on semicolons and passes each path to
 * ContentStructureImporter. Paths are imported in order, and a failed import is rethrown, which
 * stops later paths and fails activation.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using DE.Daltedor.SharePoint.Common.Deployment;

namespace DE.Daltedor.SharePoint.ContentStructureDemoReceiver
{
    public class FeatureReceiver : SPFeatureReceiver
    {
        public override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
            base.FeatureActivated(properties);

            // For web-scoped features the owning site collection is used; for any other scope
            // contextSite stays null and nothing is imported.
            SPSite contextSite = properties.Feature.Parent as SPSite;
            if (contextSite == null)
            {
                SPWeb contextWeb = properties.Feature.Parent as SPWeb;
                if (contextWeb != null) contextSite = contextWeb.Site;
            }

            if (contextSite != null)
            {
                string contentStructureXmlPathes = GetFeatureReceiverPropertyValue(properties, "ContentStructureXmlPath");
                if (!String.IsNullOrEmpty(contentStructureXmlPathes))
                {
                    // Empty entries are dropped but whitespace is not trimmed, so "a.xml;;b.xml"
                    // gives two paths.
                    string[] contentStructures = contentStructureXmlPathes.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string contentStructureXmlPath in contentStructures)
                    {
                        ImportContentStructure(properties, contentStructureXmlPath);
                    }
                }
            }

        }

        private static void ImportContentStructure(SPFeatureReceiverProperties properties, string contentStructureXmlPath)
        {
            try
            {
                Trace.WriteLine(">>> ContentStructure wird importiert");

                // A relative path such as "Data\s.xml" becomes RootDirectory\Data\s.xml, inside
                // the feature's folder.
                if (!Path.IsPathRooted(contentStructureXmlPath))
                    contentStructureXmlPath = Path.Combine(properties.Definition.RootDirectory, contentStructureXmlPath);

                ContentStructureImporter.Execute(contentStructureXmlPath, properties);

                Trace.WriteLine(">>> Das Aktivieren war erfolgreich.");
            }
            catch (Exception)
            {
                Trace.WriteLine(">>> Das Aktivieren war nicht erfolgreich.");
                // Rethrowing keeps the original stack trace and makes the activation fail.
                throw;
            }
        }


        private static string GetFeatureReceiverPropertyValue(SPFeatureReceiverProperties properties, string propertyName)
        {
            try
            {
                // Any exception while reading the value, such as for a missing property, becomes
                // null, which the caller treats like an empty value.
                return properties.Definition.Properties[propertyName].Value;
            }
            catch (Exception)
            {
                return null;
            }
        }

    }
}
