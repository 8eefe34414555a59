// A stand-in for GTA V with ScriptHookVDotNet v2: the script, its settings, the game, the player and the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using GTA.Math;
using GTA.Native;

namespace GTA
{
    public abstract class Script
    {
        public event EventHandler Tick;
        public event KeyEventHandler KeyDown;

        // The script waits ms on the world's clock, at once.
        public static void Wait(int ms)
        {
            World.time += ms;
        }

        // The game's side: one frame passes and the script's Tick is raised.
        public void RaiseTick()
        {
            World.time += World.FrameTime;
            Game.NextFrame();
            Tick?.Invoke(this, EventArgs.Empty);
        }

        // The game's side: a key goes down.
        public void RaiseKeyDown(Keys key)
        {
            KeyDown?.Invoke(this, new KeyEventArgs(key));
        }
    }

    public sealed class ScriptSettings
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        // Reads an INI file: [section] lines, then key=value lines; a missing file has no values.
        public static ScriptSettings Load(string filename)
        {
            var settings = new ScriptSettings();
            if (!File.Exists(filename))
                return settings;
            string section = "";
            foreach (string text in File.ReadAllLines(filename))
            {
                string line = text.Trim();
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                    section = line.Substring(1, line.Length - 2).Trim();
                else if (equals > 0)
                    settings.values[section + "]" + line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
            }
            return settings;
        }

        public T GetValue<T>(string section, string name, T defaultvalue)
        {
            string value;
            if (!values.TryGetValue(section + "]" + name, out value))
                return defaultvalue;
            try
            {
                if (typeof(T).IsEnum)
                    return (T)Enum.Parse(typeof(T), value, true);
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is OverflowException)
            {
                return defaultvalue;
            }
        }
    }

    public static class Game
    {
        static readonly HashSet<Control> pressed = new HashSet<Control>();
        static readonly HashSet<Control> justPressed = new HashSet<Control>();

        public static Player Player { get; private set; }

        /// <summary>
        /// The input method is ignored here; in the game it selects the input group the control is
        /// read from.
        /// </summary>
        public static bool IsControlJustPressed(int inputMethod, Control control)
        {
            return justPressed.Contains(control);
        }

        /// <summary>
        /// Plays nothing here, while the game plays the named sound from the set.
        /// </summary>
        public static void PlaySound(string soundFile, string soundSet)
        {
        }

        // The game's side: a new game, the player on foot with no money in a world of its own.
        public static void NewGame()
        {
            World.Clear();
            Function.scenes.Clear();
            Function.particleEffects.Clear();
            UI.lastShown.Clear();
            pressed.Clear();
            justPressed.Clear();
            Ped character = World.CreatePed(new Model("player_zero"), new Vector3(), 0f);
            character.RelationshipGroup = World.AddRelationshipGroup("PLAYER");
            Player = new Player(character);
        }

        // The player's side: the control is pressed, and is just pressed in the next frame.
        public static void PressControl(Control control)
        {
            pressed.Add(control);
        }

        internal static void NextFrame()
        {
            justPressed.Clear();
            justPressed.UnionWith(pressed);
            pressed.Clear();
        }
    }

    public sealed class Player
    {
        internal Player(Ped character)
        {
            Character = character;
        }

        public Ped Character { get; }
        public int Money { get; set; }
    }

    // The screen is standard output: a line a text, but for one that repeats the last of its kind.
    public static class UI
    {
        internal static readonly Dictionary<string, string> lastShown = new Dictionary<string, string>();

        public static void Notify(string message)
        {
            Show("notify", message);
        }

        public static void ShowSubtitle(string message)
        {
            Show("subtitle", message);
        }

        /// <summary>
        /// The duration is ignored here; the game keeps the subtitle up for that many ms.
        /// </summary>
        public static void ShowSubtitle(string message, int duration)
        {
            Show("subtitle", message);
        }

        internal static void Show(string kind, string text)
        {
            string last;
            if (lastShown.TryGetValue(kind, out last) && last == text)
                return;
            lastShown[kind] = text;
            Console.WriteLine(kind + ": " + text);
        }
    }

    public enum Control
    {
        Attack,
        Context,
        Cover
    }
}
