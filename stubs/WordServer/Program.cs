// Stands in for the project's servers: runs the word, voice and score server replacement on 127.0.0.1 until stopped.
using System;
using System.IO;
using System.Threading;

namespace WordServer
{
    public static class Program
    {
        // WordServer PORT [LEXICON] [USERS]; the files default to lexicon.json and users.txt beside the program.
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port)) {
                Console.Error.WriteLine("usage: WordServer PORT [LEXICON] [USERS]");
                return 2;
            }
            string lexicon = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "lexicon.json");
            string users = args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "users.txt");
            using (Server server = new Server(lexicon, users)) {
                server.Start(port);
                Console.WriteLine("WordServer listening on http://127.0.0.1:" + port + "/");
                ManualResetEvent quit = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
                AppDomain.CurrentDomain.ProcessExit += (s, e) => quit.Set();
                quit.WaitOne();
            }
            return 0;
        }
    }
}
