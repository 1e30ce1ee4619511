/*
 * Runs ReplacerEngine over XML configurations written to a unique temporary folder. It checks
 * either the rewritten files or, for the InMemory destination, the text the engine prints to the
 * console. Run writes config.xml and an optional constants.xml, swaps Console.Out while Execute
 * runs, and returns the trimmed output. InMemory wraps a single Replacement element whose
 * TargetFile attribute holds the text itself rather than a path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using DE.Daltedor.Tools.Replacer;
using Xunit;

namespace DE.Daltedor.Tests
{
    public class ReplacerTests
    {
        private const string Ns = "http://daltedor/2009/07/Deployment/1.0/ReplacerConfiguration";
        /// <summary>
        /// Unique per test instance, so file tests never see each other's files.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "replacer-" + Guid.NewGuid().ToString("N"));

        private string Write(string name, string text)
        {
            string path = Path.Combine(_dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        private string Run(string replacements, string constants = null, Dictionary<string, object> context = null)
        {
            string config = Write("config.xml", "<ReplacerConfiguration xmlns=\"" + Ns + "\">" + replacements + "</ReplacerConfiguration>");
            // Without constants, an empty string is passed as the constants path.
            string constantsPath = constants == null ? "" : Write("constants.xml", "<ReplacerConstants xmlns=\"" + Ns + "\">" + constants + "</ReplacerConstants>");
            var output = new StringWriter();
            TextWriter old = Console.Out;
            // Console.Out is process-wide. The finally block restores it even when Execute throws,
            // which the exception test relies on.
            Console.SetOut(output);
            try { new ReplacerEngine().Execute(config, constantsPath, context); }
            finally { Console.SetOut(old); }
            return output.ToString().Trim();
        }

        private string InMemory(string searchType, string target, string expression, string value, string options = "ReplaceAll", Dictionary<string, object> context = null)
        {
            // Arguments are pasted into attributes without escaping, so callers pass XML-escaped
            // text, as the XPath and ObjectContext tests do with &lt; and &quot;.
            return Run("<Replacement DestinationType=\"InMemory\" TargetFile=\"" + target + "\" SearchType=\"" + searchType + "\" SearchExpression=\"" + expression
                + "\" ReplacementValue=\"" + value + "\" ReplacementOptions=\"" + options + "\" />", null, context);
        }

        [Fact]
        public void Execute_ReplacesFilesInDirectoryAndXPathWithConstants()
        {
            string config = Write("site/web.config", "<configuration>\n  <appSettings><add key=\"Server\" value=\"localhost\" /></appSettings>\n</configuration>");
            string text = Write("site/sub/a.txt", "v ##VERSION##");
            string other = Write("site/b.log", "v ##VERSION##");
            string dir = Path.Combine(_dir, "site");

            // $(Name) placeholders are filled from the constants, in TargetFile, TargetDirectory
            // and ReplacementValue alike. The directory replacement reaches a.txt in site/sub, so
            // subfolders are searched, and the *.txt filter leaves b.log unchanged.
            Run("<Replacement TargetFile=\"$(Dir)/web.config\" SearchType=\"XPath\" SearchExpression=\"//add[@key='Server']/@value\" ReplacementValue=\"$(Server)\" ReplacementOptions=\"ReplaceAll\" />"
                + "<Replacement TargetDirectory=\"$(Dir)\" FileFilter=\"*.txt\" SearchType=\"Token\" SearchExpression=\"##VERSION##\" ReplacementValue=\"1.2\" />",
                "<Constant Name=\"Server\" Value=\"srv01\" /><Constant Name=\"Dir\" Value=\"" + dir + "\" />");

            // The newlines and indentation of web.config must survive the XPath edit of the
            // attribute.
            Assert.Equal("<configuration>\n  <appSettings><add key=\"Server\" value=\"srv01\" /></appSettings>\n</configuration>", File.ReadAllText(config));
            Assert.Equal("v 1.2", File.ReadAllText(text));
            Assert.Equal("v ##VERSION##", File.ReadAllText(other));
        }

        [Theory]
        [InlineData("ReplaceFirst", "xyy a-b a a")]
        [InlineData("ReplaceLast", "a a-b a xyy")]
        [InlineData("ReplaceAll", "xyy xyy-b xyy xyy")]
        public void Options_PickFirstLastOrAll(string options, string expected)
        {
            // \ba\b matches a standalone "a", and the hyphen in "a-b" counts as a word boundary.
            // That gives four matches, of which the first, the last or all are replaced.
            Assert.Equal(expected, InMemory("RegEx", "a a-b a a", "\\ba\\b", "xyy", options));
        }

        [Fact]
        public void XPath_ReplacesElementText()
        {
            // XPath matching element nodes replaces the text of every match, so both b elements
            // become "new".
            Assert.Equal("<a><b>new</b><b>new</b></a>", InMemory("XPath", "&lt;a&gt;&lt;b&gt;old&lt;/b&gt;&lt;b&gt;x&lt;/b&gt;&lt;/a&gt;", "/a/b", "new"));
        }

        /// <summary>
        /// Each member exercises one kind of expression: a property, a list indexer, a string-keyed
        /// dictionary, a Hashtable with an int key, and a method with a string and an int argument.
        /// </summary>
        public class Host
        {
            public string Name { get { return "srv"; } }
            public List<string> Items { get { return new List<string> { "zero", "one" }; } }
            public Dictionary<string, string> Codes { get { return new Dictionary<string, string> { { "5", "five" } }; } }
            public Hashtable Ids { get { return new Hashtable { { 7, "seven" } }; } }
            public string Join(string a, int b) { return a + b; }
        }

        [Fact]
        public void ObjectContext_ResolvesMemberIndexerAndMethod()
        {
            var context = new Dictionary<string, object> { { "Ctx", new Host() } };
            // With an empty ReplacementValue, each {…} match is evaluated against the context
            // object. The string "5" and the int 7 keys are both expected to resolve, and
            // repeating {Ctx.Name} checks that the same expression works twice.
            Assert.Equal("srv one five seven x1 srv", InMemory("ObjectContext", "{Ctx.Name} {Ctx.Items[1]} {Ctx.Codes[5]} {Ctx.Ids[7]} {Ctx.Join(&quot;x&quot;, 1)} {Ctx.Name}", "\\{[^}]*\\}", "", "ReplaceAll", context));
        }

        [Fact]
        public void IgnoreExceptions_KeepsContentOrThrows()
        {
            // With IgnoreExceptions, a lookup on a context name that does not exist leaves the
            // matched text as it was.
            Assert.Equal("a {Missing.Name}", Run("<Replacement DestinationType=\"InMemory\" TargetFile=\"a {Missing.Name}\" SearchType=\"ObjectContext\" SearchExpression=\"\\{[^}]*\\}\" IgnoreExceptions=\"true\" />", null, new Dictionary<string, object>()));
            // "(" is an invalid pattern. Without IgnoreExceptions, the error surfaces as
            // ReplacerException.
            Assert.Throws<ReplacerException>(() => InMemory("RegEx", "abc", "(", "x"));
        }
    }
}
