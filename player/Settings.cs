// The host does Unity's part: these are its settings (command-line options, else environment
// variables), which point the game's servers at this machine instead of the fixed address in
// s_data.cs.
using System;
using System.Globalization;
using System.IO;

namespace Player
{
    /// <summary>
    /// Holds where the game's servers are; Parse fills it in and Apply copies it into s_data, which
    /// keeps the fixed address until Apply runs.
    /// </summary>
    public sealed class Settings
    {
        public const string DefaultHost = "127.0.0.1";
        public const int DefaultMapPort = 8480;

        public string Host = DefaultHost;
        public int MapPort = DefaultMapPort;
        /// <summary>
        /// Stays null unless --image is given.
        /// </summary>
        public string ImagePath;

        public const string Usage =
            "options: --host ADDRESS (default 127.0.0.1, or $GAME_HOST)  --map-port N (default 8480, or $GAME_MAP_PORT)  --image PATH";

        // Environment first, then the options (which win).
        public static Settings Parse(string[] args, TextWriter errors)
        {
            Settings s = new Settings();
            string envHost = Environment.GetEnvironmentVariable("GAME_HOST");
            if (!string.IsNullOrWhiteSpace(envHost)) s.Host = envHost.Trim();
            string envPort = Environment.GetEnvironmentVariable("GAME_MAP_PORT");
            // A bad GAME_MAP_PORT is reported and the port stays 8480.
            if (!string.IsNullOrWhiteSpace(envPort)) s.MapPort = Port(envPort, "GAME_MAP_PORT", errors, s.MapPort);

            args = args ?? new string[0];
            for (int i = 0; i < args.Length; i++)
            {
                string a = args[i];
                // The next argument, or null when this one is last; an option that takes it skips
                // past it with i++.
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (a)
                {
                    case "--host":
                        // With no value the option is reported and Host keeps its environment or
                        // default value.
                        if (value == null) { errors.WriteLine("--host needs an ADDRESS"); break; }
                        s.Host = value;
                        i++;
                        break;
                    case "--map-port":
                        if (value == null) { errors.WriteLine("--map-port needs a number"); break; }
                        s.MapPort = Port(value, "--map-port", errors, s.MapPort);
                        i++;
                        break;
                    case "--image":
                        if (value == null) { errors.WriteLine("--image needs a PATH"); break; }
                        s.ImagePath = value;
                        i++;
                        break;
                    // Unknown options are only reported: parsing goes on and Parse still returns
                    // its settings.
                    default:
                        errors.WriteLine("unknown option " + a + "; " + Usage);
                        break;
                }
            }
            return s;
        }

        static int Port(string text, string what, TextWriter errors, int fallback)
        {
            // NumberStyles.None rejects signs and inner spaces, so "+80", "-1", "0" and "70000"
            // all fall back.
            if (int.TryParse(text.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out int p) && p > 0 && p < 65536)
                return p;
            errors.WriteLine(what + ": not a port number: " + text);
            return fallback;
        }

        // The map server's base URL, as the game builds its requests on it.
        public string MapUrl
        {
            get
            {
                string h = Host.Contains(":") && !Host.StartsWith("[") ? "[" + Host + "]" : Host;
                return "http://" + h + ":" + MapPort.ToString(CultureInfo.InvariantCulture) + "/";
            }
        }

        // s_data.host1 (the map server) and s_data.host1ip (the match server's address).
        public void Apply()
        {
            s_data.host1 = MapUrl;
            // The match server gets the bare host, with no scheme or port.
            s_data.host1ip = Host;
        }
    }
}
