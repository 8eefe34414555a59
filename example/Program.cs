// The game's part: a new game on the stand-in, the mod's script created in the game's folder, and the
// player's actions read from standard input, one a line, each followed by one frame (or N for `wait N`).
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;

/// <summary>
/// Starts a new game, creates the script, then turns each input line into one action on the shared
/// Game and World state or on the script, followed by script ticks. A line that cannot be parsed is
/// reported and advances no frames. The player's money is printed once input ends.
/// </summary>
static class Program
{
    static void Main()
    {
        Game.NewGame();
        Script script = new Test.Main();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Blank entries are dropped, so "  wait  3 " gives ["wait","3"], while an empty line
            // gives no words and words[0] throws, reporting the line.
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int frames = 1;
            try
            {
                switch (words[0])
                {
                    case "key":
                        script.RaiseKeyDown((Keys)Enum.Parse(typeof(Keys), words[1]));
                        break;
                    case "goto":
                        // Invariant culture reads "1.5" the same under any locale; fewer than
                        // three numbers throws, and extra numbers are ignored.
                        float[] xyz = words.Skip(1).Select(word => float.Parse(word, CultureInfo.InvariantCulture)).ToArray();
                        Game.Player.Character.Position = new Vector3(xyz[0], xyz[1], xyz[2]);
                        break;
                    case "press":
                        Game.PressControl((GTA.Control)Enum.Parse(typeof(GTA.Control), words[1]));
                        break;
                    case "kill":
                        foreach (Ped ped in World.Entities.OfType<Ped>().Where(ped => ped != Game.Player.Character))
                            ped.Kill();
                        break;
                    case "wait":
                        // "wait 0" or a negative count ticks no frames.
                        frames = int.Parse(words[1]);
                        break;
                    default:
                        throw new FormatException();
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is OverflowException)
            {
                // Unknown commands reach here through the default case's FormatException.
                Console.Error.WriteLine("can't read: " + line);
                continue;
            }
            for (int i = 0; i < frames; i++)
                script.RaiseTick();
        }
        // Reached when ReadLine returns null at the end of input.
        Console.WriteLine("money: " + Game.Player.Money);
    }
}
