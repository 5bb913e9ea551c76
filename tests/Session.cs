// Runs the program as the Player does, in a fresh temporary working folder, and keeps what it prints.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public sealed class Session : IDisposable
    {
        static readonly string Home = System.AppContext.BaseDirectory;
        readonly List<string> lines = new List<string>();
        public readonly string Dir;

        /// Writes the given files (path, text) into the folder, then starts the program at MainMenu.
        public Session(params (string path, string text)[] files) {
            Dir = Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            Directory.SetCurrentDirectory(Dir);
            foreach ((string path, string text) in files) Write(path, text);
            Host.Output = lines.Add;
            Host.Seed(1);
            Player.Game.Start();
        }

        /// Runs the commands and returns what they printed; a command the Player refuses fails the test.
        public string Run(params string[] commands) {
            int start = lines.Count;
            foreach (string c in commands) {
                int before = lines.Count;
                Player.Commands.Execute(c);
                string refused = lines.Skip(before).FirstOrDefault(l => l.StartsWith("player:"));
                if (refused != null) throw new Xunit.Sdk.XunitException(c + " -> " + refused);
            }
            return string.Join("\n", lines.Skip(start));
        }

        public string All { get { return string.Join("\n", lines); } }

        public void Write(string path, string text) {
            string full = Path.Combine(Dir, path);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllText(full, text);
        }

        public string Read(string path) { return File.ReadAllText(Path.Combine(Dir, path)); }
        public bool Exists(string path) { return File.Exists(Path.Combine(Dir, path)); }

        public void Dispose() {
            Directory.SetCurrentDirectory(Home);
            Host.Output = Console.WriteLine;
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}
