// Stand-in for SharePoint's SPWeb and SPWebCollection, written for this project. A web is one
// <Web> element of its site's XML file; Update and the calls that change it save that file.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using Microsoft.SharePoint.Navigation;

namespace Microsoft.SharePoint
{
    public class SPWeb : ISecurableObject, IDisposable
    {
        private readonly SPSite _site;
        internal readonly WebData Data;

        internal SPWeb(SPSite site, WebData data)
        {
            _site = site;
            // Every SPWeb opened through one SPSite shares the same WebData. A change such as a
            // new Title shows in the others and is written by any later save of that site. In
            // SharePoint each SPWeb object keeps its own changes until its Update.
            Data = data;
        }

        public Guid ID { get { return Data.Id; } }

        public string Url { get { return Data.Url.Length == 0 ? _site.Url : _site.Url + "/" + Data.Url; } }

        public SPSite Site { get { return _site; } }

        public bool IsRootWeb { get { return Data.Url.Length == 0; } }

        public SPWeb ParentWeb
        {
            get
            {
                if (IsRootWeb)
                    return null;
                int slash = Data.Url.LastIndexOf('/');
                return _site.OpenWebData(slash < 0 ? "" : Data.Url.Substring(0, slash));
            }
        }

        public string Title
        {
            get { return Data.Title; }
            set { Data.Title = value; }
        }

        public string Description
        {
            get { return Data.Description; }
            set { Data.Description = value; }
        }

        public CultureInfo Locale { get { return new CultureInfo(Data.Locale); } }

        /// <summary>The web's property bag; saved by Update.</summary>
        public Hashtable AllProperties
        {
            get
            {
                if (Data.AllPropertiesTable == null)
                    Data.AllPropertiesTable = StubState.ToTable(Data.AllProperties);
                return Data.AllPropertiesTable;
            }
        }

        public SPNavigation Navigation { get { return new SPNavigation(this); } }

        public SPWebCollection Webs { get { return new SPWebCollection(this); } }

        public SPFileCollection Files { get { return new SPFileCollection(this); } }

        public bool HasUniqueRoleDefinitions { get { return Data.HasUniqueRoleDefinitions; } }

        public SPRoleDefinitionCollection RoleDefinitions { get { return new SPRoleDefinitionCollection(Data.RoleDefinitions); } }

        public SPRoleAssignmentCollection RoleAssignments { get { return new SPRoleAssignmentCollection(Data, _site); } }

        public void BreakRoleInheritance(bool CopyRoleAssignments)
        {
            SPRoleAssignmentCollection.Break(Data, IsRootWeb ? null : ParentWeb.EffectiveSecurity, CopyRoleAssignments, _site);
        }

        /// <summary>The assignments that apply here: this web's own, or those of the web it inherits from.</summary>
        internal SecurableData EffectiveSecurity { get { return Data.HasUniqueRoleAssignments || IsRootWeb ? Data : ParentWeb.EffectiveSecurity; } }

        public void ResetRoleInheritance()
        {
            SPRoleAssignmentCollection.Reset(Data, _site);
        }

        internal string Folder { get { return Path.Combine(_site.Folder, Data.Url); } }

        public SPFile GetFile(string strUrl)
        {
            if (strUrl.StartsWith(Url + "/", StringComparison.OrdinalIgnoreCase))
                strUrl = strUrl.Substring(Url.Length);
            return new SPFile(this, strUrl.TrimStart('/'));
        }

        public void Update()
        {
            _site.Save();
        }

        /// <summary>Deletes the web with its sub webs and files.</summary>
        public void Delete()
        {
            // Sub webs are removed along with this web. SharePoint refuses to delete a web that
            // still has sub webs.
            _site.Data.Webs.RemoveAll(w => w == Data || w.Url.StartsWith(Data.Url + "/", StringComparison.OrdinalIgnoreCase));
            if (Directory.Exists(Folder))
                Directory.Delete(Folder, true);
            _site.Save();
        }

        /// <summary>
        /// Dispose does nothing, unlike SharePoint's SPWeb, which releases its resources.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>The direct sub webs of a web.</summary>
    public class SPWebCollection
    {
        private readonly SPWeb _web;

        internal SPWebCollection(SPWeb web)
        {
            _web = web;
        }

        private string ChildUrl(string name)
        {
            return _web.IsRootWeb ? name.Trim('/') : _web.Data.Url + "/" + name.Trim('/');
        }

        /// <summary>The sub web with that url below this web, or null.</summary>
        public SPWeb this[string name]
        {
            get
            {
                WebData data = _web.Site.FindWeb(ChildUrl(name));
                return data == null ? null : new SPWeb(_web.Site, data);
            }
        }

        public SPWeb Add(string strWebUrl)
        {
            WebData data = new WebData { Id = Guid.NewGuid(), Url = ChildUrl(strWebUrl), Title = "", Locale = _web.Data.Locale };
            _web.Site.Data.Webs.Add(data);
            _web.Site.Save();
            return new SPWeb(_web.Site, data);
        }
    }
}
