// Stand-in doing the phone's part: the command line of PhoneHost (a thin loop over stdin around Phone).
using System;
using System.IO;

namespace PhoneHost
{
    public static class Program
    {
        /// <summary>PhoneHost [INSTALLDIR]: starts the app (in INSTALLDIR, else the current directory), then one command a line.</summary>
        public static int Main(string[] args)
        {
            using (var phone = new Phone())
            {
                Console.WriteLine(phone.Start(args.Length > 0 ? args[0] : Directory.GetCurrentDirectory()));
                while (!phone.Closed)
                {
                    Console.Write("> ");
                    var line = Console.ReadLine();
                    if (line == null) break;
                    if (Console.IsInputRedirected) Console.WriteLine(line);
                    Console.WriteLine(phone.Do(line));
                }
            }
            return 0;
        }
    }
}
