/*
 * Reads one or two command-line arguments and runs a ReplacerEngine with a configuration path and
 * an optional constants path. It returns 0 on success and -1 otherwise, and on error or a wrong
 * argument count it writes to the console and blocks on Console.ReadLine before exiting.
 */
using System;

namespace DE.Daltedor.Tools.Replacer
{
    class Program
    {
        private static string _configurationConstantsPath = "";

        static int Main(string[] args)
        {

            // Only one or two arguments are accepted, so zero or three arguments print the help
            // text.
            if (args.Length > 0 && args.Length <= 2)
            {
                try
                {
                    // The second argument, when given, is the constants path.
                    if (args.Length == 2)
                        _configurationConstantsPath = args[1];

                    var replacerEngine = new ReplacerEngine();
                    // With one argument the constants path stays empty, not null.
                    replacerEngine.Execute(args[0], _configurationConstantsPath, null);
                    
                    return 0;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    // Blocks until a line is read from standard input before returning -1.
                    Console.ReadLine();
                    return -1;
                }
            }
            else
            {
                var helpText = "Folgende Parameter dürfen verwendet werden: \n";
                helpText = helpText + "1. Parameter: Pfad der Konfigurationsdatei \n";
                helpText = helpText + "2. Parameter: Pfad des Konstantenkonfigurationsdatei (optional) \n";

                Console.WriteLine(helpText);
                Console.ReadLine();

                return -1;
            }

        }
    }
}
