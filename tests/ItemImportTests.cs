/*
 * Tests item-level import: uploads, item and web part actions, bulk folder import, resource tokens
 * and per-file extension actions. Every import goes through the base class Import helper, and
 * results are read back from site.xml. RecordingAction is an extension action that logs to a
 * static list, so any test that inspects it clears the list first and relies on tests running one
 * at a time.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DE.Daltedor.SharePoint.Common.Deployment;
using DE.Daltedor.SharePoint.Common.Deployment.FileExtensionActions;
using Microsoft.SharePoint;
using Xunit;

namespace DE.Daltedor.Tests
{
    /// <summary>
    /// The bool after each extension selects per-file execution. Files ending in .txt get
    /// ExecuteAction(Item, SPFile) for each file, while .log is left to the folder-level call, as
    /// the tests that use this class check.
    /// </summary>
    [SupportedFileExtension(".txt", true)]
    [SupportedFileExtension(".log", false)]
    public class RecordingAction : IFileExtensionAction
    {
        /// <summary>
        /// Static and shared by every import that loads this action. Tests clear it before
        /// importing.
        /// </summary>
        public static readonly List<string> Calls = new List<string>();

        public SPFeatureReceiverProperties FeatureReceiverProperties { get; set; }

        /// <summary>
        /// The folder-level call receives a folder path, not a file.
        /// </summary>
        public void ExecuteAction(string filePath)
        {
            Calls.Add("folder " + filePath);
        }

        public void ExecuteAction(Item itemDefinition, SPFile file)
        {
            Calls.Add("file " + file.Name);
        }
    }

    public class ItemImportTests : StubTestBase
    {
        /// <summary>
        /// A minimal resx header. The {0} placeholder receives the data elements built by Data.
        /// </summary>
        private const string Resx = "<root><resheader name=\"resmimetype\"><value>text/microsoft-resx</value></resheader>"
            + "<resheader name=\"reader\"><value>System.Resources.ResXResourceReader, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>"
            + "<resheader name=\"writer\"><value>System.Resources.ResXResourceWriter, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>{0}</root>";

        private static string Data(string name, string value)
        {
            return "<data name=\"" + name + "\"><value>" + value + "</value></data>";
        }

        private string WebParts(string fileUrl)
        {
            // Formats each web part as ID:Title@ZoneOrder in document order, joined by commas. For
            // example, ID List, title List View, zone Left and order 2 give "List:List
            // View@Left2".
            return string.Join(",", FileOf(fileUrl).Element("WebParts").Elements().Select(w => w.Attribute("ID").Value + ":" + w.Attribute("Title").Value + "@" + w.Attribute("Zone").Value + w.Attribute("Order").Value));
        }

        [Fact]
        public void ConsoleImport_UploadsPageWithWebPartsAndProperties()
        {
            Write("page.aspx", "<html/>");
            Write("list.webpart", "<webParts><webPart><data><properties><property name=\"Title\" type=\"string\">List View</property></properties></data></webPart></webParts>");
            // The web part imports its XML from an absolute path. The structure's Title "List"
            // becomes the part's ID, and the title inside the .webpart file becomes its Title.
            Import("<Item Title=\"page.aspx\" Url=\"Pages/default.aspx\" Action=\"Add\" FileAction=\"Publish\"><Properties><Property Name=\"Owner\" Value=\"anna\" /></Properties>"
                + "<WebPart Title=\"List\" Zone=\"Left\" Order=\"2\" ImportXml=\"" + Dir + "/list.webpart\" Action=\"Add\" /></Item>");

            Assert.Equal("<html/>", File.ReadAllText(Path.Combine(Dir, "state/sites/localhost_sites_demo/Pages/default.aspx")));
            Assert.Equal("anna", Prop(FileOf("Pages/default.aspx"), "Properties", "Owner"));
            // FileAction="Publish" shows up on the stored file as Published="true".
            Assert.Equal("true", (string)FileOf("Pages/default.aspx").Attribute("Published"));
            Assert.Equal("List:List View@Left2", WebParts("Pages/default.aspx"));
        }

        [Fact]
        public void ItemActions_AddKeepsReplaceUploadsModifySetsDeleteRemoves()
        {
            foreach (var name in new[] { "add", "replace", "modify", "delete" })
                Write(name + ".txt", "one");
            Import("<Item Title=\"add.txt\" Action=\"Add\" /><Item Title=\"replace.txt\" Action=\"Add\" /><Item Title=\"modify.txt\" Action=\"Add\" /><Item Title=\"delete.txt\" Action=\"Add\" />");
            foreach (var name in new[] { "add", "replace", "modify", "delete" })
                Write(name + ".txt", "two");
            // Expected outcomes: Add keeps the existing "one"; Replace uploads "two"; Modify keeps
            // the content but sets K; Delete removes the file. none.txt has no Action and does not
            // exist, so it is not created, even with a FileAction.
            Import("<Item Title=\"add.txt\" Action=\"Add\" /><Item Title=\"replace.txt\" Action=\"Replace\" /><Item Title=\"modify.txt\" Action=\"Modify\"><Properties><Property Name=\"K\" Value=\"V\" /></Properties></Item>"
                + "<Item Title=\"delete.txt\" Action=\"Delete\" FileAction=\"CheckIn\" /><Item Title=\"none.txt\" FileAction=\"CheckIn\" />");

            string folder = Path.Combine(Dir, "state/sites/localhost_sites_demo");
            Assert.Equal("one", File.ReadAllText(Path.Combine(folder, "add.txt")));
            Assert.Equal("two", File.ReadAllText(Path.Combine(folder, "replace.txt")));
            Assert.Equal("one", File.ReadAllText(Path.Combine(folder, "modify.txt")));
            Assert.Equal("V", Prop(FileOf("modify.txt"), "Properties", "K"));
            Assert.False(File.Exists(Path.Combine(folder, "delete.txt")));
            Assert.Null(FileOf("delete.txt"));
            Assert.Null(FileOf("none.txt"));
        }

        [Fact]
        public void WebPartActions_OnExistingAndMissingWebParts()
        {
            Write("page.aspx", "<html/>");
            Write("a.dwp", "<WebPart><Title>A</Title></WebPart>");
            string part = "<WebPart Title=\"{0}\" Zone=\"Main\" Order=\"{1}\" ImportXml=\"" + Dir + "/a.dwp\" Action=\"{2}\" />";
            // The first import adds x, y and z with orders 0, 1 and 2.
            Import("<Item Title=\"page.aspx\" Action=\"Add\">" + string.Format(part, "x", 0, "Add") + string.Format(part, "y", 1, "Add") + string.Format(part, "z", 2, "Add") + "</Item>");
            // With Action None the page itself is left alone. Replace re-imports x at order 5,
            // Delete removes y, and Add keeps the existing z at order 2. Delete of the missing w
            // does nothing, and Replace of the missing v adds it at order 9.
            Import("<Item Title=\"page.aspx\" Action=\"None\">" + string.Format(part, "x", 5, "Replace") + string.Format(part, "y", 6, "Delete") + string.Format(part, "z", 7, "Add")
                + string.Format(part, "w", 8, "Delete") + string.Format(part, "v", 9, "Replace") + "</Item>");
            Assert.Equal("z:A@Main2,x:A@Main5,v:A@Main9", WebParts("page.aspx"));

            // A missing web part file is wrapped in ContentStructureImporterException, with the
            // path in the message.
            var error = Assert.Throws<ContentStructureImporterException>(() => Import("<Item Title=\"page.aspx\"><WebPart Title=\"n\" ImportXml=\"" + Dir + "/missing.dwp\" Action=\"Add\" /></Item>"));
            Assert.Equal("Error while importing webpart file '" + Dir + "/missing.dwp'", error.Message);
        }

        [Fact]
        public void BulkImport_ImportsFolderTreeAndHandlesMissingFolder()
        {
            Write("bulk/a.txt", "a");
            Write("bulk/sub/b.txt", "b");
            // IgnoreIfPathNotExists lets the second BulkImport skip its missing folder. Subfolders
            // keep their relative path as the URL, so bulk/sub/b.txt becomes sub/b.txt.
            Import("<BulkImport Path=\"" + Dir + "/bulk\" Action=\"Add\" /><BulkImport Path=\"" + Dir + "/nothing\" Action=\"Add\" IgnoreIfPathNotExists=\"true\" />");
            Assert.NotNull(FileOf("a.txt"));
            Assert.NotNull(FileOf("sub/b.txt"));

            // Without the flag, the same missing folder fails the import, and its path appears in
            // the message.
            var error = Assert.Throws<ContentStructureImporterException>(() => Import("<BulkImport Path=\"" + Dir + "/nothing\" Action=\"Add\" />"));
            Assert.Contains("/nothing", error.Message);
        }

        [Fact]
        public void Resources_ResolveCultureFileThenNeutralAndCultureKey()
        {
            // Resource files go under state/Resources and are looked up by the name demo plus a
            // culture suffix.
            Write("state/Resources/demo.resx", string.Format(Resx, Data("Title", "neutral") + Data("Other", "fallback")));
            Write("state/Resources/demo.en-US.resx", string.Format(Resx, Data("Title", "american")));
            Write("doc.txt", "d");
            // Tokens have the form $Resources:file,key; and may sit inside other text, as in
            // property B.
            Import("<Item Title=\"doc.txt\" Action=\"Add\"><Properties><Property Name=\"A\" Value=\"$Resources:demo,Title;\" />"
                + "<Property Name=\"B\" Value=\"x $Resources:demo,Other; y\" /><Property Name=\"C\" Value=\"$Resources:demo,Culture;\" /></Properties></Item>");
            // Title comes from the en-US file. Other is missing there and falls back to the
            // neutral file. The Culture key, which neither file defines, is expected to yield the
            // culture name, here en-US.
            Assert.Equal("american", Prop(FileOf("doc.txt"), "Properties", "A"));
            Assert.Equal("x fallback y", Prop(FileOf("doc.txt"), "Properties", "B"));
            Assert.Equal("en-US", Prop(FileOf("doc.txt"), "Properties", "C"));
        }

        [Fact]
        public void FileExtensionActions_RunPerFileByExtensionWhenExecuteForEachFile()
        {
            RecordingAction.Calls.Clear();
            // The upper-case .TXT still matches .txt, so extension matching is expected to ignore
            // case.
            Write("a.TXT", "a");
            Write("b.log", "b");
            Write("c.doc", "c");
            Import("<FileExtensionActions><FileExtensionAction>" + typeof(RecordingAction).AssemblyQualifiedName + "</FileExtensionAction></FileExtensionActions>"
                + "<Item Title=\"a.TXT\" Action=\"Add\" /><Item Title=\"b.log\" Action=\"Add\" /><Item Title=\"c.doc\" Action=\"Add\" />");
            // The per-file call for a.TXT comes first. b.log gets no per-file call because it is
            // marked false, and c.doc matches no declared extension.
            Assert.Equal("file a.TXT", RecordingAction.Calls.First());
            Assert.DoesNotContain("file b.log", RecordingAction.Calls);
            Assert.DoesNotContain("file c.doc", RecordingAction.Calls);
        }
    }
}
