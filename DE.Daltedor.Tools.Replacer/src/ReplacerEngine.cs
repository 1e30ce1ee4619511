/*
 * Runs a list of text replacements on files or on given text. Execute reads the configuration and
 * the optional constants with XmlSerializer and substitutes $(Name) constants into each
 * replacement's target, directory, search expression and value. It then picks a replacer for the
 * replacement's SearchType and, for each target text, calls Replace, which searches once and then
 * replaces the chosen matches in order. Replacements run one after another, so a later one sees
 * the files as earlier ones wrote them. Constant resolution writes its results back into the
 * deserialized Replacement objects.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;

namespace DE.Daltedor.Tools.Replacer
{
    /// <summary>
    /// Führt die Ersetzungen einer Konfigurationsdatei in Dokumentreihenfolge aus
    /// </summary>
    public class ReplacerEngine
    {
        /// <summary>
        /// Führt die Ersetzungen aus
        /// </summary>
        /// <param name="configurationPath">Pfad der Konfigurationsdatei</param>
        /// <param name="configurationConstantsPath">Pfad der Konstantenkonfigurationsdatei, leer wenn keine Konstanten</param>
        /// <param name="contextDictionary">Objektkontexte für SearchType.ObjectContext</param>
        public void Execute(string configurationPath, string configurationConstantsPath, Dictionary<string, object> contextDictionary)
        {
            var configuration = Deserialize<ReplacerConfiguration>(configurationPath);
            // Without a constants file, an empty ReplacerConstants is used; its Constants array is
            // null, so ResolveConstants returns every value unchanged.
            var constants = string.IsNullOrEmpty(configurationConstantsPath) ? new ReplacerConstants() : Deserialize<ReplacerConstants>(configurationConstantsPath);
            if (configuration.Replacements == null)
                return;

            foreach (Replacement replacement in configuration.Replacements)
            {
                replacement.TargetFile = ResolveConstants(replacement.TargetFile, constants);
                replacement.TargetDirectory = ResolveConstants(replacement.TargetDirectory, constants);
                replacement.SearchExpression = ResolveConstants(replacement.SearchExpression, constants);
                replacement.ReplacementValue = ResolveConstants(replacement.ReplacementValue, constants);
                // A new replacer is made per replacement and reused for every file of that
                // replacement, which is why Replace resets it first.
                IReplacer replacer = CreateReplacer(replacement.SearchType);

                // InMemory: the target itself is the content, and the result goes to standard output.
                if (replacement.DestinationType == DestinationType.InMemory)
                {
                    Console.WriteLine(Replace(replacer, replacement, replacement.TargetFile, replacement.TargetFile, contextDictionary));
                    continue;
                }
                // A directory is searched recursively with FileFilter and takes precedence over
                // TargetFile; with no directory, only the single TargetFile is processed.
                string[] files = string.IsNullOrEmpty(replacement.TargetDirectory)
                    ? new[] { replacement.TargetFile }
                    : Directory.GetFiles(replacement.TargetDirectory, replacement.FileFilter, SearchOption.AllDirectories);
                foreach (string file in files)
                {
                    Trace.WriteLine(string.Concat("Datei \"", file, "\" wird bearbeitet"));
                    // The file is written back even when nothing matched.
                    File.WriteAllText(file, Replace(replacer, replacement, File.ReadAllText(file), file, contextDictionary));
                }
            }
        }

        private static string Replace(IReplacer replacer, Replacement replacement, string content, string filePath, Dictionary<string, object> contextDictionary)
        {
            // Clears the RegEx offset left by the previous file; without this, the match indexes
            // of this file would be shifted.
            replacer.Reset();
            object[] items = replacer.Search(replacement.SearchExpression, content, filePath, replacement.IgnoreExceptions);
            if (items.Length == 0)
                return content;

            // With 5 items, ReplaceFirst gives 0..0, ReplaceLast gives 4..4 and any other option
            // gives 0..4. Items always go in ascending order, as RegExReplacer's offset tracking
            // needs.
            int first = replacement.ReplacementOptions == ReplacementOptions.ReplaceLast ? items.Length - 1 : 0;
            int last = replacement.ReplacementOptions == ReplacementOptions.ReplaceFirst ? 0 : items.Length - 1;
            for (int i = first; i <= last; i++)
                content = replacer.Replace(items[i], replacement.ReplacementValue, content, filePath, replacement.IgnoreExceptions, contextDictionary);
            return content;
        }

        private static IReplacer CreateReplacer(SearchType searchType)
        {
            switch (searchType)
            {
                case SearchType.RegEx:
                    return new RegExReplacer();
                case SearchType.Token:
                    return new TokenReplacer();
                case SearchType.ObjectContext:
                    return new ObjectContextReplacer();
                // Any SearchType other than RegEx, Token and ObjectContext gets an XPathReplacer.
                default:
                    return new XPathReplacer();
            }
        }

        private static string ResolveConstants(string value, ReplacerConstants constants)
        {
            // Null values stay null. Constants are applied in array order, so a $(B) inside the
            // value of constant A is resolved only when B comes after A.
            if (value == null || constants.Constants == null)
                return value;
            foreach (Constant constant in constants.Constants)
                value = value.Replace("$(" + constant.Name + ")", constant.Value);
            return value;
        }

        private static T Deserialize<T>(string path)
        {
            using (FileStream stream = File.OpenRead(path))
                return (T) new XmlSerializer(typeof(T)).Deserialize(stream);
        }
    }
}
