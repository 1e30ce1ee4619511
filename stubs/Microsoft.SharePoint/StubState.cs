// Stand-in for SharePoint, written for this project: where the stand-in keeps its state.
// SharePoint keeps sites, webs, files and farm settings in its databases; this stand-in keeps them
// as readable XML below the folder named by SHAREPOINT_STUB_ROOT (default: ./sharepoint-stub).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

[assembly: InternalsVisibleTo("Microsoft.Office.InfoPath.Server")]

namespace Microsoft.SharePoint
{
    internal static class StubState
    {
        internal static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("SHAREPOINT_STUB_ROOT");
                return Path.GetFullPath(string.IsNullOrEmpty(root) ? "sharepoint-stub" : root);
            }
        }

        internal static T Load<T>(string path) where T : new()
        {
            if (!File.Exists(path))
                return new T();
            using (FileStream stream = File.OpenRead(path))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }

        internal static void Save<T>(string path, T data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream stream = File.Create(path))
                new XmlSerializer(typeof(T)).Serialize(stream, data);
        }

        /// <summary>A folder name made from a url, e.g. "localhost_sites_demo".</summary>
        internal static string FolderName(string url)
        {
            Uri uri = new Uri(url);
            return (uri.Authority + uri.AbsolutePath.TrimEnd('/')).Replace('/', '_').Replace(':', '_');
        }

        internal static List<PropertyData> ToList(Hashtable table)
        {
            List<PropertyData> list = new List<PropertyData>();
            foreach (DictionaryEntry entry in table)
                list.Add(new PropertyData { Name = entry.Key.ToString(), Value = entry.Value == null ? null : entry.Value.ToString() });
            list.Sort((a, b) => string.CompareOrdinal(a.Name, b.Name));
            return list;
        }

        internal static Hashtable ToTable(List<PropertyData> list)
        {
            Hashtable table = new Hashtable();
            foreach (PropertyData property in list)
                table[property.Name] = property.Value;
            return table;
        }
    }

    public class PropertyData
    {
        [XmlAttribute] public string Name;
        [XmlAttribute] public string Value;
    }

    [XmlRoot("Site")]
    public class SiteData
    {
        [XmlAttribute] public Guid Id;
        [XmlAttribute] public string Url;
        [XmlElement("Web")] public List<WebData> Webs = new List<WebData>();
    }

    public class SecurableData
    {
        [XmlAttribute] public bool HasUniqueRoleAssignments;
        [XmlArrayItem("RoleAssignment")] public List<RoleAssignmentData> RoleAssignments = new List<RoleAssignmentData>();
    }

    public class RoleAssignmentData
    {
        [XmlAttribute] public string Member;
        [XmlAttribute] public string Roles;
    }

    public class WebData : SecurableData
    {
        [XmlAttribute] public Guid Id;
        /// <summary>Url below the site, "" for the root web.</summary>
        [XmlAttribute] public string Url;
        [XmlAttribute] public string Title;
        [XmlAttribute] public string Description;
        [XmlAttribute] public int Locale = 1033;
        [XmlAttribute] public bool HasUniqueRoleDefinitions;
        [XmlArrayItem("RoleDefinition")] public List<string> RoleDefinitions = new List<string>();
        [XmlArrayItem("Property")] public List<PropertyData> AllProperties = new List<PropertyData>();
        [XmlArrayItem("Node")] public List<NodeData> QuickLaunch = new List<NodeData>();
        [XmlElement("File")] public List<FileData> Files = new List<FileData>();
        [XmlIgnore] public Hashtable AllPropertiesTable;
    }

    public class NodeData
    {
        [XmlAttribute] public int Id;
        [XmlAttribute] public string Title;
        [XmlAttribute] public string Url;
        [XmlElement("Node")] public List<NodeData> Children = new List<NodeData>();
    }

    public class FileData : SecurableData
    {
        /// <summary>Url below the web.</summary>
        [XmlAttribute] public string Url;
        [XmlAttribute] public bool CheckedIn;
        [XmlAttribute] public bool Published;
        [XmlAttribute] public bool Approved;
        [XmlArrayItem("Property")] public List<PropertyData> Properties = new List<PropertyData>();
        [XmlArrayItem("WebPart")] public List<WebPartData> WebParts = new List<WebPartData>();
    }

    public class WebPartData
    {
        [XmlAttribute] public string ID;
        [XmlAttribute] public string Title;
        [XmlAttribute] public string Zone;
        [XmlAttribute] public int Order;
    }
}
