/*
 * Base class for tests that run the importer and admin code. The constructor creates a unique
 * folder under the temp path and points SHAREPOINT_STUB_ROOT at its state subfolder. The helpers
 * write input files into that folder and read results back from the site.xml under state/sites.
 * Because the environment variable is process-wide, the assembly attribute turns off parallel test
 * runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DE.Daltedor.SharePoint.Common.Deployment;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DE.Daltedor.Tests
{
    /// <summary>A fresh stand-in state folder per test, and imports as the console programs run them.</summary>
    public abstract class StubTestBase
    {
        protected const string SiteUrl = "http://localhost/sites/demo";
        protected readonly string Dir = Path.Combine(Path.GetTempPath(), "sp-" + Guid.NewGuid().ToString("N"));

        protected StubTestBase()
        {
            Directory.CreateDirectory(Dir);
            // Set in the constructor, before the test body opens any SPSite.
            Environment.SetEnvironmentVariable("SHAREPOINT_STUB_ROOT", Path.Combine(Dir, "state"));
        }

        protected string Write(string name, string text)
        {
            string path = Path.Combine(Dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        protected string Structure(string body, string name = "structure.xml")
        {
            // The Root's Path is Dir, so Items without their own Path resolve to files written
            // with Write.
            return Write(name, "<Root xmlns=\"http://daltedor/2009/07/Deployment/1.0/ContentStructure\" Title=\"Root\" Path=\"" + Dir + "\">" + body + "</Root>");
        }

        /// <summary>Imports as the console program does.</summary>
        protected void Import(string body, string url = SiteUrl)
        {
            new ContentStructureImporter(Structure(body), url).Execute();
        }

        protected XElement Web(string url = "")
        {
            // Single requires exactly one site.xml, so this fails if no import or site access has
            // written one yet.
            string file = Directory.GetFiles(Path.Combine(Dir, "state", "sites"), "site.xml", SearchOption.AllDirectories).Single();
            // The root web has Url "". The method returns null when no web matches, which tests
            // for deleted webs rely on.
            return XDocument.Load(file).Root.Elements("Web").SingleOrDefault(w => (string)w.Attribute("Url") == url);
        }

        protected XElement FileOf(string url, string webUrl = "")
        {
            return Web(webUrl).Elements("File").SingleOrDefault(f => (string)f.Attribute("Url") == url);
        }

        protected static string Roles(XElement securable, string member)
        {
            // Returns null when the member has no assignment. Otherwise it returns the stored
            // Roles string, such as "Read;Contribute".
            return securable.Element("RoleAssignments").Elements().Where(a => (string)a.Attribute("Member") == member).Select(a => (string)a.Attribute("Roles")).SingleOrDefault();
        }

        protected static string Prop(XElement owner, string list, string name)
        {
            // The list argument names the child element to search, such as Properties or
            // AllProperties.
            return owner.Element(list).Elements().Where(p => (string)p.Attribute("Name") == name).Select(p => (string)p.Attribute("Value")).SingleOrDefault();
        }
    }
}
