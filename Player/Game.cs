// Sets the program up as a Unity build would be: the scenes it holds (one builder each), the
// shaders and the placeholder resources; then loads MainMenu.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Player
{
    public static class Game
    {
        public static bool Over { get { return Host.QuitRequested || Commands.quit; } }

        public static void Start() {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Host.Reset();
            ShipData();
            Commands.quit = false;
            Shader.Register("Standard", "Transparent/Diffuse", "Outlined/Silhouetted Bumped Diffuse", "Unlit/Color");
            Placeholders.Register();
            // every builder in Player.Scenes makes the scene of its class's name
            foreach (Type t in typeof(Game).Assembly.GetTypes())
                if (t.Namespace == "Player.Scenes" && t.GetMethod("Build") != null)
                    Host.RegisterScene(t.Name, (Action)Delegate.CreateDelegate(typeof(Action), t.GetMethod("Build")));
            Host.LoadScene("MainMenu");
            Host.Frame();
        }

        /// Puts the data files that ship with the program (Data/) into the working folder, where a
        /// Unity build keeps them beside its executable; files already there stay as they are.
        static void ShipData() {
            string data = Path.Combine(AppContext.BaseDirectory, "Data");
            foreach (string file in Directory.GetFiles(data, "*", SearchOption.AllDirectories)) {
                string target = Path.GetRelativePath(data, file);
                if (File.Exists(target)) continue;
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }
    }
}
