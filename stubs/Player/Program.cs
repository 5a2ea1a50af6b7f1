// The start: the Player plays the host's part for the game (what Unity's player does). It loads the first
// scene, "System", from the scene table, runs the frames and takes typed commands, one a line, from
// standard input or from `--script FILE`; every Debug.Log line is printed.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace Player
{
    public sealed class Session
    {
        private readonly TextWriter output;

        public Session(TextWriter output)
        {
            this.output = output;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            if (Environment.GetEnvironmentVariable("GARROVIO_SERVER") == null)
            {
                // The game server stand-in's address on this machine: no run calls the code's fixed address.
                Environment.SetEnvironmentVariable("GARROVIO_SERVER", "http://127.0.0.1:8143");
            }
            Debug.Output = TextWriter.Null;
            Host.Reset();
            Debug.Output = output;
            SceneTable.Register();
            Host.Start("System");
        }

        public bool Done { get { return Host.QuitRequested; } }

        private static float N(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        /// <summary>Runs one command; false when the Player should stop.</summary>
        public bool Execute(string line)
        {
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) { return true; }
            string[] args = words.Skip(1).ToArray();
            try
            {
                switch (words[0])
                {
                    case "wait": Host.Wait(N(args[0])); break;
                    case "click":
                        if (!Host.Click(string.Join(" ", args))) { output.WriteLine("> no active button " + string.Join(" ", args)); }
                        break;
                    case "tap": Host.Tap(N(args[0]), N(args[1])); break;
                    case "swipe": Host.Draw(new Vector2(N(args[0]), N(args[1])), new Vector2(N(args[2]), N(args[3]))); break;
                    case "draw":
                        Host.Draw(Enumerable.Range(0, args.Length / 2).Select(i => new Vector2(N(args[2 * i]), N(args[2 * i + 1]))).ToArray());
                        break;
                    case "key":
                        if (!Enum.TryParse(args[0], true, out KeyCode key)) { throw new FormatException(); }
                        Host.Key(key);
                        break;
                    case "load": UnityEngine.SceneManagement.SceneManager.LoadScene(args[0], UnityEngine.SceneManagement.LoadSceneMode.Additive); Host.Frame(); break;
                    case "screen": output.Write(Host.Screen()); break;
                    case "quit": return false;
                    default: output.WriteLine("> unknown command " + words[0]); break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                output.WriteLine("> bad command: " + line);
            }
            return !Host.QuitRequested;
        }

        /// <summary>Ends the run as the player does on quit.</summary>
        public void Quit() { Host.Quit(); }

        public void Run(TextReader commands)
        {
            string line;
            while ((line = commands.ReadLine()) != null)
            {
                output.WriteLine("> " + line.Trim());
                if (!Execute(line)) { break; }
            }
            Quit();
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            TextReader commands = args.Length == 2 && args[0] == "--script" ? new StreamReader(args[1]) : Console.In;
            TextWriter output = Console.Out;
            new Session(output).Run(commands);
            return 0;
        }
    }
}
