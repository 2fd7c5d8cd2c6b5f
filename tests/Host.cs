using System;
using System.IO;
using FightClubV.Menus;
using GTA;
using GTA.Math;
using ScriptHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FightClubV.Tests
{
    /// <summary>
    /// Loads the scripts once through the start, as the script hook does, and runs the start's
    /// commands with what the player sees captured.
    /// </summary>
    public static class Host
    {
        static Host()
        {
            Start.Load(typeof(Main).Assembly);
        }

        public static string Run(params string[] commands)
        {
            TextWriter console = Console.Out;
            StringWriter seen = new StringWriter();
            Console.SetOut(seen);
            try
            {
                foreach (string command in commands)
                {
                    Start.Command(command);
                }
            }
            finally
            {
                Console.SetOut(console);
            }
            return seen.ToString();
        }

        /// <summary>
        /// Back to the start: a fight ends through the scripts' own end, the shop is closed on its first item, the
        /// shipped ini is read again and the player stands away from the door.
        /// </summary>
        public static void Reset()
        {
            if (Main.isFightClub)
            {
                Run("key J");
            }
            Shop.menu.Visible = false;
            Shop.menu.RefreshIndex();
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            new Settings();
            Game.Player.Character.Position = Vector3.Zero;
            Run("tick");
        }

        /// <summary>
        /// Makes a new folder the current one, with scripts\FightClub.ini holding ini when given.
        /// </summary>
        public static void InNewFolder(string ini)
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(folder, "scripts"));
            if (ini != null)
            {
                File.WriteAllText(Path.Combine(folder, "scripts", "FightClub.ini"), ini);
            }
            Environment.CurrentDirectory = folder;
        }
    }
}
