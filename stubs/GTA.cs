// Stand-in for the game and its script hook's GTA namespace (ScriptHookVDotNet v2): a world held
// in memory that does what the scripts ask of it, with only the members that the scripts call.
// What the player would see is written to the console.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GTA.Math;
using GTA.Native;

namespace GTA
{
    public enum BlipSprite { Standard, Punching }
    public enum Relationship { Hate }
    public enum MarkerType { UpsideDownCone }
    public enum Bone { SKEL_Head }
    public enum Control { Context, FrontendAccept, FrontendCancel, FrontendDown, FrontendUp }

    /// <summary>
    /// Base of every script. The start constructs each subclass once, then raises Tick each frame
    /// and KeyDown on each key.
    /// </summary>
    public class Script
    {
        public event EventHandler Tick;
        public event KeyEventHandler KeyDown;

        public static void Wait(int ms)
        {
            // Returns at once: the stand-in runs every script in one thread.
        }

        internal void RaiseTick()
        {
            Tick?.Invoke(this, EventArgs.Empty);
        }

        internal void RaiseKeyDown(KeyEventArgs e)
        {
            KeyDown?.Invoke(this, e);
        }
    }

    /// <summary>
    /// An ini file read once: [Section] lines and Key=Value lines, names in any case.
    /// </summary>
    public class ScriptSettings
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static ScriptSettings Load(string filename)
        {
            ScriptSettings settings = new ScriptSettings();
            string section = "";
            string[] lines;
            try
            {
                lines = File.ReadAllLines(filename);
            }
            catch (IOException) // A missing file reads as empty.
            {
                lines = new string[0];
            }
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                }
                else if (equals > 0)
                {
                    settings.values[section + "]" + line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                }
            }
            return settings;
        }

        public T GetValue<T>(string section, string name, T defaultvalue)
        {
            string value;
            if (!values.TryGetValue(section + "]" + name, out value))
            {
                return defaultvalue;
            }
            try
            {
                return typeof(T).IsEnum ? (T)Enum.Parse(typeof(T), value, true) : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception) // A value that does not read keeps the default.
            {
                return defaultvalue;
            }
        }
    }

    /// <summary>
    /// A marker drawn in this frame.
    /// </summary>
    public class Marker
    {
        public MarkerType Type;
        public Vector3 Position;
        public System.Drawing.Color Color;
    }

    /// <summary>
    /// The world: its peds, blips, relationship groups and the markers drawn in this frame.
    /// </summary>
    public static class World
    {
        public static readonly List<Ped> Peds = new List<Ped>();
        public static readonly List<Blip> Blips = new List<Blip>();
        public static readonly List<string> Groups = new List<string> { "CIVMALE", "PLAYER" };
        public static readonly Dictionary<Tuple<int, int>, Relationship> Relationships = new Dictionary<Tuple<int, int>, Relationship>();
        public static readonly List<Marker> Markers = new List<Marker>();
        internal static readonly Random Random = new Random();

        public static Ped CreatePed(PedHash model, Vector3 position, float heading)
        {
            Ped ped = new Ped { Model = model, Position = position, Heading = heading };
            Peds.Add(ped);
            return ped;
        }

        public static Ped CreateRandomPed(Vector3 position)
        {
            return CreatePed(PedHash.Random, position, 0f);
        }

        public static Blip CreateBlip(Vector3 position)
        {
            Blip blip = new Blip { Position = position };
            Blips.Add(blip);
            return blip;
        }

        public static int AddRelationshipGroup(string groupName)
        {
            Groups.Add(groupName);
            return Groups.Count - 1;
        }

        public static void SetRelationshipBetweenGroups(Relationship relationship, int group1, int group2)
        {
            Relationships[Tuple.Create(group1, group2)] = relationship;
        }

        public static Ped[] GetNearbyPeds(Vector3 position, float radius)
        {
            return Peds.Where(p => p.Position.DistanceTo(position) <= radius).ToArray();
        }

        public static void DrawMarker(MarkerType type, Vector3 pos, Vector3 dir, Vector3 rot, Vector3 scale, System.Drawing.Color color)
        {
            Markers.Add(new Marker { Type = type, Position = pos, Color = color });
        }
    }

    /// <summary>
    /// A ped of the world; the player's character is one. Dead at health 0 or below.
    /// </summary>
    public class Ped
    {
        private static int lastHandle;
        private readonly List<Ped> damagedBy = new List<Ped>();

        public readonly int Handle = ++lastHandle;
        public PedHash Model;
        public Vector3 Position;
        public float Heading;
        public int Health = 100;
        public int Armor;
        public int RelationshipGroup;
        public bool AlwaysKeepTask;
        public bool BlockPermanentEvents;
        public bool CanBeTargetted = true;
        public bool IsReleased;
        public Blip CurrentBlip;
        public string CurrentTask = "";
        public string Speech = "";
        public int CombatAbility = -1;
        public readonly HashSet<int> CombatAttributes = new HashSet<int>();
        public readonly WeaponCollection Weapons = new WeaponCollection();
        public readonly Tasks Task;

        public Ped()
        {
            Task = new Tasks(this);
        }

        public bool IsDead
        {
            get { return Health <= 0; }
        }

        public Vector3 UpVector
        {
            get { return new Vector3(0f, 0f, 1f); }
        }

        public Vector3 GetBoneCoord(Bone bone)
        {
            return Position + new Vector3(0f, 0f, 0.6f); // The head, 0.6 m above the ped's position.
        }

        public Blip AddBlip()
        {
            CurrentBlip = World.CreateBlip(Position);
            CurrentBlip.Ped = this;
            return CurrentBlip;
        }

        public void Delete()
        {
            if (this == Game.Player.Character) // The player's character is never deleted.
            {
                return;
            }
            CurrentBlip?.Remove();
            World.Peds.Remove(this);
        }

        public void MarkAsNoLongerNeeded()
        {
            IsReleased = true; // It stays in the world; the game may take it later.
        }

        public bool HasBeenDamagedBy(Ped ped)
        {
            return damagedBy.Contains(ped);
        }

        public void Damage(Ped attacker, int amount)
        {
            damagedBy.Add(attacker);
            Health -= amount;
        }

        public override string ToString()
        {
            Marker marker = World.Markers.FirstOrDefault(m => m.Position.X == Position.X && m.Position.Y == Position.Y);
            return "#" + Handle + " " + Model + " " + Position + " health " + Health + " group " + World.Groups[RelationshipGroup]
                + " blip " + (CurrentBlip == null ? "none" : CurrentBlip.IsFriendly ? "friendly" : "enemy")
                + " weapons [" + string.Join(",", Weapons.Held) + "]" + (IsDead ? " dead" : "") + (IsReleased ? " released" : "")
                + " task " + CurrentTask + " says " + Speech + " marker " + (marker == null ? "none" : marker.Color.Name);
        }
    }

    /// <summary>
    /// The weapons a ped holds.
    /// </summary>
    public class WeaponCollection
    {
        public readonly List<WeaponHash> Held = new List<WeaponHash>();

        public void Give(WeaponHash weapon, int ammoCount, bool equipNow, bool isAmmoLoaded)
        {
            Held.Remove(weapon);
            Held.Add(weapon);
        }

        public void RemoveAll()
        {
            Held.Clear();
        }
    }

    /// <summary>
    /// The tasks a ped can be given.
    /// </summary>
    public class Tasks
    {
        private readonly Ped ped;

        internal Tasks(Ped ped)
        {
            this.ped = ped;
        }

        public void FightAgainstHatedTargets(float radius)
        {
            ped.CurrentTask = "FightAgainstHatedTargets";
        }
    }

    /// <summary>
    /// A blip on the map, at a place or on a ped.
    /// </summary>
    public class Blip
    {
        public Vector3 Position;
        public Ped Ped;
        public BlipSprite Sprite;
        public string Name = "";
        public bool IsShortRange;
        public bool IsFriendly;

        public void Remove()
        {
            World.Blips.Remove(this);
            if (Ped != null)
            {
                Ped.CurrentBlip = null;
            }
        }

        public override string ToString()
        {
            return "blip " + Sprite + " \"" + Name + "\" at " + Position + (IsShortRange ? " short range" : "");
        }
    }

    /// <summary>
    /// The player: a ped of the world, and a wanted level.
    /// </summary>
    public class Player
    {
        public readonly Ped Character = World.CreatePed(PedHash.Player, Vector3.Zero, 0f);
        public int WantedLevel;

        public Player()
        {
            Character.RelationshipGroup = 1; // PLAYER
        }
    }

    /// <summary>
    /// The game: the player, the wanted multiplier, fades, and the controls and keys of this frame.
    /// </summary>
    public static class Game
    {
        public static readonly Player Player = new Player();
        public static readonly HashSet<Control> ControlsJustPressed = new HashSet<Control>();
        public static readonly HashSet<Keys> KeysHeld = new HashSet<Keys>();
        public static float WantedMultiplier = 1f;

        public static void FadeScreenOut(int time)
        {
            Console.WriteLine("screen fades out");
        }

        public static void FadeScreenIn(int time)
        {
            Console.WriteLine("screen fades in");
        }

        public static bool IsControlJustPressed(int index, Control control)
        {
            return ControlsJustPressed.Contains(control);
        }

        public static bool IsKeyPressed(Keys key)
        {
            return KeysHeld.Contains(key);
        }
    }

    /// <summary>
    /// What the player sees: notifications at once; the help text and the subtitle of each frame
    /// when they change.
    /// </summary>
    public static class UI
    {
        private static string help;
        private static string helpShown;
        private static string subtitle;
        private static string subtitleShown;

        public static void Notify(string message)
        {
            Console.WriteLine("notify: " + message);
        }

        public static void Notify(string message, bool blinking)
        {
            Notify(message);
        }

        public static void ShowSubtitle(string message, int duration)
        {
            subtitle = message;
        }

        internal static void ShowHelp(string message)
        {
            help = message;
        }

        internal static void EndFrame()
        {
            if (help != null && help != helpShown)
            {
                Console.WriteLine("help: " + help);
            }
            if (subtitle != null && subtitle != subtitleShown)
            {
                Console.WriteLine("subtitle: " + subtitle);
            }
            helpShown = help;
            subtitleShown = subtitle;
            help = null;
            subtitle = null;
        }
    }
}

namespace GTA.Math
{
    /// <summary>
    /// A point or direction in the world, in metres.
    /// </summary>
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3 Zero
        {
            get { return new Vector3(0f, 0f, 0f); }
        }

        public float DistanceTo(Vector3 position)
        {
            return (float)System.Math.Sqrt((X - position.X) * (X - position.X) + (Y - position.Y) * (Y - position.Y) + (Z - position.Z) * (Z - position.Z));
        }

        public Vector3 Around(float distance)
        {
            double angle = World.Random.NextDouble() * 2 * System.Math.PI; // A random direction on the ground plane.
            return this + new Vector3((float)System.Math.Cos(angle), (float)System.Math.Sin(angle), 0f) * distance;
        }

        public static Vector3 operator +(Vector3 left, Vector3 right)
        {
            return new Vector3(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
        }

        public static Vector3 operator *(Vector3 vector, float scale)
        {
            return new Vector3(vector.X * scale, vector.Y * scale, vector.Z * scale);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", X, Y, Z);
        }
    }
}
