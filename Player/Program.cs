// The start: loads MainMenu and runs the typed commands, one a line, until quit or end of input.
using System;

namespace Player
{
    public static class Program
    {
        public static void Main() {
            Game.Start();
            string line;
            while (!Game.Over && (line = Console.ReadLine()) != null) Commands.Execute(line);
        }
    }
}
