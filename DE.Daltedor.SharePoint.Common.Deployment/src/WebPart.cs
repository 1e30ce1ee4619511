/*
 * Describes one web part entry of a deployment content structure, read from XML with its zone,
 * order and the path of a web part import file, and applies that entry to a page through an
 * SPLimitedWebPartManager. ImportWebPart compares the definition's Action with whether a matching
 * part already exists, and from that creates, replaces, deletes or keeps the part. CreateWebPart
 * reads the import file, imports the part and adds it to the page. A closed part is then reopened,
 * moved to the defined zone and order, and saved.
 */
namespace DE.Daltedor.SharePoint.Common.Deployment
{
    using System;
    using System.Xml.Serialization;
    using Microsoft.SharePoint.WebPartPages;
    using System.Web.UI.WebControls.WebParts;
    using System.Diagnostics;
    using System.Xml;

    /// <summary>
    /// Represents definition of a webpart
    /// </summary>
    [Serializable, XmlRoot(Namespace="http://daltedor/2009/07/Deployment/1.0/ContentStructure", IsNullable=false),
    XmlType(AnonymousType=true, Namespace="http://daltedor/2009/07/Deployment/1.0/ContentStructure")]
    public class WebPart : NamedElement
    {
        /// <summary>
        /// Backs Zone; it is passed as the zone ID to AddWebPart and MoveWebPart.
        /// </summary>
        private string zoneField;
        
        /// <summary>
        /// Backs Order; it stays 0 when the attribute is absent and is used as the zone index when
        /// adding or moving.
        /// </summary>
        private int orderField;

        /// <summary>
        /// Backs ImportXml; it is passed to GetFeatureRootedPath before the file is read.
        /// </summary>
        private string importXmlField;

        /// <summary>
        /// Gets or sets name of the webpart zone
        /// </summary>
        [XmlAttribute()]
        public string Zone
        {
            get
            {
                return this.zoneField;
            }
            set
            {
                this.zoneField = value;
            }
        }
      
        /// <summary>
        /// Gets or sets the relative order
        /// </summary>
        [XmlAttribute()]
        public int Order
        {
            get
            {
                return this.orderField;
            }
            set
            {
                this.orderField = value;
            }
        }

        /// <summary>
        /// Gets or sets the import xml relative path
        /// </summary>
        [XmlAttribute()]
        public string ImportXml
        {
            get
            {
                return this.importXmlField;
            }
            set
            {
                this.importXmlField = value;
            }
        }

        /// <summary>
        /// Imports the WebPart to the page.
        /// </summary>
        /// <param name="webPartDefinition">Information how to install the webpart</param>
        /// <param name="webPart">The existing webpart, or null if there is none</param>
        /// <param name="webPartManager">Webpart manager of the page to operate</param>
        protected internal void ImportWebPart(WebPart webPartDefinition, global::System.Web.UI.WebControls.WebParts.WebPart webPart, SPLimitedWebPartManager webPartManager)
        {
            Trace.WriteLine("Try to import WebPart '" + webPartDefinition.Title + "' in '" + webPartDefinition.Zone + "'.", "ContentStructureImporter:ImportWebPart");

            // element doesn't exists allready
            if (webPart == null)
            {
                // Only Add and Replace can create a missing part; Delete or any other action on a
                // missing part ends here without changes.
                if (webPartDefinition.Action == ActionType.Add || webPartDefinition.Action == ActionType.Replace)
                {
                    webPart = CreateWebPart(webPartDefinition, webPartManager);
                }
                else
                {
                    // Can't delete or update an not existing WebPart
                    return;
                }
            }
            // element allready exists
            else
            {
                // For an existing part, Replace deletes it and then creates a fresh one, and
                // Delete removes it and stops. Any other action keeps the existing part, which
                // then only gets the closed-part handling below.
                if (webPartDefinition.Action == ActionType.Replace)
                {
                    // delete the web part and import a new one
                    webPartManager.DeleteWebPart(webPart);
                    webPart = CreateWebPart(webPartDefinition, webPartManager);
                }
                else if (webPartDefinition.Action == ActionType.Delete)
                {
                    webPartManager.DeleteWebPart(webPart);
                    return;
                }
            }

            // Only a closed part is opened, moved and saved; an open part keeps its current zone
            // and order even if the definition differs.
            if (webPart.IsClosed)
            {
                webPartManager.OpenWebPart(webPart);
                webPartManager.MoveWebPart(webPart, webPartDefinition.Zone, webPartDefinition.Order);
                webPartManager.SaveChanges(webPart);
            }

            Trace.WriteLine("WebPart '" + webPartDefinition.Title + "' in '" + webPartDefinition.Zone + "' imported.", "ContentStructureImporter:ImportWebPart");
        }

        private global::System.Web.UI.WebControls.WebParts.WebPart CreateWebPart(WebPart webPartDefinition, SPLimitedWebPartManager webPartManager)
        {
            Trace.WriteLine("Try to create WebPart '" + webPartDefinition.Title + "' in '" + webPartDefinition.Zone + "'.", "ContentStructureImporter:CreateWebPart");

            XmlTextReader reader = null;
            try
            {
                reader = new XmlTextReader(GetFeatureRootedPath(webPartDefinition.ImportXml));
                // Clearing the resolver stops the reader from fetching external DTDs or entities
                // that the import file references.
                reader.XmlResolver = null;

                string errorMessage;
                // The errorMessage output is not read; any exception thrown while reading or
                // importing goes to the catch below.
                global::System.Web.UI.WebControls.WebParts.WebPart wp = webPartManager.ImportWebPart(reader, out errorMessage);
                // The definition's Title becomes the part ID; when Title is null, the ID from the
                // import file is kept.
                wp.ID = webPartDefinition.Title ?? wp.ID;

                webPartManager.AddWebPart(wp, webPartDefinition.Zone, webPartDefinition.Order);
                return wp;
            }
            catch (Exception ex)
            {
                // Every failure in this block, including the add, is wrapped together with the
                // import file path, so callers see one exception type.
                throw new ContentStructureImporterException("Error while importing webpart file '" + webPartDefinition.ImportXml + "'", ex);
            }
            finally
            {
                // The reader is null when its constructor threw, so the check avoids a second
                // exception in this block.
                if (reader != null)
                {
                    reader.Close();
                }

                Trace.WriteLine("WebPart '" + webPartDefinition.Title + "' in '" + webPartDefinition.Zone + "' created.", "ContentStructureImporter:ImportItem");
            }
        }
    }
}
