// Sets the program up as a Unity build would be: the scenes it holds (one builder each), the
// shaders and the placeholder resources; then loads MainMenu.
using System.Globalization;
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
            Commands.quit = false;
            Shader.Register("Standard", "Transparent/Diffuse", "Outlined/Silhouetted Bumped Diffuse");
            Placeholders.Register();
            Host.RegisterScene("MainMenu", Scenes.MainMenu.Build);
            Host.LoadScene("MainMenu");
            Host.Frame();
        }
    }
}
