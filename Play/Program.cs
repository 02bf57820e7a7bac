/*
 * Reads flag and value pairs from the arguments and builds a Session. It then feeds standard input
 * to the Session one line at a time until it quits or input ends. If input ends first, it sends a
 * final "quit".
 */
using System;

namespace SpinnyGun.Play
{
    /// <summary>dotnet run --project Play -- [--prefs FILE] [--seed N]; then one command a line (see README).</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string prefs = null;
            int? seed = null;
            // Arguments are read in pairs: an unknown flag's value is skipped, a trailing lone
            // argument is ignored, and a non-numeric seed makes int.Parse throw.
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--prefs")
                    prefs = args[i + 1];
                else if (args[i] == "--seed")
                    seed = int.Parse(args[i + 1]);
            }
            var session = new Session(prefs, seed);
            string line;
            while (!session.hasQuit && (line = Console.ReadLine()) != null)
                session.Execute(line);
            if (!session.hasQuit)
                session.Execute("quit");
            return 0;
        }
    }
}
