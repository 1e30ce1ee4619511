/*
 * Console entry point that hands a content-structure file path and a SharePoint web URL to
 * ContentStructureImporter.Execute, then returns 0 on success or a wrong argument count, and -1
 * after printing the failure.
 */
using System;
using DE.Daltedor.SharePoint.Common.Deployment;
using System.Threading;

namespace JALNORIX.Daltedor.SharePoint.SPContentStructure
{
    class Program
    {
        static int Main(string[] args)
        {
            // With any argument count other than two, only the usage text is printed and control
            // falls through to return 0.
            if (args.Length != 2)
            {
                Console.WriteLine("Verwendung:");
                Console.WriteLine("   Parameter 1: Pfad zur ContentStructure XML-Datei");
                Console.WriteLine("   Parameter 2: Url zum SharePoint Web");

            }
            else
            {
                Console.WriteLine("Import gestartet!");
                // The path is passed on unchanged, with no existence check before the import.
                var relativeFilePath = args[0];
                var webUrl = args[1];

                try
                {
                    ContentStructureImporter.Execute(relativeFilePath, webUrl);
                    Console.WriteLine("Import erfolgreich!");
                    // Delays process exit by two seconds after the success message.
                    Thread.Sleep(2000);

                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    Console.WriteLine();
                    // Only the inner exception is printed in full through ToString; the outer one
                    // contributes just its message and stack trace.
                    if (ex.InnerException != null)
                        Console.WriteLine(ex.InnerException.ToString());
                    Console.WriteLine();
                    Console.WriteLine(ex.StackTrace);

                    // Blocks until a key is pressed so the error stays readable, which also stalls
                    // any unattended run; the process then exits with -1.
                    Console.ReadKey(); 
                    return -1;
                }
            }
            return 0;
        }
    }
}
