// Stand-in for SharePoint's SPLimitedWebPartManager, written for this project. The web parts of a
// page are <WebPart ID Title Zone Order> elements of its <File> in the site's XML file.
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Web.UI.WebControls.WebParts;

namespace Microsoft.SharePoint.WebPartPages
{
    /// <summary>The web part that the stand-in makes from an imported .webpart or .dwp file.</summary>
    public class ImportedWebPart : System.Web.UI.WebControls.WebParts.WebPart
    {
    }

    public class SPLimitedWebPartManager : IDisposable
    {
        private readonly SPWeb _web;
        private readonly FileData _file;

        internal SPLimitedWebPartManager(SPWeb web, FileData file)
        {
            _web = web;
            _file = file;
        }

        public List<System.Web.UI.WebControls.WebParts.WebPart> WebParts
        {
            get
            {
                List<System.Web.UI.WebControls.WebParts.WebPart> webParts = new List<System.Web.UI.WebControls.WebParts.WebPart>();
                foreach (WebPartData data in _file.WebParts)
                    webParts.Add(new ImportedWebPart { ID = data.ID, Title = data.Title });
                return webParts;
            }
        }

        /// <summary>Reads the web part's Title from the file (.dwp: a Title element; .webpart: the Title property).</summary>
        public System.Web.UI.WebControls.WebParts.WebPart ImportWebPart(XmlReader reader, out string errorMessage)
        {
            errorMessage = null;
            string title = null;
            foreach (XElement element in XDocument.Load(reader).Descendants())
            {
                if (element.Name.LocalName == "Title" || (element.Name.LocalName == "property" && (string)element.Attribute("name") == "Title"))
                {
                    title = element.Value;
                    break;
                }
            }
            return new ImportedWebPart { Title = title };
        }

        public void AddWebPart(System.Web.UI.WebControls.WebParts.WebPart webPart, string zoneId, int zoneIndex)
        {
            _file.WebParts.Add(new WebPartData { ID = webPart.ID, Title = webPart.Title, Zone = zoneId, Order = zoneIndex });
            _web.Update();
        }

        public void DeleteWebPart(System.Web.UI.WebControls.WebParts.WebPart webPart)
        {
            _file.WebParts.RemoveAll(w => w.ID == webPart.ID);
            _web.Update();
        }

        public void OpenWebPart(System.Web.UI.WebControls.WebParts.WebPart webPart)
        {
        }

        public void MoveWebPart(System.Web.UI.WebControls.WebParts.WebPart webPart, string zoneId, int zoneIndex)
        {
            WebPartData data = _file.WebParts.Find(w => w.ID == webPart.ID);
            data.Zone = zoneId;
            data.Order = zoneIndex;
            _web.Update();
        }

        public void SaveChanges(System.Web.UI.WebControls.WebParts.WebPart webPart)
        {
            _web.Update();
        }

        public void Dispose()
        {
        }
    }
}
