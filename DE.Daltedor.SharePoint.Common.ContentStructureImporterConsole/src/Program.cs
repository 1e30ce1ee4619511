/*
 * Console entry point that hands a content-structure XML file path and a SharePoint web URL to
 * ContentStructureImporter and runs its import. With exactly two arguments it imports and reports
 * the outcome; otherwise it prints German usage text.
 */
using System;
using DE.Daltedor.SharePoint.Common.Deployment;
using System.Threading;

namespace DE.Daltedor.SharePoint.Common.ContentStructureImporterConsole
{
    class Program
    {
        static int Main(string[] args)
        {
            // Any other argument count, including zero or three, only prints usage.
            if (args.Length != 2)
            {
                System.Console.WriteLine("Verwendung:");
                System.Console.WriteLine("   Parameter 1: Pfad zur ContentStructure XML-Datei");
                System.Console.WriteLine("   Parameter 2: Url zum SharePoint Web");
            }
            else
            {
                System.Console.WriteLine("Import gestartet!");
                string path = args[0];
                string importRootUrl = args[1];
                try
                {
                    ContentStructureImporter importer = new ContentStructureImporter(path, importRootUrl);
                    importer.Execute();
                    System.Console.WriteLine("Import erfolgreich!");
                    // Keeps the success message on screen for two seconds before the process
                    // exits.
                    Thread.Sleep(2000);
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                    // Waits for a key press so the error message stays visible; the process then
                    // exits with -1.
                    System.Console.ReadKey();
                    return -1;
                }
            }
            // Reached after a successful import and after the usage text, so a wrong argument
            // count also exits with 0.
            return 0;
        }
    }
}
