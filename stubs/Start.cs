// Stand-in for the script hook's loading and its frames: the start of the program. It constructs
// every public Script subclass of the assemblies named on the command line once, then reads
// commands from standard input, one a line, to its end.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GTA;
using GTA.Math;

namespace ScriptHost
{
    /// <summary>
    /// The host's part: loads the scripts, then runs frames and keys as the commands ask.
    /// </summary>
    public static class Start
    {
        private static readonly List<Script> scripts = new List<Script>();

        public static void Main(string[] args)
        {
            foreach (string path in args)
            {
                Load(Assembly.LoadFrom(path));
            }
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    Command(line);
                }
                catch (Exception e) // A script that fails is reported, and the game goes on.
                {
                    Console.WriteLine("error: " + e);
                }
            }
        }

        public static void Load(Assembly assembly)
        {
            foreach (Type type in assembly.GetTypes().Where(t => t.IsPublic && !t.IsAbstract && t.IsSubclassOf(typeof(Script))))
            {
                scripts.Add((Script)Activator.CreateInstance(type));
            }
        }

        /// <summary>
        /// tick [N], key NAME, press NAME, goto X Y Z, hit HANDLE, kill HANDLE, peds.
        /// </summary>
        public static void Command(string line)
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            Ped ped = words.Length > 1 ? World.Peds.FirstOrDefault(p => p.Handle.ToString() == words[1]) : null;
            switch (words.Length == 0 ? "" : words[0])
            {
                case "tick": // N frames, 1 if left out.
                    for (int i = words.Length > 1 ? int.Parse(words[1]) : 1; i > 0; i--)
                    {
                        Frame();
                    }
                    break;
                case "key": // A key goes down, and is held in the next frame.
                    Keys key = (Keys)Enum.Parse(typeof(Keys), words[1], true);
                    foreach (Script script in scripts)
                    {
                        script.RaiseKeyDown(new KeyEventArgs(key));
                    }
                    Game.KeysHeld.Add(key);
                    Frame();
                    break;
                case "press": // A control is just pressed in the next frame.
                    Game.ControlsJustPressed.Add((GTA.Control)Enum.Parse(typeof(GTA.Control), words[1], true));
                    Frame();
                    break;
                case "goto":
                    Game.Player.Character.Position = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture));
                    break;
                case "hit" when ped != null:
                    ped.Damage(Game.Player.Character, 10);
                    break;
                case "kill" when ped != null:
                    ped.Health = 0;
                    break;
                case "peds":
                    World.Peds.ForEach(Console.WriteLine);
                    World.Blips.Where(b => b.Ped == null).ToList().ForEach(Console.WriteLine);
                    foreach (KeyValuePair<Tuple<int, int>, Relationship> pair in World.Relationships)
                    {
                        Console.WriteLine("relationship " + World.Groups[pair.Key.Item1] + " -> " + World.Groups[pair.Key.Item2] + ": " + pair.Value);
                    }
                    break;
                case "":
                    break;
                default:
                    Console.WriteLine("unknown command or ped: " + line);
                    break;
            }
        }

        private static void Frame()
        {
            World.Markers.Clear();
            foreach (Script script in scripts)
            {
                script.RaiseTick();
            }
            UI.EndFrame();
            Game.ControlsJustPressed.Clear();
            Game.KeysHeld.Clear();
        }
    }
}
