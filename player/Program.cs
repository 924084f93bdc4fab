// The host does Unity's part: this console program boots scene 0 with the settings, then reads
// typed commands from standard input, one a line, until "quit" or the end of input.
using System;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (Array.Exists(args, a => a == "--help" || a == "-h"))
            {
                Console.WriteLine("dotnet run --project player -- [options] < commands");
                Console.WriteLine(Settings.Usage);
                Console.WriteLine(Host.Usage);
                return 0;
            }
            Host.Boot(args);
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (!Host.Command(line)) break;
            }
            // The game quits as Unity ends it: OnApplicationQuit (connect closes its socket, so its
            // reader thread ends and the process with it).
            Engine.Reset();
            return 0;
        }
    }
}
