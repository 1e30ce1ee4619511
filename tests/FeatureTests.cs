/*
 * Drives the content structure feature receiver and the SPContentStructure console entry point
 * against the per-test site state. Activate builds SPFeatureReceiverProperties with the feature
 * folder set to Dir and, optionally, a ContentStructureXmlPath property, then calls
 * FeatureActivated. WriteStructure writes a Root file whose Path="art" resolves relative to that
 * folder. Results are checked through site.xml and the uploaded files under state/sites.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using DE.Daltedor.SharePoint.Common.Deployment.FileExtensionActions;
using DE.Daltedor.SharePoint.ContentStructureDemoReceiver;
using Microsoft.SharePoint;
using Xunit;

namespace DE.Daltedor.Tests
{
    public class FeatureTests : StubTestBase
    {
        private const string Ns = "http://daltedor/2009/07/Deployment/1.0/ContentStructure";

        /// <summary>Activates the feature as SharePoint does, with the feature folder Dir.</summary>
        private void Activate(object parent, string contentStructureXmlPath)
        {
            // RootDirectory = Dir is the base that relative XML paths and the "art" Path resolve
            // against.
            var properties = new SPFeatureReceiverProperties { Feature = new SPFeature { Parent = parent }, Definition = new SPFeatureDefinition { RootDirectory = Dir } };
            // Passing null leaves the property out entirely, which MissingProperty_ImportsNothing
            // relies on.
            if (contentStructureXmlPath != null)
                properties.Definition.Properties.Add(new SPFeatureProperty("ContentStructureXmlPath", contentStructureXmlPath));
            new FeatureReceiver().FeatureActivated(properties);
        }

        private void WriteStructure(string name, string body)
        {
            Write(name, "<Root xmlns=\"" + Ns + "\" Title=\"R\" Path=\"art\">" + body + "</Root>");
        }

        [Fact]
        public void FeatureActivated_ImportsIntoWebOrSiteParent()
        {
            Write("art/a.txt", "a");
            WriteStructure("s.xml", "<Item Title=\"a.txt\" Action=\"Add\" />");
            Import("<Web Title=\"sub\" Action=\"Add\" />");
            using (var site = new SPSite(SiteUrl))
            {
                // The same structure is activated once with a web as parent and once with the site
                // as parent. The site case is expected to import into the root web.
                Activate(site.OpenWeb("sub"), "s.xml");
                Activate(site, "s.xml");
            }
            Assert.NotNull(FileOf("a.txt", "sub"));
            Assert.NotNull(FileOf("a.txt"));
            // The uploaded content lands in the state folder, under a folder named from the host
            // and site path and then the web URL.
            Assert.Equal("a", File.ReadAllText(Path.Combine(Dir, "state/sites/localhost_sites_demo/sub/a.txt")));
        }

        [Fact]
        public void SecondConsole_ImportsThroughItsMain()
        {
            Write("b.txt", "b");
            string structure = Structure("<Item Title=\"b.txt\" Action=\"Add\" />");
            // Main is a non-public static method found by reflection. The assembly is loaded by
            // name, so SPContentStructure must be resolvable from the test's load context.
            MethodInfo main = Assembly.Load("SPContentStructure").GetTypes().Single(t => t.Name == "Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            // The arguments are the structure file path, then the site URL.
            main.Invoke(null, new object[] { new[] { structure, SiteUrl } });
            Assert.NotNull(FileOf("b.txt"));
        }

        [Fact]
        public void ContentStructureXmlPath_SkipsEmptySegmentsAndResolvesRelativeAndRootedPaths()
        {
            Write("art/a.txt", "a");
            Write("art/b.txt", "b");
            string action = "<FileExtensionActions><FileExtensionAction>" + typeof(RecordingAction).AssemblyQualifiedName + "</FileExtensionAction></FileExtensionActions>";
            WriteStructure("a.xml", action + "<Item Title=\"a.txt\" Action=\"Add\" />");
            WriteStructure("b.xml", action + "<Item Title=\"b.txt\" Action=\"Add\" />");
            using (var site = new SPSite(SiteUrl))
            {
                // The leading, doubled and trailing semicolons produce empty segments, which are
                // expected to be skipped. "a.xml" resolves relative to Dir, and the second path is
                // rooted.
                Activate(site.RootWeb, ";a.xml;;" + Path.Combine(Dir, "b.xml") + ";");
            }
            Assert.NotNull(FileOf("a.txt"));
            Assert.NotNull(FileOf("b.txt"));
        }

        [Fact]
        public void MissingProperty_ImportsNothing()
        {
            using (var site = new SPSite(SiteUrl))
            {
                Activate(site.RootWeb, null);
            }
            Assert.Empty(Web().Elements("File"));
        }

        [Fact]
        public void DeferredHandlers_RunOncePerFolderAfterTheImport()
        {
            // Calls is static and shared across tests, so it is cleared before this import.
            RecordingAction.Calls.Clear();
            Write("art/x/1.log", "1");
            Write("art/x/2.log", "2");
            Write("art/y/3.log", "3");
            Write("art/y/form.xsn", "xsn");
            WriteStructure("s.xml", "<FileExtensionActions><FileExtensionAction>" + typeof(RecordingAction).AssemblyQualifiedName + "</FileExtensionAction>"
                + "<FileExtensionAction>" + typeof(XsnFileExtensionAction).AssemblyQualifiedName + "</FileExtensionAction></FileExtensionActions>"
                + "<Item Title=\"1.log\" Path=\"art\\x\\1.log\" Action=\"Add\" /><Item Title=\"2.log\" Path=\"art\\x\\2.log\" Action=\"Add\" /><Item Title=\"3.log\" Path=\"art\\y\\3.log\" Action=\"Add\" />"
                + "<Item Title=\"form.xsn\" Path=\"art\\y\\form.xsn\" Action=\"Add\" />");
            using (var site = new SPSite(SiteUrl))
            {
                Activate(site.RootWeb, "s.xml");
            }
            // RecordingAction marks .log with false, so the folder-level ExecuteAction runs once
            // per folder that holds .log files. art\x is called once for its two files, and the
            // calls are expected after the import, not per file.
            Assert.Equal(new[] { @"folder art\x", @"folder art\y" }, RecordingAction.Calls);
            // XsnFileExtensionAction records the form file's full source path in
            // state/formtemplates.xml.
            Assert.Contains("File=\"" + Path.Combine(Dir, "art/y/form.xsn") + "\"", File.ReadAllText(Path.Combine(Dir, "state/formtemplates.xml")));
        }
    }
}
