/*
 * Tests web-level import: properties, permissions, navigation, sub-webs and URL and path
 * resolution. Most tests import twice and compare site.xml after each pass. Probe exposes the
 * protected ModifyObjectProperties, so its string-to-type conversion can be tested on a plain
 * Target object without a site. AbsoluteUrlAndPath deserializes a structure without importing it,
 * to check the values derived from the parent chain.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using DE.Daltedor.SharePoint.Common.Deployment;
using Xunit;

namespace DE.Daltedor.Tests
{
    public class WebImportTests : StubTestBase
    {
        [Fact]
        public void ConsoleImport_SetsWebPermissionsNavigationAndSubWeb()
        {
            // Roles may be separated by ";" or by ",", as anna's and bert's entries show.
            Import("<Properties><Property Name=\"Title\" Value=\"Demo\" /><Property Name=\"Description\" Value=\"Desc\" /></Properties>"
                + "<Permissions RoleInheritance=\"Break\"><Permission User=\"anna\" Roles=\"Read;Contribute\" /><Permission User=\"bert\" Roles=\"Read,Owner\" /></Permissions>"
                + "<Navigation IncludePages=\"true\"><NavigationItem Title=\"Home\" Url=\"/a\" Action=\"Add\"><NavigationItem Title=\"News\" Url=\"/a/n\" Action=\"Add\" /></NavigationItem></Navigation>"
                + "<Web Title=\"news\" Action=\"Add\"><Properties><Property Name=\"Title\" Value=\"News\" /></Properties></Web>");

            var root = Web();
            Assert.Equal("Demo", (string)root.Attribute("Title"));
            Assert.Equal("Desc", (string)root.Attribute("Description"));
            Assert.Equal("Read;Contribute", Roles(root, "anna"));
            // Only "Read" is expected to be stored for bert, not "Owner".
            Assert.Equal("Read", Roles(root, "bert"));
            // IncludePages is stored as a web property with the value "True", capitalized.
            Assert.Equal("True", Prop(root, "AllProperties", "__IncludePagesInNavigation"));
            var home = root.Element("QuickLaunch").Element("Node");
            Assert.Equal("Home", (string)home.Attribute("Title"));
            Assert.Equal("News", (string)home.Element("Node").Attribute("Title"));
            Assert.Equal("News", (string)Web("news").Attribute("Title"));
        }

        /// <summary>
        /// A string, an int and an enum property, so conversion from string values can be checked
        /// for each.
        /// </summary>
        public class Target
        {
            public string Text { get; set; }
            public int Number { get; set; }
            public DayOfWeek Day { get; set; }
        }

        /// <summary>
        /// A subclass exists only to reach the protected static method.
        /// </summary>
        private class Probe : BaseItem<Web>
        {
            public static void Modify(IBaseItem definition, object target)
            {
                ModifyObjectProperties(definition, target);
            }
        }

        [Fact]
        public void ModifyObjectProperties_ConvertsValuesAndRejectsUnknownProperty()
        {
            var definition = new ContentStructure { Title = "t" };
            // "42" is expected to convert to an int, and "Friday" to a DayOfWeek by name.
            definition.Properties = new[] { new Property { Name = "Text", Value = "x" }, new Property { Name = "Number", Value = "42" }, new Property { Name = "Day", Value = "Friday" } }.ToList();
            var target = new Target();
            Probe.Modify(definition, target);
            Assert.Equal("x", target.Text);
            Assert.Equal(42, target.Number);
            Assert.Equal(DayOfWeek.Friday, target.Day);

            definition.Properties.Add(new Property { Name = "Colour", Value = "red" });
            // An unknown property name fails the call, with the name quoted in the message.
            var error = Assert.Throws<ContentStructureImporterException>(() => Probe.Modify(definition, target));
            Assert.Contains("'Colour'", error.Message);
        }

        [Fact]
        public void SetPermissions_InheritanceBranchesAndRoleLookupUpTheParentWebs()
        {
            // copy breaks inheritance and copies the parent's assignments, keeping Design only
            // once. own breaks without copying and ignores the unknown role Nope. reset breaks
            // inheritance now so the next pass can reset it.
            Import("<Permissions RoleInheritance=\"Break\"><Permission User=\"anna\" Roles=\"Read\" /></Permissions>"
                + "<Web Title=\"copy\" Action=\"Add\"><Permissions RoleInheritance=\"BreakCopyFromParent\"><Permission User=\"bert\" Roles=\"Design;Design\" /></Permissions></Web>"
                + "<Web Title=\"own\" Action=\"Add\"><Permissions RoleInheritance=\"Break\"><Permission User=\"carl\" Roles=\"Contribute\" /><Permission User=\"dora\" Roles=\"Nope\" /></Permissions></Web>"
                + "<Web Title=\"reset\" Action=\"Add\"><Permissions RoleInheritance=\"Break\"><Permission User=\"eve\" Roles=\"Read\" /></Permissions></Web>");
            Assert.Equal("Read", Roles(Web("copy"), "anna"));
            Assert.Equal("Design", Roles(Web("copy"), "bert"));
            // Break without copying starts empty, so anna's root assignment is missing from own.
            Assert.Null(Roles(Web("own"), "anna"));
            Assert.Equal("Contribute", Roles(Web("own"), "carl"));
            Assert.Null(Roles(Web("own"), "dora"));

            // Second pass: Reset returns reset to inherited permissions.
            // ResetRoleInheritance="true" clears own's old assignments before fred is added.
            Import("<Web Title=\"reset\"><Permissions RoleInheritance=\"Reset\" /></Web>"
                + "<Web Title=\"own\"><Permissions RoleInheritance=\"Break\" ResetRoleInheritance=\"true\"><Permission User=\"fred\" Roles=\"Read\" /></Permissions></Web>");
            Assert.Equal("false", (string)Web("reset").Attribute("HasUniqueRoleAssignments"));
            Assert.Null(Roles(Web("reset"), "eve"));
            Assert.Null(Roles(Web("own"), "carl"));
            Assert.Equal("Read", Roles(Web("own"), "fred"));
        }

        [Fact]
        public void Navigation_ActionsOnNodesAndOrderingMethodKept()
        {
            // D uses Modify on a node that does not exist, so it is not created.
            Import("<Navigation SortMethod=\"Manually\"><NavigationItem Title=\"A\" Url=\"/a\" Action=\"Add\" /><NavigationItem Title=\"B\" Url=\"/b\" Action=\"Add\" />"
                + "<NavigationItem Title=\"C\" Url=\"/c\" Action=\"Add\" /><NavigationItem Title=\"D\" Url=\"/d\" Action=\"Modify\" /></Navigation>");
            // Second pass: A is modified to /a2, B is replaced with /b2 and C is deleted. The Add
            // for the existing title A does not create a second node.
            Import("<Navigation SortMethod=\"Automacially\" InheritNavigation=\"false\"><NavigationItem Title=\"A\" Url=\"/a2\" Action=\"Modify\" /><NavigationItem Title=\"B\" Url=\"/b2\" Action=\"Replace\" />"
                + "<NavigationItem Title=\"C\" Action=\"Delete\" /><NavigationItem Title=\"A\" Url=\"/x\" Action=\"Add\" /></Navigation>");

            var nodes = Web().Element("QuickLaunch").Elements("Node").Select(n => n.Attribute("Title").Value + n.Attribute("Url").Value).ToArray();
            Assert.Equal(new[] { "A/a2", "B/b2" }, nodes);
            // SortMethod is expected to be stored as "2" in __NavigationOrderingMethod, and
            // InheritNavigation="false" as "False".
            Assert.Equal("2", Prop(Web(), "AllProperties", "__NavigationOrderingMethod"));
            Assert.Equal("False", Prop(Web(), "AllProperties", "__InheritCurrentNavigation"));
        }

        [Fact]
        public void AbsoluteUrlAndPath_ResolveThroughParents()
        {
            var structure = (ContentStructure)new XmlSerializer(typeof(ContentStructure)).Deserialize(File.OpenRead(Structure(
                "<Web Title=\"a\"><Web Title=\"b\" Url=\"bee\" /><Item Title=\"f.txt\" /></Web><Web Title=\"p\" Path=\"/other\"><Item Title=\"g.txt\" /></Web>")));
            var a = structure.Webs[0];
            // The root's AbsoluteUrl is empty. A web's Url ("bee") replaces its title and is
            // joined to the parent's "a", giving "a/bee".
            Assert.Equal("", structure.AbsoluteUrl);
            Assert.Equal("a/bee", a.Webs[0].AbsoluteUrl);
            // Items without a Path go under their parent web's folder, joined with backslashes. A
            // web with its own Path "/other" uses that as the base instead.
            Assert.Equal(Dir + @"\a\f.txt", a.Items[0].Path);
            Assert.Equal(@"/other\g.txt", structure.Webs[1].Items[0].Path);
            // A web without a parent has no base to resolve from, so AbsoluteUrl and Path throw
            // ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => new Web { Title = "orphan" }.AbsoluteUrl);
            Assert.Throws<ArgumentNullException>(() => new Web { Title = "orphan" }.Path);
        }

        [Fact]
        public void SubWebActions_AddReplaceDeleteAndNoneOnMissing()
        {
            Import("<Web Title=\"keep\" Action=\"Add\"><Properties><Property Name=\"Title\" Value=\"K\" /></Properties></Web>"
                + "<Web Title=\"swap\" Action=\"Add\"><Properties><Property Name=\"Description\" Value=\"old\" /></Properties></Web><Web Title=\"gone\" Action=\"Add\" />");
            string keepId = (string)Web("keep").Attribute("Id");
            // Second pass: Add on the existing keep leaves it as it was, with the same Id and
            // title. Replace recreates swap without its Description. Delete removes gone, and its
            // child is not created even though it says Add. A Web with no Action that does not
            // exist is not created.
            Import("<Web Title=\"keep\" Action=\"Add\" /><Web Title=\"swap\" Action=\"Replace\" /><Web Title=\"gone\" Action=\"Delete\"><Web Title=\"child\" Action=\"Add\" /></Web><Web Title=\"none\" />");

            Assert.Equal(keepId, (string)Web("keep").Attribute("Id"));
            Assert.Equal("K", (string)Web("keep").Attribute("Title"));
            Assert.Null((string)Web("swap").Attribute("Description"));
            Assert.Null(Web("gone"));
            Assert.Null(Web("gone/child"));
            Assert.Null(Web("none"));
        }
    }
}
