// Stand-in for SharePoint's SPSite (a site collection), written for this project. The site is one
// XML file, sites/<host_path>/site.xml below the state folder; uploaded files lie beside it.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public class SPSite : IDisposable
    {
        private readonly string _requestedUrl;
        internal readonly SiteData Data;

        /// <summary>Opens the site whose Url is the longest prefix of url, or creates one at url.</summary>
        public SPSite(string requestedUrl)
        {
            _requestedUrl = requestedUrl.TrimEnd('/');
            foreach (SiteData site in LoadAll())
            {
                if ((_requestedUrl.Equals(site.Url, StringComparison.OrdinalIgnoreCase) || _requestedUrl.StartsWith(site.Url + "/", StringComparison.OrdinalIgnoreCase))
                    && (Data == null || site.Url.Length > Data.Url.Length))
                    Data = site;
            }
            // If no stored site matches, a new site is created and saved at the requested url.
            // SharePoint does not create one here: it throws FileNotFoundException.
            if (Data == null)
            {
                Data = new SiteData { Id = Guid.NewGuid(), Url = _requestedUrl };
                Data.Webs.Add(new WebData
                {
                    Id = Guid.NewGuid(), Url = "", Title = "", HasUniqueRoleAssignments = true, HasUniqueRoleDefinitions = true,
                    RoleDefinitions = new List<string> { "Full Control", "Design", "Contribute", "Read" }
                });
                Save();
            }
        }

        public SPSite(Guid id)
        {
            foreach (SiteData site in LoadAll())
                if (site.Id == id)
                    Data = site;
            if (Data == null)
                throw new FileNotFoundException("The site with the id " + id + " could not be found.");
            _requestedUrl = Data.Url;
        }

        public Guid ID { get { return Data.Id; } }

        public string Url { get { return Data.Url; } }

        public SPWeb RootWeb { get { return OpenWebData(""); } }

        public SPWebApplication WebApplication { get { return new SPWebApplication(new Uri(Data.Url).Authority); } }

        internal string Folder { get { return Path.Combine(Path.Combine(StubState.Root, "sites"), StubState.FolderName(Data.Url)); } }

        /// <summary>Opens the web at the url given to the constructor.</summary>
        public SPWeb OpenWeb()
        {
            return OpenWeb(_requestedUrl.Substring(Data.Url.Length));
        }

        /// <summary>Opens a web by its url below the site (or its server-relative url).</summary>
        public SPWeb OpenWeb(string strUrl)
        {
            string sitePath = new Uri(Data.Url).AbsolutePath.TrimEnd('/');
            string url = strUrl.Trim('/');
            if (sitePath.Length > 0 && ("/" + url + "/").StartsWith(sitePath + "/", StringComparison.OrdinalIgnoreCase))
                url = url.Substring(sitePath.Length - 1).Trim('/');
            return OpenWebData(url);
        }

        public SPWeb OpenWeb(Guid gWebId)
        {
            WebData web = Data.Webs.Find(w => w.Id == gWebId);
            if (web == null)
                throw new FileNotFoundException("The web with the id " + gWebId + " could not be found.");
            return new SPWeb(this, web);
        }

        internal SPWeb OpenWebData(string url)
        {
            WebData web = FindWeb(url);
            // This throws at once. SharePoint's OpenWeb returns an SPWeb whose Exists is false
            // when the web is missing, but the SPWeb here has no Exists.
            if (web == null)
                throw new FileNotFoundException("The web '" + url + "' does not exist in the site " + Data.Url + ".");
            return new SPWeb(this, web);
        }

        internal WebData FindWeb(string url)
        {
            return Data.Webs.Find(w => string.Equals(w.Url, url, StringComparison.OrdinalIgnoreCase));
        }

        internal void Save()
        {
            foreach (WebData web in Data.Webs)
                if (web.AllPropertiesTable != null)
                    web.AllProperties = StubState.ToList(web.AllPropertiesTable);
            StubState.Save(Path.Combine(Folder, "site.xml"), Data);
        }

        private static IEnumerable<SiteData> LoadAll()
        {
            string sites = Path.Combine(StubState.Root, "sites");
            if (!Directory.Exists(sites))
                yield break;
            foreach (string folder in Directory.GetDirectories(sites))
            {
                string file = Path.Combine(folder, "site.xml");
                if (File.Exists(file))
                    yield return StubState.Load<SiteData>(file);
            }
        }

        /// <summary>
        /// Dispose does nothing because nothing is held open. SharePoint's SPSite releases its
        /// unmanaged resources here.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
