// The placeholder resources: blank stand-ins for the project's art, registered under the paths the
// scripts load them from (Resources.Load / LoadAll).
using UnityEngine;

namespace Player
{
    public static class Placeholders
    {
        public static readonly string[] Objects = { "Chair", "Table", "Lamp", "Plant", "Book", "Cup" };

        public static void Register() {
            foreach (string name in Objects) Host.RegisterResource("LevelObjects/" + name, new GameObject(name));
        }
    }
}
