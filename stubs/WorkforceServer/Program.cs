// Stand-in for the workforce server: the console program.
//   WorkforceServer.exe [baseAddress] [seedFile]
// baseAddress (an argument starting with http) defaults to http://127.0.0.1:8733/; seedFile
// defaults to sample-seed.xml beside the exe. Runs until Enter / end of input on a terminal,
// Ctrl+C, or being killed (with input redirected it ignores input and runs until killed).
using System;
using System.IO;
using System.Threading;

namespace WorkforceServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string baseAddress = null, seedPath = null;
            foreach (string arg in args)
            {
                if (arg == "-h" || arg == "--help")
                {
                    Console.WriteLine("usage: WorkforceServer.exe [baseAddress] [seedFile]");
                    return 0;
                }
                if (arg.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                    baseAddress = arg;
                else
                    seedPath = arg;
            }
            seedPath = seedPath ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-seed.xml");

            // Set up first: on a terminal Mono's console set-up clears the screen.
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            bool interactive = !Console.IsInputRedirected;

            var server = new WorkforceServerHost { Log = Console.WriteLine };
            try
            {
                server.Start(baseAddress, seedPath);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Cannot start: " + ex);
                return 1;
            }
            Console.WriteLine("Seed {0}: {1} reader(s), {2} employee(s), {3} template(s)",
                seedPath, server.Data.Readers.Count, server.Data.Employees.Count, server.Data.Templates.Count);
            Console.WriteLine("Listening on {0} and {1}", server.PushPullAddress, server.TimelogAddress);

            if (interactive)
            {
                Console.WriteLine("Press Enter or Ctrl+C to stop.");
                new Thread(() => { Console.ReadLine(); stop.Set(); }) { IsBackground = true }.Start();
            }
            stop.WaitOne();
            server.Stop();
            Console.WriteLine("Stopped.");
            return 0;
        }
    }
}
