using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Garrovio.Tests
{
    /// <summary>A Player session on a fresh data folder, with the game server pointed at a closed port here (or at server).</summary>
    public sealed class Game
    {
        public readonly StringWriter Log = new StringWriter();
        public readonly string Data;
        public readonly string Server;
        public Player.Session Session;
        private static bool started;

        public Game(string data = null, string server = "http://127.0.0.1:9")
        {
            // the previous test's program, if any, ends in its own data folder
            Debug.Output = TextWriter.Null;
            if (started) { Host.Quit(); }
            started = true;
            Data = data ?? Directory.CreateTempSubdirectory("garrovio").FullName;
            System.Environment.SetEnvironmentVariable("GARROVIO_DATA", Data);
            Server = server;
            System.Environment.SetEnvironmentVariable("GARROVIO_SERVER", server);
            Session = new Player.Session(Log);
        }

        public Game Run(params string[] commands)
        {
            foreach (string command in commands) { Session.Execute(command); }
            return this;
        }

        /// <summary>Boots offline through the splash and the InternetBlocker to the main menu.</summary>
        public Game Boot() { return Run("wait 12", "click Continue", "wait 3"); }

        public string Screen { get { return Host.Screen(); } }

        /// <summary>The screen's lines for the last object of that name (the newest scene's) and what it holds.</summary>
        public string Shown(string name)
        {
            string[] lines = Screen.Split('\n');
            int at = Array.FindLastIndex(lines, l => l.TrimStart() == name || l.TrimStart().StartsWith(name + " ["));
            if (at < 0) { return ""; }
            int depth = lines[at].Length - lines[at].TrimStart().Length;
            return string.Join("\n", lines.Skip(at).TakeWhile((l, i) => i == 0 || l.Length - l.TrimStart().Length > depth));
        }

        /// <summary>Quits and starts the program again on the same data folder.</summary>
        public Game Restart()
        {
            Session.Quit();
            return new Game(Data, Server);
        }
    }
}
