// Stand-in for SharePoint's SPFile, SPFileCollection and SPListItem, written for this project.
// A file's content is a plain file at its url below the site's folder; its properties, check-in,
// publish and approve state, role assignments and web parts are a <File> element of its web.
using System;
using System.Collections;
using System.IO;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint.WebPartPages;

namespace Microsoft.SharePoint
{
    public class SPFileCollection
    {
        private readonly SPWeb _web;

        internal SPFileCollection(SPWeb web)
        {
            _web = web;
        }

        public SPFile Add(string urlOfFile, byte[] file, Hashtable properties, bool overwrite)
        {
            SPFile spFile = _web.GetFile(urlOfFile);
            // SharePoint throws SPException here, so a catch for that type will not see this
            // InvalidOperationException.
            if (spFile.Exists && !overwrite)
                throw new InvalidOperationException("A file with the name " + urlOfFile + " already exists.");
            if (spFile.Exists)
                _web.Data.Files.Remove(spFile.Data);
            spFile.Data = new FileData { Url = spFile.WebRelativeUrl, Properties = StubState.ToList(properties ?? new Hashtable()) };
            _web.Data.Files.Add(spFile.Data);
            Directory.CreateDirectory(Path.GetDirectoryName(spFile.LocalPath));
            File.WriteAllBytes(spFile.LocalPath, file);
            _web.Update();
            return spFile;
        }
    }

    public class SPFile
    {
        private readonly SPWeb _web;
        internal readonly string WebRelativeUrl;
        internal FileData Data;
        private Hashtable _properties;

        internal SPFile(SPWeb web, string webRelativeUrl)
        {
            _web = web;
            WebRelativeUrl = webRelativeUrl.Replace('\\', '/');
            Data = web.Data.Files.Find(f => string.Equals(f.Url, WebRelativeUrl, StringComparison.OrdinalIgnoreCase));
        }

        internal string LocalPath { get { return Path.Combine(_web.Folder, WebRelativeUrl); } }

        public bool Exists { get { return Data != null; } }

        public string Name { get { return Path.GetFileName(WebRelativeUrl); } }

        public SPListItem Item { get { return new SPListItem(_web, Data); } }

        /// <summary>The file's properties; saved by Update.</summary>
        public Hashtable Properties
        {
            get { return _properties ?? (_properties = StubState.ToTable(Data.Properties)); }
        }

        public void Update()
        {
            if (_properties != null)
                Data.Properties = StubState.ToList(_properties);
            _web.Update();
        }

        public void Delete()
        {
            _web.Data.Files.Remove(Data);
            File.Delete(LocalPath);
            Data = null;
            _web.Update();
        }

        /// <summary>
        /// The comment is dropped here and in Publish and Approve. SharePoint keeps it with the
        /// file's version.
        /// </summary>
        public void CheckIn(string checkInComment)
        {
            Data.CheckedIn = true;
            _web.Update();
        }

        public void Publish(string comment)
        {
            Data.CheckedIn = Data.Published = true;
            _web.Update();
        }

        public void Approve(string comment)
        {
            Data.CheckedIn = Data.Published = Data.Approved = true;
            _web.Update();
        }

        /// <summary>
        /// The scope is ignored, and every manager sees the same shared web parts. SharePoint keeps
        /// separate shared and personal views.
        /// </summary>
        public SPLimitedWebPartManager GetLimitedWebPartManager(PersonalizationScope scope)
        {
            return new SPLimitedWebPartManager(_web, Data);
        }
    }

    /// <summary>The list item of a file, as far as its security goes.</summary>
    public class SPListItem : ISecurableObject
    {
        private readonly SPWeb _web;
        private readonly FileData _data;

        internal SPListItem(SPWeb web, FileData data)
        {
            _web = web;
            _data = data;
        }

        public SPRoleAssignmentCollection RoleAssignments { get { return new SPRoleAssignmentCollection(_data, _web.Site); } }

        public void BreakRoleInheritance(bool CopyRoleAssignments)
        {
            SPRoleAssignmentCollection.Break(_data, _web.EffectiveSecurity, CopyRoleAssignments, _web.Site);
        }

        public void ResetRoleInheritance()
        {
            SPRoleAssignmentCollection.Reset(_data, _web.Site);
        }
    }
}
